/*
 * Creates PaymentEngineService instances whose client factory builds a new WCF PaymentEngineClient
 * for each call. The client points at the payment API URL and uses a BasicHttpBinding whose
 * security mode follows the URL scheme.
 */
using ralraRix.PaymentEngine;
using lorlaVel.Connectors;
using System;

using System.ServiceModel;
using System.ServiceModel.Channels;


namespace DataSyncService.Helper.SubmitCart
{
  public class PaymentProcessor
  {

    private ServiceUrls _serviceUrls;
    private string _accessKey;

    public PaymentProcessor(ServiceUrls serviceUrls, string accessKey)
    {
      _serviceUrls = serviceUrls;
      _accessKey = accessKey;
    }

    public PaymentEngineService GetPaymentService() {

      // Passes the method group as the factory, so a new client is built each time an operation
      // runs.
      return new PaymentEngineService(GetPaymentClient, _accessKey);

    }

    private PaymentEngineClient GetPaymentClient() {

      return GetPaymentEngineClient(new EndpointAddress(_serviceUrls.PaymentApiUrl + "/WS35/Paymentengine.svc"));
    }

    public static PaymentEngineClient GetPaymentEngineClient(EndpointAddress address) {

      return new PaymentEngineClient(GetServiceBinding(address), address);
    }

    private static BasicHttpBinding GetServiceBinding(EndpointAddress address)
    {
      // Accepts messages up to 6,553,500 bytes and string contents up to 65,535 characters.
      return new BasicHttpBinding(GetSecurityMode(address))
      {
        MaxReceivedMessageSize = 6553500,
        ReaderQuotas =
        {
          MaxStringContentLength = 65535,
        }
      };
    }

    /// <summary>
    /// Only an "http" scheme, in any letter case, turns off security. "https" and any other scheme
    /// use transport security.
    /// </summary>
    private static BasicHttpSecurityMode GetSecurityMode(EndpointAddress address)
      => address.Uri.Scheme.Equals("http", StringComparison.InvariantCultureIgnoreCase)
      ? BasicHttpSecurityMode.None : BasicHttpSecurityMode.Transport;

  }

}
