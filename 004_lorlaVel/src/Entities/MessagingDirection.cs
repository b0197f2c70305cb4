/*
 * Message direction; Outbound is zero, so an unset field reads as Outbound.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities
{
	public enum MessagingDirection
	{
		[OriginalName("MessagingDirection_Outbound")]
		Outbound = 0,
		[OriginalName("MessagingDirection_Inbound")]
		Inbound =1,
	}
}
