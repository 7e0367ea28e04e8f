// Stands in for every server the code names: a local HTTP server that is also the HTTP proxy for those hosts.
//
// What it stands in for (routed by host name, then by path):
//   - the SDK's backend (api-mobile.example, and 127.0.0.1/localhost when the SDK's base URL is BaseUrl):
//     products, remote-content list and files (SdkBackend.cs);
//   - the SDK's network reachability probe (google.com): any request answers 200 with an empty body;
//   - later, the game's own servers (banners, promo codes, ad config, market and policy pages): one line each in Hosts.
// Start() listens on 127.0.0.1 at the port named by HTTP_PROXY, or on a free port that it then writes into
// HTTP_PROXY/http_proxy (NO_PROXY for 127.0.0.1,localhost) so HttpClient and HttpWebRequest send every named host here.
// Data folder (DataDir = <output>/ServerData, copied from stubs/Server/data, or env STUB_SERVER_DATA):
//   sdk/apps/{appId}/products.json          product list, served as is
//   sdk/apps/{appId}/remote_resources.json  index {title,type,file,updated_at}; sizes and urls are filled in per request
//   sdk/apps/{appId}/files/{file}           content files
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Stubs.Server
{
    public sealed class StandInServer
    {
        // Host name (port ignored) -> handler. New servers are added here.
        static readonly Dictionary<string, Func<ServerRequest, ServerResponse>> Hosts =
            new Dictionary<string, Func<ServerRequest, ServerResponse>>(StringComparer.OrdinalIgnoreCase)
        {
            ["api-mobile.example"] = SdkBackend.Handle,
            ["127.0.0.1"] = SdkBackend.Handle,
            ["localhost"] = SdkBackend.Handle,
            // Reachability probe: SdkUtilsStandalone.IsNetworkAvailable sends HEAD http://google.com and wants 200.
            ["google.com"] = _ => ServerResponse.Bytes(new byte[0], "text/html"),
            ["www.google.com"] = _ => ServerResponse.Bytes(new byte[0], "text/html"),
            ["ad.banners.example"] = BannerApi.Handle,
            ["cdn.studio.example"] = req => WebPages.Handle(req, "adconfig"),
            ["promo.example"] = PromoServer.Handle,
            ["cdn.market-cdn.example"] = WebPages.Handle,
            ["policies.example"] = WebPages.Handle,
            ["manual.example"] = WebPages.Handle,
        };

        static readonly object Gate = new object();
        static StandInServer _running;
        readonly TcpListener _listener;

        public int Port { get; }
        public string BaseUrl => "http://127.0.0.1:" + Port;
        public string DataDir { get; }

        StandInServer(TcpListener listener)
        {
            _listener = listener;
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            DataDir = Environment.GetEnvironmentVariable("STUB_SERVER_DATA") ?? Path.Combine(AppContext.BaseDirectory, "ServerData");
        }

        /// <summary>Starts listening (or returns the server already running in this process).</summary>
        public static StandInServer Start()
        {
            lock (Gate)
            {
                if (_running != null) return _running;
                var proxy = Environment.GetEnvironmentVariable("HTTP_PROXY") ?? Environment.GetEnvironmentVariable("http_proxy");
                var m = Regex.Match(proxy ?? "", @"^http://127\.0\.0\.1:(\d+)/?$");
                var listener = new TcpListener(IPAddress.Loopback, m.Success ? int.Parse(m.Groups[1].Value) : 0);
                listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                listener.Start();
                var server = new StandInServer(listener);
                if (!m.Success)
                {
                    foreach (var name in new[] { "HTTP_PROXY", "http_proxy" }) Environment.SetEnvironmentVariable(name, server.BaseUrl);
                    foreach (var name in new[] { "NO_PROXY", "no_proxy" }) Environment.SetEnvironmentVariable(name, "127.0.0.1,localhost");
                }
                new Thread(server.AcceptLoop) { IsBackground = true, Name = "StandInServer" }.Start();
                return _running = server;
            }
        }

        public void Stop()
        {
            lock (Gate)
            {
                _listener.Stop();
                if (_running == this) _running = null;
            }
        }

        void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    var client = _listener.AcceptTcpClient();
                    // A thread per connection, so busy thread-pool work in the program never keeps the server waiting.
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception) { } // listener stopped
        }

        void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    client.ReceiveTimeout = 30000;
                    var net = client.GetStream();
                    var input = new BufferedStream(net);
                    var request = ReadRequest(input, net);
                    if (request == null) return;
                    ServerResponse response;
                    try
                    {
                        response = Hosts.TryGetValue(request.Host, out var handler)
                            ? handler(request)
                            : ServerResponse.Text(502, "No stand-in for host " + request.Host);
                    }
                    catch (Exception e) { response = ServerResponse.Text(500, e.ToString()); }
                    Write(net, response, request.Method == "HEAD");
                }
                catch (Exception) { } // client went away or sent a malformed request
            }
        }

        ServerRequest ReadRequest(Stream input, Stream output)
        {
            var line = ReadLine(input);
            if (string.IsNullOrEmpty(line)) return null;
            var parts = line.Split(' ');
            if (parts.Length != 3) throw new IOException("Bad request line: " + line);
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (var h = ReadLine(input); !string.IsNullOrEmpty(h); h = ReadLine(input))
            {
                var colon = h.IndexOf(':');
                if (colon > 0) headers[h.Substring(0, colon).Trim()] = h.Substring(colon + 1).Trim();
            }
            // Proxy form "http://host[:port]/path?q" or origin form "/path?q" with a Host header.
            var target = parts[1];
            string authority = headers.TryGetValue("Host", out var hostHeader) ? hostHeader : "";
            var scheme = target.IndexOf("://", StringComparison.Ordinal);
            if (scheme >= 0)
            {
                var slash = target.IndexOf('/', scheme + 3);
                var uriAuthority = slash < 0 ? target.Substring(scheme + 3) : target.Substring(scheme + 3, slash - scheme - 3);
                if (authority == "") authority = uriAuthority;
                target = slash < 0 ? "/" : target.Substring(slash);
            }
            if (authority == "") authority = "127.0.0.1:" + Port;
            var q = target.IndexOf('?');
            var rawPath = q < 0 ? target : target.Substring(0, q);
            var body = new byte[0];
            if (headers.TryGetValue("Content-Length", out var lengthText) && int.TryParse(lengthText, out var length) && length > 0)
            {
                if (headers.TryGetValue("Expect", out var expect) && expect.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
                    output.Write(Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
                body = new byte[length];
                input.ReadExactly(body, 0, length);
            }
            return new ServerRequest
            {
                Server = this,
                Method = parts[0].ToUpperInvariant(),
                Authority = authority,
                Host = authority.Split(':')[0],
                Path = Regex.Replace(Uri.UnescapeDataString(rawPath), "/{2,}", "/"),
                RawQuery = q < 0 ? "" : target.Substring(q + 1),
                Headers = headers,
                Body = body,
            };
        }

        static string ReadLine(Stream input)
        {
            var bytes = new List<byte>();
            for (int b = input.ReadByte(); b >= 0 && b != '\n'; b = input.ReadByte())
            {
                if (bytes.Count > 65536) throw new IOException("Header line too long");
                if (b != '\r') bytes.Add((byte)b);
            }
            return Encoding.UTF8.GetString(bytes.ToArray());
        }

        static void Write(Stream output, ServerResponse response, bool headOnly)
        {
            var head = new StringBuilder();
            head.Append("HTTP/1.1 ").Append(response.Status).Append(' ')
                .Append(new HttpResponseMessage((HttpStatusCode)response.Status).ReasonPhrase ?? "Status").Append("\r\n");
            head.Append("Content-Type: ").Append(response.ContentType).Append("\r\n");
            head.Append("Content-Length: ").Append(response.Body.Length).Append("\r\nConnection: close\r\n");
            foreach (var h in response.Headers) head.Append(h.Key).Append(": ").Append(h.Value).Append("\r\n");
            output.Write(Encoding.UTF8.GetBytes(head.Append("\r\n").ToString()));
            if (!headOnly) output.Write(response.Body);
            output.Flush();
        }

        /// <summary>Content-Type for a file name, by extension.</summary>
        public static string ContentTypeFor(string fileName)
        {
            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".png": return "image/png";
                case ".jpg": case ".jpeg": return "image/jpeg";
                case ".json": return "application/json";
                case ".txt": return "text/plain; charset=utf-8";
                case ".html": case ".htm": return "text/html; charset=utf-8";
                case ".xml": return "application/xml";
                default: return "application/octet-stream";
            }
        }
    }

    /// <summary>One request as a handler sees it. Path is unescaped with repeated slashes collapsed.</summary>
    public sealed class ServerRequest
    {
        public StandInServer Server { get; internal set; }
        public string Method { get; internal set; }
        public string Host { get; internal set; }
        /// <summary>The Host header as sent (with port if any), for building URLs back to this server.</summary>
        public string Authority { get; internal set; }
        public string Path { get; internal set; }
        public string RawQuery { get; internal set; }
        public Dictionary<string, string> Headers { get; internal set; }
        public byte[] Body { get; internal set; }
        public string BodyText => Encoding.UTF8.GetString(Body);
        public string DataDir => Server.DataDir;

        public Dictionary<string, string> Query => ParseForm(RawQuery);

        /// <summary>Parses "a=1&amp;b=x+y" (query strings and form bodies).</summary>
        public static Dictionary<string, string> ParseForm(string text)
        {
            var result = new Dictionary<string, string>();
            foreach (var pair in (text ?? "").Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var eq = pair.IndexOf('=');
                string Decode(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));
                result[Decode(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? "" : Decode(pair.Substring(eq + 1));
            }
            return result;
        }
    }

    public sealed class ServerResponse
    {
        public int Status { get; set; } = 200;
        public string ContentType { get; set; } = "application/octet-stream";
        public byte[] Body { get; set; } = new byte[0];
        public Dictionary<string, string> Headers { get; } = new Dictionary<string, string>();

        public static ServerResponse Bytes(byte[] body, string contentType, int status = 200) =>
            new ServerResponse { Status = status, ContentType = contentType, Body = body };
        public static ServerResponse Text(int status, string text, string contentType = "text/plain; charset=utf-8") =>
            Bytes(Encoding.UTF8.GetBytes(text), contentType, status);
        public static ServerResponse Json(string json, int status = 200) => Text(status, json, "application/json");
        public static ServerResponse NotFound(string what) => Text(404, "Not found: " + what);
        /// <summary>The file's bytes with a Content-Type by extension, or 404.</summary>
        public static ServerResponse File(string path) =>
            System.IO.File.Exists(path) ? Bytes(System.IO.File.ReadAllBytes(path), StandInServer.ContentTypeFor(path)) : NotFound(System.IO.Path.GetFileName(path));
    }

    /// <summary>Path routes of one host: patterns such as "/api/apps/{app}/products" ({name} matches one segment).</summary>
    public sealed class Routes
    {
        readonly List<(string Method, Regex Pattern, Func<ServerRequest, Match, ServerResponse> Handler)> _routes =
            new List<(string, Regex, Func<ServerRequest, Match, ServerResponse>)>();

        public Routes On(string method, string pattern, Func<ServerRequest, Match, ServerResponse> handler)
        {
            var regex = Regex.Replace(Regex.Escape(pattern), @"\\\{(\w+)}", "(?<$1>[^/]+)");
            _routes.Add((method, new Regex("^" + regex + "$"), handler));
            return this;
        }

        /// <summary>Runs the first route matching method and path (GET routes also answer HEAD); else 405 or 404.</summary>
        public ServerResponse Handle(ServerRequest request)
        {
            var pathKnown = false;
            foreach (var route in _routes)
            {
                var match = route.Pattern.Match(request.Path);
                if (!match.Success) continue;
                pathKnown = true;
                if (route.Method == request.Method || (route.Method == "GET" && request.Method == "HEAD"))
                    return route.Handler(request, match);
            }
            return pathKnown ? ServerResponse.Text(405, "Method not allowed") : ServerResponse.NotFound(request.Path);
        }
    }
}
