using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>The webhooks through the example host (001_lorlaVelConnectorFramework/example), in-process on a free port, over 003's connector.</summary>
    public class WebhookTests : IClassFixture<ServiceFixture>, IDisposable
    {
        /// <summary>
        /// Shared by all tests in the class, so each test calls `Settings` for its own key.
        /// </summary>
        private readonly ServiceFixture _f;
        private readonly IDisposable _host;
        private readonly string _url;
        private readonly HttpClient _http = new HttpClient();

        public WebhookTests(ServiceFixture f)
        {
            _f = f;
            var port = StandIn.FreePort();
            _host = CounterpointWebhookHost.Program.Start(port);
            _url = $"http://127.0.0.1:{port}/api/webhooks/";
        }

        public void Dispose() => _host.Dispose();

        /// <summary>
        /// Without a body this is a GET; otherwise the anonymous object is serialized to JSON and
        /// POSTed. `.Result` blocks until the response arrives.
        /// </summary>
        private HttpResponseMessage Send(string hook, object body = null) => body == null ? _http.GetAsync(_url + hook).Result
            : _http.PostAsync(_url + hook, new StringContent(JObject.FromObject(body).ToString(), Encoding.UTF8, "application/json")).Result;

        /// <summary>
        /// The body is parsed whatever the HTTP status, so error responses must still carry JSON.
        /// </summary>
        private JObject Call(string hook, object body = null) => JObject.Parse(Send(hook, body).Content.ReadAsStringAsync().Result);

        /// <summary>
        /// An empty POST registers `api-&lt;key&gt;` with the cloud's key list, and the name is
        /// returned for use as `ApiKey`.
        /// </summary>
        private string ApiKey(string key)
        {
            _f.Post("/stand-in/ApiKeys/api-" + key, "");
            return "api-" + key;
        }

        [Fact]
        public void ConfigurationDefinitionComesFromTheSessionKeysContext()
        {
            // The key from `Settings` is passed as `bL_sk`; an unregistered key yields status
            // `error` instead of a definition.
            Assert.Equal("NCR-Connector", (string)Call("ConfigurationDefinition?bL_sk=" + _f.Settings())["data"]["ConnectorName"]);
            Assert.Equal("error", (string)Call("ConfigurationDefinition?bL_sk=unknown")["status"]);
        }

        [Fact]
        public void ProvisionNeedsAKnownApiKeyAndCreatesTheConnectorsTable()
        {
            var key = _f.Settings();
            // `none` was never registered, so Provision refuses before touching any table.
            Assert.Equal("Unknown API key.", (string)Call("Provision", new { LoginDomain = key, ApiKey = "none" })["message"]);
            // Dropping the table first shows that Provision recreates it; a count of 0 proves it
            // exists and is empty.
            _f.Sql("DROP TABLE lorlaVelGridItemsCodes");
            var apiKey = ApiKey(key);
            Assert.Equal("success", (string)Call("Provision", new { LoginDomain = key, ApiKey = apiKey })["status"]);
            Assert.Equal(0L, Convert.ToInt64(_f.Sql("SELECT COUNT(*) FROM lorlaVelGridItemsCodes")));
            // One key-dispenser request; the context's access key holds the uploaded log line.
            var accessKey = (string)Assert.Single(_f.Get("/stand-in/ApiKeys/" + apiKey));
            Assert.Contains("provisioned for " + key, _f.Get("/stand-in/Logger/" + accessKey)["events"].ToString());
        }

        [Fact]
        public void DeprovisionTakesAKnownApiKeyAndUploadsItsLogLine()
        {
            var key = _f.Settings();
            var apiKey = ApiKey(key);
            Assert.Equal("success", (string)Call("Deprovision", new { LoginDomain = key, ApiKey = apiKey })["status"]);
            Assert.Contains("deprovisioned for " + key, _f.Get("/stand-in/Logger/" + (string)Assert.Single(_f.Get("/stand-in/ApiKeys/" + apiKey)))["events"].ToString());
        }

        [Fact]
        public async Task DataSyncRunsTheBackofficeSyncOnceAtATimePerIntegration()
        {
            var key = _f.Settings();
            // Reusing this `ServiceIntegrationUid` is what ties every call below to one running
            // slot.
            var command = new { ServiceIntegrationUid = Guid.NewGuid(), SessionKey = key };
            // The first sync runs on a background thread. Waiting for `openBatches == 1` ensures
            // it is inside its batch before the concurrent calls are made.
            var first = Task.Run(() => Call("DataSync", command));
            Assert.True(Repo.WaitFor(() => (int)_f.Get("/stand-in/Grid/" + key)["openBatches"] == 1, 20000));
            Assert.Contains("already running", (string)Call("DataSync", command)["data"]);
            // A request for it whose context fails leaves the running sync's slot in place.
            Assert.Equal("error", (string)Call("DataSync", new { command.ServiceIntegrationUid, SessionKey = "unknown" })["status"]);
            Assert.Contains("already running", (string)Call("DataSync", command)["data"]);
            // The first sync still succeeds after the rejected concurrent calls.
            Assert.Equal("success", (string)(await first)["status"]);
            Assert.Equal("Batch completed successfully.", (string)_f.Get("/stand-in/Grid/" + key)["lastClose"]["BatchMessage"]);
            // The run released its slot: the next call runs again.
            Assert.Null(Call("DataSync", command)["data"]);
        }

        [Fact]
        public void EntityFieldMappingInfoIsTheProcessorsList()
        {
            var data = Call("EntityFieldMappingInfo")["data"];
            // The list holds exactly 10 entities.
            Assert.Equal(10, data.Count());
            Assert.Equal(new[] { "Uid", "Code", "DepartmentCode", "Name", "ExternalId" }, data.Single(e => (string)e["EntityName"] == "Category")["FieldNames"].ToObject<string[]>());
        }

        [Fact]
        public void ServiceStatusIs503WhenTheConnectorIsUnavailable()
        {
            _f.Settings();
            // The expected text includes the embedded newline exactly.
            Assert.Equal("NCR-Connector connector \nVersion : 1.0", (string)Call("ServiceStatus")["data"]);
            // With the connector disabled, `Send` is used because only the status code is checked,
            // not a JSON body.
            _f.Settings(enabled: false);
            Assert.Equal(HttpStatusCode.ServiceUnavailable, Send("ServiceStatus").StatusCode);
        }
    }
}
