/*
 * Wraps one typed payload in a connector server response for Json.NET serialization.
 */
using Newtonsoft.Json;

namespace lorlaVel.ConnectorFramework.ServerResponse {

    public class ConnectorServerResponse<TEntity> : ConnectorServerResponse {

        public ConnectorServerResponse(TEntity data) {
            this.Data = data;
        }

        /// <summary>
        /// A null payload leaves the "data" key out rather than writing "data": null.
        /// </summary>
        [JsonProperty("data", NullValueHandling = NullValueHandling.Ignore)]
        public TEntity Data { get; private set; }
    }
}
