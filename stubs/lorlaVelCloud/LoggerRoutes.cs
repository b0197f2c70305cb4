// Stands in for the lorlaVel logging service that Logger (004) uploads to.
using System.Text.Json;

public class LoggerState
{
    public class Store { public List<int> Batches = new(); public List<JsonElement> Events = new(); public int FailNext; }
    public readonly Dictionary<string, Store> ByKey = new();
    public Store For(string key) { lock (ByKey) return ByKey.TryGetValue(key, out var s) ? s : ByKey[key] = new Store(); }
}

public static class LoggerRoutes
{
    public static void MapLogger(WebApplication app)
    {
        app.MapPost("/api/v4/{key}/Logger/Multiple", (string key, List<JsonElement> events, LoggerState state) =>
        {
            var s = state.For(key);
            lock (s)
            {
                if (s.FailNext > 0) { s.FailNext--; return Api.Error("LoggingUnavailable", "Upload refused (stand-in failure requested).", key, 503); }
                s.Batches.Add(events.Count);
                s.Events.AddRange(events);
                return Api.Ok(new { status = "success", data = s.Events.Count });
            }
        });
        // Stand-in only: what was stored for a key, and a way to make its next uploads fail.
        app.MapGet("/stand-in/Logger/{key}", (string key, LoggerState state) =>
        {
            var s = state.For(key);
            lock (s) return Api.Ok(new { batches = s.Batches.ToList(), events = s.Events.ToList() });
        });
        app.MapPost("/stand-in/Logger/{key}/FailNext", (string key, int? count, LoggerState state) =>
        {
            var s = state.For(key);
            lock (s) s.FailNext = count ?? 1;
            return Api.Ok();
        });
    }
}
