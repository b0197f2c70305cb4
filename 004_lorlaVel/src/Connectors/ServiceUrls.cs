using System;

namespace lorlaVel.Connectors
{
    /// <summary>
    /// Where each platform service of a login domain lives.
    /// </summary>
    public class ServiceUrls
    {
        public Guid Uid { get; set; }
        public string LoginDomain { get; set; }
        public string DirectorUrl { get; set; }
        public string POSSnippetsUrl { get; set; }
        public string WebSnippetsUrl { get; set; }
        public string MyRewardsUrl { get; set; }
        public string GridApiUrl { get; set; }
        public string LoyaltyEngineApiUrl { get; set; }
        public string EngagementEngineApiUrl { get; set; }
        public string OrderEngineApiUrl { get; set; }
        public string ServiceProviderGatewayApiUrl { get; set; }
        public string WebSnippetsApiUrl { get; set; }
        public string PaymentApiUrl { get; set; }
        public string LoggingApiUrl { get; set; }
        public string DirectorApiUrl { get; set; }
        public string VsfApiUrl { get; set; }
    }
}
