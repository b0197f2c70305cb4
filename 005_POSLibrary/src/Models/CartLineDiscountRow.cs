/*
 * Holds one discount on a cart line, keyed by product code and external line id, with its amount,
 * percent, reason code, order-discount flag and sequence number.
 */
namespace POSLibrary.Models
{
    public class CartLineDiscountRow
    {
        public string ProductCode { get; set; }
        public bool IsOrderDiscount { get; set; }
        public decimal Discount { get; set; }
        public decimal DiscountPercent { get; set; }
        public string DiscountReasonCode { get; set; }
        public string CpDiscountId { get; set; }
        public string CpDiscountCode { get; set; }
        public string LineExternalId { get; set; }
        public int DiscountSequenceNumber { get; set; }
    }
}
