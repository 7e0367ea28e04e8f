// Stand-in for Unity's WWW, WWWForm and AssetBundle: real requests through one HttpClient (https sent as plain http when a proxy is set), file:// reads the file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        internal static readonly HttpClient Http = new HttpClient();
        volatile bool done;
        byte[] data;
        string err;
        Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) ReadFile(url.Substring(7));
            else Task.Run(() => Fetch(postData, headers));
        }

        public string url { get; }
        public bool isDone => done;
        public override bool keepWaiting => !done;
        public float progress => done ? 1f : 0f;
        public string error => done ? err : null;
        public byte[] bytes => done ? data ?? new byte[0] : new byte[0];
        public string text => done && data != null ? Encoding.UTF8.GetString(data).TrimStart('\uFEFF') : "";
        public Dictionary<string, string> responseHeaders => done ? headers : new Dictionary<string, string>();
        public Texture2D texture => MakeTexture(false);
        public Texture2D textureNonReadable => MakeTexture(true);
        public AssetBundle assetBundle => done && err == null ? new AssetBundle(data, url) : null;
        public void Dispose() { }

        Texture2D MakeTexture(bool nonReadable)
        {
            if (!done) return null;
            var tex = new Texture2D(2, 2);
            if (err != null || !tex.LoadImage(data, nonReadable))
            {
                tex = new Texture2D(8, 8);
                var red = Enumerable.Repeat(new Color32(255, 0, 0, 255), 64).ToArray();
                tex.SetPixels32(red);
            }
            return tex;
        }

        void ReadFile(string path)
        {
            if (!File.Exists(path) && File.Exists(Uri.UnescapeDataString(path))) path = Uri.UnescapeDataString(path);
            try { data = File.ReadAllBytes(path); }
            catch (Exception) { err = "Couldn't open file " + path; }
            done = true;
        }

        internal static bool ProxySet => !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("HTTP_PROXY") ?? Environment.GetEnvironmentVariable("http_proxy"));

        async Task Fetch(byte[] postData, Dictionary<string, string> requestHeaders)
        {
            try
            {
                var target = ProxySet && url.StartsWith("https://", StringComparison.OrdinalIgnoreCase) ? "http://" + url.Substring(8) : url;
                using (var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, target))
                {
                    if (postData != null) req.Content = new ByteArrayContent(postData);
                    foreach (var h in requestHeaders ?? new Dictionary<string, string>())
                        if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value)) req.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    if (req.Content != null && req.Content.Headers.ContentType == null) req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                    using (var resp = await Http.SendAsync(req))
                    {
                        data = await resp.Content.ReadAsByteArrayAsync();
                        foreach (var h in resp.Headers.Concat(resp.Content.Headers)) headers[h.Key] = string.Join(", ", h.Value);
                        headers["STATUS"] = "HTTP/" + resp.Version + " " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
                        if (!resp.IsSuccessStatusCode) err = (int)resp.StatusCode + " " + (resp.ReasonPhrase ?? resp.StatusCode.ToString());
                    }
                }
            }
            catch (Exception e) { err = e.GetBaseException().Message; }
            finally { done = true; }
        }
    }

    public class WWWForm
    {
        readonly List<string> fields = new List<string>();
        public Dictionary<string, string> headers { get; } = new Dictionary<string, string> { ["Content-Type"] = "application/x-www-form-urlencoded" };
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields));
        public void AddField(string fieldName, string value) => fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
    }

    public partial class AssetBundle : Object
    {
        internal AssetBundle(byte[] bytes, string url) { Bytes = bytes; Url = url; name = Path.GetFileName(url); }
        /// <summary>Stand-in only: the loaded file's bytes and where they came from.</summary>
        public byte[] Bytes { get; }
        public string Url { get; }
        public Object mainAsset => null;
        public bool Contains(string name) => false;
        public T LoadAsset<T>(string name) where T : Object => null;
        public Object LoadAsset(string name) => null;
        public Object LoadAsset(string name, Type type) => null;
        public void Unload(bool unloadAllLoadedObjects) => destroyed = true;
    }
}
