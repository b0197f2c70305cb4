/*
 * Builds the payment service for the add-in: BasicHttpBinding (SOAP 1.1) at
 * {PaymentApiUrl}/WS35/Paymentengine.svc, transport security for https, and a new client per call.
 */
using System;
using System.ServiceModel;
using lorlaVel.Connectors;
using ralraRix.PaymentEngine;

namespace ralraRix.Helper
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

        public PaymentEngineService GetPaymentService()
        {
            return new PaymentEngineService(GetPaymentClient, _accessKey);
        }

        private PaymentEngineClient GetPaymentClient()
        {
            // The service path is appended to the configured base URL, so that URL should not end
            // with a slash.
            var address = new EndpointAddress(_serviceUrls.PaymentApiUrl + "/WS35/Paymentengine.svc");
            var mode = address.Uri.Scheme.Equals("http", StringComparison.InvariantCultureIgnoreCase)
                ? BasicHttpSecurityMode.None : BasicHttpSecurityMode.Transport;

            return new PaymentEngineClient(new BasicHttpBinding(mode)
            {
                MaxReceivedMessageSize = 6553500,
                ReaderQuotas = { MaxStringContentLength = 65535 }
            }, address);
        }
    }
}
