/*
 * Reasons attached to inventory and accounting changes. Line comments group them, but numbering
 * runs straight through 1 to 10, so a reason's group is known only from its range: 1 to 4 are
 * inventory and 5 to 10 are accounting.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities
{
	/// <summary>
	/// Worked case from the member notes: returning 3 units under ReturnToMainInventory takes
	/// ReservedInventory down by 3 and MainInventory up by 3, while ReturnToOfflineInventory moves
	/// the same 3 into OfflineInventory instead. ManualInventoryAdjustment carries no amounts of
	/// its own; the change is found by comparing the last two inventory rows.
	/// </summary>
	public enum ReasonType
	{
		/// <summary>
		/// Zero is what an unset field reads as.
		/// </summary>
		[OriginalName("ReasonType_Undefined")]
		Undefined = 0,

		// Inventory
		/// <summary>
		/// A quantity of a product was returned from a customer cancellation into inventory that can be resold. This
		/// decrements the ReservedInventory by and increments the MainInventory by the quantity given.
		/// </summary>
		[OriginalName("ReasonType_ReturnToMainInventory")]
		ReturnToMainInventory = 1,
		/// <summary>
		/// A quantity of a product was returned from a customer cancellation into inventory that cannot be immediately
		/// resold. This decrements the ReservedInventory by and increments the OfflineInventory by the quantity given.
		/// </summary>
		[OriginalName("ReasonType_ReturnToOfflineInventory")]
		ReturnToOfflineInventory = 2,
		/// <summary>
		/// An authorized manual adjustment to the product inventory. Either MainInventory, ReservedInventory, and/or
		/// OfflineInventory have been manually changed (The system compares the last two entries in the ProductInventory
		/// table to determine exactly which columns and by how much they changed).
		/// </summary>
		[OriginalName("ReasonType_ManualInventoryAdjustment")]
		ManualInventoryAdjustment = 3,
		/// <summary>
		/// An authorized reversible (fulfill and cancel) adjustment to the product inventory. Either MainInventory,
		/// ReservedInventory, and/or OfflineInventory have been changed as part of an order fulfill or cancel in a manner
		/// other than the standard fulfill to and cancel back.
		/// </summary>
		[OriginalName("ReasonType_OfflineInventoryAdjustment")]
		OfflineInventoryAdjustment = 4,

		// Accounting
		[OriginalName("ReasonType_CustomerDiscount")]
		CustomerDiscount = 5,
		[OriginalName("ReasonType_AccountAdjustment")]
		AccountAdjustment = 6,
		[OriginalName("ReasonType_CustomerCancel")]
		CustomerCancel = 7,
		[OriginalName("ReasonType_CustomerReminder")]
		CustomerReminder = 8,
		[OriginalName("ReasonType_CouponDiscount")]
		CouponDiscount = 9,
		[OriginalName("ReasonType_LoyaltyAdjustment")]
		LoyaltyAdjustment = 10,
	}
}
