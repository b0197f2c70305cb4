using Google.Protobuf.Reflection;

namespace lorlaVel.Entities;

/// <summary>
///  Represents the status of a communication or message for a subscriber or member; i.e., this
///  is the status so you can control the outbound state of a message - whether you are currently sending it, holding
///  it before it goes out, or don't want to send it any more (canceled).
/// </summary>
public enum CommunicationStatus
{
	/// <summary>
	/// Pending is zero, so an unset status reads as Pending and may be picked up for sending.
	/// </summary>
	[OriginalName("CommunicationStatus_Pending")]
	Pending = 0,

	/// <summary>
	/// Later members are numbered implicitly; inserting one here shifts every stored value after
	/// it.
	/// </summary>
	[OriginalName("CommunicationStatus_Disabled")]
	Disabled,

	[OriginalName("CommunicationStatus_Waiting")]
    Waiting,

	[OriginalName("CommunicationStatus_Sending")]
    Sending,

	[OriginalName("CommunicationStatus_Delivered")]
    Delivered,

	[OriginalName("CommunicationStatus_Canceled")]
    Canceled,

	[OriginalName("CommunicationStatus_Paused")]
    Paused

}
