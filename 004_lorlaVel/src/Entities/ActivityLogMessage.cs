namespace lorlaVel.Entities
{
    /// <summary>
    /// One entry of an entity's activity log.
    /// </summary>
    public class ActivityLogMessage
    {
    }
}
