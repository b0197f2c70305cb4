/*
 * Reasons for an adjustment, numbered 0 to 10 and mapped to ReasonType_ protobuf names; they span
 * inventory returns and adjustments, discounts, cancellations, reminders and account or loyalty
 * changes.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities;

public enum ReasonType
{
	/// <summary>
	/// Undefined at 0 is what an unset reason reads as.
	/// </summary>
	[OriginalName("ReasonType_Undefined")]
	Undefined = 0,

	[OriginalName("ReasonType_ReturnToMainInventory")]
	ReturnToMainInventory = 1,

	[OriginalName("ReasonType_ReturnToOfflineInventory")]
	ReturnToOfflineInventory = 2,

	[OriginalName("ReasonType_ManualInventoryAdjustment")]
	ManualInventoryAdjustment = 3,

	[OriginalName("ReasonType_OfflineInventoryAdjustment")]
	OfflineInventoryAdjustment = 4,

	[OriginalName("ReasonType_CustomerDiscount")]
	CustomerDiscount = 5, 

	[OriginalName("ReasonType_AccountAdjustment")]
    AccountAdjustment = 6,

	[OriginalName("ReasonType_CustomerCancel")]
	CustomerCancel = 7,

	[OriginalName("ReasonType_CustomerReminder") ]
	CustomerReminder = 8,

	[OriginalName("ReasonType_CouponDiscount")] 
	CouponDiscount = 9,
		
	[OriginalName("ReasonType_LoyaltyAdjustment")]
	LoyaltyAdjustment = 10
}
