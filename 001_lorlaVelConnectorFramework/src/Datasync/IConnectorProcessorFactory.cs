/*
 * Declares a factory that builds the data sync and provisioning processors from a context and
 * connector info, and supplies the remote command processor.
 */
using lorlaVel.Connectors.Grid;

namespace lorlaVel.ConnectorFramework.Datasync
{
    public interface IConnectorProcessorFactory
    {
        IDataSyncProcessor CreateDataSyncProcessor(IConnectorContext context, IConnectorInfo connectorInfo);
        IProvisioningProcessor CreateProvisioningProcessor(IConnectorContext context, IConnectorInfo connectorInfo);
        RemoteCommandProcessor GetRemoteCommandProcessor();
    }
}
