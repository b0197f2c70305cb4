/*
 * Drives the connector framework against the base URL from CloudFixture. Grid data is first seeded
 * by posting to routes under that URL, then a ConnectorContext is built from an access key and
 * read back. One test checks the resolved login domain, the settings and the check-in. The other
 * runs a RemoteCommandProcessor subclass and checks which results were stored and which command is
 * left pending.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using lorlaVel.ConnectorFramework;
using lorlaVel.ConnectorFramework.Datasync;
using lorlaVel.Connectors;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class GridTests : IClassFixture<CloudFixture>
    {
        private readonly string _url;
        public GridTests(CloudFixture f) => _url = f.Cloud.BaseUrl;

        /// <summary>
        /// A null body is replaced by an empty object, so the request never posts null.
        /// </summary>
        private Task<JToken> StandIn(string path, object body = null) =>
            new RestClient(null, _url).PostAsync<object, JToken>(new RestRequest<object>("stand-in/Grid/" + path, body ?? new object()));

        // A new access key of its own login domain, so each test starts from an empty grid.
        private async Task<string> NewKey()
        {
            var key = Guid.NewGuid().ToString("N");
            await StandIn("AccessKeys/" + key + "?loginDomain=" + key);
            return key;
        }

        [Fact]
        public async Task ContextFromAnAccessKeyResolvesDomainAndSettings()
        {
            var key = await NewKey();
            await StandIn(key + "/Settings", new { InventoryTransactionReasonCode = "ADJ" });
            var context = await ConnectorContext.CreateConnectorContextAsync(key, null, _url);
            Assert.Equal(key, context.LoginDomain);
            Assert.Equal("ADJ", context.GetConnectorSettingDictionaryData<string>("InventoryTransactionReasonCode"));
            // PageSize was never seeded, so this overload returns the supplied default of 7.
            Assert.Equal(7, context.GetConnectorSettingDictionaryData("PageSize", 7));
            Assert.True((await context.GridService.ConnectorCheckinAsync()).SyncNow);
        }

        private class Commands : RemoteCommandProcessor
        {
            /// <summary>
            /// The command "fail" throws as soon as the method is called. Any other command yields
            /// "ran " plus its text, so "count" gives "ran count".
            /// </summary>
            protected override Task<string> GetRemoteCommandResultsAsync(string command) =>
                command == "fail" ? throw new InvalidOperationException("boom") : Task.FromResult("ran " + command);
        }

        [Fact]
        public async Task RemoteCommandsSaveResultsAndLeaveAFailedCommandPending()
        {
            var key = await NewKey();
            await StandIn(key + "/RemoteCommands", new[] { "fail", "count" });
            var context = await ConnectorContext.CreateConnectorContextAsync(key, null, _url);
            await new Commands().ProcessRemoteCommandsAsync(context);
            var pending = await context.GridService.RemoteCommandResource.GetRemoteCommandsAsync();
            // Only the command that threw is still pending, so its exception did not stop the
            // command after it.
            Assert.Equal("fail", pending.Single().Command);
            // Reads the grid's stored command list directly to see the result saved for the
            // command that succeeded.
            var held = (JArray)(await new RestClient(null, _url).GetAsync<JObject>("stand-in/Grid/" + key))["commands"];
            Assert.Equal("ran count", (string)held.Single(c => (string)c["Command"] == "count")["Results"]);
        }
    }
}
