/*
 * One process-wide mutable flag recording whether the service runs, initially false.
 */
using System.ServiceProcess;


namespace DataSyncService.Helper
{
    public static class DataSyncServiceStatus
    {
        public static bool IsServiceRunning = false;
    }
}
