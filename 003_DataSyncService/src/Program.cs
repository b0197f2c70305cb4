/*
 * Entry point that hands control to the Scheduler Windows service. A failure from ServiceBase.Run
 * is written to a fresh LoggingHelper between separator lines and then rethrown, so the process
 * still ends with the error.
 */
using System;
using System.ServiceProcess;
using DataSyncService.Helper;

namespace DataSyncService
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the Data Sync Service
        /// </summary>
        static void Main()
        {
            try
            {
                ServiceBase.Run(new Scheduler());
            }
            catch (Exception ex)
            {
                var log = new LoggingHelper();
                log.LogInfo("--------------------------------------------------------------------------------------------------------------");
                log.LogException(ex, "The main entry point for the Data Sync Service - Main");
                log.LogInfo("--------------------------------------------------------------------------------------------------------------");
                // A bare throw keeps the original stack trace.
                throw;
            }


        }
    }
}
