/*
 * Enumerates club membership states with explicit numbers 0 through 5, each mapped to its
 * ClubMembershipStatus_ protobuf name.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities;

public enum ClubMembershipStatus
{
	/// <summary>
	/// Unspecified at 0 is the default for an unset status.
	/// </summary>
	[OriginalName("ClubMembershipStatus_Unspecified")]
	Unspecified = 0,

	[OriginalName("ClubMembershipStatus_Active")]
	Active = 1,

	[OriginalName("ClubMembershipStatus_Inactive")]
	Inactive = 2,

	[OriginalName("ClubMembershipStatus_Closed")]
	Closed = 3,

	[OriginalName("ClubMembershipStatus_Pending")]
	Pending = 4,

	[OriginalName("ClubMembershipStatus_LoyaltyOnly")] 
	LoyaltyOnly = 5
}
