using System;
using System.IO;

namespace DataSyncService.Helper
{
    /// <summary>
    /// The service's local text log, NCRCounterpointLogging.txt beside the settings file
    /// (ConfigurationHelper.GetLoggingTxtPath). Timer ticks can overlap, so writes share one lock.
    /// </summary>
    public class LoggingHelper
    {
        private static readonly object _sync = new object();
        private static readonly Lazy<string> _path = new Lazy<string>(() => new ConfigurationHelper().GetLoggingTxtPath());

        public void LogInfo(string message) => Write("INFO", message);

        public void LogException(Exception ex, string message) => Write("ERROR", $"{message}{Environment.NewLine}{ex}");

        /// <summary>
        /// Empties the log when it was last written on an earlier day, so it holds one day at most.
        /// </summary>
        public void ClearLogsIfNewDay()
        {
            try
            {
                lock (_sync)
                {
                    if (File.Exists(_path.Value) && File.GetLastWriteTime(_path.Value).Date < DateTime.Today)
                        File.WriteAllText(_path.Value, string.Empty);
                }
            }
            catch
            {
                // a log that cannot be cleared is left as it is
            }
        }

        private static void Write(string level, string message)
        {
            try
            {
                lock (_sync)
                {
                    File.AppendAllText(_path.Value, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {level} {message}{Environment.NewLine}");
                }
            }
            catch
            {
                // logging never throws into its caller
            }
        }
    }
}
