using lorlaVel.Access;
using lorlaVel.Utilities;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading.Tasks;

namespace  lorlaVel.Connectors
{
    /// <summary>
    /// The key dispenser generates access keys based on a connector key and api key combination
    /// </summary>
    public class KeyDispenser
    {
        private RestClient _client;
        private string _loginDomain;


        /// <summary>
        /// The login domain is held here and copied into every access key request, so one dispenser
        /// serves a single domain.
        /// </summary>
        public KeyDispenser(HttpClient httpClient, string loginDomain, string gridServiceUrl)
        {
            _loginDomain = loginDomain;
            // Requests go to the grid service URL, not the login domain.
            _client = new RestClient(httpClient, gridServiceUrl);
        }

        /// <summary>
        /// Gets an access key based on the provide connector key, api key combination.
        /// </summary>
        /// <param name="connectorKey">connectory key granted to the application</param>
        /// <param name="apiKey">api key granted to the application.</param>
        /// <returns>
        /// The access key returned by the key dispenser service.
        /// </returns>
        /// <seealso cref="KeyDispenser"/>
        public async Task<string> GetAccessKeyAsync(string connectorKey, string apiKey)
        {
            // The key pair and login domain are posted together as one request body.
            var request = new RestRequest<AccessKeyRequest>("/api/v4/KeyDispenser", new AccessKeyRequest()
            {
                ApiKey = apiKey,
                ConnectorKey = connectorKey,
                LoginDomain = _loginDomain
            });

            return await _client.PostAsync<AccessKeyRequest, string>(request);

        }


        /// <summary>
        /// Gets an access key based on the provide connector key, api key combination.
        /// </summary>
        /// <param name="connectorKey">connectory key granted to the application</param>
        /// <param name="apiKey">api key granted to the application.</param>
        /// <returns>
        /// The access key returned by the key dispenser service.
        /// </returns>
        /// <seealso cref="KeyDispenser"/>
        public string GetAccessKey(string connectorKey, string apiKey)
        {
            // Blocks the calling thread until the async call completes; it exists for callers that
            // cannot await.
            return AsyncHelper.RunSync(() => GetAccessKeyAsync(connectorKey, apiKey));
        }
    }
}
