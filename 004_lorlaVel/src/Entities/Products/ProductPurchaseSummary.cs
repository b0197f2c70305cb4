/*
 * Holds one product's identity with its latest purchase date and total quantity bought, kept as a
 * decimal so fractional quantities fit.
 */
using System;

namespace lorlaVel.Entities.Products
{
  public class ProductPurchaseSummary
  {
    public int ProductId { get; set; }
    public Guid ProductUid { get; set; }
    public string ProductCode { get; set; }
    public string ProductName { get; set; }
    public DateTime LastPurchaseDate { get; set; }
    public decimal TotalQuantity { get; set; }
  }
}
