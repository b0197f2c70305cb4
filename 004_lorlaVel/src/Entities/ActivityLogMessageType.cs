/*
 * Severity of an entity activity log message, from informational to error.
 */
namespace lorlaVel.Entities;

public enum ActivityLogMessageType
{
    Informational = 0,
    Warning = 1,
    Error = 2
}
