// Stands in for the studio CDN (cdn.studio.example) that holds the Appodeal ad-frequency configs.
using System.IO;

namespace Stubs.Server
{
    /// <summary>A static file host: GET /{path} answers DataDir/adconfig/{path}, or 404.</summary>
    static class AdConfigCdn
    {
        public static ServerResponse Handle(ServerRequest req)
        {
            if (req.Method != "GET" && req.Method != "HEAD") return ServerResponse.Text(405, "Method not allowed");
            var path = req.Path.TrimStart('/');
            return path.Contains("..") ? ServerResponse.NotFound(path) : ServerResponse.File(Path.Combine(req.DataDir, "adconfig", path));
        }
    }
}
