/*
 * Origins of a message, numbered 1 to 10, then 15 to 22, then 30 and 40. The values 11 to 14, 23
 * to 29 and 31 to 39 are unused, so new members can fill those gaps without moving stored values.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities
{
	public enum MessageSource
	{
		[OriginalName("MessageSource_Unspecified")]
		Unspecified = 0,
		[OriginalName("MessageSource_OneOff")]
		OneOff = 1,
		[OriginalName("MessageSource_Welcome")]
		Welcome = 2,
		[OriginalName("MessageSource_Campaign")]
		Campaign = 3,
		[OriginalName("MessageSource_Order")]
		Order = 4,
		[OriginalName("MessageSource_SalesTransaction")]
		SalesTransaction = 5,
		[OriginalName("MessageSource_Egift")]
		Egift = 6,
		[OriginalName("MessageSource_EngagementRule")]
		EngagementRule = 7,
		[OriginalName("MessageSource_EngagementAlert")]
		EngagementAlert = 8,
		[OriginalName("MessageSource_Journey")]
		Journey = 9,
		/// <summary>
		/// The wire name capitalizes TellAFriend differently from the member name TellAfriend, so
		/// text matching must go through the attribute.
		/// </summary>
		[OriginalName("MessageSource_TellAFriend")]
		TellAfriend = 10,
		[OriginalName("MessageSource_Reminder")]
		Reminder = 15,
		[OriginalName("MessageSource_Coupon")]
		Coupon = 16,
		[OriginalName("MessageSource_ResetPassword")]
		ResetPassword = 17,
		[OriginalName("MessageSource_Product")]
		Product = 18,
		[OriginalName("MessageSource_CustomerVerification")]
		CustomerVerification = 19,
		[OriginalName("MessageSource_EmailVerifiction")]
		EmailVerifiction = 20,
		[OriginalName("MessageSource_TextVerifiction")]
		TextVerifiction = 21,
		[OriginalName("MessageSource_EngagementToken")]
		EngagementToken = 22,
		
		[OriginalName("MessageSource_Sample")]
		Sample = 30,

		[OriginalName("MessageSource_Received")]
		Received = 40
	}
}
