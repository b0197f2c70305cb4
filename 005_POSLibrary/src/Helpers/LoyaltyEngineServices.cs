/*
 * Wraps a loyalty web service client for a point-of-sale host, with one method per remote device,
 * session or cart call. The constructor builds the shared client, hooks an assembly resolver and
 * sets a process-wide snippet URL, and every other method depends on that setup. Most methods
 * catch failures, log them, and then either show a blocking message box and return null, return
 * null silently, or rethrow. Shipping lookup and submit have no catch, so their errors reach the
 * caller.
 */
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using lorlaVel.Connectors;
using lorlaVel.Connectors.LoyaltyEngine;
using lorlaVel.Utilities;
using System.Windows.Forms;
using System.Threading;


namespace POSLibrary.Helpers
{
    public class LoyaltyEngineServices
    {
        /// <summary>
        /// Caption shown on every message box that ShowError opens.
        /// </summary>
        private const string MessageCaption = "lorlaVel Counterpoint Connector";

        /// <summary>
        /// Created in the constructor and used by every public method, so it stays null if the
        /// constructor skipped creating it.
        /// </summary>
        private LoyaltyService _service;
        private Configurations _configurationHelper = Configurations.Instance;
        private LoggerHelper _logger = LoggerHelper.Instance;
        /// <summary>
        /// Its token is passed only to device registration, and nothing in this class cancels it.
        /// </summary>
        private CancellationTokenSource _cancelSource = new CancellationTokenSource();

        /// <summary>
        /// When sessionKey is null, the configured access key is used instead.
        /// </summary>
        public LoyaltyEngineServices(ServiceUrls serviceUrls, string sessionKey = null)
        {
            Guard.NotNull(serviceUrls, "ServiceUrls cannot be null", null);

            // Runs before the client is built, so a request for Newtonsoft.Json during its
            // construction can already be resolved.
            SetupResolver();

            if (serviceUrls != null)
            {
                _service = new LoyaltyService(new System.Net.Http.HttpClient(),
                    serviceUrls.LoyaltyEngineApiUrl, sessionKey ?? _configurationHelper.ACCESS_KEY);

                // The configured snippet URL wins unless it is null, empty or whitespace, in which
                // case the service URL set supplies it. The target is static, so this affects the
                // whole process.
                SnippetConfiguration.SNIPPET_Config_URL = !string.IsNullOrWhiteSpace(_configurationHelper.SNIPPET_URL) ? _configurationHelper.SNIPPET_URL : serviceUrls.POSSnippetsUrl;
            }
        }

        private static void ShowError(string message)
        {
            // Blocks the calling thread until the user clicks OK, and DefaultDesktopOnly shows the
            // box on the active desktop.
            MessageBox.Show(message, MessageCaption, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
        }

        public async Task<DeviceProfile> RegisterAsync(string version)
        {
            try
            {
                return await _service.SystemResource.RegisterDeviceAsync(new RegisterDeviceCommand() { MachineName = Environment.MachineName, Version = version }, _cancelSource.Token).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _logger.WriteLogError(ex, "Unable to RegisterDevice.");
                ShowError("Unable to Register with lorlaVel.");
                // The user has already been told at this point, so callers only need to treat null
                // as failure.
                return null;
            }
        }

        public async Task<(string allocationCode, string salesTaxCode)> GetbLoyalShippingInformationAsync()
        {
            // Device and store codes come from the configuration singleton rather than from
            // parameters, and exceptions are not caught here.
            var profile = await _service.SystemResource.GetDeviceProfileAsync(POSLibrary.Helpers.Configurations.Instance.DEVICE_CODE, POSLibrary.Helpers.Configurations.Instance.STORE_CODE).ConfigureAwait(false);
            // If the profile is null, both tuple elements are null.
            return (allocationCode: profile?.ShippingAllocationCode, salesTaxCode: profile?.SalesTaxAllocationCode);
        }

        private static void SetupResolver()
        {
            // Removing the handler first keeps a single subscription no matter how many instances
            // are built. Removing a handler that was never added does nothing.
            AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomainOnAssemblyResolve;
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomainOnAssemblyResolve;
        }

        private static System.Reflection.Assembly CurrentDomainOnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            // A prefix match means any version or culture requested for Newtonsoft.Json gets the
            // assembly already loaded here. Returning null leaves the failure to the runtime.
            if (args.Name.StartsWith("Newtonsoft.Json"))
                return typeof(JsonSerializer).Assembly;
            return null;
        }

        public async Task<string> GetSessionKeyAsync(string deviceCode, string storeCode)
        {
            try
            {
                var session = await _service.SystemResource.GetSessionAsync(deviceCode, storeCode).ConfigureAwait(false);
                // A null session throws here, and the catch turns that into a null result.
                return session.Key;
            }
            catch (Exception ex)
            {
                _logger.WriteLogError(ex, "LoyaltyEngineServices GetSessionAsync");
                // No message box is shown, so the caller sees only null.
                return null;
            }
        }

        public async Task<CalculatedCart> GetCartBySourceExternalIdAsync(string cartSourceExternalId, string deviceCode = null, string storeCode = null)
        {
            try
            {
                return await _service.CartResource.GetBySourceExternalIdAsync(cartSourceExternalId, deviceCode, storeCode).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _logger.WriteLogError(ex, "LoyaltyEngineServices GetCartBySourceExternalId");
                ShowError($"Unable to get ticket in lorlaVel. Exception:{ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Same flow as the lookup above, but keyed by the cart's Guid.
        /// </summary>
        public async Task<CalculatedCart> GetCartAsync(Guid cartUid, string deviceCode = null, string storeCode = null)
        {
            try
            {
                return await _service.CartResource.GetAsync(cartUid, deviceCode, storeCode).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _logger.WriteLogError(ex, "LoyaltyEngineServices GetCartBySourceExternalId");
                ShowError($"Unable to get ticket in lorlaVel. Exception:{ex.Message}");
                return null;
            }
        }

        public async Task<CartApproval> ApproveCartAsync(ApproveCartCommand approveCommand)
        {
            try
            {
                return await _service.CartResource.ApproveAsync(approveCommand).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _logger.WriteLogError(ex, "LoyaltyEngineServices ApproveCartAsync");
                ShowError($"Unable to approve ticket in lorlaVel. Exception:{ex.Message}");
                return null;
            }
        }

        public async Task<CalculatedCart> CalculateCartAsync(CalculateCartCommand calculateCartCommand)
        {
            try
            {
                return await _service.CartResource.CalculateAsync(calculateCartCommand).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _logger.WriteLogError(ex, "LoyaltyEngineServices CalculateCartAsync");
                ShowError($"Unable to calculate ticket in lorlaVel. Exception:{ex.Message}");
                // Unlike its sibling methods, this rethrows after showing the message, so callers
                // must handle the exception themselves.
                throw ex;
            }
        }

        public async Task<CartCommitment> CommitAsync(CommitCartCommand commitCommand)
        {
            try
            {
                return await _service.CartResource.CommitAsync(commitCommand).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _logger.WriteLogError(ex, "LoyaltyEngineServices CommitAsync");
                // A commit failure is only logged, with no message box.
                return null;
            }
        }

        public async Task<CartCommitment> SubmitAsync(SubmitCartCommand submitCommand)
        {
            // With no catch here, any service or network error propagates to the caller.
            return await _service.CartResource.SubmitAsync(submitCommand).ConfigureAwait(false);

        }
    }
}
