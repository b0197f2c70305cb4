/*
 * Turns Counterpoint item rows into Product add and delete changes, one page per call.
 * GetEntityChangesAsync reads items newer than the stored row-timestamp marker. It maps plain
 * items through LoadProduct and gridded items through LoadGriddedProductAsync, which emits one
 * variant per matrix row and records each variant code through ProductDBHelper.
 * GetEntityDeletesAsync reads items deleted since the stored date and emits a delete for each item
 * and for every variant code recorded for it, then drops those recorded codes. Each path keeps its
 * own running row offset in the instance and hands back a marker key and value with every page.
 */
using lorlaVel;
using lorlaVel.Connectors.Grid;
using lorlaVel.Connectors.Grid.Common.DM;
using lorlaVel.ConnectorFramework;
using DataSyncService.ConnectorFramework;
using DataSyncService.Helper;
using DataSyncService.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using lorlaVel.Connectors.Grid.Products;
using DataSyncService;
using System.Net.Http;


namespace DataSyncService.Processors
{
    public class ProductProcessor : CounterpointEntitySyncProcessor<Product>
    {
        /// <summary>
        /// Used by both the change and delete paths; it also stores the variant-code references
        /// that imports write and deletes read back.
        /// </summary>
        ProductDBHelper _helper;
        /// <summary>
        /// Offset into the changed-item query. It grows only by items actually placed on a page, so
        /// an item cut off by the change limit is fetched again on the next call.
        /// </summary>
        private int _rowCount = 0;
        /// <summary>
        /// Offset into the deleted-item query. It grows by the whole fetched page, and the empty
        /// last page adds zero.
        /// </summary>
        private int _deletedRowCount = 0;
        /// <summary>
        /// Key names under which the row-timestamp marker and the deleted-item date are read and
        /// returned.
        /// </summary>
        private readonly string _lastSyncProduct = "LastSyncProduct";
        private readonly string _lastSyncDeletedProducts = "LastSyncDeleteProduct";
       
        public ProductProcessor(IConnectorContext context) : base(context)
        {
            _helper = new ProductDBHelper(_configuration);
            // Product keeps its variant codes in the connector's own table.
            _helper.CreateGridItemsDbTable();
        }

        protected override async Task<(bool, IEnumerable<EntityChange<Product>>, (string, object))> GetEntityChangesAsync(int changeCount, int pageNum, int offset)
        {
            // Starts at the stored marker and is raised to the largest ROW_TS among items kept on
            // this page; the new value is returned with the page, not saved here.
            var syncRowTs = GetSyncMarker(_lastSyncProduct);
            List<EntityChange<Product>> productChanges = new List<EntityChange<Product>>();
            List<NCRProduct> ncrProducts = new List<NCRProduct>();

            // The helper receives the marker, the page size and the running offset.
            ncrProducts = await _helper.GetNCRProductsAsync(syncRowTs, changeCount, _rowCount).ConfigureAwait(false);

            // An empty page ends the run: false, no changes and no marker.
            if (ncrProducts.Count == 0)
                return (false, null, (null, null));

            Context.Logger.LogInfo("Importing Products from NCR Counterpoint...");
            _localLogger.LogInfo("Importing Products from NCR Counterpoint...");
            // Barcodes for the whole page come from one call; an item missing from the result maps
            // with a null barcode.
            var firstBarcodes = await _helper.GetFirstBarcodesForItemsAsync(ncrProducts.Select(p => p.ITEM_NO)).ConfigureAwait(false);

            var ncrProcessed = 0;
            foreach (NCRProduct product in ncrProducts)
            {
                List<EntityChange<Product>> changes;

                // Only items with TRK_METH "G" that also carry a dimension code expand into
                // variants. Every other item maps to a single product, including a "G" item
                // without DIM_COD.
                if (!string.IsNullOrWhiteSpace(product.TRK_METH) && product.TRK_METH.Equals("G") && !string.IsNullOrWhiteSpace(product.DIM_COD) && !product.TRK_METH.Equals("N"))
                {
                    changes = await LoadGriddedProductAsync(product).ConfigureAwait(false);
                }
                else
                {
                    // TryGetValue leaves barcode null when the item has no entry, and LoadProduct
                    // then leaves SubDescription3 null.
                    firstBarcodes.TryGetValue(product.ITEM_NO, out string barcode);
                    changes = new List<EntityChange<Product>> { LoadProduct(product, barcode) };
                }

                // Only the page's first item may push it past changeCount. With changeCount 10, 8
                // changes taken and a gridded item yielding 3 variants, 11 > 10 stops the loop. A
                // first item with 15 variants is still taken whole.
                if (productChanges.Count > 0 && (productChanges.Count + changes.Count) > changeCount)
                    break;

                productChanges.AddRange(changes);
                // Counts source items, not changes, because _rowCount is an offset into item rows.
                ncrProcessed++;

                // Markers compare as text by ordinal order, ignoring case, so a later ROW_TS must
                // also sort later as a string. A blank ROW_TS never moves the marker.
                if (!string.IsNullOrWhiteSpace(product.ROW_TS) && String.Compare(product.ROW_TS, syncRowTs, StringComparison.OrdinalIgnoreCase) > 0)
                    syncRowTs = product.ROW_TS;
            }

            _rowCount += ncrProcessed;
            
            Context.Logger.LogInfo($"Product import completed. {productChanges.Count()} Products Imported.");
            _localLogger.LogInfo($"Product import completed. {productChanges.Count()} Products Imported.");
            return (true, productChanges, (_lastSyncProduct, syncRowTs));
        }

        /// <summary>
        /// Returns an empty list when the item has no matrix rows. The caller still counts such an
        /// item as processed and moves the marker past its ROW_TS.
        /// </summary>
        private async Task<List<EntityChange<Product>>> LoadGriddedProductAsync(NCRProduct product)
        {
            List<EntityChange<Product>> mappedProducts = new List<EntityChange<Product>>();

            var matrixOptions = await _helper.GetNCRProductMatrixAsync(product.ITEM_NO).ConfigureAwait(false);

            if (matrixOptions == null || matrixOptions.Count == 0)
            {
                return mappedProducts;
            }

            foreach (NCRProductMatrix matrixOption in matrixOptions)
            {
                int index = 0;
                int.TryParse(product.DIM_COUNT, out index);
                // Each dimension value that is non-blank and not "*" is appended, in order 1, 2,
                // 3, to both the name and the code. For DESCR "Shirt", ITEM_NO "S100" and
                // dimensions "RED", "*", "L", the name is "Shirt - RED - L" and the code is
                // "S100~RED~L".
                var productVariantName = product.DESCR ?? "";

                var optionNameList = new List<string>();
                if (!string.IsNullOrWhiteSpace(matrixOption.DIM_1_UPR) && !matrixOption.DIM_1_UPR.Equals("*"))
                {
                    optionNameList.Add(matrixOption.DIM_1_UPR);
                    productVariantName += " - " + matrixOption.DIM_1_UPR;
                }

                if (!string.IsNullOrWhiteSpace(matrixOption.DIM_2_UPR) && !matrixOption.DIM_2_UPR.Equals("*"))
                {
                    optionNameList.Add(matrixOption.DIM_2_UPR);
                    productVariantName += " - " + matrixOption.DIM_2_UPR;
                }

                if (!string.IsNullOrWhiteSpace(matrixOption.DIM_3_UPR) && !matrixOption.DIM_3_UPR.Equals("*"))
                {
                    optionNameList.Add(matrixOption.DIM_3_UPR);
                    productVariantName += " - " + matrixOption.DIM_3_UPR;
                }

              
                // A matrix row whose dimensions are all blank or "*" yields no variant.
                if (optionNameList.Count > 0)
                {
                    var productVariantCode = product.ITEM_NO ?? "";

                    if (!string.IsNullOrWhiteSpace(matrixOption.DIM_1_UPR) && !matrixOption.DIM_1_UPR.Equals("*"))
                    {
                        productVariantCode += "~" + matrixOption.DIM_1_UPR;
                    }

                    if (!string.IsNullOrWhiteSpace(matrixOption.DIM_2_UPR) && !matrixOption.DIM_2_UPR.Equals("*"))
                    {
                        productVariantCode += "~" + matrixOption.DIM_2_UPR;
                    }

                    if (!string.IsNullOrWhiteSpace(matrixOption.DIM_3_UPR) && !matrixOption.DIM_3_UPR.Equals("*"))
                    {
                        productVariantCode += "~" + matrixOption.DIM_3_UPR;
                    }

                    // The reference is written only when no item number is stored for this code
                    // yet, so importing the same variant again adds no duplicate.
                    // GetEntityDeletesAsync later reads these references to delete the variants.
                    if (string.IsNullOrEmpty(_helper.GetVariantProductItemNumber(productVariantCode)))
                        _helper.AddProductVariantReference(product.ITEM_NO, productVariantCode, matrixOption.DIM_1_UPR, matrixOption.DIM_2_UPR, matrixOption.DIM_3_UPR);

                    mappedProducts.Add(MapVariantProduct(product, productVariantName, productVariantCode ));
                   
                }
            }

            return mappedProducts;
        }

        

        /// <summary>
        /// Maps a non-gridded item to an Add change keyed by ITEM_NO; a price or cost that fails to
        /// parse becomes zero.
        /// </summary>
        private EntityChange<Product> LoadProduct(NCRProduct item, string barcode = null)
        {
            decimal price = 0;
            decimal.TryParse(item.PRC_1, out price);

            decimal cost = 0;
            decimal.TryParse(item.LST_COST, out cost);

            // CategoryCode joins category and subcategory with "~" only when a subcategory exists.
            // ProductFormat is the preferred unit numerator when it parses to a non-zero value,
            // otherwise null. Created falls back to the current local time when LST_MAINT_DT is
            // blank or unparseable. WebEnabled needs exactly "Y". TaxExempt and NoDiscount are
            // true only for a non-blank value other than "Y", so a blank flag means taxable and
            // discountable.
            var productMapping = new Product
            {
                Code = item.ITEM_NO,
                Name = item.DESCR,
                Alias = item.LONG_DESCR,
                Description = item.LONG_DESCR,
                SubDescription1 = item.ADDL_DESCR_1,
                SubDescription2 = item.ADDL_DESCR_2,
                SubDescription3 = !string.IsNullOrWhiteSpace(barcode) ? barcode : null,
                DepartmentCode = item.CATEG_COD,
                CategoryCode = !string.IsNullOrWhiteSpace(item.SUBCAT_COD) ? item.CATEG_COD + "~" + item.SUBCAT_COD : null,
                BasePrice = price,
                ExternalId = item.ITEM_NO,
                UnitOfMeasure = !string.IsNullOrWhiteSpace(item.PREF_UNIT_NAM) ? item.PREF_UNIT_NAM : item.STK_UNIT,
                ProductFormat = !string.IsNullOrWhiteSpace(item.PREF_UNIT_NUMER) && decimal.TryParse(item.PREF_UNIT_NUMER, out var quantity) && quantity != 0 ? quantity : (decimal?)null,
                Cost = cost,
                ItemType = item.ITEM_TYP.Equals("N", StringComparison.InvariantCultureIgnoreCase) ? ProductItemType.Product : ProductItemType.Service,
                Created = !string.IsNullOrWhiteSpace(item.LST_MAINT_DT) && DateTime.TryParse(item.LST_MAINT_DT, out var parsedDate) ? parsedDate : DateTime.Now,
                WebEnabled = !(string.IsNullOrWhiteSpace(item.IS_ECOMM_ITEM)) && item.IS_ECOMM_ITEM.Equals("Y"),
                TaxExempt = !(string.IsNullOrWhiteSpace(item.IS_TXBL)) && !item.IS_TXBL.Equals("Y"),
                NoDiscount = !(string.IsNullOrWhiteSpace(item.IS_DISCNTBL)) && !item.IS_DISCNTBL.Equals("Y"),
            };

            // A blank STAT, or any code other than A, D and V, leaves Status at its default.
            if (!string.IsNullOrWhiteSpace(item.STAT))
            {
                if (item.STAT.Equals("A"))
                {
                    productMapping.Status = ProductStatus.Active;
                }

                if (item.STAT.Equals("D"))
                {
                    productMapping.Status = ProductStatus.Discontinued;
                }

                if (item.STAT.Equals("V"))
                {
                    productMapping.Status = ProductStatus.New;
                }
            }

            // A plain item that has a dimension code still names itself as its own matrix class.
            if (!string.IsNullOrWhiteSpace(item.DIM_COD))
            {
                productMapping.MatrixClassCode = item.ITEM_NO;
            }

            if (!string.IsNullOrWhiteSpace(item.ITEM_VEND_NO))
            {
                productMapping.SupplierCode = item.ITEM_VEND_NO;
            }

            decimal weight = 0;
            decimal.TryParse(item.PREF_UNIT_WEIGHT, out weight);

            // Weight stays unset when it is zero, negative or unparseable.
            if (weight > 0)
            {
                productMapping.Weight = weight;
            }

            return new EntityChange<Product>
            {
                Entity = productMapping,
                ExternalId = productMapping.ExternalId,
                ChangeType = EntityChangeType.Add
            };
        }

        /// <summary>
        /// Uses the same mapping rules as LoadProduct, but keys the change by the variant code,
        /// flags it as a variant and ties it to the parent ITEM_NO as matrix class. It sets no
        /// barcode or additional descriptions, so a change to a shared rule has to be made in both
        /// methods.
        /// </summary>
        private EntityChange<Product> MapVariantProduct(NCRProduct product, string productVariantName, string productVariantCode)
        {
            

            decimal price = 0;
            decimal.TryParse(product.PRC_1, out price);

            decimal cost = 0;
            decimal.TryParse(product.LST_COST, out cost);

            var productMapping = new Product
            {
                Code = productVariantCode,
                Name = productVariantName,
                Alias = product.LONG_DESCR,
                Description = product.LONG_DESCR,
                DepartmentCode = product.CATEG_COD,
                CategoryCode = !string.IsNullOrWhiteSpace(product.SUBCAT_COD) ? product.CATEG_COD + "~" + product.SUBCAT_COD : null,
                BasePrice = price,
                ExternalId = productVariantCode,
                IsVariant = true,
                MatrixClassCode = product.ITEM_NO,
                UnitOfMeasure = !string.IsNullOrWhiteSpace(product.PREF_UNIT_NAM) ? product.PREF_UNIT_NAM : product.STK_UNIT,
                ProductFormat = !string.IsNullOrWhiteSpace(product.PREF_UNIT_NUMER) && decimal.TryParse(product.PREF_UNIT_NUMER, out var quantity) && quantity != 0 ? quantity : (decimal?)null,
                Cost = cost,
                ItemType = product.ITEM_TYP.Equals("N", StringComparison.InvariantCultureIgnoreCase) ? ProductItemType.Product : ProductItemType.Service,
                Created = !string.IsNullOrWhiteSpace(product.LST_MAINT_DT) && DateTime.TryParse(product.LST_MAINT_DT, out var parsedDate) ? parsedDate : DateTime.Now,
                WebEnabled = !(string.IsNullOrWhiteSpace(product.IS_ECOMM_ITEM)) && product.IS_ECOMM_ITEM.Equals("Y"),
                TaxExempt = !(string.IsNullOrWhiteSpace(product.IS_TXBL)) && !product.IS_TXBL.Equals("Y"),
                NoDiscount = !(string.IsNullOrWhiteSpace(product.IS_DISCNTBL)) && !product.IS_DISCNTBL.Equals("Y"),

            };

            if (!string.IsNullOrWhiteSpace(product.STAT))
            {
                if (product.STAT.Equals("A"))
                {
                    productMapping.Status = ProductStatus.Active;
                }

                if (product.STAT.Equals("D"))
                {
                    productMapping.Status = ProductStatus.Discontinued;
                }

                if (product.STAT.Equals("V"))
                {
                    productMapping.Status = ProductStatus.New;
                }
            }

            if (!string.IsNullOrWhiteSpace(product.ITEM_VEND_NO))
            {
                productMapping.SupplierCode = product.ITEM_VEND_NO;
            }

            decimal weight = 0;
            decimal.TryParse(product.PREF_UNIT_WEIGHT, out weight);

            if (weight > 0)
            {
                productMapping.Weight = weight;
            }

            return new EntityChange<Product>
            {
                Entity = productMapping,
                ExternalId = productMapping.ExternalId,
                ChangeType = EntityChangeType.Add
            };
        }

        protected override async Task<(IEnumerable<EntityChange<Product>>, (string, object))> GetEntityDeletesAsync(int deleteCount, int pageNum, int offset)
        {
            // Starts at the stored deletion date and is raised to the latest DELETE_DT in the
            // page.
            var syncDate = GetSyncDate(_lastSyncDeletedProducts);
            List<NCRProduct> deletedProductsInPeriod = null;
            var deletedProductChanges = new List<EntityChange<Product>>();
            List<NCRProduct> deletedItems = new List<NCRProduct>();

            // The date is passed as DateTime.ToString() text, so its format follows the current
            // culture.
            deletedProductsInPeriod = await _helper.GetDeletedProductsAsync(syncDate.ToString(), deleteCount, _deletedRowCount).ConfigureAwait(false);
            // The offset grows before the empty check; an empty page adds zero.
            _deletedRowCount += deletedProductsInPeriod.Count;
            if (deletedProductsInPeriod.Count == 0)
                return (null, (null, null));

            Context.Logger.LogInfo("Importing Deleted Products from NCR Counterpoint...");
            _localLogger.LogInfo("Importing Deleted Product from NCR Counterpoint...");


            foreach (NCRProduct product in deletedProductsInPeriod)
            {
               

                if (!string.IsNullOrWhiteSpace(product.DELETE_DT))
                {
                    DateTime parsedDate;
                    // A failed parse leaves DateTime.MinValue, which never exceeds syncDate, so
                    // the date stays where it was.
                    DateTime.TryParse(product.DELETE_DT, out parsedDate);
                    if (parsedDate > syncDate)
                        syncDate = parsedDate;

                }

                var deletedChange = new EntityChange<Product>
                {
                    ExternalId = product.ITEM_NO,
                    ChangeType = EntityChangeType.Delete
                };

                deletedProductChanges.Add(deletedChange);

                //get all the variant codes using this ItemNo.
                //This handles deleting the variants.
                var matrixCodes = _helper.GetGridItemCodes(product.ITEM_NO);

                // Each recorded code becomes its own Delete change, and only items that have
                // recorded codes go into deletedItems.
                if (matrixCodes != null && matrixCodes.Any())
                {  
                    foreach (var matrixCode in matrixCodes)
                    {

                        var deletedMatrixChange = new EntityChange<Product>
                        {
                            ExternalId = matrixCode.ProductVariantCode,
                            ChangeType = EntityChangeType.Delete
                        };

                        deletedProductChanges.Add(deletedMatrixChange);
                       
                    }
                    deletedItems.Add(product);
                }
            }

            // References are removed only after every code in the page has been read, so each
            // variant gets its delete change first.
            if(deletedItems.Any())
           DeleteVariantProductsDetails(deletedItems);

            Context.Logger.LogInfo($"Deleted Products import completed. {deletedProductChanges.Count} Deleted Products Imported.");
            _localLogger.LogInfo($"Deleted Products import completed. {deletedProductChanges.Count} Deleted Products Imported.");

            return (deletedProductChanges, (_lastSyncDeletedProducts, syncDate));
        }

        /// <summary>
        /// Removes the stored variant references of each item, so a later delete page finds no
        /// codes for it.
        /// </summary>
        private void DeleteVariantProductsDetails(List<NCRProduct> deletedItems)
        {
            foreach (NCRProduct deletedItem in deletedItems)
            {
                _helper.DeleteVariantProductByItemNumber(deletedItem.ITEM_NO);
            }
        }
    }
}
