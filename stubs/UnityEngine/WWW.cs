// Stand-in for Unity's WWW and AssetBundle: real requests through one HttpClient (https sent as plain http when a proxy is set), file:// reads the file.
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
        volatile bool done;
        byte[] data;
        string err;

        public WWW(string url)
        {
            this.url = url;
            if (Transfer.IsFile(url))
            {
                try { data = Transfer.ReadFile(url); }
                catch (Exception) { err = "Couldn't open file " + url.Substring(7); }
                done = true;
            }
            else Task.Run(Fetch);
        }

        public string url { get; }
        public bool isDone => done;
        public override bool keepWaiting => !done;
        public string error => done ? err : null;
        public byte[] bytes => done ? data ?? new byte[0] : new byte[0];
        public string text => done && data != null ? Encoding.UTF8.GetString(data).TrimStart('\uFEFF') : "";
        public Texture2D texture => MakeTexture(false);
        public Texture2D textureNonReadable => MakeTexture(true);
        /// <summary>
        /// Any download that ended without an error yields an AssetBundle named after the URL's
        /// file name, whatever the bytes hold, and a new one on each read; Unity's WWW builds the
        /// bundle from the downloaded data.
        /// </summary>
        public AssetBundle assetBundle => done && err == null ? new AssetBundle(url) : null;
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

        async Task Fetch()
        {
            try
            {
                var (resp, body) = await Transfer.Send("GET", url, null, null, null);
                using (resp)
                {
                    data = body;
                    if (!resp.IsSuccessStatusCode) err = (int)resp.StatusCode + " " + (resp.ReasonPhrase ?? resp.StatusCode.ToString());
                }
            }
            catch (Exception e) { err = e.GetBaseException().Message; }
            finally { done = true; }
        }
    }

    /// <summary>The transfer work WWW and UnityWebRequest share: file:// reads and HTTP requests through one HttpClient.</summary>
    static class Transfer
    {
        static readonly HttpClient Http = new HttpClient();
        static bool ProxySet => !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("HTTP_PROXY") ?? Environment.GetEnvironmentVariable("http_proxy"));

        internal static bool IsFile(string url) => url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase);

        /// <summary>The bytes of the file a file:// URL names (also when the path is URL-escaped).</summary>
        internal static byte[] ReadFile(string url)
        {
            var path = url.Substring(7);
            if (!File.Exists(path) && File.Exists(Uri.UnescapeDataString(path))) path = Uri.UnescapeDataString(path);
            return File.ReadAllBytes(path);
        }

        /// <summary>Sends the request (https as plain http when a proxy is set) and reads the whole body.</summary>
        internal static async Task<(HttpResponseMessage, byte[])> Send(string method, string url, byte[] body, string contentType, IEnumerable<KeyValuePair<string, string>> headers)
        {
            var target = ProxySet && url.StartsWith("https://", StringComparison.OrdinalIgnoreCase) ? "http://" + url.Substring(8) : url;
            using (var req = new HttpRequestMessage(new HttpMethod(method), target))
            {
                if (body != null)
                {
                    req.Content = new ByteArrayContent(body);
                    req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                }
                foreach (var h in headers ?? Enumerable.Empty<KeyValuePair<string, string>>())
                    if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value)) req.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                var resp = await Http.SendAsync(req);
                return (resp, await resp.Content.ReadAsByteArrayAsync());
            }
        }
    }

    public partial class AssetBundle : Object
    {
        internal AssetBundle(string url) { name = Path.GetFileName(url); }
    }
}
