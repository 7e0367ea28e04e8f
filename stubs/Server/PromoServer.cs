// Stands in for the promo-code server (promo.example): app sign-in, code verify and code activate, keeping which codes were activated.
//
// Data: DataDir/promo/promo.json
//   apps:       [{api_key, secret_key}]   the app credentials that sign in (Authorization: Bearer base64("key:secret"))
//   promocodes: [{promocode, consumable, activated, rewards:[{id,title,reward}]}]
// A consumable code is activated once; the activations made while this process runs are kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;

namespace Stubs.Server
{
    static class PromoServer
    {
        static readonly Routes Routes = new Routes()
            .On("POST", "/api/v1/auth/app", (req, m) => Auth(req))
            .On("GET", "/api/v1/promocodes/verify", (req, m) => Verify(req))
            .On("PUT", "/api/v1/promocodes/activate", (req, m) => Activate(req));

        static readonly object Gate = new object();
        static readonly HashSet<string> Tokens = new HashSet<string>();
        static readonly HashSet<string> Activated = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public static ServerResponse Handle(ServerRequest request) => Routes.Handle(request);

        static JsonNode Data(ServerRequest req) => JsonNode.Parse(File.ReadAllText(Path.Combine(req.DataDir, "promo", "promo.json")));

        static string Bearer(ServerRequest req) =>
            req.Headers.TryGetValue("Authorization", out var value) && value.StartsWith("Bearer ", StringComparison.Ordinal) ? value.Substring(7) : null;

        static ServerResponse Status(int status, bool ok) => ServerResponse.Json(new JsonObject { ["status"] = ok }.ToJsonString(), status);

        static ServerResponse Auth(ServerRequest req)
        {
            string credentials;
            try { credentials = Encoding.UTF8.GetString(Convert.FromBase64String(Bearer(req) ?? "")); }
            catch (FormatException) { return Status(401, false); }
            if (!Data(req)["apps"].AsArray().Any(a => (string)a["api_key"] + ":" + (string)a["secret_key"] == credentials))
                return Status(401, false);
            var token = Guid.NewGuid().ToString("N");
            lock (Gate) Tokens.Add(token);
            return ServerResponse.Json(new JsonObject { ["status"] = true, ["token_type"] = "Bearer", ["access_token"] = token }.ToJsonString());
        }

        static bool SignedIn(ServerRequest req)
        {
            var token = Bearer(req);
            lock (Gate) return token != null && Tokens.Contains(token);
        }

        static JsonNode Code(ServerRequest req, string code) =>
            Data(req)["promocodes"].AsArray().FirstOrDefault(c => string.Equals((string)c["promocode"], code, StringComparison.OrdinalIgnoreCase));

        static bool IsActivated(JsonNode code)
        {
            lock (Gate) return (bool)code["activated"] || Activated.Contains((string)code["promocode"]);
        }

        static ServerResponse Verify(ServerRequest req)
        {
            if (!SignedIn(req)) return Status(401, false);
            var code = Code(req, req.Query.TryGetValue("promocode", out var c) ? c : "");
            return ServerResponse.Json(new JsonObject
            {
                ["status"] = code != null,
                ["consumable"] = code != null && (bool)code["consumable"],
                ["activated"] = code != null && IsActivated(code),
            }.ToJsonString());
        }

        static ServerResponse Activate(ServerRequest req)
        {
            if (!SignedIn(req)) return Status(401, false);
            var body = JsonNode.Parse(req.BodyText);
            var code = Code(req, (string)body?["promocode"]);
            lock (Gate)
            {
                if (code == null || (bool)code["consumable"] && IsActivated(code)) return Status(404, false);
                Activated.Add((string)code["promocode"]);
            }
            var rewards = code["rewards"].AsArray();
            return ServerResponse.Json(new JsonObject
            {
                ["status"] = true,
                ["count"] = rewards.Count.ToString(),
                ["rewards"] = rewards.DeepClone(),
            }.ToJsonString());
        }
    }
}
