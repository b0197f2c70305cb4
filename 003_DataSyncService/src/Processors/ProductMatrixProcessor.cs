/*
 * Imports Counterpoint items that have grid dimensions as product matrices, and reports deleted
 * ones, one page per call, driven by sync markers. Changes are read from items whose ROW_TS is
 * past the stored marker. An item is kept only when IM_GRID_DIM rows exist for it, and it is
 * mapped to a saved-entity change; the highest ROW_TS seen is returned as the new marker. Deletes
 * follow the same pattern, keyed by a delete date. Each direction keeps its own running row count,
 * which serves as the offset for its next page within this instance.
 */
using lorlaVel.ConnectorFramework;
using lorlaVel.Connectors.Grid.Products;
using DataSyncService.ConnectorFramework;
using DataSyncService.Helper;
using DataSyncService.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DataSyncService.Processors
{
    public class ProductMatrixProcessor : CounterpointEntitySyncProcessor<ProductMatrix>
    {
        private ProductDBHelper _helper;
        /// <summary>
        /// Counts the rows fetched so far by GetEntityChangesAsync and is passed as the offset of
        /// the next call, while the pageNum and offset arguments go unused. It is never reset here.
        /// </summary>
        private int _rowCount;
        private int _deletedRowCount;

        /// <summary>
        /// Marker names returned with each page, paired with the ROW_TS or the delete date to
        /// store.
        /// </summary>
        private readonly string _lastSyncProductMatrix = "LastSyncProductMatrix";
        private readonly string _lastSyncDeletedProductMatrix = "LastSyncDeleteProductMatrix";

        public ProductMatrixProcessor(IConnectorContext context) : base(context)
        {
            _helper = new ProductDBHelper(_configuration);
            _rowCount = 0;
            _deletedRowCount = 0;
        }
        /// <summary>
        /// Returns false with no changes when the page is empty. Otherwise it returns true, the
        /// matrices found (possibly none, if no item has grid dimensions) and the marker to save.
        /// </summary>
        protected override async Task<(bool, IEnumerable<lorlaVel.EntityChange<ProductMatrix>>, (string, object))> GetEntityChangesAsync(int changeCount, int pageNum, int offset)
        {
            int nSynced = 0;

            var syncRowTs = GetSyncMarker(_lastSyncProductMatrix);
            List<lorlaVel.EntityChange<ProductMatrix>> productMatrixChanges = new List<lorlaVel.EntityChange<ProductMatrix>>();
            List<NCRProduct> prodList = null;

            // Gets the PRODUCT table item that has ROW_TS newer than the last time syncronized
            // This assumes that each new row causes ROW_TS on PRODUCT.ROW_TS to increment
            prodList = await _helper.GetNCRProductsAsync(syncRowTs, changeCount, _rowCount, "DIM_COD is not null and TRK_METH != 'N' and ROW_TS > CONVERT(VARBINARY(8), '" + syncRowTs?.Replace("'", "''") + "', 2)").ConfigureAwait(false);
            _rowCount += prodList.Count;

            if (prodList.Count == 0)
                return (false, null, (null, null)); // nothing to sync

            Context.Logger.LogInfo("Importing Product Matrices from NCR Counterpoint...");
            _localLogger.LogInfo("Importing Product Matrices from NCR Counterpoint...");
            foreach (var item in prodList)
            {
                if (!string.IsNullOrWhiteSpace(item.ROW_TS))
                {
                    // ROW_TS values are compared as text, ignoring case, which for hex strings of
                    // equal length follows numeric order. The largest value on the page becomes
                    // the new marker, even when its item is not emitted.
                    if (String.Compare(item.ROW_TS, syncRowTs, StringComparison.OrdinalIgnoreCase) > 0)
                    {
                        syncRowTs = item.ROW_TS;
                    }
                }

                if (!string.IsNullOrWhiteSpace(item.DIM_COD) && !item.TRK_METH.Equals("N"))
                {
                    // Check if this product uses variants and has a entry in the NCR IM_GRID_DIM table)
                    var gridDim = await _helper.GetNCRProductMatrixAsync(item.ITEM_NO).ConfigureAwait(false);
                    // Items without grid dimension rows are dropped, but they still count toward
                    // _rowCount and still move the marker forward.
                    if (gridDim != null && gridDim.Any())
                    {
                        productMatrixChanges.Add (LoadProductMatrix(item));
                        nSynced++;
                    }
                }
            }

            Context.Logger.LogInfo($"Product Matrix import completed. {nSynced} out of {nSynced} Products Matrices Imported.");
            _localLogger.LogInfo($"Product Matrix import completed. {nSynced} out of {nSynced} Product Matrices Imported.");

            return (true, productMatrixChanges, (_lastSyncProductMatrix, syncRowTs));
        }
        lorlaVel.EntityChange<ProductMatrix> LoadProductMatrix(NCRProduct item)
        {
            var dimensionTitles = new List<string>();
            // Tags that are blank or "*" are left out: Color, Size and * give the titles Color and
            // Size.
            if (!string.IsNullOrWhiteSpace(item.GRID_DIM_1_TAG) && !item.GRID_DIM_1_TAG.Equals("*"))
            {
                dimensionTitles.Add(item.GRID_DIM_1_TAG);
            }
            if (!string.IsNullOrWhiteSpace(item.GRID_DIM_2_TAG) && !item.GRID_DIM_2_TAG.Equals("*"))
            {
                dimensionTitles.Add(item.GRID_DIM_2_TAG);
            }
            if (!string.IsNullOrWhiteSpace(item.GRID_DIM_3_TAG) && !item.GRID_DIM_3_TAG.Equals("*"))
            {
                dimensionTitles.Add(item.GRID_DIM_3_TAG);
            }

            var gridItem = new ProductMatrix()
            {
                Name = item.DESCR,
                Description = item.LONG_DESCR,
                DimensionTitles = dimensionTitles,
                Code = item.ITEM_NO,
                ExternalId = item.ITEM_NO
            };

            return new lorlaVel.EntityChange<ProductMatrix>()
            {
                Entity = gridItem,
                ExternalId = gridItem.ExternalId,
                ChangeType = lorlaVel.EntityChangeType.EntitySaved
            };
        }
        /// <summary>
        /// Returns null and no marker when the page is empty. Otherwise it returns delete changes
        /// that carry only the ITEM_NO as external id, plus the newest delete date as the marker.
        /// </summary>
        protected override async Task<(IEnumerable<lorlaVel.EntityChange<ProductMatrix>>, (string, object))> GetEntityDeletesAsync(int deleteCount, int pageNum, int offset)
        {
            int nSynced = 0;

            var syncDate = GetSyncDate(_lastSyncDeletedProductMatrix);
            List<NCRProduct> prodList = null;
            List<lorlaVel.EntityChange<ProductMatrix>> deletedProductMatrixChanges = new List<lorlaVel.EntityChange<ProductMatrix>>();

            prodList = await _helper.GetDeletedProductsAsync(syncDate.ToString(), deleteCount, _deletedRowCount).ConfigureAwait(false);
            _deletedRowCount += prodList.Count;

            if (prodList.Count == 0)
                return (null, (null, null)); // nothing to sync

            Context.Logger.LogInfo("Importing Deleted Product Matrices from NCR Counterpoint...");
            _localLogger.LogInfo("Importing Deleted Product Matrices from NCR Counterpoint...");
            foreach (var item in prodList)
            {

                if (!string.IsNullOrWhiteSpace(item.DELETE_DT))
                {
                    DateTime tempDate;
                    // A DELETE_DT that fails to parse leaves tempDate at DateTime.MinValue, so it
                    // never moves the marker.
                    DateTime.TryParse(item.DELETE_DT, out tempDate);
                    if (tempDate > syncDate)
                    {
                        syncDate = tempDate;
                    }
                }

                // Check if this product uses variants and has a entry in the NCR IM_GRID_DIM table)
                var gridDim = await _helper.GetNCRProductMatrixAsync(item.ITEM_NO).ConfigureAwait(false);
                // Only items that still have IM_GRID_DIM rows produce a delete.
                if (gridDim != null && gridDim.Any())
                {
                    deletedProductMatrixChanges.Add(new lorlaVel.EntityChange<ProductMatrix>()
                    {
                        ExternalId = item.ITEM_NO,
                        ChangeType = lorlaVel.EntityChangeType.EntityDeleted
                    });
                    nSynced++;
                }
            }

            Context.Logger.LogInfo($"Deleted Product Matrix import completed. {nSynced} out of {deletedProductMatrixChanges.Count} Deleted Products Matrices Imported.");
            _localLogger.LogInfo($"Deleted Product Matrix import completed. {nSynced} out of {deletedProductMatrixChanges.Count} Deleted Product Matrices Imported.");

            return (deletedProductMatrixChanges, (_lastSyncDeletedProductMatrix, syncDate));
        }
    }
}
