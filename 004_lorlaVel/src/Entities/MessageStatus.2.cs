/*
 * Lifecycle states of a message, Queued, Sending, Sent, Received and Failed, with Unspecified at 0
 * as the unset default.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities;

public enum MessageStatus
{
	[OriginalName("MessageStatus_Unspecified")]
	Unspecified = 0,

	[OriginalName("MessageStatus_Queued")]
	Queued = 1,

	[OriginalName("MessageStatus_Sending")]
	Sending = 2,

	[OriginalName("MessageStatus_Sent")]
	Sent = 3,

	[OriginalName("MessageStatus_Received")]
	Received = 4, // incoming message

	[OriginalName("MessageStatus_Failed")]
	Failed = 5
}
