/*
 * Imports Counterpoint reason codes as ReasonCode entities in two passes, both through
 * ReasonCodeDBHelper. Upserts are read by ROW_TS and deletes by last maintenance date, and each
 * pass keeps its own sync marker and row offset. Every returned row becomes one change keyed by
 * REAS_COD. Each pass returns its changes with its marker name and the newest value seen, so the
 * two markers advance independently.
 */
using lorlaVel;
using lorlaVel.ConnectorFramework;
using lorlaVel.Connectors.Grid;
using DataSyncService.ConnectorFramework;
using DataSyncService.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DataSyncService.Processors
{
    public class ReasonCodeProcessor : CounterpointEntitySyncProcessor<ReasonCode>
    {
        private ReasonCodeDBHelper _helper;
        /// <summary>
        /// Row offsets for the upsert and delete queries. Each grows by the size of every page read
        /// and is passed to the helper, so the next page skips the rows this instance has already
        /// returned.
        /// </summary>
        private int _rowCount;
        private int _deletedRowCount;
        private readonly string _ReasonCodeSyncMarker = "LastSyncReasonCode";
        private readonly string _DeletedReasonCodeSyncMarker = "LastSyncDeletedReasonCode";

        public ReasonCodeProcessor(IConnectorContext context) : base(context)
        {
            _helper = new ReasonCodeDBHelper(_configuration);
            _rowCount = 0;
            _deletedRowCount = 0;
        }

        /// <summary>
        /// Returns false with no changes when the page is empty. Otherwise every row becomes an
        /// upsert, and the marker pair carries the largest ROW_TS seen.
        /// </summary>
        protected override async Task<(bool, IEnumerable<EntityChange<ReasonCode>>, (string, object))> GetEntityChangesAsync
            (
                int changeCount, int pageNum, int offset
            )
        {
            int nSynced = 0;
            var syncRowTs = GetSyncMarker(_ReasonCodeSyncMarker);
            var reasonCodeList = new List<EntityChange<ReasonCode>>();

            var reasonCodes = await _helper.GetReasonCodesAsync(syncRowTs, changeCount, _rowCount).ConfigureAwait(false);
            _rowCount += reasonCodes.Count;
            if (reasonCodes.Count == 0)
            {
                return (false, null, (null, null));
            }
            Context.Logger.LogInfo($"Importing {reasonCodes.Count} ReasonCodes from NCR Counterpoint...");
            _localLogger.LogInfo($"Importing {reasonCodes.Count} ReasonCodes from NCR Counterpoint...");
            foreach (var rCode in reasonCodes)
            {
                reasonCodeList.Add(LoadReasonCode(rCode));
                nSynced++;

                // The same case-insensitive text comparison as for products is used here, and a
                // blank ROW_TS leaves the marker unchanged.
                if (!string.IsNullOrWhiteSpace(rCode.ROW_TS) &&
                    string.Compare(rCode.ROW_TS, syncRowTs, StringComparison.OrdinalIgnoreCase) > 0)
                {
                    syncRowTs = rCode.ROW_TS;
                }
            }

            // nSynced always ends equal to the page size, since every row is added with no
            // filtering.
            Context.Logger.LogInfo($"ReasonCode import completed. {nSynced} out of {reasonCodes.Count()} ReasonCodes Imported.");
            _localLogger.LogInfo($"ReasonCode import completed. {nSynced} out of {reasonCodes.Count()} ReasonCodes Imported.");
            return (true, reasonCodeList, (_ReasonCodeSyncMarker, syncRowTs));
        }

        /// <summary>
        /// Code and ExternalId both come from REAS_COD, so a code seen again maps to the same
        /// ExternalId. DESCR becomes the Name.
        /// </summary>
        private EntityChange<ReasonCode> LoadReasonCode(DataSyncService.Model.ReasonCode reasonCode)
        {
            var resCode = new ReasonCode
            {
                Name = reasonCode.DESCR,
                Code = reasonCode.REAS_COD,

                ExternalId = reasonCode.REAS_COD,
            };

            return new EntityChange<ReasonCode>
            {
                Entity = resCode,
                ExternalId = reasonCode.REAS_COD,
                ChangeType = EntityChangeType.Upsert
            };
        }

        /// <summary>
        /// Reads reason codes deleted after the stored sync date and turns each into a Delete
        /// change that carries only the ExternalId. Unlike the upsert pass, an empty page returns a
        /// null list and a null marker pair.
        /// </summary>
        protected override async Task<(IEnumerable<EntityChange<ReasonCode>>, (string, object))> GetEntityDeletesAsync
            (
                int deleteCount, int pageNum, int offset
            )
        {
            int nSynced = 0;
            var syncDate = GetSyncDate(_DeletedReasonCodeSyncMarker);

            // The date is passed to the helper as text, in the current culture's default DateTime
            // format.
            var syncDateString = syncDate.ToString();

            List<EntityChange<ReasonCode>> deletedReasonCodes = new List<EntityChange<ReasonCode>>();
            try
            {
                // The helper call sits inside the try, so if it fails the catch returns an empty
                // list with syncDate unchanged.
                var deletedReasonCodesTemp = await _helper.GetDeletedReasonCodesAsync(syncDateString, deleteCount, _deletedRowCount).ConfigureAwait(false);
                _deletedRowCount += deletedReasonCodesTemp.Count;
                if (deletedReasonCodesTemp.Count == 0)
                {
                    return (null, (null, null));
                }
                Context.Logger.LogInfo($"Importing {deletedReasonCodesTemp.Count()} Deleted ReasonCodes from NCR Counterpoint.");
                _localLogger.LogInfo($"Importing {deletedReasonCodesTemp.Count()} Deleted ReasonCodes from NCR Counterpoint.");
                foreach (var deletedReasonCode in deletedReasonCodesTemp)
                {
                    deletedReasonCodes.Add(new EntityChange<ReasonCode>
                    {
                        ExternalId = deletedReasonCode.REAS_COD,
                        ChangeType = EntityChangeType.Delete
                    });
                    nSynced++;
                    // An LST_MAINT_DT that fails to parse leaves k at DateTime.MinValue, which is
                    // never greater than syncDate. Only parsable later dates move the marker.
                    if (!string.IsNullOrWhiteSpace(deletedReasonCode.LST_MAINT_DT))
                    {
                        DateTime.TryParse(deletedReasonCode.LST_MAINT_DT, out DateTime k);
                        if (k > syncDate)
                        {
                            syncDate = k;
                        }
                    }
                }
                Context.Logger.LogInfo($"Deleted ReasonCodes import completed. {nSynced} out of {deletedReasonCodesTemp.Count()} Deleted ReasonCodes Imported.");
                _localLogger.LogInfo($"Deleted ReasonCodes import completed. {nSynced} out of {deletedReasonCodesTemp.Count()} Deleted ReasonCodes Imported.");
                return (deletedReasonCodes, (_DeletedReasonCodeSyncMarker, syncDate));
            }
            catch (Exception ex)
            {
                // On a failure partway through the loop, the deletes gathered so far are returned,
                // with syncDate advanced only over those rows.
                Context.Logger.LogErrorEx(ex, "Error when processing Deleted ReasonCode Imports.");
                _localLogger.LogException(ex, "Error when processing Deleted ReasonCode Imports.");

                return (deletedReasonCodes, (_DeletedReasonCodeSyncMarker, syncDate));
            }
        }
    }
}
