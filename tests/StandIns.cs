/*
 * Starts helper programs as child `dotnet` processes on loopback ports, waits until they answer,
 * and lets tests talk to them. `Start` launches a web program on `BaseUrl` and polls it over HTTP.
 * `StartSqlServer` launches a SQL program on a new temporary database file and polls it over TCP.
 * `Rows` and `Sql` run parameterized statements against `ConnectionString`, which only
 * `StartSqlServer` sets. `Dispose` kills the process and deletes any database files.
 * `WriteSettings` writes the XML file the programs read, and `CloudFixture` keeps one cloud
 * process for a test class's lifetime.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;

namespace Tests
{
    /// <summary>A built stand-in run with `dotnet` on a free loopback port; stopped on dispose.</summary>
    public sealed class StandIn : IDisposable
    {
        /// <summary>
        /// Only `Start` sets this, so an instance from `StartSqlServer` leaves it null.
        /// </summary>
        public string BaseUrl { get; private set; }
        private Process _process;

        /// <summary>A loopback port nothing listens on now.</summary>
        public static int FreePort()
        {
            // Port 0 makes the operating system pick an unused port, and stopping the listener
            // releases it so the child process can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// The settings file both programs read, for the stand-ins: the connector enabled (or not), both tests passed (or the
        /// lorlaVel one not), secrets encrypted as CryptoGraphyHelper does; extra elements appended as given.
        /// </summary>
        public static void WriteSettings(string file, string loginDomain, string accessKey, string connectionString, string cloudUrl,
            bool enabled = true, bool testPass = true, string extra = "")
        {
            // Only the access key and the connection string go through `E` and are stored
            // encrypted; the login domain and cloud URL are written as given.
            string E(string s) => POSLibrary.Helpers.CryptoGraphyHelper.EncryptPlainTextToCipherText(s);
            string B(bool b) => b ? "true" : "false";
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // `extra` is spliced in just before the closing root tag, so it must be complete
            // elements. `testPass` sets only the first test flag; the other two flags are fixed.
            File.WriteAllText(file, $"<NCRStoreConnectorSettings><EnablebLoyal>{B(enabled)}</EnablebLoyal><LOGIN_DOMAIN>{loginDomain}</LOGIN_DOMAIN>" +
                $"<ACCESS_KEY>{E(accessKey)}</ACCESS_KEY><API_KEY>a</API_KEY><API_KEY_TYPE>Service</API_KEY_TYPE><DATABASE_CONNECTION_STR>{E(connectionString)}</DATABASE_CONNECTION_STR>" +
                $"<DATASOURCE/><DATABASENAME>CPSQL</DATABASENAME><USERID/><PASSWORD/><DomainUrl>{cloudUrl}</DomainUrl><NCR_API_PW/><NCR_API_UserID/><NCR_API_ApiUrl/>" +
                $"<IS_LORLAVEL_SETTINGS_TESTPASS>{B(testPass)}</IS_LORLAVEL_SETTINGS_TESTPASS><IS_NCR_SETTINGS_TESTPASS>true</IS_NCR_SETTINGS_TESTPASS><IS_NCR_API_TESTPASS>false</IS_NCR_API_TESTPASS>" +
                extra + "</NCRStoreConnectorSettings>");
        }

        /// <summary>The cloud stand-in (stubs/lorlaVelCloud).</summary>
        public static StandIn StartCloud() => Start(Path.Combine("stubs", "lorlaVelCloud", "bin", "Debug", "net10.0", "lorlaVelCloud.dll"));

        /// <summary>
        /// `args` follow the `--urls` option on the command line, so they can add options but not
        /// replace the listen address.
        /// </summary>
        public static StandIn Start(string dll, string args = "")
        {
            var port = FreePort();
            var s = new StandIn { BaseUrl = "http://127.0.0.1:" + port };
            // The DLL path is resolved against `Repo.Root` and quoted so spaces survive. `--urls`
            // makes the hosted program listen on exactly `BaseUrl`.
            s._process = Process.Start(new ProcessStartInfo("dotnet", $"\"{Path.Combine(Repo.Root, dll)}\" --urls {s.BaseUrl} {args}") { UseShellExecute = false });
            using var http = new HttpClient();
            // Any HTTP response, even an error status, counts as ready, because only a failed
            // connection makes `Wait` throw the `AggregateException`. A process that already
            // exited makes the check throw instead of returning false.
            var ok = Repo.WaitFor(() =>
            {
                if (s._process.HasExited) throw new InvalidOperationException(dll + " exited with " + s._process.ExitCode);
                try { http.GetAsync(s.BaseUrl + "/").Wait(); return true; } catch (AggregateException) { return false; }
            }, 30000);
            // On timeout the process is killed through `Dispose` before throwing, so no child
            // stays running.
            if (!ok) { s.Dispose(); throw new TimeoutException(dll + " did not answer"); }
            return s;
        }

        /// <summary>The SQL Server stand-in (stubs/SqlServer) on a new database holding the register's and the connector's tables.</summary>
        public static StandIn StartSqlServer()
        {
            var port = FreePort();
            // A unique file per instance keeps parallel test classes from sharing data.
            var db = Path.Combine(Path.GetTempPath(), "counterpoint-" + Guid.NewGuid().ToString("N") + ".db");
            string Quoted(string path) => "\"" + Path.Combine(Repo.Root, path) + "\"";
            // Setting `_database` here is what lets `Dispose` delete the files later.
            var s = new StandIn { _database = db, ConnectionString = $"Data Source=127.0.0.1,{port};Initial Catalog=CPSQL;User ID=sa;Password=sa;Encrypt=false" };
            // The arguments are positional: port, database file, then the two schema scripts that
            // create the register's and the connector's tables.
            s._process = Process.Start(new ProcessStartInfo("dotnet", $"{Quoted("stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll")} {port} {Quoted(db)} " +
                $"{Quoted("stubs/SqlServer/counterpoint.sql")} {Quoted("005_POSLibrary/sql/lorlaVelTables.sql")}") { UseShellExecute = false });
            // Readiness is a plain TCP connect. When the connect fails, the check returns true if
            // the process has exited, which ends the wait early; the trailing `HasExited` test
            // then turns that case into a failure as well.
            if (!Repo.WaitFor(() => { try { new TcpClient("127.0.0.1", port).Dispose(); return true; } catch (SocketException) { return s._process.HasExited; } }, 30000) || s._process.HasExited)
            { s.Dispose(); throw new TimeoutException("SQL Server stand-in did not start"); }
            return s;
        }

        public string ConnectionString { get; private set; }

        /// <summary>A statement on the SQL Server stand-in with values @p0, @p1, ...; the first column of the first row.</summary>
        public object Sql(string sql, params object[] values) => Rows(sql, values).FirstOrDefault()?[0];

        public List<object[]> Rows(string sql, params object[] values)
        {
            using (var c = new SqlConnection(ConnectionString))
            using (var cmd = new SqlCommand(sql, c))
            {
                // Parameters are named by position, so `values[0]` becomes `@p0`. A C# null is
                // sent as `DBNull.Value` so it reaches SQL as NULL.
                for (var i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
                c.Open();
                var rows = new List<object[]>();
                // All rows are buffered before the connection closes. A statement with no result
                // set yields an empty list.
                using (var r = cmd.ExecuteReader())
                    while (r.Read()) { var row = new object[r.FieldCount]; r.GetValues(row); rows.Add(row); }
                return rows;
            }
        }
        private string _database;

        public void Dispose()
        {
            // Waiting up to 5 seconds after the kill gives the process time to release the
            // database files before they are deleted.
            if (!_process.HasExited) { _process.Kill(); _process.WaitForExit(5000); }
            // Deletes the database file and its `-wal` and `-shm` companions. An instance without
            // a database deletes nothing.
            foreach (var file in _database == null ? new string[0] : new[] { _database, _database + "-wal", _database + "-shm" })
                File.Delete(file);
        }
    }

    /// <summary>The cloud stand-in (stubs/lorlaVelCloud), one per test class.</summary>
    public sealed class CloudFixture : IDisposable
    {
        /// <summary>
        /// xUnit creates one fixture per class using `IClassFixture`, which starts the cloud once
        /// and disposes it after the class's tests.
        /// </summary>
        public readonly StandIn Cloud = StandIn.StartCloud();
        public void Dispose() => Cloud.Dispose();
    }
}
