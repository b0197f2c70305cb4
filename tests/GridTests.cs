using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using lorlaVel;
using lorlaVel.ConnectorFramework;
using lorlaVel.ConnectorFramework.Datasync;
using lorlaVel.Connectors;
using lorlaVel.Connectors.Grid;
using lorlaVel.Connectors.Grid.Batches;
using lorlaVel.Connectors.Grid.Inventory;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class GridTests : IClassFixture<CloudFixture>
    {
        private readonly string _url;
        public GridTests(CloudFixture f) => _url = f.Cloud.BaseUrl;

        private Task<JToken> StandIn(string path, object body = null) =>
            new RestClient(null, _url).PostAsync<object, JToken>(new RestRequest<object>("stand-in/Grid/" + path, body ?? new object()));

        // A new access key of its own login domain, so each test starts from an empty grid.
        private async Task<string> NewKey()
        {
            var key = Guid.NewGuid().ToString("N");
            await StandIn("AccessKeys/" + key + "?loginDomain=" + key);
            return key;
        }

        private GridService Grid(string key) => new GridService(new HttpClient(), _url, key);

        [Fact]
        public async Task CheckinSyncsOnFirstCheckinThenWhenRequested()
        {
            var key = await NewKey();
            var grid = Grid(key);
            var first = await grid.ConnectorCheckinAsync();
            Assert.True(first.Status == ConnectorStatus.Ok && first.SyncNow);
            var second = await grid.ConnectorCheckinAsync();
            Assert.False(second.SyncNow);
            Assert.InRange(second.SecondsToDelay, 1, 3600);
            await StandIn(key + "/SyncNow");
            Assert.True((await grid.ConnectorCheckinAsync()).SyncNow);
            var e = await Assert.ThrowsAsync<ApiException>(() => Grid("unknown").ConnectorCheckinAsync());
            Assert.Equal("InvalidAccessKey", e.Code);
        }

        [Fact]
        public async Task BatchStateDataSurvivesCloseAndNextStart()
        {
            var grid = Grid(await NewKey());
            var first = await grid.StartIntegrationBatchAsync(new StartIntegrationBatchCommand { Uid = Guid.NewGuid() });
            Assert.Empty(first.CustomStateData);
            Assert.Contains(first.EntitySyncProfiles, p => p.EntityName == "InventoryTransaction" && p.SyncMaster == SyncMaster.lorlaVel);
            await grid.CloseIntegrationBatchAsync(new CloseIntegrationBatchCommand { BatchUid = first.BatchUid, Result = BatchResult.Success,
                CustomStateData = new Dictionary<string, object> { ["LastSyncCategory"] = "00000000000A1B2C" } });
            var next = await grid.StartIntegrationBatchAsync(new StartIntegrationBatchCommand());
            Assert.Equal("00000000000A1B2C", next.CustomStateData["LastSyncCategory"]);
            var e = await Assert.ThrowsAsync<ApiException>(() => grid.CloseIntegrationBatchAsync(new CloseIntegrationBatchCommand { BatchUid = first.BatchUid }));
            Assert.Equal("BatchNotFound", e.Code);
        }

        [Fact]
        public async Task ImportAckFailsAChangeWhoseDepartmentIsNotHeld()
        {
            var key = await NewKey();
            await StandIn(key + "/Held/Department", new[] { new { Code = "D1" } });
            EntityChange<Category> Change(string code, string dept) => new EntityChange<Category>
                { ExternalId = code, ChangeType = EntityChangeType.Updated, Entity = new Category { Code = code, DepartmentCode = dept } };
            var acks = await Grid(key).SaveImportChangesAsync(new[] { Change("D1~1", "D1"), Change("D9~1", "D9") });
            Assert.Equal(new[] { ChangeStatus.Confirmed, ChangeStatus.Failed }, acks.Select(a => a.Status).ToArray());
            Assert.Contains("D9", acks[1].Error);
        }

        [Fact]
        public async Task ExportChangesStayQueuedUntilConfirmed()
        {
            var key = await NewKey();
            var grid = Grid(key);
            await StandIn(key + "/Exports/InventoryTransaction", new[] { new { Id = 1, InventoryLocationCode = "MAIN" }, new { Id = 2, InventoryLocationCode = "X" } });
            var changes = await grid.GetExportChangesAsync<InventoryTransaction>(10);
            Assert.Equal(new[] { "MAIN", "X" }, changes.Select(c => c.Entity.InventoryLocationCode));
            await grid.SaveExportAcksAsync<InventoryTransaction>(new[] {
                new EntityChangeAck { EntityUid = changes[0].Entity.Uid, Status = ChangeStatus.Confirmed },
                new EntityChangeAck { EntityUid = changes[1].Entity.Uid, Status = ChangeStatus.Failed } });
            Assert.Equal(2, (await grid.GetExportChangesAsync<InventoryTransaction>(10)).Single().Entity.Id);
        }

        [Fact]
        public async Task ContextFromAnAccessKeyResolvesDomainAndSettings()
        {
            var key = await NewKey();
            await StandIn(key + "/Settings", new { InventoryTransactionReasonCode = "ADJ" });
            var context = await ConnectorContext.CreateConnectorContextAsync(key, null, _url);
            Assert.Equal(key, context.LoginDomain);
            Assert.Equal("ADJ", context.GetConnectorSettingDictionaryData<string>("InventoryTransactionReasonCode"));
            Assert.Equal(7, context.GetConnectorSettingDictionaryData("PageSize", 7));
            Assert.True((await context.GridService.ConnectorCheckinAsync()).SyncNow);
        }

        private class Commands : RemoteCommandProcessor
        {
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
            Assert.Equal("fail", pending.Single().Command);
            var held = (JArray)(await new RestClient(null, _url).GetAsync<JObject>("stand-in/Grid/" + key))["commands"];
            Assert.Equal("ran count", (string)held.Single(c => (string)c["Command"] == "count")["Results"]);
        }
    }
}
