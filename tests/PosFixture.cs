using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace Tests
{
    /// <summary>
    /// One register for 002's runs: a fresh INSTALL folder holding the built 002 (INSTALL/ralraRix) and its settings,
    /// the cloud and SQL stand-ins (device S1/D1 provisioned and seeded, customer C100 10 % balance 25, coupon SAVE5,
    /// POS enabled, BLITDIS/BLORDIS, manager MGR, pay codes LOY/GIFT) and the register's window stand-in.
    /// </summary>
    public sealed class PosFixture : IDisposable
    {
        public const string Store = "S1", Device = "D1";
        public readonly StandIn Cloud = StandIn.StartCloud();
        public readonly StandIn Db = StandIn.StartSqlServer();
        public readonly string Install = Path.Combine(Path.GetTempPath(), "pos-" + Guid.NewGuid().ToString("N"));
        public readonly string AccessKey;
        public string SettingsFile => Path.Combine(Install, "lorlaVelConfig", "NCRStoreConnectorSettings-V-0001.xml");
        /// <summary>The last held ticket (HoldCart): its number, DOC_ID and cart.</summary>
        public string Ticket;
        public long DocId = 1000;
        public Guid CartUid;
        /// <summary>What the last Run wrote to stdout and stderr.</summary>
        public string Output;
        private readonly HttpClient _http = new HttpClient();
        private readonly Process _register;
        private readonly StringBuilder _out = new StringBuilder();

        [DllImport("user32.dll")]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        public PosFixture()
        {
            string src = Path.Combine(Repo.Root, "002_ralraRix", "bin", "Debug", "net48"), bin = Path.Combine(Install, "ralraRix");
            foreach (var d in Directory.GetDirectories(src, "*", SearchOption.AllDirectories).Append(src)) Directory.CreateDirectory(d.Replace(src, bin));
            foreach (var f in Directory.GetFiles(src, "*", SearchOption.AllDirectories)) File.Copy(f, f.Replace(src, bin));
            AccessKey = (string)Post("/api/v4/ServiceProvisioning/Sessions/Devices", $"{{\"ConnectorKey\":\"{Guid.NewGuid()}\",\"StoreCode\":\"{Store}\",\"StoreName\":\"Store\",\"DeviceCode\":\"{Device}\",\"DeviceName\":\"Register\"}}")["data"]["AccessKey"];
            Post("/stand-in/LoyaltyEngine/Seed", $"{{\"Devices\":[{{\"StoreCode\":\"{Store}\",\"DeviceCode\":\"{Device}\"}}],\"Customers\":[{{\"Code\":\"C100\",\"FirstName\":\"Ann\",\"LoyaltyCardNumber\":\"L100\",\"DiscountPercent\":10,\"LoyaltyBalance\":25}}],\"Coupons\":[{{\"Code\":\"SAVE5\",\"Amount\":5}}]}}");
            foreach (var sql in new[] { "INSERT INTO lorlaVelConfiguration VALUES ('GIFT', 'LOY', 1)", "INSERT INTO SY_USR (USR_ID, NAM, IS_MGR) VALUES ('MGR', 'Manager', 'Y')",
                "INSERT INTO PS_DISC_COD (DISC_ID, DISC_COD, DISC_DESCR) VALUES (100000000000001, 'BLITDIS', 'lorlaVel item')",
                "INSERT INTO PS_DISC_COD (DISC_ID, DISC_COD, DISC_DESCR) VALUES (100000000000002, 'BLORDIS', 'lorlaVel order')",
                "INSERT INTO PS_PAY_COD (PAY_COD, DESCR) VALUES ('LOY', 'Loyalty')", "INSERT INTO PS_PAY_COD (PAY_COD, DESCR) VALUES ('GIFT', 'Gift card')" })
                Sql(sql);
            StandIn.WriteSettings(SettingsFile, "standin", AccessKey, Db.ConnectionString, Cloud.BaseUrl, extra: "<KEY_STROKE>{F9}</KEY_STROKE><COMPLETE_BUTTON_KEY_STROKE>{F12}</COMPLETE_BUTTON_KEY_STROKE>" +
                "<LoyaltyTenderCode>LOY</LoyaltyTenderCode><GiftCardTenderCode>GIFT</GiftCardTenderCode><CUSTOMER_CATEGORY_CODE>LOYAL</CUSTOMER_CATEGORY_CODE><GiftCardCodes><Code>GC50</Code></GiftCardCodes>");
            var title = $"NCR Counterpoint - Station: {Device} Store: {Store}";
            _register = Process.Start(new ProcessStartInfo("xterm", $"-T \"{title}\" -e mono \"{Path.Combine(Repo.Root, "stubs", "register", "bin", "Debug", "net48", "Register.exe")}\" \"{Db.ConnectionString}\" {Store} {Device} \"{KeyLog}\"") { UseShellExecute = false });
            if (!Repo.WaitFor(() => File.Exists(KeyLog) && FindWindow(null, title) != IntPtr.Zero, 20000)) { Dispose(); throw new TimeoutException("register window stand-in did not start"); }
        }

        private string KeyLog => Path.Combine(Install, "register-keys.log");

        /// <summary>Keys the register window received, in order (e.g. "F9").</summary>
        public string[] Keys => File.ReadAllLines(KeyLog);

        /// <summary>The keys the register logged during run; the register logs a key once it has rewritten the cart, so the log is read once it stops growing.</summary>
        public string[] NewKeys(Action run)
        {
            var before = Keys.Length;
            run();
            for (var n = -1; n != Keys.Length; System.Threading.Thread.Sleep(500)) n = Keys.Length;
            return Keys.Skip(before).ToArray();
        }

        /// <summary>Sets (or adds) one element of the settings file, e.g. Setting("IS_DISCOUNT_SUMMARY", "true").</summary>
        public void Setting(string name, string value)
        {
            var doc = XDocument.Load(SettingsFile);
            var e = doc.Root.Element(name);
            if (e == null) doc.Root.Add(e = new XElement(name));
            e.Value = value;
            doc.Save(SettingsFile);
        }

        /// <summary>
        /// A new ticket in progress at the register (PS_DOC_HDR/_TOT/_LIN, cashier MGR) and its cart rows as the register writes them;
        /// lines default to SKU1 20 x1 and SKU2 10 x2 (ExternalIds 1, 2, ...). Sets Ticket, DocId, CartUid.
        /// </summary>
        public Guid HoldCart(string customer = null, params (string Code, decimal Price, decimal Qty)[] lines)
        {
            if (lines.Length == 0) lines = new[] { ("SKU1", 20m, 1m), ("SKU2", 10m, 2m) };
            var doc = ++DocId;
            Ticket = "T" + doc;
            CartUid = Guid.NewGuid();
            var total = lines.Sum(l => l.Price * l.Qty);
            Sql("INSERT INTO PS_DOC_HDR (DOC_ID, DOC_TYP, STR_ID, STA_ID, TKT_NO, CUST_NO, USR_ID, TKT_DT) VALUES (@p0, 'T', @p1, @p2, @p3, @p4, 'MGR', @p5)", doc, Store, Device, Ticket, customer, DateTime.Now);
            Sql("INSERT INTO PS_DOC_HDR_TOT (DOC_ID, SAL_LIN_TOT, SUB_TOT, TAX_AMT, TOT, TOT_TND) VALUES (@p0, @p1, @p1, 0, @p1, 0)", doc, total);
            Sql("INSERT INTO lorlaVelCarts (CartUid, StoreCode, DeviceCode, DocId, TicketNumber, SourceExternalId, CashierCode, CustomerCode) VALUES (@p0, @p1, @p2, @p3, @p4, @p4, 'MGR', @p5)", CartUid, Store, Device, doc, Ticket, customer);
            for (var i = 0; i < lines.Length; i++)
                Sql("INSERT INTO lorlaVelCartLines (CartUid, ExternalId, ProductCode, ProductName, Price, SalePrice, Quantity) VALUES (@p0, @p1, @p2, @p2, @p3, @p3, @p4)", CartUid, (i + 1).ToString(), lines[i].Code, lines[i].Price, lines[i].Qty);
            return CartUid;
        }

        /// <summary>
        /// Runs the built 002 as the register does (`ralraRix.exe ACTION D1 S1`) with extra environment ("NAME=value", e.g.
        /// "WEBVIEW2_STANDIN_SUBMIT=CustomerCode=C100"); its exit code, or -1 when it was killed after timeoutMs.
        /// </summary>
        public int Run(string action, params string[] env) => Run(action, 60000, env);

        public int Run(string action, int timeoutMs, params string[] env)
        {
            var info = new ProcessStartInfo("mono", $"\"{Path.Combine(Install, "ralraRix", "ralraRix.exe")}\" {action} {Device} {Store}")
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = Path.Combine(Install, "ralraRix") };
            info.EnvironmentVariables["LD_LIBRARY_PATH"] = Path.Combine(Repo.Root, "stubs", "user32", "bin");
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            foreach (var e in env) info.EnvironmentVariables[e.Substring(0, e.IndexOf('='))] = e.Substring(e.IndexOf('=') + 1);
            _out.Clear();
            using (var p = new Process { StartInfo = info })
            {
                DataReceivedEventHandler add = (o, e) => { lock (_out) _out.AppendLine(e.Data); };
                p.OutputDataReceived += add;
                p.ErrorDataReceived += add;
                p.Start();
                p.BeginOutputReadLine();
                p.BeginErrorReadLine();
                var done = p.WaitForExit(timeoutMs);
                if (!done) p.Kill();
                p.WaitForExit(5000);
                lock (_out) Output = _out.ToString();
                return done ? p.ExitCode : -1;
            }
        }

        /// <summary>A statement on the register's database with values @p0, @p1, ...; the first column of the first row.</summary>
        public object Sql(string sql, params object[] values) => Db.Sql(sql, values);

        public List<object[]> Rows(string sql, params object[] values) => Db.Rows(sql, values);

        /// <summary>The cloud's reply envelope (JSON) for GET or POST of a path on the cloud stand-in.</summary>
        public JObject Get(string path) => JObject.Parse(_http.GetAsync(Cloud.BaseUrl + path).Result.Content.ReadAsStringAsync().Result);
        public JObject Post(string path, string json) =>
            JObject.Parse(_http.PostAsync(Cloud.BaseUrl + path, new StringContent(json, Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result);

        public void Dispose()
        {
            if (_register != null && !_register.HasExited) { _register.Kill(); _register.WaitForExit(5000); }
            Cloud.Dispose();
            Db.Dispose();
            try { Directory.Delete(Install, true); } catch (IOException) { }
        }
    }
}
