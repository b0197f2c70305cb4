/*
 * Builds stock-on-hand upserts for the platform from NCR Counterpoint inventory rows, one location
 * at a time. On first use it matches the NCR locations against the platform's sync-capable
 * inventory locations and caches the result in _locations. Each location keeps its own ROW_TS
 * marker in custom state data. GetEntityChangesAsync reads the rows newer than each marker and
 * batch-loads product and matrix data. It then maps each row to one upsert, or to one upsert per
 * dimension combination for gridded items. The per-location markers are written directly, so the
 * marker slot in the returned tuple is left empty.
 */
using lorlaVel;
using lorlaVel.Connectors.Grid;
using lorlaVel.Connectors.Grid.Inventory;
using lorlaVel.ConnectorFramework;
using DataSyncService.ConnectorFramework;
using DataSyncService.Helper;
using DataSyncService.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DataSyncService.Processors
{
    public class SOHAllocatedProcessor : CounterpointEntitySyncProcessor<SOHAllocated>
    {
        /// <summary>
        /// Filled once by LoadInventoryLocationsAsync and reused while non-empty, so locations
        /// added or enabled on the platform later are not picked up by this instance.
        /// </summary>
        private List<NCRLocation> _locations = new List<NCRLocation>();
        private readonly SOHAllocatedDBHelper _helper;
        private readonly MatrixInventoryHelper _matrixHelper;
        private readonly ProductDBHelper _productHelper;
        private readonly string _lastSyncSOHAllocatedPrefix = "LastSyncSOHAllocated";

        public SOHAllocatedProcessor(IConnectorContext context) : base(context)
        {
            _helper = new SOHAllocatedDBHelper(_configuration);
            _matrixHelper = new MatrixInventoryHelper(_configuration);
            _productHelper = new ProductDBHelper(_configuration);
        }
        /// <summary>
        /// Each location's marker is stored under the prefix, an underscore and the LOC_ID, e.g.
        /// "LastSyncSOHAllocated_MAIN" for LOC_ID MAIN, so each location advances independently.
        /// </summary>
        private string GetLocationMarkerKey(string locId)
        {
            return _lastSyncSOHAllocatedPrefix + "_" + locId;
        }

        /// <summary>
        /// Returns whether any location filled a full page, the upserts gathered across all
        /// locations, and an empty marker pair. Each location is queried with changeCount as the
        /// row limit and offset 0, starting from its own stored marker.
        /// </summary>
        protected override async Task<(bool, IEnumerable<EntityChange<SOHAllocated>>, (string, object))> GetEntityChangesAsync(int changeCount, int pageNum, int offset)
        {
            int nSynced = 0;
            int totalTransactionsToBeImported = 0;

            // A failed location lookup is logged to both loggers and ends this call with no
            // changes instead of propagating.
            try
            {
                if (!await CheckForInventoryLocationsAsync().ConfigureAwait(false))
                    return (false, default(IEnumerable<EntityChange<SOHAllocated>>), default((string, object)));
            }
            catch (Exception ex)
            {
                Context.Logger.LogErrorEx(ex, "Exception thrown when trying to get Inventory Locations. Ex: " + ex.Message);
                _localLogger.LogException(ex, "Exception thrown when trying to get Inventory Locations. Ex: " + ex.Message);
                return (false, default(IEnumerable<EntityChange<SOHAllocated>>), default((string, object)));
            }

            List<EntityChange<SOHAllocated>> sohAllocatedChanges = new List<EntityChange<SOHAllocated>>();

            bool anyLocationHadMoreRows = false;

            foreach (NCRLocation location in _locations)
            {
                var locationMarkerKey = GetLocationMarkerKey(location.LOC_ID);
                // syncRowTs is the newest ROW_TS saved for this location by an earlier call.
                var syncRowTs = GetSyncMarker(locationMarkerKey);
                // Starting at null means the first non-blank ROW_TS in the batch always wins its
                // comparison against string.Empty.
                string newSyncRowTs = null;
                var ncrInventory = await _helper.GetSOHAllocatedAsync(syncRowTs, changeCount, 0, location.LOC_ID).ConfigureAwait(false);
                // An empty batch leaves this location's marker untouched.
                if (ncrInventory.Count == 0)
                    continue;
                // A batch that reaches changeCount may have more rows behind it, so one full
                // location is enough to report more data; with changeCount 100, a batch of 100
                // rows sets the flag and a batch of 99 does not.
                if (ncrInventory.Count >= changeCount)
                    anyLocationHadMoreRows = true;

                Context.Logger.LogInfo($"Importing {ncrInventory.Count} Inventory Transactions as SOHAllocateds from NCR Location LOC_ID: {location.LOC_ID}");
                _localLogger.LogInfo($"Importing {ncrInventory.Count} Inventory Transactions  as SOHAllocateds from NCR Location LOC_ID: {location.LOC_ID}");
                totalTransactionsToBeImported = totalTransactionsToBeImported + ncrInventory.Count;

                // Products for all distinct non-empty item numbers in the batch are fetched in one
                // call instead of once per row.
                var productLookup = await _helper.GetNCRProductsBatchAsync(
                    ncrInventory.Select(t => t.ITEM_NO).Where(x => !string.IsNullOrEmpty(x)).Distinct().ToList()
                ).ConfigureAwait(false);

                // Only items whose product tracking method is "G" need matrix data; deduplicated
                // (item, location) pairs keep the batch queries small.
                List<(string ItemNo, string LocationId)> griddedPairs = ncrInventory
                    .Where(t =>
                        !string.IsNullOrEmpty(t.ITEM_NO) &&
                        productLookup.TryGetValue(t.ITEM_NO, out var tp) &&
                        tp?.TRK_METH == "G")
                    .Select(t => (t.ITEM_NO, t.LOC_ID))
                    .Distinct()
                    .ToList();
                // Empty defaults are used when the batch has no gridded items, so the matrix
                // lookups simply find nothing.
                Dictionary<string, List<MatrixInventory>> matrixInventoryLookup = new Dictionary<string, List<MatrixInventory>>(StringComparer.OrdinalIgnoreCase);
                var matrixProductLookup = new Dictionary<string, List<NCRProductMatrix>>(StringComparer.OrdinalIgnoreCase);
                if (griddedPairs.Any())
                {
                    matrixInventoryLookup = await _matrixHelper.GetMatrixInventoryBatchAsync(griddedPairs).ConfigureAwait(false);

                    // Matrix product definitions depend only on the item, so locations are dropped
                    // and item numbers deduplicated.
                    var griddedProductNos = griddedPairs
                        .Select(pair => pair.Item1)
                        .Distinct()
                        .ToList();

                    matrixProductLookup = await _productHelper.GetNCRProductMatrixBatchAsync(griddedProductNos).ConfigureAwait(false);
                }

                foreach (Iminv tran in ncrInventory)
                {
                    // The marker advances before any of the skips below, so voided, unknown or
                    // unmappable rows still move the marker forward. Values are compared as text,
                    // ordinally and ignoring case, and the one that sorts highest is kept.
                    if (!string.IsNullOrWhiteSpace(tran.ROW_TS))
                    {
                        if (string.Compare(tran.ROW_TS, newSyncRowTs ?? string.Empty, StringComparison.OrdinalIgnoreCase) > 0)
                            newSyncRowTs = tran.ROW_TS;
                    }
                    // The ?? guard avoids a null key; a missing product leaves ncrProduct null.
                    productLookup.TryGetValue(tran.ITEM_NO ?? string.Empty, out var ncrProduct);
                    // Products with status "V" are skipped without logging and are not counted in
                    // nSynced.
                    if (ncrProduct != null && !string.IsNullOrWhiteSpace(ncrProduct.STAT) && ncrProduct.STAT.Equals("V"))
                        continue;
                    // Rows without a product are only logged, yet still counted in nSynced for the
                    // completion message.
                    if (ncrProduct == null)
                    {
                        Context.Logger.LogWarning("Product not found in NCR for ITEM_NO = " + tran.ITEM_NO + ". Skipping SOHAllocated sync for this item.");
                        _localLogger.LogInfo("Product not found in NCR for ITEM_NO = " + tran.ITEM_NO + ". Skipping SOHAllocated sync for this item.");
                    }
                    else if (ncrProduct.TRK_METH != "G")
                    {
                        // A non-gridded item maps to one upsert keyed by the plain item number,
                        // with QTY_AVAIL as the reset quantity.
                        var theEntity = new SOHAllocated
                        {
                            InventoryLocationCode = tran.LOC_ID,
                            ProductCode = tran.ITEM_NO,
                            ResetQuantity = tran.QTY_AVAIL,
                            ProductExternalId = tran.ITEM_NO,
                        };
                        sohAllocatedChanges.Add(new EntityChange<SOHAllocated>()
                        {
                            Entity = theEntity,
                            ChangeType = EntityChangeType.Upsert,
                        });
                    }
                    else
                    {
                        // A gridded item fans out into one upsert per matching dimension row; an
                        // empty result adds nothing.
                        IList<EntityChange<SOHAllocated>> matrixSOHItem = MapMatrixInventoryTransaction(tran, matrixInventoryLookup, matrixProductLookup);
                        if (matrixSOHItem.Count > 0) sohAllocatedChanges.AddRange(matrixSOHItem);
                    }

                    nSynced++;
                }

                // The newest ROW_TS seen is stored as this location's marker right away, before
                // the caller handles the returned changes.
                Context.SetCustomStateData(locationMarkerKey, newSyncRowTs);
                newSyncRowTs = null;
            }
            // Both counts cover every location processed in this call.
            Context.Logger.LogInfo($"SOHAllocated imports completed. {nSynced} out of {totalTransactionsToBeImported} Imported.");
            _localLogger.LogInfo($"SOHAllocated imports completed. {nSynced} out of {totalTransactionsToBeImported} Imported.");

            return (anyLocationHadMoreRows, sohAllocatedChanges, default((string, object)));
        }

        /// <summary>
        /// Returns true at once when locations are cached. Otherwise it loads them and returns
        /// false when none matched, which makes GetEntityChangesAsync return no changes.
        /// </summary>
        private async Task<bool> CheckForInventoryLocationsAsync()
        {
            if (_locations.Count > 0)
                return true;
            await GetInventoryLocationCodesAsync().ConfigureAwait(false);
            if (_locations == null || !_locations.Any())
            {
                Context.Logger.LogInfo("Unable to find any NCR Inventory Locations. Ending Import...");
                _localLogger.LogInfo("Unable to find any NCR Inventory Locations. Ending Import...");
                return false;
            }
            return true;
        }

        private async Task GetInventoryLocationCodesAsync()
        {
            // Platform inventory locations come from the grid service; when none exist, _locations
            // stays empty.
            IEnumerable<InventoryLocation> inventoryLocations = await Context.GridService.InventoryResource.GetAllInventoryLocationsAsync().ConfigureAwait(false);
            if (inventoryLocations == null || !inventoryLocations.Any())
            {
                Context.Logger.LogInfo("Unable to find any Inventory Locations from lorlaVel.");
                _localLogger.LogInfo("Unable to find any Inventory Locations from lorlaVel.");
                return;
            }

            await LoadInventoryLocationsAsync(inventoryLocations.ToList()).ConfigureAwait(false);
        }

        private async Task<List<NCRLocation>> GetNCRLocationsAsync()
        {
            return await new NCRLocationDbHelper(_configuration).GetNCRLocationsAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Keeps only NCR locations whose LOC_ID equals a platform location Code (a case-sensitive
        /// string comparison) and whose platform location is SyncCapable. The Contains check skips
        /// locations already in the list.
        /// </summary>
        private async Task LoadInventoryLocationsAsync(List<InventoryLocation> inventoryLocations)
        {
            var ncrLocations = await GetNCRLocationsAsync().ConfigureAwait(false);
            if (ncrLocations == null || ncrLocations.Count == 0)
            {
                Context.Logger.LogInfo("No NCR Locations found in the NCR CounterPoint.");
                _localLogger.LogInfo("No NCR Locations found in the NCR CounterPoint.");
                return;
            }

            foreach (NCRLocation location in ncrLocations)
            {
                // Each location is handled in its own try block, so a failure is logged and the
                // remaining locations still load.
                try
                {
                    var invLocation = inventoryLocations.FirstOrDefault(t => t.Code.Equals(location.LOC_ID));
                    if (invLocation != null)
                    {
                        if (invLocation.SyncCapable && !_locations.Contains(location))
                            _locations.Add(location);
                        else
                        {
                            Context.Logger.LogInfo($"Inventory Location Id: {location.LOC_ID} not enabled for inventory replication in lorlaVel.");
                            _localLogger.LogInfo($"Inventory Location Id: {location.LOC_ID} not enabled for inventory replication in lorlaVel.");
                        }
                    }
                    else
                    {
                        Context.Logger.LogInfo($"Inventory Location Id: {location.LOC_ID} not found in lorlaVel.");
                        _localLogger.LogInfo($"Inventory Location Id: {location.LOC_ID} not found in lorlaVel.");
                    }
                }
                catch (Exception ex)
                {
                    Context.Logger.LogError($"Unable to load Inventory Location Id: {location.LOC_ID}");
                    _localLogger.LogException(ex, $"Unable to load Inventory Location Id: {location.LOC_ID}");
                }
            }
        }
        /// <summary>
        /// Builds upserts for a gridded item at one location from its per-dimension inventory rows.
        /// A row is kept only when its dimension values match a matrix entry defined for the item.
        /// </summary>
        private IList<EntityChange<SOHAllocated>> MapMatrixInventoryTransaction(
    Iminv tran,
    Dictionary<string, List<MatrixInventory>> matrixInventoryLookup,
    Dictionary<string, List<NCRProductMatrix>> matrixProductLookup)
        {
            List<EntityChange<SOHAllocated>> stkInfos = new List<EntityChange<SOHAllocated>>();

            matrixProductLookup.TryGetValue(tran.ITEM_NO ?? string.Empty, out var matrixItems);

            // Without matrix definitions for the item no dimension row can match, so the whole
            // transaction yields nothing.
            if (matrixItems == null || !matrixItems.Any())
            {
                Context.Logger.LogWarning("We can not sync SOHAllocated for ITEM_NO = " + tran.ITEM_NO + ", Because Barcodes not created for all dimension.");
                _localLogger.LogInfo("We can not sync SOHAllocated for ITEM_NO = " + tran.ITEM_NO + ", Because Barcodes not created for all dimension.");
                return stkInfos;
            }

            // Matrix inventory is looked up by item number and location joined with "|", e.g.
            // "SHIRT|MAIN".
            string key = tran.ITEM_NO + "|" + tran.LOC_ID;
            matrixInventoryLookup.TryGetValue(key, out var sohItem);

            if (sohItem != null && sohItem.Any())
            {
                foreach (var soh in sohItem)
                {
                    // All three dimension values must match exactly, including case.
                    var matchingMatrixItem = matrixItems.FirstOrDefault(
                        t => t.DIM_1_UPR == soh.DIM_1_UPR &&
                             t.DIM_2_UPR == soh.DIM_2_UPR &&
                             t.DIM_3_UPR == soh.DIM_3_UPR);

                    if (matchingMatrixItem == null)
                    {
                        Context.Logger.LogWarning("We can not sync SOHAllocated for ITEM_NO = " + tran.ITEM_NO +
                            ", because Barcodes not created for (DIM_1_UPR =" + soh.DIM_1_UPR +
                            ", DIM_2_UPR=" + soh.DIM_2_UPR +
                            " and DIM_3_UPR= " + soh.DIM_3_UPR + ") dimension.");

                        _localLogger.LogInfo("We can not sync SOHAllocated for ITEM_NO = " + tran.ITEM_NO +
                            ", because Barcodes not created for (DIM_1_UPR =" + soh.DIM_1_UPR +
                            ", DIM_2_UPR=" + soh.DIM_2_UPR +
                            " and DIM_3_UPR= " + soh.DIM_3_UPR + ") dimension.");

                        continue;
                    }

                    // The product code is the item number followed by each non-blank, non-"*"
                    // dimension value, each prefixed with "~". For example, SHIRT with dimensions
                    // RED, L and * gives SHIRT~RED~L. The same string is used as
                    // ProductExternalId.
                    var productCode = soh.ITEM_NO ?? "";
                    if (!string.IsNullOrWhiteSpace(soh.DIM_1_UPR) && !soh.DIM_1_UPR.Equals("*"))
                        productCode += "~" + soh.DIM_1_UPR;
                    if (!string.IsNullOrWhiteSpace(soh.DIM_2_UPR) && !soh.DIM_2_UPR.Equals("*"))
                        productCode += "~" + soh.DIM_2_UPR;
                    if (!string.IsNullOrWhiteSpace(soh.DIM_3_UPR) && !soh.DIM_3_UPR.Equals("*"))
                        productCode += "~" + soh.DIM_3_UPR;
                    // QTY_AVAIL is text here; a value that fails to parse leaves qtyAvail at 0,
                    // which becomes the reset quantity.
                    decimal.TryParse(soh.QTY_AVAIL, out decimal qtyAvail);

                    stkInfos.Add(new EntityChange<SOHAllocated>()
                    {
                        Entity = new SOHAllocated
                        {
                            InventoryLocationCode = tran.LOC_ID,
                            ProductCode = productCode,
                            ResetQuantity = qtyAvail,
                            ProductExternalId = productCode
                        },
                        ChangeType = EntityChangeType.Upsert
                    });
                }
            }

            return stkInfos;
        }
    }
}
