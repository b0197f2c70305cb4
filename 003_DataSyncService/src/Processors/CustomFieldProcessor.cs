/*
 * Turns changed and deleted item attribute and profile codes from the point-of-sale database into
 * add, update and delete changes on the grid's product field list values. Each code row fans out
 * to one change per slot, and a slot flagged 'Y' adds or updates the value while any other flag
 * deletes it. Both change and delete paging first check the product field schema once per instance
 * and return nothing when none of the expected fields exist. Changed codes page forward by ROW_TS
 * and deleted codes by DELETE_DT plus a running row offset. The static members build the full
 * per-field value lists used when the lookups are created.
 */
using lorlaVel;
using lorlaVel.ConnectorFramework;
using DataSyncService.ConnectorFramework;
using DataSyncService.Helper;
using DataSyncService.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using lorlaVel.Connectors.Grid.Custom;
using lorlaVel.Connectors.Grid.Products;

namespace DataSyncService.Processors
{
    /// <summary>
    /// Processor that syncs item attribute and profile codes from 
    /// NCR Counterpoint to the lorlaVel grid api as product field list values.
    /// </summary>
    public class CustomFieldProcessor : CounterpointEntitySyncProcessor<CustomFieldListValue>
    {
        /// <summary>
        /// Reads both code families from the source database; created once in the constructor and
        /// shared by every paging call.
        /// </summary>
        private CustomFieldDBHelper _helper;

        /// <summary>
        /// Used to remember where the changed-code sync left off, separately
        /// from the sync marker.
        /// </summary>
        private string _lastRowTsThisRun = null;
        /// <summary>
        /// Running total of delete rows read so far in this instance, passed as the SQL offset so
        /// each delete page skips the rows already returned.
        /// </summary>
        private int _deletedRowCount = 0;

        /// <summary>
        /// Null until the schema is checked.
        /// </summary>
        private bool? _schemaInstalled = null;

        /// <summary>
        /// Sync marker name under which the last ROW_TS of the changed-code pass is stored.
        /// </summary>
        private readonly string _lastSyncListValues = "LastSyncCustomFieldListValue";
        /// <summary>
        /// Sync marker name for the DELETE_DT reached by the delete pass.
        /// </summary>
        private readonly string _lastSyncDeletedListValues = "LastSyncDeletedCustomFieldListValue";

        public CustomFieldProcessor(IConnectorContext context) : base(context)
        {
            _helper = new CustomFieldDBHelper(_configuration);
        }

        protected async override Task<(bool, IEnumerable<EntityChange<CustomFieldListValue>>, (string, object))> GetEntityChangesAsync(int changeCount, int pageNum, int offset)
        {
            if (!await IsSchemaInstalledAsync().ConfigureAwait(false))
            {
                return (false, null, (null, null));
            }

            string syncRowTs = _lastRowTsThisRun ?? GetSyncMarker(_lastSyncListValues);
            // Each code expands to at most six list value changes, so dividing by six keeps a page
            // within the requested change count; 100 gives 16 codes and at most 96 changes, and
            // Math.Max keeps counts below 6 at one code.
            int rowsPerPage = Math.Max(1, changeCount / CustomFieldDBHelper.AttributeSlotCount);
            List<NCRCodeSlots> codes = await _helper.GetChangedCodesAsync(syncRowTs, rowsPerPage).ConfigureAwait(false);

            if (!codes.Any())
            {
                return (false, null, (null, null));
            }

            Context.Logger.LogInfo($"Importing {codes.Count} attribute/profile codes from NCR Counterpoint...");
            _localLogger.LogInfo($"Importing {codes.Count} attribute/profile codes from NCR Counterpoint...");
            List<EntityChange<CustomFieldListValue>> listValues = new List<EntityChange<CustomFieldListValue>>();

            foreach (NCRCodeSlots code in codes)
            {
                if (!string.IsNullOrWhiteSpace(code.COD))
                {
                    // VAL has six entries for attribute rows and five for profile rows, so this
                    // yields Attribute1-6 or ProfileCode1-5; VAL = Y,N,N,N,N,Y adds Attribute1 and
                    // Attribute6 and deletes the value from Attribute2-5.
                    for (int slot = 1; slot <= code.VAL.Length; slot++)
                    {
                        bool useThisSlot = string.Equals(code.VAL[slot - 1], "Y", StringComparison.OrdinalIgnoreCase);
                        listValues.Add(MapListValue(
                            $"{code.FIELD_PREFIX}{slot}",
                            code.COD,
                            code.DESCR,
                            useThisSlot ? EntityChangeType.AddOrUpdate : EntityChangeType.Delete));
                    }
                }

                // The ROW_TS strings are fixed-length uppercase hex of the same eight bytes, so
                // this ordinal comparison follows the numeric order. The position advances even
                // for rows with a blank code, so those rows are never read again.
                if (string.Compare(code.ROW_TS, syncRowTs, StringComparison.OrdinalIgnoreCase) > 0)
                {
                    syncRowTs = code.ROW_TS;
                }
            }

            Context.Logger.LogInfo($"Attribute/profile code import completed. {listValues.Count} list value changes Imported.");
            _localLogger.LogInfo($"Attribute/profile code import completed. {listValues.Count} list value changes Imported.");
            // Later pages in this run start after this ROW_TS instead of rereading the stored
            // marker.
            _lastRowTsThisRun = syncRowTs;

            // A full page means more rows may remain; a short page ends the changed-code pass.
            return (codes.Count >= rowsPerPage, listValues, (_lastSyncListValues, syncRowTs));
        }

        protected async override Task<(IEnumerable<EntityChange<CustomFieldListValue>>, (string, object))> GetEntityDeletesAsync(int deleteCount, int pageNum, int offset)
        {
            if (!await IsSchemaInstalledAsync().ConfigureAwait(false))
            {
                return (null, (null, null));
            }

            DateTime startMarker = GetSyncDate(_lastSyncDeletedListValues);
            int rowsPerPage = Math.Max(1, deleteCount / CustomFieldDBHelper.AttributeSlotCount);
            List<NCRCodeSlots> codes = await _helper.GetDeletedCodesAsync(startMarker.ToString(DeleteFilterFormat), rowsPerPage, _deletedRowCount).ConfigureAwait(false);
            // Added before the empty check, so an empty page leaves the offset where it was.
            _deletedRowCount += codes.Count;

            if (!codes.Any())
            {
                return (null, DeleteRunEndMarker(_lastSyncDeletedListValues));
            }

            Context.Logger.LogInfo($"Importing {codes.Count} deleted attribute/profile codes from NCR Counterpoint...");
            _localLogger.LogInfo($"Importing {codes.Count} deleted attribute/profile codes from NCR Counterpoint...");
            List<EntityChange<CustomFieldListValue>> listValues = new List<EntityChange<CustomFieldListValue>>();

            foreach (NCRCodeSlots code in codes.Where(c => !string.IsNullOrWhiteSpace(c.COD)))
            {
                // A deleted code carries no slot flags, so it is deleted from every slot of its
                // family.
                for (int slot = 1; slot <= CustomFieldDBHelper.SlotCount(code.FIELD_PREFIX); slot++)
                {
                    listValues.Add(MapListValue($"{code.FIELD_PREFIX}{slot}", code.COD, null, EntityChangeType.Delete));
                }
            }

            Context.Logger.LogInfo($"Deleted attribute/profile code import completed. {listValues.Count} list value deletes Imported.");
            _localLogger.LogInfo($"Deleted attribute/profile code import completed. {listValues.Count} list value deletes Imported.");
            DateTime pageMarker = GetDeletePageMarker(startMarker, codes.Select(c => c.DELETE_DT), codes.Count >= rowsPerPage);
            return (listValues, (_lastSyncDeletedListValues, pageMarker));
        }

        /// <summary>
        /// The external id joins field and code with '~', so a delete for Attribute2 and code X
        /// uses the same id, Attribute2~X, as the earlier add. Deletes carry no name; otherwise a
        /// blank description falls back to the code itself.
        /// </summary>
        private static EntityChange<CustomFieldListValue> MapListValue(string fieldCode, string code, string name, EntityChangeType changeType)
        {
            return new EntityChange<CustomFieldListValue>()
            {
                Entity = new CustomFieldListValue()
                {
                    FieldCode = fieldCode,
                    Code = code,
                    Name = changeType == EntityChangeType.Delete ?
                        null : (string.IsNullOrWhiteSpace(name) ? code : name)
                },
                ExternalId = $"{fieldCode}~{code}",
                ChangeType = changeType
            };
        }

        /// <summary>
        /// Asks lorlaVel which of the expected product field codes exist.  A
        /// mapped value aimed at a field that isn't in the schema just
        /// quarantines, so the sync is skipped only when none of the fields
        /// exist.
        /// </summary>
        private async Task<bool> IsSchemaInstalledAsync()
        {
            // The result is cached, including the false set after a failure, so the schema is read
            // at most once per processor instance.
            if (_schemaInstalled != null)
            {
                return _schemaInstalled.Value;
            }

            try
            {
                IEnumerable<ProductFieldSchema> schemas = await Context.GridService.ProductResource.GetProductFieldSchemasAsync().ConfigureAwait(false);
                // Null schemas and null codes are dropped, and the lookup ignores case, so
                // 'attribute1' counts as Attribute1.
                HashSet<string> codes = new HashSet<string>((schemas ?? Enumerable.Empty<ProductFieldSchema>()).Where(s => s?.Code != null).Select(s => s.Code), StringComparer.OrdinalIgnoreCase);
                List<string> expected = MappedFieldCodes().ToList();
                List<string> missing = expected.Where(f => !codes.Contains(f)).ToList();
                // True when at least one of the eleven expected fields exists; only when all
                // eleven are missing is the sync skipped.
                _schemaInstalled = missing.Count < expected.Count;

                if (!_schemaInstalled.Value)
                {
                    string message = "No product attribute fields exist for this client (product-attributes pack not installed?); Counterpoint attribute/profile codes were not synced.";
                    Context.Logger.LogWarning(message);
                    _localLogger.LogInfo(message);
                }
                else if (missing.Count > 0)
                {
                    string message = "These product fields are missing from the client's schema; their values will quarantine: " + string.Join(", ", missing) + ".";
                    Context.Logger.LogWarning(message);
                    _localLogger.LogInfo(message);
                }
            }
            catch (Exception ex)
            {
                Context.Logger.LogErrorEx(ex, "Unable to read the product field schema from lorlaVel; attribute/profile codes not synced this run. Ex: " + ex.Message);
                _localLogger.LogException(ex, "Unable to read the product field schema from lorlaVel; attribute/profile codes not synced this run. Ex: " + ex.Message);
                // A failed schema read counts as not installed, so both passes return no changes
                // instead of throwing.
                _schemaInstalled = false;
            }

            return _schemaInstalled.Value;
        }

        /// <summary>
        /// Yields Attribute1 through Attribute6, then ProfileCode1 through ProfileCode5, eleven
        /// codes in all.
        /// </summary>
        public static IEnumerable<string> MappedFieldCodes()
        {
            return Enumerable.Range(1, CustomFieldDBHelper.AttributeSlotCount).Select(i => $"{CustomFieldDBHelper.AttributeFieldPrefix}{i}")
                .Concat(Enumerable.Range(1, CustomFieldDBHelper.ProfileCodeSlotCount).Select(i => $"{CustomFieldDBHelper.ProfileCodeFieldPrefix}{i}"));
        }

        /// <summary>
        /// Builds the value lists to add when (re)creating a grid lookup
        /// (product field) from the NCR code lists.  Each slot's list holds
        /// the codes that the source row has flagged ('Y') for that slot.
        /// </summary>
        public static IDictionary<string, IList<ProductFieldSchemaValue>> BuildValueLists(IEnumerable<NCRCodeSlots> attributeCodes, IEnumerable<NCRCodeSlots> profileCodes)
        {
            // Keys ignore case, and every slot of both families gets a key, even when its list is
            // empty.
            Dictionary<string, IList<ProductFieldSchemaValue>> lists = new Dictionary<string, IList<ProductFieldSchemaValue>>(StringComparer.OrdinalIgnoreCase);
            AddSlotLists(lists, CustomFieldDBHelper.AttributeFieldPrefix, attributeCodes);
            AddSlotLists(lists, CustomFieldDBHelper.ProfileCodeFieldPrefix, profileCodes);
            return lists;
        }

        private static void AddSlotLists(Dictionary<string, IList<ProductFieldSchemaValue>> lists, string fieldPrefix, IEnumerable<NCRCodeSlots> codes)
        {
            // Null inputs, null rows and rows with a blank code are dropped before any slot is
            // filled.
            List<NCRCodeSlots> codeList = (codes ?? Enumerable.Empty<NCRCodeSlots>()).Where(c => !string.IsNullOrWhiteSpace(c?.COD)).ToList();

            for (int slot = 1; slot <= CustomFieldDBHelper.SlotCount(fieldPrefix); slot++)
            {
                // The length check lets a row with fewer flags than slots simply stay out of the
                // higher slots instead of raising an index error.
                lists[$"{fieldPrefix}{slot}"] = codeList.Where(c => c.VAL != null && c.VAL.Length >= slot && string.Equals(c.VAL[slot - 1], "Y", StringComparison.OrdinalIgnoreCase))
                    .Select(c => new ProductFieldSchemaValue()
                    {
                        Value = c.COD,
                        Name = string.IsNullOrWhiteSpace(c.DESCR) ? c.COD : c.DESCR
                    }).ToList();
            }
        }
    }
}
