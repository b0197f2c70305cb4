/*
 * Editor styles for a resource; Unspecified at zero is what an unset field reads as.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities
{
	public enum ResourceEditorType
	{
		[OriginalName("ResourceEditorType_Unspecified")]
		Unspecified = 0,

		[OriginalName("ResourceEditorType_Wizard")]
		Wizard = 1,

		[OriginalName("ResourceEditorType_Accordion")]
		Accordion = 2,
	}

}
