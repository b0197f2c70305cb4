/*
 * Club coverage of a web widget; All, at zero, is the unset default.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities
{
	public enum WebSnippetClubsScope
	{
		[OriginalName("WebSnippetClubsScope_All")]
		All = 0,
		[OriginalName("WebSnippetClubsScope_Scoped")]
		Scoped = 1
	}
}
