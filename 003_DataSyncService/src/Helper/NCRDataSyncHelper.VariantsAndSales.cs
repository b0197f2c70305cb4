/*
 * Reads item, item-matrix and ticket-history rows from NCR CounterPoint through the DB helpers and
 * turns them into batched entity changes sent through SaveChangesAsync. Each import pages its
 * source by passing the running row count as an offset and stops at the first empty page. It keeps
 * the latest source date it has read in syncDate and writes that date, with the failed-entity
 * list, under a fixed state key every 200 counted records and again at the end. Matrix-tracked
 * items go through two passes: one saves a ProductVariant for each matrix row, and the other
 * queues deletes for grid item codes that no matrix row produces and then removes those codes
 * locally. Change lists are flushed at 100 entries and once more after paging ends, and failures
 * are passed to ProcessFailedEntitiesAsnyc before the final state save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DataSyncService.Base;
using lorlaVel;
using lorlaVel.Connectors;
using lorlaVel.Connectors.Grid;
using lorlaVel.Connectors.Grid.Common.DM;
using DataSyncService.Model;
using lorlaVel.Connectors.Grid.Products;
using lorlaVel.Connectors.Grid.Sales;
using Payment = lorlaVel.Connectors.Grid.Common.DM.Payment;

namespace DataSyncService.Helper
{
    public partial class NCRDataSyncHelper
    {
        #region Delete IsVariant Type Products

        /// <summary>
        /// Both paths return _lastSyncDeleteIsVariantTypeProducts, which is advanced only just
        /// before the final state save, so a failure earlier in the outer try returns the previous
        /// value and skips the final save.
        /// </summary>
        private async Task<string> ImportDeletedIsVariantTypeProductAsync()
        {
            int nSynced = 0;
            int rowCount = 0;
            // syncDate starts from GetDefaultSyncDate of the stored value and moves only as
            // product dates are read below.
            var syncDate = GetDefaultSyncDate(_lastSyncDeleteIsVariantTypeProducts);
            _reportLine.Add(new ReportLine { Message = "** Importing Delete IsVariant Type Product from NCR CounterPoint **" });
            _log.LogInfo("########################################### ImportingDelete IsVariant Type Product from NCR CounterPoint ######################################");

            try
            {
                // This key string is also used for every checkpoint and for failed-entity
                // processing in this method, so all three must stay the same for the state to line
                // up.
                IList<Tuple<string, int>> exceptionEntityList = GetExceptionEntityTupleList("LastSyncDeleteIsVariantTypeProduct");
                var producDBHelper = new ProductDBHelper();
                // productChanges is passed by reference to the helper methods, which append to it
                // and clear it after each flush; griddedDeletedItems only grows until paging ends.
                List<EntityChange<Product>> productChanges = new List<EntityChange<Product>>();
                List<GridItemCode> griddedDeletedItems = new List<GridItemCode>();
                List<NCRProduct> ncrProducts = null;
                do
                {
                    // The running rowCount is the offset, so if the first page returns 50 rows the
                    // second call starts at 50; the do-while ends when a call returns an empty
                    // list.
                    ncrProducts = producDBHelper.GetNCRProducts(_lastSyncDeleteIsVariantTypeProducts, rowCount, null);
                    string importTypeProductCount = $" *** Get NCR CounterPoint Products(For Delete IsVariant Type Product Sync) Count  = {ncrProducts.Count}";
                    rowCount = rowCount + ncrProducts.Count;
                    _reportLine.Add(new ReportLine { Message = importTypeProductCount });

                    foreach (var product in ncrProducts)
                    {
                        List<NCRProductMatrix> ncrProductMatrices = null;
                        if (!string.IsNullOrWhiteSpace(product.LST_MAINT_DT))
                        {
                            // A date that fails to parse leaves lastUpdateDate at
                            // DateTime.MinValue.
                            DateTime.TryParse(product.LST_MAINT_DT, out DateTime lastUpdateDate);
                            // When no sync value is stored, every dated product overwrites
                            // syncDate, so the last one read wins; otherwise only a later date
                            // replaces it.
                            if (string.IsNullOrWhiteSpace(_lastSyncDeleteIsVariantTypeProducts) || lastUpdateDate > syncDate)
                            {
                                syncDate = lastUpdateDate;
                            }
                        }
                        // Only items with a dimension code and a tracking method other than N have
                        // matrix rows and grid codes to reconcile here.
                        if (!string.IsNullOrWhiteSpace(product.DIM_COD) && !product.TRK_METH.Equals("N"))
                        {
                            ncrProductMatrices = producDBHelper.GetNCRProductMatrix(product.ITEM_NO);
                            var gridItems = producDBHelper.GetGridItemCodes(product.ITEM_NO);
                            // gridItemCodes is the same list object as gridItems, so each removal
                            // made through CreateDeletedChildProductList shrinks both. The codes
                            // still left afterwards are the ones no matrix row produced.
                            var gridItemCodes = gridItems;
                            if (ncrProductMatrices == null || ncrProductMatrices.Count == 0)
                            {
                                // When an item has no matrix rows, every grid code it still has is
                                // queued for deletion.
                                productChanges = await DeleteChildProducts(productChanges, gridItems, griddedDeletedItems).ConfigureAwait(true);
                            }
                            else
                            {
                                try
                                {
                                    foreach (var productMatrix in ncrProductMatrices)
                                    {
                                        // The code is ITEM_NO followed by each dimension that is
                                        // neither blank nor *, joined by hyphens; ITEM_NO A100
                                        // with dimensions RED, * and L gives A100-RED-L.
                                        // ImportProductVariantAsync builds ProductCode by the same
                                        // rule.
                                        var productVariantCode = product.ITEM_NO ?? "";

                                        if (!string.IsNullOrWhiteSpace(productMatrix.DIM_1_UPR) && !productMatrix.DIM_1_UPR.Equals("*"))
                                        {
                                            productVariantCode = $"{productVariantCode}-{productMatrix.DIM_1_UPR}";
                                        }
                                        if (!string.IsNullOrWhiteSpace(productMatrix.DIM_2_UPR) && !productMatrix.DIM_2_UPR.Equals("*"))
                                        {
                                            productVariantCode = $"{productVariantCode}-{productMatrix.DIM_2_UPR}";
                                        }
                                        if (!string.IsNullOrWhiteSpace(productMatrix.DIM_3_UPR) && !productMatrix.DIM_3_UPR.Equals("*"))
                                        {
                                            productVariantCode = $"{productVariantCode}-{productMatrix.DIM_3_UPR}";
                                        }
                                        // This drops the grid code this matrix row still produces,
                                        // so that code is not deleted.
                                        CreateDeletedChildProductList(gridItems, gridItemCodes, productVariantCode);
                                        // nSynced counts the matrix rows examined, not the deletes
                                        // queued, so both the reported count and the 200-row
                                        // checkpoint follow matrix rows.
                                        nSynced = nSynced + 1;
                                        if (nSynced != 0 && (nSynced % 200) == 0)
                                        {
                                            await SetAndSaveStateDataAsync("LastSyncDeleteIsVariantTypeProduct", syncDate.ToString(),
                                                exceptionEntityList).ConfigureAwait(true);
                                        }
                                    }
                                    // Runs once per item, after all of its matrix rows are
                                    // matched, and queues deletes for the grid codes still left in
                                    // the list.
                                    await ProcessForDeletedChildProduct(productChanges, gridItemCodes, griddedDeletedItems).ConfigureAwait(true);
                                }

                                catch (Exception ex)
                                {
                                    LogError(ex, "ImportDeleteIsVariantTypeProductAsync");
                                    _log.LogException(ex, "ImportDeleteIsVariantTypeProductAsync");
                                    // The item number is recorded with 0 and the loop goes on to
                                    // the next product.
                                    exceptionEntityList.Add(Tuple.Create(product.ITEM_NO, 0));
                                }
                            }
                        }
                    }
                } while (ncrProducts != null && ncrProducts.Any());

                // Deletes still queued below the 100-entry flush threshold are sent here.
                if (productChanges.Any())
                {
                    await this.SaveChangesAsync(productChanges).ConfigureAwait(true);
                }

                if (griddedDeletedItems.Any())
                {
                    // Local variant rows are removed only after every queued remote delete has
                    // been passed to SaveChangesAsync.
                    DeletedGriddedOption(producDBHelper, griddedDeletedItems);
                }

                if (exceptionEntityList.Any())
                {
                    // The list returned by ProcessFailedEntitiesAsnyc replaces the local one and
                    // is the list the final state save writes.
                    exceptionEntityList = await ProcessFailedEntitiesAsnyc("LastSyncDeleteIsVariantTypeProduct", exceptionEntityList).ConfigureAwait(true);
                }
                var importedCountDeletedVariantType = $"**** NCR CounterPoint Delete IsVariant Type Product imported Count = {nSynced} ";
                _reportLine.Add(new ReportLine { Message = importedCountDeletedVariantType });
                _log.LogInfo(importedCountDeletedVariantType);
                _lastSyncDeleteIsVariantTypeProducts = syncDate.ToString();
                await SetAndSaveStateDataAsync("LastSyncDeleteIsVariantTypeProduct", _lastSyncDeleteIsVariantTypeProducts,
                    exceptionEntityList).ConfigureAwait(true);
                return _lastSyncDeleteIsVariantTypeProducts;
            }
            catch (Exception ex)
            {
                LogError(ex, "ImportDeleteIsVariantTypeProductAsync");
                _log.LogException(ex, "ImportDeleteIsVariantTypeProductAsync");
                return _lastSyncDeleteIsVariantTypeProducts;
            }
        }

        /// <summary>
        /// Deletes each queued variant code through the DB helper one at a time. A failure is
        /// logged with both the variant code and the item number and does not stop the remaining
        /// items.
        /// </summary>
        private void DeletedGriddedOption(ProductDBHelper producDBHelper, List<GridItemCode> griddedDeletedItems)
        {
            foreach (var griddedItem in griddedDeletedItems)
            {
                try
                {
                    producDBHelper.DeleteVariantProductByVariantCode(griddedItem.ProductVariantCode);
                }

                catch (Exception ex)
                {
                    _log.LogException(ex, $"DeletedGriddedOption for VariantProductCode = {griddedItem.ProductVariantCode}, ProductCode = {griddedItem.ItemNumber}");
                }
            }
        }

        /// <summary>
        /// For every code still in gridItemCodes, this adds a delete change that uses the variant
        /// code as both Code and ExternalId and records the grid item for local removal. It then
        /// flushes and clears productChanges once the list holds 100 or more. A null list only
        /// reaches the flush check, and exceptions are logged and swallowed, so the caller carries
        /// on with the list as it stands.
        /// </summary>
        private async Task ProcessForDeletedChildProduct(List<EntityChange<Product>> productChanges, List<GridItemCode> gridItemCodes,
            List<GridItemCode> griddedDeletedItems)
        {
            try
            {
                if (gridItemCodes != null)
                {
                    foreach (var gridItemCode in gridItemCodes)
                    {
                        productChanges.Add(new EntityChange<Product>()
                        {
                            Entity = new Product()
                            {
                                Code = gridItemCode.ProductVariantCode,
                                ExternalId = gridItemCode.ProductVariantCode
                            },
                            ChangeType = EntityChangeType.Delete
                        });
                        griddedDeletedItems.Add(gridItemCode);
                    }
                }

                if (productChanges.Count >= 100)
                {
                    await this.SaveChangesAsync(productChanges).ConfigureAwait(true);
                    productChanges.Clear();
                }
            }

            catch (Exception ex)
            {
                LogError(ex, "ProcessForDeletedChildProduct");
                _log.LogException(ex, "ProcessForDeletedChildProduct");
            }
        }

        /// <summary>
        /// Removes the first grid item whose ProductVariantCode equals productVariantCode exactly,
        /// with case counted. If there are duplicates, one copy goes per call; a code with no grid
        /// match changes nothing. The caller passes the same list as both arguments, and
        /// FirstOrDefault finishes before Remove runs.
        /// </summary>
        private static void CreateDeletedChildProductList(List<GridItemCode> gridItems, List<GridItemCode> gridItemCodes, string productVariantCode)
        {
            if (gridItems != null && gridItems.Any())
            {
                var gridItemExist = gridItems.FirstOrDefault((t) => t.ProductVariantCode.Equals(productVariantCode));
                if (gridItemExist != null)
                {
                    gridItemCodes.Remove(gridItemExist);
                }
            }
        }

        /// <summary>
        /// Queues every grid item of an item that has no matrix rows for deletion and flushes at
        /// 100 like ProcessForDeletedChildProduct. It returns the same list object it received,
        /// also after a logged exception.
        /// </summary>
        private async Task<List<EntityChange<Product>>> DeleteChildProducts(List<EntityChange<Product>> productChanges, List<GridItemCode> gridItems,
            List<GridItemCode> griddedDeletedItems)
        {
            try
            {
                if (gridItems != null && gridItems.Any())
                {
                    foreach (var gridItem in gridItems)
                    {
                        productChanges.Add(new EntityChange<Product>()
                        {
                            Entity = new Product()
                            {
                                Code = gridItem.ProductVariantCode,
                                ExternalId = gridItem.ProductVariantCode
                            },
                            ChangeType = EntityChangeType.Delete
                        });
                        griddedDeletedItems.Add(gridItem);
                    }
                }

                if (productChanges.Count >= 100)
                {
                    await this.SaveChangesAsync(productChanges).ConfigureAwait(true);
                    productChanges.Clear();
                }

                return productChanges;
            }

            catch (Exception ex)
            {
                LogError(ex, "DeleteChildProducts");
                _log.LogException(ex, "DeleteChildProducts");
                return productChanges;
            }
        }
        #endregion

        #region Product Variant
        /// <summary>
        /// Saves one ProductVariant for each usable matrix row of every matrix-tracked item and
        /// returns the new sync date string. _isImportProductVariantSync records whether the run
        /// got past the outer try without an exception.
        /// </summary>
        private async Task<string> ImportProductVariantAsync()
        {
            int nSynced = 0;
            int rowCount = 0;
            var syncDate = GetDefaultSyncDate(_lastSyncProductVariant);
            _reportLine.Add(new ReportLine { Message = "** Importing ProductVariant from NCR CounterPoint **" });
            _log.LogInfo("########################################### Importing ProductVariant from NCR CounterPoint ######################################");

            try
            {
                IList<Tuple<string, int>> exceptionEntityList = GetExceptionEntityTupleList("LastSyncProductVariant");
                var productMatrixHelper = new ProductDBHelper();
                var productVariantChanges = new List<EntityChange<ProductVariant>>();
                List<NCRProduct> ncrProducts = null;
                // Paging and the sync-date rules work as in the delete pass above, under the
                // LastSyncProductVariant key.
                do
                {
                    ncrProducts = productMatrixHelper.GetNCRProducts(_lastSyncProductVariant, rowCount, null);
                    string importProductVariantCount = $" *** Get NCR CounterPoint Products(For ProductVariant Sync) Count  = {ncrProducts.Count}";
                    rowCount = rowCount + ncrProducts.Count;
                    _reportLine.Add(new ReportLine { Message = importProductVariantCount });

                    foreach (var product in ncrProducts)
                    {
                        List<NCRProductMatrix> ncrProductMatrices = null;
                        if (!string.IsNullOrWhiteSpace(product.LST_MAINT_DT))
                        {
                            DateTime.TryParse(product.LST_MAINT_DT, out DateTime lastUpdateDate);
                            if (string.IsNullOrWhiteSpace(_lastSyncProductVariant) || lastUpdateDate > syncDate)
                            {
                                syncDate = lastUpdateDate;
                            }
                        }

                        if (!string.IsNullOrWhiteSpace(product.DIM_COD) && !product.TRK_METH.Equals("N"))
                        {
                            ncrProductMatrices = productMatrixHelper.GetNCRProductMatrix(product.ITEM_NO);
                            if (ncrProductMatrices == null || ncrProductMatrices.Count == 0)
                            {
                                _logger.LogInfo("******** Get product variants = 0 for Product ITEM_NO =" + product.ITEM_NO);
                                _log.LogInfo("******** Get product variants = 0 for Product ITEM_NO =" + product.ITEM_NO);
                                // Items without matrix rows are logged to both loggers and
                                // skipped, and they are not counted.
                                continue;
                            }

                            foreach (var productMatrix in ncrProductMatrices)
                            {
                                try
                                {
                                    // A DIM_COUNT that does not parse gives a DimensionCount of 0.
                                    int.TryParse(product.DIM_COUNT, out int dimentionCount);
                                    string productVariantName = product.DESCR ?? "";
                                    // listDim keeps the dimension values in order 1, 2, 3 and
                                    // leaves out blanks and *, so dimensions S, * and BLUE give
                                    // [S, BLUE].
                                    var listDim = new List<string>();
                                    if (!string.IsNullOrWhiteSpace(productMatrix.DIM_1_UPR) && !productMatrix.DIM_1_UPR.Equals("*"))
                                    {
                                        listDim.Add(productMatrix.DIM_1_UPR);
                                        productVariantName = $"{productVariantName} - {productMatrix.DIM_1_UPR}";
                                    }
                                    if (!string.IsNullOrWhiteSpace(productMatrix.DIM_2_UPR) && !productMatrix.DIM_2_UPR.Equals("*"))
                                    {
                                        listDim.Add(productMatrix.DIM_2_UPR);
                                        productVariantName = $"{productVariantName} - {productMatrix.DIM_2_UPR}";
                                    }
                                    if (!string.IsNullOrWhiteSpace(productMatrix.DIM_3_UPR) && !productMatrix.DIM_3_UPR.Equals("*"))
                                    {
                                        listDim.Add(productMatrix.DIM_3_UPR);
                                        productVariantName = $"{productVariantName} - {productMatrix.DIM_3_UPR}";
                                    }

                                    // A matrix row whose three dimensions are all blank or *
                                    // produces no variant and is not counted; continue moves to
                                    // the next matrix row.
                                    if (listDim.Count == 0)
                                    {
                                        continue;
                                    }

                                    var productVariantCode = product.ITEM_NO ?? "";
                                    if (!string.IsNullOrWhiteSpace(productMatrix.DIM_1_UPR) && !productMatrix.DIM_1_UPR.Equals("*"))
                                    {
                                        productVariantCode = $"{productVariantCode}-{productMatrix.DIM_1_UPR}";
                                    }
                                    if (!string.IsNullOrWhiteSpace(productMatrix.DIM_2_UPR) && !productMatrix.DIM_2_UPR.Equals("*"))
                                    {
                                        productVariantCode = $"{productVariantCode}-{productMatrix.DIM_2_UPR}";
                                    }
                                    if (!string.IsNullOrWhiteSpace(productMatrix.DIM_3_UPR) && !productMatrix.DIM_3_UPR.Equals("*"))
                                    {
                                        productVariantCode = $"{productVariantCode}-{productMatrix.DIM_3_UPR}";
                                    }

                                    // ExternalId comes from the matrix SEQ_NO, so ITEM_NO A100
                                    // with SEQ_NO 3 gives A100-3, while ProductCode holds the
                                    // dimension-based code such as A100-S-BLUE.
                                    productVariantChanges.Add(new EntityChange<ProductVariant>()
                                    {
                                        Entity = new ProductVariant()
                                        {
                                            DimensionCount = dimentionCount,
                                            DimensionValues = listDim,
                                            MatrixCode = product.ITEM_NO,
                                            MatrixExternalId = product.ITEM_NO,
                                            ExternalId = product.ITEM_NO + "-" + productMatrix.SEQ_NO,
                                            ProductCode = productVariantCode,
                                            ProductExternalId = productVariantCode
                                        },
                                        ChangeType = EntityChangeType.Save
                                    });

                                    nSynced = nSynced + 1;

                                    // Variants are sent in batches: the list is flushed and
                                    // cleared once it reaches 100.
                                    if (productVariantChanges.Count >= 100)
                                    {
                                        await this.SaveChangesAsync(productVariantChanges).ConfigureAwait(true);
                                        productVariantChanges.Clear();
                                    }

                                    // Every 200th variant writes a checkpoint holding the latest
                                    // date read so far and the current failed-entity list.
                                    if (nSynced != 0 && (nSynced % 200) == 0)
                                    {
                                        await SetAndSaveStateDataAsync("LastSyncProductVariant", syncDate.ToString(),
                                            exceptionEntityList).ConfigureAwait(true);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    LogError(ex, "ImportProductVariantAsync");
                                    _log.LogException(ex, "ImportProductVariantAsync");
                                    // The whole item is marked for retry, once, when any one of
                                    // its matrix rows fails.
                                    if (!exceptionEntityList.Contains(new Tuple<string, int>(product.ITEM_NO, 0)))
                                        exceptionEntityList.Add(new Tuple<string, int>(product.ITEM_NO, 0));
                                }
                            }
                        }
                    }
                } while (ncrProducts != null && ncrProducts.Any());

                // Sends the variants still queued below the flush threshold.
                if (productVariantChanges.Any())
                {
                    await this.SaveChangesAsync(productVariantChanges).ConfigureAwait(true);
                }

                if (exceptionEntityList.Any())
                {
                    exceptionEntityList = await ProcessFailedEntitiesAsnyc("LastSyncProductVariant", exceptionEntityList).ConfigureAwait(true);
                }

                var importedTempCountProduct = $"**** NCR CounterPoint ProductVariant imported Count = {nSynced} ";
                _reportLine.Add(new ReportLine { Message = importedTempCountProduct });
                _log.LogInfo(importedTempCountProduct);
                // The success flag is set only on this path; the outer catch sets it to false.
                _isImportProductVariantSync = true;
                _lastSyncProductVariant = syncDate.ToString();
                await SetAndSaveStateDataAsync("LastSyncProductVariant", _lastSyncProductVariant,
                    exceptionEntityList).ConfigureAwait(true);
                return _lastSyncProductVariant;
            }
            catch (Exception ex)
            {
                _isImportProductVariantSync = false;
                LogError(ex, "ImportProductVariantAsync");
                _log.LogException(ex, "ImportProductVariantAsync");
                return _lastSyncProductVariant;
            }
        }

        /// <summary>
        /// Builds a variant Product from an item row with the given code and name, adds it as a
        /// save change, flushes the list at 100 entries and returns the same list object.
        /// </summary>
        private async Task<List<EntityChange<Product>>> LoadVariantProductChangesAsync(List<EntityChange<Product>> productChanges,
            NCRProduct product, string productVariantName, string productVariantCode)
        {
            // Price and cost go through ToString and TryParse, so a value that does not parse
            // becomes 0.
            decimal.TryParse(product.PRC_1.ToString(), out decimal price);
            decimal.TryParse(product.LST_COST.ToString(), out decimal lastCost);
            // WebEnabled is true only when IS_ECOMM_ITEM is Y. TaxExempt and NoDiscount are true
            // when IS_TXBL or IS_DISCNTBL holds any value other than Y, and false when blank.
            // CategoryCode joins CATEG_COD and SUBCAT_COD with a hyphen, so APP and TOP give
            // APP-TOP.
            var iiProduct = new Product
            {
                Code = productVariantCode,
                Name = productVariantName,
                Description = product.LONG_DESCR,
                DepartmentCode = product.CATEG_COD,
                CategoryCode = product.CATEG_COD + "-" + product.SUBCAT_COD,
                BasePrice = price,
                ExternalId = productVariantCode,
                IsVariant = true,
                MatrixClassCode =  product.ITEM_NO,
                UnitOfMeasure = product.STK_UNIT,
                Cost = lastCost,
                WebEnabled = string.IsNullOrWhiteSpace(product.IS_ECOMM_ITEM) ? false : product.IS_ECOMM_ITEM.Equals("Y") ? true : false,
                TaxExempt = string.IsNullOrWhiteSpace(product.IS_TXBL) ? false : product.IS_TXBL.Equals("Y") ? false : true,
                NoDiscount = string.IsNullOrWhiteSpace(product.IS_DISCNTBL) ? false : product.IS_DISCNTBL.Equals("Y") ? false : true,
            };
            // Only A, D and V map to a status; any other STAT value leaves Status at its default.
            if (!string.IsNullOrWhiteSpace(product.STAT))
            {
                if (product.STAT.Equals("A"))
                {
                    iiProduct.Status = ProductStatus.Active;
                }

                if (product.STAT.Equals("D"))
                {
                    iiProduct.Status = ProductStatus.Discontinued;
                }

                if (product.STAT.Equals("V"))
                {
                    iiProduct.Status = ProductStatus.Variant;
                }
            }

            // SupplierCode is set only when the item has a vendor number.
            if (!string.IsNullOrWhiteSpace(product.ITEM_VEND_NO))
            {
                iiProduct.SupplierCode = product.ITEM_VEND_NO;
            }

            // Weight is set only when the parsed value is above zero, so a zero or unparseable
            // weight leaves it unset.
            decimal.TryParse(product.PREF_UNIT_WEIGHT.ToString(), out decimal weight);
            if (weight > 0)
            {
                iiProduct.Weight = weight;
            }
            productChanges.Add(new EntityChange<Product>()
            {
                Entity = iiProduct,
                ChangeType = EntityChangeType.Save
            });

            if (productChanges.Count >= 100)
            {
                await this.SaveChangesAsync(productChanges).ConfigureAwait(true);
                productChanges.Clear();
            }
            return productChanges;
        }

        #endregion

        #region ImportSalesTransactionAsync
        /// <summary>
        /// Imports ticket history as sales transactions. Unlike the product imports it returns
        /// nothing: the new date goes into _lastSyncSalesTransaction and the outcome into
        /// _isImportSalesTransactionSync.
        /// </summary>
        public async Task ImportSalesTransactionAsync()
        {
            // The failed-entity list is loaded before the try, under the same key used for
            // checkpoints and failure processing below.
            IList<Tuple<string, int>> exceptionEntityList = GetExceptionEntityTupleList("LastSyncSalesTransaction");
            int nSynced = 0;
            int rowCount = 0;
            var syncDate = GetDefaultSyncDate(_lastSyncSalesTransaction);
            _reportLine.Add(new ReportLine { Message = "** Importing SalesTransactions from NCR CounterPoint **" });
            _log.LogInfo("########################################### Importing SalesTransactions from NCR CounterPoint ###################################");

            try
            {
                var orderHelper = new NCRTicketHelper();
                var transactionChanges = new List<EntityChange<SalesTransaction>>();
                List<OrderHistDTO> orders = null;

                do
                {
                    // Tickets are paged the same way as products: rowCount is the offset, and an
                    // empty page ends the loop.
                    orders = orderHelper.GetOrders(_lastSyncSalesTransaction, rowCount, null);
                    string importSSOrderCount = $" *** Get NCR CounterPoint Tickets History Count = {orders.Count}";
                    rowCount = rowCount + orders.Count;
                    _reportLine.Add(new ReportLine { Message = importSSOrderCount });

                    foreach (var order in orders)
                    {
                        try
                        {
                            // The ticket date is read before mapping, so a ticket that then fails
                            // to map still moves syncDate forward.
                            if (!string.IsNullOrWhiteSpace(order.TKT_DT))
                            {
                                DateTime.TryParse(order.TKT_DT, out DateTime lastUpdateDate);
                                if (string.IsNullOrWhiteSpace(_lastSyncSalesTransaction) || lastUpdateDate > syncDate)
                                {
                                    syncDate = lastUpdateDate;
                                }
                            }
                            var iiSalesTransaction = MapOrderHstTktToSalesTransaction(order, orderHelper);

                            // A transaction with no lines or no payments is dropped without a
                            // failure entry and is not counted.
                            if (iiSalesTransaction.Lines != null && iiSalesTransaction.Lines.Any()
                                && iiSalesTransaction.Payments != null && iiSalesTransaction.Payments.Any())
                            {
                                transactionChanges.Add(new EntityChange<SalesTransaction>()
                                {
                                    Entity = iiSalesTransaction,
                                    ChangeType = EntityChangeType.Save
                                });

                                nSynced = nSynced + 1;
                            }
                            // Transactions are sent in batches: the list is flushed and cleared
                            // once it reaches 100.
                            if (transactionChanges.Count >= 100)
                            {
                                await this.SaveChangesAsync(transactionChanges).ConfigureAwait(true);
                                transactionChanges.Clear();
                            }

                            // nSynced grows only for saved transactions, so while it sits on a
                            // multiple of 200, each later ticket that is dropped writes the
                            // checkpoint again.
                            if (nSynced != 0 && (nSynced % 200) == 0)
                            {
                                await SetAndSaveStateDataAsync("LastSyncSalesTransaction", syncDate.ToString(), exceptionEntityList).ConfigureAwait(true);
                            }
                        }
                        catch (Exception ex)
                        {
                            // The id in the log is the hold ticket number with -H appended when
                            // one exists for DOC_ID, otherwise TKT_NO; the failed-entity list
                            // stores DOC_ID instead.
                            var holdTktNumber = orderHelper.GetHoldTicketNumber(order.DOC_ID);
                            var externalId = !string.IsNullOrWhiteSpace(holdTktNumber) ? holdTktNumber + @"-H" : order.TKT_NO;
                            LogError(ex, $"ImportSalesTransactionAsync - Unable to import Sales Transaction Source External Id: {externalId}");
                            _log.LogException(ex, $"ImportSalesTransactionAsync - Unable to import Sales Transaction Source External Id: {externalId}");
                            exceptionEntityList.Add(Tuple.Create(order.DOC_ID, 0));
                        }
                    }
                } while (orders != null && orders.Any());

                // Sends the transactions still queued below the flush threshold.
                if (transactionChanges != null && transactionChanges.Any())
                {
                    await this.SaveChangesAsync(transactionChanges).ConfigureAwait(true);
                }

                if (exceptionEntityList.Any())
                {
                    // The list returned by ProcessFailedEntitiesAsnyc is the list the final state
                    // save writes.
                    exceptionEntityList = await ProcessFailedEntitiesAsnyc("LastSyncSalesTransaction", exceptionEntityList).ConfigureAwait(true);
                }
                var importedOrderCount = $"******** SalesTransaction imported Count = {nSynced} ";
                _reportLine.Add(new ReportLine { Message = importedOrderCount });
                _log.LogInfo(importedOrderCount);

                // The success flag is set before the final state save, so it stays true even if
                // that save then throws into the catch below only after resetting it there.
                _isImportSalesTransactionSync = true;
                _lastSyncSalesTransaction = syncDate.ToString();
                await SetAndSaveStateDataAsync("LastSyncSalesTransaction", _lastSyncSalesTransaction, exceptionEntityList).ConfigureAwait(true);
            }

            catch (Exception ex)
            {
                // The date stays where it was and the state is not saved on this path.
                _isImportSalesTransactionSync = false;
                LogError(ex, "ImportSalesTransactionAsync");
                _log.LogException(ex, "ImportSalesTransactionAsync");
            }
        }
        #endregion
    }
}
