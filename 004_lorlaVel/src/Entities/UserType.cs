/*
 * User tiers; their wire names equal the member names, with no prefix.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities
{
	public enum UserType
	{
		[OriginalName("Standard")]
		Standard = 0,

		[OriginalName("Pro")]
		Pro = 1, 

		[OriginalName("Enterprise")]
		Enterprise = 2
	}
}
