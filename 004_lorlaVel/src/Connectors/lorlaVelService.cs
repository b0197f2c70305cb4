using System;
using System.Net.Http;
using System.Threading.Tasks;
using lorlaVel.Utilities;

namespace lorlaVel.Connectors
{
    /// <summary>
    /// Finds the service URLs of a login domain.
    /// </summary>
    public static class lorlaVelService
    {
        /// <summary>
        /// Asks the domain service (GET api/v4/ServiceUrls/{loginDomain}). An empty domainUrl falls
        /// back to the default domain service host. The caller's HttpClient is left undisposed.
        /// </summary>
        public static Task<ServiceUrls> GetServiceUrlsAsync(HttpClient httpClient, string loginDomain, string domainUrl)
        {
            Guard.NotNullOrWhitespace(loginDomain, nameof(loginDomain));
            if (string.IsNullOrEmpty(domainUrl))
                domainUrl = "https://domain.lorlavel.example";

            var client = new RestClient(httpClient, GetBaseServiceUri(domainUrl));
            return client.GetAsync<ServiceUrls>(new RestRequest("api/v4/ServiceUrls/" + Uri.EscapeDataString(loginDomain)));
        }

        /// <summary>
        /// The URL with a trailing slash, so relative resources keep its path
        /// ("http://h/logging" + "api/v4/x" gives "http://h/logging/api/v4/x").
        /// </summary>
        public static Uri GetBaseServiceUri(string url)
        {
            Guard.NotNullOrWhitespace(url, nameof(url));
            url = url.Trim();
            return new Uri(url.EndsWith("/") ? url : url + "/");
        }
    }
}
