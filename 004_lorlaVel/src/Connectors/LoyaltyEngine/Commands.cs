using System;
using System.Collections.Generic;
using lorlaVel.Commands;

namespace lorlaVel.Connectors.LoyaltyEngine
{
    public class CalculateCartCommand : lorlaVelCommand
    {
        public Guid Uid { get; set; }
        public Cart Cart { get; set; }
        public string DeviceCode { get; set; }
        public string StoreCode { get; set; }
    }

    /// <summary>
    /// Base of the commands that act on a cart the engine already holds (by CartUid).
    /// </summary>
    public abstract class CartCommand : lorlaVelCommand
    {
        public Guid Uid { get; set; }
        public Guid CartUid { get; set; }
        public string DeviceCode { get; set; }
        public string StoreCode { get; set; }
    }

    public class ApproveCartCommand : CartCommand
    {
    }

    public class AccrueCartCommand : CartCommand
    {
    }

    public class CancelCartCommand : CartCommand
    {
    }

    /// <summary>
    /// Stores a cart with its payments: the cart sent, or else the one held under CartUid.
    /// </summary>
    public class CommitCartCommand : CartCommand
    {
        public Cart Cart { get; set; }
        public string ReferenceNumber { get; set; }
        public IList<CartPayment> Payments { get; set; }
    }

    public class SubmitCartCommand : CommitCartCommand
    {
        public bool GenerateTransaction { get; set; }
    }
}
