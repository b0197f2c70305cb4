/*
 * Ways an order is handed to its recipient, numbered 0 to 6, with Unspecified as the unset
 * default.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities
{
    public enum ShipmentType
    {
        [OriginalName("ShipmentType_Unspecified")]
        Unspecified = 0,
        [OriginalName("ShipmentType_Shipment")]
        Shipment = 1,
        [OriginalName("ShipmentType_Pickup")]
        Pickup = 2,
        [OriginalName("ShipmentType_Egift")]
        Egift = 3,
        [OriginalName("ShipmentType_ShipToLocation")]
        ShipToLocation = 4,
        [OriginalName("ShipmentType_CarryOut")]
        CarryOut = 5,
        /// <summary>
        /// This is the highest value, and members run contiguously from zero up to it.
        /// </summary>
        [OriginalName("ShipmentType_ShipFromStore")]
        ShipFromStore = 6
    }
}
