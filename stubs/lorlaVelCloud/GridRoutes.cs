// Stands in for the lorlaVel grid (GridService in 004): check-in, integration batches and their state
// data, import changes with acks, queued export changes, remote commands and the lookups, per login domain.
using System.Text.Json.Nodes;

public class GridState
{
    public class Domain
    {
        public string LoginDomain;
        public DateTime? LastSync;
        public bool SyncRequested;
        public JsonObject State = new(), Settings = new(), LastClose;
        public readonly HashSet<Guid> OpenBatches = new();
        public readonly Dictionary<string, Dictionary<string, JsonObject>> Held = new(StringComparer.OrdinalIgnoreCase);
        public readonly Dictionary<string, List<JsonObject>> Exports = new(StringComparer.OrdinalIgnoreCase);
        public readonly List<JsonObject> Commands = new();
        public Dictionary<string, JsonObject> Of(string entity) => Held.TryGetValue(entity, out var s) ? s : Held[entity] = new();
        public List<JsonObject> ExportsOf(string entity) => Exports.TryGetValue(entity, out var s) ? s : Exports[entity] = new();
        public bool Holds(string entity, string code) => Of(entity).ContainsKey(code) || Of(entity).Values.Any(v => Str(v, "Code") == code);
    }

    public readonly Dictionary<string, Domain> Domains = new(StringComparer.OrdinalIgnoreCase);
    public readonly int SyncIntervalSeconds;
    public GridState(IConfiguration config) => SyncIntervalSeconds = int.TryParse(config["SyncIntervalSeconds"], out var s) ? s : 3600;
    public Domain For(string loginDomain) { lock (Domains) return Domains.TryGetValue(loginDomain, out var d) ? d : Domains[loginDomain] = new Domain { LoginDomain = loginDomain }; }
    public static string Str(JsonObject o, string name) => o?[name] is JsonValue v && v.TryGetValue(out string s) && s != "" ? s : null;
}

public static class GridRoutes
{
    // Entities to sync in this order (a reference must arrive before what refers to it).
    // Direction: 1 Import, 2 Export, 3 Both; SyncMaster: 1 lorlaVel, 2 External, 3 Both.
    static readonly (string Entity, int Direction, int Master)[] Profiles = {
        ("Supplier", 1, 2), ("ReasonCode", 1, 2), ("Category", 1, 2), ("CustomFieldListValue", 1, 2), ("ProductMatrix", 1, 2),
        ("Product", 1, 2), ("ProductVariant", 1, 2), ("SOHAllocated", 1, 2), ("ShippingAddress", 3, 3), ("InventoryTransaction", 2, 1) };

    // A saved entity whose reference (field) names nothing held of that type is acked Failed.
    static readonly Dictionary<string, (string Field, string Entity)[]> References = new(StringComparer.OrdinalIgnoreCase)
    {
        ["Category"] = new[] { ("DepartmentCode", "Department") },
        ["Product"] = new[] { ("CategoryCode", "Category") },
        ["ProductVariant"] = new[] { ("MatrixCode", "ProductMatrix") },
        ["CustomFieldListValue"] = new[] { ("FieldCode", "ProductFieldSchema") },
        ["SOHAllocated"] = new[] { ("InventoryLocationCode", "InventoryLocation"), ("ProductCode", "Product") },
    };

    const int Confirmed = 1, Synced = 2, Failed = 3, FirstDeleteChangeType = 5;

    static string KeyOf(JsonObject change, JsonObject entity) =>
        GridState.Str(change, "ExternalId") ?? GridState.Str(entity, "ExternalId") ?? GridState.Str(entity, "Code")
        ?? (entity == null ? null : GridState.Str(entity, "InventoryLocationCode") + "~" + GridState.Str(entity, "ProductCode"));

    // Runs the handler on the key's domain under its lock; an access key no one issued is refused.
    static IResult With(string key, KeyState keys, GridState grid, Func<GridState.Domain, IResult> handler)
    {
        if (!keys.AccessKeys.TryGetValue(key, out var info)) return Api.Error("InvalidAccessKey", "Unknown access key.", key);
        var d = grid.For(info.LoginDomain);
        lock (d) return handler(d);
    }

    public static void MapGrid(WebApplication app)
    {
        // Domain service: the login domain of an access key (ConnectorContext asks when a key is no provision session key).
        app.MapGet("/api/v4/ServiceProvisioning/AccessKeys/{key}", (string key, KeyState keys) => keys.AccessKeys.TryGetValue(key, out var info)
            ? Api.Ok(new { info.LoginDomain, AccessKey = key }) : Api.Error("NotFound", "No access key " + key, key, 404));
        var api = app.MapGroup("/api/v4/{key}");
        api.MapPost("/Connector/Checkin", (string key, KeyState keys, GridState grid) => With(key, keys, grid, d =>
        {
            var now = DateTime.UtcNow;
            var due = d.SyncRequested || d.LastSync == null || now >= d.LastSync.Value.AddSeconds(grid.SyncIntervalSeconds);
            if (due) { d.SyncRequested = false; d.LastSync = now; }
            var next = d.LastSync.Value.AddSeconds(grid.SyncIntervalSeconds);
            return Api.Ok(new { Status = 0, SecondsToDelay = due ? 0 : (int)Math.Ceiling((next - now).TotalSeconds), NextSyncTime = next, SyncNow = due });
        }));
        api.MapGet("/Connector/Configuration", (string key, KeyState keys, GridState grid) => With(key, keys, grid, d =>
            Api.Ok(new { d.LoginDomain, CustomSettings = d.Settings })));
        api.MapPost("/Batches/Start", (string key, JsonObject command, KeyState keys, GridState grid) => With(key, keys, grid, d =>
        {
            var uid = Guid.NewGuid();
            d.OpenBatches.Add(uid);
            return Api.Ok(new
            {
                BatchUid = uid, CustomStateData = d.State, PendingRemoteCommands = d.Commands.Any(c => c["Results"] == null),
                EntitySyncProfiles = Profiles.Select(p => new { EntityName = p.Entity, p.Direction, SyncMaster = p.Master, PageSize = 500 })
            });
        }));
        api.MapPost("/Batches/Close", (string key, JsonObject command, KeyState keys, GridState grid) => With(key, keys, grid, d =>
        {
            if (!Guid.TryParse(GridState.Str(command, "BatchUid"), out var uid) || !d.OpenBatches.Remove(uid))
                return Api.Error("BatchNotFound", "No open batch " + command["BatchUid"], key);
            if (command["CustomStateData"] is JsonObject state) d.State = (JsonObject)state.DeepClone();
            d.LastClose = (JsonObject)command.DeepClone();
            return Api.Ok();
        }));
        api.MapPost("/Sync/{entity}/Imports", (string key, string entity, JsonArray changes, KeyState keys, GridState grid) => With(key, keys, grid, d =>
        {
            var store = d.Of(entity);
            var acks = new List<object>();
            foreach (var change in changes.OfType<JsonObject>())
            {
                var e = change["Entity"] as JsonObject;
                var ext = KeyOf(change, e);
                string error = ext == null ? "No ExternalId." : null;
                Guid? uid = ext != null && store.TryGetValue(ext, out var held) ? Guid.Parse(GridState.Str(held, "Uid")) : null;
                if (error == null && ((int?)change["ChangeType"] ?? 0) >= FirstDeleteChangeType) store.Remove(ext);
                else if (error == null && e == null) error = "No entity.";
                else if (error == null)
                {
                    foreach (var (field, target) in References.GetValueOrDefault(entity, Array.Empty<(string, string)>()))
                        if (GridState.Str(e, field) is string code && !d.Holds(target, code)) error ??= $"{target} '{code}' not found.";
                    if (error == null) { e = (JsonObject)e.DeepClone(); uid ??= Guid.NewGuid(); e["Uid"] = uid.ToString(); store[ext] = e; }
                }
                acks.Add(new { EntityUid = uid ?? Guid.Empty, ExternalId = ext, SourceExternalId = ext, Status = error == null ? Confirmed : Failed, Error = error });
            }
            return Api.Ok(acks);
        }));
        api.MapGet("/Sync/{entity}/Exports", (string key, string entity, int? count, KeyState keys, GridState grid) => With(key, keys, grid, d =>
            Api.Ok(d.ExportsOf(entity).Take(count ?? 100).Select(c => c.DeepClone()).ToList())));
        // Applied changes (Confirmed, or Synced as ShippingAddress acks them) leave the queue; failed ones stay with their error.
        api.MapPost("/Sync/{entity}/Exports/Acks", (string key, string entity, JsonArray acks, KeyState keys, GridState grid) => With(key, keys, grid, d =>
        {
            var pending = d.ExportsOf(entity);
            foreach (var ack in acks.OfType<JsonObject>())
            {
                var change = pending.FirstOrDefault(c => GridState.Str(c, "EntityUid") == GridState.Str(ack, "EntityUid"));
                if (change == null) continue;
                if ((int?)ack["Status"] is Confirmed or Synced) pending.Remove(change);
                else change["Error"] = ack["Error"]?.DeepClone();
            }
            return Api.Ok(pending.Count);
        }));
        api.MapGet("/RemoteCommands", (string key, KeyState keys, GridState grid) => With(key, keys, grid, d =>
            Api.Ok(d.Commands.Where(c => c["Results"] == null).Select(c => c.DeepClone()).ToList())));
        api.MapPost("/RemoteCommands/Results", (string key, JsonObject command, KeyState keys, GridState grid) => With(key, keys, grid, d =>
        {
            var saved = 0;
            foreach (var done in (command["ProcessedRemoteCommands"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                foreach (var c in d.Commands.Where(c => GridState.Str(c, "CommandId") == GridState.Str(done, "CommandId")))
                { c["Results"] = done["Results"]?.DeepClone(); saved++; }
            return Api.Ok(saved);
        }));
        api.MapGet("/Products/FieldSchemas", (string key, KeyState keys, GridState grid) => With(key, keys, grid, d =>
            Api.Ok(d.Of("ProductFieldSchema").Values.Select(v => v.DeepClone()).ToList())));
        api.MapGet("/ProductVariants/ByCode", (string key, string code, KeyState keys, GridState grid) => With(key, keys, grid, d =>
            Api.Ok(d.Of("ProductVariant").Values.FirstOrDefault(v => GridState.Str(v, "ProductCode") == code)?.DeepClone())));
        api.MapGet("/InventoryLocations", (string key, KeyState keys, GridState grid) => With(key, keys, grid, d =>
            Api.Ok(d.Of("InventoryLocation").Values.Select(v => v.DeepClone()).ToList())));

        // Stand-in only: make an access key known, request a sync, hold entities (departments, field
        // schemas, locations), queue export changes and remote commands, set settings, read the domain.
        var si = app.MapGroup("/stand-in/Grid");
        si.MapPost("/AccessKeys/{key}", (string key, string loginDomain, KeyState keys) =>
        {
            keys.AccessKeys[key] = new KeyState.AccessKeyInfo(loginDomain ?? app.Configuration["LoginDomain"] ?? "standin", null, null, null, null);
            return Api.Ok();
        });
        si.MapPost("/{key}/SyncNow", (string key, KeyState keys, GridState grid) => With(key, keys, grid, d => { d.SyncRequested = true; return Api.Ok(); }));
        si.MapPost("/{key}/Held/{entity}", (string key, string entity, JsonArray entities, KeyState keys, GridState grid) => With(key, keys, grid, d =>
        {
            foreach (var e in entities.OfType<JsonObject>()) { var c = (JsonObject)e.DeepClone(); c["Uid"] = Guid.NewGuid().ToString(); d.Of(entity)[KeyOf(null, e)] = c; }
            return Api.Ok(d.Of(entity).Count);
        }));
        si.MapPost("/{key}/Exports/{entity}", (string key, string entity, JsonArray entities, KeyState keys, GridState grid) => With(key, keys, grid, d =>
        {
            var uids = new List<Guid>();
            foreach (var e in entities.OfType<JsonObject>())
            {
                var uid = Guid.TryParse(GridState.Str(e, "Uid"), out var u) && u != Guid.Empty ? u : Guid.NewGuid();
                var c = (JsonObject)e.DeepClone();
                c["Uid"] = uid.ToString();
                d.ExportsOf(entity).Add(new JsonObject { ["EntityUid"] = uid.ToString(), ["ExternalId"] = GridState.Str(e, "ExternalId"), ["ChangeType"] = 2, ["Entity"] = c });
                uids.Add(uid);
            }
            return Api.Ok(uids);
        }));
        si.MapPost("/{key}/RemoteCommands", (string key, List<string> commands, KeyState keys, GridState grid) => With(key, keys, grid, d =>
        {
            var added = commands.Select(c => new JsonObject { ["CommandId"] = Guid.NewGuid().ToString(), ["Command"] = c, ["Results"] = null }).ToList();
            d.Commands.AddRange(added);
            return Api.Ok(added.Select(c => c["CommandId"].DeepClone()).ToList());
        }));
        si.MapPost("/{key}/Settings", (string key, JsonObject settings, KeyState keys, GridState grid) => With(key, keys, grid, d =>
        {
            foreach (var (name, value) in settings) d.Settings[name] = value?.DeepClone();
            return Api.Ok();
        }));
        si.MapGet("/{key}", (string key, KeyState keys, GridState grid) => With(key, keys, grid, d =>
            Api.Ok(new { d.LoginDomain, d.State, d.LastClose, d.Held, d.Exports, d.Commands, OpenBatches = d.OpenBatches.Count })));
    }
}
