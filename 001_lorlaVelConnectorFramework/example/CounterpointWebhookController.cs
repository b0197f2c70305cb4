/*
 * Exposes the connector's webhook endpoints under api/webhooks through Web API attribute routing.
 * ConfigurationDefinition, Provision, Deprovision and DataSync forward the custom grid URL and a
 * domain URL to the base class's handlers. The domain URL falls back to the value read by
 * ConfigurationHelper. EntityFieldMappingInfo and ServiceStatus take no arguments. The base class
 * also gets the connector info and a processor factory built from that same configured domain URL.
 */
using System.Threading.Tasks;
using System.Web.Http;
using DataSyncService.ConnectorFramework;
using DataSyncService.Helper;
using lorlaVel.ConnectorFramework;
using lorlaVel.ConnectorFramework.Datasync;
using lorlaVel.Entities.ServiceIntegration;

namespace CounterpointWebhookHost
{
    /// <summary>
    /// The Counterpoint connector's webhooks: each routes to the base class's own handler. A call
    /// without bL_customDomainUrl uses the DomainUrl of the connector's settings, as the service does.
    /// </summary>
    [RoutePrefix("api/webhooks")]
    public class CounterpointWebhookController : ConnectorWebhookController
    {
        /// <summary>
        /// Read when each controller instance is constructed, then shared by the processor factory
        /// and every fallback below.
        /// </summary>
        private readonly string _domainUrl = new ConfigurationHelper().DOMAIN_URL;

        /// <summary>
        /// Created once per controller instance.
        /// </summary>
        protected override IConnectorInfo ConnectorInfo { get; } = new ConnectorInfo();

        /// <summary>
        /// An expression-bodied property, so every access builds a new factory.
        /// </summary>
        protected override IConnectorProcessorFactory ConnectorProcessorFactory => new CounterpointConnectorProcessorFactory(_domainUrl);

        /// <summary>
        /// The ?? replaces only a null domain URL; an empty string is passed on unchanged.
        /// </summary>
        [HttpGet, Route("ConfigurationDefinition")]
        public override Task<IHttpActionResult> GetConfigurationDefinitionWebhookAsync(string bL_sk, string bL_customGridUrl = null, string bL_customDomainUrl = null)
            => GetConfigurationDefinitionAsync(bL_sk, bL_customGridUrl, bL_customDomainUrl ?? _domainUrl);

        /// <summary>
        /// The command is bound from the POST body, and the URLs come from the query string.
        /// </summary>
        [HttpPost, Route("Provision")]
        public override Task<IHttpActionResult> ProvisionServiceWebhookAsync(ProvisionServiceWebhookCommand command, string bL_customGridUrl = null, string bL_customDomainUrl = null)
            => ProvisionServiceAsync(command, bL_customGridUrl, bL_customDomainUrl ?? _domainUrl);

        [HttpPost, Route("Deprovision")]
        public override Task<IHttpActionResult> DeprovisionServiceWebhookAsync(DeprovisionServiceWebhookCommand command, string bL_customGridUrl = null, string bL_customDomainUrl = null)
            => DeprovisionServiceAsync(command, bL_customGridUrl, bL_customDomainUrl ?? _domainUrl);

        [HttpPost, Route("DataSync")]
        public override Task<IHttpActionResult> DataSyncWebhookAsync(DataSyncWebhookCommand command, string bL_customGridUrl = null, string bL_customDomainUrl = null)
            => DataSyncAsync(command, bL_customGridUrl, bL_customDomainUrl ?? _domainUrl);

        /// <summary>
        /// Unlike the handlers above, this one takes neither a grid URL nor a domain URL.
        /// </summary>
        [HttpGet, Route("EntityFieldMappingInfo")]
        public override Task<IHttpActionResult> GetEntityFieldMappingInfoWebhookAsync() => GetEntityFieldMappingInfoAsync();

        [HttpGet, Route("ServiceStatus")]
        public override Task<IHttpActionResult> GetServiceStatusWebhookAsync() => GetServiceStatusAsync();
    }
}
