/*
 * Reasons for suppression, numbered 0 to 4 explicitly; NotEligible has no value written and takes
 * 5 from the member before it.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities
{
	public enum SuppressionReason
	{
		[OriginalName("SuppressionReason_Undefined")]
		Undefined = 0,
		[OriginalName("SuppressionReason_MissingAddress")]
		MissingAddress = 1,
		[OriginalName("SuppressionReason_InvalidAddress")]
		InvalidAddress = 2,
		[OriginalName("SuppressionReason_OptedOut")]
		OptedOut = 3,
		[OriginalName("SuppressionReason_Throttled")]
		Throttled = 4,
		[OriginalName("SuppressionReason_NotEligible")]
		NotEligible
	}
}
