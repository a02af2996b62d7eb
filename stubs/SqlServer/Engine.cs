// Stands in for Microsoft SQL Server: runs T-SQL batches of one session on the SQLite file.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using SQLitePCL;

namespace SqlServerStandIn
{
    /// <summary>A SQL Server error: the client gets it as an ERROR token and throws SqlException.</summary>
    public sealed class SqlError : Exception
    {
        public readonly int Number;

        public SqlError(int number, string message) : base(message) => Number = number;
    }

    /// <summary>What one statement gives back: a result set, a row count (-1 for none) or a transaction change (Env 8/9/10).</summary>
    public sealed class StmtResult
    {
        public List<Column> Columns;
        public List<object[]> Rows;
        public long Count = -1;
        public byte Env;
    }

    public sealed class BulkTarget
    {
        public string Table;
        public bool KeepIdentity, KeepNulls;
    }

    sealed class ColDef
    {
        public string Name, Sql;
        public bool Identity, HasDefault, CallsFunction, WithValues, Nullable = true;
        public long Seed = 1;
    }

    sealed class ReturnSignal : Exception { }

    public sealed class Engine : IDisposable
    {
        public static readonly string Version = "Microsoft SQL Server 2019 (RTM) - 15.0.2000.5 (X64) - stand-in on SQLite " + raw.sqlite3_libversion().utf8_to_string();
        public static readonly ConcurrentDictionary<string, string> Databases = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        readonly SqliteConnection conn;
        readonly sqlite3 db;
        public readonly int Spid;
        public string Database;
        public int TranCount;
        public bool NoCount, FmtOnly;
        public Dictionary<string, object> Vars = new Dictionary<string, object>();
        public BulkTarget PendingBulk;
        List<StmtResult> output = new List<StmtResult>();

        public Engine(string path, string database, int spid)
        {
            conn = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString());
            conn.Open();
            db = conn.Handle;
            Database = database;
            Spid = spid;
            // A session waiting on another session's lock gives up after 30 seconds with error
            // 50000 (the SQLite "locked" message is not mapped below), unlike SQL Server, whose
            // default lock timeout waits without limit.
            raw.sqlite3_busy_timeout(db, 30000);
            RegisterFunctions();
            Exec("PRAGMA foreign_keys = ON");
            Exec("CREATE TABLE IF NOT EXISTS _sqlsrv_meta (kind TEXT, name TEXT COLLATE NOCASE, table_name TEXT COLLATE NOCASE, value TEXT)");
        }

        public void Dispose() => conn.Dispose();

        // ---------------------------------------------------------------- batches and control flow

        /// <summary>Runs a batch with its parameters (names with @, lower-case); results go to the given list.</summary>
        public void Execute(string sql, Dictionary<string, object> parameters, List<StmtResult> results)
        {
            var saved = (Vars, output);
            Vars = parameters ?? new Dictionary<string, object>();
            output = results;
            try
            {
                foreach (var s in new Parser(Tok.Tokenize(sql)).ParseAll()) { Run(s); }
            }
            catch (ReturnSignal) { }
            finally { (Vars, output) = saved; }
        }

        void Run(Stmt s)
        {
            if (s.Block != null) { s.Block.ForEach(Run); }
            else if (s.Cond != null)
            {
                var rw = new Rewriter(this, s.Cond);
                if (Conv.ToLong(Sql("SELECT CASE WHEN " + rw.All() + " THEN 1 ELSE 0 END").Rows[0][0]) == 1) { Run(s.Then); }
                else if (s.Else != null) { Run(s.Else); }
            }
            else { RunSimple(s.Tokens); }
        }

        void RunSimple(List<Tok> t)
        {
            string w0 = t[0].Upper, w1 = t.Count > 1 ? t[1].Upper : "";
            switch (w0)
            {
                case "DECLARE":
                    foreach (var (a, b) in Rewriter.Split(t, 1, t.Count))
                    {
                        int eq = Rewriter.Find(t, a, b, x => x.IsOp("="));
                        // Table variables and cursors end the batch with error 50000 here, though
                        // SQL Server supports both.
                        if (t[a + 1].Is("TABLE") || t[a + 1].Is("CURSOR")) { throw new SqlError(50000, "DECLARE " + t[a + 1].Text + " is not supported by the stand-in."); }
                        // The declared type is ignored: the variable keeps whatever value SQLite
                        // returns for the expression, so DECLARE @n int = '5' holds text, where
                        // SQL Server converts to the declared type.
                        Vars[t[a].Text] = eq < b ? Eval(t, eq + 1, b) : null;
                    }
                    return;
                // Other SET options, DATEFIRST, LANGUAGE, DATEFORMAT and LOCK_TIMEOUT among them,
                // are accepted and have no effect.
                case "SET":
                    if (t[1].Kind == K.Var) { Vars[t[1].Text] = Eval(t, 3, t.Count); }
                    else if (w1 == "NOCOUNT" || w1 == "FMTONLY")
                    {
                        bool on = t[2].Is("ON");
                        if (w1 == "NOCOUNT") { NoCount = on; } else { FmtOnly = on; }
                    }
                    return;   // IDENTITY_INSERT, ANSI_*, XACT_ABORT, TRANSACTION ISOLATION LEVEL...: nothing to do on SQLite
                case "EXEC": case "EXECUTE": Exec(t); return;
                case "BEGIN": Begin(); return;
                case "COMMIT": Commit(); return;
                case "ROLLBACK": Rollback(); return;
                // SAVE TRANSACTION makes no savepoint, PRINT sends no message, USE keeps the
                // session's database and WAITFOR returns at once, while SQL Server does each of
                // these.
                case "SAVE": case "PRINT": case "USE": case "WAITFOR":
                    return;
                case "RETURN":
                    throw new ReturnSignal();
                // Every RAISERROR and THROW ends the batch as error 50000 carrying the first
                // string literal unformatted, whereas SQL Server treats RAISERROR of severity 10
                // or less as an informational message and gives THROW its own error number.
                case "RAISERROR": case "THROW":
                    var msg = t.FirstOrDefault(x => x.Kind == K.Str);
                    throw new SqlError(50000, msg?.Text ?? "User error");
                case "WHILE":
                    throw new SqlError(50000, "WHILE is not supported by the stand-in.");
                case "MERGE": Merge(t); return;
                // As a DELETE, this leaves an identity counter that SQLite keeps (seed 1) where it
                // was, while SQL Server's TRUNCATE restarts it at the seed.
                case "TRUNCATE":
                    int ti = 2;
                    Query(new List<Tok> { new Tok(K.Word, "DELETE"), new Tok(K.Word, "FROM"), new Tok(K.Name, ObjectName(t, ref ti)) }, true);
                    return;
                case "INSERT": Insert(t); return;
                case "ALTER":
                    if (w1 == "TABLE") { AlterTable(t); }
                    return;
                case "CREATE":
                    if (w1 == "TABLE") { CreateTable(t); }
                    else if (w1 == "TRIGGER") { CreateTrigger(t); }
                    else if (w1 is "INDEX" or "UNIQUE" or "CLUSTERED" or "NONCLUSTERED") { CreateIndex(t); }
                    else if (w1 == "VIEW") { Query(t, false); }
                    else if (w1 is "PROCEDURE" or "PROC" or "FUNCTION") { throw new SqlError(50000, "CREATE " + w1 + " is not supported by the stand-in."); }
                    return;   // CREATE SCHEMA, DATABASE, STATISTICS: nothing to do
                case "DROP":
                    if (w1 == "TABLE")
                    {
                        int di = t.Count - 1;
                        Exec("DELETE FROM _sqlsrv_meta WHERE table_name = @t OR (kind = 'SEED' AND name = @t)", Args("@t", t[di].Text));
                    }
                    Query(t, false);
                    return;
                case "SELECT" when t.Count > 2 && t[1].Kind == K.Var && t[2].IsOp("="): SelectAssign(t); return;
                default:
                    Query(t, w0 is "UPDATE" or "DELETE" or "WITH");
                    return;
            }
        }

        /// <summary>SELECT @a = x, @b = y [FROM ...]: the variables take the values of the last row.</summary>
        void SelectAssign(List<Tok> t)
        {
            int end = Rewriter.Find(t, 1, t.Count, x => x.Is("FROM") || x.Is("WHERE") || x.Is("GROUP") || x.Is("ORDER") || x.Is("HAVING") || x.Is("UNION"));
            var items = Rewriter.Split(t, 1, end);
            var q = new List<Tok> { t[0] };
            foreach (var (a, b) in items)
            {
                if (q.Count > 1) { q.Add(new Tok(K.Op, ",")); }
                q.AddRange(t.GetRange(a + 2, b - a - 2));
            }
            q.AddRange(t.Skip(end));
            var r = Sql(new Rewriter(this, q).All());
            if (r.Rows.Count > 0)
            {
                for (int k = 0; k < items.Count; k++) { Vars[t[items[k].Item1].Text] = r.Rows[^1][k]; }
            }
        }

        object Eval(List<Tok> t, int from, int to)
        {
            var r = Sql("SELECT " + new Rewriter(this, t.GetRange(from, to - from)).All());
            return r.Rows.Count > 0 ? r.Rows[0][0] : null;
        }

        /// <summary>Rewrites and runs one DML/SELECT statement and adds its result to the output.</summary>
        StmtResult Query(List<Tok> t, bool dml, bool add = true)
        {
            var rw = new Rewriter(this, t);
            string sql = rw.All();
            if (rw.Returning != null)
            {
                int i = 1;
                if (t[i].Is("INTO") || t[i].Is("FROM")) { i++; }
                var info = TableInfo(ObjectName(t, ref i));
                foreach (string r in rw.Returning.Split(','))
                {
                    var c = info.FirstOrDefault(x => x.Name.Equals(r.Trim().Trim('[', ']', ' '), StringComparison.OrdinalIgnoreCase));
                    if (c.Name != null) { rw.Hints[c.Name] = c.Type; }
                }
            }
            var res = Sql(sql, dml, rw.Hints, null, FmtOnly);
            if (add) { output?.Add(res); }
            return res;
        }

        static string ObjectName(List<Tok> t, ref int i)
        {
            string name = t[i++].Text;
            while (i < t.Count && t[i].IsOp("."))
            {
                i++;
                if (i < t.Count && t[i].IsName) { name = t[i++].Text; }
            }
            return name;
        }

        // ---------------------------------------------------------------- EXEC, MERGE, INSERT, transactions

        void Exec(List<Tok> t)
        {
            if (t[1].IsOp("("))
            {
                int c = Rewriter.Match(t, 1);
                Execute(Conv.ToText(Eval(t, 2, c)), null, output);
                return;
            }
            int i = 1;
            // In EXEC @rc = proc the return-status variable is skipped and never assigned, unlike
            // SQL Server.
            if (t[i].Kind == K.Var && i + 1 < t.Count && t[i + 1].IsOp("=")) { i += 2; }
            while (t[i].IsOp(".")) { i++; }
            string proc = ObjectName(t, ref i).ToLowerInvariant();
            var args = new List<(string Name, object Value)>();
            foreach (var (a, b) in Rewriter.Split(t, i, t.Count))
            {
                bool named = t[a].Kind == K.Var && a + 1 < b && t[a + 1].IsOp("=");
                // OUTPUT and OUT are dropped, so output values are never written back to the
                // caller's variables as SQL Server does.
                int end = t[b - 1].Is("OUTPUT") || t[b - 1].Is("OUT") ? b - 1 : b;
                args.Add((named ? t[a].Text : null, Eval(t, named ? a + 2 : a, end)));
            }
            ExecProc(proc, args);
        }

        /// <summary>A stored procedure called by RPC.</summary>
        public void Call(string proc, List<(string Name, object Value)> args, List<StmtResult> results)
        {
            var saved = output;
            output = results;
            try
            {
                ExecProc(proc, args);
            }
            finally { output = saved; }
        }

        void ExecProc(string proc, List<(string Name, object Value)> args)
        {
            switch (proc)
            {
                case "sp_executesql":
                    // The parameter definition string is ignored, so values keep their passed
                    // types, and parameters passed by position are dropped, though SQL Server
                    // accepts them.
                    var prms = args.Skip(2).Where(a => a.Name != null).ToDictionary(a => a.Name.ToLowerInvariant(), a => a.Value);
                    Execute(Conv.ToText(args[0].Value), prms, output);
                    return;
                case "sp_tablecollations_100": case "sp_tablecollations_90": case "sp_tablecollations":
                    string table = Regex.Replace(Conv.ToText(args[0].Value), @"^(\[?\w+\]?\.)*", "").Trim('[', ']');
                    var cols = new List<Column> { new("colid", new SqlType("int")), new("name", new SqlType("nvarchar", 128)), new("tds_collation", new SqlType("varbinary", 5)), new("collation_name", new SqlType("nvarchar", 128)) };
                    var rows = TableInfo(table).Select((c, k) =>
                    {
                        bool text = SqlType.Parse(c.Type)?.IsText == true;
                        return new object[] { (long)k + 1, c.Name, text ? TdsWriter.Collation : null, text ? "SQL_Latin1_General_CP1_CI_AS" : null };
                    }).ToList();
                    output.Add(new StmtResult { Columns = cols, Rows = rows, Count = rows.Count });
                    return;
                // Any other procedure, system procedures included, gives error 2812 here.
                default:
                    throw new SqlError(2812, "Could not find stored procedure '" + proc + "'.");
            }
        }

        /// <summary>MERGE ... USING ... ON ... WHEN MATCHED THEN UPDATE/DELETE, WHEN NOT MATCHED THEN INSERT, run as UPDATE ... FROM then INSERT ... WHERE NOT EXISTS.</summary>
        void Merge(List<Tok> t)
        {
            var rw = new Rewriter(this, t);
            int i = t[1].Is("INTO") ? 2 : 1;
            string target = ObjectName(t, ref i), talias = target, salias, source;
            if (t[i].Is("AS")) { i++; }
            if (!t[i].Is("USING")) { talias = t[i++].Text; }
            i++;
            if (t[i].IsOp("("))
            {
                int c = Rewriter.Match(t, i);
                source = "(" + rw.Emit(i + 1, c) + ")";
                i = c + 1;
            }
            else { source = "[" + ObjectName(t, ref i) + "]"; }
            if (t[i].Is("AS")) { i++; }
            salias = t[i].Is("ON") ? source.Trim('[', ']') : t[i++].Text;
            int when = Rewriter.Find(t, i + 1, t.Count, x => x.Is("WHEN"));
            string on = rw.Emit(i + 1, when);
            long count = 0;
            string T = "[" + target + "] AS [" + talias + "]", S = source + " AS [" + salias + "]";
            var updates = new List<string>();
            var inserts = new List<string>();
            while (when < t.Count)
            {
                int next = Rewriter.Find(t, when + 1, t.Count, x => x.Is("WHEN"));
                int then = Rewriter.Find(t, when, next, x => x.Is("THEN"));
                bool matched = t[when + 1].Is("MATCHED");
                int and = Rewriter.Find(t, when, then, x => x.Is("AND"));
                string extra = and < then ? " AND (" + rw.Emit(and + 1, then) + ")" : "";
                var action = t[then + 1];
                // Each WHEN MATCHED clause becomes its own statement, so a row meeting two
                // clauses' conditions is acted on by both, while SQL Server applies only the first
                // clause that matches.
                if (matched && action.Is("UPDATE"))
                {
                    var sets = Rewriter.Split(t, then + 3, next).Select(r =>
                    {
                        int eq = Rewriter.Find(t, r.Item1, r.Item2, x => x.IsOp("="));
                        return t[eq - 1].Sql + " = " + rw.Emit(eq + 1, r.Item2);
                    });
                    updates.Add("UPDATE " + T + " SET " + string.Join(", ", sets) + " FROM " + S + " WHERE " + on + extra);
                }
                else if (matched && action.Is("DELETE")) { updates.Add("DELETE FROM " + T + " WHERE EXISTS (SELECT 1 FROM " + S + " WHERE " + on + extra + ")"); }
                else if (!matched && action.Is("INSERT"))
                {
                    int v = Rewriter.Find(t, then + 2, next, x => x.Is("VALUES"));
                    int vc = Rewriter.Match(t, v + 1);
                    inserts.Add("INSERT INTO [" + target + "] " + rw.Emit(then + 2, v) + " SELECT " + rw.Emit(v + 2, vc) + " FROM " + S +
                        " WHERE NOT EXISTS (SELECT 1 FROM " + T + " WHERE " + on + ")" + extra);
                }
                else { throw new SqlError(50000, "This MERGE form is not supported by the stand-in."); }
                when = next;
            }
            // These run as separate statements; outside a transaction a failing insert leaves
            // earlier updates in place, whereas SQL Server's MERGE is one atomic statement.
            foreach (string sql in updates.Concat(inserts)) { count += Sql(sql, true).Count; }
            output?.Add(new StmtResult { Count = count });
        }

        void Insert(List<Tok> t)
        {
            int i = t[1].Is("INTO") ? 2 : 1;
            if (t[1].Is("BULK"))
            {
                i = 2;
                PendingBulk = new BulkTarget { Table = ObjectName(t, ref i) };
                int with = Rewriter.Find(t, i, t.Count, x => x.Is("WITH"));
                PendingBulk.KeepIdentity = t.Skip(with).Any(x => x.Is("KEEP_IDENTITY"));
                PendingBulk.KeepNulls = t.Skip(with).Any(x => x.Is("KEEP_NULLS"));
                output?.Add(new StmtResult());
                return;
            }
            string table = ObjectName(t, ref i);
            var info = TableInfo(table);
            if (i < t.Count && (t[i].Is("VALUES") || t[i].Is("SELECT")) && info.Any(c => c.Type == "INTEGER"))
            {
                // Without a column list SQL Server fills the columns other than the identity.
                t = t.Take(i).Append(new Tok(K.Raw, "(" + string.Join(", ", info.Where(c => c.Type != "INTEGER").Select(c => "[" + c.Name + "]")) + ")")).Concat(t.Skip(i)).ToList();
            }
            // IDENTITY(0,1) and other seeds: SQLite's AUTOINCREMENT starts at 1, so the id of such a table is given explicitly.
            string seed = Sql("SELECT value FROM _sqlsrv_meta WHERE kind = 'SEED' AND name = @t", false, null, Args("@t", table)).Rows.FirstOrDefault()?[0] as string;
            if (seed != null && i < t.Count && t[i].IsOp("("))
            {
                string col = seed.Split('|')[0], start = seed.Split('|')[1];
                int cl = Rewriter.Match(t, i);
                int v = Rewriter.Find(t, cl + 1, t.Count, x => x.Is("VALUES"));
                if (v < t.Count && !t.Skip(i).Take(cl - i).Any(x => x.IsName && x.Text.Equals(col, StringComparison.OrdinalIgnoreCase)))
                {
                    // The next id is one above the current maximum, so ids of deleted top rows are
                    // handed out again; SQL Server's identity keeps counting and does not reuse
                    // them.
                    var id = new Tok(K.Raw, "(SELECT coalesce(max(max([" + col + "]) + 1, " + start + "), " + start + ") FROM [" + table + "])");
                    var total = new StmtResult { Count = 0 };
                    // Each VALUES row is its own INSERT, so outside a transaction rows before a
                    // failing one stay, while SQL Server inserts a multi-row VALUES all or none.
                    foreach (var (a, b) in Rewriter.Split(t, v + 1, t.Count))
                    {
                        var one = t.Take(i + 1).Append(new Tok(K.Name, col)).Append(new Tok(K.Op, ",")).Concat(t.Skip(i + 1).Take(v - i))
                            .Append(new Tok(K.Op, "(")).Append(id).Append(new Tok(K.Op, ",")).Concat(t.Skip(a + 1).Take(b - a - 1)).ToList();
                        var r = Query(one, true, false);
                        total.Count += r.Count;
                        if (r.Columns != null) { total.Columns = r.Columns; (total.Rows ??= new List<object[]>()).AddRange(r.Rows); }
                    }
                    output?.Add(total);
                    return;
                }
            }
            Query(t, true);
        }

        public void Begin()
        {
            if (TranCount++ == 0)
            {
                // BEGIN IMMEDIATE takes the write lock on the whole database file, so every other
                // session's writes wait until this transaction ends.
                Exec("BEGIN IMMEDIATE");
                output?.Add(new StmtResult { Env = 8 });
            }
        }

        public void Commit()
        {
            if (TranCount == 0) { throw new SqlError(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION."); }
            if (--TranCount == 0)
            {
                Exec("COMMIT");
                output?.Add(new StmtResult { Env = 9 });
            }
        }

        public void Rollback()
        {
            if (TranCount == 0) { throw new SqlError(3903, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION."); }
            // A ROLLBACK naming a savepoint still ends the whole transaction here.
            TranCount = 0;
            Exec("ROLLBACK");
            output?.Add(new StmtResult { Env = 10 });
        }

        /// <summary>Puts the session back as new, as sp_reset_connection does.</summary>
        public void Reset()
        {
            if (TranCount > 0)
            {
                TranCount = 0;
                Exec("ROLLBACK");
            }
            // Temporary tables of the session are kept, unlike sp_reset_connection, which drops
            // them.
            Vars = new Dictionary<string, object>();
            NoCount = FmtOnly = false;
            PendingBulk = null;
        }

        /// <summary>Inserts the rows of a bulk load into the table named by the INSERT BULK before it.</summary>
        public long BulkInsert(List<string> names, List<object[]> rows)
        {
            var target = PendingBulk ?? throw new SqlError(4807, "Bulk load data was not expected.");
            PendingBulk = null;
            var info = TableInfo(target.Table);
            long count = 0;
            foreach (var row in rows)
            {
                var cols = new List<string>();
                var args = new Dictionary<string, object>();
                for (int k = 0; k < names.Count; k++)
                {
                    var c = info.FirstOrDefault(x => x.Name.Equals(names[k], StringComparison.OrdinalIgnoreCase));
                    if (c.Name == null || (c.Type.Equals("INTEGER", StringComparison.OrdinalIgnoreCase) && !target.KeepIdentity) || (row[k] == null && c.Default != null && !target.KeepNulls))
                    {
                        continue;
                    }
                    cols.Add("[" + c.Name + "]");
                    args["@p" + k] = row[k];
                }
                string sql = cols.Count == 0 ? "INSERT INTO [" + target.Table + "] DEFAULT VALUES"
                    : "INSERT INTO [" + target.Table + "] (" + string.Join(", ", cols) + ") VALUES (" + string.Join(", ", args.Keys) + ")";
                count += Sql(sql, true, null, args).Count;
            }
            return count;
        }

        // ---------------------------------------------------------------- DDL

        static bool IsConstraint(List<Tok> t, int a) => t[a].Is("CONSTRAINT") || t[a].Is("PRIMARY") || t[a].Is("FOREIGN") || t[a].Is("UNIQUE") || t[a].Is("CHECK");

        static string KindOf(Tok x) => x.Upper switch
        {
            "PRIMARY" => "PK",
            "UNIQUE" => "UQ",
            "FOREIGN" or "REFERENCES" => "F",
            "DEFAULT" => "D",
            _ => "C",
        };

        /// <summary>A column definition may run on into a table constraint without a comma (SQL Server allows it); this splits them.</summary>
        static IEnumerable<(int, int)> SplitEmbedded(List<Tok> t, int a, int b)
        {
            if (!IsConstraint(t, a))
            {
                for (int k = a + 1; k < b - 1; k++)
                {
                    bool list = (t[k].Is("PRIMARY") || t[k].Is("UNIQUE")) && Rewriter.Find(t, k, b, x => x.IsOp("(")) is int o && o < b && t.Skip(k + 1).Take(o - k - 1).All(x => x.Is("KEY") || x.Is("CLUSTERED") || x.Is("NONCLUSTERED"));
                    if ((t[k].Is("FOREIGN") && t[k + 1].Is("KEY") && k + 2 < b && t[k + 2].IsOp("(")) || list)
                    {
                        int s = k >= 2 && t[k - 2].Is("CONSTRAINT") ? k - 2 : k;
                        yield return (a, s);
                        yield return (s, b);
                        yield break;
                    }
                    if (t[k].IsOp("(")) { k = Rewriter.Match(t, k); }
                }
            }
            yield return (a, b);
        }

        ColDef ColumnDef(List<Tok> t, int a, int b, List<(string, string)> meta)
        {
            var rw = new Rewriter(this, t);
            var c = new ColDef { Name = t[a].Text };
            int j = a + 1;
            string type = t[j++].Text.ToUpperInvariant();
            if (j < b && t[j].IsOp("("))
            {
                int cl = Rewriter.Match(t, j);
                type += "(" + string.Join(",", t.Skip(j + 1).Take(cl - j - 1).Where(x => !x.IsOp(",")).Select(x => x.Is("MAX") ? "-1" : x.Text)) + ")";
                j = cl + 1;
            }
            if (type == "INTEGER") { type = "INT"; }
            var st = SqlType.Parse(type);
            var parts = new List<string>();
            string collate = null, name = null;
            string Named(string s) { string r = name != null ? "CONSTRAINT [" + name + "] " + s : s; name = null; return r; }
            while (j < b)
            {
                var x = t[j];
                switch (x.Upper)
                {
                    case "IDENTITY":
                        c.Identity = true;
                        if (++j < b && t[j].IsOp("("))
                        {
                            int cl = Rewriter.Match(t, j);
                            // Only the seed is read; the increment of IDENTITY(seed, increment) is
                            // ignored and ids step by 1.
                            c.Seed = long.Parse(string.Concat(t.Skip(j + 1).TakeWhile(y => !y.IsOp(",") && !y.IsOp(")")).Select(y => y.Text)), Inv);
                            j = cl + 1;
                        }
                        continue;
                    case "NOT" when j + 1 < b && t[j + 1].Is("NULL"):
                        parts.Add("NOT NULL"); c.Nullable = false; j += 2;
                        continue;
                    case "PRIMARY":
                        parts.Add(Named("PRIMARY KEY")); c.Nullable = false; j += 2;
                        continue;
                    case "UNIQUE":
                        parts.Add(Named("UNIQUE")); j++;
                        continue;
                    case "NULL": case "CLUSTERED": case "NONCLUSTERED": case "ASC": case "DESC": case "ROWGUIDCOL": case "SPARSE":
                        j++;
                        continue;
                    case "FOREIGN":
                        j += 2;
                        continue;
                    case "CONSTRAINT":
                        name = t[j + 1].Text; meta.Add((KindOf(t[j + 2]), name)); j += 2;
                        continue;
                    case "WITH" when j + 1 < b && t[j + 1].Is("VALUES"):
                        c.WithValues = true; j += 2;
                        continue;
                    case "COLLATE":
                        // A collation containing _CI maps to NOCASE, which folds only ASCII
                        // letters, so 'ä' and 'Ä' differ here unlike under SQL Server's
                        // case-insensitive collations; an _AI collation still compares accents.
                        collate = t[j + 1].Text.Contains("_CI", StringComparison.OrdinalIgnoreCase) ? "NOCASE" : "BINARY"; j += 2;
                        continue;
                    case "DEFAULT":
                        int e = t[j + 1].IsOp("(") ? Rewriter.Match(t, j + 1) + 1 : t[j + 1].IsOp("-") || t[j + 1].IsOp("+") ? j + 3 : j + 2 < b && t[j + 2].IsOp("(") ? Rewriter.Match(t, j + 2) + 1 : j + 2;
                        parts.Add(Named("DEFAULT (" + rw.Emit(j + 1, e) + ")")); c.HasDefault = true;
                        c.CallsFunction = t.Skip(j + 1).Take(e - j - 2).Any(y => y.Kind == K.Word) && t.Skip(j + 1).Take(e - j - 1).Any(y => y.IsOp("("));
                        j = e;
                        continue;
                    case "CHECK":
                        int ck = Rewriter.Match(t, j + 1);
                        parts.Add(Named("CHECK (" + rw.Emit(j + 2, ck) + ")")); j = ck + 1;
                        continue;
                    case "REFERENCES":
                        j++;
                        string refs = "REFERENCES [" + ObjectName(t, ref j) + "]";
                        if (j < b && t[j].IsOp("(")) { int rc = Rewriter.Match(t, j); refs += " " + rw.Emit(j, rc + 1); j = rc + 1; }
                        while (j + 2 < b && t[j].Is("ON"))
                        {
                            int n = t[j + 2].Is("NO") || t[j + 2].Is("SET") ? 4 : 3;
                            refs += " " + string.Join(" ", t.Skip(j).Take(n).Select(y => y.Text)); j += n;
                        }
                        parts.Add(Named(refs));
                        continue;
                    default:
                        parts.Add(x.Sql); j++;
                        continue;
                }
            }
            if (c.Identity)
            {
                // An identity column always becomes the primary key, so a second PRIMARY KEY on
                // the table fails; in SQL Server IDENTITY implies no key.
                c.Sql = "[" + c.Name + "] INTEGER PRIMARY KEY AUTOINCREMENT";
                return c;
            }
            if (st != null && st.IsText)
            {
                parts.Add("COLLATE " + (collate ?? "NOCASE"));
                if (st.Length > 0) { parts.Add("CHECK (length([" + c.Name + "]) <= " + st.Length + ")"); }
            }
            c.Sql = "[" + c.Name + "] " + type + (parts.Count > 0 ? " " + string.Join(" ", parts) : "");
            return c;
        }

        /// <summary>A table constraint as SQLite writes it: no CLUSTERED, WITH (...) or ON [filegroup].</summary>
        string TableConstraint(List<Tok> t, int a, int b, string identity, List<(string, string)> meta)
        {
            int j = a;
            string name = null;
            if (t[j].Is("CONSTRAINT")) { name = t[j + 1].Text; j += 2; }
            string kind = KindOf(t[j]);
            if (name != null) { meta.Add((kind, name)); }
            var kept = new List<Tok>();
            for (int k = j; k < b; k++)
            {
                if (t[k].Is("CLUSTERED") || t[k].Is("NONCLUSTERED")) { continue; }
                if (t[k].Is("WITH") && k + 1 < b && t[k + 1].IsOp("(")) { k = Rewriter.Match(t, k + 1); continue; }
                if (t[k].Is("ON") && k + 1 < b && !t[k + 1].Is("DELETE") && !t[k + 1].Is("UPDATE")) { k++; continue; }
                kept.Add(t[k]);
            }
            var cols = kept.SkipWhile(x => !x.IsOp("(")).Skip(1).TakeWhile(x => !x.IsOp(")")).Where(x => x.IsName && !x.Is("ASC") && !x.Is("DESC")).ToList();
            if (kind == "PK" && cols.Count == 1 && cols[0].Text.Equals(identity, StringComparison.OrdinalIgnoreCase)) { return null; }
            return (name != null ? "CONSTRAINT [" + name + "] " : "") + new Rewriter(this, kept).Emit(0, kept.Count);
        }

        void SaveMeta(string table, List<(string Kind, string Name)> meta)
        {
            foreach (var (kind, name) in meta)
            {
                Exec("INSERT INTO _sqlsrv_meta (kind, name, table_name) VALUES (@k, @n, @t)", Args("@k", kind, "@n", name, "@t", table));
            }
        }

        void CreateTable(List<Tok> t)
        {
            int i = 2;
            string table = ObjectName(t, ref i);
            int close = Rewriter.Match(t, i);
            var items = Rewriter.Split(t, i + 1, close).SelectMany(r => SplitEmbedded(t, r.Item1, r.Item2)).ToList();
            var meta = new List<(string, string)>();
            var defs = new List<string>();
            ColDef identity = null;
            foreach (var (a, b) in items.Where(r => !IsConstraint(t, r.Item1)))
            {
                var c = ColumnDef(t, a, b, meta);
                identity = c.Identity ? c : identity;
                defs.Add(c.Sql);
            }
            foreach (var (a, b) in items.Where(r => IsConstraint(t, r.Item1)))
            {
                string s = TableConstraint(t, a, b, identity?.Name, meta);
                if (s != null) { defs.Add(s); }
            }
            Query(new List<Tok> { new Tok(K.Raw, "CREATE " + (table.StartsWith('#') ? "TEMP " : "") + "TABLE [" + table + "] (" + string.Join(", ", defs) + ")") }, false);
            SaveMeta(table, meta);
            if (identity != null && identity.Seed != 1)
            {
                Exec("INSERT INTO _sqlsrv_meta (kind, name, value) VALUES ('SEED', @t, @v)", Args("@t", table, "@v", identity.Name + "|" + identity.Seed));
            }
        }

        void CreateIndex(List<Tok> t)
        {
            if (t.Any(x => x.Is("COLUMNSTORE"))) { return; }
            var kept = new List<Tok>();
            bool on = false;
            for (int k = 0; k < t.Count; k++)
            {
                if (t[k].Is("CLUSTERED") || t[k].Is("NONCLUSTERED")) { continue; }
                if ((t[k].Is("INCLUDE") || t[k].Is("WITH")) && k + 1 < t.Count && t[k + 1].IsOp("(")) { k = Rewriter.Match(t, k + 1); continue; }
                if (t[k].Is("ON") && on) { k++; continue; }
                on |= t[k].Is("ON");
                kept.Add(t[k]);
            }
            Query(kept, false);
        }

        void AlterTable(List<Tok> t)
        {
            int i = 2;
            string table = ObjectName(t, ref i);
            if (t[i].Is("WITH")) { i += 2; }
            string verb = t[i].Upper;
            if (verb == "ADD")
            {
                foreach (var (a, b) in Rewriter.Split(t, i + 1, t.Count).SelectMany(r => SplitEmbedded(t, r.Item1, r.Item2)))
                {
                    if (IsConstraint(t, a)) { AddConstraint(t, a, b, table); } else { AddColumn(t, a, b, table); }
                }
            }
            else if (verb == "DROP")
            {
                bool column = false;
                foreach (var (a0, b) in Rewriter.Split(t, i + 1, t.Count))
                {
                    int a = a0;
                    if (t[a].Is("COLUMN")) { column = true; a++; } else if (t[a].Is("CONSTRAINT")) { column = false; a++; }
                    if (t[a].Is("IF")) { a += 2; }
                    if (column) { DropColumn(table, t[a].Text); } else { DropConstraint(table, t[a].Text); }
                }
            }
            output?.Add(new StmtResult());   // ALTER COLUMN, NOCHECK/CHECK CONSTRAINT, ENABLE/DISABLE TRIGGER, SET (...): nothing done
        }

        void AddColumn(List<Tok> t, int a, int b, string table)
        {
            var meta = new List<(string, string)>();
            var c = ColumnDef(t, a, b, meta);
            bool hadRows = Conv.ToLong(Sql("SELECT EXISTS (SELECT 1 FROM [" + table + "])").Rows[0][0]) == 1;
            if (c.CallsFunction && hadRows)
            {
                // SQLite adds a column whose default calls a function (GETDATE()) only to an empty table.
                Rebuild(table, items =>
                {
                    items.Insert(items.Count(it => !IsConstraint(Tok.Tokenize(it), 0)), c.Sql);
                    return items;
                });
            }
            else { Exec("ALTER TABLE [" + table + "] ADD COLUMN " + c.Sql); }
            if (c.HasDefault && c.Nullable && !c.WithValues && hadRows)
            {
                Exec("UPDATE [" + table + "] SET [" + c.Name + "] = NULL");   // SQL Server leaves existing rows NULL unless WITH VALUES
            }
            SaveMeta(table, meta);
        }

        void AddConstraint(List<Tok> t, int a, int b, string table)
        {
            int j = a;
            string name = null;
            if (t[j].Is("CONSTRAINT")) { name = t[j + 1].Text; j += 2; }
            string kind = KindOf(t[j]);
            name ??= kind + "__" + table + "__" + Guid.NewGuid().ToString("N").Substring(0, 8);
            if (Sql("SELECT 1 FROM _sqlsrv_meta WHERE name = @n AND kind <> 'SEED'", false, null, Args("@n", name)).Rows.Count > 0)
            {
                throw new SqlError(2714, "There is already an object named '" + name + "' in the database.");
            }
            if (kind == "UQ")
            {
                int o = Rewriter.Find(t, j, b, x => x.IsOp("("));
                int cl = Rewriter.Match(t, o);
                Exec("CREATE UNIQUE INDEX [" + name + "] ON [" + table + "] (" + new Rewriter(this, t).Emit(o + 1, cl) + ")");
            }
            // A FOREIGN KEY, PRIMARY KEY, CHECK or DEFAULT added to an existing table is recorded for the catalogue but not enforced.
            SaveMeta(table, new List<(string, string)> { (kind, name) });
        }

        void DropColumn(string table, string column)
        {
            if (!TableInfo(table).Any(c => c.Name.Equals(column, StringComparison.OrdinalIgnoreCase)))
            {
                throw new SqlError(4924, "ALTER TABLE DROP COLUMN failed because column '" + column + "' does not exist in table '" + table + "'.");
            }
            try { Exec("ALTER TABLE [" + table + "] DROP COLUMN [" + column + "]"); }
            catch (SqlError)
            {
                // SQLite refuses to drop a column that a constraint, index or trigger uses: the table is rebuilt without it.
                Rebuild(table, items => items.Where(it =>
                {
                    var tk = Tok.Tokenize(it);
                    return IsConstraint(tk, 0) ? !tk.Any(x => x.IsName && x.Text.Equals(column, StringComparison.OrdinalIgnoreCase)) : !FirstName(it).Equals(column, StringComparison.OrdinalIgnoreCase);
                }).ToList());
            }
        }

        void DropConstraint(string table, string name)
        {
            Exec("DELETE FROM _sqlsrv_meta WHERE name = @n AND kind <> 'SEED'", Args("@n", name));
            Exec("DROP INDEX IF EXISTS [" + name + "]");
            string create = Sql("SELECT sql FROM sqlite_master WHERE type = 'table' AND name = @t", false, null, Args("@t", table)).Rows.FirstOrDefault()?[0] as string;
            if (create != null && create.Contains("CONSTRAINT [" + name + "]", StringComparison.OrdinalIgnoreCase))
            {
                Rebuild(table, items => items.Where(it => !it.StartsWith("CONSTRAINT [" + name + "]", StringComparison.OrdinalIgnoreCase)).ToList());
            }
        }

        static string FirstName(string item) => Tok.Tokenize(item)[0].Text;

        /// <summary>Recreates a table with edited definition items, keeping its rows, indexes, triggers and identity counter.</summary>
        void Rebuild(string table, Func<List<string>, List<string>> edit)
        {
            string create = (string)Sql("SELECT sql FROM sqlite_master WHERE type = 'table' AND name = @t", false, null, Args("@t", table)).Rows[0][0];
            var tk = Tok.Tokenize(create);
            int open = tk.FindIndex(x => x.IsOp("("));
            var items = edit(Rewriter.Split(tk, open + 1, Rewriter.Match(tk, open)).Select(r => string.Join(" ", tk.Skip(r.Item1).Take(r.Item2 - r.Item1))).ToList());
            var oldCols = TableInfo(table).Select(c => c.Name).ToList();
            var extras = Sql("SELECT sql FROM sqlite_master WHERE tbl_name = @t AND type IN ('index', 'trigger') AND sql IS NOT NULL", false, null, Args("@t", table)).Rows.Select(r => (string)r[0]).ToList();
            var seq = Sql("SELECT seq FROM sqlite_master JOIN sqlite_sequence s ON s.name = @t WHERE sqlite_master.name = 'sqlite_sequence'", false, null, Args("@t", table)).Rows.FirstOrDefault()?[0];
            bool own = TranCount == 0;
            if (own) { Exec("PRAGMA foreign_keys = OFF"); }
            Exec("PRAGMA legacy_alter_table = ON");
            Exec(own ? "BEGIN IMMEDIATE" : "SAVEPOINT rebuild");
            try
            {
                Exec("CREATE TABLE [_sqlsrv_rebuild] (" + string.Join(", ", items) + ")");
                var newCols = TableInfo("_sqlsrv_rebuild").Select(c => c.Name).ToList();
                string copy = string.Join(", ", oldCols.Where(c => newCols.Contains(c, StringComparer.OrdinalIgnoreCase)).Select(c => "[" + c + "]"));
                Exec("INSERT INTO [_sqlsrv_rebuild] (" + copy + ") SELECT " + copy + " FROM [" + table + "]");
                Exec("DROP TABLE [" + table + "]");
                Exec("ALTER TABLE [_sqlsrv_rebuild] RENAME TO [" + table + "]");
                foreach (string s in extras)
                {
                    try { Exec(s); } catch (SqlError) { }   // an index or trigger on a dropped column goes with it
                }
                if (seq != null)
                {
                    Exec("INSERT INTO sqlite_sequence (name, seq) SELECT @t, 0 WHERE NOT EXISTS (SELECT 1 FROM sqlite_sequence WHERE name = @t)", Args("@t", table));
                    Exec("UPDATE sqlite_sequence SET seq = max(seq, @s) WHERE name = @t", Args("@t", table, "@s", seq));
                }
                Exec(own ? "COMMIT" : "RELEASE rebuild");
            }
            catch
            {
                Exec(own ? "ROLLBACK" : "ROLLBACK TO rebuild");
                throw;
            }
            finally
            {
                Exec("PRAGMA legacy_alter_table = OFF");
                if (own) { Exec("PRAGMA foreign_keys = ON"); }
            }
        }

        /// <summary>CREATE TRIGGER ... AFTER INSERT/UPDATE/DELETE becomes one SQLite row trigger per event; inserted and deleted become the NEW and OLD row.</summary>
        void CreateTrigger(List<Tok> t)
        {
            int i = 2;
            string name = ObjectName(t, ref i);
            i++;
            string table = ObjectName(t, ref i);
            int @as = t.FindIndex(i, x => x.Is("AS"));
            var events = t.Skip(i).Take(@as - i).Where(x => x.Is("INSERT") || x.Is("UPDATE") || x.Is("DELETE")).Select(x => x.Upper).ToList();
            var stmts = new List<Stmt>();
            void Flatten(Stmt s) { if (s.Block != null) { s.Block.ForEach(Flatten); } else { stmts.Add(s); } }
            new Parser(t.GetRange(@as + 1, t.Count - @as - 1)).ParseAll().ForEach(Flatten);
            stmts.RemoveAll(s => s.Tokens != null && s.Tokens[0].Is("SET"));
            if (t[i].Is("INSTEAD") || stmts.Any(s => s.Tokens == null || !(s.Tokens[0].Is("INSERT") || s.Tokens[0].Is("UPDATE") || s.Tokens[0].Is("DELETE"))))
            {
                // The client gets success though no trigger exists.
                Console.Error.WriteLine("trigger " + name + " accepted but not created: its body has statements the stand-in cannot map to SQLite");
                output?.Add(new StmtResult());
                return;
            }
            var cols = TableInfo(table).Select(c => "[" + c.Name + "]").ToList();
            string Row(string src) => "SELECT " + string.Join(", ", cols.Select(c => src + "." + c + " AS " + c));
            string none = "SELECT " + string.Join(", ", cols.Select(c => "NULL AS " + c)) + " WHERE 0";
            foreach (string ev in events)
            {
                var pseudo = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) { ["INSERTED"] = ev == "DELETE" ? none : Row("NEW"), ["DELETED"] = ev == "INSERT" ? none : Row("OLD") };
                var body = stmts.Select(s => new Rewriter(this, s.Tokens) { PseudoTables = pseudo }.All());
                // The SQLite trigger fires once per row and not at all when no row changes, while
                // SQL Server fires once per statement with all rows in inserted and deleted.
                Exec("CREATE TRIGGER [" + (events.Count == 1 ? name : name + "_" + ev.ToLowerInvariant()) + "] AFTER " + ev + " ON [" + table + "] FOR EACH ROW BEGIN " + string.Join("; ", body) + "; END");
            }
            output?.Add(new StmtResult());
        }

        List<(string Name, string Type, string Default)> TableInfo(string table) =>
            Sql("SELECT name, type, dflt_value FROM pragma_table_info(@t)", false, null, Args("@t", table)).Rows.Select(r => ((string)r[0], (string)r[1], r[2] as string)).ToList();

        // ---------------------------------------------------------------- SQLite

        static Dictionary<string, object> Args(params object[] kv)
        {
            var d = new Dictionary<string, object>();
            for (int i = 0; i < kv.Length; i += 2) { d[(string)kv[i]] = kv[i + 1]; }
            return d;
        }

        void Exec(string sql, Dictionary<string, object> args = null) => Sql(sql, false, null, args ?? new Dictionary<string, object>());

        /// <summary>Runs one SQLite statement; result columns get the SQL Server type of their declared column, a hint, or their values.</summary>
        public StmtResult Sql(string sql, bool dml = false, Dictionary<string, string> hints = null, Dictionary<string, object> args = null, bool metadataOnly = false)
        {
            args ??= Vars;
            if (raw.sqlite3_prepare_v2(db, sql, out sqlite3_stmt st, out string _) != raw.SQLITE_OK) { throw Fail(sql); }
            using (st)
            {
                if (st.IsInvalid) { return new StmtResult(); }
                for (int i = 1, n = raw.sqlite3_bind_parameter_count(st); i <= n; i++)
                {
                    string name = raw.sqlite3_bind_parameter_name(st, i).utf8_to_string();
                    if (name == null || !args.TryGetValue(name.ToLowerInvariant(), out object v))
                    {
                        throw new SqlError(137, "Must declare the scalar variable \"" + name + "\".");
                    }
                    switch (Conv.ToStored(v))
                    {
                        case null: raw.sqlite3_bind_null(st, i); break;
                        case long l: raw.sqlite3_bind_int64(st, i, l); break;
                        case double d: raw.sqlite3_bind_double(st, i, d); break;
                        case byte[] b: raw.sqlite3_bind_blob(st, i, b); break;
                        case object o: raw.sqlite3_bind_text(st, i, (string)o); break;
                    }
                }
                int cols = raw.sqlite3_column_count(st), rc;
                var rows = new List<object[]>();
                if (!metadataOnly)
                {
                    while ((rc = raw.sqlite3_step(st)) == raw.SQLITE_ROW)
                    {
                        var row = new object[cols];
                        for (int i = 0; i < cols; i++)
                        {
                            row[i] = raw.sqlite3_column_type(st, i) switch
                            {
                                raw.SQLITE_INTEGER => raw.sqlite3_column_int64(st, i),
                                raw.SQLITE_FLOAT => raw.sqlite3_column_double(st, i),
                                raw.SQLITE_TEXT => raw.sqlite3_column_text(st, i).utf8_to_string(),
                                raw.SQLITE_BLOB => raw.sqlite3_column_blob(st, i).ToArray(),
                                _ => null,
                            };
                        }
                        rows.Add(row);
                    }
                    if (rc != raw.SQLITE_DONE) { throw Fail(sql); }
                }
                var res = new StmtResult();
                if (cols > 0)
                {
                    res.Columns = Enumerable.Range(0, cols).Select(i => Describe(st, i, rows, hints)).ToList();
                    res.Rows = rows;
                    res.Count = rows.Count;
                }
                else if (dml) { res.Count = raw.sqlite3_changes(db); }
                return res;
            }
        }

        static Column Describe(sqlite3_stmt st, int i, List<object[]> rows, Dictionary<string, string> hints)
        {
            string name = raw.sqlite3_column_name(st, i).utf8_to_string(), decl = raw.sqlite3_column_decltype(st, i).utf8_to_string();
            var type = SqlType.Parse(decl) ?? (hints != null && hints.TryGetValue(name, out string h) ? SqlType.Parse(h) : null);
            var values = rows.Select(r => r[i]).Where(v => v != null).ToList();
            // An expression column is typed from its returned values, so one with no non-null rows
            // is reported as int; SQL Server types it from the expression alone.
            if (type == null)
            {
                type = values.Any(v => v is string) ? new SqlType("nvarchar", 4000) : values.Any(v => v is byte[]) ? new SqlType("varbinary", 8000)
                    : values.Any(v => v is double) ? new SqlType("float") : new SqlType("int");
            }
            if (type.Name == "int" && values.Any(v => v is long l && (l > int.MaxValue || l < int.MinValue))) { type = new SqlType("bigint"); }
            if ((type.IsText || type.Name == "varbinary") && !type.IsMax && (type.Length > 4000 || values.Any(v => (v is string s ? s.Length : v is byte[] b ? b.Length : 0) > type.Length)))
            {
                type.Length = -1;
            }
            return new Column(name, type, "INTEGER".Equals(decl, StringComparison.OrdinalIgnoreCase));
        }

        SqlError Fail(string sql)
        {
            string m = raw.sqlite3_errmsg(db).utf8_to_string();
            Match x;
            // A unique index violation comes back as 2627, which SQL Server keeps for constraints
            // (it reports unique indexes as 2601); unlisted SQLite messages become 50000.
            SqlError e =
                (x = Regex.Match(m, @"^no such table: (?:main\.)?(.+)$")).Success ? new SqlError(208, "Invalid object name '" + x.Groups[1].Value + "'.")
                : (x = Regex.Match(m, @"^no such column: (.+)$")).Success ? new SqlError(207, "Invalid column name '" + x.Groups[1].Value.Trim('"') + "'.")
                : (x = Regex.Match(m, "near \"(.*)\": syntax error")).Success ? new SqlError(102, "Incorrect syntax near '" + x.Groups[1].Value + "'.")
                : m.Contains("syntax error") || m.Contains("incomplete input") ? new SqlError(102, "Incorrect syntax near the end of the statement.")
                : m.StartsWith("UNIQUE constraint failed") ? new SqlError(2627, "Violation of UNIQUE KEY constraint. Cannot insert duplicate key (" + m + ").")
                : (x = Regex.Match(m, @"^NOT NULL constraint failed: (.+)\.(.+)$")).Success ? new SqlError(515, "Cannot insert the value NULL into column '" + x.Groups[2].Value + "', table '" + x.Groups[1].Value + "'; column does not allow nulls.")
                : m.StartsWith("FOREIGN KEY constraint failed") ? new SqlError(547, "The statement conflicted with a FOREIGN KEY constraint.")
                : m.StartsWith("CHECK constraint failed: length(") ? new SqlError(2628, "String or binary data would be truncated (" + m + ").")
                : m.StartsWith("CHECK constraint failed") ? new SqlError(547, "The statement conflicted with a CHECK constraint (" + m + ").")
                : (x = Regex.Match(m, @"(\S+) already exists")).Success ? new SqlError(2714, "There is already an object named '" + x.Groups[1].Value.Trim('[', ']', '"') + "' in the database.")
                : (x = Regex.Match(m, @"^no such function: (\w+)")).Success ? new SqlError(195, "'" + x.Groups[1].Value + "' is not a recognized built-in function name.")
                : new SqlError(50000, m);
            Console.Error.WriteLine("[spid " + Spid + "] error " + e.Number + ": " + m + "  in: " + sql.Trim());
            return e;
        }

        // ---------------------------------------------------------------- functions SQL Server has and SQLite lacks

        void RegisterFunctions()
        {
            static object A(object v) => v is DBNull ? null : v;
            conn.CreateFunction("getdate", () => Conv.Canon(DateTime.Now), true);
            conn.CreateFunction("getutcdate", () => Conv.Canon(DateTime.UtcNow), true);
            conn.CreateFunction("newid", () => Guid.NewGuid().ToString().ToUpperInvariant());
            conn.CreateFunction("len", (object s) => A(s) == null ? null : (object)(long)Conv.ToText(s).TrimEnd(' ').Length, true);
            conn.CreateFunction("left", (object s, long n) => A(s) == null ? null : Conv.ToText(s).Substring(0, (int)Math.Min(n, Conv.ToText(s).Length)), true);
            conn.CreateFunction("right", (object s, long n) => A(s) == null ? null : Conv.ToText(s).Substring(Math.Max(0, Conv.ToText(s).Length - (int)n)), true);
            conn.CreateFunction("charindex", (object f, object s) => A(f) == null || A(s) == null ? null : (object)(long)(Conv.ToText(s).IndexOf(Conv.ToText(f), StringComparison.OrdinalIgnoreCase) + 1), true);
            conn.CreateFunction("charindex", (object f, object s, long from) => A(f) == null || A(s) == null ? null
                : (object)(long)(Conv.ToText(s).IndexOf(Conv.ToText(f), (int)Math.Clamp(from - 1, 0, Conv.ToText(s).Length), StringComparison.OrdinalIgnoreCase) + 1), true);
            conn.CreateFunction("tobit", (object v) => A(v) == null ? null : (object)(Conv.ToBool(v) ? 1L : 0L), true);
            conn.CreateFunction("todatetime", (object v) => A(v) == null ? null : Conv.Canon(Conv.ToDateTime(v)), true);
            // An unknown datepart falls through to days (DATEADD, DATEDIFF) or the day of month
            // (DATEPART), where SQL Server rejects the statement.
            conn.CreateFunction("dateadd", (string part, long n, object d) => A(d) == null ? null : Conv.Canon(DateAdd(Part(part), n, Conv.ToDateTime(d))), true);
            conn.CreateFunction("datediff", (string part, object a, object b) => A(a) == null || A(b) == null ? null : (object)DateDiff(Part(part), Conv.ToDateTime(a), Conv.ToDateTime(b)), true);
            conn.CreateFunction("datepart", (string part, object d) => A(d) == null ? null : (object)DatePart(Part(part), Conv.ToDateTime(d)), true);
            conn.CreateFunction("year", (object d) => A(d) == null ? null : (object)(long)Conv.ToDateTime(d).Year, true);
            conn.CreateFunction("month", (object d) => A(d) == null ? null : (object)(long)Conv.ToDateTime(d).Month, true);
            conn.CreateFunction("day", (object d) => A(d) == null ? null : (object)(long)Conv.ToDateTime(d).Day, true);
            conn.CreateFunction("db_name", () => Database);
            // Ids are positions in name order with master first, unlike SQL Server, where master,
            // tempdb, model and msdb hold 1 to 4.
            conn.CreateFunction("db_id", (string n) => Databases.Keys.OrderBy(k => k == "master" ? "" : k).Select((k, i) => (k, i)).Where(x => x.k.Equals(n, StringComparison.OrdinalIgnoreCase)).Select(x => (object)(long)(x.i + 1)).FirstOrDefault());
            // The user and login names are fixed, whatever login the client used.
            conn.CreateFunction("user_name", () => "dbo");
            conn.CreateFunction("suser_sname", () => "sa");
            conn.CreateFunction("host_name", () => Environment.MachineName);
            conn.CreateFunction("dbnames", () => JsonSerializer.Serialize(Databases.Keys.OrderBy(k => k == "master" ? "" : k)));
            conn.CreateFunction("serverproperty", (string p) => p?.ToLowerInvariant() switch
            {
                "engineedition" => 3L,
                "productversion" => "15.0.2000.5",
                "productlevel" => "RTM",
                "edition" => "Developer Edition (64-bit)",
                "collation" => "SQL_Latin1_General_CP1_CI_AS",
                "machinename" or "servername" => Environment.MachineName,
                "isfulltextinstalled" or "isintegratedsecurityonly" or "islocaldb" or "ishadrenabled" => 0L,
                _ => (object)null,
            });
            conn.CreateFunction("objname", (object v) => A(v) == null ? null : Regex.Replace(Conv.ToText(v), @"^(\[?[^\].]*\]?\.)+", "").Trim('[', ']'), true);
            // The id is a hash of the lower-cased name, so a table dropped and created again keeps
            // its id and two names may share one.
            conn.CreateFunction("objid", (string name) =>
            {
                uint h = 2166136261;
                foreach (char ch in (name ?? "").ToLowerInvariant()) { h = (h ^ ch) * 16777619; }
                return (long)(h & 0x3FFFFFFF) + 1000;
            }, true);
            conn.CreateFunction("sqltype", (string decl) =>
            {
                string d = (decl ?? "").ToLowerInvariant();
                return d == "integer" ? "int" : d.Split('(')[0].Trim();
            }, true);
            conn.CreateFunction("sqltypelen", (string decl) =>
            {
                var st = SqlType.Parse(decl);
                return st == null || !(st.IsText || st.Name == "varbinary") ? null : (object)(long)st.Length;
            }, true);
        }

        static string Part(string p) => p switch
        {
            "yy" or "yyyy" => "year",
            "qq" or "q" => "quarter",
            "mm" or "m" => "month",
            "dy" or "y" => "dayofyear",
            "dd" or "d" => "day",
            "wk" or "ww" => "week",
            "dw" or "w" => "weekday",
            "hh" => "hour",
            "mi" or "n" => "minute",
            "ss" or "s" => "second",
            "ms" => "millisecond",
            _ => p,
        };

        static DateTime DateAdd(string part, long n, DateTime d) => part switch
        {
            "year" => d.AddYears((int)n),
            "quarter" => d.AddMonths((int)n * 3),
            "month" => d.AddMonths((int)n),
            "week" => d.AddDays(7 * n),
            "hour" => d.AddHours(n),
            "minute" => d.AddMinutes(n),
            "second" => d.AddSeconds(n),
            "millisecond" => d.AddMilliseconds(n),
            _ => d.AddDays(n),
        };

        /// <summary>
        /// The result is a long, so a difference beyond the int range, such as milliseconds over
        /// about 24 days, is returned where SQL Server raises an overflow.
        /// </summary>
        static long DateDiff(string part, DateTime a, DateTime b)
        {
            long Units(long size) => b.Ticks / size - a.Ticks / size;
            return part switch
            {
                "year" => b.Year - a.Year,
                "quarter" => (b.Year * 4 + (b.Month - 1) / 3) - (a.Year * 4 + (a.Month - 1) / 3),
                "month" => (b.Year * 12 + b.Month) - (a.Year * 12 + a.Month),
                "week" => (b.Date.AddDays(-(int)b.DayOfWeek) - a.Date.AddDays(-(int)a.DayOfWeek)).Days / 7,
                "hour" => Units(TimeSpan.TicksPerHour),
                "minute" => Units(TimeSpan.TicksPerMinute),
                "second" => Units(TimeSpan.TicksPerSecond),
                "millisecond" => Units(TimeSpan.TicksPerMillisecond),
                _ => (b.Date - a.Date).Days,
            };
        }

        /// <summary>
        /// Weeks and weekdays always count from Sunday, as at SQL Server's default DATEFIRST of 7,
        /// since SET DATEFIRST is ignored.
        /// </summary>
        static long DatePart(string part, DateTime d) => part switch
        {
            "year" => d.Year,
            "quarter" => (d.Month - 1) / 3 + 1,
            "month" => d.Month,
            "dayofyear" => d.DayOfYear,
            "week" => CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(d, CalendarWeekRule.FirstDay, DayOfWeek.Sunday),
            "weekday" => (int)d.DayOfWeek + 1,
            "hour" => d.Hour,
            "minute" => d.Minute,
            "second" => d.Second,
            "millisecond" => d.Millisecond,
            _ => d.Day,
        };
    }
}
