/*
 * Plugin session request carrying only the shared provisioning command fields.
 */
namespace lorlaVel.Connectors
{
    public class ProvisionPluginSessionCommand : ProvisionSessionCommand
    {
        public ProvisionPluginSessionCommand()
        {
        }
    }
}
