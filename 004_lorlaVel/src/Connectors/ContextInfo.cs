namespace lorlaVel.Connectors
{
    /// <summary>
    /// Information about a connector context.
    /// </summary>
    public class ContextInfo
    {
    }
}
