using lorlaVel.Connectors;
using POSLibrary;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace POSLibrary.Helpers 
{
    public static class ServiceURLHelper
    {
        private static Configurations _conHelper = Configurations.Instance;
        public  static ServiceUrls ServiceUrls;

        public async static Task<ServiceUrls> GetServiceUrlsAsync()
        {
            try
            {
                if (ServiceUrls == null)
                {
                    ServiceUrls = await lorlaVelService.GetServiceUrlsAsync(new HttpClient(), _conHelper.LOGIN_DOMAIN, _conHelper.DOMAIN_URL).ConfigureAwait(false);
                }
                return ServiceUrls;
            }
            catch (Exception ex)
            {
                LoggerHelper.Instance.WriteLogError(ex, "ServiceURLHelper - GetServiceUrlsAsync");
            }
            return null;

        }
    }
}
