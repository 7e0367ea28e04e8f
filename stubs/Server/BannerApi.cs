// Stands in for the QuaroLor cross-promo banner API (ad.banners.example): banner list, frequence, logs and media.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace Stubs.Server
{
    /// <summary>Routes as QuaroLor's BannerRequestBuilder writes them. Data under DataDir/banners/:
    /// apps/{bundle_id}.json {frequence (seconds), campaigns [{id,priority}], banners [{id,type,image,video,link,campaign_id}]}
    /// with image/video as file names in media/.</summary>
    public static class BannerApi
    {
        static readonly string[] Actions = { "view", "viewed", "click", "redirect" };

        static readonly Routes Routes = new Routes()
            .On("GET", "/api/v1/banners", (req, m) => Banners(req))
            .On("GET", "/api/v1/frequence", (req, m) => Frequence(req))
            .On("PUT", "/api/v1/logs", (req, m) => Log(req))
            .On("GET", "/media/{file}", (req, m) => Media(req, m.Groups["file"].Value));

        /// <summary>Host side: the logs accepted, as "banner_id action", in arrival order.</summary>
        public static List<string> Logs { get; } = new List<string>();

        public static ServerResponse Handle(ServerRequest request) => Routes.Handle(request);

        // The app's data, or null for an unknown bundle; 400 when bundle_id or platform is missing.
        static JsonNode App(ServerRequest req, out ServerResponse error)
        {
            var q = req.Query;
            error = null;
            if (!q.TryGetValue("bundle_id", out var bundle) || !q.ContainsKey("platform") || bundle == "")
            {
                error = ServerResponse.Text(400, "bundle_id and platform are required");
                return null;
            }
            var path = Path.Combine(req.DataDir, "banners", "apps", bundle + ".json");
            return Path.GetFileName(path) == bundle + ".json" && File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)) : null;
        }

        // Banners keyed by id, media as protocol-relative URLs back to this host. An app with no banners gets
        // "banners":[] (how a PHP back end encodes an empty map), which a client reading a map cannot parse.
        static ServerResponse Banners(ServerRequest req)
        {
            var app = App(req, out var error);
            if (error != null) return error;
            var banners = new JsonObject();
            foreach (var b in app?["banners"]?.AsArray() ?? new JsonArray())
            {
                var banner = b.DeepClone().AsObject();
                foreach (var media in new[] { "image", "video" })
                    if (banner[media] != null) banner[media] = "//" + req.Authority + "/media/" + (string)banner[media];
                banners[(string)banner["id"]] = banner;
            }
            return ServerResponse.Json(new JsonObject
            {
                ["status"] = banners.Count > 0,
                ["count"] = banners.Count,
                ["banners"] = banners.Count > 0 ? banners : new JsonArray(),
                ["campaigns"] = app?["campaigns"]?.DeepClone() ?? new JsonArray(),
            }.ToJsonString());
        }

        static ServerResponse Frequence(ServerRequest req)
        {
            var app = App(req, out var error);
            if (error != null) return error;
            return app == null ? ServerResponse.NotFound("app") : ServerResponse.Json(new JsonObject { ["status"] = true, ["frequence"] = app["frequence"]?.DeepClone() }.ToJsonString());
        }

        // Accepted only for a banner of the app and a known action.
        static ServerResponse Log(ServerRequest req)
        {
            var app = App(req, out var error);
            if (error != null) return error;
            var q = req.Query;
            q.TryGetValue("banner_id", out var id);
            q.TryGetValue("action", out var action);
            if (app == null || !app["banners"].AsArray().Any(b => (string)b["id"] == id) || !Actions.Contains(action))
                return ServerResponse.Text(400, "unknown app, banner or action");
            lock (Logs) Logs.Add(id + " " + action);
            return ServerResponse.Json("{\"status\":true}");
        }

        static ServerResponse Media(ServerRequest req, string file) =>
            file.Contains("..") ? ServerResponse.NotFound(file) : ServerResponse.File(Path.Combine(req.DataDir, "banners", "media", file));
    }
}
