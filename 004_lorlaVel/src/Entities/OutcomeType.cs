/*
 * Outcome events numbered 1 to 16 across groups set off by line comments, so each group is a value
 * range: admissions 1 to 5, email 6 to 11, coupon 12 to 13 and step 14 to 16.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities
{
	public enum OutcomeType
	{
		[OriginalName("OutcomeType_Undefined")]
		Undefined = 0,

		// Admissions
		[OriginalName("OutcomeType_Entered")]
		Entered = 1,
		[OriginalName("OutcomeType_AlertRaised")]
		AlertRaised = 2,
		[OriginalName("OutcomeType_AlertResponded")]
		AlertResponded = 3,
		[OriginalName("OutcomeType_SendRequested")]
		SendRequested = 4,
		[OriginalName("OutcomeType_SendSuppressed")]
		SendSuppressed = 5,

		// Email Metrics
		[OriginalName("OutcomeType_Sent")]
		Sent = 6,
		[OriginalName("OutcomeType_Delivered")]
		Delivered = 7,
		/// <summary>
		/// Failed shares its member name with Failed in RequestStatus and MessageStatus; the
		/// OutcomeType_ prefix keeps the wire names apart.
		/// </summary>
		[OriginalName("OutcomeType_Failed")]
		Failed = 8,
		[OriginalName("OutcomeType_Opened")]
		Opened = 9,
		[OriginalName("OutcomeType_Clicked")]
		Clicked = 10,
		[OriginalName("OutcomeType_OptedOut")]
		OptedOut = 11,

		// Coupon Metrics
		[OriginalName("OutcomeType_CouponAwarded")]
		CouponAwarded = 12,
		[OriginalName("OutcomeType_CouponRedeemed")]
		CouponRedeemed = 13,

		// Step Metrics
		[OriginalName("OutcomeType_Converted")]
		Converted = 14,
		[OriginalName("OutcomeType_Waiting")]
		Waiting = 15,
		[OriginalName("OutcomeType_Exited")]
		Exited = 16,
	}
}
