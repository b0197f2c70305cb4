/*
 * Holds the data for a gift card being issued from a cart line: customer, card, tender, amount,
 * the line's external id and the transaction code.
 */
using System;

namespace DataSyncService.Helper.SubmitCart {
  public class NewGiftCard {
    public Guid CartUid { get; set; }

    public string CustomerCode { get; set; }

    public string CardNumber { get; set; }

    public string TenderCode { get; set; }

    public decimal Amount { get; set; }

    public int LineExternalId { get; set; }

    public string TransactionCode { get; set; }
  }

}
