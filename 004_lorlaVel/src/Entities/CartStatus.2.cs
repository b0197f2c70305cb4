/*
 * Holds the states a cart can be in, mapped to protobuf names with the CartStatus_ prefix.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities
{
    public enum CartStatus
    {
        /// <summary>
        /// Undefined at 0 is the default of any unset CartStatus.
        /// </summary>
        [OriginalName("CartStatus_Undefined")]
        Undefined = 0,

        [OriginalName("CartStatus_Pending")]
        Pending = 1,
        
        [OriginalName("CartStatus_Approved")]
        Approved = 2,

        [OriginalName("CartStatus_Captured")]
        Captured = 3,

        [OriginalName("CartStatus_Submitted")]
        Submitted = 4,

        [OriginalName("CartStatus_Canceled")]
        Canceled = 5
    }

}
