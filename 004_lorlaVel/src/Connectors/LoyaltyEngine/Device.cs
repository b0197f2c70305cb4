namespace lorlaVel.Connectors.LoyaltyEngine
{
    public class DeviceSession
    {
        public string Key { get; set; }
    }

    /// <summary>
    /// What the engine holds for a register: the shipping and sales-tax allocation codes.
    /// </summary>
    public class DeviceProfile
    {
        public string ShippingAllocationCode { get; set; }
        public string SalesTaxAllocationCode { get; set; }
    }

    public class RegisterDeviceCommand : lorlaVel.Commands.lorlaVelCommand
    {
        public string MachineName { get; set; }
        public string Version { get; set; }
    }
}
