namespace lorlaVel.Entities;




/// <summary>
/// Indicates the type of message that was created for an activity log
/// </summary>
public enum ActivityLogMessageType
{
    /// <summary>
    /// Members carry no explicit values, so inserting one renumbers every later member.
    /// </summary>
    Informational,
    Warning,
    Error
}
