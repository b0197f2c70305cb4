/*
 * Turns Counterpoint matrix items into product-variant upserts, one for each matrix row that has
 * at least one real dimension value. Each call reads a page of items newer than the stored sync
 * marker through ProductDBHelper and looks up each item's matrix rows. For each such row it builds
 * a ProductVariant whose product code joins the item number and its dimension values with '~'. The
 * changes are returned with the marker name and the newest ROW_TS seen.
 */
using lorlaVel;
using lorlaVel.ConnectorFramework;
using lorlaVel.Connectors.Grid.Products;
using DataSyncService.ConnectorFramework;
using DataSyncService.Helper;
using DataSyncService.Model;
using System.Collections.Generic;
using System.Threading.Tasks;
namespace DataSyncService.Processors
{
    public class ProductVariantProcessor : CounterpointEntitySyncProcessor<ProductVariant>
    {
        private ProductDBHelper _helper;
        /// <summary>
        /// Running count of items read by this instance. It is passed to the helper as the row
        /// offset and only grows, so each page starts after the rows already returned.
        /// </summary>
        private int _rowCount;
        /// <summary>
        /// Marker name passed to GetSyncMarker and returned with each page's newest ROW_TS.
        /// </summary>
        private readonly string _lastSyncProductVariant = "LastSyncProductVariant";

        public ProductVariantProcessor(IConnectorContext context) : base(context)
        {
            _helper = new ProductDBHelper(_configuration);
            _rowCount = 0;
        }

        /// <summary>
        /// Returns false with no changes once a page comes back empty. Otherwise it returns true,
        /// the variant upserts and the marker pair. The marker is advanced before any item is
        /// skipped, so items that yield no variants still move it forward.
        /// </summary>
        protected override async Task<(bool, IEnumerable<EntityChange<ProductVariant>>, (string, object))> GetEntityChangesAsync(int changeCount, int pageNum, int offset)
        {
            int nSynced = 0;
            var syncRowTs = GetSyncMarker(_lastSyncProductVariant);
            var productVariantChanges = new List<EntityChange<ProductVariant>>();
            var products = await _helper.GetNCRProductsAsync(syncRowTs, changeCount, _rowCount).ConfigureAwait(false);
            _rowCount += products.Count;
            if (products.Count == 0)
            {
                return (false, null, (null, null));
            }
            Context.Logger.LogInfo("Importing Product Variants from NCR Counterpoint...");
            _localLogger.LogInfo("Importing Product Variants from NCR Counterpoint...");
            foreach (var product in products)
            {
                // ROW_TS values are compared as text, ignoring case, so the newest one is picked
                // by text order. A blank ROW_TS never moves the marker.
                if (!string.IsNullOrWhiteSpace(product.ROW_TS) &&
                    string.Compare(product.ROW_TS, syncRowTs, System.StringComparison.OrdinalIgnoreCase) > 0)
                {
                    syncRowTs = product.ROW_TS;
                }
                // An item yields no variants when its DIM_COD is blank, when its TRK_METH is
                // exactly "N", or when it has no matrix rows.
                if (string.IsNullOrWhiteSpace(product.DIM_COD))
                {
                    continue;
                }

                if ("N".Equals(product.TRK_METH))
                {
                    continue;
                }
                var productMatrixList = await _helper.GetNCRProductMatrixAsync(product.ITEM_NO).ConfigureAwait(false);

                if (productMatrixList == null || productMatrixList.Count == 0)
                {
                    continue;
                }
                foreach (var productMatrix in productMatrixList)
                {
                    // A DIM_COUNT that is not a valid integer leaves dimCount at 0.
                    int dimCount = 0;
                    int.TryParse(product.DIM_COUNT, out dimCount);
                    var descr2 = product.DESCR ?? "";
                    var dimList = new List<string>();
                    // A dimension counts only when it is non-blank and not "*". For example,
                    // DIM_1_UPR "RED", DIM_2_UPR "*" and DIM_3_UPR "L" give dimList [RED, L].
                    if (!string.IsNullOrWhiteSpace(productMatrix.DIM_1_UPR) && !productMatrix.DIM_1_UPR.Equals("*"))
                    {
                        dimList.Add($"{productMatrix.DIM_1_UPR}");
                        descr2 = descr2 + " - " + productMatrix.DIM_1_UPR;
                    }
                    if (!string.IsNullOrWhiteSpace(productMatrix.DIM_2_UPR) && !productMatrix.DIM_2_UPR.Equals("*"))
                    {
                        dimList.Add($"{productMatrix.DIM_2_UPR}");
                        descr2 = descr2 + " - " + productMatrix.DIM_2_UPR;
                    }
                    if (!string.IsNullOrWhiteSpace(productMatrix.DIM_3_UPR) && !productMatrix.DIM_3_UPR.Equals("*"))
                    {
                        dimList.Add($"{productMatrix.DIM_3_UPR}");
                        descr2 = descr2 + " - " + productMatrix.DIM_3_UPR;
                    }

                    // A matrix row whose three dimensions are all blank or "*" yields no variant.
                    if (dimList.Count == 0)
                        continue;
                    var changeProductCode = $"{product.ITEM_NO}";
                    // These are the same three tests as above, so item A1 with the values above
                    // gets the code A1~RED~L.
                    if (!string.IsNullOrWhiteSpace(productMatrix.DIM_1_UPR) && !productMatrix.DIM_1_UPR.Equals("*"))
                    {
                        changeProductCode = changeProductCode + $"~{productMatrix.DIM_1_UPR}";
                    }
                    if (!string.IsNullOrWhiteSpace(productMatrix.DIM_2_UPR) && !productMatrix.DIM_2_UPR.Equals("*"))
                    {
                        changeProductCode = changeProductCode + $"~{productMatrix.DIM_2_UPR}";
                    }
                    if (!string.IsNullOrWhiteSpace(productMatrix.DIM_3_UPR) && !productMatrix.DIM_3_UPR.Equals("*"))
                    {
                        changeProductCode = changeProductCode + $"~{productMatrix.DIM_3_UPR}";
                    }

                    // ExternalId pairs the item number with the matrix SEQ_NO, giving A1-3 for
                    // SEQ_NO 3. MatrixCode and MatrixExternalId stay the plain item number, which
                    // is shared by all of that item's variants.
                    var productVariant = new ProductVariant
                    {
                        // Simple external Id
                        ExternalId = $"{product.ITEM_NO}-{productMatrix.SEQ_NO}",                        
                        DimensionCount = dimCount,
                        DimensionValues = dimList,
                        MatrixCode = product.ITEM_NO,
                        MatrixExternalId = product.ITEM_NO,
                        ProductCode = changeProductCode,
                        ProductExternalId = changeProductCode
                    };
                    productVariantChanges.Add(new EntityChange<ProductVariant>
                    {
                        Entity = productVariant,
                        ExternalId = productVariant.ExternalId,
                        ChangeType = EntityChangeType.Upsert
                    });
                    nSynced++;
                }
            }
            // The count logged here is of variants, which can differ from the number of items
            // read.
            Context.Logger.LogInfo($"Product Variant import completed. {productVariantChanges.Count} Products Variants Imported.");
            _localLogger.LogInfo($"Product Variant import completed. {productVariantChanges.Count} Product Variants Imported.");
            return (true, productVariantChanges, (_lastSyncProductVariant, syncRowTs));
        }
    }
}
