/*
 * Application session request that adds no fields to the device session command.
 */
namespace lorlaVel.Connectors
{
    public class ProvisionApplicationSessionCommand : ProvisionDeviceSessionCommand
    {
        public ProvisionApplicationSessionCommand()
            :base()
        {
        }
    }
}
