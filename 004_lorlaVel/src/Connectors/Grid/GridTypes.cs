using System;
using System.Collections.Generic;
using lorlaVel.Entities;

namespace lorlaVel.Connectors.Grid
{
    /// <summary>
    /// Outcome of a batch or of one entity's sync (not lorlaVel.Entities.BatchResult).
    /// </summary>
    public enum BatchResult
    {
        Success = 0,
        CompletedWithErrors = 1,
        Failure = 2
    }

    /// <summary>
    /// Returned when a batch starts: the state data stored by the last close (empty the first
    /// time), whether remote commands wait, and which entities to sync in which direction.
    /// </summary>
    public class IntegrationBatchProfile
    {
        public Guid BatchUid { get; set; }
        public IDictionary<string, object> CustomStateData { get; set; }
        public bool? PendingRemoteCommands { get; set; }
        public List<EntitySyncProfile> EntitySyncProfiles { get; set; }
    }

    public class EntitySyncProfile
    {
        public string EntityName { get; set; }
        public SyncDirection Direction { get; set; }
        public SyncMaster SyncMaster { get; set; }
        public int PageSize { get; set; }
    }

    /// <summary>
    /// The connector's configuration held by the grid; CustomSettings holds settings such as
    /// InventoryTransactionReasonCode.
    /// </summary>
    public class ConnectorConfiguration
    {
        public string LoginDomain { get; set; }
        public Dictionary<string, object> CustomSettings { get; set; }
    }

    /// <summary>
    /// Result of one entity's sync in a batch.
    /// </summary>
    public class EntitySyncResponse
    {
        public string EntityName { get; set; }
        public BatchResult Result { get; set; }
        public int EntityCount { get; set; }
        public string Message { get; set; }
    }

    public class Category : IEntity
    {
        public Guid Uid { get; set; }
        public string Code { get; set; }
        public string DepartmentCode { get; set; }
        public string Name { get; set; }
        public string ExternalId { get; set; }
    }

    public class ReasonCode : IEntity
    {
        public Guid Uid { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string ExternalId { get; set; }
    }
}
