/*
 * Generic reply envelope with context key, status, data, message and code. Each field carries both
 * a Newtonsoft and a System.Text.Json name attribute, so either serializer reads and writes the
 * same keys, such as "context-key". The non-generic form fixes the payload type to object.
 */
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace lorlaVel
{
    public class ApiResponse<TData>
    {
        [JsonProperty("context-key")]
        [JsonPropertyName("context-key")]
        public string ContextKey { get; set; }

        [JsonProperty("status")]
        [JsonPropertyName("status")]
        public string Status { get; set; }

        [JsonProperty("data")]
        [JsonPropertyName("data")]
        public TData Data { get; set; }

        [JsonProperty("message")]
        [JsonPropertyName("message")]
        public string Message { get; set; }

        [JsonProperty("code")]
        [JsonPropertyName("code")]
        public string Code { get; set; }
    }

    public class ApiResponse : ApiResponse<object>
    {
    }
}
