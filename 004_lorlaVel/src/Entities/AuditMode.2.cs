using Google.Protobuf.Reflection;

namespace lorlaVel.Entities;

/// <summary>
/// Controls whether visitor activity produces an audit row.
/// </summary>
public enum AuditMode
{
    /// <summary>No Audit rows are produced.</summary>
    [OriginalName("Off")]
    Off,

    /// <summary>One Audit row per page view; no event burst.</summary>
    [OriginalName("Summary")]
    Summary,

    /// <summary>Full event burst is captured, but sensitive URL params (token, password, etc.) are masked before storage.</summary>
    [OriginalName("RedactPii")]
    RedactPii,

    /// <summary>Full event fidelity.</summary>
    [OriginalName("Full")]
    Full
}
