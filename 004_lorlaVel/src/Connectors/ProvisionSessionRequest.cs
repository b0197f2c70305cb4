/*
 * Re-exposes the command's connector key through a forwarding property.
 */
namespace lorlaVel.Connectors
{
    public class ProvisionSessionRequest : ProvisionSessionCommand
    {
        public ProvisionSessionRequest() { }

        /// <summary>
        /// Hides the inherited member but reads and writes the base value.
        /// </summary>
        public new string ConnectorKey { get => base.ConnectorKey; set => base.ConnectorKey = value; }
    }
}
