namespace lorlaVel.Connectors
{
    /// <summary>
    /// Session-setup request; ConnectorKey, the integration's identifying key, is inherited.
    /// </summary>
    public class ProvisionSessionRequest : ProvisionSessionCommand
    {
        public ProvisionSessionRequest() { }
    }
}
