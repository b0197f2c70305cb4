/*
 * Describes syncing a single entity: import, and export against a SyncMaster, each giving a batch
 * result with an entity count, plus the collected sync responses.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using lorlaVel.Connectors.Grid;
using lorlaVel.Connectors.Grid.Batches;

namespace lorlaVel.ConnectorFramework.Datasync
{
    public interface IEntitySyncProcessor
    {
	    Task<(BatchResult Result, int EntityCount)> ImportAsync();
	    Task<(BatchResult Result, int EntityCount)> ExportAsync(SyncMaster master);
        IList<EntitySyncResponse> GetEntitySyncResponses();
    }
}
