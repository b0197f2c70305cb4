/*
 * Delivery and engagement events reported about messages and recipients, each with a
 * MessageNotificationType_ wire name. Values 0 to 12 run contiguously, then jump to 15, 20 and 30,
 * leaving 13, 14, 16 to 19 and 21 to 29 unused.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities
{
	public enum MessageNotificationType
	{
		[OriginalName("MessageNotificationType_Unspecified")]
		Unspecified = 0,

		[OriginalName("MessageNotificationType_Delivered")]
		Delivered = 1,

		/// <summary>
		/// By the Dropped note, a customer with an earlier Bounce or SpamReport is listed as
		/// Dropped on later sends.
		/// </summary>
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

		/// <summary>
		/// Customer clicked a link.
		/// </summary>
		[OriginalName("MessageNotificationType_Click")]
		Click = 7,

		[OriginalName("MessageNotificationType_SpamReport")]
		SpamReport = 8,

		[OriginalName("MessageNotificationType_Unsubscribe")]
		Unsubscribe = 9,

		[OriginalName("MessageNotificationType_Resubscribe")]
		Resubscribe = 10,

		/// <summary>
		/// The message was accepted by the service, but was dropped from sending. Customers with
		/// bounce or spam reports will be listed as dropped.
		/// This could also mean the customer was on a suppression list of some type.
		/// </summary>
		[OriginalName("MessageNotificationType_Dropped")]
		Dropped = 11,

		/// <summary>
		/// Message blocked for some reason, such as email address on blocked sender list.
		/// </summary>
		[OriginalName("MessageNotificationType_Blocked")]
		Blocked = 12,

		[OriginalName("MessageNotificationType_GlobalOptOut")]
		GlobalOptOut = 15,

		/// <summary>
		/// Unknown, at 20, is an explicit member distinct from Unspecified at zero: zero is what an
		/// unset field reads as, while 20 has to be set on purpose.
		/// </summary>
		[OriginalName("MessageNotificationType_Unknown")]
		Unknown = 20,

		/// <summary>
		/// Abstract event of a change in customer's account status such as Banned from club, each
		/// title list (or similar action in a multiple asset ecosystem) was removed.
		/// </summary>
		[OriginalName("MessageNotificationType_AccountStatusChange")]
		AccountStatusChange = 30
	}

}
