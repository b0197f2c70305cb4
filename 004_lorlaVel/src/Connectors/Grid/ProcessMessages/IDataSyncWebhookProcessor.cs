using System.Collections.Generic;
using System.Threading.Tasks;
using lorlaVel.Connectors.Grid.ServiceIntegration;
using lorlaVel.Entities.ServiceIntegration;

namespace lorlaVel.Connectors.Grid.ProcessMessages
{
    /// <summary>
    /// Runs a data sync when the data-sync webhook fires (the command is null when the connector
    /// starts the sync itself).
    /// </summary>
    public interface IDataSyncWebhookProcessor
    {
        Task StartDataSyncAsync(DataSyncWebhookCommand command);
        Task<IEnumerable<EntityFieldMappingInfo>> GetEntityFieldMappingInfoAsync();
    }
}
