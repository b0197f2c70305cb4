// Stands in for the lorlaVel provisioning service and key dispenser (ProvisioningService, KeyDispenser in 004).
using System.Text.Json;
using System.Collections.Concurrent;
using System.Text.Json.Nodes;

public class KeyState
{
    public record AccessKeyInfo(string LoginDomain, string ApiKey, string ConnectorKey, string StoreCode, string DeviceCode);
    public readonly ConcurrentDictionary<string, bool> ApiKeys = new();
    public readonly ConcurrentDictionary<string, AccessKeyInfo> AccessKeys = new();
    public readonly ConcurrentDictionary<string, JsonObject> Sessions = new();

    // Known API keys are seeded with --ApiKeys=key1,key2.
    public KeyState(IConfiguration config)
    {
        foreach (var k in (config["ApiKeys"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)) ApiKeys[k] = true;
    }

    public string Issue(AccessKeyInfo info)
    {
        var key = Guid.NewGuid().ToString("N");
        AccessKeys[key] = info;
        return key;
    }
}

public record AccessKeyRequest(string ApiKey, string ConnectorKey, string LoginDomain);

public static class Provisioning
{
    public static void MapProvisioning(WebApplication app)
    {
        var loginDomain = app.Configuration["LoginDomain"] ?? "standin";
        app.MapPost("/api/v4/ServiceProvisioning/Sessions/{kind}", (string kind, JsonObject cmd, HttpRequest req, KeyState keys) =>
        {
            if (kind is not ("Applications" or "Devices" or "ServiceProviders" or "Plugins")) return Results.NotFound();
            string S(string name) => cmd[name]?.GetValue<string>();
            if (!Guid.TryParse(S("ConnectorKey"), out var connectorUid))
                return Api.Error("InvalidConnectorKey", "ConnectorKey must be a Guid.", S("ConnectorKey"));
            bool device = kind is "Devices" or "Applications";
            if (device && (string.IsNullOrEmpty(S("StoreCode")) || string.IsNullOrEmpty(S("DeviceCode"))))
                return Api.Error("InvalidCommand", "StoreCode and DeviceCode are required.", kind);
            var apiKey = cmd["ApiKeyCredentials"]?["ApiKey"]?.GetValue<string>() ?? Guid.NewGuid().ToString("N");
            keys.ApiKeys[apiKey] = true;
            var sessionKey = Guid.NewGuid().ToString("N");
            var session = cmd.DeepClone().AsObject();
            session["ProvisionSessionKey"] = sessionKey;
            session["ProvisionSnippetUrl"] = Api.BaseUrl(req) + "/POS/Provision/" + sessionKey;
            session["ConnectorUid"] = connectorUid;
            session["LoginDomain"] = loginDomain;
            session["ProvisionService"] = !device;
            session["ProvisionStore"] = !string.IsNullOrEmpty(S("StoreCode"));
            session["ProvisionDevice"] = !string.IsNullOrEmpty(S("DeviceCode"));
            session["ApiKey"] = apiKey;
            session["AccessKey"] = keys.Issue(new(loginDomain, apiKey, S("ConnectorKey"), S("StoreCode"), S("DeviceCode")));
            session["ServiceUrls"] = JsonSerializer.SerializeToNode(Discovery.UrlsFor(req, loginDomain));
            keys.Sessions[sessionKey] = session;
            return Api.Ok(session);
        });
        app.MapGet("/api/v4/ServiceProvisioning/Sessions/{key}", (string key, KeyState keys) =>
            keys.Sessions.TryGetValue(key, out var s) ? Api.Ok(s) : Api.Error("NotFound", "No provision session " + key, key, 404));
        app.MapPost("/api/v4/KeyDispenser", (AccessKeyRequest r, KeyState keys) =>
            r.ApiKey != null && keys.ApiKeys.ContainsKey(r.ApiKey)
                ? Api.Ok(keys.Issue(new(r.LoginDomain, r.ApiKey, r.ConnectorKey, null, null)))
                : Api.Error("InvalidApiKey", "Unknown API key.", r.LoginDomain));
        // Stand-in only: make an API key known.
        app.MapPost("/stand-in/ApiKeys/{apiKey}", (string apiKey, KeyState keys) => { keys.ApiKeys[apiKey] = true; return Api.Ok(); });
        // Stand-in only: the access keys issued for an API key.
        app.MapGet("/stand-in/ApiKeys/{apiKey}", (string apiKey, KeyState keys) => Api.Ok(keys.AccessKeys.Where(k => k.Value.ApiKey == apiKey).Select(k => k.Key).ToList()));
    }
}
