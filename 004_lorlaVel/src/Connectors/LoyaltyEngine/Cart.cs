/*
 * Data shapes exchanged with the loyalty engine. A Cart of lines and payments, with an optional
 * Customer, is sent in; CalculatedCart, CartApproval, CartCommitment and CommandResponse come back
 * from CartResource calls. The classes hold no logic, amounts are decimals, and each collection is
 * an IList property that stays null unless set.
 */
using System;
using System.Collections.Generic;
using lorlaVel.Entities;

namespace lorlaVel.Connectors.LoyaltyEngine
{
    /// <summary>
    /// A register ticket as the loyalty engine prices it. Discounts are absolute: Cart.Discount for
    /// the whole order, CartLine.Discount and OrderDiscount per unit.
    /// </summary>
    public class Cart
    {
        public Guid Uid { get; set; }
        public string SourceExternalId { get; set; }
        public string ReferenceNumber { get; set; }
        public string CashierCode { get; set; }
        public Customer Customer { get; set; }
        public IList<CartLine> Lines { get; set; }
        public IList<CartPayment> Payments { get; set; }
        public decimal Discount { get; set; }
        public string DiscountReasonCode { get; set; }
        public bool ExternallyAppliedDiscount { get; set; }
    }

    public class CartLine
    {
        public string ExternalId { get; set; }
        public string ProductCode { get; set; }
        public string ProductName { get; set; }
        public string DepartmentCode { get; set; }
        public string CategoryCode { get; set; }
        public decimal Price { get; set; }
        public PriceSource PriceSource { get; set; }
        public decimal SalePrice { get; set; }
        public string SalePriceReasonCode { get; set; }
        public decimal Quantity { get; set; }
        public decimal Discount { get; set; }
        public string DiscountReasonCode { get; set; }
        public bool ExternallyAppliedDiscount { get; set; }
        public decimal OrderDiscount { get; set; }
        public IList<TaxDetail> TaxDetails { get; set; }
    }

    public enum PriceSource
    {
        /// <summary>
        /// RetailPrice is the only member and equals zero, so a line whose PriceSource is never set
        /// already carries RetailPrice.
        /// </summary>
        RetailPrice = 0,
    }

    public class TaxDetail
    {
        public decimal Amount { get; set; }
    }

    public class CartPayment
    {
        public string TenderCode { get; set; }
        public decimal Amount { get; set; }
        public bool Captured { get; set; }
    }

    /// <summary>
    /// CurrentLoyaltyCurrency is nullable, so a reply that omits the balance leaves it null rather
    /// than zero.
    /// </summary>
    public class Customer : EntityExternal
    {
        public string Code { get; set; }
        public string FirstName { get; set; }
        public string LoyaltyCardNumber { get; set; }
        public decimal? CurrentLoyaltyCurrency { get; set; }
    }

    /// <summary>
    /// The engine's answer to calculate, get and accrue: the priced cart and its loyalty summary.
    /// </summary>
    public class CalculatedCart
    {
        public Cart Cart { get; set; }
        public LoyaltySummary LoyaltySummary { get; set; }
    }

    public class LoyaltySummary
    {
        public IList<Alert> Alerts { get; set; }
    }

    public class CartApproval
    {
        public IList<Alert> Alerts { get; set; }
    }

    /// <summary>
    /// This class has no properties, so a Commit or Submit reply gives the caller no fields to
    /// read.
    /// </summary>
    public class CartCommitment
    {
    }

    /// <summary>
    /// This class shares its simple name with its base type, so inside this namespace an
    /// unqualified CommandResponse, as used by CartResource.CancelAsync, means this derived class.
    /// </summary>
    public class CommandResponse : lorlaVel.Commands.CommandResponse
    {
    }
}
