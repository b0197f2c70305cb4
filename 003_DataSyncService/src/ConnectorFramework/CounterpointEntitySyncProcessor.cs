using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using DataSyncService.Helper;
using lorlaVel;
using lorlaVel.ConnectorFramework;
using lorlaVel.ConnectorFramework.Datasync;
using lorlaVel.Connectors.Grid;

namespace DataSyncService.ConnectorFramework
{
    /// <summary>
    /// Base of the entity processors. Import pages the subclass's changes, then its deletes, up to
    /// the grid; export applies the grid's pending changes and acks them. The sync marker a page
    /// returns is stored in the batch state (Context) once the pass ends, so every page of a run
    /// reads the marker the run started with; a pass that fails keeps the marker of the last page
    /// uploaded.
    /// </summary>
    public abstract class CounterpointEntitySyncProcessor<T> : IEntitySyncProcessor where T : IEntity
    {
        /// <summary>
        /// Text form of a delete date, as the DB helpers write DELETE_DT.
        /// </summary>
        public const string DeleteFilterFormat = "yyyy-MM-dd HH:mm:ss.fff";
        private static readonly DateTime SyncDateFloor = new DateTime(1900, 1, 1);
        private readonly List<EntitySyncResponse> _responses = new List<EntitySyncResponse>();
        private DateTime? _deleteRunEnd;

        protected IConnectorContext Context { get; }
        protected ConfigurationHelper _configuration;
        protected LoggingHelper _localLogger = new LoggingHelper();

        protected CounterpointEntitySyncProcessor(IConnectorContext context)
        {
            Context = context;
            _configuration = new ConfigurationHelper();
        }

        /// <summary>
        /// The page size of this entity's sync profile in the batch, else 100.
        /// </summary>
        protected int PageSize
        {
            get
            {
                var size = Context.IntegrationBatchProfile?.EntitySyncProfiles?.FirstOrDefault(p => p.EntityName == typeof(T).Name)?.PageSize ?? 0;
                return size > 0 ? size : 100;
            }
        }

        protected virtual Task<(bool, IEnumerable<EntityChange<T>>, (string, object))> GetEntityChangesAsync(int changeCount, int pageNum, int offset)
            => Task.FromResult((false, (IEnumerable<EntityChange<T>>)null, ((string)null, (object)null)));

        protected virtual Task<(IEnumerable<EntityChange<T>>, (string, object))> GetEntityDeletesAsync(int deleteCount, int pageNum, int offset)
            => Task.FromResult(((IEnumerable<EntityChange<T>>)null, ((string)null, (object)null)));

        protected virtual Task<EntityChangeAck> SaveExportChangeAsync(T entity, string externalId, SyncMaster master)
            => Task.FromResult(new EntityChangeAck { ExternalId = externalId, Status = ChangeStatus.Failed, Error = typeof(T).Name + " is not exported to Counterpoint." });

        /// <summary>
        /// The stored ROW_TS marker (hex text); null or empty syncs from the start.
        /// </summary>
        protected string GetSyncMarker(string key) => Context.GetCustomStateData<string>(key);

        /// <summary>
        /// The stored date marker, never earlier than 1900-01-01.
        /// </summary>
        protected DateTime GetSyncDate(string key)
        {
            try
            {
                var date = Context.GetCustomStateData<DateTime?>(key);
                return date > SyncDateFloor ? date.Value : SyncDateFloor;
            }
            catch (Exception)
            {
                return SyncDateFloor;
            }
        }

        /// <summary>
        /// The marker after one page of deletes (DELETE_DT texts). A full page may be followed by
        /// more rows stamped with its last date, so its marker stays below that date; a short
        /// page ends the run and gives its last date.
        /// </summary>
        protected DateTime GetDeletePageMarker(DateTime start, IEnumerable<string> deleteDates, bool fullPage)
        {
            var dates = (deleteDates ?? Enumerable.Empty<string>())
                .Select(d => DateTime.TryParseExact(d, DeleteFilterFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date : (DateTime?)null)
                .Where(d => d > start).Select(d => d.Value).ToList();
            if (dates.Count == 0)
                return start;
            var last = dates.Max();
            _deleteRunEnd = _deleteRunEnd > last ? _deleteRunEnd : last;
            if (!fullPage)
                return last;
            var below = dates.Where(d => d < last).ToList();
            return below.Count > 0 ? below.Max() : start;
        }

        /// <summary>
        /// The marker when the deletes run out: the latest delete date seen in this run, or no
        /// marker when there was none.
        /// </summary>
        protected (string, object) DeleteRunEndMarker(string key)
            => _deleteRunEnd.HasValue ? (key, (object)_deleteRunEnd.Value) : (null, null);

        public async Task<(BatchResult Result, int EntityCount)> ImportAsync()
        {
            var markers = new Dictionary<string, object>();
            int count = 0, failed = 0;
            var result = BatchResult.Success;
            try
            {
                for (var page = 0; ; page++)
                {
                    var (more, changes, marker) = await GetEntityChangesAsync(PageSize, page, count).ConfigureAwait(false);
                    count += changes?.Count() ?? 0;
                    failed += await UploadAsync(changes).ConfigureAwait(false);
                    if (marker.Item1 != null)
                        markers[marker.Item1] = marker.Item2;
                    if (!more)
                        break;
                }
                for (var page = 0; ; page++)
                {
                    var (deletes, marker) = await GetEntityDeletesAsync(PageSize, page, count).ConfigureAwait(false);
                    count += deletes?.Count() ?? 0;
                    failed += await UploadAsync(deletes).ConfigureAwait(false);
                    if (marker.Item1 != null)
                        markers[marker.Item1] = marker.Item2;
                    if (deletes == null || !deletes.Any())
                        break;
                }
            }
            catch (Exception ex)
            {
                result = BatchResult.Failure;
                Context.Logger.LogErrorEx(ex, $"{typeof(T).Name} import failed.");
                _localLogger.LogException(ex, $"{typeof(T).Name} import failed.");
            }
            foreach (var marker in markers)
                Context.SetCustomStateData(marker.Key, marker.Value);
            return Respond(failed > 0 && result == BatchResult.Success ? BatchResult.CompletedWithErrors : result, count, failed);
        }

        public async Task<(BatchResult Result, int EntityCount)> ExportAsync(SyncMaster master)
        {
            int count = 0, failed = 0;
            var result = BatchResult.Success;
            try
            {
                while (true)
                {
                    var changes = await Context.GridService.GetExportChangesAsync<T>(PageSize).ConfigureAwait(false);
                    if (changes == null || changes.Count == 0)
                        break;
                    var acks = new List<EntityChangeAck>();
                    foreach (var change in changes)
                    {
                        var ack = await SaveExportChangeAsync(change.Entity, change.ExternalId, master).ConfigureAwait(false);
                        ack.ExternalId = ack.ExternalId ?? change.ExternalId;
                        acks.Add(ack);
                    }
                    await Context.GridService.SaveExportAcksAsync<T>(acks).ConfigureAwait(false);
                    count += changes.Count;
                    var pageFailed = acks.Count(a => a.Status == ChangeStatus.Failed);
                    failed += pageFailed;
                    LogFailures(acks);
                    // Failed changes stay pending at the grid, so a page of failures only would
                    // come back forever.
                    if (changes.Count < PageSize || pageFailed == changes.Count)
                        break;
                }
            }
            catch (Exception ex)
            {
                result = BatchResult.Failure;
                Context.Logger.LogErrorEx(ex, $"{typeof(T).Name} export failed.");
                _localLogger.LogException(ex, $"{typeof(T).Name} export failed.");
            }
            return Respond(failed > 0 && result == BatchResult.Success ? BatchResult.CompletedWithErrors : result, count, failed);
        }

        public IList<EntitySyncResponse> GetEntitySyncResponses() => _responses;

        private async Task<int> UploadAsync(IEnumerable<EntityChange<T>> changes)
        {
            if (changes == null || !changes.Any())
                return 0;
            var acks = await Context.GridService.SaveImportChangesAsync(changes).ConfigureAwait(false) ?? new List<EntityChangeAck>();
            LogFailures(acks);
            return acks.Count(a => a.Status == ChangeStatus.Failed);
        }

        private void LogFailures(IEnumerable<EntityChangeAck> acks)
        {
            foreach (var ack in acks.Where(a => a.Status == ChangeStatus.Failed))
                Context.Logger.LogWarning($"{typeof(T).Name} {ack.ExternalId} failed: {ack.Error}");
        }

        private (BatchResult, int) Respond(BatchResult result, int count, int failed)
        {
            var message = $"{typeof(T).Name}: {count} changes, {failed} failed, {result}.";
            _responses.Add(new EntitySyncResponse { EntityName = typeof(T).Name, Result = result, EntityCount = count, Message = message });
            Context.Logger.LogInfo(message);
            _localLogger.LogInfo(message);
            return (result, count);
        }
    }
}
