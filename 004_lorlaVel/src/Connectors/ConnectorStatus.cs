/*
 * The operating states a connector can report: normal, busy, throttled by quota, locked out,
 * stopped, failed and disabled. In the comments here, only Ok is described as publishing events.
 */
namespace lorlaVel.Connectors;

/// <summary>
/// Every member has an explicit value from 0 to 6. Each state's stored integer therefore stays
/// fixed even if members are reordered.
/// </summary>
public enum ConnectorStatus
{
    /// <summary>Normal state. Accepting and publishing events.</summary>
    Ok = 0,

    /// <summary>Currently busy (e.g., serializing deltas on the send thread). Events are dropped silently; retries are the host's responsibility.</summary>
    Busy = 1,

    /// <summary>Circuit breaker tripped — too many calls in the current time window. Cleared by <c>ConnectorCallLog</c> aging in the Data tier.</summary>
    QuotaLimit = 2,

    /// <summary>Auth failures exceeded the lockout threshold. Stops all calls until an administrator clears the state.</summary>
    LockedOut = 3,

    /// <summary>Administratively stopped. No events published. Clear via Admin Dashboard connector management.</summary>
    Stopped = 4,

    /// <summary>Last direct-call write failed (validation or host error). Caller receives the error via the MVC status code; this state is a record for diagnostics.</summary>
    Failed = 5,

    /// <summary>Connector is configured but disabled (<c>LOYALTYPROVIDERS.ENABLED = 0</c>). Event publishing checks this before forwarding to any sibling; an event published to a disabled connector is dropped.</summary>
    Disabled = 6,
}
