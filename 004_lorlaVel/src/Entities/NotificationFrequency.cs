/*
 * Notification cadence from EveryTime at zero, the unset default, up to Weekly at 5, with values
 * running in order of lengthening interval.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities
{
	public enum NotificationFrequency
	{
		[OriginalName("NotificationFrequency_EveryTime")]
		EveryTime = 0,
		[OriginalName("NotificationFrequency_Hourly")]
		Hourly = 1,
		[OriginalName("NotificationFrequency_Every4Hours")]
		Every4Hours = 2,
		[OriginalName("NotificationFrequency_Every8Hours")]
		Every8Hours = 3,
		[OriginalName("NotificationFrequency_Daily")]
		Daily = 4,
		[OriginalName("NotificationFrequency_Weekly")]
		Weekly = 5
	}
}
