/*
 * Inventory entities for the grid. A transaction groups quantity lines under one location,
 * movement type and stock area, while SOHAllocated sets one product's stock at a location to an
 * absolute quantity.
 */
using System;
using System.Collections.Generic;
using lorlaVel.Connectors.Grid.Common.DM;

namespace lorlaVel.Connectors.Grid.Inventory
{
    public enum InventoryMovementType
    {
        Adjustment = 0,
        ExternalReset = 1
    }

    public class InventoryTransaction : IEntity
    {
        public Guid Uid { get; set; }
        public int Id { get; set; }
        public string InventoryLocationCode { get; set; }
        public InventoryMovementType MovementType { get; set; }
        public InventoryTransArea Area { get; set; }
        /// <summary>
        /// Nullable, so a transaction can be sent without a creation time.
        /// </summary>
        public DateTime? Created { get; set; }
        public List<InventoryTransactionLine> Lines { get; set; }
    }

    public class InventoryTransactionLine
    {
        public string ProductCode { get; set; }
        /// <summary>
        /// Decimal, so fractional quantities pass through without binary rounding.
        /// </summary>
        public decimal Quantity { get; set; }
    }

    /// <summary>
    /// Resets a product's stock at a location to ResetQuantity.
    /// </summary>
    public class SOHAllocated : IEntity
    {
        public Guid Uid { get; set; }
        public string InventoryLocationCode { get; set; }
        public string ProductCode { get; set; }
        public string ProductExternalId { get; set; }
        /// <summary>
        /// An absolute target level, not a change added to the current stock.
        /// </summary>
        public decimal ResetQuantity { get; set; }
    }

    public class InventoryLocation
    {
        public string Code { get; set; }
        public bool SyncCapable { get; set; }
    }
}
