namespace lorlaVel.Connectors
{
    /// <summary>
    /// Where each platform service of a login domain lives.
    /// </summary>
    public class ServiceUrls
    {
        public string LoginDomain { get; set; }
        public string POSSnippetsUrl { get; set; }
        public string GridApiUrl { get; set; }
        public string LoyaltyEngineApiUrl { get; set; }
        public string PaymentApiUrl { get; set; }
        public string LoggingApiUrl { get; set; }
    }
}
