/*
 * Lists the kinds of party that can act on an entity, each tied by OriginalName to its protobuf
 * enum name.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities
{
    public enum ActorType
    {
        [OriginalName("Unspecified")]
        Unspecified = 0,

        [OriginalName("Customer")]
        Customer = 1,

        [OriginalName("ChildCustomer")]
        ChildCustomer = 2,

        [OriginalName("ReferralCustomer")]
        ReferralCustomer = 3,

        [OriginalName("SponsorCustomer")]
        SponsorCustomer = 4,

        [OriginalName("User")]
        User = 5,

        [OriginalName("Partner")]
        Partner = 6,

        /// <summary>
        /// System sits at 20 rather than 7, leaving 7 through 19 unassigned.
        /// </summary>
        [OriginalName("System")]
        System = 20
    }
}
