/*
 * Sends provisioning requests to the domain service. Each Create method posts its command type to
 * its own Sessions path and reads the reply as a ProvisionSession. GetProvisionSessionAsync
 * fetches an existing session by key, and all calls share the one RestClient built in the
 * constructor.
 */
using System;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading;
using System.Threading.Tasks;

namespace lorlaVel.Connectors
{

    public class ProvisioningService
    {
        private RestClient _client;
        /// <summary>
        /// Only null falls back to the built-in domain host; an empty string is passed on
        /// unchanged.
        /// </summary>
        public ProvisioningService(HttpClient httpClient, string domainServiceUrl = null)
        {
            _client = new RestClient(httpClient, domainServiceUrl ?? "https://domain.lorlavel.example");
        }


        /// <summary>
        /// Application commands derive from device commands, yet this posts to the Applications
        /// path rather than Devices; the optional token is handed straight to the client.
        /// </summary>
        public async Task<ProvisionSession> CreateProvisionApplicationSessionAsync(ProvisionApplicationSessionCommand provisionCommand, CancellationToken? token = null)
        {
            var apiRequest = new RestRequest<ProvisionApplicationSessionCommand>("api/v4/ServiceProvisioning/Sessions/Applications", provisionCommand);
            // ConfigureAwait(false) lets the continuation run without returning to the caller's
            // synchronization context.
            return await _client.PostAsync<ProvisionApplicationSessionCommand, ProvisionSession>(apiRequest, token).ConfigureAwait(false);
        }

        public async Task<ProvisionSession> CreateProvisionDeviceSessionAsync(ProvisionDeviceSessionCommand provisionDeviceCommand, CancellationToken? token = null)
        {
            var apiRequest = new RestRequest<ProvisionDeviceSessionCommand>("api/v4/ServiceProvisioning/Sessions/Devices", provisionDeviceCommand);
            return await _client.PostAsync<ProvisionDeviceSessionCommand, ProvisionSession>(apiRequest, token).ConfigureAwait(false);
        }

        public async Task<ProvisionSession> CreateProvisionServiceProviderSessionAsync(ProvisionServiceProviderSessionCommand provisionCommand, CancellationToken? token = null)
        {
            var apiRequest = new RestRequest<ProvisionServiceProviderSessionCommand>("api/v4/ServiceProvisioning/Sessions/ServiceProviders", provisionCommand);
            return await _client.PostAsync<ProvisionServiceProviderSessionCommand, ProvisionSession>(apiRequest, token).ConfigureAwait(false);
        }

        public async Task<ProvisionSession> CreateProvisionPluginSessionAsync(ProvisionPluginSessionCommand provisionCommand, CancellationToken? token = null)
        {
            var apiRequest = new RestRequest<ProvisionPluginSessionCommand>("api/v4/ServiceProvisioning/Sessions/Plugins", provisionCommand);
            return await _client.PostAsync<ProvisionPluginSessionCommand, ProvisionSession>(apiRequest, token).ConfigureAwait(false);
        }

        /// <summary>
        /// The key is appended to the path unescaped, so key "k1" requests
        /// "api/v4/ServiceProvisioning/Sessions/k1".
        /// </summary>
        public async Task<ProvisionSession> GetProvisionSessionAsync(string provisionKey, CancellationToken? token = null)
        {
            var request = new RestRequest("api/v4/ServiceProvisioning/Sessions/" + provisionKey);
            return await _client.GetAsync<ProvisionSession>(request, token).ConfigureAwait(false);
        }
    }
}
