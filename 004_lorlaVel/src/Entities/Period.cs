/*
 * Periods ordered by length, from Hourly at 1 up to Yearly at 6, with Unspecified at zero, so a
 * larger value means a longer span.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities
{
    public enum Period
    {
        [OriginalName("Period_Unspecified")]
        Unspecified = 0,
        [OriginalName("Period_Hourly")]
        Hourly = 1,
        [OriginalName("Period_Daily")]
        Daily = 2,
        [OriginalName("Period_Weekly")]
        Weekly = 3,
        [OriginalName("Period_Monthly")]
        Monthly = 4,
        [OriginalName("Period_Quarterly")]
        Quarterly = 5,
        [OriginalName("Period_Yearly")]
        Yearly = 6,
    }
}
