/*
 * Turns CounterPoint item, grid and stock rows into lorlaVel entity changes: matrix products,
 * matrix deletions, one product per grid variant, stock-on-hand resets, and the list of inventory
 * locations that may be synced. The three import methods share one scheme: they page through
 * source rows by a growing row offset until a page comes back empty, move a sync-date watermark
 * forward from each row's LST_MAINT_DT, save the date every 200 synced entries, and pass failed
 * items to ProcessFailedEntitiesAsnyc before saving the final state. They work on shared fields of
 * the partial class, such as _reportLine, the _lastSync* watermarks and the _isImport* flags, and
 * LoadInventoryLocations rebuilds _ncrLocations. Variant item numbers and stock product codes are
 * built by the same rule, ITEM_NO joined by "-" to each dimension value that is not blank or "*",
 * so stock resets point at the variant products.
 */
using lorlaVel.Client;
using lorlaVel.Connectors;
using lorlaVel.Connectors.Grid;
using lorlaVel.Connectors.Grid.Contacts;
using lorlaVel.Connectors.Grid.Customers;
using lorlaVel.Connectors.Grid.Inventory;
using lorlaVel.Connectors.Grid.LoyaltyEngine;
using lorlaVel.Connectors.Grid.Products;
using lorlaVel.Connectors.Grid.Promotions;
using lorlaVel.Connectors.Grid.Transactions;
using lorlaVel.LoyaltyEngine.Client.Helpers;
using DataSyncService.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Transactions;

namespace DataSyncService.Helper
{
    public partial class NCRDataSyncHelper
    {
        /// <summary>
        /// For one inventory row of a gridded item, appends one SOHAllocated reset per stocked
        /// dimension combination to the caller's list. A combination is skipped unless a grid row
        /// with the same three dimension values exists.
        /// </summary>
        private void LoadMatrixInventoryTransaction(IList<EntityChange<SOHAllocated>> inventoryTransactionChanges, Iminv tran)
        {
            try
            {
                MatrixInventoryHelper matrixInventoryHelper = new MatrixInventoryHelper();
                // Stock for this item at this location only; each entry holds one dimension
                // combination and its quantity.
                List<MatrixInventory> matrixInventoryList = matrixInventoryHelper.GetMatrixInventory(tran.ITEM_NO, tran.LOC_ID);
                ProductDBHelper productMatrixHelper = new ProductDBHelper();
                List<NCRProductMatrix> productMatrixData = productMatrixHelper.GetNCRProductMatrix(tran.ITEM_NO);
                // With no grid rows at all, nothing is added and the caller's list is left as it
                // was.
                if (productMatrixData == null || !productMatrixData.Any())
                {
                    _logger.LogWarning($"We can not sync SOHAllocated for ITEM_NO = {tran.ITEM_NO}, Because Barcodes not created for all dimension.");
                    return;
                }
                if (matrixInventoryList.Any())
                {
                    foreach (MatrixInventory sohItem in matrixInventoryList)
                    {
                        // All three DIM values must match exactly, case included. A combination
                        // with no grid row is logged and skipped, and the rest are still
                        // processed.
                        if (productMatrixData.FirstOrDefault(t => t.DIM_1_UPR == sohItem.DIM_1_UPR && t.DIM_2_UPR == sohItem.DIM_2_UPR && t.DIM_3_UPR == sohItem.DIM_3_UPR) == null)
                        {
                            _logger.LogWarning($"We can not sync SOHAllocated for ITEM_NO = {tran.ITEM_NO}, Because Barcodes not created for (DIM_1_UPR ={sohItem.DIM_1_UPR}, DIM_2_UPR={sohItem.DIM_2_UPR} and DIM_3_UPR= {sohItem.DIM_3_UPR}) dimension.");
                            continue;
                        }
                        // Example: ITEM_NO "TSHIRT" with DIM_1_UPR "RED", DIM_2_UPR "L" and
                        // DIM_3_UPR "*" gives "TSHIRT-RED-L". This is the same code
                        // ImportProductsVariantTypeAsync gives the variant product.
                        var ProductCode = sohItem.ITEM_NO ?? "";
                        if (!string.IsNullOrWhiteSpace(sohItem.DIM_1_UPR) && !sohItem.DIM_1_UPR.Equals("*"))
                        {
                            ProductCode = ProductCode + "-" + sohItem.DIM_1_UPR;
                        }
                        if (!string.IsNullOrWhiteSpace(sohItem.DIM_2_UPR) && !sohItem.DIM_2_UPR.Equals("*"))
                        {
                            ProductCode = ProductCode + "-" + sohItem.DIM_2_UPR;
                        }
                        if (!string.IsNullOrWhiteSpace(sohItem.DIM_3_UPR) && !sohItem.DIM_3_UPR.Equals("*"))
                        {
                            ProductCode = ProductCode + "-" + sohItem.DIM_3_UPR;
                        }
                        decimal qty = 0;
                        // If QTY_ON_HND cannot be parsed, TryParse leaves qty at 0, so the
                        // combination is reset to zero stock.
                        decimal.TryParse(sohItem.QTY_ON_HND, out qty);
                        // ResetQuantity sets the stock to this absolute figure rather than
                        // changing it by a delta. The built code serves as both the product code
                        // and the external id.
                        inventoryTransactionChanges.Add(new EntityChange<SOHAllocated>()
                        {
                            Entity = new SOHAllocated()
                            {
                                InventoryLocationCode = tran.LOC_ID,
                                ProductCode = ProductCode,
                                ResetQuantity = qty,
                                ProductExternalId = ProductCode
                            },
                            ChangeType = EntityChangeType.Change
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception stops the remaining combinations of this row. Entries already
                // appended stay in the caller's list.
                LogError(ex, nameof(LoadMatrixInventoryTransaction));
                _log.LogException(ex, nameof(LoadMatrixInventoryTransaction));
            }
        }

        /// <summary>
        /// For an item with no grid: one reset that uses the row's own quantity, with ITEM_NO as
        /// both code and external id. No barcode or location check is made here.
        /// </summary>
        private SOHAllocated LoadInventoryTransaction(Iminv tran)
        {
            return new SOHAllocated()
            {
                InventoryLocationCode = tran.LOC_ID,
                ProductCode = tran.ITEM_NO,
                ResetQuantity = tran.QTY_ON_HND,
                ProductExternalId = tran.ITEM_NO
            };
        }


        /// <summary>
        /// Keeps only the CounterPoint locations that exist in lorlaVel and are sync capable. Unknown
        /// or disabled locations are reported and left out.
        /// </summary>
        private void LoadInventoryLocations(List<InventoryLocation> inventoryLocations)
        {
            // Reset before anything can fail, so an empty or failed lookup leaves no locations
            // from an earlier run.
            _ncrLocations = new List<NCRLocation>();
            try
            {
                NCRLocationDbHelper ncrLocationDbHelper = new NCRLocationDbHelper();
                List<NCRLocation> ncrLocations = ncrLocationDbHelper.GetNCRLocations();
                // An empty source is reported once, and no location is kept.
                if (ncrLocations == null || ncrLocations.Count == 0)
                {
                    string message1 = "******** NCR Locations not available in NCR CounterPoint Store.";
                    _reportLine.Add(new ReportLine() { Message = message1 });
                    _log.LogInfo(message1);
                    return;
                }
                foreach (NCRLocation location in ncrLocations)
                {
                    try
                    {
                        // The match uses exact, case-sensitive string equality between the
                        // lorlaVel code and LOC_ID. Only the first matching lorlaVel location is
                        // considered.
                        InventoryLocation calendarLocation = inventoryLocations.FirstOrDefault(t => t.Code.Equals(location.LOC_ID));
                        if (calendarLocation == null)
                        {
                            string logmessage = "******** NCR CounterPoint InventoryLocation " + location.LOC_ID + " not found in lorlaVel. ";
                            _reportLine.Add(new ReportLine() { Message = logmessage });
                            _log.LogInfo(logmessage);
                        }
                        else if (calendarLocation.SyncCapable)
                        {
                            _ncrLocations.Add(location);
                        }
                        else
                        {
                            string noSyncMessage = "******** NCR CounterPoint InventoryLocation " + location.LOC_ID + " not enabled for inventory replication in lorlaVel. ";
                            _reportLine.Add(new ReportLine() { Message = noSyncMessage });
                            _log.LogInfo(noSyncMessage);
                        }
                    }
                    catch (Exception ex)
                    {
                        // This catch is per location, so a failure on one location still lets the
                        // others be checked. The failed location is left out of _ncrLocations.
                        LogError(ex, $"LoadInventoryLocations - GetInventoryLocationByCodeAsync For Location: {location}");
                        _log.LogException(ex, $"LoadInventoryLocations - GetInventoryLocationByCodeAsync For Location: {location}");
                    }
                }
            }
            catch (Exception ex)
            {
                LogError(ex, nameof(LoadInventoryLocations));
                _log.LogException(ex, nameof(LoadInventoryLocations));
            }
        }

        /// <summary>
        /// Sends a matrix entity for each gridded, tracked item that has grid rows, then returns
        /// the new watermark string. If the run fails outside the per-item handling, it returns the
        /// previous watermark.
        /// </summary>
        public async Task<string> ImportProductMatrixAsync()
        {
            var nSynced = 0;
            int rowCount = 0;
            // The watermark starts from the value GetDefaultSyncDate derives from the stored
            // string and only moves as rows are read.
            DateTime syncDate = GetDefaultSyncDate(_lastSyncProductMatrix);

            _reportLine.Add(new ReportLine() { Message = "** Importing ProductMatrix from NCR CounterPoint **" });
            _log.LogInfo("########################################### Importing ProductMatrix from NCR CounterPoint ######################################");
            try
            {
                // Earlier failures are loaded under the state key. New ones are appended and saved
                // with every checkpoint.
                IList<Tuple<string, int>> exceptionEntityList = GetExceptionEntityTupleList("LastSyncProductMatrix");
                ProductDBHelper productMatrixHelper = new ProductDBHelper();
                List<EntityChange<ProductMatrix>> productMatrixChanges = new List<EntityChange<ProductMatrix>>();
                List<NCRProduct> ncrProducts;
                do
                {
                    // The filter stays the stored _lastSyncProductMatrix for the whole loop, so
                    // offsets stay consistent between pages. Example: pages of 500, 500, 120 and 0
                    // rows are requested at offsets 0, 500, 1000 and 1120, and the empty page ends
                    // the loop.
                    ncrProducts = productMatrixHelper.GetNCRProducts(_lastSyncProductMatrix, rowCount, null);
                    string logmessage1 = $" *** Get NCR CounterPoint Products(For ProductMatrix Sync) Count  = {ncrProducts.Count}";
                    rowCount = rowCount + ncrProducts.Count;
                    _reportLine.Add(new ReportLine() { Message = logmessage1 });
                    foreach (NCRProduct iminv in ncrProducts)
                    {
                        try
                        {
                            if (!string.IsNullOrWhiteSpace(iminv.LST_MAINT_DT))
                            {
                                // The watermark is updated before any skip test, so skipped or
                                // failed items still move it forward. With no stored watermark,
                                // every dated row overwrites syncDate, so it ends at the last
                                // dated row's value. Otherwise only a later date replaces it, and
                                // an unparsable date counts as DateTime.MinValue.
                                DateTime.TryParse(iminv.LST_MAINT_DT, out DateTime dt);
                                if (string.IsNullOrWhiteSpace(_lastSyncProductMatrix) || dt > syncDate)
                                {
                                    syncDate = dt;
                                }
                            }
                            // Only items with a dimension code whose tracking method is not "N"
                            // become matrices. Skipped items are neither counted nor recorded as
                            // failures.
                            if (string.IsNullOrWhiteSpace(iminv.DIM_COD) || iminv.TRK_METH.Equals("N"))
                            {
                                continue;
                            }

                            // An item without grid rows is skipped with a warning and is not
                            // recorded as a failure, so it is not retried.
                            List<NCRProductMatrix> productMatrixData = productMatrixHelper.GetNCRProductMatrix(iminv.ITEM_NO);
                            if (productMatrixData == null || !productMatrixData.Any())
                            {
                                _logger.LogWarning($"We can not sync ProductMatrix Entity for ITEM_NO = {iminv.ITEM_NO}, Because Barcodes not created for all dimension.");
                                continue;
                            }
                            var prodMatrix = LoadProductMatrix(iminv);
                            productMatrixChanges.Add(new EntityChange<ProductMatrix>()
                            {
                                Entity = prodMatrix,
                                ChangeType = EntityChangeType.Change
                            }); ;
                            nSynced++;

                            // Changes are sent in batches of 100 and the buffer is cleared after
                            // each send. If a send throws, the buffer is kept and is sent again
                            // with the next item.
                            if (productMatrixChanges.Count >= 100)
                            {
                                await SaveChangesAsync(productMatrixChanges).ConfigureAwait(true);
                                productMatrixChanges.Clear();
                            }
                            // While sends succeed, both counts rise together, so at each multiple
                            // of 200 the buffer was flushed on the same item. A checkpoint
                            // therefore records a date that covers only entries already sent.
                            if (nSynced != 0 && nSynced % 200 == 0)
                            {
                                await SetAndSaveStateDataAsync("LastSyncProductMatrix", syncDate.ToString(), exceptionEntityList).ConfigureAwait(true);
                            }
                        }
                        catch (Exception ex)
                        {
                            LogError(ex, nameof(ImportProductMatrixAsync));
                            _log.LogException(ex, nameof(ImportProductMatrixAsync));
                            // A failure is recorded as the item number with 0. A send that throws
                            // during a flush is charged to the item that triggered it.
                            exceptionEntityList.Add(Tuple.Create(iminv.ITEM_NO, 0));
                        }
                    }
                }
                while (ncrProducts != null && ncrProducts.Any());
                // Sends the remainder of the last partial batch, which holds fewer than 100
                // entries.
                if (productMatrixChanges.Any())
                {
                    await SaveChangesAsync(productMatrixChanges).ConfigureAwait(true);
                }
                if (exceptionEntityList.Any())
                {
                    // The list returned by ProcessFailedEntitiesAsnyc replaces the current one and
                    // is what the final state saves.
                    exceptionEntityList = await ProcessFailedEntitiesAsnyc("LastSyncProductMatrix", exceptionEntityList).ConfigureAwait(true);
                }
                string message = $"******** ProductMatrix imported Count = {nSynced} ";
                _reportLine.Add(new ReportLine() { Message = message });
                _log.LogInfo(message);
                // The flag and watermark are set only on this path. syncDate.ToString() uses the
                // current culture's date format.
                _isImportProductMatrixSync = true;
                _lastSyncProductMatrix = syncDate.ToString();
                await SetAndSaveStateDataAsync("LastSyncProductMatrix", _lastSyncProductMatrix, exceptionEntityList).ConfigureAwait(true);
                return _lastSyncProductMatrix;
            }
            catch (Exception ex)
            {
                // On an outer failure the flag is cleared and the date stays where it was.
                _isImportProductMatrixSync = false;
                LogError(ex, nameof(ImportProductMatrixAsync));
                _log.LogException(ex, nameof(ImportProductMatrixAsync));
                // Checkpoints written during the run by SetAndSaveStateDataAsync are not undone
                // here, even though the field keeps its old value.
                return _lastSyncProductMatrix;
            }
        }

        /// <summary>
        /// Same paging, batching, checkpoint and retry scheme as ImportProductMatrixAsync, read
        /// from deleted products and saved under "LastSyncDeleteProductMatrix". Each row with an
        /// item number becomes a Delete change, with no grid or tracking filter.
        /// </summary>
        public async Task<string> ImportDeletedProductMatrixAsync()
        {
            var nSynced = 0;
            int rowCount = 0;
            DateTime syncDate = GetDefaultSyncDate(_lastSyncDeletedProductMatrix);

            _reportLine.Add(new ReportLine() { Message = "** Importing Deleted Product Matrix from NCR CounterPoint **" });
            _log.LogInfo("########################################### Importing Deleted Product Matrix from NCR CounterPoint ###########################################");
            try
            {
                IList<Tuple<string, int>> exceptionEntityList = GetExceptionEntityTupleList("LastSyncDeleteProductMatrix");
                ProductDBHelper productDBHelper = new ProductDBHelper();
                List<EntityChange<ProductMatrix>> productMatrixChanges = new List<EntityChange<ProductMatrix>>();
                List<NCRProduct> ncrProducts;
                do
                {
                    ncrProducts = productDBHelper.GetDeletedProducts(_lastSyncDeletedProductMatrix, rowCount, null);
                    string logmessage = $" *** Get NCR CounterPoint Deleted ProductMatrix Count = {ncrProducts.Count}";
                    rowCount = rowCount + ncrProducts.Count;
                    _reportLine.Add(new ReportLine() { Message = logmessage });
                    foreach (NCRProduct iminv in ncrProducts)
                    {
                        try
                        {
                            if (!string.IsNullOrWhiteSpace(iminv.LST_MAINT_DT))
                            {
                                DateTime.TryParse(iminv.LST_MAINT_DT, out DateTime dt);
                                if (string.IsNullOrWhiteSpace(_lastSyncDeletedProductMatrix) || dt > syncDate)
                                {
                                    syncDate = dt;
                                }
                            }
                            // Only a blank item number is skipped. The watermark above has already
                            // taken this row's date into account.
                            if (string.IsNullOrWhiteSpace(iminv.ITEM_NO))
                            {
                                continue;
                            }
                            // A Delete carries only the code and external id; the other matrix
                            // fields are not set.
                            productMatrixChanges.Add(new EntityChange<ProductMatrix>()
                            {
                                Entity = new ProductMatrix()
                                {
                                    Code = iminv.ITEM_NO,
                                    ExternalId = iminv.ITEM_NO
                                },
                                ChangeType = EntityChangeType.Delete
                            }); ;
                            nSynced++;

                            if (productMatrixChanges.Count >= 100)
                            {
                                await SaveChangesAsync(productMatrixChanges).ConfigureAwait(true);
                                productMatrixChanges.Clear();
                            }
                            if (nSynced != 0 && nSynced % 200 == 0)
                            {
                                await SetAndSaveStateDataAsync("LastSyncDeleteProductMatrix", syncDate.ToString(), exceptionEntityList).ConfigureAwait(true);
                            }
                        }
                        catch (Exception ex)
                        {
                            LogError(ex, nameof(ImportDeletedProductMatrixAsync));
                            _log.LogException(ex, nameof(ImportDeletedProductMatrixAsync));
                            exceptionEntityList.Add(Tuple.Create(iminv.ITEM_NO, 0));
                        }
                    }
                }
                while (ncrProducts != null && ncrProducts.Any());
                if (productMatrixChanges.Any())
                {
                    await SaveChangesAsync(productMatrixChanges).ConfigureAwait(true);
                }
                if (exceptionEntityList.Any())
                {
                    exceptionEntityList = await ProcessFailedEntitiesAsnyc("LastSyncDeleteProductMatrix", exceptionEntityList).ConfigureAwait(true);
                }
                string message = $"******** NCR CounterPoint Deleted ProductMatrix imported Count = {nSynced} ";
                _reportLine.Add(new ReportLine() { Message = message });
                _log.LogInfo(message);
                _lastSyncDeletedProductMatrix = syncDate.ToString();
                await SetAndSaveStateDataAsync("LastSyncDeleteProductMatrix", _lastSyncDeletedProductMatrix, exceptionEntityList).ConfigureAwait(true);
                return _lastSyncDeletedProductMatrix;
            }
            catch (Exception ex)
            {
                LogError(ex, nameof(ImportDeletedProductMatrixAsync));
                _log.LogException(ex, nameof(ImportDeletedProductMatrixAsync));
                // No flag is cleared here, unlike the other two imports; only the old watermark is
                // returned.
                return _lastSyncDeletedProductMatrix;
            }
        }

        /// <summary>
        /// Builds the matrix header. Its dimension titles are the grid tags in order 1, 2, 3,
        /// without blank or "*" tags, which keeps their order the same as the dimension values of
        /// the variants. Example: tags "COLOR", "SIZE" and "*" give ["COLOR", "SIZE"].
        /// </summary>
        private ProductMatrix LoadProductMatrix(NCRProduct item)
        {
            List<string> ldimensionTitles = new List<string>();
            if (!string.IsNullOrWhiteSpace(item.GRID_DIM_1_TAG) && !item.GRID_DIM_1_TAG.Equals("*"))
            {
                ldimensionTitles.Add(item.GRID_DIM_1_TAG);
            }
            if (!string.IsNullOrWhiteSpace(item.GRID_DIM_2_TAG) && !item.GRID_DIM_2_TAG.Equals("*"))
            {
                ldimensionTitles.Add(item.GRID_DIM_2_TAG);
            }
            if (!string.IsNullOrWhiteSpace(item.GRID_DIM_3_TAG) && !item.GRID_DIM_3_TAG.Equals("*"))
            {
                ldimensionTitles.Add(item.GRID_DIM_3_TAG);
            }

            ProductMatrix product = new ProductMatrix()
            {
                Code = item.ITEM_NO,
                Name = item.DESCR,
                Description = item.LONG_DESCR,
                ExternalId = item.ITEM_NO,
                DimensionTitles = ldimensionTitles
            };
            return product;
        }

        /// <summary>
        /// Sends one variant product for each grid row of each gridded, tracked item, and records
        /// each variant item number against its parent through the reference table. It returns the
        /// new watermark, or the old one on an outer failure.
        /// </summary>
        private async Task<string> ImportProductsVariantTypeAsync()
        {
            var nSynced = 0;
            int rowCount = 0;
            DateTime syncDate = GetDefaultSyncDate(_lastSyncIsVariantProducts);

            _reportLine.Add(new ReportLine() { Message = "** Importing IsVariant Products from NCR CounterPoint **" });
            _log.LogInfo("########################################### Importing IsVariant Products from NCR CounterPoint ######################################");
            try
            {
                IList<Tuple<string, int>> exceptionEntityList = GetExceptionEntityTupleList("LastSyncIsVariantProduct");
                ProductDBHelper producDBHelper = new ProductDBHelper();
                List<EntityChange<Product>> productChanges = new List<EntityChange<Product>>();
                // Runs once before any variant reference is read or added in the loop below.
                producDBHelper.CreateGridItemsDbTable();
                List<NCRProduct> ncrProducts;
                do
                {
                    ncrProducts = producDBHelper.GetNCRProducts(_lastSyncIsVariantProducts, rowCount, null);
                    string logmessage = $" *** Get NCR CounterPoint Products(For IsVariant Products Sync) Count  = {ncrProducts.Count}";
                    rowCount = rowCount + ncrProducts.Count;
                    _reportLine.Add(new ReportLine() { Message = logmessage });
                    foreach (NCRProduct iminv in ncrProducts)
                    {
                        // This part has no try of its own, so an exception here, including one
                        // from the grid lookup, reaches the outer catch and ends the whole import.
                        if (!string.IsNullOrWhiteSpace(iminv.LST_MAINT_DT))
                        {
                            DateTime.TryParse(iminv.LST_MAINT_DT, out DateTime dt);
                            if (string.IsNullOrWhiteSpace(_lastSyncIsVariantProducts) || dt > syncDate)
                            {
                                syncDate = dt;
                            }
                        }
                        if (string.IsNullOrWhiteSpace(iminv.DIM_COD) || iminv.TRK_METH.Equals("N"))
                        {
                            continue;
                        }
                        List<NCRProductMatrix> productMatrixData = producDBHelper.GetNCRProductMatrix(iminv.ITEM_NO);
                        // Items without grid rows are skipped silently, with no warning and no
                        // failure entry.
                        if (productMatrixData == null || productMatrixData.Count == 0)
                        {
                            continue;
                        }
                        foreach (NCRProductMatrix productMatrix in productMatrixData)
                        {
                            try
                            {
                                int.TryParse(iminv.DIM_COUNT, out int dimCount);
                                // Example: DESCR "Tee" with RED, L and "*" becomes "Tee - RED -
                                // L". A null DESCR starts from an empty string.
                                var description = iminv.DESCR ?? "";
                                List<string> dimensions = new List<string>();
                                if (!string.IsNullOrWhiteSpace(productMatrix.DIM_1_UPR) && !productMatrix.DIM_1_UPR.Equals("*"))
                                {
                                    dimensions.Add(productMatrix.DIM_1_UPR);
                                    description = description + " - " + productMatrix.DIM_1_UPR;
                                }
                                if (!string.IsNullOrWhiteSpace(productMatrix.DIM_2_UPR) && !productMatrix.DIM_2_UPR.Equals("*"))
                                {
                                    dimensions.Add(productMatrix.DIM_2_UPR);
                                    description = description + " - " + productMatrix.DIM_2_UPR;
                                }
                                if (!string.IsNullOrWhiteSpace(productMatrix.DIM_3_UPR) && !productMatrix.DIM_3_UPR.Equals("*"))
                                {
                                    dimensions.Add(productMatrix.DIM_3_UPR);
                                    description = description + " - " + productMatrix.DIM_3_UPR;
                                }
                                // A grid row whose three values are all blank or "*" yields no
                                // variant and is not counted.
                                if (dimensions.Count == 0)
                                {
                                    continue;
                                }
                                // Uses the same joining rule as the stock product code, so
                                // "TSHIRT" with RED and L gives "TSHIRT-RED-L".
                                var variantItemNumber = iminv.ITEM_NO ?? "";
                                if (!string.IsNullOrWhiteSpace(productMatrix.DIM_1_UPR) && !productMatrix.DIM_1_UPR.Equals("*"))
                                {
                                    variantItemNumber = variantItemNumber + "-" + productMatrix.DIM_1_UPR;
                                }
                                if (!string.IsNullOrWhiteSpace(productMatrix.DIM_2_UPR) && !productMatrix.DIM_2_UPR.Equals("*"))
                                {
                                    variantItemNumber = variantItemNumber + "-" + productMatrix.DIM_2_UPR;
                                }
                                if (!string.IsNullOrWhiteSpace(productMatrix.DIM_3_UPR) && !productMatrix.DIM_3_UPR.Equals("*"))
                                {
                                    variantItemNumber = variantItemNumber + "-" + productMatrix.DIM_3_UPR;
                                }
                                // The reference is added only when the lookup returns null or
                                // empty, so later runs do not add the same variant again.
                                if (string.IsNullOrEmpty(producDBHelper.GetVariantProductItemNumber(variantItemNumber)))
                                {
                                    producDBHelper.AddProductVariantReference(iminv.ITEM_NO, variantItemNumber, productMatrix.DIM_1_UPR, productMatrix.DIM_2_UPR, productMatrix.DIM_3_UPR);
                                }

                                // LoadVariantProductChangesAsync takes the change list and returns
                                // the list kept from here on. This method has no 100-entry flush
                                // of its own.
                                productChanges = await LoadVariantProductChangesAsync(productChanges, iminv, description, variantItemNumber).ConfigureAwait(true);
                                nSynced++;

                                // Counts variants rather than parent items, so an item with many
                                // grid rows can reach a checkpoint in the middle of its own rows.
                                if (nSynced != 0 && nSynced % 200 == 0)
                                {
                                    await SetAndSaveStateDataAsync("LastSyncIsVariantProduct", syncDate.ToString(), exceptionEntityList).ConfigureAwait(true);
                                }
                            }
                            catch (Exception ex)
                            {
                                LogError(ex, nameof(ImportProductsVariantTypeAsync));
                                _log.LogException(ex, nameof(ImportProductsVariantTypeAsync));
                                // A failed variant records its parent ITEM_NO once, however many
                                // of its variants fail.
                                if (!exceptionEntityList.Contains(Tuple.Create(iminv.ITEM_NO, 0)))
                                    exceptionEntityList.Add(Tuple.Create(iminv.ITEM_NO, 0));
                            }
                        }
                    }
                }
                while (ncrProducts != null && ncrProducts.Any());
                // Whatever is still in the list after paging ends is sent here.
                if (productChanges.Any())
                {
                    await SaveChangesAsync(productChanges).ConfigureAwait(true);
                }
                if (exceptionEntityList.Any())
                {
                    exceptionEntityList = await ProcessFailedEntitiesAsnyc("LastSyncIsVariantProduct", exceptionEntityList);
                }
                string message = $"**** NCR CounterPoint IsVariant Products imported Count = {nSynced} ";
                _reportLine.Add(new ReportLine() { Message = message });
                _log.LogInfo(message);
                _isImportIsVariantProductsSync = true;
                _lastSyncIsVariantProducts = syncDate.ToString();
                await SetAndSaveStateDataAsync("LastSyncIsVariantProduct", _lastSyncIsVariantProducts, exceptionEntityList).ConfigureAwait(true);
                return _lastSyncIsVariantProducts;
            }
            catch (Exception ex)
            {
                // The flag is cleared and the watermark field is not changed, although checkpoints
                // already written stay in the saved state.
                _isImportIsVariantProductsSync = false;
                LogError(ex, nameof(ImportProductsVariantTypeAsync));
                _log.LogException(ex, nameof(ImportProductsVariantTypeAsync));
                return _lastSyncIsVariantProducts;
            }
        }
    }
}
