/*
 * Base for every provisioning request: a queued command carrying a connector key, three optional
 * credential variants, and staging, partner and edition options.
 */
using lorlaVel.Commands;
using System;
using System.Dynamic;

namespace lorlaVel.Connectors
{
    public abstract class ProvisionSessionCommand : QueuedCommand
    {
        public ProvisionSessionCommand()
        {
            // CustomSettings starts as an empty ExpandoObject so callers can add members to it
            // without a null check.
            CustomSettings = new ExpandoObject();
        }

        public string ConnectorKey { get; set; }

        [Obsolete]
        public string ApplicationApiKey { get; set; }

        public BasicAuthCredentials BasicAuthCredentials { get; set; }

        public ApiKeyCredentials ApiKeyCredentials { get; set; }

        public OAuthClientCredentials OAuthClientCredentials { get; set; }

        public bool UseStagingServiceUrl { get; set; }

        public string ReferralPartnerCode { get; set; }

        public string EditionProductCode { get; set; }

        public dynamic CustomSettings { get; set; }
    }
}
