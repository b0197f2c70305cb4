/*
 * Sends JSON requests through an HttpClient to paths resolved against a base URI, and reads the
 * replies back as typed objects. Every verb method builds its message with GetHttpRequest, sends
 * it, and checks the status with ProcessHttpStatusCodeAsync, which throws ApiException when the
 * code is not a success. The Raw methods return the deserialized body as it is. The other methods
 * read a RestResponse envelope and unwrap it with ProcessRestResponse: "success" gives Data,
 * "error" throws with the envelope's code, message and context, and any other status throws.
 * Headers and credentials are stored on the instance and applied to every later request, so they
 * must be set before requests are sent.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using lorlaVel.Utilities;
using Newtonsoft.Json;

namespace lorlaVel.Connectors
{
    public class RestClient : IDisposable
    {
        /// <summary>
        /// Created here when the caller passes null. Dispose disposes it even when the caller
        /// supplied it, so a shared HttpClient must not be passed to a client that will be
        /// disposed.
        /// </summary>
        protected readonly HttpClient Client;
        private readonly Uri _baseUri;
        /// <summary>
        /// Copied onto every request. AddHeader uses Dictionary.Add, so adding a key a second time
        /// throws ArgumentException rather than replacing the value.
        /// </summary>
        private readonly IDictionary<string, string> _headers;

        /// <summary>
        /// Set only by AddBasicCredentials. It is sent only when a request gets no per-call bearer
        /// token.
        /// </summary>
        public string AuthorizationToken { get; private set; }

        public string AuthorizationScheme { get; private set; }

        public RestClient(HttpClient client, Uri baseUri)
        {
            Guard.NotNull(baseUri, nameof(baseUri));
            Client = client ?? new HttpClient();
            _baseUri = baseUri;
            _headers = new Dictionary<string, string>();
        }

        /// <summary>
        /// new Uri(string) throws on a null or malformed string before the main constructor runs.
        /// </summary>
        public RestClient(HttpClient client, string baseUri)
            : this(client, new Uri(baseUri))
        {
        }

        protected HttpRequestMessage GetHttpRequest(HttpMethod method, string resource, string? bearerToken)
        {
            var httpRequest = new HttpRequestMessage
            {
                Method = method,
                RequestUri = new Uri(_baseUri, resource)
            };

            // Any non-null per-call token is sent as Bearer and overrides the stored scheme. The
            // stored scheme is used only when it is not blank.
            if (bearerToken != null)
                httpRequest.Headers.Authorization = new AuthenticationHeaderValue("Bearer", bearerToken);
            else if (!string.IsNullOrWhiteSpace(this.AuthorizationScheme))
                httpRequest.Headers.Authorization = new AuthenticationHeaderValue(this.AuthorizationScheme,
                    this.AuthorizationToken ?? "");

            // These go into the request headers, not the content headers, so a content header such
            // as Content-Type cannot be added this way.
            foreach (var kvp in _headers)
                httpRequest.Headers.Add(kvp.Key, kvp.Value);

            return httpRequest;
        }

        public void AddHeader(string key, string value)
        {
            _headers.Add(key, value);
        }

        public RestClient AddBasicCredentials(string username, string password)
        {
            // For example, username "a" and password "b" become "a:b", which encodes to the token
            // "YTpi". The method returns this so that calls can be chained after construction.
            var credentialsBytes = Encoding.UTF8.GetBytes(username + ":" + password);

            this.AuthorizationToken = Convert.ToBase64String(credentialsBytes);
            this.AuthorizationScheme = "Basic";
            
            return this;
        }

        public async Task<TResponse> PostAsync<TRequest, TResponse>(RestRequest<TRequest> request,
            CancellationToken? token = default, string accessToken = null)
        {
            // The reply is read as a RestResponse envelope, and the unwrapped Data is returned.
            var restResponse = await PostRawAsync<TRequest, RestResponse<TResponse>>(request, token, accessToken)
                .ConfigureAwait(false);

            return ProcessRestResponse(restResponse);
        }

        public async Task PostAsync<TRequest>(RestRequest<TRequest> request, CancellationToken? token = default,
            string accessToken = null)
        {
            var restResponse = await PostRawAsync<TRequest, RestResponse>(request, token, accessToken)
                .ConfigureAwait(false);

             // The no-data envelope is checked only for its status. A "success" envelope completes
             // the task, and any other status throws.
             ProcessRestResponse(restResponse);
        }

        public async Task<TResponse> PostRawAsync<TRequest, TResponse>(RestRequest<TRequest> request,
            CancellationToken? token = default, string accessToken = null)
        {
            // The entity is serialized with Newtonsoft's default settings and sent as UTF-8
            // application/json.
            var jsonContent = JsonConvert.SerializeObject(request.Entity);
            var httpContent = new StringContent(jsonContent, Encoding.UTF8, "application/json");
            // The request, together with the content assigned next, is disposed once the reply has
            // been processed.
            using var httpRequest = GetHttpRequest(HttpMethod.Post, request.Resource, accessToken);
            httpRequest.Content = httpContent;
            // A null token falls back to CancellationToken.None, so the call cannot be cancelled.
            using var httpResponse = await this.Client.SendAsync(httpRequest, token ?? CancellationToken.None).ConfigureAwait(false);
            return await this.ProcessHttpResponseAsync<TResponse>(httpResponse).ConfigureAwait(false);
        }

        /// <summary>
        /// Only the status code is checked here. A success reply's body is never read.
        /// </summary>
        public async Task PostRawNoReplyAsync<TRequest>(RestRequest<TRequest> request, CancellationToken? token = default, string accessToken = null)
        {
            var jsonContent = JsonConvert.SerializeObject(request.Entity);
            var httpContent = new StringContent(jsonContent, Encoding.UTF8, "application/json");
            using var httpRequest = GetHttpRequest(HttpMethod.Post, request.Resource, accessToken);
            httpRequest.Content = httpContent;
            using var httpResponse = await this.Client.SendAsync(httpRequest, token ?? CancellationToken.None).ConfigureAwait(false);
            await this.ProcessHttpStatusCodeAsync(httpResponse).ConfigureAwait(false);
        }

        /// <summary>
        /// This path-only overload passes no access token, so the stored credentials apply.
        /// </summary>
        public Task<TResponse> GetAsync<TResponse>(string resource, CancellationToken? token = default)
        {
            return GetAsync<TResponse>(new RestRequest(resource), token);
        }

        public Task<TResponse> GetRawAsync<TResponse>(string resource, CancellationToken? token = default)
        {
            return GetRawAsync<TResponse>(new RestRequest(resource), token);
        }

        public async Task<TResponse> GetAsync<TResponse>(RestRequest request, CancellationToken? token = default,
            string accessToken = null)
        {
            var response = await GetRawAsync<RestResponse<TResponse>>(request, token, accessToken).ConfigureAwait(false);

            return ProcessRestResponse(response);
        }
        
        /// <summary>
        /// The reply body is deserialized straight into TResponse with no envelope handling.
        /// </summary>
        public async Task<TResponse> GetRawAsync<TResponse>(RestRequest request, CancellationToken? token = default, string accessToken = null)
        {
            using var httpRequest = GetHttpRequest(HttpMethod.Get, request.Resource, accessToken);
            using var httpResponse = await this.Client.SendAsync(httpRequest, token ?? CancellationToken.None).ConfigureAwait(false);
            return await this.ProcessHttpResponseAsync<TResponse>(httpResponse).ConfigureAwait(false);
        }

        public async Task<TResponse> PutAsync<TRequest, TResponse>(RestRequest<TRequest> request,
            CancellationToken? token = default, string accessToken = null)
        {
            var response = await PutRawAsync<TRequest, RestResponse<TResponse>>(request, token, accessToken)
                .ConfigureAwait(false);

            return ProcessRestResponse(response);
        }

        public async Task<TResponse> PutRawAsync<TRequest, TResponse>(RestRequest<TRequest> request,
            CancellationToken? token = default, string accessToken = null)
        {
            var jsonContent = JsonConvert.SerializeObject(request.Entity);
            var httpContent = new StringContent(jsonContent, Encoding.UTF8, "application/json");
            using var httpRequest = GetHttpRequest(HttpMethod.Put, request.Resource, accessToken);
            httpRequest.Content = httpContent;
            using var httpResponse = await Client.SendAsync(httpRequest, token ?? CancellationToken.None).ConfigureAwait(false);
            return await ProcessHttpResponseAsync<TResponse>(httpResponse).ConfigureAwait(false);
        }

        public async Task PutAsync<TRequest>(RestRequest<TRequest> request, CancellationToken? token = default, string accessToken = null)
        {
            var jsonContent = JsonConvert.SerializeObject(request.Entity);
            var httpContent = new StringContent(jsonContent, Encoding.UTF8, "application/json");
            using var httpRequest = GetHttpRequest(HttpMethod.Put, request.Resource, accessToken);
            httpRequest.Content = httpContent;
            using var httpResponse = await this.Client.SendAsync(httpRequest, token ?? CancellationToken.None).ConfigureAwait(false);
            // The body is read as object only to run the status and format checks. No envelope
            // status is checked here, unlike PostAsync.
            await this.ProcessHttpResponseAsync<object>(httpResponse).ConfigureAwait(false);
        }

        /// <summary>
        /// This forwards with the given token. Unlike the GET shortcuts, it keeps per-call
        /// authorization.
        /// </summary>
        public Task DeleteAsync(string resource, CancellationToken? token = default, string accessToken = null)
        {
            return DeleteAsync(new RestRequest(resource), token, accessToken);
        }

        public async Task DeleteAsync(RestRequest request, CancellationToken? token = default,
            string accessToken = null)
        {
            using var httpRequest = GetHttpRequest(HttpMethod.Delete, request.Resource, accessToken);
            using var httpResponse = await this.Client.SendAsync(httpRequest, token ?? CancellationToken.None).ConfigureAwait(false);
            // A 404 counts as a completed delete and returns without reading the body.
            if (httpResponse.StatusCode == HttpStatusCode.NotFound) return;
            // Other failure codes throw using the reason phrase only; the body is not read on this
            // path.
            if (!httpResponse.IsSuccessStatusCode)
                throw new ApiException(httpResponse.StatusCode, "HttpError", httpResponse.ReasonPhrase);

            // Best-effort extraction of the {status, code, message} envelope.
            var body = httpResponse.Content == null ? null : await httpResponse.Content.ReadAsStringAsync().ConfigureAwait(false);
            // A success reply with an empty or blank body ends here as success.
            if (string.IsNullOrWhiteSpace(body)) return;
            RestResponse? envelope = null;
            try
            {
                envelope = JsonConvert.DeserializeObject<RestResponse>(body);
            }
            catch
            {
                // Non-envelope body on 2xx — already success per status code.
            }
            // The envelope is applied only when it carries a non-blank status. Then "error"
            // throws, and any status other than "success" throws InvalidResponse.
            if (!string.IsNullOrWhiteSpace(envelope?.Status)) ProcessRestResponse(envelope);
        }

        public async Task<TResponse> HeadAsync<TResponse>(RestRequest request, CancellationToken? token = default, string accessToken = null)
        {
            // A HEAD reply has no body, so HeadRawAsync's status check decides and default is
            // returned; an envelope is unwrapped only when one is sent.
            var restResponse = await HeadRawAsync<RestResponse<TResponse>>(request, token, accessToken).ConfigureAwait(false);
            return restResponse == null ? default : ProcessRestResponse(restResponse);
        }

        public async Task<TResponse> HeadRawAsync<TResponse>(RestRequest request, CancellationToken? token = default,
            string accessToken = null)
        {
            using var httpRequest = GetHttpRequest(HttpMethod.Head, request.Resource, accessToken);
            using var httpResponse = await this.Client.SendAsync(httpRequest, token ?? CancellationToken.None).ConfigureAwait(false);
            return await this.ProcessHttpResponseAsync<TResponse>(httpResponse).ConfigureAwait(false);
        }

        /// <summary>
        /// The status is checked first, so the body is parsed only for success codes. ReadAsAsync
        /// from System.Net.Http.Formatting picks a media-type formatter by the reply's content
        /// type.
        /// </summary>
        private async Task<TEntity?> ProcessHttpResponseAsync<TEntity>(HttpResponseMessage response)
        {
            await ProcessHttpStatusCodeAsync(response).ConfigureAwait(false);
            // This throws when the reply declares a JSON content type but a Content-Length of
            // exactly 0. A missing length, as with chunked replies, passes on to the read.
            if (response.Content.Headers.ContentLength == 0 && response.Content.Headers.ContentType != null && (response.Content.Headers.ContentType.MediaType.Equals("application/json", StringComparison.InvariantCultureIgnoreCase) || response.Content.Headers.ContentType.MediaType.Equals("text/json", StringComparison.InvariantCultureIgnoreCase)))
                throw new ApiException("BadFormat", "Response must be in JSON");

            return await response.Content.ReadAsAsync<TEntity>().ConfigureAwait(false);
        }

        /// <summary>
        /// A public method, so callers with their own HttpResponseMessage can apply the same
        /// failure rule.
        /// </summary>
        public async Task ProcessHttpStatusCodeAsync(HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
            {
                // With no body length or no content type, the reason phrase becomes the message.
                // For example, a 503 with an empty body gives ApiException(503, "HttpError",
                // "Service Unavailable").
                if (response.Content.Headers.ContentLength == 0 || response.Content.Headers.ContentType == null)
                    throw new ApiException(response.StatusCode, "HttpError", response.ReasonPhrase);

                var statusCode = response.StatusCode;
                // Otherwise the raw body text, not the reason phrase, becomes the exception's
                // message argument.
                var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                
                throw new ApiException(statusCode, "HttpError", json);
            }
        }

        /// <summary>
        /// Status is compared case-sensitively, so "Success" or a null status falls to default and
        /// throws InvalidResponse.
        /// </summary>
        private void ProcessRestResponse(RestResponse restResponse)
        {
            switch (restResponse.Status)
            {
                case "success":
                    break;
                case "error":
                    throw new ApiException(restResponse.Code, restResponse.Message, restResponse.Context);
                default:
                    throw new ApiException("InvalidResponse", "Response must have a status.");
            }
        }

        /// <summary>
        /// On "success", Data is returned as it is and may be null when the envelope carries no
        /// data.
        /// </summary>
        private TEntity? ProcessRestResponse<TEntity>(RestResponse<TEntity> restResponse)
        {
            switch (restResponse.Status)
            {
                case "success":
                    return restResponse.Data;
                case "error":
                    throw new ApiException(restResponse.Code, restResponse.Message, restResponse.Context);
                default:
                    throw new ApiException("InvalidResponse", "Response must have a status.");
            }
        }

        #region IDisposable
        private bool _disposed = false;

        /// <summary>
        /// Disposes the HttpClient. The instance must not be used to send requests afterwards.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls do nothing after the first.
            if (!_disposed)
            {
                if (disposing)
                {
                    if (this.Client != null)
                    {
                        Client.Dispose();
                    }
                }

                _disposed = true;
            }
        }

        #endregion
    }
}
