using System;
using DataSyncService.Helper;
using lorlaVel.ConnectorFramework;

namespace DataSyncService.ConnectorFramework
{
    /// <summary>
    /// The connector's name, version and key (Constants) and the machine it runs on.
    /// </summary>
    public class ConnectorInfo : IConnectorInfo
    {
        public string ConnectorName => Constants.CONNECTORNAME;
        public string ConnectorVersion => Constants.VERSION;
        public string MachineName => Environment.MachineName;
        public string GetConnectorKey() => Constants.LORLAVEL_CONNECTOR_KEY;
    }
}
