/*
 * Origin of a message, such as a campaign, order, verification or reminder, mapped to
 * MessageSource_ protobuf names. Values 1 to 10 are contiguous, then blocks start at 15, 30 and
 * 40.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities;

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
	/// The protobuf name spells TellAFriend with a capital F, so it differs in case from the member
	/// name.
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

	/// <summary>
	/// Sample at 30 and Received at 40 stand apart from the other sources, which all lie below 23.
	/// </summary>
	[OriginalName("MessageSource_Sample")]
	Sample = 30,

	[OriginalName("MessageSource_Received")]
	Received = 40
}
