namespace lorlaVel
{
    /// <summary>
    /// Outcome of one change reported in an EntityChangeAck.
    /// </summary>
    public enum ChangeStatus
    {
        Confirmed = 1,
        Synced = 2,
        Failed = 3
    }
}
