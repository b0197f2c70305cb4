// Stand-in for the register's SQL Server: TDS token writer/reader and the result column typing
// (declared T-SQL type where the column comes from a table, else inferred from the values).
using System.Globalization;
using System.Numerics;
using System.Text;
using System.Text.RegularExpressions;

sealed class W
{
    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS (cp1252)
    readonly MemoryStream _m = new();
    public int Length => (int)_m.Length;
    public byte[] ToArray() => _m.ToArray();
    public void B(byte b) => _m.WriteByte(b);
    public void Bytes(byte[] b) => _m.Write(b);
    public void U16(int v) { B((byte)v); B((byte)(v >> 8)); }
    public void U16BE(int v) { B((byte)(v >> 8)); B((byte)v); }
    public void I32(int v) => Bytes(BitConverter.GetBytes(v));
    public void U32(uint v) => Bytes(BitConverter.GetBytes(v));
    public void I64(long v) => Bytes(BitConverter.GetBytes(v));
    public void U64(ulong v) => Bytes(BitConverter.GetBytes(v));
    public static byte[] BVarChar(string s) => new[] { (byte)s.Length }.Concat(Encoding.Unicode.GetBytes(s)).ToArray();

    public void EnvChange(byte type, byte[] newValue, byte[] oldValue)
    {
        B(0xE3); U16(1 + newValue.Length + oldValue.Length); B(type); Bytes(newValue); Bytes(oldValue);
    }

    public void Done(byte token, ushort status, ushort cmd, ulong count)
    {
        B(token); U16(status); U16(cmd); U64(count);
    }

    public void Error(int number, string msg)
    {
        if (msg.Length > 2000) msg = msg.Substring(0, 2000);
        const string server = "SqlServerStandIn";
        B(0xAA);
        U16(4 + 1 + 1 + 2 + msg.Length * 2 + 1 + server.Length * 2 + 1 + 4);
        // Every error goes out with state 1 and severity 16, unlike SQL Server, which sends each
        // error's own state and class.
        I32(number); B(1); B(16);
        U16(msg.Length); Bytes(Encoding.Unicode.GetBytes(msg));
        Bytes(BVarChar(server)); B(0); I32(1);
    }

    public void ColMetadata(Col[] cols)
    {
        B(0x81); U16(cols.Length);
        foreach (var c in cols)
        {
            // Every column is flagged nullable, unlike SQL Server, which reports each column's
            // real nullability.
            U32(0); U16(0x0009); // nullable, updateable unknown
            switch (c.Kind)
            {
                case 'i': B(0x26); B(c.Size); break;
                case 'b': B(0x68); B(1); break;
                case 'f': B(0x6D); B(c.Size); break;
                case 'd': B(0x6A); B(17); B(c.Prec); B(c.Scale); break;
                case 't': B(0x6F); B(8); break;
                case 'g': B(0x24); B(16); break;
                // Non-max binary and character columns always declare 8000 bytes, unlike SQL
                // Server, which reports the column's declared maximum length.
                case 'x': B(0xA5); U16(c.Max ? 0xFFFF : 8000); break;
                default: B(0xE7); U16(c.Max ? 0xFFFF : 8000); Bytes(Collation); break;
            }
            Bytes(BVarChar(c.Name));
        }
    }

    public void Row(Col[] cols, object[] row)
    {
        B(0xD1);
        for (int i = 0; i < cols.Length; i++) cols[i].Write(this, row[i]);
    }

    public void Plp(byte[] b)
    {
        if (b == null) { U64(ulong.MaxValue); return; }
        U64((ulong)b.Length);
        if (b.Length > 0) { U32((uint)b.Length); Bytes(b); }
        U32(0);
    }
}

sealed class R
{
    readonly byte[] _b;
    public int Pos;
    public R(byte[] b) { _b = b; }
    public byte B() => _b[Pos++];
    public byte[] Bytes(int n) { var r = _b.AsSpan(Pos, n).ToArray(); Pos += n; return r; }
    public ushort U16() { var v = BitConverter.ToUInt16(_b, Pos); Pos += 2; return v; }
    public short I16() { var v = BitConverter.ToInt16(_b, Pos); Pos += 2; return v; }
    public int I32() { var v = BitConverter.ToInt32(_b, Pos); Pos += 4; return v; }
    public uint U32() { var v = BitConverter.ToUInt32(_b, Pos); Pos += 4; return v; }
    public long I64() { var v = BitConverter.ToInt64(_b, Pos); Pos += 8; return v; }
    public float F32() { var v = BitConverter.ToSingle(_b, Pos); Pos += 4; return v; }
    public double F64() { var v = BitConverter.ToDouble(_b, Pos); Pos += 8; return v; }
    public int U24() { int v = _b[Pos] | _b[Pos + 1] << 8 | _b[Pos + 2] << 16; Pos += 3; return v; }
    public string Str(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));

    public byte[] Plp()
    {
        ulong total = BitConverter.ToUInt64(_b, Pos); Pos += 8;
        if (total == ulong.MaxValue) return null;
        var m = new MemoryStream();
        for (uint n; (n = U32()) != 0;) m.Write(Bytes((int)n));
        return m.ToArray();
    }
}

/// <summary>A result column: i int, b bit, f float, d decimal, t datetime, g uniqueidentifier, s nvarchar, x varbinary.</summary>
sealed class Col
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    public string Name;
    public char Kind = 's';
    public byte Size, Prec = 38, Scale;
    public bool Max;

    public static Col Make(string name, string declared, IEnumerable<object> values)
    {
        var c = new Col { Name = name };
        var m = Regex.Match(declared?.ToLowerInvariant() ?? "", @"^(?:real_)?(\w+)\s*(?:\(\s*(\d+)\s*(?:,\s*(\d+)\s*)?\))?");
        switch (declared == null ? null : m.Groups[1].Value)
        {
            case "tinyint": c.Kind = 'i'; c.Size = 1; break;
            case "smallint": c.Kind = 'i'; c.Size = 2; break;
            case "int": c.Kind = 'i'; c.Size = 4; break;
            case "bigint": case "integer": c.Kind = 'i'; c.Size = 8; break;
            case "bit": c.Kind = 'b'; break;
            case "float": c.Kind = 'f'; c.Size = 8; break;
            case "real": c.Kind = 'f'; c.Size = 4; break;
            case "decimal": case "numeric":
                c.Kind = 'd';
                c.Prec = m.Groups[2].Success ? byte.Parse(m.Groups[2].Value) : (byte)18;
                c.Scale = m.Groups[3].Success ? byte.Parse(m.Groups[3].Value) : (byte)0;
                break;
            case "money": c.Kind = 'd'; c.Prec = 19; c.Scale = 4; break;
            case "smallmoney": c.Kind = 'd'; c.Prec = 10; c.Scale = 4; break;
            // date, datetime2 and datetimeoffset columns are sent as the 8-byte legacy datetime,
            // unlike SQL Server, which sends each of them with its own TDS type.
            case "datetime": case "smalldatetime": case "date": case "datetime2": case "datetimeoffset": c.Kind = 't'; break;
            case "uniqueidentifier": c.Kind = 'g'; break;
            case "binary": case "varbinary": case "image": case "timestamp": case "rowversion": case "blob": c.Kind = 'x'; break;
            case null: c.Infer(values); break;
        }
        if (c.Kind == 's') c.Max = values.Any(v => v is not DBNull && v != null && Str(v).Length > 4000);
        if (c.Kind == 'x') c.Max = values.Any(v => v is byte[] b && b.Length > 8000);
        return c;
    }

    /// <summary>Expression columns: text (datetime when every value has the stored date form), blob, integer (int or bigint) or real (decimal(38,s), as T-SQL types numeric literals and sums of decimals).</summary>
    void Infer(IEnumerable<object> values)
    {
        bool text = false, dates = true, blob = false, real = false, big = false, huge = false;
        int scale = 0;
        foreach (var v in values)
        {
            switch (v)
            {
                case string t: text = true; dates &= Regex.IsMatch(t, @"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3}$"); break;
                case byte[]: blob = true; break;
                case long l: big |= l < int.MinValue || l > int.MaxValue; break;
                case double d:
                    real = true;
                    if (double.IsNaN(d) || Math.Abs(d) > 1e28) huge = true;
                    else scale = Math.Max(scale, (decimal.GetBits((decimal)d)[3] >> 16) & 0xFF);
                    break;
            }
        }
        if (blob) Kind = 'x';
        else if (text) Kind = dates && !real && values.All(v => v is string or DBNull or null) ? 't' : 's';
        else if (real && huge) { Kind = 'f'; Size = 8; }
        else if (real) { Kind = 'd'; Prec = 38; Scale = (byte)Math.Min(scale, 10); }
        else { Kind = 'i'; Size = (byte)(big ? 8 : 4); }
    }

    static string Str(object v) => v switch
    {
        string s => s,
        double d => d.ToString("R", Inv),
        byte[] b => "0x" + Convert.ToHexString(b),
        _ => Convert.ToString(v, Inv)
    };

    public void Write(W w, object v)
    {
        if (v is DBNull || v == null)
        {
            if (Kind == 's' || Kind == 'x') { if (Max) w.Plp(null); else w.U16(0xFFFF); }
            else w.B(0);
            return;
        }
        switch (Kind)
        {
            case 'i':
                long l = v is string si ? long.Parse(si, Inv) : Convert.ToInt64(v, Inv);
                w.B(Size);
                if (Size == 1) w.B(checked((byte)l));
                else if (Size == 2) w.U16(checked((short)l));
                else if (Size == 4) w.I32(checked((int)l));
                else w.I64(l);
                break;
            case 'b':
                bool bit = v switch
                {
                    long x => x != 0,
                    double x => x != 0,
                    string x => x == "1" || x.Equals("true", StringComparison.OrdinalIgnoreCase) ? true : x == "0" || x.Equals("false", StringComparison.OrdinalIgnoreCase) ? false : throw new FormatException($"'{x}' is not a bit"),
                    _ => throw new InvalidCastException("blob is not a bit")
                };
                w.B(1); w.B((byte)(bit ? 1 : 0));
                break;
            case 'f':
                double f = v is string sf ? double.Parse(sf, Inv) : Convert.ToDouble(v, Inv);
                w.B(Size);
                if (Size == 4) w.Bytes(BitConverter.GetBytes((float)f)); else w.Bytes(BitConverter.GetBytes(f));
                break;
            case 'd':
                decimal dec = v switch { long x => x, double x => (decimal)x, string x => decimal.Parse(x, NumberStyles.Float, Inv), _ => throw new InvalidCastException("blob is not a decimal") };
                dec = Math.Round(dec, Scale, MidpointRounding.AwayFromZero);
                var bits = decimal.GetBits(dec);
                var mag = (new BigInteger((uint)bits[2]) << 64) | (new BigInteger((uint)bits[1]) << 32) | (uint)bits[0];
                mag *= BigInteger.Pow(10, Scale - ((bits[3] >> 16) & 0xFF));
                var mb = new byte[16];
                mag.ToByteArray(isUnsigned: true).CopyTo(mb, 0);
                w.B(17); w.B((byte)(dec < 0 ? 0 : 1)); w.Bytes(mb);
                break;
            case 't':
                var dt = v is string sd ? DateTime.Parse(sd, Inv, DateTimeStyles.AllowWhiteSpaces) : throw new InvalidCastException("not a date: " + v);
                int days = (dt.Date - new DateTime(1900, 1, 1)).Days;
                long t300 = (long)Math.Round(dt.TimeOfDay.Ticks * 300m / 10000000m);
                if (t300 >= 300L * 86400) { days++; t300 = 0; }
                w.B(8); w.I32(days); w.U32((uint)t300);
                break;
            case 'g':
                var g = v is byte[] gb && gb.Length == 16 ? new Guid(gb) : Guid.Parse(Str(v));
                w.B(16); w.Bytes(g.ToByteArray());
                break;
            case 'x':
                var xb = v as byte[] ?? Encoding.UTF8.GetBytes(Str(v));
                if (Max) w.Plp(xb); else { w.U16(xb.Length); w.Bytes(xb); }
                break;
            default:
                var sb = Encoding.Unicode.GetBytes(Str(v));
                if (Max) w.Plp(sb); else { w.U16(sb.Length); w.Bytes(sb); }
                break;
        }
    }
}
