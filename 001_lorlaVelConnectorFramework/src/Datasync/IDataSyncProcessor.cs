/*
 * Extends the webhook processor contract with a factory that builds a sync processor for one named
 * entity.
 */
using lorlaVel.Connectors.Grid.ProcessMessages;
using lorlaVel.Connectors.Grid.ServiceIntegration;

namespace lorlaVel.ConnectorFramework.Datasync
{
    public interface IDataSyncProcessor: IDataSyncWebhookProcessor
    {
	    IEntitySyncProcessor EntitySyncProcessorFactory(IConnectorContext context, string entityName);
    }
}
