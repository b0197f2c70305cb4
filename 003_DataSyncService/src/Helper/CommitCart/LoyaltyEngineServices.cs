using LE = lorlaVel.Connectors.LoyaltyEngine;
using System;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace DataSyncService.Helper.CommitCart
{
    public class LoyaltyEngineServices
    {
        /// <summary>
        /// Static and overwritten by each new instance. CommitCartHelper reads it for the logging
        /// URL, so the last constructed instance decides the value.
        /// </summary>
        public static lorlaVel.Connectors.ServiceUrls ServiceUrls;
        private LE.LoyaltyService _service;
        private ConfigurationHelper _configuration = new ConfigurationHelper();

        /// <summary>
        /// Loyalty service constructor
        /// </summary> 
        public LoyaltyEngineServices(lorlaVel.Connectors.ServiceUrls serviceUrls)
        {
            SetupResolver();
            ServiceUrls = serviceUrls;
            _service = new LE.LoyaltyService(serviceUrls.LoyaltyEngineApiUrl, 
                _configuration.ACCESS_KEY);
        }

        /// <summary>
        /// Use existing Newtonsoft library
        /// </summary> 
        private static void SetupResolver()
        {
            // Removes any earlier registration first, so only one handler stays attached however
            // many instances are built.
            AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomainOnAssemblyResolve;
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomainOnAssemblyResolve;
        }

        private static Assembly CurrentDomainOnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            // Any requested Newtonsoft.Json version, whatever its version or token, is answered
            // with the already loaded assembly, so binding differences in dependencies do not fail
            // to load.
            if (args.Name.StartsWith("Newtonsoft.Json"))
                return typeof(JsonSerializer).Assembly;
            return null;
        }

        /// <summary>
        /// Check cart id exists - not in use as of now since we check ticket number via POSDBHelper
        /// </summary>
        public async Task<LE.CalculatedCart> GetCartBySourceExternalIdAsync(string cartSourceExternalId,
            string deviceCode, string storeCode)
        {
            try
            {
                var result = await _service.CartResource.GetBySourceExternalIdAsync(cartSourceExternalId,
                    deviceCode, storeCode).ConfigureAwait(true);
                return result;
            }
            catch (lorlaVel.Connectors.ApiException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound)
            {
                // Only a missing cart is reported as null; other errors reach the caller.
                return null;
            }
        }

        /// <summary>
        /// Calls an accrue for a cart...does not commit.
        /// </summary> 
        public async Task<LE.CalculatedCart> AccrueCartAsync(LE.AccrueCartCommand command)
        {
            try
            {
                var result = await _service.CartResource.AccrueAsync(command).ConfigureAwait(true);
                return result;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Calls an accrue for a cart and then commits it. This should be the last operation called.
        /// </summary> 
        public async Task<LE.CartCommitment> CommitAsync(LE.CommitCartCommand commitCommand)
        {
            try
            {
                var cartCommittment = await _service.CartResource.CommitAsync(commitCommand).ConfigureAwait(true);
                return cartCommittment;
            }
            catch (Exception ex)
            {
                // "throw ex" resets the stack trace. Callers see the exception as coming from
                // here.
                throw ex;
            }
        }

        /// <summary>
        /// Submit cart without committing it
        /// </summary> 
        public async Task<LE.CartCommitment> SubmitAsync(LE.SubmitCartCommand submitCommand)
        {
            try
            {
                var cartCommittment = await _service.CartResource.SubmitAsync(submitCommand).ConfigureAwait(true);
                return cartCommittment;
            }
            catch (Exception ex)
            {
                // Errors reach the caller rather than coming back as null.
                // ProcessUnpostedTicketAsync depends on its catch to count these as failures.
                throw ex;
            }
        } 
    }
}
