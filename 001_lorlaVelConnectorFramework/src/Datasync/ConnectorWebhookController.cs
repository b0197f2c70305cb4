using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Description;
using lorlaVel.Connectors.Grid.ServiceIntegration;
using lorlaVel.ConnectorFramework.ServerResponse;
using lorlaVel.Entities.ServiceIntegration;

namespace lorlaVel.ConnectorFramework.Datasync
{
    public abstract class ConnectorWebhookController : ApiController
    {
        private string _apiName;

        private string _apiResourceName;

        private string _apiFullUrl;

        #region Abstract Properties

        /// <summary>
        /// Gets the connector information.
        /// </summary>
        /// <value>
        /// The connector information.
        /// </value>
        // ReSharper disable once InconsistentNaming
        protected abstract IConnectorInfo ConnectorInfo { get; }

        /// <summary>
        /// Gets the connector processor factory.
        /// </summary>
        /// <value>
        /// The connector processor factory.
        /// </value>
        // ReSharper disable once InconsistentNaming
        protected abstract IConnectorProcessorFactory ConnectorProcessorFactory { get; }

        #endregion Abstract Properties

        #region Abstract Methods

        /// <summary>
        /// Gets the configuration definition webhook asynchronous.
        /// </summary>
        /// <param name="bL_sk">The b l_sk.</param>
        /// <param name="bL_customGridUrl">The b l_custom grid URL.</param>
        /// <param name="bL_customDomainUrl">The b l_custom domain URL.</param>
        /// <returns></returns>
        // ReSharper disable once InconsistentNaming
        // ReSharper disable once MemberCanBeProtected.Global
        public abstract Task<IHttpActionResult> GetConfigurationDefinitionWebhookAsync([FromUri] string bL_sk,
            [FromUri] string bL_customGridUrl = null,
            [FromUri] string bL_customDomainUrl = null);

        /// <summary>
        /// Provisions the service webhook asynchronous.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="bL_customGridUrl">The b l_custom grid URL.</param>
        /// <param name="bL_customDomainUrl">The b l_custom domain URL.</param>
        /// <returns></returns>
        // ReSharper disable once InconsistentNaming
        // ReSharper disable once MemberCanBeProtected.Global
        public abstract Task<IHttpActionResult> ProvisionServiceWebhookAsync(ProvisionServiceWebhookCommand command,
            [FromUri] string bL_customGridUrl = null,
            [FromUri] string bL_customDomainUrl = null);

        /// <summary>
        /// De-provisions the service webhook asynchronous.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="bL_customGridUrl">The b l_custom grid URL.</param>
        /// <param name="bL_customDomainUrl">The b l_custom domain URL.</param>
        /// <returns></returns>
        // ReSharper disable once MemberCanBeProtected.Global
        // ReSharper disable once InconsistentNaming
        public abstract Task<IHttpActionResult> DeprovisionServiceWebhookAsync(DeprovisionServiceWebhookCommand command,
            [FromUri] string bL_customGridUrl = null,
            [FromUri] string bL_customDomainUrl = null);

        /// <summary>
        /// Data synchronization using data in the file path provided within the command.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="bL_customGridUrl">The b l_custom grid URL.</param>
        /// <param name="bL_customDomainUrl">The b l_custom domain URL.</param>
        /// <returns></returns>
        // ReSharper disable once InconsistentNaming
        // ReSharper disable once MemberCanBeProtected.Global
        public abstract Task<IHttpActionResult> DataSyncWebhookAsync(DataSyncWebhookCommand command,
            [FromUri] string bL_customGridUrl = null,
            [FromUri] string bL_customDomainUrl = null);

        /// <summary>
        /// Gets the entity field mapping information.
        /// </summary>
        /// <returns></returns>
        [ResponseType(typeof(ConnectorServerResponse<IEnumerable<EntityFieldMappingInfo>>))]
        // ReSharper disable once MemberCanBeProtected.Global
        // ReSharper disable once InconsistentNaming
        public abstract Task<IHttpActionResult> GetEntityFieldMappingInfoWebhookAsync();

        /// <summary>
        /// Gets the service status webhook asynchronous.
        /// </summary>
        /// <returns></returns>
        public abstract Task<IHttpActionResult> GetServiceStatusWebhookAsync();

        #endregion Abstract Methods

        /// <summary>
        /// Gets or sets the context.
        /// </summary>
        /// <value>
        /// The context.
        /// </value>
        protected IConnectorContext Context { get; set; }

        /// <summary>
        /// Gets the name of the controller.
        /// </summary>
        /// <value>
        /// The name of the controller.
        /// </value>
        protected string ControllerName => GetType().Name.Replace("Controller", "");

        /// <summary>
        /// One dictionary is shared by every controller instance in the app domain. It holds one
        /// entry per running data-sync, keyed by integration uid, with the login domain as the
        /// value. An entry's presence is what keeps a second request for the same integration from
        /// starting its own run.
        /// </summary>
        private static ConcurrentDictionary<string, string> _batchDictionary =
            new ConcurrentDictionary<string, string>();

        /// <summary>
        /// Data synchronization using data in the file path provided within the command.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="customGridUrl">The b l_custom grid URL.</param>
        /// <param name="customDomainUrl">The b l_custom domain URL.</param>
        /// <returns></returns>
        protected async Task<IHttpActionResult> DataSyncAsync(DataSyncWebhookCommand command, string customGridUrl = null, string customDomainUrl = null)
        {
            // The key is only the integration uid. Two integrations under the same login domain
            // can therefore sync at the same time, while one integration can never overlap itself.
            var batchKey = $"{command?.ServiceIntegrationUid}";
            var slotClaimed = false;

            try
            {
                if (command == null)
                {
                    throw new lorlaVelException("No command entity provided on your post request or invalid json provided");
                }
                // Context is stored on the controller instance, so later steps and the processor
                // see the context built for this request.
                Context = await ConnectorContext.CreateConnectorContextAsync(command, customGridUrl, customDomainUrl)
                                .ConfigureAwait(false);

                // TryAdd is atomic, so when two requests race for the same integration, only one
                // starts the processor. This runs after the context is built, so a failed context
                // never claims the slot.
                if (!_batchDictionary.TryAdd(batchKey, Context.LoginDomain))
                {
                    // A duplicate request still gets a success response, not an error, and the
                    // message says a batch is already running. Callers cannot tell a skipped run
                    // from a completed one by the response type alone.
                    return Ok(ConnectorServerResponse.Success(
                        $"For ConnectorInstanceUid:-{command.ServiceIntegrationUid} and Login Domain:-{Context.LoginDomain}, batch is already running"));
                }

                slotClaimed = true;

                await ConnectorProcessorFactory.CreateDataSyncProcessor(Context, ConnectorInfo).StartDataSyncAsync(command).ConfigureAwait(false);

                // The entry must be released after the run, or every later sync for this
                // integration would be skipped as already running. Removal is tried twice before
                // the method gives up and throws.
                if (!_batchDictionary.TryRemove(batchKey, out var _))
                {
                    if (!_batchDictionary.TryRemove(batchKey, out var _))
                    {
                        // This exception goes to the catch below. The catch attempts removal once
                        // more and reports the message as a ServerError.
                        throw new lorlaVelException(
                            $"Unable to batch reference from dictionary. Connector possibly hung up: {batchKey}");
                    }
                }

                return Ok(ConnectorServerResponse.Success());
            }
            catch (Exception ex)
            {
                // Releases the slot this request claimed on any failure, including a failure thrown
                // by the processor. Without it, one failed run would block the integration until the
                // app domain restarts.
                if (slotClaimed)
                {
                    _batchDictionary.TryRemove(batchKey, out _);
                }

                // Errors are returned with HTTP 200 and an error payload, the same way as
                // OnException. Callers must read the response body to detect a failure.
                return Ok(ConnectorServerResponse.Error("ServerError", ex.Message));
            }
        }

        /// <summary>
        /// Gets the configuration definition asynchronous.
        /// </summary>
        /// <param name="sessionKey">The session key.</param>
        /// <param name="customGridUrl">The b l_custom grid URL.</param>
        /// <param name="customDomainUrl">The b l_custom domain URL.</param>
        /// <returns></returns>
        protected async Task<IHttpActionResult> GetConfigurationDefinitionAsync(string sessionKey, string customGridUrl = null, string customDomainUrl = null)
        {
            try
            {
                Context = await ConnectorContext.CreateConnectorContextAsync(sessionKey, customGridUrl, customDomainUrl)
                                .ConfigureAwait(false);

                var configurationDefinition = await ConnectorProcessorFactory
                                                    .CreateProvisioningProcessor(Context, ConnectorInfo)
                                                    .GetConfigurationDefinitionAsync().ConfigureAwait(false);
                return Ok(ConnectorServerResponse.Success(configurationDefinition));
            }
            catch (Exception ex)
            {
                return OnException(ex);
            }
        }

        /// <summary>
        /// Provisions the service asynchronous.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="customGridUrl">The b l_custom grid URL.</param>
        /// <param name="customDomainUrl">The b l_custom domain URL.</param>
        /// <returns></returns>
        /// <exception cref="lorlaVelException">No command entity provided on your post request or invalid json provided</exception>
        protected async Task<IHttpActionResult> ProvisionServiceAsync(ProvisionServiceWebhookCommand command, string customGridUrl = null, string customDomainUrl = null)
        {
            try
            {
                // A null command means model binding found no body or could not parse the JSON.
                // The exception is converted by OnException into an error response instead of a
                // null reference failure.
                if (command == null)
                {
                    throw new lorlaVelException("No command entity provided on your post request or invalid json provided");
                }

                // Provisioning builds its context from the connector key plus the caller's login
                // domain and API key. The session-key route is not used here.
                Context = await ConnectorContext.CreateConnectorContextFromApiKeyAsync
                        (ConnectorInfo.GetConnectorKey(), command.LoginDomain, command.ApiKey, customGridUrl, customDomainUrl)
                        .ConfigureAwait(false);

                await ConnectorProcessorFactory.CreateProvisioningProcessor(Context, ConnectorInfo).ProvisionServiceAsync(command).ConfigureAwait(false);

                return Ok(ConnectorServerResponse.Success());
            }
            catch (Exception e)
            {
                return OnException(e);
            }
        }

        /// <summary>
        /// Deprovisions the service asynchronous.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="customGridUrl">The b l_custom grid URL.</param>
        /// <param name="customDomainUrl">The b l_custom domain URL.</param>
        /// <returns></returns>
        /// <exception cref="lorlaVelException">No command entity provided on your post request or invalid json provided</exception>
        protected async Task<IHttpActionResult> DeprovisionServiceAsync(DeprovisionServiceWebhookCommand command, string customGridUrl = null, string customDomainUrl = null)
        {
            try
            {
                if (command == null)
                {
                    throw new lorlaVelException("No command entity provided on your post request or invalid json provided");
                }

                // Deprovisioning builds its context the same way as provisioning, from the
                // connector key, login domain and API key.
                Context = await ConnectorContext.CreateConnectorContextFromApiKeyAsync
                        (ConnectorInfo.GetConnectorKey(), command.LoginDomain, command.ApiKey, customGridUrl, customDomainUrl)
                        .ConfigureAwait(false);

                await ConnectorProcessorFactory.CreateProvisioningProcessor(Context, ConnectorInfo).DeprovisionServiceAsync(command).ConfigureAwait(false);

                return Ok(ConnectorServerResponse.Success());
            }
            catch (Exception ex)
            {
                return OnException(ex);
            }
        }

        /// <summary>
        /// Gets the entity field mapping information.
        /// </summary>
        /// <returns></returns>
        protected async Task<IHttpActionResult> GetEntityFieldMappingInfoAsync()
        {
            try
            {
                // The processor is created with a null context and null info. Field mapping info
                // is therefore expected not to depend on a particular integration.
                var entityFieldMappingInfoList = await ConnectorProcessorFactory.CreateDataSyncProcessor(null, null).GetEntityFieldMappingInfoAsync().ConfigureAwait(false);

                return Ok(ConnectorServerResponse.Success(entityFieldMappingInfoList));
            }
            catch (Exception ex)
            {
                return OnException(ex);
            }
        }

        /// <summary>
        /// Gets the service status asynchronous.
        /// </summary>
        /// <returns></returns>
        protected async Task<IHttpActionResult> GetServiceStatusAsync()
        {
            try
            {
                // Example: name "X" and version "1.0" give the text "X connector \nVersion : 1.0".
                string response = ConnectorInfo.ConnectorName + " connector \n" +
                    "Version : " + ConnectorInfo.ConnectorVersion;

                // The status check also passes nulls, because it runs without any caller
                // credentials.
                var isAvailable = await ConnectorProcessorFactory.CreateProvisioningProcessor(null, null).GetServiceStatusAsync();

                // Only a true result gives a success response; false and exceptions both map to
                // 503. Unlike the other endpoints, status failures use a real HTTP error code so
                // that health checks can see them.
                if (isAvailable)
                {
                    return Ok(ConnectorServerResponse.Success(response));
                }

                return ServerUnavailable("Connector not available.");
            }
            catch (Exception ex)
            {
                return ServerUnavailable("Connector not available. Ex=" + ex.Message);
            }
        }

        # region routing helpers

        /// <summary>
        /// Notes the found.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t">The t.</param>
        /// <returns></returns>
        protected IHttpActionResult NotFound<T>(T t)
        {
            return Content(HttpStatusCode.NotFound, t);
        }

        /// <summary>
        /// Conflicts the specified t.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t">The t.</param>
        /// <returns></returns>
        protected IHttpActionResult Conflict<T>(T t)
        {
            return Content(HttpStatusCode.Conflict, t);
        }

        /// <summary>
        /// Servers the unavailable.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t">The t.</param>
        /// <returns></returns>
        protected IHttpActionResult ServerUnavailable<T>(T t)
        {
            return Content(HttpStatusCode.ServiceUnavailable, t);
        }

        /// <summary>
        /// Forbiddens this instance.
        /// </summary>
        /// <returns></returns>
        protected IHttpActionResult Forbidden()
        {
            return StatusCode(HttpStatusCode.Forbidden);
        }

        /// <summary>
        /// Handle action method exception, initiate valid response to client.
        /// </summary>
        /// <param name="ex">exception provided</param>
        /// <returns>Returns action message</returns>
        protected IHttpActionResult OnException(Exception ex)
        {
            // All action errors are sent as 200 OK with a "ServerError" code and the exception
            // message in the body.
            return Ok(ConnectorServerResponse.Error("ServerError", ex.Message));
        }

        #endregion routing helpers

        /// <summary>
        /// Gets the API domain name URL.
        /// </summary>
        /// <returns></returns>
        protected string GetApiDomainNameUrl()
        {
            return Regex.Match(Request.RequestUri.AbsoluteUri, "(http:|https:)\\/\\/(.*?)\\/").ToString();
        }

        /// <summary>
        /// Gets the name of the API.
        /// </summary>
        /// <returns></returns>
        protected string GetApiName()
        {
            // The result is cached per controller instance. Web API creates a controller per
            // request, so the cache lasts one request.
            if (_apiName == null)
            {
                _apiName = "";
                if (Request.RequestUri != null)
                {
                    var arr = Request.RequestUri.AbsoluteUri.Split('/');
                    if (arr != null)
                    {
                        // The default is the last path segment, used when there is no "api"
                        // segment or too few segments follow it.
                        var apiNameIndex = arr.Length - 1;
                        for (var i = 0; i < arr.Length; i++)
                        { 
                            if (arr[i].Equals("api", StringComparison.InvariantCultureIgnoreCase))
                            {
                                // The segment three places after "api" is used only if at least
                                // one more segment follows it. Otherwise the last segment is kept.
                                if (i + 3 >= apiNameIndex)
                                {
                                    break;
                                }
                                apiNameIndex = i + 3;
                                break;
                            }
                        }
                        var sb = new StringBuilder();
                        sb.Append(arr[apiNameIndex]);
                        for (var j = apiNameIndex + 1; j < arr.Length; j++)
                        {
                            // Only segments made entirely of letters are appended, which drops ids
                            // such as "123". An empty segment also passes this test, because All
                            // is true for no characters. AbsoluteUri keeps the query string, so a
                            // last segment carrying "?..." is dropped too.
                            if (arr[j].All(c => char.IsLetter(c)))
                            {
                                sb.Append('/');
                                sb.Append(arr[j]);
                            }
                        }
                        // In the example above, a GET request gives "GET-Orders".
                        _apiName = $"{Request.Method}-{sb.ToString()}";
                    }
                }
            }
            return _apiName;
        }

        /// <summary>
        /// Gets the name of the API resource.
        /// </summary>
        /// <returns></returns>
        protected string GetApiResourceName()
        {
            if (_apiResourceName == null)
            {
                _apiResourceName = "";
                if (Request.RequestUri != null)
                {
                    var arr = Request.RequestUri.AbsoluteUri.Split('/');
                    if (arr != null)
                    {
                        // This uses the same start-index rule as GetApiName, but no segments are
                        // filtered afterwards.
                        var apiResourceNameStringIndex = arr.Length - 1;
                        for (var i = 0; i < arr.Length; i++)
                        {
                            if (arr[i].Equals("api", StringComparison.InvariantCultureIgnoreCase))
                            {
                                if (i + 3 >= apiResourceNameStringIndex)
                                {
                                    break;
                                }
                                apiResourceNameStringIndex = i + 3;
                                break;
                            }
                        }
                        var sb = new StringBuilder();
                        sb.Append(arr[apiResourceNameStringIndex]);
                        // Every following segment is kept, ids and any query string included. For
                        // the example URL the result is "Orders/123".
                        for (var i = apiResourceNameStringIndex + 1; i < arr.Length; i++)
                        {
                            sb.Append('/');
                            sb.Append(arr[i]);
                        }
                        _apiResourceName = sb.ToString();
                    }
                }
            }
            return _apiResourceName;
        }

        /// <summary>
        /// Gets the name of the API full.
        /// </summary>
        /// <returns></returns>
        private string GetApiFullUrl()
        {
            if (_apiFullUrl == null)
            {
                // If there is no request URI, an empty string is cached, so the method never
                // returns null.
                _apiFullUrl = Request.RequestUri?.AbsoluteUri ?? "";
            }
            return _apiFullUrl;
        }
    }
}
