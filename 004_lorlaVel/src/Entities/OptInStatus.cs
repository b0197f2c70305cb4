/*
 * Consent state; Unspecified at zero keeps an unset field distinct from an explicit OptOut.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities
{
	public enum OptInStatus
	{
		[OriginalName("OptInStatus_Unspecified")]
		Unspecified = 0,
		[OriginalName("OptInStatus_OptIn")]
		OptIn = 1,
		[OriginalName("OptInStatus_OptOut")]
		OptOut = 2
	}
}
