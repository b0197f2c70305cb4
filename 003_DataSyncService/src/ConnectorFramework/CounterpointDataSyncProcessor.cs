/*
 * Runs one backoffice sync against the grid service. StartDataSyncAsync opens the batch through
 * StartIntegrationBatchAsync and stores its profile on the shared context before any entity
 * processor is built, because those processors read their page size and sync markers from that
 * context. It then looks up a processor for each entity name in the EntityProcessors table and
 * gathers their results. Finally, CloseIntegrationBatchAsync sends back the context's state data,
 * which now holds the markers the processors wrote.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DataSyncService.Helper;
using DataSyncService.Processors;
using lorlaVel.Commands;
using lorlaVel.ConnectorFramework;
using lorlaVel.ConnectorFramework.Datasync;
using lorlaVel.ConnectorFramework.IntegrationBatch;
using lorlaVel.Connectors.Grid;
using lorlaVel.Connectors.Grid.Batches;
using lorlaVel.Connectors.Grid.ServiceIntegration;
using lorlaVel.Entities.ServiceIntegration;

namespace DataSyncService.ConnectorFramework
{
    /// <summary>
    /// One backoffice sync run: opens a batch, loads its state data, runs the remote commands when
    /// the batch says some wait, imports or exports each entity of the batch's sync profiles, and
    /// closes the batch with the state data and a result: Success when every entity succeeded,
    /// Failure when every one failed (or the run broke), else CompletedWithErrors.
    /// </summary>
    public class CounterpointDataSyncProcessor : IDataSyncProcessor, IBatchProcessor
    {
        private readonly IConnectorContext _context;
        private readonly CounterpointConnectorProcessorFactory _factory;
        private readonly IConnectorInfo _connectorInfo;
        private readonly LoggingHelper _log = new LoggingHelper();
        /// <summary>
        /// CloseIntegrationBatchAsync sets a Failed command status only when the message starts
        /// with this prefix. So only a run that threw is marked Failed; a batch whose entities all
        /// failed still closes as Succeeded, with a Failure result.
        /// </summary>
        private const string FailedException = "Batch failed exception.  Ex=";

        public CounterpointDataSyncProcessor(IConnectorContext context, CounterpointConnectorProcessorFactory factory, IConnectorInfo connectorInfo)
        {
            _context = context;
            _factory = factory;
            _connectorInfo = connectorInfo;
        }

        public async Task StartDataSyncAsync(DataSyncWebhookCommand command)
        {
            var results = new List<BatchResult>();
            // Stays empty until a batch is opened, so the finally block closes only a batch that
            // actually started. If the start call throws or returns null, no batch is closed, but
            // the logs are still submitted.
            var batchUid = Guid.Empty;
            Exception error = null;
            try
            {
                var profile = await StartIntegrationBatchAsync(_connectorInfo.ConnectorName, _connectorInfo.ConnectorVersion, _connectorInfo.MachineName).ConfigureAwait(false)
                    ?? throw new InvalidOperationException(Constants.NOENTITYSYNCMSG);
                batchUid = profile.BatchUid;
                // Must come before any processor is created, since PageSize and the sync markers
                // are read through the context's profile.
                _context.SetIntegrationBatchProfile(profile);

                // A null flag counts as no pending commands.
                if (profile.PendingRemoteCommands ?? false)
                    await _factory.GetRemoteCommandProcessor().ProcessRemoteCommandsAsync(_context).ConfigureAwait(false);

                // A null list runs no entities, which leaves results empty and gives Success.
                foreach (var entity in profile.EntitySyncProfiles ?? new List<EntitySyncProfile>())
                {
                    // Names that match no entry are logged and skipped, and they add no result.
                    var processor = EntitySyncProcessorFactory(_context, entity.EntityName);
                    if (processor == null)
                    {
                        _context.Logger.LogWarning($"No processor syncs entity {entity.EntityName}.");
                        continue;
                    }
                    // Both runs the import, then the export, and adds two results. For example, an
                    // import Success followed by an export Failure gives CompletedWithErrors.
                    if (entity.Direction == lorlaVel.Entities.SyncDirection.Import || entity.Direction == lorlaVel.Entities.SyncDirection.Both)
                        results.Add((await processor.ImportAsync().ConfigureAwait(false)).Result);
                    if (entity.Direction == lorlaVel.Entities.SyncDirection.Export || entity.Direction == lorlaVel.Entities.SyncDirection.Both)
                        results.Add((await processor.ExportAsync(entity.SyncMaster).ConfigureAwait(false)).Result);
                }
            }
            catch (Exception ex)
            {
                // Entity processors catch their own errors, so errors that reach here come from
                // opening the batch, running remote commands, or the loop itself. Any results
                // already gathered are then ignored, and the batch result becomes Failure.
                error = ex;
                _context.Logger.LogErrorEx(ex, "Counterpoint data sync failed.");
                _log.LogException(ex, "CounterpointDataSyncProcessor - StartDataSyncAsync");
            }
            finally
            {
                if (batchUid != Guid.Empty)
                {
                    var result = error != null ? BatchResult.Failure : GetBatchResult(results);
                    var message = error != null ? FailedException + error.Message + ".  See logs for more details."
                        : result == BatchResult.Failure ? "Batch failed to complete. See logs for more details."
                        : result == BatchResult.CompletedWithErrors ? "Batch completed with some errors. See logs for more details." : "Batch completed successfully.";
                    // CustomStateData holds the markers the entity processors stored with
                    // SetCustomStateData during this run.
                    await CloseIntegrationBatchAsync(batchUid, Tuple.Create(result, message), _context.IntegrationBatchProfile.CustomStateData).ConfigureAwait(false);
                    _log.LogInfo($"Counterpoint data sync batch {batchUid}: {result}");
                }
                await _context.SubmitLogsAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Success when every entity succeeded (or none ran), Failure when every one failed, else
        /// CompletedWithErrors.
        /// </summary>
        private static BatchResult GetBatchResult(IList<BatchResult> results)
            => results.All(r => r == BatchResult.Success) ? BatchResult.Success
                : results.All(r => r == BatchResult.Failure) ? BatchResult.Failure : BatchResult.CompletedWithErrors;

        /// <summary>
        /// The entities the dispatcher syncs, each named as its type, with the processor that fills it.
        /// </summary>
        private static readonly (Type Entity, Func<IConnectorContext, IEntitySyncProcessor> Create)[] EntityProcessors =
        {
            Of(c => new CategoryProcessor(c)),
            Of(c => new CustomFieldProcessor(c)),
            Of(c => new ProductProcessor(c)),
            Of(c => new ProductMatrixProcessor(c)),
            Of(c => new ProductVariantProcessor(c)),
            Of(c => new ProductSupplierProcessor(c)),
            Of(c => new ReasonCodeProcessor(c)),
            Of(c => new SOHAllocatedProcessor(c)),
            Of(c => new ShippingAddressProcessor(c)),
            Of(c => new InventoryTransactionProcessor(c))
        };

        /// <summary>
        /// Takes the entity type from the processor's generic argument, so an entry's name is
        /// always the name of the type it syncs. The delegate converts to the interface-returning
        /// Func through return-type covariance.
        /// </summary>
        private static (Type, Func<IConnectorContext, IEntitySyncProcessor>) Of<T>(Func<IConnectorContext, CounterpointEntitySyncProcessor<T>> create) where T : lorlaVel.IEntity
            => (typeof(T), create);

        /// <summary>
        /// Matches the type name exactly, case included. With no match, FirstOrDefault gives a
        /// default tuple whose Create is null, so the method returns null.
        /// </summary>
        public IEntitySyncProcessor EntitySyncProcessorFactory(IConnectorContext context, string entityName)
            => EntityProcessors.FirstOrDefault(p => p.Entity.Name == entityName).Create?.Invoke(context);

        /// <summary>
        /// One entry per entity the dispatcher syncs: its name and the properties of its type (needs no context).
        /// </summary>
        public Task<IEnumerable<EntityFieldMappingInfo>> GetEntityFieldMappingInfoAsync()
            => Task.FromResult(EntityProcessors.Select(p => new EntityFieldMappingInfo { EntityName = p.Entity.Name, FieldNames = p.Entity.GetProperties().Select(f => f.Name).ToList() }));

        /// <summary>
        /// The version is sent as name plus " v" plus version, so a name "X" with version "1.2" is
        /// sent as "X v1.2".
        /// </summary>
        public Task<IntegrationBatchProfile> StartIntegrationBatchAsync(string connectorName, string connectorVersion, string machineName)
            => _context.GridService.StartIntegrationBatchAsync(new StartIntegrationBatchCommand
            {
                Uid = Guid.NewGuid(),
                BatchTitle = string.Format(Constants.BATCHTITLE, _context.LoginDomain),
                ConnecterVersion = connectorName + " v" + connectorVersion,
                ConnectorMachineName = machineName
            });

        /// <summary>
        /// Each command gets a fresh Uid, while BatchUid ties it to the batch that was opened.
        /// </summary>
        public Task CloseIntegrationBatchAsync(Guid batchUid, Tuple<BatchResult, string> results, IDictionary<string, object> customStateData = null)
            => _context.GridService.CloseIntegrationBatchAsync(new CloseIntegrationBatchCommand
            {
                Uid = Guid.NewGuid(),
                BatchUid = batchUid,
                Result = results.Item1,
                Status = results.Item2.StartsWith(FailedException) ? CommandStatus.Failed : CommandStatus.Succeeded,
                BatchMessage = results.Item2,
                CustomStateData = customStateData
            });
    }
}
