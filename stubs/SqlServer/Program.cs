// Stand-in for the register's SQL Server (the Counterpoint database): a TDS 7.4 listener on 127.0.0.1
// that runs each statement it is sent on a SQLite file through Microsoft.Data.Sqlite.
// Usage: SqlServer PORT DBFILE [script.sql ...]   (scripts are T-SQL, loaded at start, rewritten like any statement)
using System.Data;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.Data.Sqlite;

/// <summary>
/// Main loads any T-SQL scripts into the SQLite file through Dialect, then accepts connections on
/// the loopback port and gives each one a Session on its own background thread. Each Session opens
/// its own SQLite connection through Db.Open, which also registers the T-SQL functions. It then
/// reads TDS messages, runs their rewritten statements and answers with TDS token streams.
/// </summary>
static class Program
{
    static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.Error.WriteLine("usage: SqlServer PORT DBFILE [script.sql ...]");
            return 2;
        }
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        Db.File = Path.GetFullPath(args[1]);
        using (var c = Db.Open())
        {
            foreach (var f in args.Skip(2))
                foreach (var batch in Dialect.SplitBatches(File.ReadAllText(f)))
                    foreach (var st in Dialect.SplitStatements(batch))
                    {
                        var sql = Dialect.Rewrite(st, out _, out var table);
                        if (sql == null) continue;
                        try { using var cmd = c.CreateCommand(); cmd.CommandText = sql; cmd.ExecuteNonQuery(); }
                        catch (SqliteException e) when (e.Message.Contains("already exists")) { } // a database file kept from an earlier start
                        if (table != null) Db.AddRowVersionTriggers(c, table);
                    }
        }
        var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
        listener.Start();
        Console.WriteLine($"SqlServer stand-in listening on 127.0.0.1:{args[0]}, database {Db.File}");
        while (true)
        {
            var client = listener.AcceptTcpClient();
            new Thread(() => new Session(client).Run()) { IsBackground = true }.Start();
        }
    }
}

static class Db
{
    public static string File;

    public static SqliteConnection Open()
    {
        var c = new SqliteConnection($"Data Source={File};Pooling=False;Default Timeout=30");
        c.Open();
        using (var cmd = c.CreateCommand())
        {
            cmd.CommandText = "PRAGMA journal_mode=WAL; PRAGMA busy_timeout=30000; CREATE TABLE IF NOT EXISTS __rowversion(v INTEGER NOT NULL); INSERT INTO __rowversion SELECT 0 WHERE NOT EXISTS (SELECT 1 FROM __rowversion);";
            cmd.ExecuteNonQuery();
        }
        c.CreateFunction("getdate", () => Text(DateTime.Now), false);
        c.CreateFunction("sysdatetime", () => Text(DateTime.Now), false);
        c.CreateFunction("getutcdate", () => Text(DateTime.UtcNow), false);
        c.CreateFunction("newid", () => Guid.NewGuid().ToString().ToUpperInvariant(), false);
        c.CreateFunction("dateadd", (string part, double n, string d) => d == null ? null : Text(DateAdd(part, n, DateTime.Parse(d, CultureInfo.InvariantCulture))), true);
        // DATEDIFF parts not listed in DateDiff, such as week and quarter, are counted as
        // milliseconds, where SQL Server counts week and quarter boundaries.
        c.CreateFunction("datediff", (string part, string a, string b) => a == null || b == null ? (long?)null : DateDiff(part, DateTime.Parse(a, CultureInfo.InvariantCulture), DateTime.Parse(b, CultureInfo.InvariantCulture)), true);
        c.CreateFunction("len", (string s) => s == null ? (long?)null : s.TrimEnd(' ').Length, true);
        // Only the two-argument form exists here; CHARINDEX with a start position, which SQL
        // Server accepts, fails with an SQLite error.
        c.CreateFunction("charindex", (string n, string h) => h == null || n == null ? (long?)null : h.IndexOf(n, StringComparison.OrdinalIgnoreCase) + 1, true);
        return c;
    }

    /// <summary>Every date is stored as this text (as the DEFAULT (getdate()) rewrite does too), so text comparisons order and match them.</summary>
    public static string Text(DateTime d) => d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);

    /// <summary>
    /// A date part not listed, such as quarter, adds n milliseconds instead of being applied or
    /// rejected as SQL Server would.
    /// </summary>
    static DateTime DateAdd(string part, double n, DateTime d) => part.ToLowerInvariant() switch
    {
        "year" or "yy" or "yyyy" => d.AddYears((int)n),
        "month" or "mm" or "m" => d.AddMonths((int)n),
        "day" or "dd" or "d" or "dayofyear" or "dy" => d.AddDays((int)n),
        "week" or "wk" or "ww" => d.AddDays(7 * (int)n),
        "hour" or "hh" => d.AddHours((int)n),
        "minute" or "mi" or "n" => d.AddMinutes((int)n),
        "second" or "ss" or "s" => d.AddSeconds((int)n),
        _ => d.AddMilliseconds((int)n)
    };

    /// <summary>Boundaries crossed from a to b, as T-SQL counts them.</summary>
    static long DateDiff(string part, DateTime a, DateTime b) => part.ToLowerInvariant() switch
    {
        "year" or "yy" or "yyyy" => b.Year - a.Year,
        "month" or "mm" or "m" => (b.Year - a.Year) * 12 + b.Month - a.Month,
        "day" or "dd" or "d" or "dayofyear" or "dy" => (long)(b.Date - a.Date).TotalDays,
        "hour" or "hh" => (long)(b.Date.AddHours(b.Hour) - a.Date.AddHours(a.Hour)).TotalHours,
        "minute" or "mi" or "n" => (long)(new DateTime(b.Year, b.Month, b.Day, b.Hour, b.Minute, 0) - new DateTime(a.Year, a.Month, a.Day, a.Hour, a.Minute, 0)).TotalMinutes,
        "second" or "ss" or "s" => (long)(b.AddTicks(-(b.Ticks % TimeSpan.TicksPerSecond)) - a.AddTicks(-(a.Ticks % TimeSpan.TicksPerSecond))).TotalSeconds,
        _ => (long)(b - a).TotalMilliseconds
    };

    /// <summary>rowversion/timestamp columns get a new, increasing 8-byte value on every insert and update.</summary>
    public static void AddRowVersionTriggers(SqliteConnection c, string table)
    {
        List<string> cols = new(), others = new();
        using (var cmd = c.CreateCommand())
        {
            cmd.CommandText = "SELECT name, type FROM pragma_table_info($t)";
            cmd.Parameters.AddWithValue("$t", table);
            using var r = cmd.ExecuteReader();
            while (r.Read())
                if (r.GetString(1).Equals("timestamp", StringComparison.OrdinalIgnoreCase) || r.GetString(1).Equals("rowversion", StringComparison.OrdinalIgnoreCase))
                    cols.Add(r.GetString(0));
                else others.Add($"[{r.GetString(0).Replace("]", "]]")}]");
        }
        if (cols.Count == 0 || others.Count == 0) return;
        var set = string.Join(", ", cols.Select(n => $"[{n}] = (SELECT unhex(printf('%016X', v)) FROM __rowversion)"));
        string t = table.Replace("]", "]]"), body = $"BEGIN UPDATE __rowversion SET v = v + 1; UPDATE [{t}] SET {set} WHERE rowid = NEW.rowid; END";
        using (var cmd = c.CreateCommand())
        {
            cmd.CommandText = $"CREATE TRIGGER IF NOT EXISTS [{t}__rv_ins] AFTER INSERT ON [{t}] {body}; CREATE TRIGGER IF NOT EXISTS [{t}__rv_upd] AFTER UPDATE OF {string.Join(", ", others)} ON [{t}] {body};";
            cmd.ExecuteNonQuery();
        }
    }
}

/// <summary>One client connection: TDS messages in, TDS token streams out.</summary>
sealed class Session
{
    static readonly Encoding Cp1252 = Encoding.GetEncoding(1252);
    static long _tranIds;
    readonly TcpClient _client;
    readonly Stream _net;
    SqliteConnection _db;
    string _dbName = "master";
    long _tran;
    byte _packetId;
    readonly Dictionary<string, Dictionary<string, string>> _catalog = new(StringComparer.OrdinalIgnoreCase);

    public Session(TcpClient c) { _client = c; _net = c.GetStream(); }

    public void Run()
    {
        try
        {
            _db = Db.Open();
            while (true)
            {
                var (type, status, msg) = ReadMessage();
                if (msg == null) break;
                // Only the open transaction is undone on a reset; SQL Server's reset also restores
                // the session's other state, while _dbName and the column cache here stay as they
                // were.
                if ((status & 0x18) != 0 && _tran != 0) { Exec("ROLLBACK"); _tran = 0; }
                switch (type)
                {
                    case 0x12: Prelogin(); break;
                    case 0x10: Login(msg); break;
                    case 0x01: Batch(msg); break;
                    case 0x03:
                        try { Rpc(msg); }
                        catch (NotSupportedException e) { var w = new W(); w.Error(50000, e.Message); w.Done(0xFE, 2, 0, 0); Send(w); }
                        break;
                    case 0x0E: TransactionManager(msg); break;
                    // An attention is acknowledged, but nothing is cancelled, since each message's
                    // statements have finished before the next message is read.
                    case 0x06: { var w = new W(); w.Done(0xFD, 0x20, 0, 0); Send(w); break; }
                    default: { var w = new W(); w.Error(50000, "Unsupported TDS message type " + type); w.Done(0xFD, 2, 0, 0); Send(w); break; }
                }
            }
        }
        catch (IOException) { }
        catch (Exception e) { Console.Error.WriteLine(e); }
        finally { _db?.Dispose(); _client.Dispose(); }
    }

    (byte, byte, byte[]) ReadMessage()
    {
        var ms = new MemoryStream();
        byte type = 0, status = 0;
        var h = new byte[8];
        while (true)
        {
            if (!ReadFull(h)) return (0, 0, null);
            type = h[0];
            if (ms.Length == 0) status = h[1];
            var p = new byte[((h[2] << 8) | h[3]) - 8];
            if (!ReadFull(p)) return (0, 0, null);
            ms.Write(p);
            if ((h[1] & 1) != 0) return (type, status, ms.ToArray());
        }
    }

    bool ReadFull(byte[] b)
    {
        int n = 0;
        while (n < b.Length)
        {
            int k = _net.Read(b, n, b.Length - n);
            if (k <= 0) return false;
            n += k;
        }
        return true;
    }

    void Send(W w, byte type = 0x04)
    {
        var data = w.ToArray();
        const int max = 4096 - 8;
        int off = 0;
        do
        {
            int n = Math.Min(max, data.Length - off);
            bool last = off + n >= data.Length;
            var h = new byte[] { type, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0x34, ++_packetId, 0 };
            _net.Write(h);
            _net.Write(data, off, n);
            off += n;
        } while (off < data.Length);
        _net.Flush();
    }

    void Prelogin()
    {
        // VERSION 15.0.2000, ENCRYPTION = NOT_SUP (no TLS at all), INSTOPT, THREADID, MARS off
        var opts = new (byte id, byte[] data)[] { (0, new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }), (1, new byte[] { 2 }), (2, new byte[] { 0 }), (3, Array.Empty<byte>()), (4, new byte[] { 0 }) };
        var w = new W();
        int off = opts.Length * 5 + 1;
        foreach (var o in opts) { w.B(o.id); w.U16BE(off); w.U16BE(o.data.Length); off += o.data.Length; }
        w.B(0xFF);
        foreach (var o in opts) w.Bytes(o.data);
        Send(w);
    }

    void Login(byte[] m)
    {
        // The requested database name is only echoed back: every session works on the one SQLite
        // file, and no user name or password is checked, unlike SQL Server.
        int ib = BitConverter.ToUInt16(m, 68), cch = BitConverter.ToUInt16(m, 70);
        if (cch > 0) _dbName = Encoding.Unicode.GetString(m, ib, cch * 2);
        var w = new W();
        w.EnvChange(1, W.BVarChar(_dbName), W.BVarChar("master"));
        w.EnvChange(7, new byte[] { 5 }.Concat(W.Collation).ToArray(), new byte[] { 0 });
        var ack = new W();
        ack.B(1); ack.Bytes(new byte[] { 0x74, 0, 0, 4 }); ack.Bytes(W.BVarChar("Microsoft SQL Server")); ack.Bytes(new byte[] { 15, 0, 0x07, 0xD0 });
        w.B(0xAD); w.U16(ack.Length); w.Bytes(ack.ToArray());
        w.EnvChange(4, W.BVarChar("8000"), W.BVarChar("4096"));
        w.Done(0xFD, 0, 0, 0);
        Send(w);
    }

    static int SkipAllHeaders(byte[] m) => BitConverter.ToInt32(m, 0);

    void Batch(byte[] m)
    {
        int off = SkipAllHeaders(m);
        Execute(Encoding.Unicode.GetString(m, off, m.Length - off), new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase), false);
    }

    void Rpc(byte[] m)
    {
        var r = new R(m) { Pos = SkipAllHeaders(m) };
        int nameLen = r.U16();
        string proc = nameLen == 0xFFFF ? "#" + r.U16() : r.Str(nameLen);
        r.U16(); // option flags
        var values = new List<(string name, object value)>();
        while (r.Pos < m.Length && m[r.Pos] != 0x80 && m[r.Pos] != 0xFF)
        {
            var name = r.Str(r.B());
            r.B(); // status flags (output parameters are not returned)
            values.Add((name, ReadParam(r)));
        }
        // Any procedure other than sp_executesql gives error 2812, including system procedures
        // that SQL Server provides.
        if (proc != "#10" && !proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
        {
            var w = new W();
            w.Error(2812, $"Could not find stored procedure '{proc}'.");
            w.Done(0xFE, 2, 0, 0);
            Send(w);
            return;
        }
        var prms = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        // The first two RPC values are the statement text and its parameter declarations. The
        // declarations are not read, so values keep the type they were sent with instead of being
        // converted to the declared type.
        foreach (var (name, value) in values.Skip(2)) prms[name.StartsWith("@") ? name : "@" + name] = value;
        Execute(values.Count > 0 ? values[0].value as string ?? "" : "", prms, true);
    }

    void TransactionManager(byte[] m)
    {
        int type = BitConverter.ToUInt16(m, SkipAllHeaders(m));
        var w = new W();
        try
        {
            if (type == 5)
            {
                Exec("BEGIN");
                _tran = Interlocked.Increment(ref _tranIds);
                w.EnvChange(8, new byte[] { 8 }.Concat(BitConverter.GetBytes(_tran)).ToArray(), new byte[] { 0 });
            }
            else if (type == 7 || type == 8)
            {
                var old = _tran;
                _tran = 0;
                Exec(type == 7 ? "COMMIT" : "ROLLBACK");
                w.EnvChange((byte)(type == 7 ? 9 : 10), new byte[] { 0 }, new byte[] { 8 }.Concat(BitConverter.GetBytes(old)).ToArray());
            }
            w.Done(0xFD, 0, 0, 0);
        }
        catch (SqliteException e)
        {
            w.Error(3902, e.Message);
            w.Done(0xFD, 2, 0, 0);
        }
        Send(w);
    }

    void Exec(string sql)
    {
        using var cmd = _db.CreateCommand();
        cmd.CommandText = sql;
        cmd.ExecuteNonQuery();
    }

    // ---- parameters -------------------------------------------------------------------------

    static object ReadParam(R r)
    {
        byte t = r.B();
        switch (t)
        {
            case 0x1F: return DBNull.Value;
            case 0x30: return (long)r.B();
            case 0x34: return (long)r.I16();
            case 0x38: return (long)r.I32();
            case 0x7F: return r.I64();
            case 0x32: return (long)r.B();
            case 0x3B: return (double)r.F32();
            case 0x3E: return r.F64();
            case 0x3D: return DateTimeValue(r.I32(), r.U32());
            case 0x3A: return Db.Text(new DateTime(1900, 1, 1).AddDays(r.U16()).AddMinutes(r.U16()));
            case 0x3C: return Money((long)r.I32() << 32 | r.U32());
            case 0x7A: return Money(r.I32());
            case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24:
            {
                r.B(); // max length
                int len = r.B();
                if (len == 0) return DBNull.Value;
                return t switch
                {
                    0x26 => len switch { 1 => (long)r.B(), 2 => r.I16(), 4 => r.I32(), _ => r.I64() },
                    0x68 => (long)r.B(),
                    0x6D => len == 4 ? r.F32() : r.F64(),
                    0x6E => Money(len == 4 ? r.I32() : (long)r.I32() << 32 | r.U32()),
                    0x6F => len == 4 ? Db.Text(new DateTime(1900, 1, 1).AddDays(r.U16()).AddMinutes(r.U16())) : DateTimeValue(r.I32(), r.U32()),
                    _ => new Guid(r.Bytes(16)).ToString().ToUpperInvariant()
                };
            }
            case 0x6A: case 0x6C:
            {
                r.B(); r.B(); int scale = r.B();
                int len = r.B();
                if (len == 0) return DBNull.Value;
                bool pos = r.B() == 1;
                var mag = new System.Numerics.BigInteger(r.Bytes(len - 1), isUnsigned: true);
                var d = (decimal)mag / Pow10(scale);
                return Number(pos ? d : -d);
            }
            case 0x28: { int len = r.B(); return len == 0 ? DBNull.Value : Db.Text(new DateTime(1, 1, 1).AddDays(r.U24())); }
            case 0x29: case 0x2A: case 0x2B:
            {
                int scale = r.B(), len = r.B();
                if (len == 0) return DBNull.Value;
                int tlen = scale <= 2 ? 3 : scale <= 4 ? 4 : 5;
                var tb = r.Bytes(tlen);
                long units = 0;
                for (int i = tlen - 1; i >= 0; i--) units = units << 8 | tb[i];
                var time = TimeSpan.FromTicks(units * (long)Math.Pow(10, 7 - scale));
                if (t == 0x29) return time.ToString(@"hh\:mm\:ss\.fffffff", CultureInfo.InvariantCulture);
                var dt = new DateTime(1, 1, 1).AddDays(r.U24()).Add(time);
                if (t == 0x2B) dt = dt.AddMinutes(r.I16()); // stored as local time of the offset
                return Db.Text(dt);
            }
            case 0xE7: case 0xA7: case 0xEF: case 0xAF: case 0xA5: case 0xAD:
            {
                int max = r.U16();
                bool text = t != 0xA5 && t != 0xAD;
                if (text) r.Bytes(5);
                byte[] b;
                if (max == 0xFFFF) b = r.Plp();
                else { int len = r.U16(); b = len == 0xFFFF ? null : r.Bytes(len); }
                if (b == null) return DBNull.Value;
                if (!text) return b;
                // varchar and text values are decoded as Windows-1252 whatever collation the
                // parameter carries, where SQL Server would use that collation's code page.
                return t == 0xE7 || t == 0xEF ? Encoding.Unicode.GetString(b) : Cp1252.GetString(b);
            }
            case 0x63: case 0x23: case 0x22:
            {
                r.U32();
                if (t != 0x22) r.Bytes(5);
                uint len = r.U32();
                if (len == 0xFFFFFFFF) return DBNull.Value;
                var b = r.Bytes((int)len);
                return t == 0x63 ? Encoding.Unicode.GetString(b) : t == 0x23 ? Cp1252.GetString(b) : b;
            }
            default: throw new NotSupportedException($"parameter type 0x{t:X2}");
        }
    }

    static object Money(long v) => Number(v / 10000m);

    /// <summary>Decimals are bound as INTEGER when whole, else REAL (decimal columns are REAL here).</summary>
    static object Number(decimal d) => d == decimal.Truncate(d) && Math.Abs(d) < long.MaxValue ? (long)d : (double)d;

    static decimal Pow10(int n) { decimal p = 1; while (n-- > 0) p *= 10; return p; }

    /// <summary>datetime: days since 1900 and 1/300 s, kept to the millisecond SQL Server shows (37/300 s is .123).</summary>
    static string DateTimeValue(int days, uint ticks300) => Db.Text(new DateTime(1900, 1, 1).AddDays(days).AddMilliseconds(Math.Round(ticks300 * 10 / 3.0)));

    // ---- statements -------------------------------------------------------------------------

    void Execute(string text, Dictionary<string, object> prms, bool rpc)
    {
        var w = new W();
        byte doneToken = rpc ? (byte)0xFF : (byte)0xFD;
        bool failed = false;
        foreach (var stmt in Dialect.SplitStatements(text))
        {
            try
            {
                var run = stmt;
                if (Dialect.SplitIf(stmt, out var cond, out var then, out var otherwise))
                {
                    using var c = _db.CreateCommand();
                    c.CommandText = Dialect.Rewrite(cond, out _, out _);
                    Bind(c, prms);
                    run = Convert.ToInt64(c.ExecuteScalar()) != 0 ? then : otherwise;
                    if (string.IsNullOrWhiteSpace(run)) continue;
                }
                var sql = Dialect.Rewrite(run, out var kind, out var table);
                if (sql == null) continue;
                Statement(w, sql, kind, table, prms, doneToken);
            }
            catch (Exception e) when (e is not IOException)
            {
                if (e is FormatException || e is InvalidCastException || e is OverflowException) w.Error(245, "Conversion failed: " + e.Message);
                else Fail(w, e.Message);
                failed = true;
                // The batch stops at the first error. SQL Server goes on after a statement-level
                // error such as a constraint violation unless XACT_ABORT is on, and SET XACT_ABORT
                // is dropped here anyway.
                break;
            }
        }
        if (rpc)
        {
            w.B(0x79); w.I32(0); // RETURNSTATUS
            w.Done(0xFE, (ushort)(failed ? 2 : 0), 0, 0);
        }
        else w.Done(0xFD, (ushort)(failed ? 2 : 0), 0, 0);
        Send(w);
    }

    static void Fail(W w, string msg)
    {
        var m = System.Text.RegularExpressions.Regex.Match(msg, @"SQLite Error \d+: '(.*)'\.?$", System.Text.RegularExpressions.RegexOptions.Singleline);
        var text = m.Success ? m.Groups[1].Value : msg;
        int number = 50000;
        string s;
        // Only these SQLite messages are mapped to SQL Server error numbers; every other failure
        // is reported as 50000, and the texts differ from SQL Server's.
        if ((s = After(text, "no such table: ")) != null) { number = 208; text = $"Invalid object name '{s}'."; }
        else if ((s = After(text, "no such column: ")) != null) { number = 207; text = $"Invalid column name '{s}'."; }
        else if ((s = After(text, "UNIQUE constraint failed: ")) != null) { number = 2627; text = $"Violation of PRIMARY KEY or UNIQUE KEY constraint. Cannot insert duplicate key ({s})."; }
        else if ((s = After(text, "NOT NULL constraint failed: ")) != null) { number = 515; text = $"Cannot insert the value NULL into column '{s}'."; }
        else if (text.Contains("syntax error")) { number = 102; text = "Incorrect syntax: " + text; }
        else if (text.StartsWith("Must declare")) number = 137;
        w.Error(number, text);

        static string After(string t, string p) { int i = t.IndexOf(p, StringComparison.Ordinal); return i < 0 ? null : t.Substring(i + p.Length); }
    }

    void Statement(W w, string sql, Dialect.Kind kind, string table, Dictionary<string, object> prms, byte doneToken)
    {
        using var cmd = _db.CreateCommand();
        cmd.CommandText = sql;
        Bind(cmd, prms);
        int affected;
        using (var r = cmd.ExecuteReader())
        {
            if (r.FieldCount > 0)
            {
                var schema = r.GetSchemaTable();
                var rows = new List<object[]>();
                while (r.Read())
                {
                    var row = new object[r.FieldCount];
                    r.GetValues(row);
                    rows.Add(row);
                }
                var cols = new Col[r.FieldCount];
                for (int i = 0; i < cols.Length; i++)
                    cols[i] = Col.Make(ColumnName(r.GetName(i)), Declared(schema.Rows[i]), rows.Select(x => x[i]));
                w.ColMetadata(cols);
                foreach (var row in rows) w.Row(cols, row);
                r.Close();
                w.Done(doneToken, 0x11, kind is Dialect.Kind.Insert or Dialect.Kind.Update or Dialect.Kind.Delete ? CurCmd(kind) : (ushort)0xC1, (ulong)rows.Count);
                return;
            }
            while (r.Read()) { }
            r.Close();
            affected = r.RecordsAffected;
        }
        if (kind == Dialect.Kind.Ddl)
        {
            _catalog.Clear();
            if (table != null) Db.AddRowVersionTriggers(_db, table);
            w.Done(doneToken, 0x01, 0xC6, 0);
        }
        else if (kind is Dialect.Kind.Insert or Dialect.Kind.Update or Dialect.Kind.Delete)
            w.Done(doneToken, 0x11, CurCmd(kind), (ulong)Math.Max(affected, 0));
        else w.Done(doneToken, 0x01, 0, 0);
    }

    void Bind(SqliteCommand cmd, Dictionary<string, object> prms)
    {
        foreach (System.Text.RegularExpressions.Match pm in System.Text.RegularExpressions.Regex.Matches(cmd.CommandText, @"'(?:[^']|'')*'|(?<![@\w])@\w+"))
        {
            if (pm.Value[0] == '\'' || cmd.Parameters.Contains(pm.Value)) continue;
            if (!prms.TryGetValue(pm.Value, out var v)) throw new InvalidOperationException($"Must declare the scalar variable \"{pm.Value}\".");
            cmd.Parameters.AddWithValue(pm.Value, AsDate(cmd.CommandText, pm.Value, v));
        }
    }

    /// <summary>
    /// SQL Server converts a string compared with (or set into) a datetime column, as in `col > @p`, `@p = col`
    /// or `SET col = @p`, to a date (month/day/year, as its default language reads it); dates are stored as
    /// Db.Text, so such a parameter is bound in that form. Other strings stay as they are.
    /// </summary>
    object AsDate(string sql, string name, object v)
    {
        if (v is not string s || !DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out var d)) return v;
        const string op = @"\s*(?:[<>!]=|<>|[<>=])\s*";
        var n = System.Text.RegularExpressions.Regex.Escape(name);
        foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(sql, $@"(\w+)\]?{op}{n}(?!\w)|(?<![@\w]){n}{op}(?:[\w\[\]]+\.)?\[?(\w+)"))
        {
            using var cmd = _db.CreateCommand();
            cmd.CommandText = "SELECT m.name FROM sqlite_master m JOIN pragma_table_xinfo(m.name) p WHERE m.type = 'table' AND p.name = $c COLLATE NOCASE AND p.type LIKE '%date%'";
            cmd.Parameters.AddWithValue("$c", m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value);
            using var r = cmd.ExecuteReader();
            while (r.Read())
                if (System.Text.RegularExpressions.Regex.IsMatch(sql, $@"(?<![\w$#]){System.Text.RegularExpressions.Regex.Escape(r.GetString(0))}(?![\w$#])", System.Text.RegularExpressions.RegexOptions.IgnoreCase)) return Db.Text(d);
        }
        return v;
    }

    static ushort CurCmd(Dialect.Kind k) => k switch { Dialect.Kind.Insert => 0xC3, Dialect.Kind.Delete => 0xC4, _ => 0xC5 };

    /// <summary>Unaliased expressions get no name, as SQL Server gives them (SQLite would name them by their text).</summary>
    static string ColumnName(string n) => n.Length == 0 || n.Length > 128 || char.IsDigit(n[0]) || !n.All(ch => char.IsLetterOrDigit(ch) || ch is '_' or ' ' or '$' or '#' or '@') ? "" : n;

    /// <summary>The declared T-SQL type of a result column that comes straight from a table, else null.</summary>
    string Declared(DataRow s)
    {
        if (s["BaseTableName"] is not string t || s["BaseColumnName"] is not string c || t.Length == 0) return null;
        if (!_catalog.TryGetValue(t, out var cols) || !cols.ContainsKey(c))
        {
            cols = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            using var cmd = _db.CreateCommand();
            cmd.CommandText = "SELECT name, type FROM pragma_table_xinfo($t)";
            cmd.Parameters.AddWithValue("$t", t);
            using var r = cmd.ExecuteReader();
            while (r.Read()) cols[r.GetString(0)] = r.GetString(1);
            _catalog[t] = cols;
        }
        return cols.TryGetValue(c, out var d) ? d : null;
    }
}
