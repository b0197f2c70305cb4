/*
 * Builds the JSON reply envelope: the success factories leave status "success" with no code or
 * message, the generic one also wraps data, and Error sets status "error" with both.
 */
using Newtonsoft.Json;

namespace lorlaVel.ConnectorFramework.ServerResponse {

    /// <summary>
    /// The reply envelope the webhooks return: {"status":"success"|"error","code","message"}.
    /// </summary>
    public class ConnectorServerResponse {

        /// <summary>
        /// The default makes a plain new instance a success reply.
        /// </summary>
        [JsonProperty("status")]
        public string Status { get; set; } = "success";

        /// <summary>
        /// A null value is left out of the JSON, and so is a null message.
        /// </summary>
        [JsonProperty("code", NullValueHandling = NullValueHandling.Ignore)]
        public string Code { get; set; }

        [JsonProperty("message", NullValueHandling = NullValueHandling.Ignore)]
        public string Message { get; set; }

        public static ConnectorServerResponse Success() => new ConnectorServerResponse();

        public static ConnectorServerResponse<T> Success<T>(T data) => new ConnectorServerResponse<T>(data);

        public static ConnectorServerResponse Error(string code, string message) =>
            new ConnectorServerResponse { Status = "error", Code = code, Message = message };
    }
}
