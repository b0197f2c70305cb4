/*
 * Defines the asynchronous card operations the add-in calls: gift card activation, credit, charge
 * and balance by card number, credit and redeem by customer Guid, authorization of a tender
 * transaction, and its reversal by transaction, store and device codes. Every call takes a
 * CancellationToken and yields a CardResponse, the reply type of the payment service reference.
 */
using System.Threading;
using System.Threading.Tasks;
using ralraRix.GiftAndLoyalty;
using ralraRix.PaymentEngine;

namespace ralraRix.Helper
{
    public interface IPaymentEngineService
    {
        Task<CardResponse> GiftCardActivateAsync(
            string customerCode,
            string cardNumber,
            decimal amount,
            CancellationToken token);

        Task<CardResponse> GiftCardCreditAsync(string cardNumber, decimal amount, CancellationToken token);

        Task<CardResponse> GiftCardChargeAsync(string cardNumber, decimal amount, CancellationToken token);

        Task<CardResponse> CreditByUidAsync(
            System.Guid customerUid,
            decimal amount,
            CancellationToken token);

        Task<CardResponse> RedeemByUidAsync(
            System.Guid customerUid,
            System.Guid commandUid,
            decimal amount,
            string tenderCode,
            CancellationToken token);

        Task<CardResponse> UnauthorizeAsync(
            string transactionCode,
            string storeCode,
            string deviceCode,
            CancellationToken token);

        /// <summary>
        /// Takes the whole tender transaction instead of separate card and amount values.
        /// </summary>
        Task<CardResponse> AuthorizeCardAsync(TenderTransaction trans, CancellationToken token);

        Task<CardResponse> GiftCardBalanceAsync(
            string customerCode,
            string cardNumber,
            string tenderCode,
            bool swiped,
            CancellationToken token);
    }
}
