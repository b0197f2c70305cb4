/*
 * Resends products, product matrices, categories and departments listed in a queue of (code, retry
 * count) tuples, changing that list in place and returning it. Each method turns the codes into
 * one OR-joined SQL filter, loads the matching CounterPoint rows through a DB helper, builds
 * EntityChange records and sends them through SaveChangesAsync. A row that throws swaps its tuple
 * for one whose count is one higher, or drops it once the new count would reach 5. Tuples of rows
 * that went through are removed only after the sending, while rows skipped for missing data keep
 * theirs for a later pass. Headings and counts go to _reportLine and the logs.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using lorlaVel;
using lorlaVel.Connectors;
using lorlaVel.Connectors.Grid;
using lorlaVel.Connectors.Grid.CategoryModifiers;
using lorlaVel.Connectors.Grid.Products;
using lorlaVel.Connectors.SmartCodeList;
using lorlaVel.LoyaltyEngine;
using DataSyncService.Model;
using LoyaltyEngine.Model.General;

namespace DataSyncService.Helper
{
    public partial class NCRDataSyncHelper

    {
        /// <summary>
        /// Turns each matrix-tracked product named in the list into one product change per matrix
        /// row, adding the row's dimensions to its name and item number. Unlike the other methods
        /// it queues every change and sends them in a single call after the loop.
        /// </summary>
        public async Task<IList<Tuple<string, int>>> ImportIsVariantProductExceptionsAsync(IList<Tuple<string, int>> exceptionEntityList)
        {
            _reportLine.Add(new ReportLine
            {
                Message = "** Importing IsVariant Product Entity Exceptions from NCR CounterPoint **"
            });
            _log.LogInfo("###################### Importing IsVariant Product Entity Exceptions from NCR CounterPoint ############################");
            // Holds the entry of the product being handled so the catch can raise its retry count;
            // it is null when no entry matches the product's ITEM_NO.
            Tuple<string, int> currentTupleBeingProcessed = null;
            var productDb = new ProductDBHelper();
            var products = new List<EntityChange<Product>>();
            List<NCRProduct> ncrProductsList = null;
            // Entries of products that went through, taken out of the list only after the changes
            // have been sent.
            var sentTuples = new List<Tuple<string, int>>();

            // Called once, before the product and matrix lookups that follow.
            productDb.CreateGridItemsDbTable();

            // Builds one equality test per entry, doubling single quotes as SQL string literals
            // require; entries A1 and O'B join into ITEM_NO = 'A1' OR ITEM_NO = 'O''B'.
            var itemNumberList = exceptionEntityList.Select(x => $"ITEM_NO = '{x.Item1?.Replace("'", "''")}'");

            var itemNumberListQuoted = string.Join(" OR ", itemNumberList);

            ncrProductsList = productDb.GetNCRProducts(null, 0, itemNumberListQuoted);

            // The message shows 0 when the query returns null.
            var importeProductcount = $"******** IsVariant Product Entity Exception imported Count = {ncrProductsList?.Count() ?? 0} ";
            _reportLine.Add(new ReportLine { Message = importeProductcount });
            _log.LogInfo(importeProductcount);

            foreach (var product in ncrProductsList)
            {
                // This check sits outside the try, so an exception raised here leaves the method
                // without the retry handling. Skipped products never reach sentTuples, so their
                // entries stay in the list.
                if (string.IsNullOrWhiteSpace(product.DIM_COD) || product.TRK_METH.Equals("N"))
                {
                    //the only time to sync this item is when tracking by matrix and the dimension is set
                    continue;
                }

                // One lookup per product; a product with no matrix rows is skipped and its entry
                // kept.
                var matrixItemsList = productDb.GetNCRProductMatrix(product.ITEM_NO);
                if (matrixItemsList == null || matrixItemsList.Count == 0)
                {
                    continue;
                }
                // Matches the product back to its entry ignoring case; the first match wins when
                // several entries share a code.
                currentTupleBeingProcessed = exceptionEntityList.FirstOrDefault(x => string.Equals(x.Item1, product.ITEM_NO, StringComparison.InvariantCultureIgnoreCase));

                foreach (var matrixItem in matrixItemsList)
                {
                    try
                    {
                        var pqty = 0;
                        int.TryParse(product.DIM_COUNT, out pqty);
                        // Name and item number use the same dimensions: with DESCR Shirt, ITEM_NO
                        // S1 and dimensions RED, * and L, the name becomes Shirt - RED - L and the
                        // item number S1-RED-L, since a blank or * dimension is left out.
                        var name = product.DESCR ?? "";
                        var dimlist = new List<string>();
                        if (!string.IsNullOrWhiteSpace(matrixItem.DIM_1_UPR) && !matrixItem.DIM_1_UPR.Equals("*"))
                        {
                            dimlist.Add(matrixItem.DIM_1_UPR);
                            name += $" - {matrixItem.DIM_1_UPR}";
                        }
                        if (!string.IsNullOrWhiteSpace(matrixItem.DIM_2_UPR) && !matrixItem.DIM_2_UPR.Equals("*"))
                        {
                            dimlist.Add(matrixItem.DIM_2_UPR);
                            name += $" - {matrixItem.DIM_2_UPR}";
                        }
                        if (!string.IsNullOrWhiteSpace(matrixItem.DIM_3_UPR) && !matrixItem.DIM_3_UPR.Equals("*"))
                        {
                            dimlist.Add(matrixItem.DIM_3_UPR);
                            name += $" - {matrixItem.DIM_3_UPR}";
                        }

                        // A row whose three dimensions are all blank or * yields no variant and is
                        // skipped.
                        if (dimlist.Count == 0)
                        {
                            continue;
                        }


                        var itemNumber = $"{product.ITEM_NO ?? ""}";
                        if (!string.IsNullOrWhiteSpace(matrixItem.DIM_1_UPR) && !matrixItem.DIM_1_UPR.Equals("*")) itemNumber += $"-{matrixItem.DIM_1_UPR}";
                        if (!string.IsNullOrWhiteSpace(matrixItem.DIM_2_UPR) && !matrixItem.DIM_2_UPR.Equals("*")) itemNumber += $"-{matrixItem.DIM_2_UPR}";
                        if (!string.IsNullOrWhiteSpace(matrixItem.DIM_3_UPR) && !matrixItem.DIM_3_UPR.Equals("*")) itemNumber += $"-{matrixItem.DIM_3_UPR}";

                        // The reference is written only when the lookup by the built item number
                        // returns null or empty, and it is written before the change is sent;
                        // nothing here undoes it if the send fails.
                        if (string.IsNullOrEmpty(productDb.GetVariantProductItemNumber(itemNumber)))
                        {
                            productDb.AddProductVariantReference(product.ITEM_NO, itemNumber, matrixItem.DIM_1_UPR, matrixItem.DIM_2_UPR, matrixItem.DIM_3_UPR);
                        }

                        // Changes pile up across all products and are sent in one call after the
                        // loop; a failure while sending there is not caught here, and the entries
                        // of the products already handled then stay in the list.
                        products = await LoadVariantProductChangesAsync(
                            products, product, name, itemNumber).ConfigureAwait(true);
                    }
                    catch (Exception ex)
                    {
                        var message = "ImportIsVariantProductExceptionsAsync";
                        // Example: entry (S1, 3) fails, 3 + 1 = 4 is below 5, so (S1, 4) is added
                        // and (S1, 3) removed; when (S1, 4) fails, 5 is not below 5 and the entry
                        // is only removed. Because of the Contains check, a second failing row of
                        // the same product finds its old tuple gone and adds no further retry.
                        if (currentTupleBeingProcessed != null && exceptionEntityList.Contains(currentTupleBeingProcessed) && currentTupleBeingProcessed.Item2 + 1 < 5)
                        {
                            exceptionEntityList.Add(Tuple.Create(currentTupleBeingProcessed.Item1, currentTupleBeingProcessed.Item2 + 1));
                            message += $" - Exception IsVariant Product (ITEM_NO: {currentTupleBeingProcessed.Item1}) failed to be sent to lorlaVel. retry count: {currentTupleBeingProcessed.Item2 + 1}";
                        }
                        else if (exceptionEntityList.Contains(currentTupleBeingProcessed))
                        {
                            message += $" - Removing IsVariant Product (ITEM_NO: {currentTupleBeingProcessed?.Item1}) from The Exception Entity List as it has failed for the 5th time.";
                        }
                        // Removal compares code and count, so only the old entry goes and a retry
                        // entry just added stays.
                        exceptionEntityList.Remove(currentTupleBeingProcessed);


                        // Every failure is written both through LogError and to _log.
                        LogError(ex, message);
                        _log.LogException(ex, message);
                    }
                }

                // Runs after the matrix loop even when a row failed. The failing row already
                // swapped its tuple for a new one, so the later Remove finds nothing to drop in
                // that case.
                sentTuples.Add(currentTupleBeingProcessed);
            }

            // Nothing is sent when every product and row was skipped.
            if (products.Any())
            {
                await SaveChangesAsync(products).ConfigureAwait(true);
            }

            // Products whose rows were all skipped for lacking dimensions still reached
            // sentTuples, so their entries are dropped here too.
            foreach (var sent in sentTuples)
            {
                exceptionEntityList.Remove(sent);
            }

            // Returns the same list that was passed in, now holding the entries not sent,
            // including any new retry tuples.
            return exceptionEntityList;
        }

        /// <summary>
        /// Sends one product matrix change per matrix-tracked product in the list, as Add changes
        /// or, with matrixDeletes, as Remove changes built from the deleted-products query. Changes
        /// go out in batches of 100, with a final send after the loop.
        /// </summary>
        public async Task<IList<Tuple<string, int>>> ImportProductMatrixExceptionsAsync(IList<Tuple<string, int>> exceptionEntityList, bool matrixDeletes)
        {
            Tuple<string, int> currentTupleBeingProcessed = null;
            var productDb = new ProductDBHelper();
            var productMatrix = new List<EntityChange<ProductMatrix>>();
            var sentTuples = new List<Tuple<string, int>>();
            List<NCRProduct> ncrProductsList = null;
            // Same quote-doubling filter as the variant path, built once and used by whichever
            // query the flag picks.
            var itemNumberList = exceptionEntityList.Select(x => $"ITEM_NO = '{x.Item1?.Replace("'", "''")}'");
            var itemNumberListQuoted = string.Join(" OR ", itemNumberList);

            var entityChangeType = EntityChangeType.Add;
            var headingLine = "** Importing Product Matrix Entity Exceptions from NCR CounterPoint **";
            var headingLine2 = "###################### Importing Product Matrix Entity Exceptions from NCR CounterPoint ############################";

            // The flag picks both the source query and the change type, so a delete run never
            // queues Add changes.
            if (matrixDeletes)
            {
                ncrProductsList = productDb.GetDeletedProducts(null, 0, itemNumberListQuoted);
                entityChangeType = EntityChangeType.Remove;

                headingLine = "** Importing Deleted Product Matrix Entity Exceptions from NCR CounterPoint **";
                headingLine2 = "###################### Importing Deleted Product Matrix Entity Exceptions from NCR CounterPoint ############################";
            }
            else
            {
                ncrProductsList = productDb.GetNCRProducts(null, 0, itemNumberListQuoted);
            }

            _reportLine.Add(new ReportLine { Message = headingLine });
            _log.LogInfo(headingLine2);

            var importeProductcount = $"******** Product Matrix Entity Exception imported Count = {ncrProductsList?.Count() ?? 0} ";
            _reportLine.Add(new ReportLine { Message = importeProductcount });
            _log.LogInfo(importeProductcount);

            foreach (var product in ncrProductsList)
            {
                try
                {
                    // Set first inside the try so the catch refers to this product's entry, or to
                    // null when none matches.
                    currentTupleBeingProcessed = exceptionEntityList.FirstOrDefault(x => string.Equals(x.Item1, product.ITEM_NO, StringComparison.InvariantCultureIgnoreCase));

                    // Inside the try, so a null TRK_METH throwing here goes through the retry
                    // handling with this product's tuple.
                    if (string.IsNullOrWhiteSpace(product.DIM_COD) || product.TRK_METH.Equals("N"))
                    {
                        //the only time to sync this item is when tracking by matrix and the dimension is set
                        continue;
                    }

                    var matrixItemsList = productDb.GetNCRProductMatrix(product.ITEM_NO);
                    // Even for deletes the product must still have matrix rows; without them it is
                    // skipped with a warning and its entry kept.
                    if (matrixItemsList == null || !matrixItemsList.Any())
                    {
                        _logger.LogWarning(
                            $"We can not sync ProductMatrix Exception Entity for ITEM_NO = {product.ITEM_NO}, Because Barcodes not created for all dimension.");
                        continue;
                    }

                    // Built from the product row alone; the matrix rows are only checked for
                    // presence.
                    var item = LoadProductMatrix(product);

                    // The tuple is removed only after the queued changes have been sent.
                    productMatrix.Add(new EntityChange<ProductMatrix> { Entity = item, ChangeType = entityChangeType });

                    sentTuples.Add(currentTupleBeingProcessed);

                    // Sends once 100 changes are waiting, then clears the list so each change
                    // goes out once.
                    if (productMatrix.Count >= 100)
                    {
                        // If this send throws, the list is not cleared, so the batch stays queued
                        // and goes out again with the next item or after the loop, while only the
                        // current product's entry has its count raised.
                        await SaveChangesAsync(productMatrix).ConfigureAwait(true);
                        productMatrix.Clear();
                    }
                }
                catch (Exception ex)
                {
                    var message = "ImportProductMatrixExceptionsAsync";
                    // Same rule as the variant path without the Contains check, so a null tuple
                    // also lands in the else branch. Entry (M1, 4) failing gives 4 + 1 = 5, not
                    // below 5, so it is dropped.
                    if (currentTupleBeingProcessed != null && currentTupleBeingProcessed.Item2 + 1 < 5)
                    {
                        exceptionEntityList.Add(Tuple.Create(currentTupleBeingProcessed.Item1, currentTupleBeingProcessed.Item2 + 1));
                        message += $" - Exception Product Matrix (ITEM_NO: {currentTupleBeingProcessed.Item1}) failed to be sent to lorlaVel. retry count: {currentTupleBeingProcessed.Item2 + 1}";
                    }
                    else
                    {
                        message += $" - Removing Product Matrix (ITEM_NO: {currentTupleBeingProcessed?.Item1}) from The Exception Entity List as it has failed for the 5th time.";
                    }
                    exceptionEntityList.Remove(currentTupleBeingProcessed);

                    LogError(ex, message);
                    _log.LogException(ex, message);
                }
            }

            // Sends the remainder of fewer than 100; an exception here is not caught and skips the
            // removal loop.
            if (productMatrix.Any())
            {
                await SaveChangesAsync(productMatrix).ConfigureAwait(true);
            }

            // An entry is dropped only after its change has been handed to SaveChangesAsync.
            foreach (var sent in sentTuples)
            {
                exceptionEntityList.Remove(sent);
            }

            return exceptionEntityList;
        }

        /// <summary>
        /// Works like the matrix method for subcategory rows filtered by CATEG_COD, so several rows
        /// can share one entry; categoryDeletes switches to the deleted-subcategory query and
        /// Remove changes.
        /// </summary>
        public async Task<IList<Tuple<string, int>>> ImportCategoryExceptionsAsync(IList<Tuple<string, int>> exceptionEntityList, bool categoryDeletes)
        {
            Tuple<string, int> currentTupleBeingProcessed = null;
            var dch = new CategoryDBHelper();
            var subcategoryStaging = new List<EntityChange<Category>>();
            var sentTuples = new List<Tuple<string, int>>();
            // A copy taken before any retry tuples are added, used below to tell original entries
            // from ones added in this pass.
            var originalEntities = exceptionEntityList.ToList();
            List<IM_SUBCAT_COD> subcatcoLIst = null;
            // Filters on CATEG_COD, the code each row is matched back to its entry by.
            var itemNumberList = exceptionEntityList.Select(x => $"CATEG_COD = '{x.Item1?.Replace("'", "''")}'");
            var itemNumberListQuoted = string.Join(" OR ", itemNumberList);

            var entityChangeType = EntityChangeType.Add;
            var headingLine = "** Importing Category Entity Exceptions from NCR CounterPoint **";
            var headingLine2 = "###################### Importing Category Entity Exceptions from NCR CounterPoint ############################";

            if (categoryDeletes)
            {
                subcatcoLIst = dch.GetDeletedSubCategories(null, 0, itemNumberListQuoted);
                entityChangeType = EntityChangeType.Remove;
                headingLine = "** Importing Deleted Category Entity Exceptions from NCR CounterPoint **";
                headingLine2 = "###################### Importing Deleted Category Entity Exceptions from NCR CounterPoint ############################";
            }
            else
            {
                subcatcoLIst = dch.GetSubCategories(null, 0, itemNumberListQuoted);
            }

            _reportLine.Add(new ReportLine { Message = headingLine });
            _log.LogInfo(headingLine2);

            var subcatCount = $"******** Deleted Category Entity Exception imported Count = {subcatcoLIst?.Count() ?? 0} ";
            _reportLine.Add(new ReportLine { Message = subcatCount });
            _log.LogInfo(subcatCount);

            foreach (var category in subcatcoLIst)
            {
                try
                {
                    // Rows lacking either code are skipped before the tuple lookup, so no entry is
                    // removed or retried for them.
                    if (string.IsNullOrWhiteSpace(category.SUBCAT_COD) || string.IsNullOrWhiteSpace(category.CATEG_COD))
                    {
                        var text = $"******** Unable to sync Exception Sub Category Name = {category.DESCR}, missing Code add Code in order to make it compatible with lorlavel. ";
                        _logger.LogWarning(text);
                        _log.LogInfo(text);
                        continue;
                    }

                    // Several subcategories of one category find the same tuple here, so
                    // sentTuples can hold it more than once.
                    currentTupleBeingProcessed = exceptionEntityList.FirstOrDefault(x => string.Equals(x.Item1, category.CATEG_COD, StringComparison.InvariantCultureIgnoreCase));
                    var t = LoadCategory(category);

                    // As in the product paths, the tuple is removed once the changes are sent; a
                    // retry entry added for the same code in this pass is kept.
                    subcategoryStaging.Add(new EntityChange<Category> { Entity = t, ChangeType = entityChangeType });

                    if (originalEntities.Contains(currentTupleBeingProcessed))
                    {
                        sentTuples.Add(currentTupleBeingProcessed);
                    }

                    if (subcategoryStaging.Count >= 100)
                    {
                        await SaveChangesAsync(subcategoryStaging).ConfigureAwait(true);
                        subcategoryStaging.Clear();
                    }
                }
                catch (Exception ex)
                {
                    var message = "ImportCategoryExceptionsAsync";
                    // Example: a row of category C1 with entry (C1, 0) throws, so (C1, 1) is added
                    // and (C1, 0) removed; later rows of C1 then match (C1, 1), which the copy
                    // lacks, so it is kept.
                    if (currentTupleBeingProcessed != null && currentTupleBeingProcessed.Item2 + 1 < 5)
                    {
                        exceptionEntityList.Add(Tuple.Create(currentTupleBeingProcessed.Item1, currentTupleBeingProcessed.Item2 + 1));
                        message += $" - Exception Category (CATEG_COD: {currentTupleBeingProcessed.Item1}) failed to be sent to lorlaVel. retry count: {currentTupleBeingProcessed.Item2 + 1}";
                    }
                    else
                    {
                        message += $" - Removing Category (CATEG_COD: {currentTupleBeingProcessed?.Item1}) from The Exception Entity List as it has failed for the 5th time.";
                    }
                    exceptionEntityList.Remove(currentTupleBeingProcessed);

                    LogError(ex, message);
                    _log.LogException(ex, message);
                }
            }

            // Sends whatever is still staged once, after the loop.
            if (subcategoryStaging.Any())
            {
                // Not caught: a failure of this last send leaves the method before the removal
                // loop.
                await SaveChangesAsync(subcategoryStaging).ConfigureAwait(true);
            }

            foreach (var sent in sentTuples)
            {
                exceptionEntityList.Remove(sent);
            }

            return exceptionEntityList;
        }

        /// <summary>
        /// Same flow for department rows keyed by CATEG_COD, with departmentDeletes choosing the
        /// deleted query and Remove changes, but wrapped in an outer try so a failure outside the
        /// per-row handling is logged instead of thrown.
        /// </summary>
        public async Task<IList<Tuple<string, int>>> ImportDepartmentExceptionsAsync(IList<Tuple<string, int>> exceptionEntityList, bool departmentDeletes)
        {
            Tuple<string, int> currentTupleBeingProcessed = null;
            try
            {
                var dch = new CategoryDBHelper();
                var deptStaging = new List<EntityChange<Department>>();
                var sentTuples = new List<Tuple<string, int>>();
                List<IM_CATEG_COD> deptStagingList = null;
                var itemNumberList = exceptionEntityList.Select(x => $"CATEG_COD = '{x.Item1?.Replace("'", "''")}'");
                var itemNumberListQuoted = string.Join(" OR ", itemNumberList);

                var entityChangeType = EntityChangeType.Add;
                var headingLine = "** Importing Department Entity Exceptions from NCR CounterPoint **";
                var headingLine2 = "###################### Importing Department Entity Exceptions from NCR CounterPoint ############################";

                if (departmentDeletes)
                {
                    deptStagingList = dch.GetDeletedDepartmentList(null, 0, itemNumberListQuoted);
                    entityChangeType = EntityChangeType.Remove;

                    headingLine = "** Importing Deleted Department Entity Exceptions from NCR CounterPoint **";
                    headingLine2 = "###################### Importing Deleted Department Entity Exceptions from NCR CounterPoint ############################";
                }
                else
                {
                    deptStagingList = dch.GetDepartmentList(null, 0, itemNumberListQuoted);
                }

                _reportLine.Add(new ReportLine { Message = headingLine });
                _log.LogInfo(headingLine2);

                var departmentcount = $"******** Deleted Department Entity Exception imported Count = {deptStagingList?.Count()} ";
                _reportLine.Add(new ReportLine { Message = departmentcount });
                _log.LogInfo(departmentcount);

                foreach (var dept in deptStagingList)
                {
                    // Rows with a blank code are skipped before the inner try and put nothing in
                    // sentTuples.
                    if (string.IsNullOrWhiteSpace(dept.CATEG_COD))
                    {
                        var text = $"******** Unable to sync Exception Department Name = {dept.DESCR}, missing Code add Code in order to make it compatible with lorlavel. ";
                        _logger.LogWarning(text);
                        _log.LogInfo(text);
                        continue;
                    }

                    try
                    {
                        // A department row is matched to its entry by CATEG_COD, ignoring case.
                        currentTupleBeingProcessed = exceptionEntityList.FirstOrDefault(x => string.Equals(x.Item1, dept.CATEG_COD, StringComparison.InvariantCultureIgnoreCase));

                        var t = LoadDepartment(dept);

                        deptStaging.Add(new EntityChange<Department> { Entity = t, ChangeType = entityChangeType });

                        sentTuples.Add(currentTupleBeingProcessed);

                        // Sends every 100 staged changes and then clears them, so each change is
                        // sent once.
                        if (deptStaging.Count >= 100)
                        {
                            await SaveChangesAsync(deptStaging).ConfigureAwait(true);
                            deptStaging.Clear();
                        }
                    }
                    catch (Exception ex)
                    {
                        var message = "ImportDepartmentExceptionsAsync";
                        // Example: entry (D1, 2) failing adds (D1, 3); a null tuple or a count
                        // reaching 5 only has the entry removed.
                        if (currentTupleBeingProcessed != null && currentTupleBeingProcessed.Item2 + 1 < 5)
                        {
                            exceptionEntityList.Add(Tuple.Create(currentTupleBeingProcessed.Item1, currentTupleBeingProcessed.Item2 + 1));
                            message += $" - Exception Department (CATEG_COD: {currentTupleBeingProcessed.Item1}) failed to be sent to lorlaVel. retry count: {currentTupleBeingProcessed.Item2 + 1}";
                        }
                        else
                        {
                            message += $" - Removing Department (CATEG_COD: {currentTupleBeingProcessed?.Item1}) from The Exception Entity List as it has failed for the 5th time.";
                        }
                        // As with categories, a department that succeeds has its entry removed
                        // only once its change has been sent.
                        exceptionEntityList.Remove(currentTupleBeingProcessed);

                        LogError(ex, message);
                        _log.LogException(ex, message);
                    }
                }

                if (deptStaging.Any())
                {
                    await SaveChangesAsync(deptStaging).ConfigureAwait(true);
                }

                foreach (var sent in sentTuples)
                {
                    exceptionEntityList.Remove(sent);
                }
            }
            catch (Exception e)
            {
                // Reached by a failed query or a failed send outside the batch handling; the
                // removal loop is then skipped, so every entry still in the list is returned,
                // including those of departments sent in earlier batches.
                LogError(e, "ImportDepartmentExceptionsAsync");
                _log.LogException(e, "ImportDepartmentExceptionsAsync");
            }

            // Reached after the outer catch as well, so callers get the list back rather than an
            // exception from the body.
            return exceptionEntityList;
        }
    }
}
