using lorlaVel.Access;

namespace lorlaVel.Connectors
{
    public class ProvisionBackofficeConnectorSessionCommand : ProvisionSessionCommand
    {
        /// <summary>
        /// The scope is exposed as a public property so it travels with the command.
        /// </summary>
        public ProvisionBackofficeConnectorSessionCommand(ConnectorScope connectorScope)
        {
            ConnectorScope = connectorScope;
        }

        public ConnectorScope ConnectorScope { get; set; }

        /// <summary>
        /// These device, store and org unit fields mirror ProvisionDeviceSessionCommand.
        /// </summary>
        public string DeviceCode { get; set; }
        public string DeviceName { get; set; }
        public string StoreCode { get; set; }
        public string StoreName { get; set; }
        public string OrgUnitCode { get; set; }
        public string OrgUnitName { get; set; }
    }
}
