// Stands in for the SDK's backend (api-mobile.example): product lists, remote-content lists and content files per app.
using System;
using System.IO;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace Stubs.Server
{
    /// <summary>Routes as FenleNix.Default.Config writes them; data under DataDir/sdk/apps/{appId}/.</summary>
    static class SdkBackend
    {
        static readonly Routes Routes = new Routes()
            .On("GET", "/api/apps/{app}/products", (req, m) => Products(req, m.Groups["app"].Value))
            .On("GET", "/aps/{app}/remote_resources", (req, m) => RemoteResources(req, m.Groups["app"].Value))
            .On("GET", "/api/apps/{app}/remote_resources", (req, m) => RemoteResources(req, m.Groups["app"].Value))
            .On("GET", "/files/{app}/{file}", (req, m) => FileOf(req, m.Groups["app"].Value, m.Groups["file"].Value));

        public static ServerResponse Handle(ServerRequest request) => Routes.Handle(request);

        // Null for an unknown app or a name that is not one plain path segment.
        static string AppDir(ServerRequest req, string app)
        {
            var dir = Path.Combine(req.DataDir, "sdk", "apps", app);
            return IsPlainName(app) && Directory.Exists(dir) ? dir : null;
        }

        static bool IsPlainName(string name) => name.Length > 0 && !name.Contains("..") && !name.Contains('/') && !name.Contains('\\');

        static ServerResponse Products(ServerRequest req, string app)
        {
            var dir = AppDir(req, app);
            return dir == null ? ServerResponse.NotFound("app " + app) : ServerResponse.File(Path.Combine(dir, "products.json"));
        }

        // The index names files; each listed entry gets the file's real size and a URL back to this host.
        static ServerResponse RemoteResources(ServerRequest req, string app)
        {
            var dir = AppDir(req, app);
            var indexPath = dir == null ? null : Path.Combine(dir, "remote_resources.json");
            if (indexPath == null || !File.Exists(indexPath)) return ServerResponse.NotFound("app " + app);
            var list = new JsonArray();
            foreach (var entry in JsonNode.Parse(File.ReadAllText(indexPath)).AsArray())
            {
                var file = (string)entry["file"];
                var path = Path.Combine(dir, "files", file);
                if (!IsPlainName(file) || !File.Exists(path)) throw new FileNotFoundException("remote_resources.json lists a missing file", path);
                list.Add(new JsonObject
                {
                    ["title"] = (string)entry["title"],
                    ["type"] = (string)entry["type"],
                    ["size"] = new FileInfo(path).Length,
                    ["updated_at"] = (string)entry["updated_at"],
                    ["attachment"] = new JsonObject
                    {
                        ["url"] = "http://" + req.Authority + "/files/" + Uri.EscapeDataString(app) + "/" + Uri.EscapeDataString(file),
                    },
                });
            }
            return ServerResponse.Json(list.ToJsonString());
        }

        static ServerResponse FileOf(ServerRequest req, string app, string file)
        {
            var dir = AppDir(req, app);
            if (dir == null || !IsPlainName(file)) return ServerResponse.NotFound(file);
            return ServerResponse.File(Path.Combine(dir, "files", file));
        }
    }
}
