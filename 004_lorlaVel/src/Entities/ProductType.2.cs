/*
 * Product categories with protobuf names prefixed ProductType_, numbered 0 to 10 without gaps.
 * Besides stock kinds such as Standard, Assembly and Kit, it covers gift cards, coupons, shipping
 * charges, customer identifiers and supplemental fees.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities
{
	public enum ProductType
	{
		[OriginalName("ProductType_Undefined")]
		Undefined = 0,

		[OriginalName("ProductType_Standard")]
		Standard = 1,

		[OriginalName("ProductType_NonInventory")]
		NonInventory = 2,

		[OriginalName("ProductType_Assembly")]
		Assembly = 3,

		[OriginalName("ProductType_Kit")]
		Kit = 4,

		[OriginalName("ProductType_GiftCard")]
		GiftCard = 5,

		[OriginalName("ProductType_GiftCertificate")]
		GiftCertificate = 6,

		[OriginalName("ProductType_Coupon")]
		Coupon = 7,

		[OriginalName("ProductType_ShippingCharge")]
		ShippingCharge = 8,

		[OriginalName("ProductType_CustomerIdentifier")]
		CustomerIdentifier = 9,

		[OriginalName("ProductType_SupplementalFee")]
		SupplementalFee = 10
	}
}
