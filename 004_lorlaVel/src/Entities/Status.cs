/*
 * Generic operational state for objects, with a Status_ wire name for each member.
 */
using System.ComponentModel.DataAnnotations;
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities
{
	/// <summary>
	/// Unspecified at zero is what an unset field reads as; since its note rules out using it,
	/// seeing it points to a value never assigned.
	/// </summary>
	public enum Status
	{
		/// <summary>Never Use It</summary>
		[OriginalName("Status_Unspecified")]
		Unspecified = 0,

		/// <summary>Used to indicate when an object is in good operational order and able to be used as intended without restriction.</summary>
		[OriginalName("Status_Active")]
		Active = 1,

		/// <summary>Used to indicate when an object is in an un-activated state not available for immediate use.</summary>
		[OriginalName("Status_Inactive")]
		Inactive = 2
	}
}
