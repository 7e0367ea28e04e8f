// Stands in for the static web hosts the game opens: the market CDN (cdn.market-cdn.example), the policy pages (policies.example)
// and the online help (manual.example).
//
// Data: DataDir/web/<host>/<path>: the file at the path, or <path>/index.html for a folder (as "/privacy" or "/help/").
using System.IO;

namespace Stubs.Server
{
    static class WebPages
    {
        public static ServerResponse Handle(ServerRequest req)
        {
            if (req.Method != "GET" && req.Method != "HEAD") return ServerResponse.Text(405, "Method not allowed");
            var site = Path.GetFullPath(Path.Combine(req.DataDir, "web", req.Host.ToLowerInvariant()));
            var path = Path.GetFullPath(Path.Combine(site, req.Path.TrimStart('/')));
            if (!path.StartsWith(site)) return ServerResponse.NotFound(req.Path);
            return ServerResponse.File(Directory.Exists(path) ? Path.Combine(path, "index.html") : path);
        }
    }
}
