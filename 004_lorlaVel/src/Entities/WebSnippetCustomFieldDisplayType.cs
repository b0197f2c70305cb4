/*
 * How a custom field's choices render in a widget; Radio is zero, the unset default.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities
{
	public enum WebSnippetCustomFieldDisplayType
	{
		[OriginalName("WebSnippetCustomFieldDisplayType_Radio")]
		Radio = 0,
		[OriginalName("WebSnippetCustomFieldDisplayType_Select")]
		Select = 1
	}
}
