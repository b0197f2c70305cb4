/*
 * Lists how often data is refreshed, from Live through Weekly, with values 1 to 5 rising as
 * intervals lengthen and Unspecified at 0.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities;
public enum DataRefreshInterval
{
	[OriginalName("DataRefreshInterval_Unspecified")]
	Unspecified = 0,

	[OriginalName("DataRefreshInterval_Live")]
	Live = 1,

	[OriginalName("DataRefreshInterval_Minutely")]
	Minutely = 2,

	[OriginalName("DataRefreshInterval_Hourly")]
	Hourly = 3,

	[OriginalName("DataRefreshInterval_Daily")]
	Daily = 4,

	[OriginalName("DataRefreshInterval_Weekly")]
	Weekly = 5
}
