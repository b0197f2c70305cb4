/*
 * Opt-in or opt-out state, with Unspecified at 0 as the default.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities;
public enum OptInStatus
{
	[OriginalName("OptInStatus_Unspecified")]
	Unspecified = 0,

	[OriginalName("OptInStatus_OptIn")]
	OptIn = 1,

	[OriginalName("OptInStatus_OptOut")]
	OptOut = 2
}
