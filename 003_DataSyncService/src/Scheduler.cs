/*
 * Windows service driven by a one-minute timer. Each tick clears logs from an earlier day, reloads
 * configuration once an hour, and checks in with the Grid service. The check-in yields both a
 * sync-now answer and a connector-status flag. If the status is OK, pending carts are submitted.
 * If sync-now is true, the Counterpoint backoffice sync runs. Logs are uploaded at the end of the
 * tick. Service URLs, the GridService and the cart helper are created once and then reused.
 * Volatile flags make a tick that overlaps a long-running one skip that work instead of starting
 * it twice.
 */
using lorlaVel.Connectors;
using lorlaVel.Connectors.Grid;
using lorlaVel.Connectors.Grid.ServiceIntegration;
using lorlaVel.ConnectorFramework;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Mime;
using System.Reflection;
using System.Security;
using System.ServiceProcess;
using System.Threading.Tasks;
using System.Timers;
using DataSyncService.ConnectorFramework;
using DataSyncService.Helper;
using DataSyncService.Helper.SubmitCart;
using SubmitCartHelper = DataSyncService.Helper.SubmitCart.SubmitCartHelper;

namespace DataSyncService
{
    public class Scheduler : ServiceBase
    {
        /// <summary>
        /// Not readonly in spirit: Initialize is called on it again every hour, so its property
        /// values can change between ticks.
        /// </summary>
        private ConfigurationHelper _configurationHelper = new ConfigurationHelper();
        /// <summary>
        /// Receives errors through LogErrorEx. SubmitLogsAsync uploads from this logger.
        /// </summary>
        private readonly Logger _logger = new Logger();
        private readonly LoggingHelper _log = new LoggingHelper();
        /// <summary>
        /// A single static client is shared by the service-URL lookup and by the GridService.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient();
        private GridService _gridService;
        private System.Timers.Timer _schedulerTimer;
        /// <summary>
        /// Milliseconds. The first tick fires one interval after the timer is enabled, not straight
        /// away.
        /// </summary>
        private const int _schedulerTimerInterval = 60000; // 1 mins
        private ServiceUrls _serviceUrls;
        /// <summary>
        /// These flags are read and written from timer callbacks, which System.Timers.Timer raises
        /// on thread-pool threads, so they are volatile.
        /// </summary>
        private volatile bool _isServiceRunning;
        private volatile bool _isCartSubmitRunning;
        /// <summary>
        /// Set only by ConnectorCheckinAsync. It gates cart submission and the health checks made
        /// during submission.
        /// </summary>
        private volatile bool _isConnectorStatusOk;
        private int _syncCount;
        private SubmitCartHelper _submitCartHelper;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// MinValue forces a configuration refresh on the very first tick.
        /// </summary>
        private DateTime _lastConfigRefresh = DateTime.MinValue;

        public Scheduler()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs the service outside the service control manager. Sleep(-1) waits forever, so the
        /// timer keeps firing in the debug process.
        /// </summary>
        public void OnDebug()
        {
            OnStart(null);
            System.Threading.Thread.Sleep(-1);
        }

        private static void SetupResolver()
        {
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomainOnAssemblyResolve;
        }

        /// <summary>
        /// Answers any request for an assembly whose name starts with Newtonsoft.Json with the
        /// Json.NET assembly already loaded, whatever version was asked for. Returning null leaves
        /// every other request to the normal resolution failure.
        /// </summary>
        private static Assembly CurrentDomainOnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            if (args.Name.StartsWith("Newtonsoft.Json"))
            {
                return typeof(JsonSerializer).Assembly;
            }
            return null;
        }

        /// <summary>
        /// Retrieves the version number from the assembly information.
        /// </summary>
        /// <returns>The version number as a string.</returns>
        public string GetVersion()
        {
            // Returns an empty string if the version is missing or cannot be read. The error is
            // logged, not thrown.
            try
            {
                var version = Assembly.GetExecutingAssembly().GetName().Version;
                if (version != null)
                {
                    return version.ToString() ?? "";
                }
            }
            catch (Exception ex)
            {
                _log.LogException(ex, "GetVersion");
            }
            return string.Empty;
        }

        /// <summary>
        /// Check connector info from lorlaVel Grid
        /// </summary>
        private async Task<bool> ConnectorCheckinAsync()
        {
            // The returned value is the Grid's SyncNow answer. As a side effect,
            // _isConnectorStatusOk is refreshed, and every early exit sets it to false.
            try
            {
                // Validate settings before attempting connector checkin
                if (!_configurationHelper.IS_LORLAVEL_SETTINGS_TESTPASS || !_configurationHelper.IS_NCR_DATABASE_SETTINGS_TESTPASS)
                {
                    _log.LogInfo("ConnectorCheckinAsync: Settings test failed - lorlaVel or NCR database settings did not pass. Skipping checkin.");
                    _isConnectorStatusOk = false;
                    return false;
                }

                if (!_configurationHelper.ENABLE_lorlaVel)
                {
                    _log.LogInfo("ConnectorCheckinAsync: lorlaVel is disabled (ENABLE_lorlaVel = false). Skipping checkin.");
                    _isConnectorStatusOk = false;
                    return false;
                }

                // The URLs are fetched once and cached. If the lookup throws, the field stays null
                // and the next tick tries again.
                if (_serviceUrls == null)
                {
                    _serviceUrls = await lorlaVelService.GetServiceUrlsAsync(
                        _httpClient,
                        _configurationHelper.LOGIN_DOMAIN,
                        _configurationHelper.DOMAIN_URL).ConfigureAwait(false);
                }

                // Created once with the access key current at that moment. Later configuration
                // refreshes do not rebuild it.
                if (_gridService == null)
                {
                    _gridService = new GridService(
                        _httpClient,
                        _serviceUrls.GridApiUrl,
                        _configurationHelper.ACCESS_KEY);
                }

                var connectorResult = await _gridService.ConnectorCheckinAsync().ConfigureAwait(false);

                if (connectorResult == null)
                {
                    _log.LogInfo("--------------------------------------------------------------------------------------------------------------");
                    _log.LogInfo("ConnectorCheckinAsync is returning null");
                    _log.LogInfo("--------------------------------------------------------------------------------------------------------------");

                    _isConnectorStatusOk = false;
                    return false;
                }

                // An OK status from the Grid is not enough on its own. POS must be enabled, and
                // the API key type must be present and not "Device" in any letter case. So a key
                // type of "device" turns the flag off even when the Grid reports Ok.
                _isConnectorStatusOk =
                    connectorResult.Status == ConnectorStatus.Ok
                    && _configurationHelper.IS_POS_ENABLED
                    && !string.IsNullOrWhiteSpace(_configurationHelper.API_KEY_TYPE)
                    && !_configurationHelper.API_KEY_TYPE.Equals("Device",
                        StringComparison.InvariantCultureIgnoreCase);

                // The delay is only logged here. It does not change the timer interval.
                if (connectorResult.SecondsToDelay > 0)
                {
                    var minutesLeft = connectorResult.SecondsToDelay / 60;
                    // If the Grid sends no next sync time, the current time is logged instead.
                    var nextSyncTime = (connectorResult.NextSyncTime ?? DateTime.UtcNow).ToLocalTime();

                    _log.LogInfo("--------------------------------------------------------------------------------------------------------------");
                    _log.LogInfo($"Minutes Until Next Checkin = {minutesLeft}");
                    _log.LogInfo($"Next Scheduler Checkin = {nextSyncTime}");
                    _log.LogInfo("--------------------------------------------------------------------------------------------------------------");
                }

                _log.LogInfo("--------------------------------------------------------------------------------------------------------------");
                _log.LogInfo($"NCR Counterpoint ConnectorCheckin = {connectorResult.SyncNow}");
                _log.LogInfo("--------------------------------------------------------------------------------------------------------------");

                return connectorResult.SyncNow;
            }
            catch (Exception ex)
            {
                LogException(ex, "ConnectorCheckinAsync");
            }
            // Reached only after an exception. The interval goes back to the default, and
            // _isConnectorStatusOk keeps whatever value the last successful path set.
            SetDefaultSchedulerTimer();
            return false;
        }

        /// <summary>
        /// Sets the scheduler timer with default settings.
        /// </summary>
        private void SetDefaultSchedulerTimer()
        {
            try
            {
                // Reuses the existing timer when there is one, so only its interval changes.
                _schedulerTimer = _schedulerTimer ?? new System.Timers.Timer();
                _schedulerTimer.Interval = _schedulerTimerInterval;
            }
            catch (Exception ex)
            {
                LogException(ex, "SetDefaultSchedulerTimer");
            }
        }

        /// <summary>
        /// Handles logging with the exception details
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="method"></param>
        private void LogException(Exception ex, string method)
        {
            // Writes to both loggers. Any failure while logging is swallowed, so logging can never
            // throw out of a caller's catch block.
            try
            {
                _log.LogInfo("--------------------------------------------------------------------------------------------------------------");
                _log.LogException(ex, method);
                _log.LogInfo("--------------------------------------------------------------------------------------------------------------");

                _logger.LogErrorEx(ex, method);
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Calls back end to perform polling and sync.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            try
            {
                // Blocking on the async work keeps OnStart synchronous, as ServiceBase expects. On
                // a fresh start _serviceUrls is still null, so the log submission that follows
                // does nothing.
                OnStartAsync().GetAwaiter().GetResult();
                SubmitLogsAsync().GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                // Errors are logged but not rethrown, so the service still reports as started even
                // if timer setup failed.
                _log.LogInfo("--------------------------------------------------------------------------------------------------------------");
                _log.LogException(ex, "NCR Counterpoint Data Sync Service - OnStart");
                _log.LogInfo("--------------------------------------------------------------------------------------------------------------");
            }
        }

        /// <summary>
        /// Contains no await, so it finishes synchronously. Its only job is to create and enable
        /// the timer that drives SchedulerWindowService.
        /// </summary>
        private async Task OnStartAsync()
        {
            try
            {
                _log.LogInfo("--------------------------------------------------------------------------------------------------------------");
                _log.LogInfo("NCR Counterpoint Data Sync Service - OnStartAsync");
                _log.LogInfo("--------------------------------------------------------------------------------------------------------------");

                _schedulerTimer = new System.Timers.Timer { Interval = _schedulerTimerInterval };
                _schedulerTimer.Elapsed += SchedulerWindowService;
                _schedulerTimer.Enabled = true;
            }
            catch (Exception ex)
            {
                LogException(ex, "OnStart");
            }
        }

        /// <summary>
        /// Handles logging of log files.
        /// </summary>
        /// <returns>A Task representing the asynchronous operation.</returns>
        private async Task SubmitLogsAsync()
        {
            _log.LogInfo("--------------------------------------------------------------------------------------------------------------");
            _log.LogInfo("NCR Counterpoint Data Sync Service - Submitting Logs");
            _log.LogInfo("--------------------------------------------------------------------------------------------------------------");

            // Skipped until a check-in has fetched the service URLs, because the logging endpoint
            // comes from them.
            if (_serviceUrls != null)
            {
                await _logger.SubmitLogsAsync(_serviceUrls.LoggingApiUrl, _configurationHelper?.ACCESS_KEY).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Calls back end to perform polling and sync.
        /// </summary>
        /// <remarks>
        /// Using lorlaVel.ConnectorFramework code to call backend.
        /// </remarks>
        private async void SchedulerWindowService(object sender, ElapsedEventArgs e)
        {
            // The handler is async void, so any exception that escaped would end the process. Both
            // catch blocks below exist to keep failures inside the tick.
            try
            {
                //Clear the logs for a new day
                _log.ClearLogsIfNewDay();

                // Refresh configuration every hour so settings changes are picked up
                if ((DateTime.Now - _lastConfigRefresh).TotalHours >= 1)
                {
                    // For example, with a last refresh at 10:00, a tick at 10:59 skips the refresh
                    // and the tick at 11:00 reloads the settings.
                    _configurationHelper.Initialize();
                    _lastConfigRefresh = DateTime.Now;
                }

                // Must run before the next check, because it is what updates _isConnectorStatusOk.
                var isConnectorCheckIn = await ConnectorCheckinAsync().ConfigureAwait(false);

                if (_isConnectorStatusOk && !_isCartSubmitRunning)
                {
                    // While this tick awaits, later ticks still fire, and the flag makes them skip
                    // submission. SubmitCartsAsync catches its own exceptions, so the flag is
                    // reset afterwards.
                    _isCartSubmitRunning = true;
                    await SubmitCartsAsync().ConfigureAwait(false);
                    _isCartSubmitRunning = false;
                }

                if (isConnectorCheckIn && !_isServiceRunning)
                {
                    // Cart submission finishes before the backoffice sync starts within the same
                    // tick. BackendConnectorAsync also catches its own exceptions.
                    _isServiceRunning = true;
                    await BackendConnectorAsync().ConfigureAwait(false);
                    _isServiceRunning = false;
                }

                await SubmitLogsAsync().ConfigureAwait(false);
            }
            catch (ApiException ex)
            {
                // Only the sync flag is reset here. API errors go to LogApiException, and all
                // others go to LogException.
                _isServiceRunning = false;
                LogApiException(ex, "schedulerTimer_Tick");
                await SubmitLogsAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _isServiceRunning = false;
                LogException(ex, "schedulerTimer_Tick");
                await SubmitLogsAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Handles any cleanup when Service is stopped
        /// </summary>
        protected override void OnStop()
        {
            try
            {
                if (_schedulerTimer != null)
                {
                    // Disabling the timer stops new ticks. A tick already running is not waited
                    // for.
                    _schedulerTimer.Enabled = false;
                }
                _log.LogInfo("--------------------------------------------------------------------------------------------------------------");
                _log.LogInfo("NCR Counterpoint Data Sync Service - OnStop");
                _log.LogInfo("--------------------------------------------------------------------------------------------------------------");
            }
            catch (Exception ex)
            {
                LogException(ex, "NCR Counterpoint Data Sync Service - OnStop");
            }
        }

        /// <summary>
        /// Checks connector health via ConnectorCheckinAsync and returns whether the connector is OK.
        /// Used by ticket sync to abort early if the connector is deactivated mid-run.
        /// </summary>
        private async Task<bool> IsConnectorHealthyAsync()
        {
            _log.LogInfo("SubmitCart: 30-minute health check — calling ConnectorCheckinAsync...");
            await ConnectorCheckinAsync().ConfigureAwait(false);

            if (!_isConnectorStatusOk)
            {
                _log.LogInfo("SubmitCart: Connector status is not OK — stopping submit flow.");
            }

            return _isConnectorStatusOk;
        }

        /// <summary>
        /// Handles submitting cart to lorlaVel.
        /// Submits tickets first, then voided Gift/Loyalty tickets.
        /// </summary>
        private async Task SubmitCartsAsync()
        {
            try
            {
                // Built once from the service URLs and access key of that moment, then reused on
                // later ticks.
                if (_submitCartHelper == null)
                {
                    var paymentProcessor = new PaymentProcessor(_serviceUrls, _configurationHelper.ACCESS_KEY);
                    _submitCartHelper = new SubmitCartHelper(_serviceUrls, paymentProcessor.GetPaymentService());
                }
                var submitCart = _submitCartHelper;

                _log.LogInfo("--------------- *** Start Grid Calling - Ticket commit to lorlaVel  *** --------------");
                var ticketSyncOk = await submitCart.SubmitTicketsAsync(IsConnectorHealthyAsync).ConfigureAwait(false);
                // A false result means a health check failed mid-run. Voided tickets and old-cart
                // clearing are then both skipped until a later tick.
                if (!ticketSyncOk)
                {
                    _log.LogInfo("SubmitCartsAsync: Skipping voided tickets — connector health check failed during ticket submission.");
                    return;
                }

                _log.LogInfo("--------------- *** Start Grid Calling - Voided Ticket Payments commit to lorlaVel  *** --------------");
                await submitCart.VoidCompletedGiftAndLoyaltyTicketsAsync(IsConnectorHealthyAsync).ConfigureAwait(false);

                _log.LogInfo("--------------- *** Start Clearing Old Carts - Delete Carts past 30 Days  *** --------------");
                submitCart.ClearOldbLoyalSubmittedCarts();

                _log.LogInfo("--------------- *** End ticket commit process  *** --------------");
            }
            catch (Exception ex)
            {
                // Writes only to _log, not to _logger.
                _log.LogException(ex, "SubmitCartsAsync");
            }
        }

        /// <summary>
        /// Main process that handles import from NCR Counterpoint.
        /// </summary>
        /// <returns></returns>
        private async Task BackendConnectorAsync()
        {
            try
            {
                _log.LogInfo("Starting Counterpoint Backoffice Sync...");

                // A new context, factory and dispatcher are created on every run, so nothing from
                // one run's objects is reused by the next.
                var connectorContext = await ConnectorContext.CreateConnectorContextAsync(_configurationHelper.ACCESS_KEY, null, _configurationHelper.DOMAIN_URL).ConfigureAwait(true);
                var connectorProcessorFactory = new CounterpointConnectorProcessorFactory(_configurationHelper.DOMAIN_URL);
                var connectorInfo = new ConnectorInfo();
                var dataSyncDispatcher = new CounterpointDataSyncProcessor(connectorContext, connectorProcessorFactory, connectorInfo);
                await dataSyncDispatcher.StartDataSyncAsync(null).ConfigureAwait(true);

                _log.LogInfo("Counterpoint Backoffice Sync Completed.");
            }
            catch (Exception ex)
            {
                LogException(ex, "BackendConnector");
            }
        }

        /// <summary>
        /// Handles logging with the API exception details.
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="method"></param>
        private void LogApiException(ApiException ex, string method)
        {
            // Same two-logger pattern as LogException, for ApiException.
            try
            {
                _log.LogInfo("--------------------------------------------------------------------------------------------------------------");
                _log.LogException(ex, method);
                _log.LogInfo("--------------------------------------------------------------------------------------------------------------");

                _logger.LogErrorEx(ex, method);
            }
            catch
            {
                // ignored
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The ServiceName set here must match the one used in ProjectInstaller.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.CanShutdown = true;
            this.ServiceName = "lorlaVel.NCRCounterpointBackofficeConnector";
        }
    }
}
