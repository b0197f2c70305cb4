/*
 * Holds an entity's activity messages and lets callers append one entry tagged with a type, an
 * actor type and a name.
 */
using System.Collections.Generic;

namespace lorlaVel.Entities;

public interface IEntityActivityLog
{
    IList<ActivityLogMessage> Messages { get; set; }
    void AddActivityMessage(ActivityLogMessageType type, ActorType actorType, string name, string message);
}
