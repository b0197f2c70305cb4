/*
 * Builds a connector run context through three static factories, and each of them ends in
 * CreateAsync. CreateAsync wires the grid and loyalty clients to the access key and loads the
 * connector configuration from the grid. Custom settings come from that configuration and can be
 * changed for the rest of the run. Custom state data sits in the batch profile's dictionary, which
 * every setter replaces with a fresh copy. All contexts share one static HttpClient.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using lorlaVel.Connectors;
using lorlaVel.Connectors.Grid;
using lorlaVel.Connectors.LoyaltyEngine;
using lorlaVel.Entities.ServiceIntegration;
using lorlaVel.Utilities;
using Newtonsoft.Json.Linq;

namespace lorlaVel.ConnectorFramework
{
    /// <summary>
    /// The context of one connector run, built from a webhook command, a session or access key, or
    /// an API key. The service URLs come from the domain service; a custom grid URL overrides the
    /// grid's. The custom state data lives in the batch profile, so closing the batch with
    /// IntegrationBatchProfile.CustomStateData sends back what the run set.
    /// </summary>
    public class ConnectorContext : IConnectorContext
    {
        /// <summary>
        /// Shared by every context and by every service client created here.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient();

        /// <summary>
        /// Starts with an empty dictionary, so state can be read and set before any profile is
        /// assigned.
        /// </summary>
        private IntegrationBatchProfile _profile = new IntegrationBatchProfile { CustomStateData = new Dictionary<string, object>() };

        public string AccessKey { get; private set; }
        public string LoginDomain { get; private set; }
        public ContextInfo ContextInfo { get; } = new ContextInfo();
        public IDictionary<string, object> CustomSettings { get; private set; }
        public GridService GridService { get; private set; }
        public LoyaltyService LoyaltyService { get; private set; }
        public ServiceUrls ServiceUrls { get; private set; }
        public Logger Logger { get; } = new Logger();
        public ConnectorConfiguration Configuration { get; private set; }
        public IntegrationBatchProfile IntegrationBatchProfile => _profile;

        public static Task<IConnectorContext> CreateConnectorContextAsync(DataSyncWebhookCommand command, string customGridUrl, string customDomainUrl)
        {
            // A null command throws here, before any key lookup.
            Guard.NotNull(command, nameof(command));
            return CreateConnectorContextAsync(command.SessionKey, customGridUrl, customDomainUrl);
        }

        /// <summary>
        /// The key is a provision session key or an access key: the domain service resolves a
        /// session key first, and an unknown one is looked up as an access key.
        /// </summary>
        public static async Task<IConnectorContext> CreateConnectorContextAsync(string sessionKey, string customGridUrl, string customDomainUrl)
        {
            Guard.NotNullOrWhitespace(sessionKey, nameof(sessionKey));
            // A blank custom domain URL becomes null, so the domain calls below are not given
            // whitespace.
            var domainUrl = string.IsNullOrWhiteSpace(customDomainUrl) ? null : customDomainUrl;
            ProvisionSession session;
            try
            {
                // Only a NotFound reply falls through to the access-key lookup; any other
                // ApiException propagates.
                session = await new ProvisioningService(Http, domainUrl).GetProvisionSessionAsync(sessionKey).ConfigureAwait(false);
            }
            catch (ApiException e) when (e.StatusCode == HttpStatusCode.NotFound)
            {
                // Without a custom domain URL, the lookup goes to the built-in default domain; the
                // key is URL-escaped into the path.
                var domain = new RestClient(Http, lorlaVelService.GetBaseServiceUri(domainUrl ?? "https://domain.lorlavel.example"));
                session = await domain.GetAsync<ProvisionSession>("api/v4/ServiceProvisioning/AccessKeys/" + Uri.EscapeDataString(sessionKey)).ConfigureAwait(false);
            }
            // A missing session, or one without a login domain, stops the run here.
            if (session == null || string.IsNullOrWhiteSpace(session.LoginDomain))
                throw new lorlaVelException("Unable to resolve the login domain of key " + sessionKey);
            var urls = await lorlaVelService.GetServiceUrlsAsync(Http, session.LoginDomain, domainUrl).ConfigureAwait(false);
            // The session's own access key is preferred; when it has none, the key passed in is
            // used as the access key.
            return await CreateAsync(session.LoginDomain, session.AccessKey ?? sessionKey, urls, customGridUrl).ConfigureAwait(false);
        }

        /// <summary>
        /// The access key comes from the key dispenser of the login domain's grid.
        /// </summary>
        public static async Task<IConnectorContext> CreateConnectorContextFromApiKeyAsync(string connectorKey, string loginDomain, string apiKey, string customGridUrl, string customDomainUrl)
        {
            // Unlike the session-key path, a whitespace custom domain URL is passed on unchanged
            // here.
            var urls = await lorlaVelService.GetServiceUrlsAsync(Http, loginDomain, customDomainUrl).ConfigureAwait(false);
            // A blank custom grid URL, for example an empty string, selects the grid URL supplied
            // by the domain service.
            var gridUrl = string.IsNullOrWhiteSpace(customGridUrl) ? urls?.GridApiUrl : customGridUrl;
            Guard.NotNullOrWhitespace(gridUrl, nameof(customGridUrl), "Unable to get the grid URL of login domain " + loginDomain);
            var accessKey = await new KeyDispenser(Http, loginDomain, gridUrl).GetAccessKeyAsync(connectorKey, apiKey).ConfigureAwait(false);
            return await CreateAsync(loginDomain, accessKey, urls, customGridUrl).ConfigureAwait(false);
        }

        private static async Task<IConnectorContext> CreateAsync(string loginDomain, string accessKey, ServiceUrls urls, string customGridUrl)
        {
            // Checked before the access key, so a domain with no URLs reports that error first.
            if (urls == null)
                throw new lorlaVelException("Unable to get service URLs for login domain " + loginDomain);
            Guard.NotNullOrWhitespace(accessKey, nameof(accessKey));
            // The grid client honours the custom grid URL, but the loyalty client always uses the
            // domain-supplied loyalty URL.
            var context = new ConnectorContext
            {
                AccessKey = accessKey,
                LoginDomain = loginDomain,
                ServiceUrls = urls,
                GridService = new GridService(Http, string.IsNullOrWhiteSpace(customGridUrl) ? urls.GridApiUrl : customGridUrl, accessKey),
                LoyaltyService = new LoyaltyService(Http, urls.LoyaltyEngineApiUrl, accessKey)
            };
            // Fetched through the new grid client; a null configuration becomes an empty one, so
            // the next line cannot dereference null.
            context.Configuration = await context.GridService.GetConnectorConfigurationAsync().ConfigureAwait(false) ?? new ConnectorConfiguration();
            // Missing settings become an empty dictionary, so the lookups below need no null
            // check.
            context.CustomSettings = context.Configuration.CustomSettings ?? new Dictionary<string, object>();
            return context;
        }

        public Task SubmitLogsAsync()
        {
            // Sends the logs to the logging URL from the domain service and authenticates with the
            // run's access key.
            return Logger.SubmitLogsAsync(ServiceUrls.LoggingApiUrl, AccessKey);
        }

        public void SetAlteredCustomStateData(IDictionary<string, object> newStateData)
        {
            // Stores a copy, with null becoming empty, so later changes to the caller's dictionary
            // do not reach the profile.
            _profile.CustomStateData = new Dictionary<string, object>(newStateData ?? new Dictionary<string, object>());
        }

        public void SetCustomStateData(string key, object value)
        {
            // Adds the key or overwrites it; the dictionary is always a Dictionary, so a null key
            // throws.
            _profile.CustomStateData[key] = value;
        }

        public void SetIntegrationBatchProfile(IntegrationBatchProfile profile)
        {
            Guard.NotNull(profile, nameof(profile));
            // Swaps the incoming profile's dictionary for a copy, with null becoming empty, so
            // later edits by this context leave the caller's original dictionary alone.
            profile.CustomStateData = new Dictionary<string, object>(profile.CustomStateData ?? new Dictionary<string, object>());
            _profile = profile;
        }

        public T GetCustomStateData<T>(string key)
        {
            // A missing key yields default(T), for example 0 for int.
            return _profile.CustomStateData.TryGetValue(key, out var value) ? ConvertTo<T>(value) : default;
        }

        public T GetConnectorSettingDictionaryData<T>(string key)
        {
            return GetConnectorSettingDictionaryData(key, default(T));
        }

        public T GetConnectorSettingDictionaryData<T>(string key, T defaultValue)
        {
            // A missing key or a stored null both yield defaultValue.
            return CustomSettings.TryGetValue(key, out var value) && value != null ? ConvertTo<T>(value) : defaultValue;
        }

        public void AddTempConnectorSettingToDictionaryData(string key, string value)
        {
            // Changes only this context's settings dictionary. A later read converts the stored
            // string through ConvertTo, so "5" read as int gives 5.
            CustomSettings[key] = value;
        }

        /// <summary>
        /// Values read back from JSON arrive as long, string, DateTime or JToken.
        /// </summary>
        private static T ConvertTo<T>(object value)
        {
            // A value already of type T is returned as is. Otherwise it is converted through JSON,
            // so a stored long 5 read as int goes through JToken.FromObject(5L).ToObject<int>()
            // and gives 5.
            return value == null ? default : value is T t ? t : JToken.FromObject(value).ToObject<T>();
        }
    }
}
