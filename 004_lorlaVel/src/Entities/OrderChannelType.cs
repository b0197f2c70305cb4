/*
 * Sales channels an order can arrive through, each with a wire name; the values are powers of two
 * from 1 to 2048, plus Undefined at zero.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities
{
	/// <summary>
	/// There is no Flags attribute, yet every value is a distinct bit, so WebStore | Phone gives 9
	/// and each channel can be tested with a mask. ToString on such a combined value prints the
	/// number rather than member names.
	/// </summary>
	public enum OrderChannelType
	{
		/// <summary>
		/// Used when an order type is undefined. This is used for new orders when securing additional information
		/// is required before a decision is made as to how to proceed.
		/// </summary>
		[OriginalName("OrderChannelType_Undefined")]
		Undefined = 0,
		/// <summary>
		/// Web Store
		/// </summary>
		[OriginalName("OrderChannelType_WebStore")]
		WebStore = 1,
		/// <summary>
		/// Kiosk
		/// </summary>
		[OriginalName("OrderChannelType_Kiosk")]
		Kiosk = 2,
		/// <summary>
		/// Club (Club is the venue and is not a specific client terminal device)
		/// </summary>
		[OriginalName("OrderChannelType_Club")]
		Club = 4,
		/// <summary>
		/// Call Center
		/// </summary>
		[OriginalName("OrderChannelType_Phone")]
		Phone = 8,
		/// <summary>
		/// Point of Sale
		/// </summary>
		[OriginalName("OrderChannelType_POS")]
		Pos = 16,
		/// <summary>
		/// Events
		/// </summary>
		[OriginalName("OrderChannelType_Event")]
		Event = 32,
		[OriginalName("OrderChannelType_Other")]
		Other = 64,
		/// <summary>
		/// Outside Sales (sale agent that is auto assigned to a club or possibly store.
		/// </summary>
		[OriginalName("OrderChannelType_OutsideSales")]
		OutsideSales = 128,
		/// <summary>
		/// Mobile (Mobile app used by customer to order on the fling
		/// </summary>
		[OriginalName("OrderChannelType_Mobile")]
		Mobile = 256,
		/// <summary>
		/// It is declared before SocialNetwork even though its value, 1024, is the larger.
		/// </summary>
		[OriginalName("OrderChannelType_Wholesale")]
		Wholesale = 1024,

		[OriginalName("OrderChannelType_SocialNetwork")]
		SocialNetwork = 512,
		[OriginalName("OrderChannelType_Samples")]
		Samples = 2048,
	}
}
