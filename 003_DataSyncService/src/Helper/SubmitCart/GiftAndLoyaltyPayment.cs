/*
 * Holds the data for one gift card or loyalty payment on a cart: card, tender, transaction code,
 * amount and order. It also carries flags for deleted, submitted and voided states, and has no
 * behaviour.
 */
using System;

namespace DataSyncService.Helper.SubmitCart {
  public class GiftAndLoyaltyPayment {
    public Guid CartUid { get; set; }

    public string CustomerCode { get; set; }

    public string CardNumber { get; set; }

    public string TenderCode { get; set; }

    public string TransactionCode { get; set; }

    public decimal Amount { get; set; }

    public int PaymentSequenceNumber { get; set; }

    public bool IsDeleted { get; set; }

    public bool IsGiftCard { get; set; }
    public bool IsSubmitted { get; set; }
    public bool IsVoided { get; set; }
  }

}
