/*
 * Fetches service URLs once through lorlaVelService, using the login domain and domain URL from
 * the shared Configurations instance. The result is cached in a public static field.
 */
using lorlaVel.Connectors;
using POSLibrary;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace POSLibrary.Helpers 
{
    public static class ServiceURLHelper
    {
        private static Configurations _configurations = Configurations.Instance;
        public  static ServiceUrls ServiceUrls;

        public async static Task<ServiceUrls> GetServiceUrlsAsync()
        {
            try
            {
                // Only a null cache triggers a request; later calls reuse the stored result.
                if (ServiceUrls == null)
                {
                    ServiceUrls = await lorlaVelService.GetServiceUrlsAsync(new HttpClient(), _configurations.LOGIN_DOMAIN, _configurations.DOMAIN_URL).ConfigureAwait(false);
                }
                return ServiceUrls;
            }
            catch (Exception ex)
            {
                LoggerHelper.Instance.WriteLogError(ex, "ServiceURLHelper - GetServiceUrlsAsync");
            }
            // Reached when the fetch throws; the error has already been logged.
            return null;

        }
    }
}
