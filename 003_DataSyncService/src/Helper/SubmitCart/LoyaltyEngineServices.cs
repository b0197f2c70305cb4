/*
 * Wraps the cart calls of a loyalty engine client: looking up a cart, accruing, cancelling,
 * committing and submitting. The constructor first registers an assembly-resolve handler. It then
 * stores the service URLs in a static field shared by every instance. Finally it builds one
 * LoyaltyService from a new HttpClient, the loyalty engine API URL and the access key. Each method
 * forwards to that client's cart resource. The two lookups can return null, while accrue, cancel,
 * commit and submit pass exceptions to the caller.
 */
using lorlaVel.Connectors;
using lorlaVel.Connectors.LoyaltyEngine;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Reflection;

namespace DataSyncService.Helper.SubmitCart
{
    public class LoyaltyEngineServices
    {
        /// <summary>
        /// Static, so each new instance overwrites the value seen by all others.
        /// </summary>
        public static ServiceUrls ServiceUrls;
        private LoyaltyService _service;
        public LoyaltyEngineServices(ServiceUrls serviceUrls, String accessKey)
        {
            SetupResolver();
            ServiceUrls = serviceUrls;
            _service = new LoyaltyService(new HttpClient(), serviceUrls.LoyaltyEngineApiUrl, accessKey);
        }

        /// <summary>
        /// Removing before adding keeps the handler registered once, however many instances are
        /// built.
        /// </summary>
        static void SetupResolver()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomainOnAssemblyResolve;
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomainOnAssemblyResolve;
        }

        private static Assembly CurrentDomainOnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            // Any requested Newtonsoft.Json name, whatever version it asks for, resolves to the
            // copy already loaded by this code.
            if (args.Name.StartsWith("Newtonsoft.Json"))
            {
                return typeof(JsonSerializer).Assembly;
            }

            // Returning null lets the runtime handle every other assembly as usual.
            return null;
        }

        public async Task<CalculatedCart> GetCartBySourceExternalIdAsync(String cartSourceExternalId, String deviceCode, String storeCode)
        {
            try
            {
                return  await _service.CartResource.GetBySourceExternalIdAsync(cartSourceExternalId, deviceCode, storeCode).ConfigureAwait(false);
            }
            catch (ApiException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound)
            {
                // Only a missing cart yields null; a network error or server fault reaches the
                // caller as an exception.
                return null;
            }
        }

        public async Task<CalculatedCart> GetCartAsync(Guid cartUid, String deviceCode, String storeCode)
        {
            try
            {
                // Every exception is turned into null here, not only a missing cart.
                return await _service.CartResource.GetAsync(cartUid, deviceCode, storeCode).ConfigureAwait(false);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<CalculatedCart> AccrueCartAsync(AccrueCartCommand command)
        {
            try
            {
                return  await _service.CartResource.AccrueAsync(command).ConfigureAwait(false);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<CommandResponse> CancelCartAsync(CancelCartCommand command)
        {
            try
            {
                return  await _service.CartResource.CancelAsync(command).ConfigureAwait(false);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<CartCommitment> CommitAsync(CommitCartCommand commitCommand)
        {
            try
            {
                // Unlike lookup, commit failures reach the caller as
                // exceptions.
                return  await _service.CartResource.CommitAsync(commitCommand).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public async Task<CartCommitment> SubmitAsync(SubmitCartCommand submitCommand)
        {
            try
            {
                return await _service.CartResource.SubmitAsync(submitCommand).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
