/*
 * Lifecycle of a serialized asset, with a SerialStatus_ wire name for each member. Going by the
 * member notes, only Available and Awarded can still be redeemed, while Redeemed, Void and Expired
 * all bar redemption.
 */
using Google.Protobuf.Reflection;
using HotChocolate;

namespace lorlaVel.Entities
{
	public enum SerialStatus
	{
		/// <summary>
		/// Zero is what an unset field reads as, and it carries no lifecycle note.
		/// </summary>
		[OriginalName("SerialStatus_Unspecified")]
		Unspecified = 0,

		/// <summary>
		/// Asset is available to be awarded.
		/// </summary>
		[OriginalName("SerialStatus_Available")]
		Available = 1,

		/// <summary>
		/// Asset has been awarded but is not currently activated.
		/// </summary>
		[OriginalName("SerialStatus_Awarded")]
		Awarded = 2,

		/// <summary>
		/// Asset has been redeemed. A redeemed asset is no longer active, though the redemption may have placed
		/// balances into the account. The asset cannot be redeemed again as if it were available or awarded.
		/// </summary>
		[OriginalName("SerialStatus_Redeemed")]
		Redeemed = 3,

		/// <summary>
		/// Asset was voided at some point and cannot be redeemed.
		/// </summary>
		[OriginalName("SerialStatus_Void")]
		Void = 4,

		/// <summary>
		/// Asset has expired and cannot be redeemed.
		/// </summary>
		[OriginalName("SerialStatus_Expired")]
		Expired = 5,
	}
}
