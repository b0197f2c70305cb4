using System.Collections.Generic;

namespace lorlaVel.Entities;
/// <summary>
/// Any entity that can have an Activity Log created for it
/// </summary>
public interface IEntityActivityLog
{
	/// <summary>
	/// Entries are added through AddActivityMessage, which records the message type, the actor type
	/// and a name.
	/// </summary>
	IList<ActivityLogMessage> Messages { get; set; }

	// Helper function to make adding Log entries easier
	void AddActivityMessage(ActivityLogMessageType type, ActorType actorType, string name, string message);
}
