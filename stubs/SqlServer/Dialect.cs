// Stand-in for the register's SQL Server: rewrites the T-SQL that the connector sends into SQLite SQL.
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// Turns T-SQL from the connector into SQLite statements. SplitBatches and SplitStatements cut a
/// script into statements, and SplitIf lifts an IF EXISTS test out so the caller can run it first.
/// Rewrite masks string literals, rewrites syntax through regular expressions and says what kind of
/// statement remains.
/// </summary>
static class Dialect
{
    const RegexOptions I = RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant;

    public enum Kind { Query, Insert, Update, Delete, Ddl, Other }

    /// <summary>Splits a script into batches at GO lines.</summary>
    public static string[] SplitBatches(string script) => Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase);

    /// <summary>Splits a batch at top-level semicolons, dropping comments; quotes and brackets are kept whole.</summary>
    public static List<string> SplitStatements(string sql)
    {
        var list = new List<string>();
        var sb = new StringBuilder();
        int i = 0;
        while (i < sql.Length)
        {
            char c = sql[i];
            if (c == '\'' || c == '"' || c == '[')
            {
                char end = c == '[' ? ']' : c;
                int j = i + 1;
                while (j < sql.Length && !(sql[j] == end && !(j + 1 < sql.Length && sql[j + 1] == end))) j += sql[j] == end ? 2 : 1;
                j = Math.Min(j + 1, sql.Length);
                sb.Append(sql, i, j - i);
                i = j;
            }
            else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
            {
                int j = sql.IndexOf('\n', i);
                i = j < 0 ? sql.Length : j;
                sb.Append(' ');
            }
            else if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
            {
                int j = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                i = j < 0 ? sql.Length : j + 2;
                sb.Append(' ');
            }
            else if (c == ';')
            {
                Add();
                i++;
            }
            else
            {
                sb.Append(c);
                i++;
            }
        }
        Add();
        return list;

        void Add()
        {
            var s = sb.ToString().Trim();
            if (s.Length > 0) list.Add(s);
            sb.Clear();
        }
    }

    /// <summary>
    /// Rewrites one T-SQL statement. Returns null for session settings that SQLite has no use for (SET ...).
    /// table is the table a CREATE TABLE makes (its rowversion columns then get triggers).
    /// </summary>
    public static string Rewrite(string stmt, out Kind kind, out string table)
    {
        table = null;
        var lits = new List<string>();
        // String literals are masked so that no rewrite touches their text.
        var s = Regex.Replace(stmt.Trim(), @"'(?:[^']|'')*'", m => { lits.Add(m.Value); return "\u0001" + (lits.Count - 1) + "\u0002"; });
        // Session options are dropped, not applied, so NOCOUNT, XACT_ABORT and the like change
        // nothing here, where SQL Server would apply them to the session.
        if (Regex.IsMatch(s, @"^SET\s+\w+", I) && !Regex.IsMatch(s, @"^SET\s+@", I)) { kind = Kind.Other; return null; }

        s = Regex.Replace(s, @"\bN(\u0001\d+\u0002)", "$1");
        s = Regex.Replace(s, @"^IF\s+NOT\s+EXISTS\s*\(\s*SELECT\s[^()]*?\bFROM\s+(?:[\w\[\]]+\.)*\[?sysobjects\]?\s+WHERE\s[^()]*\)\s*CREATE\s+TABLE\s+", "CREATE TABLE IF NOT EXISTS ", I);
        s = Regex.Replace(s, @"^IF\s+EXISTS\s*\(\s*SELECT\s[^()]*?\bFROM\s+(?:[\w\[\]]+\.)*\[?sysobjects\]?\s+WHERE\s[^()]*\)\s*DROP\s+TABLE\s+", "DROP TABLE IF EXISTS ", I);
        // [db].[dbo].[T], db..T, [dbo].[T], dbo.T -> [T]
        s = Regex.Replace(s, @"(?:\[[^\]]+\]|\b[A-Za-z_][\w$#]*)\s*\.\s*(?:\[dbo\]|\bdbo\b)?\s*\.\s*(?=[\[A-Za-z_])", "", I);
        s = Regex.Replace(s, @"(?:\[dbo\]|\bdbo\b)\s*\.\s*(?=[\[A-Za-z_])", "", I);
        // table hints
        s = Regex.Replace(s, @"\bWITH\s*\(\s*(?:NOLOCK|READUNCOMMITTED|READCOMMITTED|REPEATABLEREAD|SERIALIZABLE|UPDLOCK|ROWLOCK|PAGLOCK|TABLOCKX?|HOLDLOCK|READPAST|XLOCK|NOWAIT)(?:\s*,\s*\w+)*\s*\)", "", I);
        s = Regex.Replace(s, @"\(\s*NOLOCK\s*\)", "", I);
        // CONVERT(VARBINARY(8), x, 2): hex text without 0x; style 1 has the 0x prefix
        s = Regex.Replace(s, @"\bCONVERT\s*\(\s*VARBINARY\s*\(\s*(?:\d+|MAX)\s*\)\s*,\s*([^,()]+?)\s*,\s*2\s*\)", "unhex($1)", I);
        s = Regex.Replace(s, @"\bCONVERT\s*\(\s*VARBINARY\s*\(\s*(?:\d+|MAX)\s*\)\s*,\s*([^,()]+?)\s*,\s*1\s*\)", "unhex(substr($1,3))", I);
        s = Regex.Replace(s, @"\bISNULL\s*\(", "IFNULL(", I);
        s = Regex.Replace(s, @"\b(DATEADD|DATEDIFF)\s*\(\s*(\w+)\s*,", "$1('$2',", I);
        s = Regex.Replace(s, @"\bSCOPE_IDENTITY\s*\(\s*\)|@@IDENTITY\b", "last_insert_rowid()", I);
        // changes() counts only rows changed by the last INSERT, UPDATE or DELETE, whereas SQL
        // Server's @@ROWCOUNT also counts the rows a SELECT returned.
        s = Regex.Replace(s, @"@@ROWCOUNT\b", "changes()", I);
        s = Regex.Replace(s, @"\(\s*MAX\s*\)", "", I);
        s = Regex.Replace(s, @"\bOFFSET\s+(\S+?)\s+ROWS?\s+FETCH\s+(?:NEXT|FIRST)\s+(\S+?)\s+ROWS?\s+ONLY\b", "LIMIT $2 OFFSET $1", I);
        s = Top(s);
        s = Regex.Replace(s, @"^DELETE\s+(?!FROM\b)", "DELETE FROM ", I);
        s = Regex.Replace(s, @"^(INSERT\s+INTO\s+[^\s(]+\s*\([^()]*\)\s*)\(\s*(SELECT\b.*)\)\s*$", "$1$2", I);
        s = Regex.Replace(s, @"^BEGIN\s+TRAN(SACTION)?\b.*$", "BEGIN", I);
        s = Regex.Replace(s, @"^(COMMIT|ROLLBACK)(\s+TRAN(SACTION)?)?\b.*$", "$1", I);
        var ct = Regex.Match(s, @"^CREATE\s+TABLE\s+(?:IF\s+NOT\s+EXISTS\s+)?(\[[^\]]+\]|[\w$#]+)\s*\(", I);
        if (ct.Success)
        {
            table = ct.Groups[1].Value.Trim('[', ']');
            s = CreateTable(s, ct.Index + ct.Length - 1);
        }

        var first = Regex.Match(s, @"^\s*(\w+)").Groups[1].Value.ToUpperInvariant();
        kind = first switch
        {
            "SELECT" or "WITH" or "VALUES" or "PRAGMA" => Kind.Query,
            "INSERT" => Kind.Insert,
            "UPDATE" => Kind.Update,
            "DELETE" => Kind.Delete,
            "CREATE" or "DROP" or "ALTER" => Kind.Ddl,
            _ => Kind.Other
        };
        return Regex.Replace(s, "\u0001(\\d+)\u0002", m => lits[int.Parse(m.Groups[1].Value)]);
    }

    /// <summary>
    /// IF [NOT] EXISTS (subquery) statement [ELSE statement]: false when stmt has another form. cond is a
    /// SELECT that gives 1 when the branch in then is to run.
    /// </summary>
    public static bool SplitIf(string stmt, out string cond, out string then, out string otherwise)
    {
        cond = then = otherwise = null;
        // string literals keep their length but lose their text, so positions match the original
        var masked = Regex.Replace(stmt, @"'(?:[^']|'')*'", m => new string('x', m.Length));
        var m = Regex.Match(masked, @"^\s*IF\s+(NOT\s+)?EXISTS\s*\(", I);
        if (!m.Success || Regex.IsMatch(masked, @"\bsysobjects\b", I)) return false;
        int close = Close(masked, m.Index + m.Length);
        if (close >= masked.Length) return false;
        cond = "SELECT " + (m.Groups[1].Success ? "NOT " : "") + "EXISTS(" + stmt.Substring(m.Index + m.Length, close - m.Index - m.Length) + ")";
        int depth = 0, els = -1;
        for (int i = close + 1; i < masked.Length && els < 0; i++)
        {
            if (masked[i] == '(') depth++;
            else if (masked[i] == ')') depth--;
            else if (depth == 0 && Regex.IsMatch(masked.Substring(i), @"^ELSE\b", I) && (i == 0 || !char.IsLetterOrDigit(masked[i - 1]) && masked[i - 1] != '_')) els = i;
        }
        then = Unwrap(els < 0 ? stmt.Substring(close + 1) : stmt.Substring(close + 1, els - close - 1));
        if (els >= 0) otherwise = Unwrap(stmt.Substring(els + 4));
        return true;

        static string Unwrap(string b) => Regex.Replace(b.Trim(), @"^BEGIN\s+(.*?)\s*END$", "$1", I);
    }

    /// <summary>SELECT TOP n / TOP (n): moved to a LIMIT at the end of its own (sub)query.</summary>
    static string Top(string s)
    {
        // PERCENT and WITH TIES are matched but dropped: TOP 10 PERCENT becomes LIMIT 10 rows, and
        // tied rows are not added as SQL Server would add them.
        var rx = new Regex(@"\bSELECT\s+(DISTINCT\s+)?TOP\s*(?:\(\s*([^()]+?)\s*\)|(\d+))(?:\s+PERCENT)?(?:\s+WITH\s+TIES)?\s+", I);
        Match m;
        while ((m = rx.Match(s)).Success)
        {
            var n = m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value;
            int start = m.Index, after = m.Index + m.Length;
            s = s.Substring(0, start) + "SELECT " + m.Groups[1].Value + s.Substring(after);
            after = start + 7 + m.Groups[1].Value.Length;
            int k = start - 1;
            while (k >= 0 && char.IsWhiteSpace(s[k])) k--;
            int end = s.Length;
            if (k >= 0 && s[k] == '(')
                end = Close(s, after);
            s = s.Substring(0, end).TrimEnd() + " LIMIT " + n + (end < s.Length ? s.Substring(end) : "");
        }
        return s;
    }

    static int Close(string s, int from)
    {
        int depth = 0;
        for (int i = from; i < s.Length; i++)
        {
            if (s[i] == '(') depth++;
            else if (s[i] == ')' && depth-- == 0) return i;
        }
        return s.Length;
    }

    static readonly HashSet<string> TextTypes = new(StringComparer.OrdinalIgnoreCase) { "char", "varchar", "nchar", "nvarchar", "text", "ntext", "sysname", "uniqueidentifier", "xml" };
    static readonly HashSet<string> DecimalTypes = new(StringComparer.OrdinalIgnoreCase) { "decimal", "numeric", "money", "smallmoney" };

    /// <summary>
    /// Column definitions of CREATE TABLE: text columns compare case-insensitively (COLLATE NOCASE, as
    /// SQL Server's default collation); decimals are declared REAL_decimal(p,s) so SQLite stores them as
    /// REAL while the result typing still reads the precision and scale; rowversion columns lose NOT NULL
    /// (triggers fill them after each insert and update).
    /// </summary>
    static string CreateTable(string s, int open)
    {
        int close = Close(s, open + 1);
        var parts = new List<string>();
        int depth = 0, from = open + 1;
        for (int i = open + 1; i < close; i++)
        {
            if (s[i] == '(') depth++;
            else if (s[i] == ')') depth--;
            else if (s[i] == ',' && depth == 0) { parts.Add(s.Substring(from, i - from)); from = i + 1; }
        }
        parts.Add(s.Substring(from, close - from));
        for (int p = 0; p < parts.Count; p++)
        {
            var part = Regex.Replace(parts[p].Trim(), @"\b(NON)?CLUSTERED\b", "", I);
            var m = Regex.Match(part, @"^(\[[^\]]+\]|[\w$#]+)\s+(\w+)(\s*\([^)]*\))?(.*)$", I);
            if (!m.Success || Regex.IsMatch(part, @"^(CONSTRAINT|PRIMARY|UNIQUE|FOREIGN|CHECK|INDEX)\b", I)) { parts[p] = part; continue; }
            string name = m.Groups[1].Value, type = m.Groups[2].Value, args = m.Groups[3].Value, rest = m.Groups[4].Value;
            // A declared COLLATE is removed and text columns get NOCASE below, so a column SQL
            // Server would compare case-sensitively compares case-insensitively here.
            rest = Regex.Replace(rest, @"\bCOLLATE\s+\w+", "", I);
            rest = Regex.Replace(rest, @"\bDEFAULT\s*\(*\s*(GETDATE|SYSDATETIME)\s*\(\s*\)\s*\)*", "DEFAULT (strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime'))", I);
            var ident = Regex.Match(rest, @"\bIDENTITY\s*(\(\s*\d+\s*,\s*\d+\s*\))?", I);
            if (ident.Success)
            {
                type = "INTEGER"; args = "";
                // Seed and increment are dropped: IDENTITY(100,5) numbers rows 1, 2, 3 as
                // AUTOINCREMENT does, not 100, 105, 110 as SQL Server would.
                rest = " PRIMARY KEY AUTOINCREMENT" + Regex.Replace(rest.Remove(ident.Index, ident.Length), @"\bPRIMARY\s+KEY\b", "", I);
            }
            else if (DecimalTypes.Contains(type)) type = "REAL_" + type;
            else if (type.Equals("timestamp", StringComparison.OrdinalIgnoreCase) || type.Equals("rowversion", StringComparison.OrdinalIgnoreCase))
                rest = Regex.Replace(rest, @"\bNOT\s+NULL\b", "", I);
            if (TextTypes.Contains(type)) rest += " COLLATE NOCASE";
            parts[p] = name + " " + type + args + rest;
        }
        var tail = Regex.Replace(s.Substring(Math.Min(close + 1, s.Length)), @"\b(TEXTIMAGE_)?ON\s+\[?PRIMARY\]?|\bWITH\s*\([^)]*\)", "", I);
        return s.Substring(0, open + 1) + string.Join(", ", parts) + ")" + tail;
    }
}
