/*
 * Channels a message can travel through, numbered 0 to 4; Standard is zero, so an unset field
 * reads as Standard.
 */
using Google.Protobuf.Reflection;

namespace lorlaVel.Entities
{
	public enum MessagingChannel
	{
		[OriginalName("MessagingChannel_Standard")]
		Standard = 0,
		[OriginalName("MessagingChannel_Email")]
		Email = 1,
		[OriginalName("MessagingChannel_Text")]
		Text = 2,
		[OriginalName("MessagingChannel_Alert")]
		Alert = 3,
		/// <summary>Used for in-app messages/alerts dashboards.</summary>
		[OriginalName("MessagingChannel_Dashboard")]
		Dashboard = 4
	}
}
