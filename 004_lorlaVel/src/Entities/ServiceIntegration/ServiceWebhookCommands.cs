/*
 * Three property-only command payloads deriving from lorlaVelCommand, for provisioning,
 * deprovisioning and data syncing a service webhook.
 */
using lorlaVel.Commands;
using Newtonsoft.Json;
using System;
using System.Text.Json.Serialization;

namespace lorlaVel.Entities.ServiceIntegration
{
    public class ProvisionServiceWebhookCommand : lorlaVelCommand
    {
        public string LoginDomain { get; set; }
        public string ApiKey { get; set; }
        public Guid ServiceIntegrationUid { get; set; }
        public string CustomDomainUrl { get; set; }
        public ServiceConfiguration Configuration { get; set; }
    }

    /// <summary>
    /// Same identifying fields as the provision command, minus the custom domain URL and
    /// configuration.
    /// </summary>
    public class DeprovisionServiceWebhookCommand : lorlaVelCommand
    {
        public string LoginDomain { get; set; }
        public string ApiKey { get; set; }
        public Guid ServiceIntegrationUid { get; set; }
    }

    /// <summary>
    /// Carries a session key instead of a login domain and API key.
    /// </summary>
    public class DataSyncWebhookCommand : lorlaVelCommand
    {
        public string SessionKey { get; set; }
        public Guid ServiceIntegrationUid { get; set; }
    }
}
