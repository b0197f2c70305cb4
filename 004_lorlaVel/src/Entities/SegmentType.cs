/*
 * Segment kinds are numbered implicitly 0 to 4 in declaration order, so reordering members changes
 * stored values.
 */
using Google.Protobuf.Reflection;
using Newtonsoft.Json;

namespace lorlaVel.Entities
{
    public enum SegmentType
    {
        [OriginalName("Static")]
        Static,
        /// <summary>
        /// The wire name is Opt_In.
        /// </summary>
        [OriginalName("Opt_In")]
        OptIn,
        [OriginalName("Dynamic")]
        Dynamic,
        [OriginalName("Subscription")]
        Subscription,
        [OriginalName("Program")]
        Program
    }
}
