/*
 * Send states of a single message, numbered 0 to 5, with Unspecified as the unset default; Failed
 * is the only failure state.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities
{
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
		Received = 4,
		[OriginalName("MessageStatus_Failed")]
		Failed = 5,
	}
}
