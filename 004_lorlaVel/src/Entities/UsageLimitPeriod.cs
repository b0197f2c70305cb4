/*
 * Time windows for a usage limit. Only Unlimited has an explicit value, so Hour through Any take 1
 * to 8 in declaration order, and inserting a member shifts every value after it.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities
{
	public enum UsageLimitPeriod
	{
		[OriginalName("UsageLimitPeriod_Unlimited")]
		Unlimited = 0,

		[OriginalName("UsageLimitPeriod_Hour")]
		Hour,

		[OriginalName("UsageLimitPeriod_Day")]
		Day,

		[OriginalName("UsageLimitPeriod_Week")]
		Week,

		[OriginalName("UsageLimitPeriod_Month")]
		Month,

		[OriginalName("UsageLimitPeriod_Quarter")]
		Quarter,

		[OriginalName("UsageLimitPeriod_HalfYear")]
		HalfYear,

		[OriginalName("UsageLimitPeriod_Year")]
		Year,

		[OriginalName("UsageLimitPeriod_Any")]
		Any
	}
}
