/*
 * Runs one integration batch against the grid service and keeps the per-entity sync markers that
 * the batch carries between runs. DoDataSyncAsync resolves service URLs for the configured login
 * domain, opens a batch, loads the last-sync strings from the batch's custom state, runs any
 * pending remote commands and the main sync, then closes the batch with a result derived from
 * fifteen per-entity flags. ProcessFailedEntitiesAsnyc routes a state key to a retry routine. Each
 * retry routine re-queries the provider for the listed failed entities using the matching marker,
 * maps them, and returns a refreshed exception list. DoDataSyncAsync sets the markers, grid
 * service and batch uid, so it has to run before any retry routine can use them.
 */
using lorlaVel;
using lorlaVel.Connectors;
using lorlaVel.Connectors.Grid;
using DataSyncService.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DataSyncService.Helper
{
    public partial class NCRDataSyncHelper
    {
        /// <summary>
        /// Access key from configuration, passed to the GridService constructor and to log
        /// submission; it also appears in the error message when the grid service is missing.
        /// </summary>
        private string _apiAccessKey;
        private string _loginDomain;
        private string _customDomainUrl;
        /// <summary>
        /// Created only after service URLs resolve; while it is null, the finally block of
        /// DoDataSyncAsync does not try to close a batch.
        /// </summary>
        private GridService _gridService;
        /// <summary>
        /// Stays Guid.Empty until a batch profile is returned, and the finally block closes a batch
        /// only when this is non-empty.
        /// </summary>
        private Guid _batchProfileUid;
        /// <summary>
        /// Custom state that the batch profile carries; whatever it holds at close time is sent
        /// back as CustomStateData, so it is how markers survive from one run to the next.
        /// </summary>
        private IDictionary<string, object> _stateDictionary;
        /// <summary>
        /// Last-sync markers loaded by GetCustomStateData; each stays null when its key is missing
        /// or holds null, and each is passed as the starting point of the matching provider query
        /// in the retry routines.
        /// </summary>
        private string _lastSyncSalesTransaction;
        private string _lastSyncProductVariant;
        private string _lastSyncIsVariantProducts;
        private string _lastSyncDeleteIsVariantTypeProducts;
        private string _lastSyncDepartment;
        private string _lastSyncDeletedDepartment;
        private string _lastSyncCategory;
        private string _lastSyncDeletedCategory;
        private string _lastSyncProductMatrix;
        private string _lastSyncCustomer;
        private string _lastSyncDeletedCustomer;
        private string _lastSyncProduct;
        private string _lastSyncSOHAllocated;
        private string _lastSyncShippingAddress;
        private string _lastSyncProductsSupplier;
        private string _lastSyncDeletedProductsSupplier;
        private string _lastSyncReasonCodes;
        private string _lastSyncDeletedReasonCodes;
        private string _lastSyncDeletedProducts;
        private string _lastSyncDeletedProductMatrix;

        /// <summary>
        /// Passed unchanged to every provider query in the retry routines below.
        /// </summary>
        private List<NCRLocation> _ncrLocations;
        private LoggingHelper _log;
        /// <summary>
        /// Accumulates report messages during the run; the finally block attaches the whole list as
        /// the lines of the report section.
        /// </summary>
        private List<ReportLine> _reportLine;
        /// <summary>
        /// Lower bound enforced by GetDefaultSyncDate; no returned sync date is earlier than this.
        /// </summary>
        private DateTime _defaultStartDate = new DateTime(1900, 1, 1);

        #region Config

        private ConfigurationHelper _configuration;
        private Logger _logger;
        private ServiceUrls _serviceUrls;
        /// <summary>
        /// All fifteen flags start true. DoDataSyncAsync reports Success only when all fifteen are
        /// still true and Failure when all fifteen are false. Any mix leaves the default
        /// CompletedWithErrors.
        /// </summary>
        private bool _isImportReasonCodeSync = true;
        private bool _isImportCustomersSync = true;
        private bool _isImportCategorySync = true;
        private bool _isImportDepartmentsSync = true;
        private bool _isImportShippingAddressSync = true;
        private bool _isExportShippingAddressSync = true;
        private bool _isExportSalesTransactionSync = true;
        private bool _isExportFulfillmentTransactionSync = true;
        private bool _isImportProductsSync = true;
        private bool _isImportProductVariantSync = true;
        private bool _isImportIsVariantProductsSync = true;
        private bool _isImportProductMatrixSync = true;
        private bool _isImportSalesTransactionSync = true;
        private bool _isImportInventoryTranSync = true;
        private bool _isImportProductsSupplierSync = true;
        #endregion

        /// <summary>
        /// Reads only the access key, login domain and domain URL from configuration and creates
        /// the logging objects; no network call happens until DoDataSyncAsync.
        /// </summary>
        public NCRDataSyncHelper()
        {
            _configuration = new ConfigurationHelper();
            _apiAccessKey = _configuration.ACCESS_KEY;
            _loginDomain = _configuration.LOGIN_DOMAIN;
            _customDomainUrl = _configuration.DOMAIN_URL;
            _reportLine = new List<ReportLine>();
            _logger = new Logger();
            _log = new LoggingHelper();
        }
        /// <summary>
        /// Opens, runs and closes one batch. Any exception is rethrown to the caller, but only
        /// after the finally block has tried to close the batch and submit the report.
        /// </summary>
        public async Task DoDataSyncAsync()
        {
            // Decides in the finally block whether the close command is sent as Complete or as
            // Failed.
            Exception syncException = null;
            // Default result for a mixed outcome; the flag checks below replace it only when all
            // flags agree.
            var batchResult = BatchResult.CompletedWithErrors;

            var reportSection = new ReportSection();
            ReportLogEvent logReport = null;
            try
            {
                // Clears the local log so the output of this run starts empty.
                _log.ClearLogs();
                // The start timestamp goes both into the report lines and into the local log.
                var dataSyncProcessStartTime = "--------------- *** Backoffice Connector('NCR Counterpoint') Data Sync Process Start DateTime - " + DateTime.Now.ToString() + " *** --------------";
                _reportLine.Add(new ReportLine { Message = dataSyncProcessStartTime });
                _log.LogInfo(dataSyncProcessStartTime);

                var startDataSyncMessage = string.Format("------------------------- Procesing NCR Counterpoint Data Sync Service for Client(LoginDomain) : {0} -----------------------", _loginDomain);
                _log.LogInfo(startDataSyncMessage);

                LogServiceVersion();

                // The finally block adds the report section to this object, so it has to exist
                // before any later step can throw.
                logReport = new ReportLogEvent { EventType = LogEventType.ServiceLog, ReportName = startDataSyncMessage, ReportTitle = "NCR Data Sync" };

                // Looks up the grid and logging endpoints for the login domain, with the
                // configured domain URL given to the lookup as well.
                _serviceUrls = await lorlaVelService.GetServiceUrlsAsync(_loginDomain, _customDomainUrl).ConfigureAwait(true);
                if (_serviceUrls != null)
                {
                    // The grid client needs the grid API URL and the access key; without resolved
                    // URLs no client is created.
                    _gridService = new GridService(_serviceUrls.GridApiUrl, _apiAccessKey);
                }
                // Picks the message by whichever piece is missing, logs it to both loggers, then
                // throws so the catch block marks the batch as Failure.
                if (_serviceUrls == null || _gridService == null)
                {
                    var message = _serviceUrls == null
                        ? string.Format(
                        "Unable to get service URLs from domain service. LoginDomain {0} - Domain Service Url {1}",
                        _loginDomain, _customDomainUrl)
                        : string.Format(
                            "Problem connecting the server using LoginDomain {0} - SessionKey{1}",
                            _loginDomain, _apiAccessKey);

                    _logger.LogError(message);
                    _log.LogInfo(message);

                    throw new Exception(message);
                }

                LogGridServiceCreationMsg();

                // Each start command gets a fresh Uid, and it reports the connector version and
                // the current machine name.
                var command = new StartIntegrationBatchCommand
                {
                    BatchTitle = string.Format("NCR Counterpoint Integration for Client(LoginDomain) {0}", _loginDomain),
                    Uid = Guid.NewGuid(),
                    ConnecterVersion = "NCR Counterpoint Backoffice Connector v" + GetVersion(),
                    ConnectorMachineName = Environment.MachineName
                };

                // A null profile means no batch uid was returned, so the throw below leads to a
                // finally block that has no batch to close.
                var batchProfile = await ProcessStartIntegrationBatch(command).ConfigureAwait(true);
                if (batchProfile == null)
                {
                    _logger.LogError(" No entity sync profiles defined.");
                    _log.LogInfo(" No entity sync profiles defined.");

                    throw new Exception(" No entity sync profiles defined.");
                }

                // The uid is stored first so that the finally block can still close this batch if
                // any later step throws.
                _batchProfileUid = batchProfile.BatchUid;
                // The as cast yields null when the custom state is missing or is not a
                // string-keyed dictionary. In that case an empty dictionary is used and every
                // marker keeps its current value.
                _stateDictionary = batchProfile.CustomStateData as IDictionary<string, object>;
                if (_stateDictionary != null)
                {
                    GetCustomStateData();
                }
                else
                {
                    _stateDictionary = new Dictionary<string, object>();
                }

                // A null PendingRemoteCommands is treated as false, so remote commands run only
                // when it is explicitly true.
                if (batchProfile.PendingRemoteCommands ?? false)
                {
                    await ProcessRemoteCommandsAsync().ConfigureAwait(true);
                }

                // The per-entity flags are read right after this call to decide the batch result.
                await DoDataSyncProcessAsync(batchProfile).ConfigureAwait(true);

                // Example: if only the reason-code flag is false, neither branch matches and the
                // result stays CompletedWithErrors.
                if (_isImportProductsSync && _isImportDepartmentsSync && _isImportCategorySync && _isImportCustomersSync && _isImportSalesTransactionSync && _isImportInventoryTranSync &&
                      _isImportProductVariantSync && _isImportIsVariantProductsSync && _isImportProductMatrixSync && _isImportShippingAddressSync && _isExportShippingAddressSync &&
                      _isImportProductsSupplierSync && _isImportReasonCodeSync && _isExportFulfillmentTransactionSync && _isExportSalesTransactionSync)
                    batchResult = BatchResult.Success;
                else if (!_isImportProductsSync && !_isImportDepartmentsSync && !_isImportCategorySync && !_isImportCustomersSync && !_isImportSalesTransactionSync && !_isImportInventoryTranSync &&
                      !_isImportProductVariantSync && !_isImportIsVariantProductsSync && !_isImportProductMatrixSync && !_isImportShippingAddressSync && !_isExportShippingAddressSync && !_isImportProductsSupplierSync &&
                      !_isImportReasonCodeSync && !_isExportFulfillmentTransactionSync && !_isExportSalesTransactionSync)
                    batchResult = BatchResult.Failure;
            }
            catch (Exception ex)
            {
                // Kept so the finally block can send Failed with the exception's message; the
                // batch result is forced to Failure whatever the flags say.
                syncException = ex;
                batchResult = BatchResult.Failure;
                LogError(ex, "DoDataSync");
                _log.LogException(ex, "DoDataSync");
                throw ex;
            }
            finally
            {
                // The end timestamp is added before the lines are attached to the section, so the
                // submitted report includes it.
                var dataSyncProcessEndTime = "----------------- *** Backoffice Connector('NCR Counterpoint') Data Sync Process End DateTime - " + DateTime.Now.ToString() + " *** ------------------";
                _reportLine.Add(new ReportLine { Message = dataSyncProcessEndTime });
                reportSection.Lines = _reportLine;
                logReport.Sections.Add(reportSection);
                // Default summary. It is replaced only when the batch closes without an exception,
                // so any exception path, or a run where no batch was opened, reports FAILED.
                var logReportMessage =
                         string.Format("Connector('NCR Counterpoint') Data Sync FAILED - BatchUid={0}", _batchProfileUid);

                // A close is sent only when a grid client exists and a batch uid was received.
                if (_gridService != null && _batchProfileUid != Guid.Empty)
                {
                    // When all fifteen flags are false, Failure is set here no matter how the try
                    // block ended.
                    if (!_isImportProductsSync && !_isImportProductVariantSync && !_isImportIsVariantProductsSync && !_isImportProductMatrixSync && !_isImportDepartmentsSync && !_isImportCategorySync && !_isImportCustomersSync && !_isImportSalesTransactionSync && !_isImportInventoryTranSync && !_isImportShippingAddressSync && !_isExportShippingAddressSync && !_isImportProductsSupplierSync && !_isImportReasonCodeSync && !_isExportFulfillmentTransactionSync && !_isExportSalesTransactionSync)
                        batchResult = BatchResult.Failure;
                    // The close command gets its own fresh Uid and points to the batch through
                    // BatchUid.
                    var command = new CloseIntegrationBatchCommand
                    {
                        Uid = Guid.NewGuid(),
                        BatchUid = _batchProfileUid,
                        Result = batchResult
                    };

                    // With no exception, the message follows the result. For example,
                    // CompletedWithErrors gives the "some errors" text, while the status is still
                    // Complete.
                    if (syncException == null)
                    {
                        command.BatchMessage = (batchResult == BatchResult.Failure) ? "Batch failed to complete. See logs for more details." : (batchResult == BatchResult.CompletedWithErrors) ? "Batch completed with some errors. See logs for more details." : "Batch completed successfully.";
                        command.Status = CommandStatus.Complete;
                        logReportMessage = string.Format("Connector('NCR Counterpoint') Data Sync: {0} - BatchUid={1}", command.Status, _batchProfileUid);
                    }
                    else
                    {
                        // On the exception path the status is Failed and the message carries the
                        // exception text, while the result is the Failure set in the catch block.
                        command.BatchMessage =
                            "Batch failed exception.  Ex=" + syncException.Message + ".  See logs for more details.";
                        command.Status = CommandStatus.Failed;
                    }

                    // Returns the state dictionary to the server, which is how the markers are
                    // kept for the next batch.
                    command.CustomStateData = _stateDictionary;
                    // Logs the serialized close request into the report before the request is
                    // sent, so the report shows exactly what was submitted.
                    LogCloseIntegrationBatchRequest(command);
                    await _gridService.CloseIntegrationBatchAsync(command).ConfigureAwait(true);
                }

                // Remote log submission needs the logging API URL from the resolved service URLs;
                // without them, output goes only to the local log.
                if (_serviceUrls != null)
                {
                    _logger.LogReport(logReport, logReportMessage);
                    _log.LogInfo("--------------------------------------------------------------------------------------------------------------");
                    _log.LogInfo(logReportMessage);
                    await _logger.SubmitLogsAsync(_serviceUrls.LoggingApiUrl, _apiAccessKey).ConfigureAwait(true);
                }
                _log.LogInfo("--------------------------------------------------------------------------------------------------------------");
                _log.LogInfo(dataSyncProcessEndTime);
                _log.LogInfo("--------------------------------------------------------------------------------------------------------------");
            }
        }

        /// <summary>
        /// Adds the close command as JSON to the report lines. Any exception during serialization
        /// or add is swallowed, so the batch close that follows still runs.
        /// </summary>
        private void LogCloseIntegrationBatchRequest(CloseIntegrationBatchCommand closeCommand)
        {
            try
            {
                _reportLine.Add(new ReportLine
                {
                    Message = "******** CloseIntegrationBatchAsync Request Data = " + JsonConvert.SerializeObject(closeCommand)
                });
            }
            catch
            {
            }
        }

        /// <summary>
        /// Copies each known key into its marker via ToString when the key exists with a non-null
        /// value; otherwise the field keeps its current value. Some keys differ from their field
        /// names, for example "LastSyncIsVariantProduct", "LastSyncReasonCode" and
        /// "LastSyncDeleteProduct", and they must match the keys used in
        /// ProcessFailedEntitiesAsnyc.
        /// </summary>
        private void GetCustomStateData()
        {
            if (_stateDictionary.ContainsKey("LastSyncCustomer") && _stateDictionary["LastSyncCustomer"] != null)
            {
                _lastSyncCustomer = _stateDictionary["LastSyncCustomer"].ToString();
            }

            if (_stateDictionary.ContainsKey("LastSyncDeletedCustomer") && _stateDictionary["LastSyncDeletedCustomer"] != null)
            {
                _lastSyncDeletedCustomer = _stateDictionary["LastSyncDeletedCustomer"].ToString();
            }

            if (_stateDictionary.ContainsKey("LastSyncSalesTransaction") && _stateDictionary["LastSyncSalesTransaction"] != null)
            {
                // Only this marker has a fallback: a blank or whitespace value becomes January 1
                // of the previous UTC year, for example year Y-1 when the current UTC year is Y.
                _lastSyncSalesTransaction = !string.IsNullOrWhiteSpace(_stateDictionary["LastSyncSalesTransaction"].ToString()) ? _stateDictionary["LastSyncSalesTransaction"].ToString() : GetStartOfLastYear();
            }

            if (_stateDictionary.ContainsKey("LastSyncProductMatrix") && _stateDictionary["LastSyncProductMatrix"] != null)
            {
                _lastSyncProductMatrix = _stateDictionary["LastSyncProductMatrix"].ToString();
            }

            if (_stateDictionary.ContainsKey("LastSyncProductVariant") && _stateDictionary["LastSyncProductVariant"] != null)
            {
                _lastSyncProductVariant = _stateDictionary["LastSyncProductVariant"].ToString();
            }

            // The key is singular while the field is plural; the key has to stay
            // "LastSyncIsVariantProduct" to match the routing case below.
            if (_stateDictionary.ContainsKey("LastSyncIsVariantProduct") && _stateDictionary["LastSyncIsVariantProduct"] != null)
            {
                _lastSyncIsVariantProducts = _stateDictionary["LastSyncIsVariantProduct"].ToString();
            }

            if (_stateDictionary.ContainsKey("LastSyncDepartment") && _stateDictionary["LastSyncDepartment"] != null)
            {
                _lastSyncDepartment = _stateDictionary["LastSyncDepartment"].ToString();
            }

            if (_stateDictionary.ContainsKey("LastSyncDeletedDepartment") && _stateDictionary["LastSyncDeletedDepartment"] != null)
            {
                _lastSyncDeletedDepartment = _stateDictionary["LastSyncDeletedDepartment"].ToString();
            }

            if (_stateDictionary.ContainsKey("LastSyncCategory") && _stateDictionary["LastSyncCategory"] != null)
            {
                _lastSyncCategory = _stateDictionary["LastSyncCategory"].ToString();
            }

            if (_stateDictionary.ContainsKey("LastSyncDeletedCategory") && _stateDictionary["LastSyncDeletedCategory"] != null)
            {
                _lastSyncDeletedCategory = _stateDictionary["LastSyncDeletedCategory"].ToString();
            }

            if (_stateDictionary.ContainsKey("LastSyncProduct") && _stateDictionary["LastSyncProduct"] != null)
            {
                _lastSyncProduct = _stateDictionary["LastSyncProduct"].ToString();
            }

            if (_stateDictionary.ContainsKey("LastSyncSOHAllocated") && _stateDictionary["LastSyncSOHAllocated"] != null)
            {
                _lastSyncSOHAllocated = _stateDictionary["LastSyncSOHAllocated"].ToString();
            }

            if (_stateDictionary.ContainsKey("LastSyncShippingAddress") && _stateDictionary["LastSyncShippingAddress"] != null)
            {
                _lastSyncShippingAddress = _stateDictionary["LastSyncShippingAddress"].ToString();
            }

            if (_stateDictionary.ContainsKey("LastSyncProductsSupplier") && _stateDictionary["LastSyncProductsSupplier"] != null)
            {
                _lastSyncProductsSupplier = _stateDictionary["LastSyncProductsSupplier"].ToString();
            }

            if (_stateDictionary.ContainsKey("LastSyncDeletedProductsSupplier") && _stateDictionary["LastSyncDeletedProductsSupplier"] != null)
            {
                _lastSyncDeletedProductsSupplier = _stateDictionary["LastSyncDeletedProductsSupplier"].ToString();
            }
            // Reason-code keys are singular while the fields are plural.
            if (_stateDictionary.ContainsKey("LastSyncReasonCode") && _stateDictionary["LastSyncReasonCode"] != null)
            {
                _lastSyncReasonCodes = _stateDictionary["LastSyncReasonCode"].ToString();
            }

            if (_stateDictionary.ContainsKey("LastSyncDeletedReasonCode") && _stateDictionary["LastSyncDeletedReasonCode"] != null)
            {
                _lastSyncDeletedReasonCodes = _stateDictionary["LastSyncDeletedReasonCode"].ToString();
            }

            // Deleted-product keys use "Delete" rather than "Deleted", so they differ from the
            // field names and from the customer and department keys.
            if (_stateDictionary.ContainsKey("LastSyncDeleteProduct") && _stateDictionary["LastSyncDeleteProduct"] != null)
            {
                _lastSyncDeletedProducts = _stateDictionary["LastSyncDeleteProduct"].ToString();
            }

            if (_stateDictionary.ContainsKey("LastSyncDeleteProductMatrix") && _stateDictionary["LastSyncDeleteProductMatrix"] != null)
            {
                _lastSyncDeletedProductMatrix = _stateDictionary["LastSyncDeleteProductMatrix"].ToString();
            }

            if (_stateDictionary.ContainsKey("LastSyncDeleteIsVariantTypeProduct") && _stateDictionary["LastSyncDeleteIsVariantTypeProduct"] != null)
            {
                _lastSyncDeleteIsVariantTypeProducts = _stateDictionary["LastSyncDeleteIsVariantTypeProduct"].ToString();
            }
        }

        /// <summary>
        /// Takes the year from UtcNow and formats the result with DateTime.ToString(), so the text
        /// follows the current culture; GetDefaultSyncDate's Convert.ToDateTime parses with the
        /// same culture.
        /// </summary>
        private string GetStartOfLastYear()
        {
            return new DateTime(DateTime.UtcNow.Year - 1, 1, 1).ToString();
        }

        /// <summary>
        /// Routes by state-key string. Insert and delete variants of an entity share one routine
        /// and are told apart by a boolean. An unrecognised key returns the input list unchanged,
        /// so the caller sees the same failures again.
        /// </summary>
        private async Task<IList<Tuple<string, int>>> ProcessFailedEntitiesAsnyc(string entityConst,
            IList<Tuple<string, int>> exceptionEntityList)
        {
            switch (entityConst)
            {
                case "LastSyncReasonCode":
                    return await ImportReasonCodeExceptionsAsync(exceptionEntityList, false).ConfigureAwait(true);
                case "LastSyncDeletedReasonCode":
                    return await ImportReasonCodeExceptionsAsync(exceptionEntityList, true).ConfigureAwait(true);
                case "LastSyncShippingAddress":
                    return await ImportShippingAddressExceptionsAsync(exceptionEntityList).ConfigureAwait(true);
                case "LastSyncProductsSupplier":
                    return await ImportProductSupplierExceptionsAsync(exceptionEntityList).ConfigureAwait(true);
                case "LastSyncDeletedProductsSupplier":
                    return await ImportProductSupplierExceptionsAsync(exceptionEntityList, true).ConfigureAwait(true);
                case "LastSyncDepartment":
                    return await ImportDepartmentExceptionsAsync(exceptionEntityList).ConfigureAwait(true);
                case "LastSyncDeletedDepartment":
                    return await ImportDepartmentExceptionsAsync(exceptionEntityList, true).ConfigureAwait(true);
                case "LastSyncCategory":
                    return await ImportCategoryExceptionsAsync(exceptionEntityList).ConfigureAwait(true);
                case "LastSyncDeletedCategory":
                    return await ImportCategoryExceptionsAsync(exceptionEntityList, true).ConfigureAwait(true);
                case "LastSyncProductMatrix":
                    return await ImportProductMatrixExceptionsAsync(exceptionEntityList).ConfigureAwait(true);
                case "LastSyncDeleteProductMatrix":
                    return await ImportProductMatrixExceptionsAsync(exceptionEntityList, true).ConfigureAwait(true);
                case "LastSyncIsVariantProduct":
                    return await ImportIsVariantProductExceptionsAsync(exceptionEntityList).ConfigureAwait(true);
                case "LastSyncDeleteIsVariantTypeProduct":
                    return await ImportIsVariantTypeDeleteExceptionsAsync(exceptionEntityList).ConfigureAwait(true);
                case "LastSyncProductVariant":
                    return await ImportProductVariantExceptionsAsync(exceptionEntityList).ConfigureAwait(true);
                case "LastSyncSOHAllocated":
                    return await ImportSOHAllocatedExceptionsAsync(exceptionEntityList).ConfigureAwait(true);
                case "LastSyncCustomer":
                    return await ImportCustomerExceptionsAsync(exceptionEntityList).ConfigureAwait(true);
                case "LastSyncDeletedCustomer":
                    return await ImportCustomerExceptionsAsync(exceptionEntityList, true).ConfigureAwait(true);
                case "LastSyncProduct":
                    return await ImportProductExceptionsAsync(exceptionEntityList).ConfigureAwait(true);
                case "LastSyncDeleteProduct":
                    return await ImportProductExceptionsAsync(exceptionEntityList, true).ConfigureAwait(true);
                case "LastSyncSalesTransaction":
                    return await ImportSalesTransExceptionsAsync(exceptionEntityList).ConfigureAwait(true);
                default:
                    return exceptionEntityList;
            }
        }

        /// <summary>
        /// Follows the same pattern as the routines below: a null or empty provider result returns
        /// the input list, and otherwise the fetched rows are mapped and the exception list is
        /// reloaded for this key.
        /// </summary>
        private async Task<IList<Tuple<string, int>>> ImportIsVariantTypeDeleteExceptionsAsync(IList<Tuple<string, int>> exceptionEntityList)
        {
            var localItemIdResponse = await _ncrDataSyncProvider.GetDeleteIsVariantTypeProductAsync(exceptionEntityList, _lastSyncDeleteIsVariantTypeProducts, _ncrLocations).ConfigureAwait(true);
            if (localItemIdResponse != null && localItemIdResponse.Any())
            {
                // The false argument is passed through to the mapping call; the refreshed list is
                // read only after the mapping has finished.
                await GetAndMapIsVarinatTypeDeleteAsync(localItemIdResponse, false).ConfigureAwait(true);

                return await GetExceptionEntityListAsync(EntityConst.LastSyncDeleteIsVariantTypeProduct).ConfigureAwait(true);
            }
            return exceptionEntityList;
        }

        private async Task<IList<Tuple<string, int>>> ImportProductVariantExceptionsAsync(IList<Tuple<string, int>> exceptionEntityList)
        {
            // Uses the product-variant marker as the query start, and the failed entities narrow
            // the query.
            var localOverviewResponse = await _ncrDataSyncProvider.GetProductVariantAsync(exceptionEntityList, _lastSyncProductVariant, _ncrLocations).ConfigureAwait(true);
            if (localOverviewResponse != null && localOverviewResponse.Any())
            {
                await GetAndMapProductVariantAsync(localOverviewResponse).ConfigureAwait(true);

                return await GetExceptionEntityListAsync(EntityConst.LastSyncProductVariant).ConfigureAwait(true);
            }
            return exceptionEntityList;
        }

        private async Task<IList<Tuple<string, int>>> ImportIsVariantProductExceptionsAsync(IList<Tuple<string, int>> exceptionEntityList)
        {
            // Shares GetProductAsync with the regular product retry. Here the flag is true, and
            // the mapping call below uses (true, false), while the regular path uses the mapping
            // defaults.
            var localItemIdResponse = await _ncrDataSyncProvider.GetProductAsync(exceptionEntityList, _lastSyncIsVariantProducts, true, string.Empty, _ncrLocations).ConfigureAwait(true);
            if (localItemIdResponse != null && localItemIdResponse.Any())
            {
                await GetAndMapProductsAsync(localItemIdResponse, true, false).ConfigureAwait(true);

                return await GetExceptionEntityListAsync(EntityConst.LastSyncIsVariantProduct).ConfigureAwait(true);
            }
            return exceptionEntityList;
        }

        /// <summary>
        /// matrixDeletes picks both the provider call and the marker: GetDeleteProductMatrixAsync
        /// with the deleted-matrix marker, reported under "LastSyncDeleteProductMatrix".
        /// </summary>
        private async Task<IList<Tuple<string, int>>> ImportProductMatrixExceptionsAsync(IList<Tuple<string, int>> exceptionEntityList, bool matrixDeletes = false)
        {
            if (!matrixDeletes)
            {
                var localOverviewResponse = await _ncrDataSyncProvider.GetProductMatrixAsync(exceptionEntityList, _lastSyncProductMatrix, _ncrLocations).ConfigureAwait(true);
                if (localOverviewResponse != null && localOverviewResponse.Any())
                {
                    // The mapping result is not used; only the exception list reloaded afterwards
                    // is returned.
                    var lastSyncEntity = await GetAndMapProductMatricesAsync(localOverviewResponse).ConfigureAwait(true);
                    return await GetExceptionEntityListAsync(EntityConst.LastSyncProductMatrix).ConfigureAwait(true);
                }
                return exceptionEntityList;
            }
            else
            {
                var localOverviewIdResponse = await _ncrDataSyncProvider.GetDeleteProductMatrixAsync(exceptionEntityList, _lastSyncDeletedProductMatrix, _ncrLocations).ConfigureAwait(true);
                if (localOverviewIdResponse != null && localOverviewIdResponse.Any())
                {
                    var lastSyncEntity = await GetAndMapProductMatricesAsync(localOverviewIdResponse, true).ConfigureAwait(true);
                    return await GetExceptionEntityListAsync(EntityConst.LastSyncDeleteProductMatrix).ConfigureAwait(true);
                }
                return exceptionEntityList;
            }
        }

        private async Task<IList<Tuple<string, int>>> ImportCategoryExceptionsAsync(IList<Tuple<string, int>> exceptionEntityList, bool categoryDeletes = false)
        {
            if (!categoryDeletes)
            {
                // The take count comes from the fail count stored for this key. Categories,
                // deleted categories, suppliers, shipping addresses and deleted customers pass it
                // to the provider; the other routines do not.
                var getTake = GetExceptionFailCount(EntityConst.LastSyncCategory);
                var localCategoriesResponse = await _ncrDataSyncProvider.GetCategoriesAsync(exceptionEntityList, _lastSyncCategory, getTake, _ncrLocations).ConfigureAwait(true);
                if (localCategoriesResponse != null && localCategoriesResponse.Any())
                {
                    var lastSyncEntity = await GetAndMapCategoriesAsync(localCategoriesResponse).ConfigureAwait(true);
                    return await GetExceptionEntityListAsync(EntityConst.LastSyncCategory).ConfigureAwait(true);
                }
                return exceptionEntityList;
            }
            else
            {
                var getTake = GetExceptionFailCount(EntityConst.LastSyncDeletedCategory);
                // Deleted categories use their own marker and fail count, and they map with the
                // delete flag set.
                var localCategoriesResponse = await _ncrDataSyncProvider.GetDeleteCategoriesAsync(exceptionEntityList, _lastSyncDeletedCategory, getTake, _ncrLocations).ConfigureAwait(true);
                if (localCategoriesResponse != null && localCategoriesResponse.Any())
                {
                    var lastSyncEntity = await GetAndMapCategoriesAsync(localCategoriesResponse, true).ConfigureAwait(true);
                    return await GetExceptionEntityListAsync(EntityConst.LastSyncDeletedCategory).ConfigureAwait(true);
                }
                return exceptionEntityList;
            }
        }

        private async Task<IList<Tuple<string, int>>> ImportDepartmentExceptionsAsync(IList<Tuple<string, int>> exceptionEntityList, bool departmentDeletes = false)
        {
            if (!departmentDeletes)
            {
                // The department query takes no take count; only the marker and locations limit
                // it.
                var localDepartmentsResponse = await _ncrDataSyncProvider.GetDepartmentAsync(exceptionEntityList, _lastSyncDepartment, _ncrLocations).ConfigureAwait(true);
                if (localDepartmentsResponse != null && localDepartmentsResponse.Any())
                {
                    var lastSyncEntity = await GetAndMapDepartmentsAsync(localDepartmentsResponse).ConfigureAwait(true);
                    return await GetExceptionEntityListAsync(EntityConst.LastSyncDepartment).ConfigureAwait(true);
                }
                return exceptionEntityList;
            }
            else
            {
                // Deleted departments go through GetDeleteDepartmentAsync with the
                // deleted-department marker.
                var localItemIdResponse = await _ncrDataSyncProvider.GetDeleteDepartmentAsync(exceptionEntityList, _lastSyncDeletedDepartment, _ncrLocations).ConfigureAwait(true);
                if (localItemIdResponse != null && localItemIdResponse.Any())
                {
                    var lastSyncEntity = await GetAndMapDepartmentsAsync(localItemIdResponse, true).ConfigureAwait(true);
                    return await GetExceptionEntityListAsync(EntityConst.LastSyncDeletedDepartment).ConfigureAwait(true);
                }
                return exceptionEntityList;
            }
        }

        private async Task<IList<Tuple<string, int>>> ImportProductSupplierExceptionsAsync(IList<Tuple<string, int>> exceptionEntityList, bool supplierDeletes = false)
        {
            // Inserts and deletes both call GetProductsSupplierAsync. Only the key, the marker and
            // the flag passed to the mapping call differ between them.
            var getTake = GetExceptionFailCount(supplierDeletes ? EntityConst.LastSyncDeletedProductsSupplier : EntityConst.LastSyncProductsSupplier);
            var localSupplierResponse = await _ncrDataSyncProvider.GetProductsSupplierAsync(exceptionEntityList, supplierDeletes ? _lastSyncDeletedProductsSupplier : _lastSyncProductsSupplier, getTake, _ncrLocations).ConfigureAwait(true);
            if (localSupplierResponse != null && localSupplierResponse.Any())
            {
                var lastSyncEntity = await GetAndMapProductSupplierAsync(localSupplierResponse, supplierDeletes).ConfigureAwait(true);
                return await GetExceptionEntityListAsync(supplierDeletes ? EntityConst.LastSyncDeletedProductsSupplier : EntityConst.LastSyncProductsSupplier).ConfigureAwait(true);
            }
            return exceptionEntityList;
        }

        private async Task<IList<Tuple<string, int>>> ImportShippingAddressExceptionsAsync(IList<Tuple<string, int>> exceptionEntityList)
        {
            var getTake = GetExceptionFailCount(EntityConst.LastSyncShippingAddress);

            // The shipping-address query is limited by its stored fail count as well as by the
            // marker.
            var localShippingAddressResponse = await _ncrDataSyncProvider.GetShippingAddressAsync(exceptionEntityList, _lastSyncShippingAddress, getTake, _ncrLocations).ConfigureAwait(true);
            if (localShippingAddressResponse != null && localShippingAddressResponse.Any())
            {
                var lastSyncEntity = await GetAndMapShippingAddressAsync(localShippingAddressResponse).ConfigureAwait(true);
                return await GetExceptionEntityListAsync(EntityConst.LastSyncShippingAddress).ConfigureAwait(true);
            }
            return exceptionEntityList;
        }

        private async Task<IList<Tuple<string, int>>> ImportProductExceptionsAsync(IList<Tuple<string, int>> exceptionEntityList, bool productDeletes = false)
        {
            if (!productDeletes)
            {
                // The false flag marks the non-variant query, in contrast to the true flag in
                // ImportIsVariantProductExceptionsAsync.
                var localItemIdResponse = await _ncrDataSyncProvider.GetProductAsync(exceptionEntityList, _lastSyncProduct, false, string.Empty, _ncrLocations).ConfigureAwait(true);
                if (localItemIdResponse != null && localItemIdResponse.Any())
                {
                    await GetAndMapProductsAsync(localItemIdResponse).ConfigureAwait(true);

                    return await GetExceptionEntityListAsync(EntityConst.LastSyncProduct).ConfigureAwait(true);
                }
                return exceptionEntityList;
            }
            else
            {
                var localItemIdResponse = await _ncrDataSyncProvider.GetDeleteProductAsync(exceptionEntityList, _lastSyncDeletedProducts, _ncrLocations).ConfigureAwait(true);
                if (localItemIdResponse != null && localItemIdResponse.Any())
                {
                    // The mapping flags (false, true) route the rows to the delete handling.
                    await GetAndMapProductsAsync(localItemIdResponse, false, true).ConfigureAwait(true);

                    return await GetExceptionEntityListAsync(EntityConst.LastSyncDeleteProduct).ConfigureAwait(true);
                }
                return exceptionEntityList;
            }
        }

        private async Task<IList<Tuple<string, int>>> ImportCustomerExceptionsAsync(IList<Tuple<string, int>> exceptionEntityList, bool deletedCustomers = false)
        {
            if (!deletedCustomers)
            {
                // Regular customers are queried without a take count; only deleted customers use
                // one.
                var localCustomersResponse = await _ncrDataSyncProvider.GetCustomersAsync(exceptionEntityList, _lastSyncCustomer, _ncrLocations).ConfigureAwait(true);
                if (localCustomersResponse != null && localCustomersResponse.Any())
                {
                    var lastSyncEntity = await GetAndMapCustomersAsync(localCustomersResponse).ConfigureAwait(true);
                    return await GetExceptionEntityListAsync(EntityConst.LastSyncCustomer).ConfigureAwait(true);
                }
                return exceptionEntityList;
            }
            else
            {
                // Fail count for deleted customers, used as the take for GetDeleteCustomersAsync.
                var getTake = GetExceptionFailCount(EntityConst.LastSyncDeletedCustomer);
                var localCustomersResponse = await _ncrDataSyncProvider.GetDeleteCustomersAsync(exceptionEntityList, _lastSyncDeletedCustomer, getTake, _ncrLocations).ConfigureAwait(true);
                if (localCustomersResponse != null && localCustomersResponse.Any())
                {
                    var lastSyncEntity = await GetAndMapCustomersAsync(localCustomersResponse, true).ConfigureAwait(true);
                    return await GetExceptionEntityListAsync(EntityConst.LastSyncDeletedCustomer).ConfigureAwait(true);
                }
                return exceptionEntityList;
            }
        }

        private async Task<IList<Tuple<string, int>>> ImportSOHAllocatedExceptionsAsync(IList<Tuple<string, int>> exceptionEntityList)
        {
            // Stock-on-hand rows are queried with the SOH marker, and the mapped result is not
            // used.
            var localProductsSOHResponse = await _ncrDataSyncProvider.GetProductsSOHAllocatedAsync(exceptionEntityList, _lastSyncSOHAllocated, _ncrLocations).ConfigureAwait(true);
            if (localProductsSOHResponse != null && localProductsSOHResponse.Any())
            {
                var lastSyncEntity = await GetAndMapProductsSOHAsync(localProductsSOHResponse).ConfigureAwait(true);
                return await GetExceptionEntityListAsync(EntityConst.LastSyncSOHAllocated).ConfigureAwait(true);
            }
            return exceptionEntityList;
        }

        /// <summary>
        /// A null or blank marker is treated as the 1900 default, and a parsed value earlier than
        /// _defaultStartDate is raised to it. Convert.ToDateTime throws FormatException for text it
        /// cannot parse, so a malformed stored marker reaches the caller as an exception.
        /// </summary>
        private DateTime GetDefaultSyncDate(string lastSyncDate)
        {
            var lastSyncDateTime = Convert.ToDateTime(!string.IsNullOrWhiteSpace(lastSyncDate) ? lastSyncDate : "1900-01-01");
            return lastSyncDateTime > _defaultStartDate ? lastSyncDateTime : _defaultStartDate;
        }
    }
}
