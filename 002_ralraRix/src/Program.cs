/*
 * Runs one register button action per launch. It takes a mutex scoped to the exe and device,
 * checks the arguments and configuration, resets cart flags and sends the hold-and-recall
 * keystroke, then connects to the loyalty service while a cancellable overlay is shown. Network
 * and database work run as tasks that the main thread waits on with DoEvents loops, so forms stay
 * responsive and the shared _overlayCancelRequested flag can end each wait early. Once the session
 * key and services exist, deleted payments are unauthorized (or, for voidcurrentticket, all
 * authorized payments are released, the cart's rows are cleared and the run ends), the held ticket
 * is read and LaunchSnippet opens the screen or processor chosen by the first argument. Static
 * fields carry services, session key, helpers, overlay and completion flag between steps, so
 * CheckPrerequisites must run before anything using _helper, and SetSessionAndServicesAsync before
 * anything using _service or _paymentService.
 */
using lorlaVel.Connectors;
using lorlaVel.Connectors.LoyaltyEngine;
using ralraRix.Helper;
using ralraRix.PaymentEngine;
using ralraRix.Properties;
using ralraRix.Snippets;
using POSLibrary.Helpers;
using POSLibrary.Models;
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Forms = System.Windows.Forms;

namespace ralraRix
{
    static class Program
    {
        /// <summary>
        /// Set in SetSessionAndServicesAsync once the session key exists; read by
        /// SetShippingInformationAsync, registration, the snippet screens and the processors.
        /// </summary>
        private static LoyaltyEngineServices _service;
        /// <summary>
        /// Taken from PaymentProcessor at the end of SetSessionAndServicesAsync, after registration
        /// succeeds; used to unauthorize gift and loyalty payments and by the pretender and
        /// gift/loyalty paths.
        /// </summary>
        private static PaymentEngineService _paymentService;
        /// <summary>
        /// Empty when the server returns no key, which IsNoSessionKey turns into an error and a
        /// stop.
        /// </summary>
        private static string _deviceSessionKey;
        /// <summary>
        /// Starts as a fresh LoggerHelper in CheckPrerequisites so early failures can log, and
        /// becomes the shared LoggerHelper.Instance once all settings pass.
        /// </summary>
        private static LoggerHelper _logger;
        /// <summary>
        /// Null until CreateLoggerAndDBHelper, the step of CheckPrerequisites before its last,
        /// CheckDiscountSets; every cart and payment table call goes through it.
        /// </summary>
        private static POSDBHelper _helper;
        private static lorlaVel.Connectors.ServiceUrls _serviceUrls;
        /// <summary>
        /// Set only by the loyalty, giftcard and activategiftcard path; when true, Main sends
        /// COMPLETE_BUTTON_KEY_STROKE after Run.
        /// </summary>
        private static bool _completedTicket = false;
        /// <summary>
        /// Held from IsAlreadyRunning until Main releases it after Run; stays null when another
        /// instance owns the name.
        /// </summary>
        private static Mutex _instanceMutex;
        /// <summary>
        /// Shown by Main for every action except voidcurrentticket and configuration; LaunchSnippet
        /// adds more CancelRequested handlers, and Main disposes it in the outer finally.
        /// </summary>
        private static frmPretenderOverlay _pretenderOverlay = null;
        /// <summary>
        /// Raised by the overlay's cancel handler and checked on every pass of the wait loops and
        /// before each step of Run and LaunchSnippet; volatile keeps each read from using a cached
        /// value. Nothing in this run resets it to false.
        /// </summary>
        private static volatile bool _overlayCancelRequested = false;

        [STAThread]
        static void Main(string[] commandArguments = null)
        {
            // Checked before anything else, so a second press while a run is active only shows a
            // notice and exits.
            if (IsAlreadyRunning(commandArguments))
                return;

            // With IS_LOGGING on, the raw arguments are shown first; for example [findcustomer,
            // D1, S1] appears as three lines under the Command Arguments heading.
            if (POSLibrary.Helpers.Configurations.Instance.IS_LOGGING)
            {
                var message = commandArguments?.Length > 0
                    ? "Command Arguments:\n" + string.Join("\n", commandArguments)
                    : "(no arguments)";
                MessageBox.Show(message, "lorlaVel - Command Arguments", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

            // Registers the Newtonsoft.Json redirect before the connectors and services are
            // created.
            SystemSetupResolver();

            Forms.Application.EnableVisualStyles();
            Forms.Application.SetCompatibleTextRenderingDefault(false);

            try
            {
                if (!CheckPrerequisites(commandArguments))
                    return;

                // Only the first argument selects void mode; in that mode cart flags are left
                // alone, no hold-and-recall keystroke is sent, and the run ends once the payments
                // are released and the tables cleared.
                bool isVoidTicket = commandArguments != null && commandArguments.Length > 0 && commandArguments[0].Equals("voidcurrentticket", StringComparison.InvariantCultureIgnoreCase);

                if (!isVoidTicket)
                {
                    // Needs _helper from CheckPrerequisites. A keystroke that cannot be delivered
                    // throws out of SendKeyStroke and leaves Main through the outer finally; a
                    // blank KEY_STROKE only shows a message and the run continues.
                    // The browser environment is created meanwhile, for the pages opened later.
                    SnippetWebViewWarmup.Begin();
                    ResetCurrentCart();
                    SendKeyStroke();
                }

                if (ShouldShowOverlay(commandArguments))
                {
                    // 5000 is the overlay's timeout; this handler only raises the flag, and each
                    // loop or screen that reads it decides what stops.
                    _pretenderOverlay = new frmPretenderOverlay(timeoutMs: 5000);
                    _pretenderOverlay.CancelRequested += (s, e) =>
                    {               
                        _overlayCancelRequested = true;
                    };
                    // Refresh paints the overlay at once, because the waits that follow only pump
                    // messages through DoEvents.
                    _pretenderOverlay.Show();
                    _pretenderOverlay.Refresh();
                }

                // Detach in the finally runs only when attach succeeded, and also covers the early
                // return from the network setup.
                bool counterpointAttached = KeyStrokeHelper.AttachToCounterpointInput();

                try
                {
                    // False means a cancel, timeout, connection failure, missing session key or a
                    // finished void-ticket run; in each case Run is skipped.
                    if (!CompleteNetworkSetup(isVoidTicket))
                        return;

                    Run(commandArguments);

                    if (_completedTicket)
                        SendKeyStroke(POSLibrary.Helpers.Configurations.Instance.COMPLETE_BUTTON_KEY_STROKE);
                }
                finally
                {
                    if (counterpointAttached)
                        KeyStrokeHelper.DetachFromCounterpointInput();
                }

                // The early returns above leave the mutex to process exit, and the
                // AbandonedMutexException case in IsAlreadyRunning treats that as a normal acquire
                // on the next run.
                _instanceMutex?.ReleaseMutex();
                _instanceMutex?.Dispose();
                _instanceMutex = null;

                if (POSLibrary.Helpers.Configurations.Instance.IS_LOGGING)
                {
                    try
                    {
                        // Log upload gets at most five seconds while the main thread blocks; a
                        // slow upload is left running and any error is ignored.
                        SubmitLogsAsync().Wait(TimeSpan.FromSeconds(5));
                    }
                    catch { }
                }
            }
            finally
            {
                _pretenderOverlay?.Dispose();
                _pretenderOverlay = null;
            }
        }

        /// <summary>
        /// Runs the gates in a fixed order, and any gate returning false ends the run after its own
        /// dialog. CheckForArguments must come first because it stores _argument, which
        /// IsConfiguration and CheckIfbLoyalIsEnabled read.
        /// </summary>
        private static bool CheckPrerequisites(string[] commandArguments)
        {
            _logger = new LoggerHelper();

            if (!CheckForArguments(commandArguments))
                return false;

            // The configuration action opens the settings form and then stops, so it never reaches
            // the network.
            if (IsConfiguration())
                return false;

            if (!CheckIfbLoyalIsEnabled())
                return false;

            // Arguments only fill codes the configuration leaves blank. With [findcustomer, D1,
            // S1], an empty DEVICE_CODE and STORE_CODE S9, the device code becomes D1 and the
            // store code stays S9.
            if (commandArguments.Length >= 2)
            {
                if (string.IsNullOrWhiteSpace(POSLibrary.Helpers.Configurations.Instance.DEVICE_CODE))
                    POSLibrary.Helpers.Configurations.Instance.DEVICE_CODE = commandArguments[1];

                if (commandArguments.Length > 2)
                {
                    if (string.IsNullOrWhiteSpace(POSLibrary.Helpers.Configurations.Instance.STORE_CODE))
                        POSLibrary.Helpers.Configurations.Instance.STORE_CODE = commandArguments[2];
                }
            }

            // Neither the configuration nor the arguments gave the codes: read them from
            // Counterpoint's Station/Store labels.
            if (string.IsNullOrWhiteSpace(POSLibrary.Helpers.Configurations.Instance.DEVICE_CODE)
                && string.IsNullOrWhiteSpace(POSLibrary.Helpers.Configurations.Instance.STORE_CODE)
                && CounterpointUIReader.TryReadStation(out string deviceCode, out string storeCode))
            {
                POSLibrary.Helpers.Configurations.Instance.DEVICE_CODE = deviceCode;
                POSLibrary.Helpers.Configurations.Instance.STORE_CODE = storeCode;
            }

            // Runs after the codes are filled; both test-pass flags decide whether the run may
            // continue.
            if (!CheckForAllSettings())
                return false;

            // From here on _logger is the shared instance and _helper is usable.
            CreateLoggerAndDBHelper();

            // Loads the BLITDIS/BLORDIS ids every action passes on.
            return CheckDiscountSets();
        }

        private static bool CompleteNetworkSetup(bool isVoidTicket)
        {
            // The session task starts on this thread with ConfigureAwait(true) continuations, so
            // when a Windows Forms context was captured they resume here; the loop pumps messages
            // with DoEvents instead of blocking on Wait. One 10-second budget covers URL lookup,
            // session key, shipping codes, registration and payment service together.
            var sessionAndServicesTask = SetSessionAndServicesAsync();

            var stopwatch = Stopwatch.StartNew();
            // Each pass pumps and then sleeps 15 ms, so the 10-second limit allows at most about
            // 650 passes; a cancel returns false at once and leaves the task running.
            while (!sessionAndServicesTask.IsCompleted)
            {
                if (_overlayCancelRequested)
                    return false;

                if (stopwatch.Elapsed.TotalSeconds >= 10)
                {
                    MessageBox.Show("Unable to connect to lorlaVel. Connection timed out after 10 seconds.", "lorlaVel Counterpoint Connector", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    return false;
                }

                Forms.Application.DoEvents();
                Thread.Sleep(15);
            }

            // SetSessionAndServicesAsync already logged and showed its error before rethrowing, so
            // a faulted task just ends the run here.
            if (sessionAndServicesTask.IsFaulted || sessionAndServicesTask.IsCanceled)
                return false;

            // The task can complete normally with an empty key when the server reports offline;
            // that case is caught here.
            if (IsNoSessionKey())
                return false;

            // The void path waits until the release and clear finish, or a cancel, and then always
            // returns false, so Run never executes and no completion keystroke is sent.
            if (isVoidTicket)
            {
                PumpUntilComplete(VoidCurrentTicketAsync(), int.MaxValue);
                return false;
            }

            // Deleted payments are released before the ticket is read; after 5 seconds or a cancel
            // the wait stops and the run continues while the task keeps going.
            PumpUntilComplete(UnauthorizeDeletedPayments(), 5);

            return true;
        }

        /// <summary>
        /// Waits while pumping messages, for at most timeoutSeconds or until a cancel. It never
        /// reads the task's result or exception, so failures inside the task do not surface here.
        /// </summary>
        private static void PumpUntilComplete(Task task, int timeoutSeconds)
        {
            var sw = Stopwatch.StartNew();
            while (!task.IsCompleted)
            {
                if (_overlayCancelRequested) break;
                if (sw.Elapsed.TotalSeconds >= timeoutSeconds) break;
                Forms.Application.DoEvents();
                Thread.Sleep(15);
            }
        }

        private static void CreateLoggerAndDBHelper()
        {
            _logger = POSLibrary.Helpers.LoggerHelper.Instance;
            _helper = new POSDBHelper();
        }

        /// <summary>
        /// Returns true when the caller should exit. The mutex name covers the exe path plus, when
        /// given, the device code in the second argument, so different devices can run from the
        /// same exe at once. Any unexpected exception also returns true, and the program exits
        /// without a message.
        /// </summary>
        private static bool IsAlreadyRunning(string[] commandArguments)
        {
            try
            {
                var exePath = Assembly.GetEntryAssembly().Location;

                var deviceCode = commandArguments?.Length >= 2 ? commandArguments[1] : null;

                var deviceScope = string.IsNullOrWhiteSpace(deviceCode) ? exePath : exePath + "|" + deviceCode;

                // Every character that is not a letter or digit becomes an underscore;
                // C:\Pos\x.exe with device D1 gives C:\Pos\x.exe|D1 and the name
                // lorlaVel_C__Pos_x_exe_D1.
                var mutexName = "lorlaVel_" + new string(deviceScope.Select(c => char.IsLetterOrDigit(c) ? c : '_').ToArray());

                // Created without initial ownership; with no Global prefix the name lives in the
                // current session's namespace.
                _instanceMutex = new Mutex(false, mutexName);

                bool acquired;
                try
                {
                    // A zero timeout makes this a non-blocking test.
                    acquired = _instanceMutex.WaitOne(TimeSpan.Zero);
                }
                catch (AbandonedMutexException)
                {
                    // The previous owner exited without releasing; WaitOne still grants ownership
                    // in that case, so this run proceeds.
                    acquired = true;
                }

                if (!acquired)
                {
                    _instanceMutex.Dispose();
                    _instanceMutex = null;
                    MessageBox.Show("lorlaVel is already running. Please wait for the current operation to complete before trying again.", "lorlaVel Counterpoint Connector", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                return true;
            }
        }

        /// <summary>
        /// Releases every authorized gift and loyalty payment on this device's cart and then clears
        /// its rows; an Empty cart id means there is nothing to release.
        /// </summary>
        private static async Task VoidCurrentTicketAsync()
        {
            Guid cartUid = _helper.GetCartUidFrombLoyalCartsTable(POSLibrary.Helpers.Configurations.Instance.STORE_CODE, POSLibrary.Helpers.Configurations.Instance.DEVICE_CODE);

            if (cartUid == Guid.Empty)
                return;

            // ConfigureAwait(false) lets the rest, including the table clear, run on a pool thread
            // without needing the main thread's DoEvents loop.
            await UnauthorizeCartPaymentsAsync(cartUid).ConfigureAwait(false);

            // Runs after every unauthorize attempt, successful or not, so failed releases lose
            // their rows too.
            ClearbLoyalTables(cartUid);
        }

        /// <summary>
        /// Handles only payments already deleted from the sale that are still authorized, removing
        /// each local row as it goes.
        /// </summary>
        private static async Task UnauthorizeDeletedPayments()
        {
            Guid cartUid = _helper.GetCartUidFrombLoyalCartsTable(POSLibrary.Helpers.Configurations.Instance.STORE_CODE, POSLibrary.Helpers.Configurations.Instance.DEVICE_CODE);

            if (cartUid == Guid.Empty)
                return;

            var transactionCodes = _helper.GetDeletedAuthorizedGiftAndLoyaltyTransactionCodes(cartUid);

            foreach (var transCode in transactionCodes)
            {
                try
                {
                    // Each call gets its own 30-second token, longer than the 5-second wait in
                    // CompleteNetworkSetup, so a slow call can finish after the run has moved on.
                    var cancelToken = new CancellationTokenSource(TimeSpan.FromSeconds(30)).Token;

                    var response = await _paymentService.UnauthorizeAsync(transCode, POSLibrary.Helpers.Configurations.Instance.STORE_CODE, POSLibrary.Helpers.Configurations.Instance.DEVICE_CODE, cancelToken).ConfigureAwait(false);

                    // A non-success status is logged but the row is still deleted below; only an
                    // exception thrown by the call keeps the row.
                    if (response.Status != CardRequestStatus.Approved)
                    {
                        _logger.WriteLogError(new Exception("Unable to Unauthorize Payment."),
                            "Response Status: " + response.Status.ToString() + " Response Message: " + response.Message);
                    }

                    _helper.DeleteCartPaymentFrombLoyalTable(cartUid, transCode);
                }
                catch (Exception ex)
                {
                    _logger.WriteLogError(ex, "ClearCartPaymentTableAsync");
                }
            }
        }


        /// <summary>
        /// Covers all authorized gift and loyalty payments on the cart, not only deleted ones, and
        /// deletes no rows itself; ClearbLoyalTables removes them afterwards.
        /// </summary>
        private static async Task UnauthorizeCartPaymentsAsync(Guid cartUid)
        {
            var transactionCodes = _helper.GetAuthorizedGiftAndLoyaltyTransactionCodes(cartUid);

            foreach (var transCode in transactionCodes)
            {
                try
                {
                    var cancelToken = new CancellationTokenSource(TimeSpan.FromSeconds(30)).Token;

                    var response = await _paymentService.UnauthorizeAsync(transCode, POSLibrary.Helpers.Configurations.Instance.STORE_CODE, POSLibrary.Helpers.Configurations.Instance.DEVICE_CODE, cancelToken).ConfigureAwait(false);

                    if (response.Status != CardRequestStatus.Approved)
                    {
                        _logger.WriteLogError(new Exception("Unable to Unauthorize Payment."),
                            "Response Status: " + response.Status.ToString() + " Response Message: " + response.Message);
                    }
                }
                catch (Exception ex)
                {
                    _logger.WriteLogError(ex, "ClearCartPaymentTableAsync");
                }
            }
        }

        private static void ClearbLoyalTables(Guid cartUid)
        {
            _helper.ClearbLoyalTablesByCartUid(cartUid);
        }

        /// <summary>
        /// Reads _argument set by CheckForArguments; the match ignores case, so Configuration and
        /// CONFIGURATION both open the settings form.
        /// </summary>
        private static bool IsConfiguration()
        {
            if (_argument == null || !_argument.Equals("configuration", StringComparison.InvariantCultureIgnoreCase))
                return false;

            ShowMasterSettings();
            return true;
        }

        /// <summary>
        /// True means stop: an empty or whitespace key shows an error first.
        /// </summary>
        private static bool IsNoSessionKey()
        {
            if (!string.IsNullOrWhiteSpace(_deviceSessionKey))
                return false;

            MessageBox.Show("Unable to get Device Session Key.", "lorlaVel Counterpoint Connector", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            return true;
        }

        /// <summary>
        /// Order matters: URLs, then the session key, then the loyalty service built from both,
        /// then shipping codes and registration, which use that service, and only then the payment
        /// service. Any failure is logged, shown and rethrown, which CompleteNetworkSetup reads as
        /// a faulted task.
        /// </summary>
        private static async Task SetSessionAndServicesAsync()
        {
            try
            {
                _serviceUrls = await ServiceURLHelper.GetServiceUrlsAsync().ConfigureAwait(true);

                _deviceSessionKey = await GetSessionKeyAsync().ConfigureAwait(true);
                _service = new LoyaltyEngineServices(_serviceUrls, _deviceSessionKey);

                await SetShippingInformationAsync().ConfigureAwait(true);

                await CheckConnectorVersionAsync().ConfigureAwait(true);
                _paymentService = new PaymentProcessor(_serviceUrls, _deviceSessionKey).GetPaymentService();
            }
            catch (Exception ex)
            {
                _logger.WriteLogError(ex, "SetSessionAndLoyaltyServiceAsync");
                MessageBox.Show("Unable to connect to lorlaVel. - " + ex.Message, "lorlaVel Counterpoint Connector", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                throw;
            }
        }

        /// <summary>
        /// Copies the terminal shipping and sales tax codes from the service into the shared
        /// configuration for later cart work.
        /// </summary>
        private static async Task SetShippingInformationAsync()
        {
            (string terminalShippingCode, string salesTaxCode) = await _service.GetbLoyalShippingInformationAsync().ConfigureAwait(true);
            SetShippingAndSalesTaxCodes(terminalShippingCode, salesTaxCode);
        }

        /// <summary>
        /// Registration is skipped only when the stored VERSION matches this assembly's version and
        /// less than a day has passed since REGISTERED_DATE. Registered at 09:00 UTC, a run at
        /// 08:59 the next day skips and one at 09:01 registers again; a version change always
        /// registers.
        /// </summary>
        private static async Task CheckConnectorVersionAsync()
        {
            try
            {
                var version = GetVersion();

                if (version.Equals(POSLibrary.Helpers.Configurations.Instance.VERSION, StringComparison.InvariantCultureIgnoreCase)
                    && DateTime.UtcNow < POSLibrary.Helpers.Configurations.Instance.REGISTERED_DATE.AddDays(1))
                    return;

                // A null result counts as failure; the catch below logs and shows it and rethrows,
                // so the payment service is never created.
                if (await _service.RegisterAsync(version).ConfigureAwait(true) == null)
                    throw new Exception("Unable to Register Counterpoint Device. StoreCode: " + POSLibrary.Helpers.Configurations.Instance.STORE_CODE + " DeviceCode: " + POSLibrary.Helpers.Configurations.Instance.DEVICE_CODE);

                var repository = new ConfigurationRepository();

                // Version and time are saved only after a successful registration, which restarts
                // the one-day window.
                POSLibrary.Helpers.Configurations.Instance.VERSION = version;
                POSLibrary.Helpers.Configurations.Instance.REGISTERED_DATE = DateTime.UtcNow;
                repository.SaveVersionAndRegisteredDate(POSLibrary.Helpers.Configurations.Instance.VERSION, POSLibrary.Helpers.Configurations.Instance.REGISTERED_DATE);
            }
            catch (Exception ex)
            {
                _logger.WriteLogError(ex, "Unable to Register Counterpoint Device. StoreCode: " + POSLibrary.Helpers.Configurations.Instance.STORE_CODE + " DeviceCode: " + POSLibrary.Helpers.Configurations.Instance.DEVICE_CODE);
                MessageBox.Show(ex.Message, "lorlaVel Counterpoint Connector", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                throw;
            }
        }

        /// <summary>
        /// Swallows any upload error so logging cannot fail the run; its own continuation does not
        /// need the blocked main thread.
        /// </summary>
        private static async Task SubmitLogsAsync()
        {
            try
            {
                await _logger.SubmitLogsAsync().ConfigureAwait(false);
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Overwrites both shared configuration values, null included, with what the service
        /// returned.
        /// </summary>
        private static void SetShippingAndSalesTaxCodes(string shippingCode, string salesTaxCode)
        {
            POSLibrary.Helpers.Configurations.Instance.SHIPPING_CHARGE_CODE = shippingCode;
            POSLibrary.Helpers.Configurations.Instance.SALES_TAX_CODE = salesTaxCode;
        }

        /// <summary>
        /// Reads the held ticket on a pool thread while the main thread pumps messages for up to 10
        /// seconds, then hands it to LaunchSnippet. Cancel checks before and after the wait stop
        /// the run without opening any screen. Any exception, from the read or the screens, is
        /// logged and shown here and does not leave Run.
        /// </summary>
        private static void Run(string[] commandArguments)
        {
            try
            {
                if (_overlayCancelRequested)
                    return;

                var ticketTask = Task.Run(() => GetHoldTicket());

                var sw = Stopwatch.StartNew();
                while (!ticketTask.IsCompleted)
                {
                    if (_overlayCancelRequested)
                        return;
                    if (sw.Elapsed.TotalSeconds >= 10)
                    {
                        MessageBox.Show("Unable to retrieve ticket data. Operation timed out after 10 seconds.", "lorlaVel Counterpoint Connector", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        // The timed-out read is left running and its result is never used.
                        return;
                    }
                    Forms.Application.DoEvents();
                    Thread.Sleep(15);
                }

                if (_overlayCancelRequested)
                    return;

                // GetBaseException unwraps the AggregateException so the message box shows the
                // original error's own message.
                if (ticketTask.IsFaulted)
                    throw ticketTask.Exception.GetBaseException();

                LaunchSnippet(commandArguments, ticketTask.Result, _deviceSessionKey);
            }
            catch (Exception ex)
            {
                _logger.WriteLogError(ex, "RunAsync");
                MessageBox.Show(ex.Message, "lorlaVel Counterpoint Connector", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }

        /// <summary>
        /// Opens the screen or runs the processor named by the first argument. The switch yields a
        /// plain form in snippetForm, a snippet host in snippetHost, or no form for the gift and
        /// loyalty processor. Cancel handlers are added before each modal dialog opens so a cancel
        /// during ShowDialog closes the right window; they stack with Main's flag-setting handler.
        /// </summary>
        private static void LaunchSnippet(string[] commandArguments, HoldTicket ticket, string deviceSessionKey)
        {
            if (_overlayCancelRequested)
                return;

            Form snippetForm = null;
            frmbloyalSnippet snippetHost = null;
            CalculatedCart calculatedCart = null;

            // For actions other than pretender, register the cancel handler once
            // to close whichever reward child form is currently active.
            if (!commandArguments[0].Equals("pretender", StringComparison.OrdinalIgnoreCase)
                && _pretenderOverlay != null)
            {
                // All CancelRequested handlers run in order: Main's raises the flag, and this one
                // closes the first CalculateCart or ApproveCart form found, if any. OpenForms is
                // copied with ToArray because closing a form changes the collection.
                _pretenderOverlay.CancelRequested += (s, e) =>
                {
                    _overlayCancelRequested = true;
                    foreach (var form in Forms.Application.OpenForms.Cast<Form>().ToArray())
                    {
                        if (form is CalculateCart || form is ApproveCart)
                        {
                            form.DialogResult = Forms.DialogResult.Cancel;
                            form.Close();
                            return;
                        }
                    }
                };
            }

            // ToLower makes the match ignore case, so FindCustomer selects findcustomer.
            switch (commandArguments[0].ToLower())
            {
                case "findcustomer":
                    snippetHost = new frmbloyalSnippet(new FindCustomerPOSSnippetMeta(ticket, _service, deviceSessionKey));
                    break;
                case "quicksignup":
                    snippetHost = new frmbloyalSnippet(new QuickSignUpPOSSnippetMeta(ticket, _service, deviceSessionKey));
                    break;
                case "quickedit":
                    snippetHost = new frmbloyalSnippet(new QuickEditPOSSnippetMeta(ticket, _service, deviceSessionKey));
                    break;
                case "viewcustomer":
                    snippetHost = new frmbloyalSnippet(new ViewCustomerPOSSnippetMeta(ticket, _service, deviceSessionKey));
                    break;
                case "applycoupon":
                    snippetHost = new frmbloyalSnippet(new ApplyCouponPOSSnippetMeta(ticket, _service, deviceSessionKey));
                    break;
                case "createorder":
                    snippetHost = new frmbloyalSnippet(new CreateOrderPOSSnippetMeta(ticket, _service, deviceSessionKey, null));
                    break;
                case "giftcardbalance":
                    snippetHost = new frmbloyalSnippet(new CheckGiftCardBalancePOSSnippetMeta(ticket, _service, deviceSessionKey));
                    break;
                case "checkinventory":
                    snippetHost = new frmbloyalSnippet(new CheckInventoryPOSSnippetMeta(ticket, _service, deviceSessionKey));
                    break;
                case "quicklink":
                    snippetHost = new frmbloyalSnippet(new QuickLinkPOSSnippetMeta(ticket, _service, deviceSessionKey));
                    break;
                case "excludediscount":
                    snippetHost = new frmbloyalSnippet(new ExcludeDiscountPOSSnippetMeta(ticket, _service, deviceSessionKey));
                    break;
                case "applydiscount":
                    // applydiscount and previewdiscount open the same summary form with the same
                    // discount set ids.
                    snippetForm = new frmralraRixSummary(ticket, _service, DiscountSets.ItemLevelDiscountId, DiscountSets.OrderLevelDiscountId);
                    break;
                case "previewdiscount":
                    snippetForm = new frmralraRixSummary(ticket, _service, DiscountSets.ItemLevelDiscountId, DiscountSets.OrderLevelDiscountId);
                    break;
                case "pretender":
                    // Pretender is the only form that receives the payment service.
                    snippetForm = new frmbLoyalPreTender(ticket, _service, _paymentService, DiscountSets.ItemLevelDiscountId, DiscountSets.OrderLevelDiscountId);
                    break;
                // These three share one processor that receives the lower-cased action name; no
                // window opens here, and its completion flag goes to _completedTicket for Main.
                case "loyalty":
                case "giftcard":
                case "activategiftcard":
                    var giftAndLoyaltyProcessor = new GiftAndLoyaltyProcessor(new CartProcessor(_service, ticket, DiscountSets.ItemLevelDiscountId, DiscountSets.OrderLevelDiscountId), _paymentService, _helper);
                    giftAndLoyaltyProcessor.Process(commandArguments[0].ToLower());
                    _completedTicket = giftAndLoyaltyProcessor.isCompletedTicket;
                    break;
                default:
                    // Unknown actions show a text message first, then the setup warning form as a
                    // modal dialog through the snippetForm block below.
                    snippetForm = new frmSetupWarning();
                    MessageBox.Show("lorlaVel is not supporting this action - " + commandArguments[0].ToLower());
                    break;
            }

            if (snippetForm != null)
            {
                // using disposes the form once its dialog closes.
                using (snippetForm)
                {
                    snippetForm.TopMost = true;
                    // Pretender keeps the overlay visible over its dialog so the user can cancel,
                    // hiding it only after the dialog returns; every other form hides the overlay
                    // first.
                    if (snippetForm is frmbLoyalPreTender)
                    {
                        // Falls back to a new overlay when none exists yet.
                        _pretenderOverlay = _pretenderOverlay ?? new frmPretenderOverlay(timeoutMs: 5000);
                        if (!_pretenderOverlay.Visible)
                        {
                            _pretenderOverlay.Show();
                            _pretenderOverlay.Refresh();
                        }

                        // Closes the active reward child form with Cancel when one is open;
                        // otherwise closes the pretender form itself, ending its ShowDialog.
                        _pretenderOverlay.CancelRequested += (s, e) =>
                        {
                            // Close the active reward child form (CalculateCart or ApproveCart) with Cancel.
                            foreach (var form in Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().ToArray())
                            {                               
                                if (form is CalculateCart || form is ApproveCart)
                                {
                                    form.DialogResult = Forms.DialogResult.Cancel;
                                    form.Close();
                                    return;
                                }
                            }
                            snippetForm.Close();
                        };

                        snippetForm.ShowDialog(ModalOwner.Get());

                        _pretenderOverlay?.Hide();
                    }
                    else
                    {
                        _pretenderOverlay?.Hide();
                        snippetForm.ShowDialog(ModalOwner.Get());
                    }
                }
            }
            else if (snippetHost != null && !snippetHost.IsDisposed)
            {
                // A cancel raised before the snippet opened disposes it without showing anything
                // or running alerts.
                if (_overlayCancelRequested)
                {
                    try { snippetHost.Dispose(); } catch { }
                    return;
                }

                // Register cancel before ShowDialog so the overlay can close the snippet.
                if (_pretenderOverlay != null)
                {
                    // Closing the snippet ends its ShowDialog; any exception from Close is
                    // ignored.
                    _pretenderOverlay.CancelRequested += (s, e) =>
                    {
                        try { snippetHost.Close(); } catch { }
                    };
                }

                using (snippetHost)
                {
                    snippetHost.TopMost = true;
                    snippetHost.ShowDialog(ModalOwner.Get());
                    // The calculated cart is read before the using block disposes the form.
                    calculatedCart = snippetHost.CalculatedCart;
                }

                _pretenderOverlay?.Hide();

                // Alerts run only when no cancel was raised, with a fresh CartProcessor for the
                // same ticket.
                if (!_overlayCancelRequested)
                    ShowAlerts(calculatedCart, new CartProcessor(_service, ticket, DiscountSets.ItemLevelDiscountId, DiscountSets.OrderLevelDiscountId));
            }
        }

        /// <summary>
        /// True for any first argument except voidcurrentticket and configuration, compared
        /// ignoring case; false when there are no arguments.
        /// </summary>
        private static bool ShouldShowOverlay(string[] args)
        {
            return args != null && args.Length > 0
                && !args[0].Equals("voidcurrentticket", StringComparison.OrdinalIgnoreCase)
                && !args[0].Equals("configuration", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Sends keyStroke, or KEY_STROKE when it is null, to the register window. KEY_STROKE must
        /// be set even when another keystroke is passed; if it is blank a message is shown and
        /// nothing is sent, with no exception.
        /// </summary>
        private static void SendKeyStroke(string keyStroke = null)
        {
            if (string.IsNullOrWhiteSpace(POSLibrary.Helpers.Configurations.Instance.KEY_STROKE))
            {
                MessageBox.Show("Please add a KeyStroke to the Counterpoint Hold and Recall Button and type the button selected in the lorlaVel Master Settings.", "lorlaVel Counterpoint Connector", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return;
            }

            try
            {
                bool delivered = KeyStrokeHelper.SendKeyStroke(keyStroke ?? POSLibrary.Helpers.Configurations.Instance.KEY_STROKE, activateCounterpoint: true);

                // A delivery failure is logged here and thrown; the when filter skips it because
                // of its could-not-be-found text, so it is not logged twice, shows no message box
                // and reaches the caller as is.
                if (!delivered)
                {
                    var deliveryFailMessage =
                        "Unable to send KeyStroke to Counterpoint — the Counterpoint window could not be found or focused. " +
                        "KeyStroke: " + POSLibrary.Helpers.Configurations.Instance.KEY_STROKE + ". " +
                        "Please manually press Hold and Recall and try again.";
                    _logger.WriteLogError(new Exception(deliveryFailMessage), "SendKeyStroke");
                    throw new Exception(deliveryFailMessage);
                }
            }
            catch (Exception ex) when (!ex.Message.Contains("could not be found or focused"))
            {
                _logger.WriteLogError(ex, "Unable to send KeyStroke to Counterpoint. KeyStroke: " + POSLibrary.Helpers.Configurations.Instance.KEY_STROKE);
                MessageBox.Show("Unable to send KeyStroke to Counterpoint. KeyStroke: " + POSLibrary.Helpers.Configurations.Instance.KEY_STROKE + " Please manually press hold and recall to get changes. Exception: " + ex?.Message, "lorlaVel Counterpoint Connector", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                throw;
            }
        }

        private static void ShowAlerts(CalculatedCart calculatedCart, CartProcessor cartProcessor)
        {
            new AlertProcessor(calculatedCart, cartProcessor).Process();
        }

        /// <summary>
        /// Repeats the Application setup that Main also runs and registers the assembly resolver.
        /// </summary>
        private static void SystemSetupResolver()
        {
            Forms.Application.EnableVisualStyles();
            Forms.Application.SetCompatibleTextRenderingDefault(false);
            SetupResolver();
        }

        /// <summary>
        /// Holds the first argument once CheckForArguments runs; IsConfiguration and
        /// CheckIfbLoyalIsEnabled read it.
        /// </summary>
        private static string _argument;
        private static bool CheckForArguments(string[] arguments)
        {
            // Null or empty arguments show the setup message and stop the run.
            if (arguments?.Length > 0)
            {
                _argument = arguments[0];
                return true;
            }
            MessageBox.Show("Argument is missing from the touchscreen codes. Please check the lorlaVel Buttons and view the setup guide for more information if needed.", "lorlaVel Counterpoint Connector", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            return false;
        }

        private static bool CheckDiscountSets()
        {
            // Shows the discount rule warning and returns false when DiscountSets reports no sets.
            if (!DiscountSets.IsDiscountSets())
            {
                new frmbLoyalDiscountRuleWarning().ShowDialog();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds a service without a session key to request one for DEVICE_CODE and STORE_CODE. An
        /// empty reply shows the offline warning and returns an empty string for IsNoSessionKey to
        /// catch; an exception shows its message and any inner message, then is rethrown to
        /// SetSessionAndServicesAsync.
        /// </summary>
        private static async Task<string> GetSessionKeyAsync()
        {
            var sessionKey = string.Empty;

            try
            {
                var lorlaVelService = new LoyaltyEngineServices(_serviceUrls, null);

                sessionKey = await lorlaVelService.GetSessionKeyAsync(POSLibrary.Helpers.Configurations.Instance.DEVICE_CODE, POSLibrary.Helpers.Configurations.Instance.STORE_CODE).ConfigureAwait(true);

                if (string.IsNullOrEmpty(sessionKey))
                {
                    new frmServerOfflineWarning().ShowDialog();
                    return string.Empty;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("lorlaVel GetSessionAsync API Error - " + ex.Message);
                if (ex.InnerException != null && !string.IsNullOrEmpty(ex.InnerException.Message))
                {
                    MessageBox.Show("lorlaVel GetSessionAsync API InnerException Error - " + ex.InnerException.Message);
                }
                throw;
            }

            return sessionKey;
        }

        /// <summary>
        /// Requires _helper, so it must follow CheckPrerequisites.
        /// </summary>
        private static void ResetCurrentCart()
        {
            _helper.ResetCartFlags();
        }

        /// <summary>
        /// Runs on a pool thread from Run. When the tables hold no cart, CheckIfManager gets a null
        /// cashier code and the ticket carries a new Cart with a fresh Guid instead of null.
        /// </summary>
        private static HoldTicket GetHoldTicket()
        {
            Guid cartUid = _helper.GetFirstCartUid();

            Cart lorlaVelCart = _helper.GetCartFrombLoyalTable(cartUid);
            var isManager = _helper.CheckIfManager(lorlaVelCart?.CashierCode);

            return new HoldTicket()
            {
                STATION_ID = POSLibrary.Helpers.Configurations.Instance.DEVICE_CODE,
                STORE_ID = POSLibrary.Helpers.Configurations.Instance.STORE_CODE,
                SLS_REP = lorlaVelCart?.CashierCode,
                TICKET_NO = lorlaVelCart?.SourceExternalId,
                IsManager = isManager,
                lorlaVelCart = lorlaVelCart ?? new Cart() { Uid = Guid.NewGuid() },
                CustomerCategoryCode = POSLibrary.Helpers.Configurations.Instance.CUSTOMER_CATEGORY_CODE
            };
        }

        private static void ShowMasterSettings()
        {
            new frmConfiguration().ShowDialog();
        }

        /// <summary>
        /// When the connector is disabled, every action except pretender and voidcurrentticket
        /// shows the enable dialog and reloads the configuration, so enabling there takes effect in
        /// this run. Pretender and voidcurrentticket return false without a dialog. The result is
        /// always the current ENABLE_lorlaVel value.
        /// </summary>
        private static bool CheckIfbLoyalIsEnabled()
        {
            if (!POSLibrary.Helpers.Configurations.Instance.ENABLE_lorlaVel)
                if (!_argument.Equals("pretender", StringComparison.InvariantCultureIgnoreCase) &&
                    !_argument.Equals("voidcurrentticket", StringComparison.InvariantCultureIgnoreCase))
                {
                    new frmDisableEnablebLoyal().ShowDialog();
                    POSLibrary.Helpers.Configurations.Instance = new ConfigurationRepository().Get();
                }
            return POSLibrary.Helpers.Configurations.Instance.ENABLE_lorlaVel;
        }

        /// <summary>
        /// Both test-pass flags must be set, or the warning form is shown and the run stops. On
        /// success the browser fix is applied before LaunchSnippet opens any screen.
        /// </summary>
        private static bool CheckForAllSettings()
        {
            if (!POSLibrary.Helpers.Configurations.Instance.IS_LORLAVEL_SETTINGS_TESTPASS
                || !POSLibrary.Helpers.Configurations.Instance.IS_NCR_SETTINGS_TESTPASS)
            {
                new frmConfigurationSettingsWarning().ShowDialog();
                return false;
            }
            WebBrowserHelper.FixBrowserVersion();
            return true;
        }

        private static void SetupResolver()
        {
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomainOnAssemblyResolve;
        }

        /// <summary>
        /// Any request for a Newtonsoft.Json assembly, whatever version it names, is answered with
        /// the one loaded through JsonSerializer, so libraries built against another version still
        /// bind; other names return null and resolve as usual.
        /// </summary>
        private static Assembly CurrentDomainOnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            if (args.Name.StartsWith("Newtonsoft.Json"))
                return typeof(Newtonsoft.Json.JsonSerializer).Assembly;

            return null;
        }

        /// <summary>
        /// Returns the four-part assembly version string that CheckConnectorVersionAsync compares
        /// with the stored VERSION.
        /// </summary>
        private static string GetVersion()
        {
            var assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version;
            if (assemblyVersion != null)
                return assemblyVersion.ToString();
            return null;
        }
    }
}
