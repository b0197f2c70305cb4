/*
 * Wraps a Logger behind a lazily created shared instance, so POS code can write error and info
 * entries and, at the end of a transaction, send gathered report lines as one report tagged with
 * CartUid. Error and info writes go through only when the configuration enable flag is set.
 * Submission needs a logging API URL from ServiceURLHelper and the configured access key. Callers
 * fill the static Lines list and set CartUid, then call SubmitLogs or SubmitLogsAsync. Each
 * logging method swallows its exceptions, so a logging failure never reaches the caller.
 */
using lorlaVel.Connectors;
using lorlaVel.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace POSLibrary.Helpers
{
    public class LoggerHelper
    {
        #region Variables

        private Configurations _configHelper;
        private Logger _logger;
        private static bool _isBackgroundWorker = false;
        private BackgroundWorker _worker;

        private static ReportLogEvent _logReport;
        public static ReportSection _sections;
        /// <summary>
        /// Static and replaced with a new empty list by every constructor call, so constructing
        /// another LoggerHelper drops any lines gathered through Instance.
        /// </summary>
        public static List<ReportLine> Lines;

        private static LoggerHelper _instance;


        public string CartUid { get; set; }

        public static LoggerHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new LoggerHelper();
                }

                return _instance;
            }
        }

        #endregion Variables

        #region Constructor

        public LoggerHelper()
        {
            _configHelper = Configurations.Instance;
            _logger = new Logger();

            // These fields are static, so each new instance resets the report state shared by all
            // instances.
            _logReport = new ReportLogEvent();
            _sections = new ReportSection();

            Lines = new List<lorlaVel.Connectors.ReportLine>();
        }

        #endregion Constructor

        #region Functions

        public void WriteLogError(Exception ex, string method)
        {
            try
            {
                if (_configHelper.ENABLE_lorlaVel)
                {
                    _logger.LogErrorEx(ex, method);
                }
            }
            catch { }
        }

        public void WriteLogInfo(string logMessage)
        {
            try
            {
                if (_configHelper.ENABLE_lorlaVel)
                {
                    _logger.LogInfo(logMessage);
                }
            }
            catch { }
        }

        /// <summary>
        /// Used to Log a Ticket Submission to lorlaVel for Pos Log
        /// </summary>
        private void LogTicketReport()
        {
            _logReport = new ReportLogEvent
            {
                EventType = LogEventType.Event,
                ReportName = $"Procesing -  NCR Counterpoint POS Transaction with lorlaVel loyalty using lorlaVel CartUid: {CartUid}",
                ReportTitle = "NCR Counterpoint POS"
            };

            // The section holds a reference to the Lines list, not a copy, so the report carries
            // whatever lines the list holds when it is logged.
            _sections.Lines = Lines;
            _logReport.Sections = new List<ReportSection>() { _sections };

            _logger.LogReport(_logReport, $"lorlaVel CartUid: {CartUid}");
        }

        public void SubmitLogs()
        {
            try
            {
                LogTicketReport();

                // The report is logged even when no URL is set; only the submission is skipped.
                if (!string.IsNullOrWhiteSpace(ServiceURLHelper.ServiceUrls?.LoggingApiUrl))
                {
                    lorlaVel.Utilities.AsyncHelper.RunSync(() => _logger.SubmitLogsAsync(ServiceURLHelper.ServiceUrls.LoggingApiUrl, _configHelper.ACCESS_KEY));
                }
            }
            catch { }
        }

        /// <summary>
        /// Submits the logs asynchronously.
        /// </summary>
        /// <returns></returns>
        public async Task SubmitLogsAsync()
        {
            try
            {
                // Unlike SubmitLogs, this returns before the report is built when no URL is
                // configured.
                if (string.IsNullOrWhiteSpace(ServiceURLHelper.ServiceUrls?.LoggingApiUrl))
                {
                    return;
                }

                LogTicketReport();
                await _logger.SubmitLogsAsync(ServiceURLHelper.ServiceUrls.LoggingApiUrl, _configHelper.ACCESS_KEY, default(CancellationToken)).ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (Exception)
            {
            }
        }

        #endregion Functions
    }
}
