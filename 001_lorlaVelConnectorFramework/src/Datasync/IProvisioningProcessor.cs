using System.Threading.Tasks;
using lorlaVel.Entities.ServiceIntegration;

namespace lorlaVel.ConnectorFramework.Datasync
{
    /// <summary>
    /// Handles the provisioning webhooks and the status check.
    /// </summary>
    public interface IProvisioningProcessor
    {
        Task<object> GetConfigurationDefinitionAsync();
        Task ProvisionServiceAsync(ProvisionServiceWebhookCommand command);
        Task DeprovisionServiceAsync(DeprovisionServiceWebhookCommand command);
        Task<bool> GetServiceStatusAsync();
    }
}
