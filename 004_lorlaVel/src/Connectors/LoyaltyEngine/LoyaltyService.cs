using System;
using System.Net.Http;

namespace lorlaVel.Connectors.LoyaltyEngine
{
    /// <summary>
    /// Client of the loyalty engine. Every route is the base URL + "api/v4/{key}/..." (the key in
    /// the path, as Logger does), JSON both ways, and the reply envelope is unwrapped by RestClient.
    /// The key is the access key when asking for a device session and the session key after that.
    /// </summary>
    public class LoyaltyService
    {
        public SystemResource SystemResource { get; }

        public CartResource CartResource { get; }

        public LoyaltyService(HttpClient client, string url, string key)
        {
            var restClient = new RestClient(client, lorlaVelService.GetBaseServiceUri(url));
            var root = "api/v4/" + Uri.EscapeDataString(key ?? "") + "/";
            SystemResource = new SystemResource(restClient, root + "System/");
            CartResource = new CartResource(restClient, root + "Carts/");
        }

        internal static string Query(string deviceCode, string storeCode)
        {
            return "deviceCode=" + Uri.EscapeDataString(deviceCode ?? "") + "&storeCode=" + Uri.EscapeDataString(storeCode ?? "");
        }
    }
}
