/*
 * Calls the payment engine for the add-in's card operations. Store and device codes come from the
 * settings, except for UnauthorizeAsync, which takes them; gift card credit and charge carry the
 * gift card tender code, a credit by customer the loyalty tender code. Every call uses a fresh
 * client that is closed, or aborted on failure, before the call returns; the token only abandons
 * the wait, the operation may still take effect on the server.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using lorlaVel.Utilities;
using POSLibrary.Helpers;
using ralraRix.GiftAndLoyalty;
using ralraRix.PaymentEngine;

namespace ralraRix.Helper
{
    public class PaymentEngineService : IPaymentEngineService
    {
        private readonly Func<PaymentEngineClient> _serviceFactory;
        private readonly string _accessKey;

        public PaymentEngineService(Func<PaymentEngineClient> serviceFactory, string accessKey)
        {
            Guard.NotNull(serviceFactory, "serviceFactory");
            Guard.NotNullOrWhitespace(accessKey, "accessKey");

            _serviceFactory = serviceFactory;
            _accessKey = accessKey;
        }

        private static string StoreCode => Configurations.Instance.STORE_CODE;
        private static string DeviceCode => Configurations.Instance.DEVICE_CODE;

        public Task<CardResponse> GiftCardActivateAsync(string customerCode, string cardNumber, decimal amount, CancellationToken token)
            => CallService(token, svc => svc.GiftCardActivateAsync(_accessKey, StoreCode, DeviceCode,
                new GiftCardActivateRequest { CardNumber = cardNumber, CustomerCode = customerCode, Amount = amount }));

        public Task<CardResponse> GiftCardCreditAsync(string cardNumber, decimal amount, CancellationToken token)
            => CallService(token, svc => svc.CardCreditAsync(_accessKey, StoreCode, DeviceCode,
                new CardCreditRequest { CardNumber = cardNumber, Amount = amount, TenderCode = Configurations.Instance.GIFTCARD_TENDER_CODE }));

        public Task<CardResponse> GiftCardChargeAsync(string cardNumber, decimal amount, CancellationToken token)
            => CallService(token, svc => svc.CardRedeemAsync(_accessKey, StoreCode, DeviceCode,
                new CardRedeemRequest { CardNumber = cardNumber, Amount = amount, TenderCode = Configurations.Instance.GIFTCARD_TENDER_CODE }));

        public Task<CardResponse> CreditByUidAsync(Guid customerUid, decimal amount, CancellationToken token)
            => CallService(token, svc => svc.CardCreditAsync(_accessKey, StoreCode, DeviceCode,
                new CardCreditRequest { CustomerUid = customerUid, Amount = amount, TenderCode = Configurations.Instance.LOYALTY_TENDER_CODE }));

        public Task<CardResponse> RedeemByUidAsync(Guid customerUid, Guid commandUid, decimal amount, string tenderCode, CancellationToken token)
            => CallService(token, svc => svc.CardRedeemAsync(_accessKey, StoreCode, DeviceCode,
                new CardRedeemRequest { CustomerUid = customerUid, CommandUid = commandUid.ToString(), Amount = amount, TenderCode = tenderCode }));

        /// <summary>
        /// Releases the hold held under the transaction code; no amount is sent.
        /// </summary>
        public Task<CardResponse> UnauthorizeAsync(string transactionCode, string storeCode, string deviceCode, CancellationToken token)
            => CallService(token, svc => svc.CardReleaseAsync(_accessKey, storeCode, deviceCode,
                new CardReleaseRequest { TransactionCode = transactionCode }));

        /// <summary>
        /// Places a hold of the transaction's amount; the reply's TransactionCode names the hold.
        /// </summary>
        public Task<CardResponse> AuthorizeCardAsync(TenderTransaction trans, CancellationToken token)
            => CallService(token, svc => svc.CardAuthorizeAsync(_accessKey, StoreCode, DeviceCode,
                new CardAuthorizeRequest { CardNumber = trans.CardNumber, CustomerCode = trans.CustomerCode, TenderCode = trans.TenderCode, Amount = trans.Amount, Swiped = trans.Swiped }));

        public Task<CardResponse> GiftCardBalanceAsync(string customerCode, string cardNumber, string tenderCode, bool swiped, CancellationToken token)
            => CallService(token, svc => svc.GetCardBalanceAsync(_accessKey, StoreCode, DeviceCode,
                new CardBalanceRequest { CustomerCode = customerCode, CardNumber = cardNumber, Swiped = swiped, TenderCode = tenderCode }));

        private async Task<T> CallService<T>(CancellationToken cancelToken, Func<PaymentEngineClient, Task<T>> serviceCall)
        {
            var svc = _serviceFactory();

            try
            {
                var tasks = new List<Task>(2);

                var responseTask = serviceCall(svc);
                tasks.Add(responseTask);

                if (cancelToken != CancellationToken.None)
                    tasks.Add(TaskFromCancelToken(cancelToken));

                var completedTask = await Task.WhenAny(tasks).ConfigureAwait(false);

                // Close runs only after the response has been awaited; if the awaited response or
                // Close throws, or the call is cancelled, the catch aborts the channel instead.
                if (completedTask == responseTask)
                {
                    var result = await responseTask.ConfigureAwait(false);
                    svc.Close();
                    return result;
                }
                else
                    throw new OperationCanceledException(cancelToken);
            }
            catch (Exception)
            {
                // Abort rather than Close, because Close on a faulted channel throws and would hide
                // the original exception.
                svc.Abort();
                throw;
            }
        }

        private static Task TaskFromCancelToken(CancellationToken token)
        {
            var tcs = new TaskCompletionSource<bool>();
            token.Register(() => { tcs.TrySetCanceled(); }, false);
            return tcs.Task;
        }
    }
}
