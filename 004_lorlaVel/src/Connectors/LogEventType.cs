/*
 * Categories for log entries, grouped by value range: 1–7 severities, 10–13 lifecycle, 20 trace
 * and 30 performance.
 */
namespace lorlaVel.Connectors;

public enum LogEventType
{
    Undefined = 0,
    Critical = 1,
    Error = 2,
    Warning = 3,
    Event = 4,
    Info = 5,
    CodeBug = 6,
    Security = 7,
    Start = 10,
    Stop = 11,
    Suspend = 12,
    Resume = 13,
    Trace = 20, // for debugging
    Performance = 30, // tracks how long it takes to run something

}
