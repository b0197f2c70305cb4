/*
 * Request bodies for the grid's batch routes. GridService posts StartIntegrationBatchCommand to
 * Batches/Start, which returns the profile holding BatchUid, and posts
 * CloseIntegrationBatchCommand to Batches/Close.
 */
using System;
using System.Collections.Generic;
using lorlaVel.Commands;

namespace lorlaVel.Connectors.Grid.Batches
{
    public class StartIntegrationBatchCommand
    {
        public Guid Uid { get; set; }
        public string BatchTitle { get; set; }
        public string ConnecterVersion { get; set; }
        public string ConnectorMachineName { get; set; }
    }

    /// <summary>
    /// CustomStateData is kept by the grid and handed back by the next batch start.
    /// </summary>
    public class CloseIntegrationBatchCommand
    {
        public Guid Uid { get; set; }
        public Guid BatchUid { get; set; }
        /// <summary>
        /// Resolves to the grid's BatchResult (Success, CompletedWithErrors, Failure), not
        /// lorlaVel.Entities.BatchResult.
        /// </summary>
        public BatchResult Result { get; set; }
        public CommandStatus Status { get; set; }
        public string BatchMessage { get; set; }
        public IDictionary<string, object> CustomStateData { get; set; }
    }

    public class RemoteCommand
    {
        /// <summary>
        /// Identifies the command when its Results are sent back in ProcessedRemoteCommands.
        /// </summary>
        public Guid CommandId { get; set; }
        public string Command { get; set; }
        public string Results { get; set; }
    }

    public class SaveRemoteCommandResultsCommand
    {
        public List<RemoteCommand> ProcessedRemoteCommands { get; set; }
    }
}
