/*
 * Retries failed product, customer and stock-allocation syncs by reading rows from the NCR
 * CounterPoint database and sending them to lorlaVel. Each method takes a list of (code, attempt
 * count) tuples and turns it into one OR'ed SQL filter on the code column. It then converts the
 * matching rows into EntityChange records and sends them through SaveChangesAsync in batches of
 * 100. A saved entry leaves the list, and a row that throws is re-added with its count plus one,
 * or dropped once that count would reach 5. The same list instance is updated in place and
 * returned for the next run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using lorlaVel;
using lorlaVel.Connectors;
using lorlaVel.Connectors.Grid;
using lorlaVel.Connectors.Grid.Inventory;
using DataSyncService.Model;
using DataSyncService.Properties;

namespace DataSyncService.Helper
{
    public partial class NCRDataSyncHelper
    {
        #region Exceptions

        /// <summary>
        /// Reads the listed items as live or deleted products and sends them as Create or Delete
        /// changes. Unlike the other two methods it has no outer catch, so an exception outside the
        /// per-row try reaches the caller. Entries whose ITEM_NO the query does not return stay in
        /// the list with their count unchanged.
        /// </summary>
        public async Task<IList<Tuple<string, int>>> ImportProductExceptionsAsync(IList<Tuple<string, int>> exceptionEntityList, bool productDeletes)
        {
            _reportLine.Add(new ReportLine { Message = "** Importing Product Entity Exceptions from NCR CounterPoint **" });
            _log.LogInfo("###################### Importing Product Entity Exceptions from NCR CounterPoint ############################");

            List<NCRProduct> ncrProducts = null;
            var dbHelper = new ProductDBHelper();
            var changes = new List<EntityChange<Product>>();
            var deletedProducts = new List<NCRProduct>();
            // Single quotes are doubled inside each literal, so the tuples ("AB'1", 0) and ("C2",
            // 1) give "ITEM_NO = 'AB''1' OR ITEM_NO = 'C2'".
            var whereClause = string.Join(" OR ", exceptionEntityList.Select(x => $"ITEM_NO = '{x.Item1?.Replace("'", "''")}'"));
            var changeType = EntityChangeType.Create;
            // The flag chooses both the source query and the change type applied to every product
            // change.
            if (productDeletes)
            {
                ncrProducts = dbHelper.GetDeletedProducts(null, 0, whereClause);
                changeType = EntityChangeType.Delete;
            }
            else
            {
                ncrProducts = dbHelper.GetNCRProducts(null, 0, whereClause);
            }

            var message = $"******** Product Entity Exception imported Count = {ncrProducts?.Count() ?? 0} ";
            _reportLine.Add(new ReportLine { Message = message });
            _log.LogInfo(message);

            Tuple<string, int> itemTuple = null;
            var pendingTuples = new List<Tuple<string, int>>();
            foreach (var product in ncrProducts)
            {
                try
                {
                    // Grid-tracked products ("G") are skipped before any change is queued, so
                    // their entries stay in the list for the next run.
                    if (!string.IsNullOrWhiteSpace(product.TRK_METH) && product.TRK_METH.Equals("G"))
                    {
                        continue;
                    }

                    // The match ignores case, so "ab1" in the list finds product "AB1"; itemTuple
                    // is null when no entry matches.
                    itemTuple = exceptionEntityList.FirstOrDefault(x => string.Equals(x.Item1, product.ITEM_NO, StringComparison.InvariantCultureIgnoreCase));
                    changes.Add(new EntityChange<Product>
                    {
                        Entity = LoadProduct(product),
                        ChangeType = changeType
                    });
                    // A deleted product also queues one Delete per variant code returned by
                    // GetGridItemCodes, built only from that code.
                    if (productDeletes)
                    {
                        var variantProduct = dbHelper.GetGridItemCodes(product.ITEM_NO);
                        if (variantProduct != null && variantProduct.Any())
                        {
                            foreach (var itemCode in variantProduct)
                            {
                                changes.Add(new EntityChange<Product>
                                {
                                    Entity = new Product
                                    {
                                        Code = itemCode.ProductVariantCode,
                                        ExternalId = itemCode.ProductVariantCode
                                    },
                                    ChangeType = EntityChangeType.Delete
                                });
                            }

                            // Only deleted products that had variant codes are collected, and
                            // their variant details are removed after all changes are saved.
                            deletedProducts.Add(product);
                        }
                    }

                    // The entry is removed once its batch is saved. A batch failure in
                    // SaveChangesAsync goes to the catch with whichever tuple was matched last.
                    pendingTuples.Add(itemTuple);
                    // Changes are flushed in batches of 100, and the list is emptied after each
                    // flush.
                    if (changes.Count >= 100)
                    {
                        await SaveChangesAsync(changes).ConfigureAwait(true);
                        changes.Clear();
                        // Remove compares tuples by value, so it drops the entry that equals the
                        // pending tuple, name and count alike.
                        foreach (var pending in pendingTuples) exceptionEntityList.Remove(pending);
                        pendingTuples.Clear();
                    }
                }
                catch (Exception ex)
                {
                    var action = $"{nameof(NCRDataSyncHelper.ImportProductExceptionsAsync)}";
                    // For example, ("A1", 2) failing adds ("A1", 3) and removes ("A1", 2); ("A1",
                    // 4) gives 5, which is not below 5, so it is only removed.
                    if (itemTuple != null && (itemTuple.Item2 + 1) < 5)
                    {
                        exceptionEntityList.Add(Tuple.Create(itemTuple.Item1, itemTuple.Item2 + 1));
                        action += $" - Exception Product (ITEM_NO: {itemTuple.Item1}) failed to be sent to lorlaVel. retry count: {(itemTuple.Item2 + 1)}";
                    }
                    else
                    {
                        action += $" - Removing Product (ITEM_NO: {itemTuple?.Item1}) from The Exception Entity List as it has failed for the 5th time.";
                    }
                   
                    // The re-added tuple has a different count, so this removal leaves it in
                    // place; a null itemTuple removes nothing.
                    exceptionEntityList.Remove(itemTuple);

                    LogError(ex, action);
                    _log.LogException(ex, action);
                }
            }
            
            // Flushes the last partial batch before its entries are removed, so a throw here
            // leaves them in the list and reaches the caller.
            if (changes.Any()) await SaveChangesAsync(changes).ConfigureAwait(true);
            foreach (var pending in pendingTuples) exceptionEntityList.Remove(pending);

            if (productDeletes && deletedProducts.Any())
            {
                // Runs only after every product change is saved, so variant details go only once
                // their Delete changes are sent.
                DeleteVariantProductsDetails(dbHelper, deletedProducts);
            }

            // The caller's list is returned, now holding only unsaved or retried entries.
            return exceptionEntityList;
        }

        /// <summary>
        /// Follows the same retry rules as the product method, with rows keyed by CUST_NO and the
        /// flag choosing deleted or live customers. Any failure outside the per-row try is logged,
        /// and the list is returned in its state at that point.
        /// </summary>
        public async Task<IList<Tuple<string, int>>> ImportCustomerExceptionsAsync(IList<Tuple<string, int>> exceptionEntityList, bool deletedCustomers)
        {
            try
            {
                Tuple<string, int> itemTuple = null;
                var pendingTuples = new List<Tuple<string, int>>();
                var changes = new List<EntityChange<Customer>>();
                var dbHelper = new CustomerDBHelper();
                string whereClause = string.Join(" OR ", exceptionEntityList.Select(x => $"CUST_NO = '{x.Item1?.Replace("'", "''")}'"));
                var ncrCustomers = new List<NCRCustomer>();
                var changeType = EntityChangeType.Create;
                var logMessage = "** Importing Customer Entity Exceptions from NCR CounterPoint **";
                var logMessage1 = "###################### Importing Customer Entity Exceptions from NCR CounterPoint ############################";
                if (deletedCustomers)
                {
                    ncrCustomers = dbHelper.GetNCRDeletedCustomers(null, 0, whereClause);
                    changeType = EntityChangeType.Delete;
                }
                else
                {
                    ncrCustomers = dbHelper.GetNCRCustomers(null, 0, whereClause);
                }

                _reportLine.Add(new ReportLine { Message = logMessage });
                _log.LogInfo(logMessage1);

                var message = $"******** Customer Entity Exception imported Count = {ncrCustomers?.Count() ?? 0} ";
                _reportLine.Add(new ReportLine { Message = message });
                _log.LogInfo(message);

                foreach (var customer in ncrCustomers)
                {
                    try
                    {
                        // The match ignores case; a customer with no matching entry leaves
                        // itemTuple null, so a failure on that row only gets logged.
                        itemTuple = exceptionEntityList.FirstOrDefault(x => string.Equals(x.Item1, customer.CUST_NO, StringComparison.InvariantCultureIgnoreCase));
                        var newCustomer = LoadCustomer(customer);
                        // When LoadCustomer returns null, no change is queued and the entry is not
                        // made pending, so it stays in the list unchanged.
                        if (newCustomer != null)
                        {
                            changes.Add(new EntityChange<Customer>
                            {
                                Entity = newCustomer,
                                ChangeType = changeType
                            });
                            pendingTuples.Add(itemTuple);
                        }

                        // Entries are removed only after their batch saves; if the save throws,
                        // the batch is kept and sent again at the next flush.
                        if (changes.Count() >= 100)
                        {
                            await SaveChangesAsync(changes).ConfigureAwait(true);
                            changes.Clear();
                            foreach (var pending in pendingTuples) exceptionEntityList.Remove(pending);
                            pendingTuples.Clear();
                        }
                    }
                    catch (Exception ex)
                    {
                        var action = $"{nameof(NCRDataSyncHelper.ImportCustomerExceptionsAsync)}";
                        if (itemTuple != null && (itemTuple.Item2 + 1) < 5)
                        {
                            exceptionEntityList.Add(Tuple.Create(itemTuple.Item1, itemTuple.Item2 + 1));
                            action += $" - Exception Customer (CUST_NO: {itemTuple.Item1}) failed to be sent to lorlaVel. retry count: {(itemTuple.Item2 + 1)}";
                        }
                        else
                        {
                            action += $" - Removing Customer (CUST_NO: {itemTuple?.Item1}) from The Exception Entity List as it has failed for the 5th time.";
                        }

                        exceptionEntityList.Remove(itemTuple);

                        LogError(ex, action);
                        _log.LogException(ex, action);
                    }
                }

                // Sends the last partial batch; if it throws, the outer catch returns the list
                // before these pending entries are removed.
                if (changes.Any()) await SaveChangesAsync(changes).ConfigureAwait(true);
                foreach (var pending in pendingTuples) exceptionEntityList.Remove(pending);

                return exceptionEntityList;
            }
            catch (Exception ex)
            {
                LogError(ex, $"{nameof(NCRDataSyncHelper.ImportCustomerExceptionsAsync)}");
                _log.LogException(ex, $"{nameof(NCRDataSyncHelper.ImportCustomerExceptionsAsync)}");
               // Entries already removed after earlier successful batches stay removed in the
               // returned list.
               return exceptionEntityList;
            }
        }

        /// <summary>
        /// Sends the allocated stock-on-hand rows of the listed items to lorlaVel, location by
        /// location. The inventory locations are loaded from lorlaVel first, and without any the
        /// list is returned untouched.
        /// </summary>
        public async Task<IList<Tuple<string, int>>> ImportSOHAllocatedExceptionsAsync(IList<Tuple<string, int>> exceptionEntityList)
        {
            try
            {
                _reportLine.Add(new ReportLine { Message = "** Importing SOHAllocated Entity Exceptions from NCR CounterPoint **" });
                _log.LogInfo("###################### Importing SOHAllocated Entity Exceptions from NCR CounterPoint ############################");

                var pp = await _gridService.InventoryResource.GetAllInventoryLocationsAsync().ConfigureAwait(true);

                if (pp == null || !pp.Any()) return exceptionEntityList;

                // Fills _ncrLocations from the lorlaVel locations; the loop below reads that
                // field, so this call must come first.
                LoadInventoryLocations(pp.ToList());

                if (_ncrLocations == null || !_ncrLocations.Any()) return exceptionEntityList;

                var whereClause = string.Join(" OR ", exceptionEntityList.Select(x => $"ITEM_NO = '{x.Item1?.Replace("'", "''")}'"));

              // itemTuple and transactions are shared across every location; itemTuple is looked
              // up again for each row, and the entries leave the list only once every location
              // is saved, so a failure in a later location still finds its entry.
              Tuple<string, int> itemTuple = null;
                var transactions = new List<EntityChange<SOHAllocated>>();
                var pendingTuples = new List<Tuple<string, int>>();
                foreach (var ncrLocation in _ncrLocations)
                {
                    List<Iminv> transactionSourcedTransactions = null;
                    var dbHelper = new SOHAllocatedDBHelper();
                    var offSet = 0;
                    // Pages through each location's rows: the offset grows by each page's row
                    // count until a page comes back empty. For example, pages of 100 and 37 rows
                    // leave offsets 100 and 137, and the third call returns nothing.
                    do
                    {
                        // The same whereClause and _lastSyncSOHAllocated bound every location and
                        // every page.
                        transactionSourcedTransactions = dbHelper.GetSOHAllocated(_lastSyncSOHAllocated, offSet, ncrLocation.LOC_ID, whereClause);

                        var message = $"******** SOHAllocated Entity Exception imported Count = {transactionSourcedTransactions?.Count ?? 0} Location: {ncrLocation.DESCR}";
                        _reportLine.Add(new ReportLine {Message = message});
                        _log.LogInfo(message);

                        var operationType = $" *** Get NCR CounterPoint Exception Inventory from NCR CounterPoint for Location ID: '{ncrLocation.LOC_ID}' - Inventory Count = {transactionSourcedTransactions.Count}";
                        offSet = offSet + transactionSourcedTransactions.Count;

                        _reportLine.Add(new ReportLine { Message = operationType });

                        foreach (var tran in transactionSourcedTransactions)
                        {
                            try
                            {
                                itemTuple = exceptionEntityList.FirstOrDefault(x => string.Equals(x.Item1, tran.ITEM_NO, StringComparison.InvariantCultureIgnoreCase));
                                // The product is looked up per row so its status and tracking
                                // method can decide how the row is sent.
                                var product = GetNCRProduct(dbHelper, tran);
                                // Unknown products and those with STAT "V" are skipped without
                                // touching their retry entry.
                                if (product == null || (!string.IsNullOrWhiteSpace(product.STAT) && product.STAT.Equals("V")))
                                {
                                    continue;
                                }

                                // Called for every row that passes the product check, grid or not,
                                // adding its rows to the shared transactions list.
                                LoadMatrixInventoryTransaction(transactions, tran);

                                // For grid items ("G"), only the matrix rows from
                                // LoadMatrixInventoryTransaction are queued, and the entry is not
                                // removed, so it returns on the next run.
                                if (product.TRK_METH != "G")
                                {
                                    transactions.Add(new EntityChange<SOHAllocated>
                                    {
                                        Entity = LoadInventoryTransaction(tran),
                                        ChangeType = EntityChangeType.Create
                                    });
                                    pendingTuples.Add(itemTuple);
                                }

                                // Batches flush at 100 without clearing pendingTuples, since
                                // entries leave the list only after the last location is saved.
                                if (transactions.Count < 100) continue;
                                await SaveChangesAsync(transactions).ConfigureAwait(true);
                                transactions.Clear();
                            }
                            catch (Exception ex)
                            {
                                var action = $"{nameof(NCRDataSyncHelper.ImportSOHAllocatedExceptionsAsync)}";
                                // The retry count works as in the product method: an entry at
                                // count 4 is dropped rather than re-added with 5.
                                if (itemTuple != null && (itemTuple.Item2 + 1) < 5)
                                {
                                    exceptionEntityList.Add(Tuple.Create(itemTuple.Item1, itemTuple.Item2 + 1));
                                    action += $" - Exception SOHAllocated (ITEM_NO: {itemTuple.Item1}) failed to be sent to lorlaVel. retry count: {(itemTuple.Item2 + 1)}";
                                }
                                else
                                {
                                    action += $" - Removing SOHAllocated (ITEM_NO: {itemTuple?.Item1}) from The Exception Entity List as it has failed for the 5th time.";
                                }

                                exceptionEntityList.Remove(itemTuple);

                                LogError(ex, action);
                                _log.LogException(ex, action);
                            }
                        }
                    } while (transactionSourcedTransactions != null && transactionSourcedTransactions.Any());

                    // Each location's leftover rows are saved before the next location starts; if
                    // this throws, the outer catch returns before any pending entry is removed.
                    if (transactions.Any()) await SaveChangesAsync(transactions).ConfigureAwait(true);
                    transactions.Clear();
                }
                // Entries are removed only here, once every location is saved, so an entry removed
                // earlier by a catch and then re-added with a higher count is not matched by its
                // old tuple.
                foreach (var pending in pendingTuples) exceptionEntityList.Remove(pending);

                return exceptionEntityList;
            }
            catch (Exception ex)
            {
                LogError(ex, $"{nameof(NCRDataSyncHelper.ImportSOHAllocatedExceptionsAsync)}");
                _log.LogException(ex, $"{nameof(NCRDataSyncHelper.ImportSOHAllocatedExceptionsAsync)}");
                // Nothing pending has been removed when this catch runs, though earlier catches
                // may already have changed counts.
                return exceptionEntityList;
            }
        }
        #endregion
    }
}
