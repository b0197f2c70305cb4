/*
 * Records which channels a contact prefers; Both at 3 equals Email | Sms numerically, though the
 * enum is not marked Flags.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities;
public enum CommunicationPreference
{
	[OriginalName("CommunicationPreference_Unspecified")]
	Unspecified = 0,

	[OriginalName("CommunicationPreference_Email")]
	Email = 1,

	[OriginalName("CommunicationPreference_SMS")]
	Sms = 2,

	[OriginalName("CommunicationPreference_Both")]
	Both = 3,

	[OriginalName("CommunicationPreference_None")]
    None = 4
}
