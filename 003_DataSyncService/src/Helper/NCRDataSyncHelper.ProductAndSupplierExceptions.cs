/*
 * Retries the product, product supplier, shipping address and department records that failed an
 * earlier sync. Each method takes a list of (key, fail count) pairs, reads the matching source
 * rows, maps each row to a lorlaVel entity and saves the entities in batches of 100 through
 * SaveChangesAsync. Keys whose batch is saved are removed from the list. A key whose processing
 * throws is replaced by a copy with its count raised by one, or dropped once that count would
 * reach 5. The caller's list is changed in place and also returned, so the keys left on it are the
 * ones still owed a retry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using lorlaVel;
using lorlaVel.Connectors;
using lorlaVel.Connectors.Grid;
using lorlaVel.Connectors.Grid.Customers;
using lorlaVel.Connectors.Grid.Products;
using lorlaVel.LoyaltyEngine;
using DataSyncService.Model;
using DataSyncService.Settings;
using Department = lorlaVel.Connectors.Grid.Department;
using Location = DataSyncService.Model.Location;
using Product = lorlaVel.Connectors.Grid.Product;
using ProductType = DataSyncService.Model.ProductType;
using ReportLine = lorlaVel.Connectors.ReportLine;

namespace DataSyncService.Helper
{
    public partial class NCRDataSyncHelper
    {
        #region Exception Entity Area

        /// <summary>
        /// Syncing Exception Entities will sync specific records that failed on a full sync.
        /// </summary>
        /// <returns>List Tuple of the Entity keys failed to sync and their fail count</returns>
        public async Task<IList<Tuple<string, int>>> ImportProductExceptionsAsync(IList<Tuple<string, int>> exceptionEntityList, bool productDeletes)
        {
            //We will use a carry over counter to count the Fail Retry Count
            Tuple<string, int> currentProductException = null;
            var productDbHelper = new ProductDBHelper();
            // Buffer of built changes, flushed to SaveChangesAsync at 100 entries and once more
            // after the loop.
            var entityRecords = new List<EntityChange<Product>>();
            // Exception entries whose records sit in the current unsaved buffer, kept so they can
            // be removed only after a save succeeds.
            var pendingProductExceptions = new List<Tuple<string, int>>();
            try
            {
                // The delete flag goes to GetProductExceptions here, and also picks Delete or
                // Update for every change built in this call.
                var productList = GetProductExceptions(exceptionEntityList, productDeletes);
                var changeType = productDeletes ? EntityChangeType.Delete : EntityChangeType.Update;


                _reportLine.Add(new ReportLine
                {
                    Message = $"** Importing {(productDeletes ? "Deleted" : "")} " +
                              $"Product Entity Exceptions from NCR CounterPoint **"
                });
                _log.LogInfo($"###################### Importing {(productDeletes ? "Deleted" : "")}" +
                             $" Product Entity Exceptions from NCR CounterPoint ############################");
                // productList?.Count() renders as an empty count if the list is null, because
                // there is no ?? fallback here as in the other methods.
                var messageCount = $"******** {(productDeletes ? "Deleted" : "")}" +
                                         $" Product Entity Exception imported Count = {productList?.Count()} ";
                _reportLine.Add(new ReportLine
                { Message = messageCount });
                _log.LogInfo(messageCount);
                foreach (var product in productList)
                {
                    try
                    {
                        // Keys match ITEM_NO without regard to case under the invariant culture,
                        // so a key "ab-1" matches a row "AB-1". If nothing matches, the current
                        // entry becomes null: the row is still saved, but no entry can be removed
                        // or counted for it.
                        currentProductException =
                          exceptionEntityList.FirstOrDefault(x =>
                            string.Equals(x.Item1, product.ITEM_NO, StringComparison.InvariantCultureIgnoreCase));


                        // Errors from loading or saving are logged here and passed on to the
                        // retry-count handler below.
                        try
                        {
                            // LoadProductAsync is awaited before the change is buffered, so a load
                            // failure leaves the buffer as it was and charges only this key.
                            entityRecords.Add(new EntityChange<Product>
                            {
                                Entity = await LoadProductAsync(product),
                                ChangeType = changeType
                            });
                            // The entry is removed once its batch is saved. If SaveChangesAsync
                            // fails, the record stays on the list and is retried.
                            pendingProductExceptions.Add(currentProductException);
                            // With 250 matching rows, saves happen at the 100th and 200th rows,
                            // and the last 50 rows go in the save after the loop.
                            if (entityRecords.Count >= 100)
                            {
                                // If this save throws, neither the buffer nor the pending list is
                                // cleared. The next row to load succeeds again brings the count to
                                // 100 or more, and the whole buffer is sent again. Meanwhile the
                                // retry handler counts the failure against the current entry only.
                                await SaveChangesAsync(entityRecords).ConfigureAwait(true);
                                entityRecords.Clear();
                                // Tuple compares by value, so Remove drops the first entry with
                                // the same key and the same count.
                                foreach (var pending in pendingProductExceptions)
                                    exceptionEntityList.Remove(pending);
                                pendingProductExceptions.Clear();
                            }

                        }
                        catch (Exception e)
                        {
                            // The error is logged here and rethrown so that the outer handler can
                            // adjust the retry count. That handler logs it again, with the key.
                            LogError(e, $"ImportProductExceptionsAsync");
                            _log.LogException(e, $"ImportProductExceptionsAsync");
                            throw;
                        }

                    }
                    catch (Exception e)
                    {
                        var methodName = $"ImportProductExceptionsAsync";
                        // The count goes up only while the new value stays below 5. An entry ("A",
                        // 3) that fails becomes ("A", 4). If ("A", 4) fails, 5 is not below 5, so
                        // the key is dropped.
                        if (currentProductException != null && currentProductException.Item2 + 1 < 5)
                        {
                            // The raised copy is appended to the end of the list. The old tuple is
                            // taken out just below.
                            exceptionEntityList.Add(Tuple.Create(currentProductException.Item1,
                              currentProductException.Item2 + 1));
                            methodName +=
                              $" - Exception Product (ITEM_NO: {currentProductException.Item1}) failed to be sent " +
                              $"to lorlaVel. retry count: {currentProductException.Item2 + 1}";
                        }
                        else
                        {
                            methodName +=
                              $" - Removing Product (ITEM_NO: {currentProductException?.Item1}) " +
                              $"from The Exception Entity List as it has failed for the 5th time.";
                        }
                        // This runs in both branches. After a retry it drops the old count;
                        // otherwise it removes the key for good.
                        exceptionEntityList.Remove(currentProductException);
                        LogError(e, methodName);
                        _log.LogException(e, methodName);
                    }

                }
                // This flushes the last partial batch. Here a failure goes to the method-level
                // catch, which only logs, so the pending keys stay on the list with their counts
                // unchanged.
                if (entityRecords.Any())
                {
                    await SaveChangesAsync(entityRecords).ConfigureAwait(true);
                    foreach (var pending in pendingProductExceptions)
                        exceptionEntityList.Remove(pending);
                }

            }
            catch (Exception e)
            {
                    // This catches failures outside the per-row handling, such as fetching the
                    // rows or the final flush. The list is returned as it stands at that point.
                    LogError(e, $"ImportProductExceptionsAsync");
                    _log.LogException(e, $"ImportProductExceptionsAsync");
            }

            // The same list instance is returned, so the caller sees the removals and the raised
            // counts either way.
            return exceptionEntityList;
        }

        /// <summary>
        /// Syncing Product Supplier Exception Entities will sync specific records that failed on a full sync.
        /// </summary>
        /// <returns>List Tuple of the Entity keys failed to sync and their fail count</returns>
        public async Task<IList<Tuple<string, int>>> ImportProductSupplierExceptionsAsync(
          IList<Tuple<string, int>> exceptionEntityList, bool supplierDeletes)
        {
            //We will use a carry over counter to count the Fail Retry Count
            Tuple<string, int> currentSupplierException = null;
            var primaryVendorDbHelper = new PrimaryVendorDBHelper();
            var entityRecords = new List<EntityChange<Supplier>>();
            // Entries whose vendors are in the unsaved buffer. They are removed only after
            // SaveChangesAsync returns.
            var pendingSupplierExceptions = new List<Tuple<string, int>>();

            List<PrimaryVendor> vendors = null;
            // Each key becomes a VEND_NO comparison with its single quotes doubled, and the
            // comparisons are joined with OR. For example, keys V1 and O'K give "VEND_NO = 'V1' OR
            // VEND_NO = 'O''K'".
            var q = string.Join(" OR ",
              exceptionEntityList.Select(x => $"VEND_NO = '{x.Item1?.Replace("'", "''")}'"));
            var changeType = EntityChangeType.Update;
            var initialMessage = "** Importing Product Supplier Entity Exceptions from NCR CounterPoint **";
            var consoleMessage = $"###################### Importing Product Supplier Entity" +
                                 $" Exceptions from NCR CounterPoint ############################";
            // The delete flag picks the deleted-vendor query, the Delete change type and both log
            // headings together.
            if (supplierDeletes)
            {
                vendors = primaryVendorDbHelper.GetDeletedPrimaryVendors(null, 0, q);
                changeType = EntityChangeType.Delete;
                initialMessage = "** Importing Deleted Product Supplier Entity Exceptions from NCR CounterPoint **";
                consoleMessage = $"###################### Importing Deleted Product Supplier" +
                                 $" Entity Exceptions from NCR CounterPoint ############################";
            }
            else
            {
                vendors = primaryVendorDbHelper.GetPrimaryVendors(null, 0, q);
            }

            _reportLine.Add(new ReportLine
            {
                Message = initialMessage
            });
            _log.LogInfo(consoleMessage);
            // ?? 0 keeps the count readable when the query returns null.
            var messageCount =
              $"******** Deleted Product Supplier Entity Exception imported Count = {vendors?.Count() ?? 0} ";
            _reportLine.Add(new ReportLine
            {
                Message = messageCount
            });
            _log.LogInfo(messageCount);


            foreach (var vendor in vendors)
            {
                try
                {
                    // Matching ignores case. A vendor with no matching entry is still saved, but
                    // it leaves null as the current entry.
                    currentSupplierException = exceptionEntityList.FirstOrDefault(x =>
                      string.Equals(x.Item1, vendor.VEND_NO, StringComparison.InvariantCultureIgnoreCase));

                    // LoadProductSupplier runs synchronously, so a mapping failure lands in the
                    // catch below before the change is buffered.
                    entityRecords.Add(new EntityChange<Supplier>
                    {
                        Entity = LoadProductSupplier(vendor),
                        ChangeType = changeType
                    });
                    // Removal waits until the batch is saved, so a failed save keeps the keys.
                    // A save failure is counted by the handler below against the last matched
                    // entry only.
                    pendingSupplierExceptions.Add(currentSupplierException);
                    if (entityRecords.Count >= 100)
                    {
                        // Here the save is inside the per-row try, so a failed batch is counted
                        // against the current vendor's entry. The buffer keeps growing and is sent
                        // again on the next row.
                        await SaveChangesAsync(entityRecords).ConfigureAwait(true);
                        entityRecords.Clear();
                        foreach (var pending in pendingSupplierExceptions)
                            exceptionEntityList.Remove(pending);
                        pendingSupplierExceptions.Clear();
                    }
                }
                catch (Exception e)
                {
                    var methodName = $"ImportProductSupplierExceptionsAsync";
                    // The limit is the same as for products: counts 0 to 3 go up by one, and an
                    // entry already at 4 is dropped.
                    if (currentSupplierException != null && currentSupplierException.Item2 + 1 < 5)
                    {
                        exceptionEntityList.Add(Tuple.Create(currentSupplierException.Item1,
                          currentSupplierException.Item2 + 1));
                        methodName +=
                          $" - Exception Product Supplier (VEND_NO: {currentSupplierException.Item1}) failed to be sent " +
                          $"to lorlaVel. retry count: {currentSupplierException.Item2 + 1}";
                    }
                    else
                    {
                        methodName +=
                          $" - Removing Product Supplier (VEND_NO: {currentSupplierException?.Item1}) " +
                          $"from The Exception Entity List as it has failed for the 5th time.";
                    }
                    // Remove uses value equality, so the entry with the old count is the one
                    // removed.
                    exceptionEntityList.Remove(currentSupplierException);
                    LogError(e, methodName);
                    _log.LogException(e, methodName);
                }
            }

            // This final flush has no catch. A failure here reaches the caller, and the keys in
            // this last batch stay on the list with their counts unchanged.
            if (entityRecords.Any())
            {
                await SaveChangesAsync(entityRecords).ConfigureAwait(true);
                foreach (var pending in pendingSupplierExceptions)
                    exceptionEntityList.Remove(pending);
            }

            // The list is changed in place, so earlier removals hold even if the final flush
            // throws.
            return exceptionEntityList;
        }

        /// <summary>
        /// Syncing Exception Entities will sync specific records that failed on a full sync.
        /// </summary>
        /// <returns>List Tuple of the Entity keys failed to sync and their fail count</returns>
        public async Task<IList<Tuple<string, int>>> ImportShippingAddressExceptionsAsync(
          IList<Tuple<string, int>> exceptionEntityList)
        {
            //We will use a carry over counter to count the Fail Retry Count
            Tuple<string, int> currentShippingAddressException = null;
            // Shipping addresses have no delete variant, so the headings and the query are fixed.
            _reportLine.Add(new ReportLine
            {
                Message = $"** Importing Shipping Address Entity Exceptions" +
                          $" from NCR CounterPoint **"
            });
            _log.LogInfo($"###################### Importing Shipping Address Entity Exceptions" +
                         $" from NCR CounterPoint ############################");
            List<ARShipAddress> sa = null;
            var shippingAddressHelper = new ARShipAddressHelper();
            var entityRecords = new List<EntityChange<ShippingAddress>>();
            // Entries whose addresses are buffered but not yet saved.
            var pendingShippingAddressExceptions = new List<Tuple<string, int>>();

            // The key list becomes an OR chain of SHIP_ADRS_ID comparisons, with single quotes
            // doubled, in the same way as for vendors.
            var q = string.Join(" OR ",
              exceptionEntityList.Select(x => $"SHIP_ADRS_ID = '{x.Item1?.Replace("'", "''")}'"));
            // The filter string is passed as the query's third argument. The null and 0 arguments
            // are the same as in the other methods.
            sa = shippingAddressHelper.GetShippingAddress(null, 0, q);

            var messageCount =
              $"******** Deleted Shipping Address Entity Exception imported Count = {sa?.Count() ?? 0} ";
            _reportLine.Add(new ReportLine
            {
                Message = messageCount
            });
            _log.LogInfo(messageCount);


            // A row whose mapping throws has its entry raised or dropped in the catch below. The
            // loop then goes on to the next row.
            foreach (var shipAddress in sa)
            {
                try
                {
                    // Matching ignores case under the invariant culture. If no entry matches, the
                    // row is still saved, and a later failure on that row leaves no entry to
                    // count.
                    currentShippingAddressException = exceptionEntityList.FirstOrDefault(x =>
                      string.Equals(x.Item1, shipAddress.SHIP_ADRS_ID, StringComparison.InvariantCultureIgnoreCase));

                    // Every change here is an Update.
                    entityRecords.Add(new EntityChange<ShippingAddress>
                    {
                        Entity = LoadShipmentAddress(shipAddress),
                        ChangeType = EntityChangeType.Update
                    });
                    // The key leaves the list once its batch is saved. Entries with no matching
                    // row stay on the list unchanged, with no count increase.
                    pendingShippingAddressExceptions.Add(currentShippingAddressException);
                    if (entityRecords.Count >= 100)
                    {
                        // A save failure is caught below and charged only to the current address's
                        // entry. The buffer is not cleared and is sent again with the next row.
                        await SaveChangesAsync(entityRecords).ConfigureAwait(true);
                        entityRecords.Clear();
                        foreach (var pending in pendingShippingAddressExceptions)
                            exceptionEntityList.Remove(pending);
                        pendingShippingAddressExceptions.Clear();
                    }
                }
                catch (Exception e)
                {
                    var methodName = $"ImportShippingAddressExceptionsAsync";
                    // The retry limit is the same: an entry arriving with count 4 is dropped on
                    // its next failure.
                    if (currentShippingAddressException != null && currentShippingAddressException.Item2 + 1 < 5)
                    {
                        exceptionEntityList.Add(Tuple.Create(currentShippingAddressException.Item1,
                          currentShippingAddressException.Item2 + 1));
                        methodName +=
                          $" - Exception Shipping Address (SHIP_ADRS_ID: {currentShippingAddressException.Item1}) failed to be sent " +
                          $"to lorlaVel. retry count: {currentShippingAddressException.Item2 + 1}";
                    }
                    else
                    {
                        methodName +=
                          $" - Removing Shipping Address (SHIP_ADRS_ID: {currentShippingAddressException?.Item1})" +
                          $" from The Exception Entity List as it has failed for the 5th time.";
                    }
                    // The old tuple is removed in both branches.
                    exceptionEntityList.Remove(currentShippingAddressException);
                    LogError(e, methodName);
                    _log.LogException(e, methodName);
                }
            }

            // The final flush is not wrapped, so a failure propagates, and the pending keys keep
            // their counts.
            if (entityRecords.Any())
            {
                await SaveChangesAsync(entityRecords).ConfigureAwait(true);
                foreach (var pending in pendingShippingAddressExceptions)
                    exceptionEntityList.Remove(pending);
            }

            // The returned list is the caller's own instance.
            return exceptionEntityList;
        }


        /// <summary>
        /// Syncing Exception Entities will sync specific records that failed on a full sync.
        /// </summary>
        /// <returns>List Tuple of the Entity keys failed to sync and their fail count</returns>
        public async Task<IList<Tuple<string, int>>> ImportDepartmentExceptionsAsync(
          IList<Tuple<string, int>> exceptionEntityList, bool departmentDeletes)
        {
            //We will use a carry over counter to count the Fail Retry Count
            Tuple<string, int> currentDepartmentException = null;
            List<IM_CATEG_COD> cats = null;
            var departmentDbHelper = new DepartmentDBHelper();
            var entityRecords = new List<EntityChange<Department>>();
            // Entries whose departments are buffered but not yet saved.
            var pendingDepartmentExceptions = new List<Tuple<string, int>>();

            // The filter is built from CATEG_COD values, with quotes doubled and OR-joined as in
            // the other methods.
            var q = string.Join(" OR ",
              exceptionEntityList.Select(x => $"CATEG_COD = '{x.Item1?.Replace("'", "''")}'"));

            var changeType = EntityChangeType.Update;
            var initialMessage = "** Importing Department Entity Exceptions from NCR CounterPoint **";
            var consoleMessage = $"###################### Importing Department Entity Exceptions from NCR CounterPoint ############################";
            // The delete flag selects the deleted-category query, the Delete change type and the
            // matching headings.
            if (departmentDeletes)
            {
                cats = departmentDbHelper.GetDeletedCategories(null, 0, q);
                changeType = EntityChangeType.Delete;
                initialMessage = "** Importing Deleted Department Entity Exceptions from NCR CounterPoint **";
                consoleMessage = $"###################### Importing Deleted Department Entity Exceptions from NCR CounterPoint ############################";
            }
            else
            {
                cats = departmentDbHelper.GetCategories(null, 0, q);

            }
            _reportLine.Add(new ReportLine
            {
                Message = initialMessage
            });
            _log.LogInfo(consoleMessage);

            var messageCount =
              $"******** Deleted Department Entity Exception imported Count = {cats?.Count() ?? 0} ";
            _reportLine.Add(new ReportLine
            {
                Message = messageCount
            });
            _log.LogInfo(messageCount);

            foreach (var dept in cats)
            {
                try
                {
                    // A category with a blank code cannot be matched to any key or sent. It is
                    // logged and skipped, and no count changes.
                    if (string.IsNullOrWhiteSpace(dept.CATEG_COD))
                    {
                        var message = "******** Unable to sync Exception Department " +
                                $"DepartmentName = {dept.DESCR}, " +
                                $"missing Code add Code in order to make it compatible with lorlavel. ";
                        _logger.LogWarning(message);
                        _log.LogInfo(message);
                        continue;
                    }

                    // The match on CATEG_COD ignores case. If no entry matches, the department is
                    // still buffered and saved.
                    currentDepartmentException = exceptionEntityList.FirstOrDefault(x =>
                      string.Equals(x.Item1, dept.CATEG_COD,
                        StringComparison.InvariantCultureIgnoreCase));
                    // LoadDepartment runs before the change is added. If it throws, the buffer is
                    // left unchanged and only this key is charged.
                    entityRecords.Add(new EntityChange<Department>
                    { Entity = LoadDepartment(dept), ChangeType = changeType });
                    // Removal waits for the batch save, so a failed save keeps the keys for
                    // retry. The catch below charges the failure only to the department matched
                    // last.
                    pendingDepartmentExceptions.Add(currentDepartmentException);
                    if (entityRecords.Count >= 100)
                    {
                        // If this throws, the buffer and pending list stay as they are, and the
                        // catch below handles the failure for this row.
                        await SaveChangesAsync(entityRecords).ConfigureAwait(true);
                        entityRecords.Clear();
                        foreach (var pending in pendingDepartmentExceptions)
                            exceptionEntityList.Remove(pending);
                        pendingDepartmentExceptions.Clear();
                    }

                }
                catch (Exception e)
                {
                    var methodName = $"ImportDepartmentExceptionsAsync";
                    // As in the other methods, counts below 4 are raised by one and a count of 4
                    // is dropped.
                    if (currentDepartmentException != null && currentDepartmentException.Item2 + 1 < 5)
                    {
                        exceptionEntityList.Add(Tuple.Create(currentDepartmentException.Item1,
                          currentDepartmentException.Item2 + 1));
                        methodName +=
                          $" - Exception Department (CATEG_COD: {currentDepartmentException.Item1}) failed to be sent " +
                          $"to lorlaVel. retry count: {currentDepartmentException.Item2 + 1}";
                    }
                    else
                    {
                        methodName +=
                          $" - Removing Department (CATEG_COD: {currentDepartmentException?.Item1}) " +
                          $"from The Exception Entity List as it has failed for the 5th time.";
                    }
                    // The old entry is removed whether it was replaced or dropped.
                    exceptionEntityList.Remove(currentDepartmentException);
                    LogError(e, methodName);
                    _log.LogException(e, methodName);
                }

            }

            // The final partial batch is flushed here. A failure propagates to the caller with
            // these keys still listed.
            if (entityRecords.Any())
            {
                await SaveChangesAsync(entityRecords).ConfigureAwait(true);
                foreach (var pending in pendingDepartmentExceptions)
                    exceptionEntityList.Remove(pending);
            }
            // The list returned is the caller's list, changed in place.
            return exceptionEntityList;

        }

        #endregion Exception Entity Area
    }
}
