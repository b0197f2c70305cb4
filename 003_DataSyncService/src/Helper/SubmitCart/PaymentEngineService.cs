/*
 * Implements IPaymentEngineService. Each operation builds the engine's request object and runs it
 * through CallService. The service access key is added to every call, and the store and device
 * codes are passed through except for balance. Each operation gets a new client from the injected
 * factory. CallService races the call against the cancellation token, closes the client on
 * success, aborts it on failure or cancellation, and rethrows. Besides the access key, operations
 * share no state.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ralraRix.PaymentEngine;
using lorlaVel.Utilities;

namespace DataSyncService.Helper.SubmitCart {
  public class PaymentEngineService : IPaymentEngineService {

    /// <summary>
    /// Called once per operation. The client it returns is closed or aborted inside CallService and
    /// never reused.
    /// </summary>
    private readonly Func<PaymentEngineClient> _serviceFactory;
    private readonly string _accessKey;

    public PaymentEngineService(Func<PaymentEngineClient> serviceFactory,
                                string accessKey
      ) {

      Guard.NotNull(serviceFactory, "serviceFactory");
      Guard.NotNullOrWhitespace(accessKey, "accessKey");

      _serviceFactory = serviceFactory;
      _accessKey = accessKey;
    }

    public async Task<CardResponse> GiftCardActivateAsync(string customerCode, string cardNumber, decimal amount, string storeCode, string deviceCode, CancellationToken token) {
      var request = new GiftCardActivateRequest() { CardNumber = cardNumber, CustomerCode = customerCode, Amount = amount };

      return await CallService(token, async svc =>
        await svc.GiftCardActivateAsync(_accessKey, storeCode, deviceCode, request).ConfigureAwait(false) ).ConfigureAwait(false);
    }

    public async Task<CardResponse> CaptureAsync(string transactionCode, decimal amount, string storeCode, string deviceCode, CancellationToken token) {
      var request = new CardCaptureRequest() { TransactionCode = transactionCode, Amount = amount };

      // Capture resumes on the captured context (ConfigureAwait(true)), while the other operations
      // resume without it.
      return await CallService(token, async svc =>
          await svc.CardCaptureAsync(_accessKey, storeCode, deviceCode, request).ConfigureAwait(true) ).ConfigureAwait(true);
    }

    public async Task<CardResponse> UnauthorizeAsync(string transactionCode, string storeCode, string deviceCode, CancellationToken token) {
      var request = new CardReleaseRequest() { TransactionCode = transactionCode };
      return await CallService(token, async svc =>
          await svc.CardReleaseAsync(_accessKey, storeCode, deviceCode, request).ConfigureAwait(false)).ConfigureAwait(false);
    }

    public async Task<CardResponse> GiftCardCreditAsync(string cardNumber, string customerCode, string tenderCode, decimal amount, string storeCode, string deviceCode, CancellationToken token) {
      var request = new CardCreditRequest() { CustomerCode = customerCode, TenderCode = tenderCode, CardNumber = cardNumber, Amount = amount };
      return await CallService(token, async svc =>
          await svc.CardCreditAsync(_accessKey, storeCode, deviceCode, request).ConfigureAwait(false)).ConfigureAwait(false);
    }

    public async Task<CardResponse> GiftCardChargeAsync(string cardNumber, string customerCode, string tenderCode, decimal amount, string storeCode, string deviceCode, CancellationToken token) {
      var request = new CardRedeemRequest() { CustomerCode = customerCode, TenderCode = tenderCode, CardNumber = cardNumber, Amount = amount };
      return await CallService(token, async svc =>
          await svc.CardRedeemAsync(_accessKey, storeCode, deviceCode, request).ConfigureAwait(false)).ConfigureAwait(false);
    }

    public async Task<CardResponse> CreditByCustomerCodeAsync(string customerCode, decimal amount, string tenderCode, string storeCode, string deviceCode, CancellationToken token) {
      // Uses the same request type as GiftCardCreditAsync but leaves CardNumber unset, so the
      // account is named only by customer code.
      var request = new CardCreditRequest() { CustomerCode = customerCode, TenderCode = tenderCode, Amount = amount };
      return await CallService(token, async svc =>
        await svc.CardCreditAsync(_accessKey, storeCode, deviceCode, request).ConfigureAwait(false)).ConfigureAwait(false);
    }

    public async Task<CardResponse> RedeemByCustomerCodeAsync(string customerCode, decimal amount, string tenderCode, string storeCode, string deviceCode, CancellationToken token) {
      // Only this request sets CommandUid. A new Guid is made on every call, so a repeated call
      // carries a different id.
      var request = new CardRedeemRequest() { CommandUid = Guid.NewGuid().ToString(), CustomerCode = customerCode, Amount = amount, TenderCode = tenderCode };
      return await CallService(token, async svc =>
        await svc.CardRedeemAsync(_accessKey, storeCode, deviceCode, request).ConfigureAwait(false)).ConfigureAwait(false);
    }

    public async Task<CardResponse> GiftCardBalanceAsync(string customerCode, string cardNumber, string tenderCode, bool swiped, CancellationToken token) {
      var request = new CardBalanceRequest() {
        CustomerCode = customerCode,
        CardNumber = cardNumber,
        Swiped = swiped,
        TenderCode = tenderCode
      };

      return await CallService(token, async svc =>
        await svc.GetCardBalanceAsync(_accessKey, null, null, request).ConfigureAwait(false)).ConfigureAwait(false);
    }

    /// <summary>
    /// Runs serviceCall on a new client and returns its result. When the token can cancel, the call
    /// races a task that the token cancels. If cancellation finishes first, an
    /// OperationCanceledException is thrown, the client is aborted, and the call's own task is left
    /// unawaited.
    /// </summary>
    private async Task<T> CallService<T>(CancellationToken cancelToken,
                                         Func<PaymentEngineClient, Task<T>> serviceCall) {

      var svc = _serviceFactory();

      try {
        var tasks = new List<Task>(2);

        var responseTask = serviceCall(svc);
        tasks.Add(responseTask);

        // With CancellationToken.None, the only task is the call itself, so WhenAny simply waits
        // for it.
        if( cancelToken != CancellationToken.None )
          tasks.Add(TaskFromCancelToken(cancelToken));

        var completedTask = await Task.WhenAny(tasks).ConfigureAwait(false);

        // Close runs only after the response has been awaited; if the awaited response or Close
        // throws, or the call is cancelled, the catch aborts the channel instead.
        if( completedTask == responseTask ) {
          // Awaiting here surfaces any exception from the service call, which the catch then
          // handles.
          var result = await responseTask.ConfigureAwait(false);
          svc.Close();
          return result;
        }
        else
          throw new OperationCanceledException(cancelToken);

      }
      catch( Exception ) {
        // Any exception, including cancellation, aborts the channel. The bare throw keeps the
        // original stack trace.
        svc.Abort();
        throw;
      }
    }

    /// <summary>
    /// Does the same work as the generic overload for calls that return no value.
    /// </summary>
    private async Task CallService(CancellationToken cancelToken,
                                   Func<PaymentEngineClient, Task> serviceCall) {

      var svc = _serviceFactory();

      try {

        var tasks = new List<Task>(2);

        var responseTask = serviceCall(svc);
        tasks.Add(responseTask);

        if( cancelToken != CancellationToken.None )
          tasks.Add(TaskFromCancelToken(cancelToken));

        var completedTask = await Task.WhenAny(tasks).ConfigureAwait(false);

        if( completedTask == responseTask ) {
          await responseTask.ConfigureAwait(false);
          svc.Close();
          return;
        }
        else
          throw new OperationCanceledException(cancelToken);

      }
      catch( Exception ) {
        svc.Abort();
        throw;
      }
    }

    /// <summary>
    /// Returns a task that completes only as cancelled, when the token fires. If the token is
    /// already cancelled, Register runs the callback at once. TrySetCanceled makes repeated signals
    /// harmless.
    /// </summary>
    private static Task TaskFromCancelToken(CancellationToken token) {
      var tcs = new TaskCompletionSource<bool>();
      token.Register(() => { tcs.TrySetCanceled(); }, false);
      return tcs.Task;
    }

  }

}
