/*
 * Places every product in exactly one kind, since the list is not a bit-flag set, and the kind
 * governs which stock and bill-of-materials changes the member notes allow. Values 0 to 10 are
 * contiguous and each carries a ProductType_ wire name. Google.Protobuf uses that wire name
 * instead of the member name when it writes or reads the enum as JSON, so renaming a member leaves
 * stored JSON readable, while changing a wire name does not.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities
{
    /// <summary>
    /// Read together, the member notes split the kinds by stock handling: Standard accepts stock
    /// and bill-of-materials changes, Assembly and Kit accept bill-of-materials changes, and
    /// NonInventory and Kit take no stock adjustment. GiftCard, GiftCertificate and Coupon are
    /// value instruments used at checkout, and SupplementalFee is also non-inventory.
    /// ShippingCharge takes its price from a computed shipping cost, so an order whose shipment
    /// costs 12.50 ends with its ShippingCharge line priced at 12.50. Undefined, at zero, is what
    /// an unset field reads as, so a product loaded without a type lands there.
    /// </summary>
    public enum ProductType
    {
        /// <summary>
        ///     Used for Products that have not yet been defined.
        /// </summary>
        [OriginalName("ProductType_Undefined")]
        Undefined = 0,

        /// <summary>
        ///     Type of products entered for inventory by the store owner. Standard products can have their stock or BOM items (if
        ///     applicable) adjusted and modified.
        /// </summary>
        [OriginalName("ProductType_Standard")]
        Standard = 1,

        /// <summary>
        ///     Non quantified tracking products. This type of product would typically map to service type product or
        ///     non-inventory product. Non-Inventory Products can't be updated with regards to their stock information.
        /// </summary>
        [OriginalName("ProductType_NonInventory")]
        NonInventory = 2,

        /// <summary>
        ///     Products that are made up of other products. This type of product would normally not ship and accept stock
        ///     adjustments. These products can also have their BOM items updated.
        /// </summary>
        [OriginalName("ProductType_Assembly")]
        Assembly = 3,

        /// <summary>
        ///     Type of product that is made up of other products. They always ship as individual products in one box or
        ///     packaged/shipped together as part of the kit. Kits do not accept stock adjustments, although can have their BOM
        ///     items modified.
        /// </summary>
        [OriginalName("ProductType_Kit")]
        Kit = 4,

        /// <summary>
        ///     Electronic gift card that can be sold retail or used as tender during checkout. Can be an open amount gift card
        ///     meaning the gift card amount is defined by the gift card receipt information or multiple denomination amounts gift
        ///     cards meaning the gift card has the ability to have multiple discrete amounts (ex $5, $10, $25, $50).
        /// </summary>
        [OriginalName("ProductType_GiftCard")]
        GiftCard = 5,

        /// <summary>
        ///     Certificates that are sold based on a number of products. After the product redeems the certificate 1 time the gift
        ///     certificate will be voided. If a certificate only allows 1 product it will work like a voucher application
        ///     discount.
        /// </summary>
        [OriginalName("ProductType_GiftCertificate")]
        GiftCertificate = 6,

        /// <summary>
        ///     Coupons are an alternative to product level discounts and can be applicable based on criteria. Coupons can be
        ///     issued during checkout, or be shared as codes that can be entered during checkout. Used in association with
        ///     loyalty program.
        /// </summary>
        [OriginalName("ProductType_Coupon")]
        Coupon = 7,

        /// <summary>
        ///     Type of product that es enable to REST orders API calculate shipping value based on services defined in ShipEngine
        ///     on the shipping aspects of the order. Once the shipping cost has been determined the order api will look for the
        ///     appropriate provided ShippingCharge product, and will update the price to match the cost of the shipment. The integration
        ///     should provide as many ShippingCharge products as is necessary to maintain logical separators during reporting,
        ///     but at least one is provided with an ID of 0.
        /// </summary>
        [OriginalName("ProductType_ShippingCharge")]
        ShippingCharge = 8,

        /// <summary>
        ///     Alternative method for a subscriber who does not want to be called out by their phone number.
        /// </summary>
        [OriginalName("ProductType_CustomerIdentifier")]
        CustomerIdentifier = 9,

        /// <summary>
        ///     Non Inventory select additonal fee that is not considered part of the original order.
        /// </summary>
        [OriginalName("ProductType_SupplementalFee")]
        SupplementalFee = 10
    }
}
