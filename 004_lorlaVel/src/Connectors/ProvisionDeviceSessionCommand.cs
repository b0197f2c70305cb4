/*
 * Provisioning request for a device session, adding device, store and organisational-unit codes
 * and names to the shared command fields; ProvisioningService posts it to the Devices path.
 */
namespace lorlaVel.Connectors
{
    public class ProvisionDeviceSessionCommand : ProvisionSessionCommand
    {
        public ProvisionDeviceSessionCommand()
            : base()
        {
        }

        public string DeviceCode { get; set; }
        public string DeviceName { get; set; }
        public string StoreCode { get; set; }
        public string StoreName { get; set; }
        public string OrgUnitCode { get; set; }
        public string OrgUnitName { get; set; }
    }

}
