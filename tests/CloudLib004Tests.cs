using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using lorlaVel.Connectors;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class CloudLib004Tests : IClassFixture<CloudFixture>
    {
        private readonly string _url;
        public CloudLib004Tests(CloudFixture f) => _url = f.Cloud.BaseUrl;

        private Task<JObject> StoredLogs(string key) => new RestClient(null, _url).GetAsync<JObject>("stand-in/Logger/" + key);

        [Fact]
        public async Task DiscoveryReadsTheDomainsServiceUrls()
        {
            var urls = await lorlaVelService.GetServiceUrlsAsync(new HttpClient(), "shop.example", _url);
            Assert.Equal("shop.example", urls.LoginDomain);
            Assert.Equal(_url, urls.GridApiUrl);
            // POSSnippetsUrl is the base URL with /POS appended.
            Assert.Equal(_url + "/POS", urls.POSSnippetsUrl);
        }

        [Fact]
        public async Task LoggerUploadsInBatchesOfHundredAndDropsTrace()
        {
            var logger = new Logger();
            for (var i = 0; i < 250; i++) logger.LogInfo("event {0}", i);
            logger.LogTrace("not traced");
            var key = Guid.NewGuid().ToString("N");
            await logger.SubmitLogsAsync(_url, key);
            Assert.Equal(0, logger.Count);
            // The 250 info events go up in batches of 100, 100 and 50. The trace call adds nothing
            // to the batches, and Count returns to 0.
            Assert.Equal(new[] { 100, 100, 50 }, (await StoredLogs(key))["batches"].ToObject<int[]>());
        }

        [Fact]
        public async Task LoggerRequeuesAFailedUpload()
        {
            var logger = new Logger();
            for (var i = 0; i < 150; i++) logger.LogWarning("w");
            var key = Guid.NewGuid().ToString("N");
            await new RestClient(null, _url).PostAsync(new RestRequest<object>("stand-in/Logger/" + key + "/FailNext", null));
            await logger.SubmitLogsAsync(_url, key);
            Assert.Equal(150, logger.Count);
            await logger.SubmitLogsAsync(_url, key);
            Assert.Equal(0, logger.Count);
            Assert.Equal(150, ((JArray)(await StoredLogs(key))["events"]).Count);
        }

        [Fact]
        public async Task ProvisionedApiKeyGetsAnAccessKey()
        {
            var provisioning = new ProvisioningService(new HttpClient(), _url);
            var connectorKey = Guid.NewGuid();
            var session = await provisioning.CreateProvisionDeviceSessionAsync(new ProvisionDeviceSessionCommand
                { ConnectorKey = connectorKey.ToString(), StoreCode = "S1", DeviceCode = "D1" });
            // The ConnectorKey string comes back parsed as the Guid ConnectorUid.
            Assert.Equal(connectorKey, session.ConnectorUid);
            Assert.Equal("S1", session.StoreCode);
            Assert.Equal(_url, session.ServiceUrls.LoggingApiUrl);
            Assert.Equal(session.AccessKey, (await provisioning.GetProvisionSessionAsync(session.ProvisionSessionKey)).AccessKey);
            // The ApiKey returned by provisioning is accepted by the dispenser, so it yields a
            // non-empty access key.
            var accessKey = await new KeyDispenser(new HttpClient(), "standin", _url).GetAccessKeyAsync(connectorKey.ToString(), session.ApiKey);
            Assert.False(string.IsNullOrEmpty(accessKey));
        }

        [Fact]
        public async Task ErrorEnvelopeBecomesApiException()
        {
            var ex = await Assert.ThrowsAsync<ApiException>(() => new KeyDispenser(new HttpClient(), "shop.example", _url).GetAccessKeyAsync("c", "unknown"));
            Assert.Equal("InvalidApiKey", ex.Code);
            Assert.Equal("shop.example", ex.Context);
        }

        [Fact]
        public async Task HttpErrorCarriesTheBodyOrTheReason()
        {
            // A 404 with a body gives code HttpError, with the body text in the message.
            var ex = await Assert.ThrowsAsync<ApiException>(() => new ProvisioningService(new HttpClient(), _url).GetProvisionSessionAsync("nope"));
            Assert.Equal(HttpStatusCode.NotFound, ex.StatusCode);
            Assert.Equal("HttpError", ex.Code);
            Assert.Contains("No provision session nope", ex.Message);
            // A route with no body leaves only the reason phrase, Not Found, as the message.
            ex = await Assert.ThrowsAsync<ApiException>(() => new RestClient(null, _url).GetAsync<object>("api/v4/none"));
            Assert.Equal("Not Found", ex.Message);
        }
    }
}
