using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using lorlaVel.Connectors.Grid.Batches;

namespace lorlaVel.Connectors.Grid
{
    /// <summary>
    /// Client of the grid (the back-office data service). Every route is the base URL +
    /// "api/v4/{accessKey}/..." (the key in the path, as Logger does); RestClient unwraps the envelope.
    /// Entity routes are named after the entity type (Category, Product, ...).
    /// </summary>
    public class GridService
    {
        private readonly RestClient _client;
        private readonly string _root;

        public RemoteCommandResource RemoteCommandResource { get; }
        public ProductResource ProductResource { get; }
        public ProductVariantResource ProductVariantResource { get; }
        public InventoryResource InventoryResource { get; }

        public GridService(HttpClient client, string url, string accessKey)
        {
            _client = new RestClient(client, lorlaVelService.GetBaseServiceUri(url));
            _root = "api/v4/" + Uri.EscapeDataString(accessKey ?? "") + "/";
            RemoteCommandResource = new RemoteCommandResource(_client, _root);
            ProductResource = new ProductResource(_client, _root);
            ProductVariantResource = new ProductVariantResource(_client, _root);
            InventoryResource = new InventoryResource(_client, _root);
        }

        /// <summary>
        /// Reports in and learns whether a sync is due (SyncNow) or how long until the next one.
        /// </summary>
        public Task<ConnectorCheckin> ConnectorCheckinAsync()
        {
            return _client.PostAsync<object, ConnectorCheckin>(new RestRequest<object>(_root + "Connector/Checkin", new object()));
        }

        /// <summary>
        /// The connector's configuration held by the grid (login domain and custom settings).
        /// </summary>
        public Task<ConnectorConfiguration> GetConnectorConfigurationAsync()
        {
            return _client.GetAsync<ConnectorConfiguration>(new RestRequest(_root + "Connector/Configuration"));
        }

        /// <summary>
        /// Opens a batch; the profile carries the state data saved by the last close.
        /// </summary>
        public Task<IntegrationBatchProfile> StartIntegrationBatchAsync(StartIntegrationBatchCommand command)
        {
            return _client.PostAsync<StartIntegrationBatchCommand, IntegrationBatchProfile>(
                new RestRequest<StartIntegrationBatchCommand>(_root + "Batches/Start", command));
        }

        public Task CloseIntegrationBatchAsync(CloseIntegrationBatchCommand command)
        {
            return _client.PostAsync(new RestRequest<CloseIntegrationBatchCommand>(_root + "Batches/Close", command));
        }

        /// <summary>
        /// Uploads import changes (saves and deletes alike) of one entity type; one ack per change.
        /// </summary>
        public Task<List<EntityChangeAck>> SaveImportChangesAsync<T>(IEnumerable<EntityChange<T>> changes) where T : IEntity
        {
            return _client.PostAsync<IEnumerable<EntityChange<T>>, List<EntityChangeAck>>(
                new RestRequest<IEnumerable<EntityChange<T>>>(_root + "Sync/" + typeof(T).Name + "/Imports", changes));
        }

        /// <summary>
        /// Pending lorlaVel-side changes of one entity type, at most count of them.
        /// </summary>
        public Task<List<EntityChange<T>>> GetExportChangesAsync<T>(int count) where T : IEntity
        {
            return _client.GetAsync<List<EntityChange<T>>>(new RestRequest(_root + "Sync/" + typeof(T).Name + "/Exports?count=" + count));
        }

        /// <summary>
        /// Acks exported changes; the grid clears the ones applied.
        /// </summary>
        public Task SaveExportAcksAsync<T>(IEnumerable<EntityChangeAck> acks) where T : IEntity
        {
            return _client.PostAsync(new RestRequest<IEnumerable<EntityChangeAck>>(_root + "Sync/" + typeof(T).Name + "/Exports/Acks", acks));
        }
    }

    public class ConnectorCheckin
    {
        public ConnectorStatus Status { get; set; }
        public int SecondsToDelay { get; set; }
        public DateTime? NextSyncTime { get; set; }
        public bool SyncNow { get; set; }
    }
}
