/*
 * Character classes for a widget field; AlphaNumeric, the broadest, is zero and so the default.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities
{
	public enum WebSnippetCharacterType
	{
		[OriginalName("WebSnippetCharacterType_AlphaNumeric")]
		AlphaNumeric = 0,
		[OriginalName("WebSnippetCharacterType_Alpha")]
		Alpha = 1,
		[OriginalName("WebSnippetCharacterType_Numeric")]
		Numeric = 2
	}
}
