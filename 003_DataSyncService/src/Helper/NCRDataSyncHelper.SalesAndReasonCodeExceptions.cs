/*
 * Re-sends NCR CounterPoint sales transactions and reason codes whose earlier sync failed, using a
 * retry list of (id, retry count) pairs that the caller passes in and gets back. Each method turns
 * the ids into one OR-joined SQL filter with single quotes doubled, loads the matching rows, maps
 * them to lorlaVel connector entities and saves them in batches through SaveChangesAsync. Ids
 * whose batch is saved are taken out of the list. An id whose processing throws is put back with
 * its count raised by one, until the raised count would reach 5, and then it is dropped. The
 * returned list is what is left to retry.
 */
#region Using Directives

using lorlaVel;
using lorlaVel.Connectors;
using lorlaVel.Connectors.Grid;
using lorlaVel.Connectors.Grid.BusinessObjects;
using lorlaVel.Connectors.Grid.Config;
using lorlaVel.Connectors.Grid.Customers;
using lorlaVel.Connectors.Grid.Inventory;
using lorlaVel.Connectors.Grid.ProductCatalog;
using lorlaVel.Connectors.Grid.ProductSync;
using lorlaVel.Connectors.Grid.Sales;
using lorlaVel.LoyaltyEngine.DataTransferObjects;
using DataSyncService.Logging;
using DataSyncService.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.ServiceProcess;
using System.Threading.Tasks;




#endregion Using Directives

namespace DataSyncService.Helper
{
    public partial class NCRDataSyncHelper
    {
        #region NCR Data sync
        /// <summary>
        /// Changes exceptionEntityList in place and also returns it. Saved entries are gone, and
        /// failed entries reappear at the end with their count raised.
        /// </summary>
        private async Task<IList<Tuple<string, int>>> ImportSalesTranscExceptionsAsync(IList<Tuple<string, int>> exceptionEntityList)
        {
            _reportLine.Add(new ReportLine
            {
                Message = "** Importing SalesTransaction Entity Exceptions from NCR CounterPoint **"
            });

            _log.LogInfo("###################### Importing SalesTransaction Entity Exceptions from NCR CounterPoint ############################");

            List<EntityChange<SalesTransaction>> entities = new List<EntityChange<SalesTransaction>>();
            List<Tuple<string, int>> pendingItems = new List<Tuple<string, int>>();

            NCRTicketHelper objOrderHstTktHelper = new NCRTicketHelper();

            // Assign counter point sales transaction DocId's
            var entityListQuery = exceptionEntityList.Select(x => "DOC_ID = '" + (x.Item1 ?? string.Empty).Replace("'", "''") + "'");
            // Example: ids O'1 and 7 give DOC_ID = 'O''1' OR DOC_ID = '7'. The filter is built
            // once, so entries added to the list during the loop are not fetched until a later
            // call.
            string entityQuery = string.Join(" OR ", entityListQuery);

            // Declared outside the loop so the catch block knows which retry entry was being
            // handled when the exception was thrown.
            Tuple<string, int> exceptionItem = null;
            SalesTransaction salesTrans = null;

            try
            {
                List<OrderHistDTO> orders = objOrderHstTktHelper.GetOrders(null, 0, entityQuery);
                string message = string.Format("******** SalesTransaction Entity Exception imported Count = {0} ", orders != null ? orders.Count() : 0);
                _reportLine.Add(new ReportLine
                {
                    Message = message
                });
                _log.LogInfo(message);
                foreach (var order in orders)
                {
                    try
                    {
                        // The entry is looked up first by DOC_ID so a mapping failure is charged
                        // to it. It is then replaced below by a lookup on the mapped transaction's
                        // MerchantId before the entity is queued.
                        exceptionItem = exceptionEntityList.FirstOrDefault(x => x.Item1 == order.DOC_ID);
                        salesTrans = MapOrderHstTktToSalesTransaction(order, objOrderHstTktHelper);

                        // A null mapping skips the order without touching its entry, so the entry
                        // stays in the list with its current count.
                        if (salesTrans == null)
                            continue;

                        exceptionItem = exceptionEntityList.FirstOrDefault(x => x.Item1 == salesTrans.MerchantId);

                        entities.Add(new EntityChange<SalesTransaction>
                        {
                            Entity = salesTrans,
                            ChangeType = EntityChangeType.EntityAddedOrUpdated
                        });

                        // Taking the item out once its batch is saved means it is not retried next
                        // run unless a failure below adds it back with a higher count.
                        pendingItems.Add(exceptionItem);

                        // The batch is saved once it reaches the connector size, or once every id
                        // left in the list is waiting in this batch.
                        if (entities.Count >= _connectorCountSalesTransaction || exceptionEntityList.Count <= pendingItems.Count)
                        {
                            // If this save throws, entities and pendingItems are not cleared. The
                            // same entities are then sent again with the next batch or the final
                            // save, while the catch charges the failure only to the current
                            // order's entry.
                            await SaveChangesAsync(entities).ConfigureAwait(true);
                            _reportLine.Add(new ReportLine
                            {
                                Message = "** Saving Sales Transaction Entity **" + entities.Count
                            });
                            entities.Clear();
                            // Tuple equality compares values, so Remove takes out the first entry
                            // with the same id and count.
                            foreach (var pending in pendingItems)
                                exceptionEntityList.Remove(pending);
                            pendingItems.Clear();
                        }
                    }
                    catch (Exception ex)
                    {
                        const string source = "ImportSalesTransExceptionsAsync";
                        string exceptionMessage = source;

                        // Example: an entry at count 3 is re-added as count 4. At count 4, 4 + 1
                        // is not below 5, so it is dropped. An id that starts at 0 is therefore
                        // tried with counts 0 through 4.
                        if (exceptionItem != null && exceptionItem.Item2 + 1 < 5)
                        {
                            // Appending during the loop is allowed because the loop runs over
                            // orders, not over this list.
                            exceptionEntityList.Add(Tuple.Create(exceptionItem.Item1, exceptionItem.Item2 + 1));
                            exceptionMessage += string.Format(" - Exception SalesTransaction (DOC_ID: {0} failed to be sent to lorlaVel. retry count: {1}", exceptionItem.Item1, exceptionItem.Item2 + 1);
                        }
                        else
                        {
                            exceptionMessage += " - Removing SalesTrnasaction (DOC_ID: " + exceptionItem?.Item1 + ") from The Exception Entity List as it has failed for the 5th time.";
                        }

                        // remove the failed item from the retry list
                        exceptionEntityList.Remove(exceptionItem);

                        LogError(ex, exceptionMessage);
                        _log.LogException(ex, exceptionMessage);
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached when fetching or iterating the orders throws. Entities already queued
                // before that point are still saved below.
                LogError(ex, "Error getting NCR CounterPoint order header exceptions");
            }

            // Making sure to save anything thats left
            // Handles the exception of having not enough to push the entity list over the connectorCount
            if (entities.Any())
            {
                // An exception from this save is not caught in this method, so it propagates and
                // the caller does not receive the updated list.
                await SaveChangesAsync(entities).ConfigureAwait(true);
                _reportLine.Add(new ReportLine
                {
                    Message = "** Saving Sales Transaction Entity **" + entities.Count
                });
                // pendingItems is not cleared here because the method returns right after.
                foreach (var pending in pendingItems)
                    exceptionEntityList.Remove(pending);
            }

            return exceptionEntityList;
        }

        /// <summary>
        /// Numeric entity kinds with values fixed explicitly from 0 to 4.
        /// </summary>
        private enum _entity : int
        {
            Items = 0,
            Customers = 1,
            ItemCategories = 2,
            Inventory = 3,
            Document = 4
        };

        /// <summary>
        /// Uses the same retry scheme as the sales transaction import, for reason codes.
        /// reasonCodeDeletes chooses between reading deleted codes and sending them as
        /// EntityDeleted, or reading current codes and sending them as EntityAddedOrUpdated.
        /// </summary>
        private async Task<IList<Tuple<string, int>>> ImportReasonCodeExcetpionsAsync(IList<Tuple<string, int>> exceptionEntityList, bool reasonCodeDeletes)
        {
            List<EntityChange<lorlaVel.Connectors.Grid.ReasonCode>> entities = new List<EntityChange<lorlaVel.Connectors.Grid.ReasonCode>>();

            ReasonCodeDBHelper reasonCodeDBHelper = new ReasonCodeDBHelper();

            Tuple<string, int> exceptionItem = null;
            List<Tuple<string, int>> pendingItems = new List<Tuple<string, int>>();

            // Assign counter point reason code ID's
            var reasonCodeListQuery = exceptionEntityList.Select(x => "REAS_COD = '" + (x.Item1 ?? string.Empty).Replace("'", "''") + "'");
            // Example: codes A and B'C give REAS_COD = 'A' OR REAS_COD = 'B''C'. Entries appended
            // during the loop are not part of this filter.
            string query = string.Join(" OR ", reasonCodeListQuery);

            EntityChangeType changeType = EntityChangeType.EntityAddedOrUpdated;

            List<DataSyncService.Model.ReasonCode> cpReasonCodeDelItems = new List<DataSyncService.Model.ReasonCode>();
            string message = "** Importing ReasonCode Entity Exceptions from NCR CounterPoint **";
            string logMessage = "###################### Importing ReasonCode Entity Exceptions from NCR CounterPoint ############################";
            // The fetch sits outside any try block, so an exception from either helper call
            // propagates to the caller with the list unchanged.
            if (reasonCodeDeletes)
            {
                cpReasonCodeDelItems = reasonCodeDBHelper.GetDeletedReasonCodes(null, 0, query);
                changeType = EntityChangeType.EntityDeleted;
                message = "** Importing Deleted ReasonCode Entity Exceptions from NCR CounterPoint **";
                logMessage = "###################### Importing Deleted ReasonCode Entity Exceptions from NCR CounterPoint ############################";
            }
            else
            {
                cpReasonCodeDelItems = reasonCodeDBHelper.GetReasonCodes(null, 0, query);
            }

            _reportLine.Add(new ReportLine
            {
                Message = message
            });

            _log.LogInfo(logMessage);

            string reasonCodeCount = string.Format("******** Deleted ReasonCode Entity Excetpion imported Count = {0} ", cpReasonCodeDelItems != null ? cpReasonCodeDelItems.Count() : 0);
            _reportLine.Add(new ReportLine
            {
                Message = reasonCodeCount
            });

            _log.LogInfo(reasonCodeCount);

            foreach (var cpReasonCodeItem in cpReasonCodeDelItems)
            {
                try
                {
                    // Matching ignores case, unlike the sales lookup, which compares DOC_ID
                    // exactly. An entry "abc" therefore matches the code "ABC".
                    exceptionItem = exceptionEntityList.FirstOrDefault(x => string.Equals(x.Item1, cpReasonCodeItem.REAS_COD, StringComparison.InvariantCultureIgnoreCase));

                    entities.Add(new EntityChange<lorlaVel.Connectors.Grid.ReasonCode>
                    {
                        Entity = LoadReasonCode(cpReasonCodeItem),
                        ChangeType = changeType
                    });

                    // The item is taken out of the list once its batch is saved.
                    pendingItems.Add(exceptionItem);

                    // Unlike the sales import, batches are flushed only when they reach the size
                    // limit. A partial batch waits for the final save after the loop.
                    if (entities.Count >= _connectorCountReasonCode)
                    {
                        // If this save throws, entities and pendingItems keep their contents and
                        // are sent again by the next flush or the final save.
                        await SaveChangesAsync(entities).ConfigureAwait(true);
                        entities.Clear();
                        foreach (var pending in pendingItems)
                            exceptionEntityList.Remove(pending);
                        pendingItems.Clear();
                    }
                }
                catch (Exception ex)
                {
                    const string source = "ImportReasonCodeExcetpionsAsync";
                    string exceptionMessage = source;

                    // Uses the same limit as the sales import: an entry is re-added with count + 1
                    // while that stays below 5, so count 4 is the last try.
                    if (exceptionItem != null && exceptionItem.Item2 + 1 < 5)
                    {
                        exceptionEntityList.Add(Tuple.Create(exceptionItem.Item1, exceptionItem.Item2 + 1));
                        exceptionMessage += string.Format(" - Exception ReasonCode (REAS_COD: {0}) failed to be sent to lorlaVel. retry count: {1}", exceptionItem.Item1, exceptionItem.Item2 + 1);
                    }
                    else
                    {
                        exceptionMessage += " - Removing ReasonCode (REAS_COD: " + exceptionItem?.Item1 + ") from The Exception Entity List as it has failed for the 5th time.";
                    }


                    // remove the failed item from the retry list
                    exceptionEntityList.Remove(exceptionItem);

                    LogError(ex, exceptionMessage);
                    _log.LogException(ex, exceptionMessage);
                }
            }

            // Making sure to save anything thats left
            // Handles the exception of having not enough to push the entity list over the connectorCount
            if (entities.Any())
            {
                // An exception from this last save is not caught here, so it leaves the method
                // before the list is returned.
                await SaveChangesAsync(entities).ConfigureAwait(true);
                foreach (var pending in pendingItems)
                    exceptionEntityList.Remove(pending);
            }

            return exceptionEntityList;
        }

        #endregion NCR Data sync
    }
}
