namespace lorlaVel.Connectors;

/// <summary>
/// The tier at which a connector config is configured. Mirrors the ACE Scripting Host's
/// EngagementScriptRunScope. A connector's per-DM credentials live inside .CONNECTORDEFN's
/// @ConnectorKeys AT, keyed by the module suffix; callers resolve the scope to a (ctype,
/// cid, module) tuple before invoking a connector.
/// </summary>
public enum ConnectorScope
{
    /// <summary>Per-device config. Keyed by device id at the Device tier.</summary>
    Device = 0,

    /// <summary>Per-store config. Keyed by store id at the Store tier.</summary>
    Store = 1,

    /// <summary>Per-org-unit config. Keyed by org-unit id at the OrgUnit tier.</summary>
    OrgUnit = 2,

    /// <summary>Per-customer config. Keyed by the customer entity id at the Client tier.</summary>
    Client = 3,
}
