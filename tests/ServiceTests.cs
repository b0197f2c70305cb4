/*
 * Runs the sync service's work against a cloud and a SQL Server started by ServiceFixture, which
 * also writes a settings file per test under a new access key with its own login domain.
 * ServiceTests calls the Scheduler's private steps by reflection: check-in first on each
 * Scheduler, then cart submission or the back-end sync. It checks the grid's records, the engine's
 * carts, gift card balances read over SOAP and the SQL rows left behind. Other tests call the sync
 * processors, SubmitCartHelper and the delete markers directly. The fixture is shared across the
 * class, so tests keep apart through their own keys, document ids and card numbers.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using DataSyncService;
using DataSyncService.ConnectorFramework;
using DataSyncService.Helper.SubmitCart;
using DataSyncService.Processors;
using lorlaVel.ConnectorFramework;
using lorlaVel.Connectors;
using lorlaVel.Connectors.Grid;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>Both stand-ins for 003: the cloud and the register's SQL Server (its tables, the connector's, the POS enabled).</summary>
    public sealed class ServiceFixture : IDisposable
    {
        public readonly StandIn Cloud = StandIn.StartCloud();
        public readonly StandIn SqlServer = StandIn.StartSqlServer();
        public string Db => SqlServer.ConnectionString;
        /// <summary>
        /// Settings files go to the lorlaVelConfig folder beside the test binaries' directory.
        /// </summary>
        public static readonly string ConfigDir = Path.Combine(new DirectoryInfo(AppContext.BaseDirectory).Parent.FullName, "lorlaVelConfig");
        private readonly HttpClient _http = new HttpClient();
        /// <summary>
        /// Counts generated keys; together with six hex characters of a new Guid, it keeps each
        /// test's key and domain distinct.
        /// </summary>
        private int _keys;

        public ServiceFixture()
        {
            // One configuration row for the whole class, inserted once when the fixture starts.
            Sql("INSERT INTO lorlaVelConfiguration VALUES ('GIFT', 'LOYAL', 1)");
        }

        /// <summary>Writes the settings file for an access key known to the grid under its own login domain.</summary>
        public string Settings(string key = null, bool enabled = true, bool testPass = true)
        {
            // With no key given, one is made such as svc3 plus six hex characters; a key passed in
            // reuses its existing login domain.
            key = key ?? "svc" + ++_keys + Guid.NewGuid().ToString("N").Substring(0, 6);
            Post($"/stand-in/Grid/AccessKeys/{key}?loginDomain={key}", "");
            // enabled and testPass go into the settings file, letting a test trip the check-in
            // gates.
            StandIn.WriteSettings(Path.Combine(ConfigDir, "NCRStoreConnectorSettings-V-0001.xml"), key, key, Db, Cloud.BaseUrl, enabled, testPass);
            // The submit-cart settings file is deleted on each call, so none from an earlier call
            // is read.
            File.Delete(Path.Combine(ConfigDir, "NCRSubmitCartSettings.xml"));
            return key;
        }

        public object Sql(string sql) => SqlServer.Sql(sql);

        public HttpResponseMessage GetRaw(string path) => _http.GetAsync(Cloud.BaseUrl + path).Result;
        /// <summary>
        /// Returns the reply's data member; the body must parse as JSON whatever the status.
        /// </summary>
        public JToken Get(string path) => JObject.Parse(GetRaw(path).Content.ReadAsStringAsync().Result)["data"];
        public string Post(string path, string body, string soapOp = null)
        {
            // A SOAP call goes as text/xml with a SOAPAction naming the payment engine operation;
            // anything else goes as JSON. The body comes back with no status check.
            var content = new StringContent(body, Encoding.UTF8, soapOp == null ? "application/json" : "text/xml");
            if (soapOp != null) content.Headers.Add("SOAPAction", $"\"http://service.lorlavel.com/3.5/PaymentEngine/{soapOp}\"");
            return _http.PostAsync(Cloud.BaseUrl + path, content).Result.Content.ReadAsStringAsync().Result;
        }

        /// <summary>A payment engine call; returns the reply member named.</summary>
        public string Card(string op, string card, decimal amount, string member) =>
            Regex.Match(Post("/WS35/Paymentengine.svc", "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body>" +
                $"<{op} xmlns=\"http://service.lorlavel.com/3.5\"><deviceAccessKey>k</deviceAccessKey><storeCode>S1</storeCode><deviceCode>D1</deviceCode>" +
                $"<request xmlns:a=\"http://schema.lorlavel.com/3.5\"><a:Amount>{amount}</a:Amount><a:CardNumber>{card}</a:CardNumber><a:Swiped>false</a:Swiped>" +
                $"</request></{op}></s:Body></s:Envelope>", op), $"<a:{member}>([^<]*)<").Groups[1].Value;

        /// <summary>Funds a gift card with 50 and holds amount on it; returns the hold's transaction code.</summary>
        public string Hold(string card, decimal amount)
        {
            // Seeding sets the card to 50 before the hold, so balances below start from 50: a hold
            // of 20 leaves 30 available.
            Post($"/stand-in/PaymentEngine/Cards?cardNumber={card}&balance=50", "");
            return Card("CardAuthorize", card, amount, "TransactionCode");
        }

        /// <summary>
        /// Parses the available balance; an empty reply member makes decimal.Parse throw.
        /// </summary>
        public decimal Balance(string card) => decimal.Parse(Card("GetCardBalance", card, 0, "AvailableBalance"));

        public void Dispose()
        {
            Cloud.Dispose();
            SqlServer.Dispose();
        }
    }

    public class ServiceTests : IClassFixture<ServiceFixture>
    {
        private readonly ServiceFixture _f;

        public ServiceTests(ServiceFixture f)
        {
            _f = f;
            // HealthCheckInterval is static, so each test's constructor sets it back to 30 minutes
            // after a test that set it to zero.
            SubmitCartHelper.HealthCheckInterval = TimeSpan.FromMinutes(30);
        }

        /// <summary>
        /// Finds the private instance method by name, calls it with no arguments and casts the task
        /// it returns.
        /// </summary>
        private static Task<T> Run<T>(Scheduler s, string method) => (Task<T>)Run(s, method);
        private static Task Run(Scheduler s, string method) => (Task)typeof(Scheduler).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(s, null);

        private void Ticket(int doc, string cartUid)
        {
            // Writes a history ticket at S1/D1 numbered T plus the document id, one line I1 at 20,
            // and the cart row linking the cart uid to both document and ticket.
            _f.Sql($"INSERT INTO PS_TKT_HIST (DOC_ID, STR_ID, STA_ID, TKT_NO, TKT_DT, CUST_NO) VALUES ({doc}, 'S1', 'D1', 'T{doc}', '2026-12-01 10:00:00', 'C1')");
            _f.Sql($"INSERT INTO PS_TKT_HIST_LIN (DOC_ID, LIN_SEQ_NO, ITEM_NO, DESCR, QTY_SOLD, PRC) VALUES ({doc}, 1, 'I1', 'Shirt', 1, 20)");
            _f.Sql($"INSERT INTO lorlaVelCarts (CartUid, DocId, SourceExternalId) VALUES ('{cartUid}', {doc}, 'T{doc}')");
        }

        /// <summary>
        /// A gift payment of 20 under tender GIFT.
        /// </summary>
        private void Payment(string cartUid, string card, string tx) =>
            _f.Sql($"INSERT INTO lorlaVelCartPayments (CartUid, CardNumber, TenderCode, TransactionCode, Amount, IsGiftCard) VALUES ('{cartUid}', '{card}', 'GIFT', '{tx}', 20, 1)");

        [Fact]
        public async Task CheckinRunsOnlyPastItsGates()
        {
            // Disabled, check-in returns false; enabled but not passing the test, false again;
            // with both set, true.
            var key = _f.Settings(enabled: false);
            Assert.False(await Run<bool>(new Scheduler(), "ConnectorCheckinAsync"));
            _f.Settings(key, testPass: false);
            Assert.False(await Run<bool>(new Scheduler(), "ConnectorCheckinAsync"));
            _f.Settings(key);
            // The domain's first check-in asks for a sync, so the gated ones reached nothing.
            Assert.True(await Run<bool>(new Scheduler(), "ConnectorCheckinAsync"));
        }

        [Fact]
        public async Task CartTickSubmitsCapturesActivatesVoidsAndClears()
        {
            var key = _f.Settings();
            string a = Guid.NewGuid().ToString(), b = Guid.NewGuid().ToString(), old = Guid.NewGuid().ToString();
            Ticket(2001, a);
            // Ticket 2001 sells two and has a header discount of 10.
            _f.Sql("UPDATE PS_TKT_HIST_LIN SET QTY_SOLD = 2 WHERE DOC_ID = 2001");
            _f.Sql("INSERT INTO PS_TKT_HIST_DISC (DOC_ID, LIN_SEQ_NO, APPLY_TO, DISC_AMT) VALUES (2001, 1, 'H', 10)");
            Payment(a, "G1" + key, _f.Hold("G1" + key, 20));
            // A new gift card of 25, sold on cart a.
            _f.Sql($"INSERT INTO lorlaVelNewGiftCards (CartUid, CardNumber, Amount) VALUES ('{a}', 'N{key}', 25)");
            _f.Sql($"INSERT INTO lorlaVelCarts (CartUid, DocId, SourceExternalId) VALUES ('{b}', 2002, 'T2002')");
            // Cart b's ticket 2002 is in the void history.
            _f.Sql("INSERT INTO PS_VOID_HIST (DOC_ID, TKT_NO) VALUES (2002, 'T2002')");
            Payment(b, "G2" + key, _f.Hold("G2" + key, 20));
            // A cart 31 days old with a payment row.
            _f.Sql($"INSERT INTO lorlaVelCarts (CartUid, SourceExternalId, CreatedDate) VALUES ('{old}', 'T1', '{DateTime.Now.AddDays(-31):yyyy-MM-dd HH:mm:ss}')");
            Payment(old, "G3", "x");
            // A line of no quantity with a line discount and a misc charge: its cart can't be built, so the cart the
            // register calculated is not submitted and its payment not captured.
            string c = Guid.NewGuid().ToString();
            Ticket(2003, c);
            _f.Sql("UPDATE PS_TKT_HIST_LIN SET QTY_SOLD = 0 WHERE DOC_ID = 2003");
            _f.Sql("INSERT INTO PS_TKT_HIST_DISC (DOC_ID, LIN_SEQ_NO, APPLY_TO, DISC_AMT) VALUES (2003, 1, 'L', 2)");
            _f.Sql("INSERT INTO PS_TKT_HIST_MISC_CHRG (DOC_ID, AMT) VALUES (2003, 5)");
            // The engine already holds cart c, from a calculate with no lines.
            _f.Post($"/api/v4/{key}/Carts/Calculate", $"{{\"Cart\":{{\"Uid\":\"{c}\",\"Lines\":[]}}}}");
            Payment(c, "G4" + key, _f.Hold("G4" + key, 20));
            var s = new Scheduler();
            // Check-in runs first on the same Scheduler, then the submit step.
            await Run<bool>(s, "ConnectorCheckinAsync");
            await Run(s, "SubmitCartsAsync");

            var cart = _f.Get($"/api/v4/{key}/Carts/BySourceExternalId?sourceExternalId=T2001")["Cart"];
            // Cart a is found by its ticket number and carries the header discount whole, 10,
            // though its line sold two.
            Assert.Equal((a, 10m), ((string)cart["Uid"], (decimal)cart["Discount"])); // the order discount of a line of two, whole
            // G1's hold of 20 was captured, 50 - 20 = 30; the sold card holds its 25; G2's hold on
            // the voided ticket was released, back to 50.
            Assert.Equal(30m, _f.Balance("G1" + key));
            Assert.Equal(25m, _f.Balance("N" + key));
            Assert.Equal(50m, _f.Balance("G2" + key));
            // The old cart's payment rows are cleared, and cart c's payment is left unsubmitted.
            Assert.Equal(0, Convert.ToInt32(_f.Sql($"SELECT COUNT(*) FROM lorlaVelCartPayments WHERE CartUid = '{old}'")));
            Assert.Equal(0, Convert.ToInt32(_f.Sql($"SELECT IsSubmitted FROM lorlaVelCartPayments WHERE CartUid = '{c}'")));
        }

        [Fact]
        public async Task HealthCallbackStopsTheSubmit()
        {
            var key = _f.Settings();
            Ticket(3001, Guid.NewGuid().ToString());
            var urls = new ServiceUrls { LoyaltyEngineApiUrl = _f.Cloud.BaseUrl, LoggingApiUrl = _f.Cloud.BaseUrl, PaymentApiUrl = _f.Cloud.BaseUrl };
            var helper = new SubmitCartHelper(urls, new PaymentProcessor(urls, key).GetPaymentService());
            // With a zero interval, the callback is asked before the ticket is sent.
            SubmitCartHelper.HealthCheckInterval = TimeSpan.Zero;
            var asked = 0;
            // The first call makes asked 1, and 1 > 1 is false, so the callback answers false and
            // SubmitTicketsAsync returns false without submitting T3001.
            Assert.False(await helper.SubmitTicketsAsync(() => Task.FromResult(++asked > 1)));
            Assert.Equal(1, asked);
            Assert.Equal(HttpStatusCode.NotFound, _f.GetRaw($"/api/v4/{key}/Carts/BySourceExternalId?sourceExternalId=T3001").StatusCode);
        }

        [Fact]
        public async Task SyncClosesTheBatchFromEntityOutcomesAndUploadsItsLogs()
        {
            var key = _f.Settings();
            // Department D4 is held on the grid; subcategory NO4 has no held department, so it
            // fails and the batch closes with errors.
            _f.Post($"/stand-in/Grid/{key}/Held/Department", "[{\"Code\":\"D4\"}]");
            _f.Sql("INSERT INTO IM_SUBCAT_COD (CATEG_COD, SUBCAT_COD, DESCR) VALUES ('D4', 'S', 'ok')");
            _f.Sql("INSERT INTO IM_SUBCAT_COD (CATEG_COD, SUBCAT_COD, DESCR) VALUES ('NO4', 'S', 'no department')");
            // A remote command whose result comes back as JSON rows; one D4 row counted gives
            // [{"N":1}].
            _f.Post($"/stand-in/Grid/{key}/RemoteCommands", "[\"SELECT COUNT(*) AS N FROM IM_SUBCAT_COD WHERE CATEG_COD = 'D4'\"]");
            // An export of +2 on the grid cell SHIRT~M (3 on hand at MAIN).
            _f.Sql("INSERT INTO IM_LOC (LOC_ID, DESCR) VALUES ('MAIN', 'Main')");
            _f.Sql("INSERT INTO SY_WRKGRP (WRKGRP_ID, THIS_LOC_ID, NXT_EVENT_NO) VALUES ('1', 'MAIN', 50)");
            _f.Sql("INSERT INTO IM_ITEM (ITEM_NO, DESCR) VALUES ('SHIRT', 'Shirt')");
            _f.Sql("INSERT INTO IM_INV (ITEM_NO, LOC_ID, QTY_ON_HND) VALUES ('SHIRT', 'MAIN', 3)");
            _f.Sql("INSERT INTO IM_INV_CELL (ITEM_NO, LOC_ID, DIM_1_UPR, DIM_2_UPR, DIM_3_UPR, QTY_ON_HND) VALUES ('SHIRT', 'MAIN', 'M', '*', '*', 3)");
            _f.Post($"/stand-in/Grid/{key}/Held/ProductVariant", "[{\"ProductCode\":\"SHIRT~M\",\"MatrixCode\":\"SHIRT\",\"DimensionValues\":[\"M\"]}]");
            // PANTS~S has a cell but no IM_INV row at MAIN: it fails and its cell stays.
            _f.Sql("INSERT INTO IM_INV_CELL (ITEM_NO, LOC_ID, DIM_1_UPR, DIM_2_UPR, DIM_3_UPR, QTY_ON_HND) VALUES ('PANTS', 'MAIN', 'S', '*', '*', 3)");
            _f.Post($"/stand-in/Grid/{key}/Held/ProductVariant", "[{\"ProductCode\":\"PANTS~S\",\"MatrixCode\":\"PANTS\",\"DimensionValues\":[\"S\"]}]");
            // Export 7 adds 2 to each of its lines at MAIN.
            _f.Post($"/stand-in/Grid/{key}/Exports/InventoryTransaction", "[{\"Id\":7,\"InventoryLocationCode\":\"MAIN\",\"Lines\":[{\"ProductCode\":\"SHIRT~M\",\"Quantity\":2},{\"ProductCode\":\"PANTS~S\",\"Quantity\":2}]}]");
            var s = new Scheduler();
            await Run<bool>(s, "ConnectorCheckinAsync");
            await Run(s, "BackendConnectorAsync");

            var grid = _f.Get($"/stand-in/Grid/{key}");
            Assert.Equal((int)BatchResult.CompletedWithErrors, (int)grid["lastClose"]["Result"]);
            // The category marker is still saved despite the failing row.
            Assert.False(string.IsNullOrEmpty((string)grid["state"]["LastSyncCategory"]));
            Assert.Equal("[{\"N\":1}]", (string)grid["commands"][0]["Results"]);
            Assert.Contains("Category: ", _f.Get($"/stand-in/Logger/{key}")["events"].ToString());
            // SHIRT's cell rises from 3 to 5 and the adjustment history records 2, while PANTS
            // keeps 3.
            Assert.Equal((5m, 2m), (Convert.ToDecimal(_f.Sql("SELECT QTY_ON_HND FROM IM_INV_CELL WHERE ITEM_NO = 'SHIRT'")), Convert.ToDecimal(_f.Sql("SELECT QTY FROM IM_ADJ_HIST_CELL WHERE ITEM_NO = 'SHIRT'"))));
            Assert.Equal(3m, Convert.ToDecimal(_f.Sql("SELECT QTY_ON_HND FROM IM_INV_CELL WHERE ITEM_NO = 'PANTS'")));
        }

        [Fact]
        public async Task SyncMarkerSkipsRowsAlreadySynced()
        {
            var key = _f.Settings();
            var ctx = await ConnectorContext.CreateConnectorContextAsync(key, null, _f.Cloud.BaseUrl);
            _f.Sql("INSERT INTO PS_REAS_COD (REAS_COD, DESCR) VALUES ('R5A', 'a')");
            // The first import sends the new row and any not yet synced; the second finds nothing
            // past the marker; adding one row then sends exactly one.
            Assert.NotEqual(0, (await new ReasonCodeProcessor(ctx).ImportAsync()).EntityCount);
            Assert.Equal(0, (await new ReasonCodeProcessor(ctx).ImportAsync()).EntityCount);
            _f.Sql("INSERT INTO PS_REAS_COD (REAS_COD, DESCR) VALUES ('R5B', 'b')");
            Assert.Equal(1, (await new ReasonCodeProcessor(ctx).ImportAsync()).EntityCount);
        }

        [Fact]
        public async Task VariantsOfAnItemWithNoTrackingMethodAreSent()
        {
            var key = _f.Settings();
            var ctx = await ConnectorContext.CreateConnectorContextAsync(key, null, _f.Cloud.BaseUrl);
            // Matrix HAT6 is held on the grid; the item has a dimension code and a barcode row for
            // dimension L, but no tracking method.
            _f.Post($"/stand-in/Grid/{key}/Held/ProductMatrix", "[{\"Code\":\"HAT6\"}]");
            _f.Sql("INSERT INTO IM_ITEM (ITEM_NO, DESCR, DIM_COD) VALUES ('HAT6', 'Hat', 'SZ')");
            _f.Sql("INSERT INTO IM_BARCOD (ITEM_NO, BARCOD_ID, BARCOD, SEQ_NO, DIM_1_UPR) VALUES ('HAT6', 'B', 'H6L', 1, 'L')");
            await new ProductVariantProcessor(ctx).ImportAsync();
            // The variant is sent as item~dimension: HAT6~L.
            Assert.Contains("HAT6~L", _f.Get($"/stand-in/Grid/{key}")["held"].ToString());
        }

        private class Probe : CounterpointEntitySyncProcessor<Category>
        {
            /// <summary>
            /// No context is passed; the test calls only the marker helpers.
            /// </summary>
            public Probe() : base(null) { }
            public DateTime Page(DateTime start, string[] dates, bool full) => GetDeletePageMarker(start, dates, full);
            public (string, object) End() => DeleteRunEndMarker("k");
        }

        [Fact]
        public void DeletePageMarkerStaysBelowAFullPagesLastDate()
        {
            var p = new Probe();
            DateTime start = new DateTime(2026, 1, 1), d2 = start.AddDays(1), d3 = start.AddDays(2);
            // The page dates are text, and the last date, d3, appears twice.
            var page = new[] { "2026-01-02 00:00:00.000", "2026-01-03 00:00:00.000", "2026-01-03 00:00:00.000" };
            // On a full page, rows dated d3 may go on past it, so the marker stays at d2, the
            // latest date below d3.
            Assert.Equal(d2, p.Page(start, page, true));
            // A full page made only of d3 rows has nothing below d3, so the marker stays at start.
            Assert.Equal(start, p.Page(start, page.Skip(1).ToArray(), true));
            // A page that isn't full ends the run, so its last date, d3, becomes the marker.
            Assert.Equal(d3, p.Page(start, page, false));
            // The run-end marker pairs the key with d3, the last page's date.
            Assert.Equal(("k", (object)d3), p.End());
        }
    }
}
