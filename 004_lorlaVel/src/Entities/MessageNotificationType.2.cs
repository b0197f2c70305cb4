/*
 * Delivery and engagement events reported for a sent message, each mapped to a
 * MessageNotificationType_ protobuf name. Values run 1 to 12 without gaps, then jump to 15, 20 and
 * 30.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities;
public enum MessageNotificationType
{
	[OriginalName("MessageNotificationType_Unspecified")]
	Unspecified = 0,

	[OriginalName("MessageNotificationType_Delivered")]
	Delivered = 1,

	[OriginalName("MessageNotificationType_Bounce")]
	Bounce = 2,

	[OriginalName("MessageNotificationType_Suppressed")]
	Suppressed = 3,

	[OriginalName("MessageNotificationType_Processed")]
	Processed = 4,

	[OriginalName("MessageNotificationType_Deferred")]
	Deferred = 5,

	[OriginalName("MessageNotificationType_Open")]
	Open = 6,

	[OriginalName("MessageNotificationType_Click")]
	Click = 7,

	[OriginalName("MessageNotificationType_SpamReport")]
	SpamReport = 8,

	[OriginalName("MessageNotificationType_Unsubscribe")]
	Unsubscribe = 9,

	[OriginalName("MessageNotificationType_Resubscribe")]
	Resubscribe = 10,

	[OriginalName("MessageNotificationType_Dropped")]
	Dropped = 11,

	[OriginalName("MessageNotificationType_Blocked")]
	Blocked = 12,

	/// <summary>
	/// 13 and 14 are unassigned; GlobalOptOut takes 15.
	/// </summary>
	[OriginalName("MessageNotificationType_GlobalOptOut")]
	GlobalOptOut = 15,

	/// <summary>
	/// Unknown is 20, distinct from Unspecified at 0.
	/// </summary>
	[OriginalName("MessageNotificationType_Unknown")]
	Unknown = 20,

	/// <summary>
	/// AccountStatusChange at 30 is the highest value.
	/// </summary>
	[OriginalName("MessageNotificationType_AccountStatusChange")]
	AccountStatusChange = 30

}
