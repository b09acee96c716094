// Stand-in for Microsoft SQL Server (TDS wire protocol, data in SQLite): this file turns the T-SQL
// that the site sends into SQLite's dialect. Each rewrite is listed in /work/shared/docs/sql.md.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStub
{
    /// <summary>
    /// Tokenize cuts a batch into tokens and drops the N of N'..' literals. Split groups the tokens
    /// into statements. Rewrite gives one SQLite statement per statement, or null for option SETs,
    /// USE and PRINT, which SQL Server would run. Range rewrites one parenthesis level at a time,
    /// passes function calls to Func and leaves CREATE TABLE to CreateTable.
    /// </summary>
    enum TK { Ws, Comment, Word, Str, Ident, Num, Param, Op, Group, Raw }

    sealed class Tok
    {
        public TK K;
        public string T;
        public string Inner; // for Group: the rewritten text between the parentheses
        public Tok(TK k, string t, string inner = null) { K = k; T = t; Inner = inner; }
        public bool Is(string w) => K == TK.Word && string.Equals(T, w, StringComparison.OrdinalIgnoreCase);
        public bool IsOp(string o) => K == TK.Op && T == o;
        public bool Sig => K != TK.Ws && K != TK.Comment;
        public override string ToString() => T;
    }

    static class TSql
    {
        /// <summary>
        /// GETDATE, SYSDATETIME and CURRENT_TIMESTAMP become this local-time text, 'yyyy-MM-dd
        /// HH:mm:ss.fff', where SQL Server returns a datetime value.
        /// </summary>
        public const string Now = "(strftime('%Y-%m-%d %H:%M:%f','now','localtime'))";

        static readonly HashSet<string> Funcs = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "GETDATE", "SYSDATETIME", "GETUTCDATE", "SCOPE_IDENTITY", "ISNULL", "LEN", "CHARINDEX", "CONVERT", "CAST",
            "DATEADD", "DATEDIFF", "DATEPART", "YEAR", "MONTH", "DAY",
        };

        static readonly HashSet<string> Hints = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "NOLOCK", "ROWLOCK", "UPDLOCK", "HOLDLOCK", "READPAST", "READUNCOMMITTED", "READCOMMITTED", "XLOCK",
            "TABLOCK", "TABLOCKX", "PAGLOCK", "NOWAIT", "REPEATABLEREAD", "SERIALIZABLE",
        };

        static readonly HashSet<string> ListEnd = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "FROM", "WHERE", "GROUP", "ORDER", "HAVING", "UNION", "EXCEPT", "INTERSECT", "INTO", "LIMIT", "OPTION", "FOR",
        };

        static bool WordStart(char c) => char.IsLetter(c) || c == '_' || c == '#';
        static bool WordChar(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '#' || c == '$' || c == '@';

        public static List<Tok> Tokenize(string s)
        {
            var r = new List<Tok>();
            int i = 0, n = s.Length;
            while (i < n)
            {
                char c = s[i], d = i + 1 < n ? s[i + 1] : '\0';
                int j;
                if (char.IsWhiteSpace(c))
                {
                    j = i; while (j < n && char.IsWhiteSpace(s[j])) j++;
                    r.Add(new Tok(TK.Ws, s.Substring(i, j - i)));
                }
                else if (c == '-' && d == '-')
                {
                    j = s.IndexOf('\n', i); if (j < 0) j = n;
                    r.Add(new Tok(TK.Comment, s.Substring(i, j - i)));
                }
                else if (c == '/' && d == '*')
                {
                    j = s.IndexOf("*/", i + 2, StringComparison.Ordinal); j = j < 0 ? n : j + 2;
                    r.Add(new Tok(TK.Comment, s.Substring(i, j - i)));
                }
                else if (c == '\'' || ((c == 'N' || c == 'n') && d == '\''))
                {
                    int start = c == '\'' ? i : i + 1; // N'..' becomes '..'
                    j = Quoted(s, start, '\'');
                    r.Add(new Tok(TK.Str, s.Substring(start, j - start)));
                }
                else if (c == '[')
                {
                    j = Quoted(s, i, ']');
                    r.Add(new Tok(TK.Ident, s.Substring(i, j - i)));
                }
                else if (c == '"')
                {
                    j = Quoted(s, i, '"');
                    r.Add(new Tok(TK.Ident, s.Substring(i, j - i)));
                }
                else if (c == '@')
                {
                    j = i + 1; while (j < n && WordChar(s[j])) j++;
                    r.Add(new Tok(TK.Param, s.Substring(i, j - i)));
                }
                else if (char.IsDigit(c) || (c == '.' && char.IsDigit(d)))
                {
                    j = i; while (j < n && (char.IsLetterOrDigit(s[j]) || s[j] == '.')) j++;
                    r.Add(new Tok(TK.Num, s.Substring(i, j - i)));
                }
                else if (WordStart(c))
                {
                    j = i + 1; while (j < n && WordChar(s[j])) j++;
                    r.Add(new Tok(TK.Word, s.Substring(i, j - i)));
                }
                else
                {
                    string two = s.Substring(i, Math.Min(2, n - i));
                    j = two == "<=" || two == ">=" || two == "<>" || two == "!=" || two == "!<" || two == "!>" || two == "||" ? i + 2 : i + 1;
                    r.Add(new Tok(TK.Op, s.Substring(i, j - i)));
                }
                i = j;
            }
            return r;
        }

        // end index (exclusive) of a quoted run starting at s[i]; a doubled closing quote is an escape
        static int Quoted(string s, int i, char close)
        {
            int j = i + 1;
            while (j < s.Length)
            {
                if (s[j] == close)
                {
                    if (j + 1 < s.Length && s[j + 1] == close) { j += 2; continue; }
                    return j + 1;
                }
                j++;
            }
            return s.Length;
        }

        static readonly HashSet<string> Verbs = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "INSERT", "UPDATE", "DELETE", "CREATE", "DROP", "ALTER", "TRUNCATE", "DECLARE", "PRINT", "USE", "BEGIN", "COMMIT", "ROLLBACK",
        };

        /// <summary>Splits a batch into statements: at top-level semicolons, and (T-SQL needs no semicolons) where a
        /// statement verb, or a SELECT after a complete statement, begins another one.</summary>
        public static List<List<Tok>> Split(List<Tok> toks)
        {
            var r = new List<List<Tok>>();
            var cur = new List<Tok>();
            Tok first = null, prev = null;
            bool complete = false; // the current statement already has its top-level SELECT or VALUES
            int depth = 0;
            for (int i = 0; i < toks.Count; i++)
            {
                var t = toks[i];
                if (depth == 0 && first != null && t.K == TK.Word)
                {
                    bool linked = prev.IsOp(",") || prev.Is("ON") || prev.Is("OF") || prev.Is("FOR") || prev.Is("THEN") || prev.Is("INSTEAD") || prev.Is("AFTER");
                    bool split =
                        (Verbs.Contains(t.T) && !linked) ||
                        (t.Is("SET") && IsOptionSet(toks, i)) ||
                        (t.Is("SELECT") && !prev.Is("UNION") && !prev.Is("ALL") && !prev.Is("EXCEPT") && !prev.Is("INTERSECT")
                            && (complete || !(first.Is("INSERT") || first.Is("WITH"))));
                    if (split) { r.Add(cur); cur = new List<Tok>(); first = null; complete = false; }
                }
                if (t.IsOp("(")) depth++;
                else if (t.IsOp(")")) depth--;
                if (depth <= 0 && t.IsOp(";")) { r.Add(cur); cur = new List<Tok>(); depth = 0; first = null; complete = false; continue; }
                cur.Add(t);
                if (t.Sig)
                {
                    if (first == null) first = t;
                    if (depth == 0 && (t.Is("SELECT") || t.Is("VALUES"))) complete = true;
                    prev = t;
                }
            }
            r.Add(cur);
            return r.Where(s => s.Any(t => t.Sig)).ToList();
        }

        // SET NOCOUNT ON, SET IDENTITY_INSERT t ON, SET TRANSACTION ... (not the SET of an UPDATE)
        static bool IsOptionSet(List<Tok> t, int i)
        {
            int a = NextSig(t, i + 1, t.Count), b = NextSig(t, a + 1, t.Count);
            if (a >= t.Count || t[a].K != TK.Word) return false;
            if (t[a].Is("TRANSACTION")) return true;
            for (int k = b; k < t.Count && k < b + 6; k = NextSig(t, k + 1, t.Count))
            {
                if (t[k].Is("ON") || t[k].Is("OFF")) return true;
                if (!(t[k].K == TK.Word || t[k].K == TK.Ident || t[k].IsOp("."))) return false;
            }
            return false;
        }

        /// <summary>One T-SQL statement in SQLite's dialect, or null when the statement is to be skipped (SET, USE).</summary>
        public static string Rewrite(List<Tok> st)
        {
            var sig = st.Where(t => t.Sig).ToList();
            if (sig.Count == 0) return null;
            // SET IDENTITY_INSERT is dropped here, so explicit values for an identity column are
            // always accepted. SQL Server refuses them while IDENTITY_INSERT is OFF.
            if (sig[0].Is("SET") && sig.Count > 1 && sig[1].K != TK.Param)
            {
                // SET NOCOUNT ON, SET ANSI_NULLS ON, SET IDENTITY_INSERT t ON, SET TRANSACTION ISOLATION LEVEL ...: ignored;
                // "SET NOCOUNT ON SELECT ..." (no semicolon): the SET part is dropped.
                int k = sig.FindIndex(2, t => t.Is("ON") || t.Is("OFF"));
                if (k > 0 && k + 1 < sig.Count && sig.Take(k).All(t => t.K == TK.Word || t.K == TK.Ident || t.IsOp(".")))
                    return Rewrite(st.Skip(st.IndexOf(sig[k]) + 1).ToList());
                return null;
            }
            if (sig[0].Is("USE") || sig[0].Is("PRINT")) return null;
            if (sig[0].Is("CREATE") && sig.Count > 2 && sig[1].Is("TABLE")) return CreateTable(st);
            return Range(st, 0, st.Count).Trim();
        }

        static int Match(List<Tok> t, int open, int end)
        {
            int depth = 0;
            for (int i = open; i < end; i++)
            {
                if (t[i].IsOp("(")) depth++;
                else if (t[i].IsOp(")") && --depth == 0) return i;
            }
            throw new SqlError(102, "Incorrect syntax: missing ')'.");
        }

        static int NextSig(List<Tok> t, int i, int end)
        {
            while (i < end && !t[i].Sig) i++;
            return i;
        }

        static List<(int a, int b)> Args(List<Tok> t, int a, int b)
        {
            var r = new List<(int, int)>();
            if (NextSig(t, a, b) >= b) return r;
            int depth = 0, s = a;
            for (int i = a; i < b; i++)
            {
                if (t[i].IsOp("(")) depth++;
                else if (t[i].IsOp(")")) depth--;
                else if (depth == 0 && t[i].IsOp(",")) { r.Add((s, i)); s = i + 1; }
            }
            r.Add((s, b));
            return r;
        }

        /// <summary>Rewrites tokens [a, b) of one parenthesis level (inner levels recursively).</summary>
        static string Range(List<Tok> t, int a, int b)
        {
            var el = new List<Tok>();
            for (int i = a; i < b;)
            {
                var x = t[i];
                if (x.IsOp("("))
                {
                    int j = Match(t, i, b);
                    string inner = Range(t, i + 1, j);
                    el.Add(new Tok(TK.Group, "(" + inner + ")", inner));
                    i = j + 1;
                    continue;
                }
                if (x.K == TK.Word && Funcs.Contains(x.T))
                {
                    int k = NextSig(t, i + 1, b);
                    if (k < b && t[k].IsOp("("))
                    {
                        int j = Match(t, k, b);
                        string f = Func(x.T.ToUpperInvariant(), t, Args(t, k + 1, j));
                        if (f != null) { el.Add(new Tok(TK.Raw, f)); i = j + 1; continue; }
                    }
                }
                // changes() counts only the rows changed by the last INSERT, UPDATE or DELETE,
                // while SQL Server's @@ROWCOUNT also counts the rows a SELECT returned.
                if (x.K == TK.Param && x.T.Equals("@@IDENTITY", StringComparison.OrdinalIgnoreCase)) x = new Tok(TK.Raw, "last_insert_rowid()");
                else if (x.K == TK.Param && x.T.Equals("@@ROWCOUNT", StringComparison.OrdinalIgnoreCase)) x = new Tok(TK.Raw, "changes()");
                else if (x.Is("CURRENT_TIMESTAMP")) x = new Tok(TK.Raw, Now);
                else if (x.Is("TRAN")) x = new Tok(TK.Word, "TRANSACTION");
                else if (x.Is("CLUSTERED") || x.Is("NONCLUSTERED")) { i++; continue; }
                else if ((x.Is("dbo") || x.T.Equals("[dbo]", StringComparison.OrdinalIgnoreCase)) && i + 1 < b && t[i + 1].IsOp("."))
                {
                    // dbo.t, [dbo].[t], db.dbo.t: keep only the table name
                    if (el.Count >= 2 && el[el.Count - 1].IsOp(".") && (el[el.Count - 2].K == TK.Word || el[el.Count - 2].K == TK.Ident))
                        el.RemoveRange(el.Count - 2, 2);
                    i += 2;
                    continue;
                }
                el.Add(x);
                i++;
            }

            string limit = null;
            for (int p = 0; p < el.Count; p++)
            {
                int q = NextSig(el, p + 1, el.Count);
                if (el[p].Is("SELECT"))
                {
                    if (q < el.Count && (el[q].Is("DISTINCT") || el[q].Is("ALL"))) q = NextSig(el, q + 1, el.Count);
                    if (q < el.Count && el[q].Is("TOP"))
                    {
                        // SELECT TOP n / TOP (n) / TOP @p  ->  ... LIMIT n at the end of this level
                        int r = NextSig(el, q + 1, el.Count);
                        if (r >= el.Count) throw new SqlError(102, "Incorrect syntax near 'TOP'.");
                        limit = el[r].T;
                        int e = r + 1;
                        if (e < el.Count && el[e].K == TK.Ws) e++;
                        el.RemoveRange(q, e - q);
                    }
                    SelectListAliases(el, q);
                }
                else if (el[p].Is("INSERT") && q < el.Count && !el[q].Is("INTO"))
                    el[p] = new Tok(TK.Word, el[p].T + " INTO");
                else if (el[p].Is("WITH") && q < el.Count && el[q].K == TK.Group && IsHintList(el[q].Inner))
                { el.RemoveRange(p, q - p + 1); p--; } // WITH (NOLOCK), WITH (PAD_INDEX = OFF, ...)
                else if (el[p].K == TK.Group && el[p].Inner.Trim().Equals("NOLOCK", StringComparison.OrdinalIgnoreCase))
                { el.RemoveAt(p); p--; }
                else if (el[p].K == TK.Group && el[p].Inner.Trim().Equals("MAX", StringComparison.OrdinalIgnoreCase))
                { el.RemoveAt(p); p--; } // nvarchar(max) -> nvarchar
                else if ((el[p].Is("ON") || el[p].Is("TEXTIMAGE_ON")) && q < el.Count && el[q].T.Equals("[PRIMARY]", StringComparison.OrdinalIgnoreCase))
                { el.RemoveRange(p, q - p + 1); p--; }
            }

            var sb = new StringBuilder();
            foreach (var e in el) sb.Append(e.T);
            if (limit != null)
            {
                string s = sb.ToString();
                string body = s.TrimEnd();
                return body + " LIMIT " + limit + s.Substring(body.Length);
            }
            return sb.ToString();
        }

        static bool IsHintList(string inner) =>
            inner.Split(',').All(p => Hints.Contains(p.Trim()) || Regex.IsMatch(p, @"^\s*\w+\s*=\s*\w+\s*$"));

        // "alias = expr" in a select list -> "expr AS alias"
        static void SelectListAliases(List<Tok> el, int start)
        {
            int itemStart = start;
            for (int i = start; i <= el.Count; i++)
            {
                bool end = i == el.Count || ListEnd.Contains(el[i].K == TK.Word ? el[i].T : "");
                if (!end && !el[i].IsOp(",")) continue;
                int f = NextSig(el, itemStart, i);
                int s = NextSig(el, f + 1, i);
                if (s < i && el[s].IsOp("=") && (el[f].K == TK.Ident || (el[f].K == TK.Word && !el[f].Is("CASE") && !el[f].Is("NOT"))))
                {
                    string expr = string.Concat(el.Skip(s + 1).Take(i - s - 1).Select(e => e.T));
                    string trail = expr.Substring(expr.TrimEnd().Length);
                    var alias = el[f].T;
                    el.RemoveRange(f, i - f);
                    el.Insert(f, new Tok(TK.Raw, expr.Trim() + " AS " + alias + trail));
                    i = f + 1;
                    if (i == el.Count) return;
                }
                if (end) return;
                itemStart = i + 1;
            }
        }

        static string Func(string name, List<Tok> t, List<(int a, int b)> args)
        {
            var a = args.Select(r => Range(t, r.a, r.b).Trim()).ToList();
            switch (name)
            {
                case "GETDATE":
                case "SYSDATETIME": return a.Count == 0 ? Now : null;
                case "GETUTCDATE": return a.Count == 0 ? "(strftime('%Y-%m-%d %H:%M:%f','now'))" : null;
                case "SCOPE_IDENTITY": return a.Count == 0 ? "last_insert_rowid()" : null;
                case "ISNULL": return "ifnull(" + string.Join(", ", a) + ")";
                case "LEN": return a.Count == 1 ? "length(rtrim(" + a[0] + "))" : null;
                // SQL Server accepts a third, start-position argument, but with three arguments no
                // rewrite is made and the call is left as written.
                case "CHARINDEX": return a.Count == 2 ? "instr(" + a[1] + ", " + a[0] + ")" : null;
                case "CONVERT": return a.Count >= 2 ? Convert(a[0], a[1], a.Count > 2 ? a[2] : null) : null;
                case "CAST":
                    {
                        if (args.Count != 1) return null;
                        int asAt = -1, depth = 0;
                        for (int i = args[0].a; i < args[0].b; i++)
                        {
                            if (t[i].IsOp("(")) depth++;
                            else if (t[i].IsOp(")")) depth--;
                            else if (depth == 0 && t[i].Is("AS")) asAt = i;
                        }
                        if (asAt < 0) return null;
                        return Convert(Range(t, asAt + 1, args[0].b).Trim(), Range(t, args[0].a, asAt).Trim(), null);
                    }
                case "DATEADD": return a.Count == 3 ? DateAdd(Part(a[0]), a[1], a[2]) : null;
                case "DATEDIFF": return a.Count == 3 ? DateDiff(Part(a[0]), a[1], a[2]) : null;
                case "DATEPART": return a.Count == 2 ? DatePart(Part(a[0]), a[1]) : null;
                case "YEAR": return a.Count == 1 ? DatePart("year", a[0]) : null;
                case "MONTH": return a.Count == 1 ? DatePart("month", a[0]) : null;
                case "DAY": return a.Count == 1 ? DatePart("day", a[0]) : null;
            }
            return null;
        }

        static string Part(string p)
        {
            switch (p.Trim('[', ']', ' ', '\'').ToLowerInvariant())
            {
                case "year": case "yy": case "yyyy": return "year";
                case "quarter": case "qq": case "q": return "quarter";
                case "month": case "mm": case "m": return "month";
                case "dayofyear": case "dy": case "y": return "dayofyear";
                case "day": case "dd": case "d": return "day";
                case "week": case "wk": case "ww": return "week";
                case "weekday": case "dw": case "w": return "weekday";
                case "hour": case "hh": return "hour";
                case "minute": case "mi": case "n": return "minute";
                case "second": case "ss": case "s": return "second";
                case "millisecond": case "ms": return "millisecond";
            }
            throw new SqlError(155, "'" + p + "' is not a recognized datepart option.");
        }

        static string DateAdd(string part, string n, string d)
        {
            string mod;
            switch (part)
            {
                // SQLite's month and year modifiers roll an overflowing day forward, so 2023-01-31
                // plus one month gives 2023-03-03. SQL Server clamps to the month's last day and
                // gives 2023-02-28.
                case "year": mod = "(" + n + ")||' years'"; break;
                case "quarter": mod = "((" + n + ")*3)||' months'"; break;
                case "month": mod = "(" + n + ")||' months'"; break;
                case "week": mod = "((" + n + ")*7)||' days'"; break;
                case "hour": mod = "(" + n + ")||' hours'"; break;
                case "minute": mod = "(" + n + ")||' minutes'"; break;
                case "second": mod = "(" + n + ")||' seconds'"; break;
                case "millisecond": mod = "((" + n + ")/1000.0)||' seconds'"; break;
                default: mod = "(" + n + ")||' days'"; break;
            }
            return "strftime('%Y-%m-%d %H:%M:%f', " + d + ", " + mod + ")";
        }

        static string DateDiff(string part, string a, string b)
        {
            string Y(string x) => "CAST(strftime('%Y', " + x + ") AS INTEGER)";
            string M(string x) => "CAST(strftime('%m', " + x + ") AS INTEGER)";
            string J(string fmt, string x) => "julianday(strftime('" + fmt + "', " + x + "))";
            switch (part)
            {
                case "year": return "(" + Y(b) + " - " + Y(a) + ")";
                case "quarter": return "((" + Y(b) + "*4 + (" + M(b) + "-1)/3) - (" + Y(a) + "*4 + (" + M(a) + "-1)/3))";
                case "month": return "((" + Y(b) + "*12 + " + M(b) + ") - (" + Y(a) + "*12 + " + M(a) + "))";
                // Weeks are whole days divided by 7, truncated, whereas SQL Server counts the week
                // boundaries crossed. From a Saturday to the next day this gives 0, while SQL
                // Server gives 1.
                case "week": return "CAST((" + J("%Y-%m-%d", b) + " - " + J("%Y-%m-%d", a) + ") / 7 AS INTEGER)";
                case "hour": return "CAST(round((" + J("%Y-%m-%d %H:00:00", b) + " - " + J("%Y-%m-%d %H:00:00", a) + ") * 24) AS INTEGER)";
                case "minute": return "CAST(round((" + J("%Y-%m-%d %H:%M:00", b) + " - " + J("%Y-%m-%d %H:%M:00", a) + ") * 1440) AS INTEGER)";
                case "second": return "CAST(round((" + J("%Y-%m-%d %H:%M:%S", b) + " - " + J("%Y-%m-%d %H:%M:%S", a) + ") * 86400) AS INTEGER)";
                case "millisecond": return "CAST(round((julianday(" + b + ") - julianday(" + a + ")) * 86400000) AS INTEGER)";
                default: return "CAST(round(" + J("%Y-%m-%d", b) + " - " + J("%Y-%m-%d", a) + ") AS INTEGER)";
            }
        }

        static string DatePart(string part, string d)
        {
            string f;
            switch (part)
            {
                case "year": f = "%Y"; break;
                case "month": f = "%m"; break;
                case "day": f = "%d"; break;
                case "dayofyear": f = "%j"; break;
                case "hour": f = "%H"; break;
                case "minute": f = "%M"; break;
                case "second": f = "%S"; break;
                case "weekday": return "(CAST(strftime('%w', " + d + ") AS INTEGER) + 1)";
                case "quarter": return "((CAST(strftime('%m', " + d + ") AS INTEGER) + 2) / 3)";
                // %W counts Monday-started weeks from the year's first Monday, so this can differ
                // from SQL Server's week, which starts at January 1 and turns on the DATEFIRST
                // day.
                case "week": return "(CAST(strftime('%W', " + d + ") AS INTEGER) + 1)";
                default: return "CAST(substr(strftime('%f', " + d + "), 4) AS INTEGER)";
            }
            return "CAST(strftime('" + f + "', " + d + ") AS INTEGER)";
        }

        // CONVERT(type, x[, style]) and CAST(x AS type). Datetimes are stored as 'yyyy-MM-dd HH:mm:ss.fff' text, so
        // CONVERT(VARCHAR(10), x, 120) is the first 10 characters of x.
        static string Convert(string type, string x, string style)
        {
            var m = Regex.Match(type, @"^\s*\[?(\w+)\]?\s*(?:\(\s*(\w+)\s*(?:,\s*\d+\s*)?\))?\s*$");
            if (!m.Success) return null;
            string b = m.Groups[1].Value.ToUpperInvariant();
            int? n = int.TryParse(m.Groups[2].Value, out int len) ? len : (int?)null;
            if (b.Contains("CHAR") || b.Contains("TEXT"))
            {
                switch (style?.Trim())
                {
                    case null: return n == null ? "CAST(" + x + " AS TEXT)" : "substr(CAST(" + x + " AS TEXT), 1, " + n + ")";
                    case "108": case "8": return "substr(" + x + ", 12, 8)";
                    case "112": return "replace(substr(" + x + ", 1, 10), '-', '')";
                    case "111": return "replace(substr(" + x + ", 1, 10), '-', '/')";
                    case "23": return "substr(" + x + ", 1, " + Math.Min(n ?? 10, 10) + ")";
                    case "120": case "20": return "substr(" + x + ", 1, " + Math.Min(n ?? 19, 19) + ")";
                    // Styles not listed, such as 103, only cut the stored text, where SQL Server
                    // reorders the date (dd/mm/yyyy for 103).
                    default: return "substr(" + x + ", 1, " + (n ?? 23) + ")";
                }
            }
            if (b == "DATE") return "substr(" + x + ", 1, 10)";
            // A string converted to a date or time type passes through unchanged, where SQL Server
            // parses it and raises an error on text it cannot read.
            if (b.Contains("DATE") || b == "TIME") return "(" + x + ")";
            // These casts follow SQLite. Non-numeric text gives 0 instead of SQL Server's
            // conversion error, and DECIMAL, NUMERIC and MONEY become binary floating point rather
            // than exact decimals.
            if (b.Contains("INT") || b == "BIT") return "CAST(" + x + " AS INTEGER)";
            if (b == "DECIMAL" || b == "NUMERIC" || b.Contains("MONEY") || b == "FLOAT" || b == "REAL") return "CAST(" + x + " AS REAL)";
            return "(" + x + ")";
        }

        // CREATE TABLE: IDENTITY(1,1) -> INTEGER PRIMARY KEY AUTOINCREMENT, text columns COLLATE NOCASE
        // (SQL Server's default collation ignores case), table options after the column list dropped.
        static string CreateTable(List<Tok> st)
        {
            int open = st.FindIndex(x => x.IsOp("("));
            if (open < 0) return Range(st, 0, st.Count).Trim();
            int close = Match(st, open, st.Count);
            var items = Args(st, open + 1, close);
            bool identity = items.Any(r => st.Skip(r.a).Take(r.b - r.a).Any(x => x.Is("IDENTITY")));
            var defs = new List<string>();
            foreach (var (a, b) in items)
            {
                var sig = st.Skip(a).Take(b - a).Where(x => x.Sig).ToList();
                if (sig.Count == 0) continue;
                var f = sig[0];
                if (f.Is("CONSTRAINT") || f.Is("PRIMARY") || f.Is("UNIQUE") || f.Is("CHECK") || f.Is("FOREIGN") || f.Is("INDEX"))
                {
                    if (!(identity && sig.Any(x => x.Is("PRIMARY")))) defs.Add(Range(st, a, b).Trim());
                    continue;
                }
                if (sig.Any(x => x.Is("IDENTITY"))) { defs.Add(f.T + " INTEGER PRIMARY KEY AUTOINCREMENT"); continue; }
                string def = Range(st, a, b).Trim();
                string type = sig.Count > 1 ? sig[1].T.ToUpperInvariant() : "";
                int col = sig.FindIndex(x => x.Is("COLLATE"));
                if (col > 0 && col + 1 < sig.Count)
                {
                    // SQLite's NOCASE folds only ASCII letters, so non-ASCII letters still compare
                    // by case, unlike under SQL Server's case-insensitive collations.
                    string nocase = sig[col + 1].T.ToUpperInvariant().Contains("_CS") || sig[col + 1].T.ToUpperInvariant().Contains("BIN") ? "BINARY" : "NOCASE";
                    def = Regex.Replace(def, @"COLLATE\s+\S+", "COLLATE " + nocase, RegexOptions.IgnoreCase);
                }
                else if (type.Contains("CHAR") || type.Contains("TEXT"))
                    def += " COLLATE NOCASE";
                defs.Add(def);
            }
            return Range(st, 0, open).Trim() + " (\n  " + string.Join(",\n  ", defs) + "\n)";
        }
    }
}
