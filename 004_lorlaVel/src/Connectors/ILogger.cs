/*
 * Logging contract that connectors write into. It covers leveled messages with optional
 * exceptions, timings, entity snapshots, reports and raw LogEvent entries, and entries stay with
 * the instance until the host submits them.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace lorlaVel.Connectors;

public interface ILogger
{
    /// <summary>
    /// Each Ex variant takes the exception alongside the same message and values as its plain
    /// counterpart.
    /// </summary>
    void LogInfo(string message, params object[] values);
    void LogInfoEx(Exception ex, string message, params object[] values);
    void LogWarning(string message, params object[] values);
    void LogWarningEx(Exception ex, string message, params object[] values);
    void LogError(string message, params object[] values);
    void LogErrorEx(Exception ex, string message, params object[] values);
    /// <summary>
    /// Records how long an operation took, with a message describing what was timed.
    /// </summary>
    void LogPerformance(TimeSpan duration, string message, params object[] values);
    /// <summary>
    /// The entity is passed as an object, so entityTypeName carries its type name separately.
    /// </summary>
    void LogEntity(string entityTypeName, object entity, string message, params object[] values);
    void LogTrace(string message, params object[] values);

    // reports ***********************
    void LogReport(ReportLogEvent report, string reportSummary, params object[] values);

    // basic entry ******************
    void Log(LogEvent logEvent);
    /// <summary>
    /// Batch counterpart of Log. It takes any number of prepared entries in one call.
    /// </summary>
    void LogMultiple(IEnumerable<LogEvent> logEvents);

    /// <summary>
    /// Pushes pending log entries to the standard lorlaVel Logging API. Connectors
    /// call <see cref="Log"/> / <see cref="LogMultiple"/> during execution without
    /// ever touching HTTP; the host calls this once after the connector returns to
    /// make the connector's diagnostic record visible via the Logging API.
    ///
    /// Token and URL resolution is the caller's responsibility — the logger does not
    /// discover them on its own.
    ///
    /// SubmitLogsAsync must be called from the same logger instance that the
    /// connector logged into.
    /// </summary>
    /// <param name="loggingApiUrl">Absolute base URL of the Logging API (no trailing slash).</param>
    /// <param name="accessKey">Bearer token forwarded as the Authorization header.</param>
    /// <param name="token">Optional cancellation token.</param>
    Task SubmitLogsAsync(string loggingApiUrl, string accessKey, CancellationToken? token = null);

    string ContextExternalId { get; set; }
    bool TracingEnabled { get; set; }
    /// <summary>
    /// Read-only on the contract, so callers can inspect it but never set it.
    /// </summary>
    int Count { get;  }
}
