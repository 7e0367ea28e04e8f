// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest and its handlers: real requests through the HttpClient it shares with WWW
// (https sent as plain http when a proxy is set), file:// reads the file; the operation completes on the main thread at a frame's end.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        volatile bool done;
        bool sent;

        public UnityWebRequest() : this(null, "GET") { }
        public UnityWebRequest(string url) : this(url, "GET") { }
        public UnityWebRequest(string url, string method) : this(url, method, null, null) { }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Post(string uri, string postData) =>
            new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(Uri.EscapeDataString(postData ?? ""))) { contentType = "application/x-www-form-urlencoded" });

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone => done;
        public bool isNetworkError { get; private set; }

        public void SetRequestHeader(string name, string value) => requestHeaders[name] = value;
        public string GetRequestHeader(string name) => requestHeaders.TryGetValue(name, out var v) ? v : null;

        [Obsolete("Use SendWebRequest.")]
        public AsyncOperation Send() => SendWebRequest();
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (sent) throw new InvalidOperationException("UnityWebRequest has already been sent; its request cannot be changed anymore");
            sent = true;
            var op = new UnityWebRequestAsyncOperation(this);
            if (Transfer.IsFile(url))
            {
                try { downloadHandler?.Receive(Transfer.ReadFile(url)); responseCode = 200; }
                catch (Exception e) { isNetworkError = true; error = "Cannot connect to destination host"; Debug.Log(e.Message); }
                done = true;
            }
            else Task.Run(Fetch);
            EngineHost.AddOperation(() => done, op.Complete);
            return op;
        }

        async Task Fetch()
        {
            try
            {
                var (resp, body) = await Transfer.Send(method, url, uploadHandler?.data,
                    GetRequestHeader("Content-Type") ?? uploadHandler?.contentType ?? "application/octet-stream",
                    requestHeaders.Where(h => !h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)));
                using (resp)
                {
                    responseCode = (int)resp.StatusCode;
                    if (responseCode >= 400) error = "HTTP/1.1 " + responseCode + " " + resp.ReasonPhrase;
                    downloadHandler?.Receive(body);
                }
            }
            catch (Exception e) { isNetworkError = true; error = e.GetBaseException().Message; }
            finally { done = true; }
        }

        public void Dispose() { downloadHandler?.Dispose(); uploadHandler?.Dispose(); }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
        public UnityWebRequest webRequest { get; }
    }

    public class DownloadHandler : IDisposable
    {
        byte[] received;
        internal void Receive(byte[] bytes) { received = bytes; isDone = true; }
        public bool isDone { get; private set; }
        public byte[] data => received;
        /// <summary>
        /// Always decodes as UTF-8 and drops leading BOM characters, ignoring any charset in the
        /// response's Content-Type header, which Unity uses to pick the decoding when present.
        /// </summary>
        public string text => received == null ? null : Encoding.UTF8.GetString(received).TrimStart('\uFEFF');
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }
}
