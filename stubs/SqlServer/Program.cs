// Stand-in for Microsoft SQL Server, which cannot be installed here. It speaks SQL Server's wire protocol
// (TDS 7.4) to Mono's System.Data.SqlClient on 127.0.0.1 and keeps the data in SQLite: T-SQL is rewritten into
// SQLite's dialect (TSql.cs) and run there. What the client sends and needs back is recorded in
// /work/shared/docs/tds.md.
//
// Usage: dotnet SqlServer.dll [--port 1433] [--db FILE.sqlite] [--schema db/schema.sql] [--data db/data.sql]
// (environment: SQLSERVER_PORT, SQLSERVER_DB). The SQLite file is created from the schema and data files
// when it does not exist; delete it to start again from them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Data.Sqlite;
using SQLitePCL;

namespace SqlServerStub
{
    /// <summary>
    /// Answers SqlClient over TDS on the loopback address with data held in a SQLite file. Main
    /// builds that file from the T-SQL schema and data scripts when it is missing, records declared
    /// column types by column name, then starts one Session thread per accepted socket. A Session
    /// reads whole TDS messages and dispatches prelogin, login, SQL batches, sp_executesql calls
    /// and transaction requests; statements pass through TSql.Split and TSql.Rewrite and run on the
    /// session's own SQLite connection. Results are buffered, given column types from declared
    /// types or their values, and written as TDS tokens, and SQLite failures become SqlError with
    /// SQL Server error numbers.
    /// </summary>
    sealed class SqlError : Exception
    {
        public int Number; public byte Class;
        public SqlError(int number, string message, byte cls = 16) : base(message) { Number = number; Class = cls; }
    }

    static class Program
    {
        public static string DbPath;
        static readonly object SchemaLock = new object();
        static Dictionary<string, string> columnTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        static int Main(string[] args)
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            string root = FindRoot();
            int port = int.TryParse(Environment.GetEnvironmentVariable("SQLSERVER_PORT"), out int p) ? p : 1433;
            DbPath = Environment.GetEnvironmentVariable("SQLSERVER_DB") ?? Path.Combine(root, "stubs", "SqlServer", "data", "ssc.sqlite");
            string schema = Path.Combine(root, "db", "schema.sql"), data = Path.Combine(root, "db", "data.sql");
            for (int i = 0; i < args.Length; i++)
            {
                string v = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--port": port = int.Parse(v); i++; break;
                    case "--db": DbPath = v; i++; break;
                    case "--schema": schema = v; i++; break;
                    case "--data": data = v; i++; break;
                    default:
                        if (int.TryParse(args[i], out int ap)) { port = ap; break; }
                        Console.Error.WriteLine("usage: SqlServer [--port N] [--db FILE] [--schema FILE] [--data FILE]");
                        return 2;
                }
            }
            DbPath = Path.GetFullPath(DbPath);
            try { CreateDatabase(schema, data); }
            catch (Exception e) { Console.Error.WriteLine("SqlServer stand-in: " + e.Message); return 1; }
            using (var c = Open()) LoadSchema(c.Handle);

            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine($"SqlServer stand-in listening on 127.0.0.1:{port}, database {DbPath}");
            while (true)
            {
                var client = listener.AcceptTcpClient();
                new Thread(() => new Session(client).Run()) { IsBackground = true }.Start();
            }
        }

        // the repository root: the first folder above the program or the current folder that holds db/schema.sql
        static string FindRoot()
        {
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                    if (File.Exists(Path.Combine(d.FullName, "db", "schema.sql"))) return d.FullName;
            return Directory.GetCurrentDirectory();
        }

        public static SqliteConnection Open(string path = null)
        {
            var c = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path ?? DbPath, Pooling = false }.ToString());
            c.Open();
            raw.sqlite3_busy_timeout(c.Handle, 30000);
            return c;
        }

        static void CreateDatabase(string schema, string data)
        {
            if (File.Exists(DbPath)) return;
            Directory.CreateDirectory(Path.GetDirectoryName(DbPath));
            string tmp = DbPath + ".new";
            File.Delete(tmp);
            using (var c = Open(tmp))
            {
                Exec(c.Handle, "PRAGMA journal_mode=WAL");
                foreach (var file in new[] { schema, data })
                {
                    if (!File.Exists(file)) throw new Exception("missing " + file);
                    // GO on a line of its own separates batches
                    foreach (var batch in Regex.Split(File.ReadAllText(file), @"^\s*GO\s*;?\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                        foreach (var st in TSql.Split(TSql.Tokenize(batch)))
                        {
                            string sql = TSql.Rewrite(st);
                            if (sql == null) continue;
                            try { Exec(c.Handle, sql); }
                            catch (SqlError e) { throw new Exception($"{Path.GetFileName(file)}: {e.Message}\n{sql}"); }
                        }
                }
            }
            File.Move(tmp, DbPath);
            Console.WriteLine($"SqlServer stand-in: created {DbPath} from {schema} and {data}");
        }

        public static void Exec(sqlite3 db, string sql)
        {
            if (raw.sqlite3_exec(db, sql) != raw.SQLITE_OK) throw Error(db);
        }

        public static SqlError Error(sqlite3 db)
        {
            string m = raw.sqlite3_errmsg(db).utf8_to_string();
            int code = raw.sqlite3_extended_errcode(db);
            // The number is picked from the start of SQLite's message, as 'no such table' giving
            // 208, and anything unmatched gives 50000; the message text stays SQLite's, whereas
            // SQL Server sends its own text, such as 'Invalid object name'.
            int number =
                m.StartsWith("no such table") ? 208 :
                m.StartsWith("no such column") ? 207 :
                m.Contains("syntax error") ? 102 :
                m.StartsWith("UNIQUE constraint") ? 2627 :
                m.StartsWith("NOT NULL constraint") ? 515 :
                m.StartsWith("FOREIGN KEY constraint") || m.StartsWith("CHECK constraint") ? 547 :
                (code & 0xFF) == raw.SQLITE_BUSY ? 1205 : 50000;
            return new SqlError(number, m, (byte)(number == 1205 ? 13 : 16));
        }

        // declared type of every column of every table, by column name: the type of a result column that is an
        // expression with that name (SUM(x) AS x)
        public static void LoadSchema(sqlite3 db)
        {
            var map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var tables = new List<string>();
            Query(db, "SELECT name FROM sqlite_master WHERE type='table' ORDER BY name", r => tables.Add((string)r[0]));
            foreach (var t in tables)
                Query(db, "SELECT name, type FROM pragma_table_info('" + t.Replace("'", "''") + "')", r =>
                {
                    if (!map.ContainsKey((string)r[0])) map[(string)r[0]] = (string)r[1];
                });
            lock (SchemaLock) columnTypes = map;
        }

        public static string SchemaType(string column)
        {
            lock (SchemaLock) return columnTypes.TryGetValue(column, out var t) ? t : null;
        }

        static void Query(sqlite3 db, string sql, Action<object[]> row)
        {
            if (raw.sqlite3_prepare_v2(db, sql, out sqlite3_stmt st) != raw.SQLITE_OK) throw Error(db);
            using (st)
            {
                int rc;
                while ((rc = raw.sqlite3_step(st)) == raw.SQLITE_ROW)
                {
                    var v = new object[raw.sqlite3_column_count(st)];
                    for (int i = 0; i < v.Length; i++) v[i] = raw.sqlite3_column_text(st, i).utf8_to_string();
                    row(v);
                }
                if (rc != raw.SQLITE_DONE) throw Error(db);
            }
        }
    }

    enum Kind { Int, BigInt, SmallInt, TinyInt, Bit, Float, Real, Decimal, DateTime, NVarChar, NVarCharMax, Binary }

    sealed class Column { public string Name; public Kind Kind; public int Scale; }

    /// <summary>One client connection: TDS packets in, TDS tokens out, statements run on its own SQLite connection.</summary>
    sealed class Session
    {
        // Chinese_PRC_CI_AS (LCID 0x0804, code page 936), as the site's original database had (sql.md 1.2 row 26): the
        // client sends it back with every char parameter and encodes varchar/char/text values in GBK (936), so
        // Chinese text survives VarChar parameters. The collation ENVCHANGE at login is required by the client.
        static readonly byte[] Collation = { 0x04, 0x08, 0xD0, 0x00, 0x00 };
        static readonly Encoding VarcharEncoding = Encoding.GetEncoding(936);
        static readonly string[] DateFormats =
        {
            "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm", "yyyy-MM-dd",
            "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm",
        };

        readonly TcpClient client;
        readonly NetworkStream net;
        SqliteConnection conn;
        sqlite3 db;
        int packetSize = 4096;
        long txId;
        string database = "master";

        MemoryStream o = new MemoryStream();  // reply being built
        bool pending; int pStatus, pCmd; long pCount; byte pTok; // the last DONE, written once it is known whether more follows

        public Session(TcpClient c) { client = c; net = c.GetStream(); client.NoDelay = true; }

        public void Run()
        {
            try
            {
                conn = Program.Open();
                db = conn.Handle;
                while (true)
                {
                    var (type, status, msg) = ReadMessage();
                    if (msg == null) break;
                    // Attention is only read once the previous request has run and been answered,
                    // so it cancels nothing and just gets DONE with the attention bit, whereas SQL
                    // Server stops the running request.
                    if (type == 0x06) { Done(0xFD, 0x20, 0, 0); Send(); continue; } // attention: DONE(ATTN)
                    try
                    {
                        // Reset only rolls back an open transaction; the database name and any
                        // other session state stay as they were, whereas SQL Server resets them
                        // for a reused pooled connection.
                        if ((status & 0x08) != 0) ResetSession((status & 0x10) != 0); // RESETCONNECTION (pooled reuse)
                        Dispatch(type, msg);
                    }
                    catch (SqlError e) { o.SetLength(0); pending = false; ErrorToken(e); Done(0xFD, 0x02, 0, 0); Send(); }
                }
            }
            catch (IOException) { }
            catch (SocketException) { }
            catch (Exception e) { Console.Error.WriteLine("session: " + e); }
            finally
            {
                try { if (db != null && raw.sqlite3_get_autocommit(db) == 0) Program.Exec(db, "ROLLBACK"); } catch { }
                conn?.Dispose();
                client.Close();
            }
        }

        // ---- packets ----

        byte[] ReadExact(int n)
        {
            var b = new byte[n];
            for (int r = 0; r < n;)
            {
                int k = net.Read(b, r, n - r);
                if (k <= 0) return null;
                r += k;
            }
            return b;
        }

        // one whole message; an attention packet in the middle of a message drops the partial message
        (byte type, byte status, byte[] msg) ReadMessage()
        {
            var buf = new MemoryStream();
            byte type = 0, first = 0;
            bool started = false;
            while (true)
            {
                var h = ReadExact(8);
                if (h == null) return (0, 0, null);
                int len = (h[2] << 8) | h[3];
                var body = len > 8 ? ReadExact(len - 8) : new byte[0];
                if (body == null) return (0, 0, null);
                if (h[0] == 0x06) return (0x06, h[1], body);
                if (!started) { type = h[0]; first = h[1]; started = true; }
                buf.Write(body, 0, body.Length);
                if ((h[1] & 0x01) != 0)
                {
                    if ((h[1] & 0x02) != 0) { buf.SetLength(0); started = false; continue; } // IGNORE: discard
                    return (type, first, buf.ToArray());
                }
            }
        }

        void Send()
        {
            if (pending) FlushDone(false);
            var data = o.ToArray();
            o.SetLength(0);
            int max = packetSize - 8, id = 1, off = 0;
            do
            {
                int n = Math.Min(max, data.Length - off);
                bool last = off + n >= data.Length;
                var h = new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 51, (byte)id++, 0 };
                net.Write(h, 0, 8);
                net.Write(data, off, n);
                off += n;
            } while (off < data.Length);
            net.Flush();
        }

        // ---- token writing ----

        void U8(int v) => o.WriteByte((byte)v);
        void U16(int v) { o.WriteByte((byte)v); o.WriteByte((byte)(v >> 8)); }
        void I32(int v) => o.Write(BitConverter.GetBytes(v), 0, 4);
        void I64(long v) => o.Write(BitConverter.GetBytes(v), 0, 8);
        void Bytes(byte[] b) => o.Write(b, 0, b.Length);
        void BVarChar(string s) { U8(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
        void USVarChar(string s) { U16(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

        void EnvChange(int type, byte[] value) { U8(0xE3); U16(value.Length + 1); U8(type); Bytes(value); }

        static byte[] BVar(params string[] ss)
        {
            var m = new MemoryStream();
            foreach (var s in ss) { m.WriteByte((byte)s.Length); var b = Encoding.Unicode.GetBytes(s); m.Write(b, 0, b.Length); }
            return m.ToArray();
        }

        void Done(byte tok, int status, int cmd, long count)
        {
            if (pending) FlushDone(true);
            pending = true; pTok = tok; pStatus = status; pCmd = cmd; pCount = count;
        }

        void FlushDone(bool more)
        {
            pending = false;
            U8(pTok); U16(pStatus | (more ? 0x01 : 0)); U16(pCmd); I64(pCount);
        }

        void ErrorToken(SqlError e)
        {
            if (pending) FlushDone(true);
            var m = new MemoryStream();
            var tmp = o; o = m;
            I32(e.Number); U8(1); U8(e.Class); USVarChar(e.Message.Length > 4000 ? e.Message.Substring(0, 4000) : e.Message);
            BVarChar("SQLSERVER-STUB"); BVarChar(""); I32(1);
            o = tmp;
            U8(0xAA); U16((int)m.Length); Bytes(m.ToArray());
        }

        // ---- requests ----

        void Dispatch(byte type, byte[] msg)
        {
            switch (type)
            {
                case 0x12: PreLogin(); break;
                case 0x10: Login(msg); break;
                case 0x01: Batch(msg); break;
                case 0x03: Rpc(msg); break;
                case 0x0E: Transaction(msg); break;
                default: throw new SqlError(50000, "Unsupported TDS packet type 0x" + type.ToString("X2") + ".");
            }
        }

        void PreLogin()
        {
            // VERSION 16.0.1000, ENCRYPTION = NOT_SUP (never OFF/ON: the client would start TLS), INSTOPT, THREADID, MARS off
            Bytes(new byte[] { 0x00, 0x00, 0x1A, 0x00, 0x06, 0x01, 0x00, 0x20, 0x00, 0x01, 0x02, 0x00, 0x21, 0x00, 0x01,
                0x03, 0x00, 0x22, 0x00, 0x00, 0x04, 0x00, 0x22, 0x00, 0x01, 0xFF, 0x10, 0x00, 0x03, 0xE8, 0x00, 0x00, 0x02, 0x00, 0x00 });
            Send();
        }

        void Login(byte[] m)
        {
            // Login never checks the user name or password, and any database name asked for is
            // accepted and echoed back while all of them use the same SQLite file; SQL Server
            // would refuse a bad login or an unknown database.
            int size = BitConverter.ToInt32(m, 8);
            packetSize = size == 0 ? 4096 : Math.Max(512, Math.Min(32767, size));
            int dbOff = BitConverter.ToUInt16(m, 68), dbLen = BitConverter.ToUInt16(m, 70);
            string requested = Encoding.Unicode.GetString(m, dbOff, dbLen * 2);
            database = requested.Length > 0 ? requested : "master";
            EnvChange(1, BVar(database, "master"));
            EnvChange(7, new byte[] { 5 }.Concat(Collation).Concat(new byte[] { 0 }).ToArray());
            var ack = new MemoryStream();
            ack.WriteByte(1);
            ack.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 }, 0, 4);
            var name = BVar("Microsoft SQL Server");
            ack.Write(name, 0, name.Length);
            ack.Write(new byte[] { 16, 0, 0x03, 0xE8 }, 0, 4);
            U8(0xAD); U16((int)ack.Length); Bytes(ack.ToArray());
            EnvChange(4, BVar(packetSize.ToString(CultureInfo.InvariantCulture), "4096"));
            Done(0xFD, 0, 0, 0);
            Send();
        }

        void ResetSession(bool keepTransaction)
        {
            if (!keepTransaction && raw.sqlite3_get_autocommit(db) == 0) Program.Exec(db, "ROLLBACK");
        }

        static int SkipHeaders(byte[] m) => m.Length >= 4 ? BitConverter.ToInt32(m, 0) : 0;

        void Batch(byte[] m)
        {
            int off = SkipHeaders(m);
            Execute(Encoding.Unicode.GetString(m, off, m.Length - off), new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase), false);
        }

        void Transaction(byte[] m)
        {
            int off = SkipHeaders(m);
            int req = BitConverter.ToUInt16(m, off);
            switch (req)
            {
                case 5: // BEGIN
                    if (raw.sqlite3_get_autocommit(db) == 0) throw new SqlError(50000, "A transaction is already open on this connection.");
                    // BEGIN IMMEDIATE takes SQLite's write lock on the whole file at once, so
                    // transactions on other connections wait for it (up to the 30-second busy
                    // timeout, then error 1205) even when they touch other rows, unlike SQL
                    // Server's finer locks.
                    Program.Exec(db, "BEGIN IMMEDIATE");
                    txId++;
                    EnvChange(8, new byte[] { 8 }.Concat(BitConverter.GetBytes(txId)).Concat(new byte[] { 0 }).ToArray());
                    break;
                case 7: // COMMIT
                case 8: // ROLLBACK
                    // A ROLLBACK with no open transaction succeeds silently here, while SQL Server
                    // answers it with error 3903.
                    if (raw.sqlite3_get_autocommit(db) == 0) Program.Exec(db, req == 7 ? "COMMIT" : "ROLLBACK");
                    else if (req == 7) throw new SqlError(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
                    EnvChange(req == 7 ? 9 : 10, new byte[] { 0, 8 }.Concat(BitConverter.GetBytes(txId)).ToArray());
                    break;
                default: throw new SqlError(50000, "Unsupported transaction manager request " + req + ".");
            }
            Done(0xFD, 0, 0, 0);
            Send();
        }

        // RPC: sp_executesql(@stmt, @params, @p1, ...), the form SqlCommand uses for text with parameters
        void Rpc(byte[] m)
        {
            var r = new Reader(m, SkipHeaders(m));
            int nameLen = r.U16();
            // Only sp_executesql is served, by name or by procedure id 10; any other procedure or
            // id fails with 2812, whereas SQL Server runs the database's stored procedures.
            string proc = nameLen == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "#proc") : r.Str(nameLen * 2, Encoding.Unicode);
            if (!Regex.IsMatch(proc, @"^(\[?sys\]?\.)?\[?sp_executesql\]?$", RegexOptions.IgnoreCase))
                throw new SqlError(2812, "Could not find stored procedure '" + proc + "'.");
            r.U16(); // option flags
            var values = new List<(string name, object value)>();
            while (r.Pos < m.Length)
            {
                int b = r.U8();
                if (b == 0xFF || b == 0x80) break; // batch separator: not used by this client
                string name = r.Str(b * 2, Encoding.Unicode);
                r.U8(); // status
                values.Add((name, ReadValue(r)));
            }
            if (values.Count == 0 || !(values[0].value is string sql)) throw new SqlError(8144, "sp_executesql needs the statement as its first parameter.");
            var ps = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            // The declarations in the second parameter are skipped, so each value keeps the type
            // it was sent with instead of being converted to its declared type as SQL Server does.
            foreach (var v in values.Skip(2))
            {
                if (ps.ContainsKey(v.name)) throw new SqlError(134, "The variable name '" + v.name + "' has already been declared. Variable names must be unique within a query batch or stored procedure.");
                ps[v.name] = v.value;
            }
            Execute(sql, ps, true);
        }

        sealed class Reader
        {
            readonly byte[] b; public int Pos;
            public Reader(byte[] buf, int pos) { b = buf; Pos = pos; }
            public int U8() => b[Pos++];
            public int U16() { int v = BitConverter.ToUInt16(b, Pos); Pos += 2; return v; }
            public uint U32() { uint v = BitConverter.ToUInt32(b, Pos); Pos += 4; return v; }
            public ulong U64() { ulong v = BitConverter.ToUInt64(b, Pos); Pos += 8; return v; }
            public byte[] Take(int n) { var r = new byte[n]; Array.Copy(b, Pos, r, 0, n); Pos += n; return r; }
            public string Str(int bytes, Encoding e) { var s = e.GetString(b, Pos, bytes); Pos += bytes; return s; }
            public byte[] Plp()
            {
                ulong total = U64();
                if (total == ulong.MaxValue) return null;
                var m = new MemoryStream();
                for (uint n; (n = U32()) != 0;) m.Write(Take((int)n), 0, (int)n);
                return m.ToArray();
            }
        }

        static string DateText(DateTime d) => d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);

        static long LE(byte[] v, int off, int n) { long x = 0; for (int i = n - 1; i >= 0; i--) x = (x << 8) | v[off + i]; return x; }

        // a parameter value as SQLite will hold it: long, double, string (datetimes as 'yyyy-MM-dd HH:mm:ss.fff'), byte[] or null
        object ReadValue(Reader r)
        {
            int t = r.U8();
            switch (t)
            {
                case 0x1F: return null;
                case 0x30: return (long)r.U8();
                case 0x34: return (long)(short)r.U16();
                case 0x38: return (long)(int)r.U32();
                case 0x7F: return (long)r.U64();
                case 0x32: return (long)r.U8();
                case 0x3B: return (double)BitConverter.ToSingle(r.Take(4), 0);
                case 0x3E: return BitConverter.ToDouble(r.Take(8), 0);
                case 0x3C: case 0x7A: case 0x3D: case 0x3A: return Fixed(t, r.Take(t == 0x3C || t == 0x3D ? 8 : 4));
                case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24:
                    {
                        r.U8();
                        int len = r.U8();
                        if (len == 0) return null;
                        var v = r.Take(len);
                        switch (t)
                        {
                            case 0x26: return len == 1 ? v[0] : LE(v, 0, len) << (64 - 8 * len) >> (64 - 8 * len); // tinyint is unsigned; others sign-extend
                            case 0x68: return (long)(v[0] != 0 ? 1 : 0);
                            case 0x6D: return len == 4 ? BitConverter.ToSingle(v, 0) : BitConverter.ToDouble(v, 0);
                            case 0x24: return new Guid(v).ToString().ToUpperInvariant();
                            case 0x6E: return Fixed(len == 8 ? 0x3C : 0x7A, v);
                            default: return Fixed(len == 8 ? 0x3D : 0x3A, v);
                        }
                    }
                case 0x6A: case 0x6C:
                    {
                        r.U8(); r.U8(); int scale = r.U8();
                        int len = r.U8();
                        if (len == 0) return null;
                        var v = r.Take(len);
                        var mag = new BigInteger(v.Skip(1).Concat(new byte[] { 0 }).ToArray());
                        if (v[0] == 0) mag = -mag;
                        // Decimal and numeric parameters become doubles, so digits beyond a
                        // double's precision are lost where SQL Server keeps the exact value;
                        // scale 2 with magnitude 12345 gives 123.45.
                        return (double)mag / Math.Pow(10, scale);
                    }
                case 0x28:
                    {
                        int len = r.U8();
                        if (len == 0) return null;
                        var v = r.Take(len);
                        return new DateTime(1, 1, 1).AddDays(LE(v, 0, 3)).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                    }
                case 0x29: case 0x2A: case 0x2B:
                    {
                        int scale = r.U8();
                        int len = r.U8();
                        if (len == 0) return null;
                        var v = r.Take(len);
                        int tlen = t == 0x29 ? len : t == 0x2A ? len - 3 : len - 5;
                        var time = TimeSpan.FromTicks(LE(v, 0, tlen) * (long)Math.Pow(10, 7 - scale));
                        // Time and datetime2 values keep only milliseconds ('hh:mm:ss.fff' and
                        // DateText), and datetimeoffset's two offset bytes are dropped, whereas
                        // SQL Server keeps up to 100 ns and the offset.
                        if (t == 0x29) return time.ToString(@"hh\:mm\:ss\.fff");
                        return DateText(new DateTime(1, 1, 1).AddDays(LE(v, tlen, 3)).Add(time));
                    }
                case 0xA7: case 0xAF: case 0xE7: case 0xEF: case 0xA5: case 0xAD:
                    {
                        int max = r.U16();
                        bool chars = t != 0xA5 && t != 0xAD;
                        if (chars) r.Take(5);
                        byte[] v;
                        if (max == 0xFFFF) v = r.Plp();
                        else { int len = r.U16(); v = len == 0xFFFF ? null : r.Take(len); }
                        if (v == null) return null;
                        if (!chars) return v;
                        // Char parameters shaped like a slash date are rewritten, '1/31/2024 9:05'
                        // becoming '2024-01-31 09:05:00.000', while SQL Server stores a string
                        // parameter unchanged.
                        return NormalizeDate((t == 0xE7 || t == 0xEF ? Encoding.Unicode : VarcharEncoding).GetString(v));
                    }
                case 0x23: case 0x63: case 0x22:
                    {
                        r.U32();
                        if (t != 0x22) r.Take(5);
                        uint len = r.U32();
                        if (len == uint.MaxValue) return null;
                        var v = r.Take((int)len);
                        if (t == 0x22) return v;
                        return (t == 0x63 ? Encoding.Unicode : VarcharEncoding).GetString(v);
                    }
            }
            throw new SqlError(8016, "Parameter data type 0x" + t.ToString("X2") + " is not supported by the SQL Server stand-in.");
        }

        static object Fixed(int t, byte[] v)
        {
            switch (t)
            {
                case 0x3C: return (double)(((long)BitConverter.ToInt32(v, 0) << 32 | BitConverter.ToUInt32(v, 4)) / 10000m);
                case 0x7A: return (double)(BitConverter.ToInt32(v, 0) / 10000m);
                case 0x3D:
                    return DateText(new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(v, 0))
                        .AddMilliseconds(Math.Round(BitConverter.ToUInt32(v, 4) * 10 / 3.0)));
                default: return DateText(new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(v, 0)).AddMinutes(BitConverter.ToUInt16(v, 2)));
            }
        }

        // A date given as text in a culture's short format ('1/31/2024', '2024/1/31', with an optional time), as
        // DateTime.ToShortDateString() gives, is stored and compared in the 'yyyy-MM-dd HH:mm:ss.fff' form.
        static object NormalizeDate(string s)
        {
            if (s.Length < 8 || s.Length > 30 || s.IndexOf('/') < 0) return s;
            var m = Regex.Match(s, @"^(?:(\d{1,2})/(\d{1,2})/(\d{4})|(\d{4})/(\d{1,2})/(\d{1,2}))(?: (\d{1,2}):(\d{2})(?::(\d{2})(?:\.(\d{1,3}))?)?)?$");
            if (!m.Success) return s;
            int G(int i) => m.Groups[i].Success ? int.Parse(m.Groups[i].Value) : 0;
            try
            {
                var d = m.Groups[1].Success ? new DateTime(G(3), G(1), G(2)) : new DateTime(G(4), G(5), G(6));
                int ms = m.Groups[10].Success ? int.Parse(m.Groups[10].Value.PadRight(3, '0')) : 0;
                return DateText(d.Add(new TimeSpan(0, G(7), G(8), G(9), ms)));
            }
            catch (ArgumentOutOfRangeException) { return s; }
        }

        // ---- running statements ----

        void Execute(string text, Dictionary<string, object> ps, bool rpc)
        {
            // CommandBehavior.KeyInfo wraps the text in SET FMTONLY / NO_BROWSETABLE (no semicolon before the last SET)
            text = Regex.Replace(text, @"^\s*SET FMTONLY OFF;\s*SET NO_BROWSETABLE ON;", "", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"\s*SET NO_BROWSETABLE OFF;?\s*$", "", RegexOptions.IgnoreCase);
            byte done = rpc ? (byte)0xFF : (byte)0xFD;
            try
            {
                foreach (var st in TSql.Split(TSql.Tokenize(text)))
                {
                    string sql = TSql.Rewrite(st);
                    if (sql == null) continue;
                    try { Run(sql, ps, done); }
                    catch (SqlError e)
                    {
                        Console.Error.WriteLine($"SqlServer stand-in: error {e.Number}: {e.Message}\n  T-SQL: {string.Concat(st.Select(t => t.T)).Trim()}\n  SQLite: {sql}");
                        throw;
                    }
                }
            }
            catch (SqlError e)
            {
                ErrorToken(e);
                Done(done, 0x02, 0, 0);
            }
            if (rpc)
            {
                if (pending) FlushDone(true);
                U8(0x79); I32(0); // RETURNSTATUS
                Done(0xFE, 0, 0, 0);
            }
            else if (!pending) Done(0xFD, 0, 0, 0);
            Send();
        }

        void Run(string sql, Dictionary<string, object> ps, byte doneTok)
        {
            string rest = sql;
            while (!string.IsNullOrWhiteSpace(rest))
            {
                if (raw.sqlite3_prepare_v2(db, rest, out sqlite3_stmt st, out string tail) != raw.SQLITE_OK) throw Program.Error(db);
                string current = rest.Substring(0, rest.Length - tail.Length);
                rest = tail;
                if (st == null || st.IsInvalid) continue;
                using (st)
                {
                    for (int i = 1, n = raw.sqlite3_bind_parameter_count(st); i <= n; i++)
                    {
                        string name = raw.sqlite3_bind_parameter_name(st, i).utf8_to_string();
                        if (name == null || !ps.TryGetValue(name, out object v))
                            throw new SqlError(137, "Must declare the scalar variable \"" + name + "\".", 15);
                        switch (v)
                        {
                            case null: raw.sqlite3_bind_null(st, i); break;
                            case long l: raw.sqlite3_bind_int64(st, i, l); break;
                            case double d: raw.sqlite3_bind_double(st, i, d); break;
                            case byte[] b: raw.sqlite3_bind_blob(st, i, b); break;
                            default: raw.sqlite3_bind_text(st, i, (string)v); break;
                        }
                    }
                    int cols = raw.sqlite3_column_count(st);
                    int rc;
                    if (cols == 0)
                    {
                        rc = raw.sqlite3_step(st);
                        if (rc != raw.SQLITE_DONE && rc != raw.SQLITE_ROW) throw Program.Error(db);
                        string verb = Regex.Match(current, @"^\s*(\w+)").Groups[1].Value.ToUpperInvariant();
                        int cmd = verb == "INSERT" || verb == "REPLACE" ? 0xC3 : verb == "DELETE" ? 0xC4 : verb == "UPDATE" ? 0xC5 : 0;
                        if (cmd != 0) Done(doneTok, 0x10, cmd, raw.sqlite3_changes(db));
                        else Done(doneTok, 0, 0, 0);
                        if (verb == "CREATE" || verb == "ALTER" || verb == "DROP") Program.LoadSchema(db);
                        continue;
                    }
                    var names = new string[cols];
                    var decl = new string[cols];
                    for (int i = 0; i < cols; i++)
                    {
                        names[i] = raw.sqlite3_column_name(st, i).utf8_to_string() ?? "";
                        decl[i] = raw.sqlite3_column_decltype(st, i).utf8_to_string();
                    }
                    var rows = new List<object[]>();
                    while ((rc = raw.sqlite3_step(st)) == raw.SQLITE_ROW)
                    {
                        var row = new object[cols];
                        for (int i = 0; i < cols; i++)
                            switch (raw.sqlite3_column_type(st, i))
                            {
                                case raw.SQLITE_INTEGER: row[i] = raw.sqlite3_column_int64(st, i); break;
                                case raw.SQLITE_FLOAT: row[i] = raw.sqlite3_column_double(st, i); break;
                                case raw.SQLITE_TEXT: row[i] = raw.sqlite3_column_text(st, i).utf8_to_string(); break;
                                case raw.SQLITE_BLOB: row[i] = raw.sqlite3_column_blob(st, i).ToArray(); break;
                                default: row[i] = null; break;
                            }
                        rows.Add(row);
                    }
                    if (rc != raw.SQLITE_DONE) throw Program.Error(db);
                    // Every row is read into memory before any is written, whereas SQL Server
                    // streams rows as they are produced.
                    WriteResult(names, decl, rows);
                    Done(doneTok, 0x10, 0xC1, rows.Count);
                }
            }
        }

        // ---- result sets ----

        void WriteResult(string[] names, string[] decl, List<object[]> rows)
        {
            if (pending) FlushDone(true);
            var cols = new Column[names.Length];
            for (int i = 0; i < cols.Length; i++)
            {
                var values = rows.Select(r => r[i]).ToList();
                // unnamed expressions (COUNT(*), 1, last_insert_rowid()) have no name, as on SQL Server
                string name = Regex.IsMatch(names[i], @"[()*+\-/'""=<>,]|^\d") ? "" : names[i];
                // The type sent comes from the declared type, then a table column of the same
                // name, then the values, so the same query can report different types on different
                // data (an expression column of only NULLs or whole numbers comes out int); SQL
                // Server's types depend on the query alone.
                cols[i] = TypeOf(decl[i], values, false) ?? TypeOf(Program.SchemaType(name), values, true) ?? FromValues(values);
                cols[i].Name = name;
            }
            U8(0x81); U16(cols.Length);
            foreach (var c in cols)
            {
                I32(0); U16(0x0009);
                switch (c.Kind)
                {
                    case Kind.Int: U8(0x26); U8(4); break;
                    case Kind.BigInt: U8(0x26); U8(8); break;
                    case Kind.SmallInt: U8(0x26); U8(2); break;
                    case Kind.TinyInt: U8(0x26); U8(1); break;
                    case Kind.Bit: U8(0x68); U8(1); break;
                    case Kind.Float: U8(0x6D); U8(8); break;
                    case Kind.Real: U8(0x6D); U8(4); break;
                    // Decimals are always described with precision 38 and the scale found, where
                    // SQL Server reports the column's own precision.
                    case Kind.Decimal: U8(0x6A); U8(17); U8(38); U8(c.Scale); break;
                    case Kind.DateTime: U8(0x6F); U8(8); break;
                    case Kind.NVarChar: U8(0xE7); U16(8000); Bytes(Collation); break;
                    case Kind.NVarCharMax: U8(0xE7); U16(0xFFFF); Bytes(Collation); break;
                    // Binary is always described as varbinary(max), and text as nvarchar(4000) or
                    // nvarchar(max), whatever length the column was declared with, unlike SQL
                    // Server, which reports declared lengths.
                    case Kind.Binary: U8(0xA5); U16(0xFFFF); break;
                }
                BVarChar(c.Name.Length > 128 ? c.Name.Substring(0, 128) : c.Name);
            }
            foreach (var row in rows)
            {
                U8(0xD1);
                for (int i = 0; i < cols.Length; i++) WriteValue(cols[i], row[i]);
            }
        }

        static Column Col(Kind k, int scale = 0) => new Column { Kind = k, Scale = scale };

        // the column type for a declared SQL type, if every value converts to it; strict = the type was found by the
        // column's name only (an expression), so the values must also be of the type's natural SQLite kind
        static Column TypeOf(string declared, List<object> values, bool strict)
        {
            if (string.IsNullOrEmpty(declared)) return null;
            string d = declared.Replace("[", "").Replace("]", "").ToUpperInvariant();
            Column c;
            if (d.StartsWith("BIGINT")) c = Col(Kind.BigInt);
            else if (d.StartsWith("SMALLINT")) c = Col(Kind.SmallInt);
            else if (d.StartsWith("TINYINT")) c = Col(Kind.TinyInt);
            else if (d.Contains("INT")) c = Col(Kind.Int);
            else if (d.StartsWith("BIT")) c = Col(Kind.Bit);
            else if (d.StartsWith("REAL")) c = Col(Kind.Real);
            else if (d.StartsWith("FLOAT") || d.StartsWith("DOUBLE")) c = Col(Kind.Float);
            else if (d.StartsWith("DEC") || d.StartsWith("NUMERIC") || d.Contains("MONEY"))
            {
                var m = Regex.Match(d, @"\(\s*\d+\s*,\s*(\d+)\s*\)");
                c = Col(Kind.Decimal, m.Success ? int.Parse(m.Groups[1].Value) : d.Contains("MONEY") ? 4 : 0);
            }
            else if (d.Contains("DATE") || d == "TIME") c = Col(Kind.DateTime);
            else if (d.Contains("CHAR") || d.Contains("TEXT") || d.Contains("CLOB") || d.StartsWith("UNIQUEIDENTIFIER")) c = Col(Kind.NVarChar);
            else if (d.Contains("BINARY") || d.Contains("BLOB") || d.StartsWith("IMAGE")) c = Col(Kind.Binary);
            else return null;
            foreach (var v in values)
            {
                if (v == null) continue;
                if (strict)
                {
                    bool natural = c.Kind == Kind.NVarChar ? v is string :
                        c.Kind == Kind.DateTime ? v is string s && s.Length >= 19 :
                        c.Kind == Kind.Binary ? v is byte[] :
                        c.Kind == Kind.Decimal || c.Kind == Kind.Float || c.Kind == Kind.Real ? v is long || v is double :
                        v is long;
                    if (!natural) return null;
                }
                if (Convert(c, v) == null) return null;
            }
            if (c.Kind == Kind.NVarChar && values.Any(v => v != null && ((string)Convert(c, v)).Length > 4000)) c.Kind = Kind.NVarCharMax;
            if (c.Kind == Kind.Int && values.Any(v => v is long l && (l > int.MaxValue || l < int.MinValue))) c.Kind = Kind.BigInt;
            return c;
        }

        // no declared type: integers are int (bigint if large), other numbers decimal, full datetimes datetime, text nvarchar
        static Column FromValues(List<object> values)
        {
            var vs = values.Where(v => v != null).ToList();
            if (vs.All(v => v is long)) return TypeOf("INT", values, false);
            if (vs.All(v => v is long || v is double))
            {
                int scale = 0;
                foreach (var v in vs)
                {
                    var dec = Convert(Col(Kind.Decimal, 28), v) as decimal?;
                    if (dec == null) return Col(Kind.Float);
                    scale = Math.Max(scale, (decimal.GetBits(dec.Value / 1.000000000000000000000000000000000m)[3] >> 16) & 0xFF);
                }
                return Col(Kind.Decimal, Math.Min(scale, 18));
            }
            if (vs.All(v => v is string s && s.Length >= 19 && Convert(Col(Kind.DateTime), s) != null)) return Col(Kind.DateTime);
            if (vs.All(v => v is byte[])) return Col(Kind.Binary);
            return TypeOf("NVARCHAR", values, false);
        }

        // a SQLite value as the column's .NET value, or null when it does not convert
        static object Convert(Column c, object v)
        {
            var inv = CultureInfo.InvariantCulture;
            try
            {
                switch (c.Kind)
                {
                    case Kind.Int: case Kind.BigInt: case Kind.SmallInt: case Kind.TinyInt:
                        {
                            long l = v is long x ? x : v is double d && d == Math.Floor(d) ? (long)d : v is string s ? long.Parse(s.Trim(), inv) : throw new FormatException();
                            if (c.Kind == Kind.SmallInt && (l < short.MinValue || l > short.MaxValue)) return null;
                            if (c.Kind == Kind.TinyInt && (l < 0 || l > 255)) return null;
                            return l;
                        }
                    case Kind.Bit:
                        if (v is long b) return b != 0;
                        if (v is double f) return f != 0;
                        var t = ((string)v).Trim();
                        return t == "1" || t.Equals("true", StringComparison.OrdinalIgnoreCase) ? true :
                            t == "0" || t.Equals("false", StringComparison.OrdinalIgnoreCase) ? (object)false : null;
                    case Kind.Float: case Kind.Real:
                        return v is long i ? i : v is double dd ? dd : double.Parse((string)v, NumberStyles.Float, inv);
                    case Kind.Decimal:
                        {
                            decimal m = v is long i2 ? i2 : v is double d2 ? (decimal)d2 : decimal.Parse((string)v, NumberStyles.Float, inv);
                            return Math.Round(m, c.Scale, MidpointRounding.AwayFromZero);
                        }
                    case Kind.DateTime:
                        return v is string ds && DateTime.TryParseExact(ds.Trim(), DateFormats, inv, DateTimeStyles.None, out var dt)
                            && dt.Year >= 1753 ? dt : (object)null;
                    case Kind.Binary:
                        return v is byte[] ? v : Encoding.UTF8.GetBytes(System.Convert.ToString(v, inv));
                    default:
                        return v is string ? v : v is double d3 ? d3.ToString("R", inv) : v is byte[] bb ? Encoding.UTF8.GetString(bb) : System.Convert.ToString(v, inv);
                }
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is InvalidCastException) { return null; }
        }

        void WriteValue(Column c, object raw)
        {
            object v = raw == null ? null : Convert(c, raw);
            switch (c.Kind)
            {
                case Kind.Int: case Kind.BigInt: case Kind.SmallInt: case Kind.TinyInt:
                    {
                        int n = c.Kind == Kind.Int ? 4 : c.Kind == Kind.BigInt ? 8 : c.Kind == Kind.SmallInt ? 2 : 1;
                        if (v == null) { U8(0); break; }
                        U8(n); o.Write(BitConverter.GetBytes((long)v), 0, n);
                        break;
                    }
                case Kind.Bit: if (v == null) U8(0); else { U8(1); U8((bool)v ? 1 : 0); } break;
                case Kind.Float: if (v == null) U8(0); else { U8(8); Bytes(BitConverter.GetBytes(System.Convert.ToDouble(v))); } break;
                case Kind.Real: if (v == null) U8(0); else { U8(4); Bytes(BitConverter.GetBytes(System.Convert.ToSingle(v))); } break;
                case Kind.Decimal:
                    {
                        if (v == null) { U8(0); break; }
                        decimal m = (decimal)v;
                        var digits = Math.Abs(m).ToString("F" + c.Scale, CultureInfo.InvariantCulture).Replace(".", "");
                        var mag = BigInteger.Parse(digits).ToByteArray();
                        var b = new byte[16];
                        Array.Copy(mag, b, Math.Min(16, mag.Length));
                        U8(17); U8(m < 0 ? 0 : 1); Bytes(b);
                        break;
                    }
                case Kind.DateTime:
                    {
                        if (v == null) { U8(0); break; }
                        var d = (DateTime)v;
                        int days = (int)(d.Date - new DateTime(1900, 1, 1)).TotalDays;
                        long ticks = (long)Math.Round(d.TimeOfDay.Ticks / 10000.0 * 0.3);
                        if (ticks >= 300L * 86400) { days++; ticks = 0; }
                        U8(8); I32(days); I32((int)ticks);
                        break;
                    }
                case Kind.NVarChar:
                    if (v == null) U16(0xFFFF);
                    else { var b = Encoding.Unicode.GetBytes((string)v); U16(b.Length); Bytes(b); }
                    break;
                case Kind.NVarCharMax:
                case Kind.Binary:
                    {
                        if (v == null) { I64(-1); break; }
                        var b = v as byte[] ?? Encoding.Unicode.GetBytes((string)v);
                        I64(b.Length);
                        for (int off = 0; off < b.Length; off += 8000)
                        {
                            int n = Math.Min(8000, b.Length - off);
                            I32(n); o.Write(b, off, n);
                        }
                        I32(0);
                        break;
                    }
            }
        }
    }
}
