namespace lorlaVel.Access
{
    /// <summary>
    /// Body of a key dispenser request: the key pair and the login domain it is for.
    /// </summary>
    public class AccessKeyRequest
    {
        public string ApiKey { get; set; }
        public string ConnectorKey { get; set; }
        public string LoginDomain { get; set; }
    }
}
