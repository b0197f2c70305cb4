/*
 * The WCF client of the payment engine contract in Reference.cs. On Mono the Task-returning
 * operations of a WCF client never complete, so each …Async method runs the synchronous operation
 * on a pool task.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;

namespace ralraRix.PaymentEngine
{
    public class PaymentEngineClient : ClientBase<PaymentEngine>
    {
        public PaymentEngineClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        private Task<CardResponse> Run(Func<PaymentEngine, CardResponse> call) => Task.Run(() => call(Channel));

        public Task<CardResponse> GetCardBalanceAsync(string deviceAccessKey, string storeCode, string deviceCode, CardBalanceRequest request)
            => Run(c => c.GetCardBalance(deviceAccessKey, storeCode, deviceCode, request));

        public Task<CardResponse> CardAuthorizeAsync(string deviceAccessKey, string storeCode, string deviceCode, CardAuthorizeRequest request)
            => Run(c => c.CardAuthorize(deviceAccessKey, storeCode, deviceCode, request));

        public Task<CardResponse> CardReleaseAsync(string deviceAccessKey, string storeCode, string deviceCode, CardReleaseRequest request)
            => Run(c => c.CardRelease(deviceAccessKey, storeCode, deviceCode, request));

        public Task<CardResponse> CardCaptureAsync(string deviceAccessKey, string storeCode, string deviceCode, CardCaptureRequest request)
            => Run(c => c.CardCapture(deviceAccessKey, storeCode, deviceCode, request));

        public Task<CardResponse> CardCreditAsync(string deviceAccessKey, string storeCode, string deviceCode, CardCreditRequest request)
            => Run(c => c.CardCredit(deviceAccessKey, storeCode, deviceCode, request));

        public Task<CardResponse> CardRedeemAsync(string deviceAccessKey, string storeCode, string deviceCode, CardRedeemRequest request)
            => Run(c => c.CardRedeem(deviceAccessKey, storeCode, deviceCode, request));

        public Task<CardResponse> GiftCardActivateAsync(string deviceAccessKey, string storeCode, string deviceCode, GiftCardActivateRequest request)
            => Run(c => c.GiftCardActivate(deviceAccessKey, storeCode, deviceCode, request));
    }
}
