/*
 * Defines the asynchronous payment-engine card operations: activate, credit, charge, redeem,
 * balance, capture and release. Each returns a CardResponse and takes a CancellationToken.
 */
using System.Threading;
using System.Threading.Tasks;
using ralraRix.PaymentEngine;

namespace DataSyncService.Helper.SubmitCart {
  public interface IPaymentEngineService {
    Task<CardResponse> GiftCardActivateAsync(string customerCode, string cardNumber, decimal amount, string storeCode, string deviceCode, CancellationToken token);
    /// <summary>
    /// Credit and charge take cardNumber before customerCode. Activate and balance take them in the
    /// opposite order, so check positions when calling.
    /// </summary>
    Task<CardResponse> GiftCardCreditAsync(string cardNumber, string customerCode, string tenderCode, decimal amount, string storeCode, string deviceCode, CancellationToken token);
    Task<CardResponse> GiftCardChargeAsync(string cardNumber, string customerCode, string tenderCode, decimal amount, string storeCode, string deviceCode, CancellationToken token);
    Task<CardResponse> CreditByCustomerCodeAsync(string customerCode, decimal amount, string tenderCode, string storeCode, string deviceCode, CancellationToken token);
    Task<CardResponse> RedeemByCustomerCodeAsync(string customerCode, decimal amount, string tenderCode, string storeCode, string deviceCode, CancellationToken token);
    /// <summary>
    /// Balance takes no store or device code, unlike every other operation.
    /// </summary>
    Task<CardResponse> GiftCardBalanceAsync(string customerCode, string cardNumber, string tenderCode, bool swiped, CancellationToken token);

    /// <summary>
    /// Capture and release identify the payment only by transactionCode.
    /// </summary>
    Task<CardResponse> CaptureAsync(string transactionCode, decimal amount, string storeCode, string deviceCode, CancellationToken token);
    Task<CardResponse> UnauthorizeAsync(string transactionCode, string storeCode, string deviceCode, CancellationToken token);
  }

}
