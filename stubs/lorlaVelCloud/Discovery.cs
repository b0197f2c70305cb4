// Stands in for the lorlaVel service-URL discovery: every service URL points at this stand-in.

public static class Discovery
{
    public static Dictionary<string, object> UrlsFor(HttpRequest req, string loginDomain)
    {
        var b = Api.BaseUrl(req);
        var urls = new Dictionary<string, object> { ["LoginDomain"] = loginDomain };
        foreach (var name in new[] { "GridApiUrl", "LoyaltyEngineApiUrl", "PaymentApiUrl", "LoggingApiUrl" })
            urls[name] = b;
        urls["POSSnippetsUrl"] = b + "/POS";
        return urls;
    }

    public static void MapDiscovery(WebApplication app) =>
        app.MapGet("/api/v4/ServiceUrls/{loginDomain}", (string loginDomain, HttpRequest req) =>
            Api.Ok(UrlsFor(req, loginDomain)));
}
