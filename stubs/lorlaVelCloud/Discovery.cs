// Stands in for the lorlaVel service-URL discovery: every service URL points at this stand-in.
using System.Collections.Concurrent;

public class DiscoveryState
{
    public readonly ConcurrentDictionary<string, Guid> Uids = new(StringComparer.OrdinalIgnoreCase);
}

public static class Discovery
{
    public static Dictionary<string, object> UrlsFor(HttpRequest req, DiscoveryState state, string loginDomain)
    {
        var b = Api.BaseUrl(req);
        var urls = new Dictionary<string, object> { ["Uid"] = state.Uids.GetOrAdd(loginDomain, _ => Guid.NewGuid()), ["LoginDomain"] = loginDomain };
        foreach (var name in new[] { "DirectorUrl", "WebSnippetsUrl", "MyRewardsUrl", "GridApiUrl", "LoyaltyEngineApiUrl",
            "EngagementEngineApiUrl", "OrderEngineApiUrl", "ServiceProviderGatewayApiUrl", "WebSnippetsApiUrl",
            "PaymentApiUrl", "LoggingApiUrl", "DirectorApiUrl", "VsfApiUrl" })
            urls[name] = b;
        urls["POSSnippetsUrl"] = b + "/POS";
        return urls;
    }

    public static void MapDiscovery(WebApplication app) =>
        app.MapGet("/api/v4/ServiceUrls/{loginDomain}", (string loginDomain, HttpRequest req, DiscoveryState state) =>
            Api.Ok(UrlsFor(req, state, loginDomain)));
}
