/*
 * Collects log events in memory from any thread and later posts them in batches to a remote
 * logging service. The public Log methods build a LogEvent stamped with the shared context id and
 * the time elapsed since the logger was created. They then funnel into Log, which drops trace
 * entries unless tracing is on and caps storage at 100,000 entries. SubmitLogsAsync drains the
 * store in groups of 100, lowers the shared count after each successful post and puts the unsent
 * batch back on failure.
 */
using lorlaVel.Utilities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace lorlaVel.Connectors
{
    public class Logger : ILogger
    {
        private string _contextExternalId = null;
        public bool TracingEnabled { get; set; }
        public int Count { get => _logCount; }

        /// <summary>
        /// Creates a GUID string on first read, so every event from this logger shares one id
        /// unless a caller sets it; setting null makes the next read create a new one.
        /// </summary>
        public string ContextExternalId
        {
            get
            {
                if (_contextExternalId == null)
                    _contextExternalId = Guid.NewGuid().ToString();

                return _contextExternalId;
            }
            set
            {
                _contextExternalId = value;
            }
        }

        public Logger()
        {
            TracingEnabled = false;
            _logs = new ConcurrentBag<LogEvent>();
            _stopwatch = new Stopwatch();
            _stopwatch.Start();
        }

        /// <summary>
        /// A null or empty URL falls back to the built-in host, which is then passed through
        /// GetBaseServiceUri like any given URL.
        /// </summary>
        private RestClient GetLoggerRestClient(string loggerServiceUrl)
        {
            if (string.IsNullOrEmpty(loggerServiceUrl))
                loggerServiceUrl = "https://grid.lorlavel.example";

            return new RestClient(null, lorlaVelService.GetBaseServiceUri(loggerServiceUrl));
        }

        /// <summary>
        /// The access key goes into the path, for example key "abc" gives "api/v4/abc/Logger", and
        /// SubmitLogsAsync appends "/Multiple" to it.
        /// </summary>
        private static string GetLoggerResourceUri(string accessKey)
        {
            return string.Format("api/v4/{0}/Logger", accessKey);
        }


        public void LogError(string message, params object[] values)
        {
            LogMessage(LogEventType.Error, message, values);
        }

        public void LogErrorEx(Exception ex, string message, params object[] values)
        {
            LogMessageEx(LogEventType.Error, ex, message, values);
        }

        public void LogWarning(string message, params object[] values)
        {
            LogMessage(LogEventType.Warning, message, values);
        }

        public void LogWarningEx(Exception ex, string message, params object[] values)
        {
            LogMessageEx(LogEventType.Warning, ex, message, values);
        }

        public void LogInfo(string message, params object[] values)
        {
            LogMessage(LogEventType.Info, message, values);
        }

        public void LogInfoEx(Exception ex, string message, params object[] values)
        {
            LogMessageEx(LogEventType.Info, ex, message, values);
        }

        public void LogTrace(string message, params object[] values)
        {
            if (TracingEnabled)
                LogMessage(LogEventType.Trace, message, values);
        }

        /// <summary>
        /// Logged as Trace with the caller's duration instead of the stopwatch time, so Log keeps
        /// it only while TracingEnabled is true.
        /// </summary>
        public void LogPerformance(TimeSpan duration, string message, params object[] values)
        {
            LogMessage(LogEventType.Trace, duration, message, values);
        }

        public void LogEntity(string entityTypeName, object entity, string message, params object[] values)
        {
            var elem = new LogEvent()
            {
                EventType = LogEventType.Info,
                ContextExternalId = ContextExternalId,
                Duration = _stopwatch.Elapsed,
                EntityTypeName = entityTypeName,
                EntityValue = entity
            };

            // Formatting is skipped when there are no values, so literal braces in the message
            // survive; with values, string.Format throws if the braces don't match its rules.
            if (values != null && values.Length > 0)
                elem.Message = string.Format(message, values);
            else
                elem.Message = message;

            Log(elem);
        }

        /// <summary>
        /// The report object becomes the entity value and its own EventType sets the event's type,
        /// so report must not be null.
        /// </summary>
        public void LogReport(ReportLogEvent report, string reportSummary, params object[] values)
        {
            var elem = new LogEvent()
            {
                EventType = report.EventType,
                ContextExternalId = ContextExternalId,
                Duration = _stopwatch.Elapsed,
                EntityTypeName = typeof(ReportLogEvent).Name,
                EntityValue = report
            };
            
            if (values != null && values.Length > 0)
                elem.Message = string.Format(reportSummary, values);
            else
                elem.Message = reportSummary;

            Log(elem);
        }


        public void LogMultiple(IEnumerable<LogEvent> logEvents)
        {
            foreach (var log in logEvents)
            {
                Log(log);
            }
        }

        /// <summary>
        /// Log never throws to its caller: any failure, such as a null logEvent, is caught and
        /// written to Trace.
        /// </summary>
        public void Log(LogEvent logEvent)
        {
            try
            {
                if (TracingEnabled || logEvent.EventType != LogEventType.Trace)
                {
                    // Increment first and undo on overflow so concurrent callers can't push the
                    // count past the cap: with 100,000 stored, the next caller sees 100,001,
                    // decrements back and its event is dropped.
                    int logCount = Interlocked.Increment(ref _logCount);
                    if (logCount > MaxInMemoryLogs)
                    {
                        Trace.TraceWarning("Log ignored, in-memory log storage is full");
                        Interlocked.Decrement(ref _logCount);
                        return;
                    }

                    _logs.Add(logEvent);
                }
            }
            catch
            {
                Trace.TraceError("Internal Error.  Unable to add log to collection.");
            }
        }


        /// <summary>
        /// Draining is not atomic with adding, so events logged during a submit may join the same
        /// run; for 250 stored events this posts batches of 100, 100 and 50.
        /// </summary>
        public async Task SubmitLogsAsync(string loggingApiUrl, string accessKey, CancellationToken? token = null)
        {
            var restClient = GetLoggerRestClient(loggingApiUrl);
            var resourceUri = GetLoggerResourceUri(accessKey);

            var submitLogs = new List<LogEvent>(100);
            try
            {
                LogEvent log;
                while (_logs.TryTake(out log))
                {
                    submitLogs.Add(log);
                    // The count drops and the list is cleared only after a post succeeds; if a
                    // later batch fails, earlier batches are already sent and counted off.
                    if (submitLogs.Count >= 100)
                    {
                        var submitRequest = new RestRequest<IList<LogEvent>>(resourceUri + "/Multiple", submitLogs);
                        await restClient.PostAsync<IList<LogEvent>, ApiResponse>(submitRequest, token).ConfigureAwait(false);
                        Interlocked.Add(ref _logCount, -submitLogs.Count);
                        submitLogs.Clear();
                    }
                }

                // The partial last batch; if its post fails, the catch re-adds just these events,
                // and since _logCount was not lowered for them it still matches.
                if (submitLogs.Count > 0)
                {
                    var submitRequest = new RestRequest<IList<LogEvent>>(resourceUri + "/Multiple", submitLogs);
                    await restClient.PostAsync<IList<LogEvent>, ApiResponse>(submitRequest, token).ConfigureAwait(false);
                    Interlocked.Add(ref _logCount, -submitLogs.Count);
                }
                
            }
            catch
            {
                // failed to submit logs, restore them...
                submitLogs.ForEach(l => _logs.Add(l));
            }
        }

        private void LogMessage(LogEventType logType, string message, params object[] values)
        {
            LogMessage(logType, _stopwatch.Elapsed, message, values);
        }

        private void LogMessage(LogEventType logType, TimeSpan duration, string message, params object[] values)
        {
            var elem = new LogEvent()
            {
                EventType = logType,
                ContextExternalId = ContextExternalId,
                Duration = duration
            };

            if (values != null && values.Length > 0)
                elem.Message = string.Format(message, values);
            else
                elem.Message = message;

            // Only error-type events capture a stack, and it is the stack of this logging call,
            // not of any exception.
            if (logType == LogEventType.Critical || logType == LogEventType.Error || logType == LogEventType.CodeBug)
            {
                elem.Stack = new StackTrace().ToString();
            }

            Log(elem);
        }

        /// <summary>
        /// Walks the exception and each inner exception, adding type, message, target site, source
        /// and each stack line as separate detail lines; a null ex gives an empty list. The current
        /// call stack is attached whatever the event type.
        /// </summary>
        private void LogMessageEx(LogEventType logType, Exception ex, string message, params object[] values)
        {
            var elem = new LogEvent()
            {
                EventType = logType,
                ContextExternalId = ContextExternalId,
                Duration = _stopwatch.Elapsed,
            };

            if (values != null && values.Length > 0)
                elem.Message = string.Format(message, values);
            else
                elem.Message = message;

            var messages = new List<string>();
            for (; ex != null; ex = ex.InnerException)
            {
                messages.Add(string.Format("Exception:  ({0}): {1}", ex.GetType().Name, ex.Message));
                messages.Add(string.Format("  Target Site: {0}", ex.TargetSite));
                messages.Add(string.Format("  Source: {0}", ex.Source));
                if (ex.StackTrace != null)
                {
                    messages.Add("  CallStack:");
                    // Splitting on newline only can leave a trailing carriage return on each line.
                    var callStack = ex.StackTrace.Split('\n');
                    foreach (var s in callStack)
                    {
                        messages.Add(s);
                    }
                }
            }
            elem.MessageDetail = messages;
            elem.Stack = new StackTrace().ToString();

            Log(elem);
        }

        private const int MaxInMemoryLogs = 100000;
        private readonly ConcurrentBag<LogEvent> _logs;
        private readonly Stopwatch _stopwatch;
        /// <summary>
        /// Changed only through Interlocked; counts events held in _logs plus those taken into a
        /// batch but not yet posted.
        /// </summary>
        private int _logCount;
    }
}
