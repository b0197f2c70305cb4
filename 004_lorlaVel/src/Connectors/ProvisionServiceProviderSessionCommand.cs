/*
 * Service-provider session request carrying only the shared provisioning command fields.
 */
namespace lorlaVel.Connectors
{
    public class ProvisionServiceProviderSessionCommand : ProvisionSessionCommand
    {
        public ProvisionServiceProviderSessionCommand()
        {
        }
    }
}
