/*
 * Starts an integration batch for a connector name, version and machine and returns its profile.
 * It closes a batch by uid with a result and string pair and optional custom state.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using lorlaVel.Connectors.Grid;

namespace lorlaVel.ConnectorFramework.IntegrationBatch
{
    public interface IBatchProcessor
    {
        Task<IntegrationBatchProfile> StartIntegrationBatchAsync(string connectorName, string connectorVersion, string machineName);
        Task CloseIntegrationBatchAsync(Guid batchUid, Tuple<BatchResult, string> results,
            IDictionary<string, object> customStateData = null);
    }
}
