// Stands in for the static file hosts the game reads: the studio CDN with the Appodeal ad-frequency configs (cdn.studio.example),
// the market CDN (cdn.market-cdn.example), the policy pages (policies.example) and the online help (manual.example).
//
// Data: DataDir/<folder>/<path>, the folder being adconfig for the studio CDN and web/<host> for the others: the file at the path,
// or <path>/index.html for a folder (as "/privacy" or "/help/").
using System.IO;

namespace Stubs.Server
{
    static class WebPages
    {
        public static ServerResponse Handle(ServerRequest req) => Handle(req, Path.Combine("web", req.Host.ToLowerInvariant()));

        public static ServerResponse Handle(ServerRequest req, string folder)
        {
            if (req.Method != "GET" && req.Method != "HEAD") return ServerResponse.Text(405, "Method not allowed");
            var site = Path.GetFullPath(Path.Combine(req.DataDir, folder)) + Path.DirectorySeparatorChar;
            var path = Path.GetFullPath(Path.Combine(site, req.Path.TrimStart('/')));
            if (!path.StartsWith(site) && path + Path.DirectorySeparatorChar != site) return ServerResponse.NotFound(req.Path);
            return ServerResponse.File(Directory.Exists(path) ? Path.Combine(path, "index.html") : path);
        }
    }
}
