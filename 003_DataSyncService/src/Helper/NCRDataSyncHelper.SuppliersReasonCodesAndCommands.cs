/*
 * Imports deleted primary vendors, reason codes and deleted reason codes from NCR CounterPoint
 * into lorlaVel, retries reason codes that failed before, builds an NCR HTTP client, and runs
 * remote commands against the POS database. Each import pages rows through a DB helper, using the
 * stored last-sync marker and a running row offset. It sends EntityChange batches of up to 100 to
 * SaveChangesAsync and checkpoints state every 200 records through SetAndSaveStateDataAsync.
 * Failed codes collect in an exception list loaded and saved under the same state key, and the
 * newest maintenance date becomes the next marker. The _lastSync* fields, _reportLine and the
 * loggers are shared with the rest of the class.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Http;
using System.Net.Http.Headers;
using lorlaVel;
using lorlaVel.Connectors.Grid.Products;
using lorlaVel.Connectors.Grid;
using lorlaVel.Connectors.Grid.Batches;
using lorlaVel.Connectors.Grid.Ordering;
using lorlaVel.Connectors.Grid.TaxCalculation;
using Newtonsoft.Json;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using lorlaVel.Connectors.Grid.Common.DM;
using DataSyncService.Model;
using DataSyncService.Helper.SubmitCart;
using System.Net;
using ReasonCode = lorlaVel.Connectors.Grid.ReasonCode;

namespace DataSyncService.Helper
{
    public partial class NCRDataSyncHelper
    {
        #region Product Import

        /// <summary>
        /// Sends each deleted primary vendor as a Supplier deletion keyed by VEND_NO and returns
        /// the new marker string. If anything outside the per-row handling throws, the marker field
        /// is left unchanged, so the next run covers the same window again.
        /// </summary>
        public async Task<string> ImportDeletedProductsSupplierAsync()
        {
            // nSynced counts the rows queued and drives the checkpoint every 200 rows. rowCount is
            // the offset handed to the paging query.
            var nSynced = 0;
            var rowCount = 0;
            // syncDate starts from the stored marker and only moves forward as rows are read, so
            // it becomes the next run's lower bound.
            var syncDate = GetDefaultSyncDate(_lastSyncDeletedProductsSupplier);
            _reportLine.Add(new lorlaVel.Connectors.ReportLine() { Message = "** Importing Deleted ProductsSupplier from NCR CounterPoint **" });
            _log.LogInfo("###################### Importing Deleted ProductsSupplier(Primary Vendor) from NCR CounterPoint ############################");

            try
            {
                // The list is read under the same key it is saved under, so failures from earlier
                // runs carry over into this one.
                var exceptionEntityList = GetExceptionEntityTupleList("LastSyncDeletedProductsSupplier");
                var primaryVendorDBHelper = new PrimaryVendorDBHelper();
                var supplierChanges = new List<EntityChange<Supplier>>();

                List<PrimaryVendor> primaryVendors;
                // The query keeps using the unchanged _lastSyncDeletedProductsSupplier on every
                // pass, because the field is only reassigned after the loop. This keeps the row
                // offset consistent. For example, pages of 250 and then 0 rows are requested at
                // offsets 0 and 250, and the empty page ends the loop.
                do
                {
                    primaryVendors = primaryVendorDBHelper.GetDeletedPrimaryVendors(_lastSyncDeletedProductsSupplier, rowCount);
                    var msg = string.Format(" *** Get NCR CounterPoint Deleted ProductsSupplier(Primary Vendor) Count = {0}", primaryVendors.Count);
                    // The offset advances by the whole page before any row is handled, so rows
                    // that fail are not fetched again in this run.
                    rowCount = rowCount + primaryVendors.Count;
                    _reportLine.Add(new lorlaVel.Connectors.ReportLine() { Message = msg });
                    foreach (var vendor in primaryVendors)
                    {
                        try
                        {
                            supplierChanges.Add(new EntityChange<Supplier>
                            {
                                Entity = new Supplier { Code = vendor.VEND_NO },
                                ChangeType = EntityChangeType.Deleted
                            });
                            nSynced++;

                            // A date that TryParse cannot read leaves lastMaintDT at
                            // DateTime.MinValue, which never beats an existing marker. When no
                            // marker was stored, each row's date replaces syncDate, so the last
                            // row read sets it.
                            if (!string.IsNullOrWhiteSpace(vendor.LST_MAINT_DT))
                            {
                                DateTime lastMaintDT;
                                DateTime.TryParse(vendor.LST_MAINT_DT, out lastMaintDT);

                                if (string.IsNullOrWhiteSpace(_lastSyncDeletedProductsSupplier) || lastMaintDT > syncDate)
                                    syncDate = lastMaintDT;
                            }

                            // Caps a batch at 100 changes. If SaveChangesAsync throws, Clear is
                            // skipped, so the batch stays in the list and goes out again with the
                            // next flush.
                            if (supplierChanges.Count >= 100)
                            {
                                await SaveChangesAsync(supplierChanges).ConfigureAwait(true);
                                supplierChanges.Clear();
                            }

                            // Saves progress every 200 queued rows. When no row has failed, the
                            // 200th row also fills the second batch of 100, so this checkpoint
                            // comes right after that flush.
                            if (nSynced != 0 && nSynced % 200 == 0)
                                await SetAndSaveStateDataAsync("LastSyncDeletedProductsSupplier", syncDate.ToString(), exceptionEntityList).ConfigureAwait(true);
                        }
                        catch (Exception ex)
                        {
                            LogError(ex, "ImportDeletedProductsSupplierAsync");
                            _log.LogException(ex, "ImportDeletedProductsSupplierAsync");

                            // The vendor goes on the list with attempt count 0.
                            exceptionEntityList.Add(Tuple.Create(vendor.VEND_NO, 0));
                        }
                    }
                }
                while (primaryVendors != null && primaryVendors.Any());

                // Sends the last partial batch, which holds fewer than 100 changes.
                if (supplierChanges.Any())
                    await SaveChangesAsync(supplierChanges).ConfigureAwait(true);

                // The list returned by ProcessFailedEntitiesAsnyc is the one saved with the marker
                // below.
                if (exceptionEntityList.Any())
                    exceptionEntityList = await ProcessFailedEntitiesAsnyc("LastSyncDeletedProductsSupplier", exceptionEntityList).ConfigureAwait(true);

                var msgs = string.Format("******** Deleted ProductsSupplier imported Count = {0} ", nSynced);
                _reportLine.Add(new lorlaVel.Connectors.ReportLine() { Message = msgs });
                _log.LogInfo(msgs);
                // The marker is stored as DateTime text in the current culture's format.
                _lastSyncDeletedProductsSupplier = syncDate.ToString();
                await SetAndSaveStateDataAsync("LastSyncDeletedProductsSupplier", _lastSyncDeletedProductsSupplier, exceptionEntityList).ConfigureAwait(true);
                return _lastSyncDeletedProductsSupplier;

            }
            catch (Exception ex)
            {
                // Neither the marker nor the exception list is saved on this path.
                LogError(ex, "ImportDeletedProductsSupplierAsync");
                _log.LogException(ex, "ImportDeletedProductsSupplierAsync");
                return _lastSyncDeletedProductsSupplier;
            }
        }

        /// <summary>
        /// Maps a vendor row onto a Supplier. VEND_NO fills both Code and ExternalId, and ZIP_COD
        /// fills both Zip and PostalCode.
        /// </summary>
        private Supplier LoadProductSupplier(PrimaryVendor primaryVendor)
        {
            var productSupplier = new Supplier
            {
                Code = primaryVendor.VEND_NO,
                ExternalId = primaryVendor.VEND_NO,
                Address1 = primaryVendor.ADRS_1,
                Address2 = primaryVendor.ADRS_2,
                City = primaryVendor.CITY,
                State = primaryVendor.STATE,
                Country = primaryVendor.CNTRY,
                Zip = primaryVendor.ZIP_COD,
                PostalCode = primaryVendor.ZIP_COD,
                Name = primaryVendor.NAM
            };

            return productSupplier;
        }

        #endregion

        #region Import ReasonCode   
        /// <summary>
        /// Import reasonCode from NCR
        /// </summary>
        /// <returns></returns>
        public async Task<string> ImportReasonCodeAsync()
        {
            // Follows the same paging, batching, checkpoint and marker pattern as the supplier
            // deletions. Here each row becomes a Modified change built by LoadReasonCode.
            int rowCount = 0;
            var nSynced = 0;
            var syncDate = GetDefaultSyncDate(_lastSyncReasonCodes);
            _reportLine.Add(new lorlaVel.Connectors.ReportLine() { Message = "** Importing ReasonCode from NCR CounterPoint **" });
            _log.LogInfo("###################### Importing ReasonCode from NCR CounterPoint ############################");

            try
            {
                var exceptionEntityList = GetExceptionEntityTupleList("LastSyncReasonCode");
                var reasonCodeDBHelper = new ReasonCodeDBHelper();
                var reasonCodeChanges = new List<EntityChange<ReasonCode>>();

                List<DataSyncService.Model.ReasonCode> reasonCodes;
                do
                {
                    reasonCodes = reasonCodeDBHelper.GetReasonCodes(_lastSyncReasonCodes, rowCount);
                    var msg = string.Format(" *** Get NCR CounterPoint ReasonCode Count = {0}", reasonCodes.Count);
                    rowCount = rowCount + reasonCodes.Count;
                    _reportLine.Add(new lorlaVel.Connectors.ReportLine() { Message = msg });
                    foreach (var reasonCode in reasonCodes)
                    {
                        try
                        {
                            reasonCodeChanges.Add(new EntityChange<ReasonCode>
                            {
                                Entity = LoadReasonCode(reasonCode),
                                ChangeType = EntityChangeType.Modified
                            });
                            nSynced++;

                            if (!string.IsNullOrWhiteSpace(reasonCode.LST_MAINT_DT))
                            {
                                DateTime lastMaintDT;
                                DateTime.TryParse(reasonCode.LST_MAINT_DT, out lastMaintDT);

                                if (string.IsNullOrWhiteSpace(_lastSyncReasonCodes) || lastMaintDT > syncDate)
                                    syncDate = lastMaintDT;
                            }

                            if (reasonCodeChanges.Count >= 100)
                            {
                                await SaveChangesAsync(reasonCodeChanges).ConfigureAwait(true);
                                reasonCodeChanges.Clear();
                            }

                            if (nSynced != 0 && nSynced % 200 == 0)
                                await SetAndSaveStateDataAsync("LastSyncReasonCode", syncDate.ToString(), exceptionEntityList).ConfigureAwait(true);
                        }
                        catch (Exception ex)
                        {
                            // Failures are logged with REAS_COD, and that code is then queued with
                            // attempt count 0.
                            LogError(ex, "ImportReasonCodeAsync - Unable to import ReasonCode Code: " + reasonCode.REAS_COD);
                            _log.LogException(ex, "ImportReasonCodeAsync - Unable to import ReasonCode Code: " + reasonCode.REAS_COD);

                            exceptionEntityList.Add(new Tuple<string, int>(reasonCode.REAS_COD, 0));
                        }
                    }
                }
                while (reasonCodes != null && reasonCodes.Any());

                if (reasonCodeChanges.Any())
                    await SaveChangesAsync(reasonCodeChanges).ConfigureAwait(true);

                if (exceptionEntityList.Any())
                    exceptionEntityList = await ProcessFailedEntitiesAsnyc("LastSyncReasonCode", exceptionEntityList).ConfigureAwait(true);

                var msgs = string.Format("******** ReasonCode imported Count = {0} ", nSynced);
                _reportLine.Add(new lorlaVel.Connectors.ReportLine() { Message = msgs });
                _log.LogInfo(msgs);
                // The flag is set to true only after the whole import finishes. The outer catch
                // sets it to false.
                _isImportReasonCodeSync = true;
                _lastSyncReasonCodes = syncDate.ToString();
                await SetAndSaveStateDataAsync("LastSyncReasonCode", _lastSyncReasonCodes, exceptionEntityList).ConfigureAwait(true);
                return _lastSyncReasonCodes;

            }
            catch (Exception ex)
            {
                _isImportReasonCodeSync = false;
                LogError(ex, "ImportReasonCodeAsync");
                _log.LogException(ex, "ImportReasonCodeAsync");
                return _lastSyncReasonCodes;
            }
        }

        /// <summary>
        /// Re-Import ReasonCode if has failed to import
        /// </summary>
        /// <param name="exceptionEntityList"></param>
        /// <returns></returns>
        private async Task<IList<Tuple<string, int>>> ImportReasonCodeExceptionsAsync(IList<Tuple<string, int>> exceptionEntityList, bool reasonCodeDeletes = false)
        {
            // if list is empty, no need to execute query
            if (!exceptionEntityList.Any())
                return exceptionEntityList;

            // Get the Deleted Reason Code
            if (reasonCodeDeletes)
            {
                // Re-fetches the deleted rows only for the codes in the list.
                var deletedReasonCode = new ReasonCodeDBHelper();
                // Builds an IN list with single quotes doubled. For example, codes R1 and O'K give
                // REAS_COD IN ('R1','O''K').
                var whereClause = string.Format("REAS_COD IN ({0})", string.Join(",", exceptionEntityList.Select(x => "'" + x.Item1.Replace("'", "''") + "'")));
                // Calls the helper with no marker and offset 0, so the where clause picks the
                // rows.
                var reasonCodes = deletedReasonCode.GetDeletedReasonCodes(null, 0, whereClause);
                var deletedReasonCodeChanges = new List<EntityChange<ReasonCode>>();

                foreach (var reasonCode in reasonCodes)
                {
                    (int, int) result;

                    try
                    {
                        // A deletion carries only the code.
                        deletedReasonCodeChanges.Add(new EntityChange<ReasonCode>
                        {
                            Entity = new ReasonCode { Code = reasonCode.REAS_COD },
                            ChangeType = EntityChangeType.Deleted
                        });

                        if (deletedReasonCodeChanges.Count >= 100)
                        {
                            // Each saved batch and its result go to ClearExceptionsFromListAsync,
                            // and the list it returns replaces the current one. Codes the query
                            // did not return are never in a batch, so they stay in the list.
                            result = await SaveChangesAsync(deletedReasonCodeChanges).ConfigureAwait(true);
                            exceptionEntityList = await ClearExceptionsFromListAsync(exceptionEntityList, deletedReasonCodeChanges, result).ConfigureAwait(true);
                            deletedReasonCodeChanges.Clear();
                        }
                    }
                    catch (Exception ex)
                    {
                        // A row that fails here is only logged. Its entry stays in the list as it
                        // was, with no attempt count added.
                        LogError(ex, "ImportDeletedReasonCodeAsync - Unable to import ReasonCode Code: " + reasonCode.REAS_COD);
                        _log.LogException(ex, "ImportDeletedReasonCodeAsync - Unable to import ReasonCode Code: " + reasonCode.REAS_COD);
                    }
                }

                if (deletedReasonCodeChanges.Any())
                {
                    // Sends the last partial batch and updates the list the same way.
                    var result = await SaveChangesAsync(deletedReasonCodeChanges).ConfigureAwait(true);
                    exceptionEntityList = await ClearExceptionsFromListAsync(exceptionEntityList, deletedReasonCodeChanges, result).ConfigureAwait(true);
                }
            }
            else
            {
                // Get the ReasonCode
                var helper = new ReasonCodeDBHelper();
                // Uses the same quoted IN filter, this time on the live reason codes.
                var whereClause = string.Format("REAS_COD IN ({0})", string.Join(",", exceptionEntityList.Select(x => "'" + x.Item1.Replace("'", "''") + "'")));
                // Uses the same call shape as the deleted branch: no marker, offset 0, and the
                // code filter.
                var reasonCodes = helper.GetReasonCodes(null, 0, whereClause);
                var reasonCodeChanges = new List<EntityChange<ReasonCode>>();

                foreach (var reasonCode in reasonCodes)
                {
                    (int, int) result;

                    try
                    {
                        // Builds a Modified change with LoadReasonCode, just as the main import
                        // does.
                        reasonCodeChanges.Add(new EntityChange<ReasonCode>
                        {
                            Entity = LoadReasonCode(reasonCode),
                            ChangeType = EntityChangeType.Modified
                        });

                        if (reasonCodeChanges.Count >= 100)
                        {
                            // After each save, the batch is passed with its result so the list can
                            // be trimmed.
                            result = await SaveChangesAsync(reasonCodeChanges).ConfigureAwait(true);
                            exceptionEntityList = await ClearExceptionsFromListAsync(exceptionEntityList, reasonCodeChanges, result).ConfigureAwait(true);
                            reasonCodeChanges.Clear();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures are logged, and the entry stays in the list unchanged.
                        LogError(ex, "ImportReasonCodeAsync - Unable to import ReasonCode Code: " + reasonCode.REAS_COD);
                        _log.LogException(ex, "ImportReasonCodeAsync - Unable to import ReasonCode Code: " + reasonCode.REAS_COD);
                    }
                }

                if (reasonCodeChanges.Any())
                {
                    var result = await SaveChangesAsync(reasonCodeChanges).ConfigureAwait(true);
                    exceptionEntityList = await ClearExceptionsFromListAsync(exceptionEntityList, reasonCodeChanges, result).ConfigureAwait(true);
                }
            }

            // Returns the list as trimmed by the saves. Failed or unmatched codes are still in it.
            return exceptionEntityList;
        }

        /// <summary>
        /// Sets only Code from REAS_COD and Name from DESCR on the lorlaVel reason code.
        /// </summary>
        private ReasonCode LoadReasonCode(DataSyncService.Model.ReasonCode reasonCode)
        {
            var gridReasonCode = new ReasonCode
            {
                Code = reasonCode.REAS_COD,
                Name = reasonCode.DESCR,
            };

            return gridReasonCode;
        }

        /// <summary>
        /// Import Deleted reasonCode from NCR
        /// </summary>
        /// <returns></returns>
        public async Task<string> ImportDeletedReasonCodeAsync()
        {
            // Uses the same pattern as the supplier deletions, with Deleted changes that carry
            // only REAS_COD. It does not touch _isImportReasonCodeSync.
            var nSynced = 0;
            var rowCount = 0;
            var syncDate = GetDefaultSyncDate(_lastSyncDeletedReasonCodes);
            _reportLine.Add(new lorlaVel.Connectors.ReportLine() { Message = "** Importing Deleted ReasonCode from NCR CounterPoint **" });
            _log.LogInfo("###################### Importing Deleted ReasonCode from NCR CounterPoint ############################");

            try
            {
                var exceptionEntityList = GetExceptionEntityTupleList("LastSyncDeletedReasonCode");
                var reasonCodeDBHelper = new ReasonCodeDBHelper();
                var deletedReasonCodeChanges = new List<EntityChange<ReasonCode>>();

                List<DataSyncService.Model.ReasonCode> reasonCodes;
                do
                {
                    // Pages through deleted rows from the unchanged marker field, so the offset
                    // stays consistent across passes.
                    reasonCodes = reasonCodeDBHelper.GetDeletedReasonCodes(_lastSyncDeletedReasonCodes, rowCount);
                    var msg = string.Format(" *** Get NCR CounterPoint Deleted ReasonCode Count = {0}", reasonCodes.Count);
                    rowCount = rowCount + reasonCodes.Count;
                    _reportLine.Add(new lorlaVel.Connectors.ReportLine() { Message = msg });
                    foreach (var reasonCode in reasonCodes)
                    {
                        try
                        {
                            deletedReasonCodeChanges.Add(new EntityChange<ReasonCode>
                            {
                                Entity = new ReasonCode { Code = reasonCode.REAS_COD },
                                ChangeType = EntityChangeType.Deleted
                            });
                            nSynced++;

                            if (!string.IsNullOrWhiteSpace(reasonCode.LST_MAINT_DT))
                            {
                                DateTime lastMaintDT;
                                DateTime.TryParse(reasonCode.LST_MAINT_DT, out lastMaintDT);

                                // With a blank marker the last row read sets syncDate. Otherwise
                                // only a later maintenance date moves it forward.
                                if (string.IsNullOrWhiteSpace(_lastSyncDeletedReasonCodes) || lastMaintDT > syncDate)
                                    syncDate = lastMaintDT;
                            }

                            if (deletedReasonCodeChanges.Count >= 100)
                            {
                                await SaveChangesAsync(deletedReasonCodeChanges).ConfigureAwait(true);
                                deletedReasonCodeChanges.Clear();
                            }

                            // Checkpoints the date so far together with the current exception
                            // list.
                            if (nSynced != 0 && nSynced % 200 == 0)
                                await SetAndSaveStateDataAsync("LastSyncDeletedReasonCode", syncDate.ToString(), exceptionEntityList).ConfigureAwait(true);
                        }
                        catch (Exception ex)
                        {
                            LogError(ex, "ImportDeletedReasonCodeAsync - Unable to import ReasonCode Code: " + reasonCode.REAS_COD);
                            _log.LogException(ex, "ImportDeletedReasonCodeAsync - Unable to import ReasonCode Code: " + reasonCode.REAS_COD);

                            // Queues the failed code with attempt count 0 so it can be retried
                            // later.
                            exceptionEntityList.Add(new Tuple<string, int>(reasonCode.REAS_COD, 0));
                        }
                    }
                }
                while (reasonCodes != null && reasonCodes.Any());

                if (deletedReasonCodeChanges.Any())
                    await SaveChangesAsync(deletedReasonCodeChanges).ConfigureAwait(true);

                if (exceptionEntityList.Any())
                    exceptionEntityList = await ProcessFailedEntitiesAsnyc("LastSyncDeletedReasonCode", exceptionEntityList);

                var msgs = string.Format("******** Deleted ReasonCode imported Count = {0} ", nSynced);
                _reportLine.Add(new lorlaVel.Connectors.ReportLine() { Message = msgs });
                _log.LogInfo(msgs);
                // The new marker is kept in the field and saved, so the next run starts from it.
                _lastSyncDeletedReasonCodes = syncDate.ToString();
                await SetAndSaveStateDataAsync("LastSyncDeletedReasonCode", _lastSyncDeletedReasonCodes, exceptionEntityList).ConfigureAwait(true);
                return _lastSyncDeletedReasonCodes;

            }
            catch (Exception ex)
            {
                LogError(ex, "ImportDeletedReasonCodeAsync");
                _log.LogException(ex, "ImportDeletedReasonCodeAsync");
                return _lastSyncDeletedReasonCodes;
            }
        }

        /// <summary>
        /// The first flag equal to "Y" wins, checked in this order: return, price change, tax
        /// override, void. For example, VAL_RET "N" with VAL_PRC_CHNG "Y" gives Markdown, and both
        /// "Y" gives Refund. The check is case-sensitive, so "y" falls through to Other.
        /// </summary>
        private ReasonCodeType GetReasonCodeType(DataSyncService.Model.ReasonCode reasonCode)
        {
            if (!string.IsNullOrWhiteSpace(reasonCode.VAL_RET) && reasonCode.VAL_RET.Equals("Y"))
            {
                return ReasonCodeType.Refund;
            }
            else if (!string.IsNullOrWhiteSpace(reasonCode.VAL_PRC_CHNG) && reasonCode.VAL_PRC_CHNG.Equals("Y"))
            {
                return ReasonCodeType.Markdown;
            }
            else if (!string.IsNullOrWhiteSpace(reasonCode.VAL_TKT_TAX_OVRD) && reasonCode.VAL_TKT_TAX_OVRD.Equals("Y"))
            {
                return ReasonCodeType.TaxOverride;
            }
            else if (!string.IsNullOrWhiteSpace(reasonCode.VAL_VOID_COMP_TKT) && reasonCode.VAL_VOID_COMP_TKT.Equals("Y"))
            {
                return ReasonCodeType.Void;
            }
            else
            {
                return ReasonCodeType.Other;
            }
        }

        #endregion

        #region Order   

        /// <summary>
        /// Builds a new HttpClient for one NCR resource path, and the caller owns it. Any exception
        /// is logged and null is returned, so callers must check for null.
        /// </summary>
        private HttpClient GetNCRClient(string ncrType)
        {
            try
            {
                var client = new HttpClient();
                string apiUrl = string.Empty;
                if (_configuration.NCR_API_URL.StartsWith("http", StringComparison.CurrentCultureIgnoreCase))
                {
                    apiUrl = _configuration.NCR_API_URL + "/" + ncrType;
                }
                else
                {
                    apiUrl = "https://" + _configuration.NCR_API_URL + "/" + ncrType;
                }
                client.BaseAddress = new Uri(apiUrl);
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // Basic authentication uses the ASCII bytes of "user:password" in Base64. The API
                // key goes in its own header.
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic",
                    Convert.ToBase64String(Encoding.ASCII.GetBytes($"{_configuration.NCR_USER_ID}:{_configuration.NCR_PASSWORD}")));
                client.DefaultRequestHeaders.Add("APIKey", _configuration.NCR_Apikey);
                return client;
            }
            catch (Exception ex)
            {
                LogError(ex, "GetNCRClient");
                _log.LogException(ex, "GetNCRClient");
                return null;
            }
        }

        #endregion

        #region Remote Commands

        /// <summary>
        /// Fetches the pending remote commands, runs each one through POSDBHelper, and reports
        /// every command that succeeded, with its Results, in one save call.
        /// </summary>
        public async Task ProcessRemoteCommandsAsync()
        {
            try
            {
                var remoteCommands = await _gridService.RemoteCommandResource.GetRemoteCommandsAsync().ConfigureAwait(true);
                var processedRemoteCommands = new List<RemoteCommand>();

                // A null reply is treated as no commands.
                foreach (var remoteCommand in remoteCommands ?? Enumerable.Empty<RemoteCommand>())
                {
                    try
                    {
                        // Each command gets its own POSDBHelper.
                        var dbHelper = new POSDBHelper();
                        var results = dbHelper.ProcessRemoteCommand(remoteCommand.Command);
                        remoteCommand.Results = results;
                        processedRemoteCommands.Add(remoteCommand);
                    }
                    catch (Exception ex)
                    {
                        // A failed command is logged and left out of the results that are sent
                        // back.
                        _logger.LogErrorEx(ex, $"Unable to process a RemoteCommand. CommandId:{remoteCommand.CommandId}");
                    }
                }

                // The save is sent even when no command succeeded, with an empty list.
                var command = new SaveRemoteCommandResultsCommand
                {
                    ProcessedRemoteCommands = processedRemoteCommands
                };

                await _gridService.RemoteCommandResource.SaveRemoteCommandResultsAsync(command).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                // A failure to fetch or save is logged and not rethrown.
                _logger.LogErrorEx(ex, $"ProcessRemoteCommands");
            }
        }

        #endregion
    }
}
