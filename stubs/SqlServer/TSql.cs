// Stands in for Microsoft SQL Server: T-SQL tokens, statements and their rewriting into SQLite's dialect.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SqlServerStandIn
{
    public enum K { Word, Name, Str, Num, Var, Op, Raw }

    /// <summary>One T-SQL token. Name is a [bracketed] or "quoted" identifier, Var an @variable (kept lower-case), Raw finished SQLite text.</summary>
    public sealed class Tok
    {
        public readonly K Kind;
        public readonly string Text;

        public Tok(K kind, string text)
        {
            Kind = kind; Text = text;
        }

        public bool Is(string word) => Kind == K.Word && Text.Equals(word, StringComparison.OrdinalIgnoreCase);
        public bool IsOp(string op) => Kind == K.Op && Text == op;
        public bool IsName => Kind == K.Word || Kind == K.Name;
        public string Upper => Kind == K.Word ? Text.ToUpperInvariant() : "";

        public string Sql => Kind switch
        {
            K.Name => Text.Contains(']') ? "\"" + Text.Replace("\"", "\"\"") + "\"" : "[" + Text + "]",
            K.Word when Text.StartsWith('#') => "[" + Text + "]",
            K.Str => "'" + Text.Replace("'", "''") + "'",
            _ => Text,
        };

        public override string ToString() => Sql;

        public static List<Tok> Tokenize(string s)
        {
            var r = new List<Tok>();
            int i = 0, n = s.Length;
            while (i < n)
            {
                char c = s[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '-' && i + 1 < n && s[i + 1] == '-')
                {
                    while (i < n && s[i] != '\n') { i++; }
                    continue;
                }
                if (c == '/' && i + 1 < n && s[i + 1] == '*')
                {
                    int e = s.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = e < 0 ? n : e + 2;
                    continue;
                }
                if ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\'') { i++; c = '\''; }
                if (c == '\'' || c == '[' || c == '"')
                {
                    char close = c == '[' ? ']' : c;
                    var sb = new StringBuilder();
                    for (i++; i < n; i++)
                    {
                        if (s[i] == close)
                        {
                            if (i + 1 < n && s[i + 1] == close) { sb.Append(close); i++; continue; }
                            break;
                        }
                        sb.Append(s[i]);
                    }
                    // A string or bracketed name with no closing mark takes the rest of the text
                    // without an error, whereas SQL Server reports an unclosed quotation mark.
                    i++;
                    r.Add(new Tok(c == '\'' ? K.Str : K.Name, sb.ToString()));
                    continue;
                }
                int st = i;
                if (c == '@')
                {
                    i++;
                    while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '@' || s[i] == '#' || s[i] == '$')) { i++; }
                    r.Add(new Tok(K.Var, s.Substring(st, i - st).ToLowerInvariant()));
                    continue;
                }
                if (c == '0' && i + 1 < n && (s[i + 1] == 'x' || s[i + 1] == 'X'))
                {
                    i += 2;
                    while (i < n && Uri.IsHexDigit(s[i])) { i++; }
                    string hex = s.Substring(st + 2, i - st - 2);
                    r.Add(new Tok(K.Raw, "X'" + (hex.Length % 2 == 1 ? "0" : "") + hex + "'"));
                    continue;
                }
                if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
                {
                    while (i < n && (char.IsDigit(s[i]) || s[i] == '.')) { i++; }
                    if (i < n && (s[i] == 'e' || s[i] == 'E') && i + 1 < n && (char.IsDigit(s[i + 1]) || s[i + 1] == '-' || s[i + 1] == '+'))
                    {
                        i += 2;
                        while (i < n && char.IsDigit(s[i])) { i++; }
                    }
                    r.Add(new Tok(K.Num, s.Substring(st, i - st)));
                    continue;
                }
                if (char.IsLetter(c) || c == '_' || c == '#')
                {
                    while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '#' || s[i] == '$' || s[i] == '@')) { i++; }
                    r.Add(new Tok(K.Word, s.Substring(st, i - st)));
                    continue;
                }
                string two = i + 1 < n ? s.Substring(i, 2) : "";
                if (two is "<=" or ">=" or "<>" or "!=" or "!<" or "!>" or "||" or "+=" or "-=" or "*=" or "/=" or "::")
                {
                    r.Add(new Tok(K.Op, two)); i += 2;
                    continue;
                }
                r.Add(new Tok(K.Op, c.ToString())); i++;
            }
            return r;
        }
    }

    /// <summary>A parsed statement: a simple one (Tokens), an IF (Cond, Then, Else) or a BEGIN...END block.</summary>
    public sealed class Stmt
    {
        public List<Tok> Tokens, Cond;
        public Stmt Then, Else;
        public List<Stmt> Block;
    }

    /// <summary>Splits a T-SQL batch into statements. T-SQL needs no semicolons, so a statement also ends where the next one begins.</summary>
    public sealed class Parser
    {
        static readonly HashSet<string> Starters = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "SELECT", "INSERT", "UPDATE", "DELETE", "MERGE", "CREATE", "ALTER", "DROP", "SET", "DECLARE", "EXEC", "EXECUTE", "BEGIN", "END", "ELSE",
            "IF", "PRINT", "RETURN", "RAISERROR", "THROW", "WHILE", "TRUNCATE", "COMMIT", "ROLLBACK", "USE", "SAVE", "WAITFOR",
        };

        readonly List<Tok> t;
        int p;

        public Parser(List<Tok> tokens)
        {
            t = tokens;
        }

        public List<Stmt> ParseAll()
        {
            var list = new List<Stmt>();
            while (SkipSemicolons()) { list.Add(ParseStmt()); }
            return list;
        }

        bool SkipSemicolons()
        {
            while (p < t.Count && t[p].IsOp(";")) { p++; }
            return p < t.Count;
        }

        Stmt ParseStmt()
        {
            if (t[p].Is("IF"))
            {
                int start = ++p, depth = 0;
                while (p < t.Count && (depth > 0 || !(t[p].Kind == K.Word && Starters.Contains(t[p].Text))))
                {
                    depth += t[p].IsOp("(") ? 1 : t[p].IsOp(")") ? -1 : 0;
                    p++;
                }
                var s = new Stmt { Cond = t.GetRange(start, p - start) };
                s.Then = SkipSemicolons() ? ParseStmt() : new Stmt { Block = new List<Stmt>() };
                if (SkipSemicolons() && t[p].Is("ELSE"))
                {
                    p++;
                    s.Else = SkipSemicolons() ? ParseStmt() : null;
                }
                return s;
            }
            if (t[p].Is("BEGIN") && !(p + 1 < t.Count && (t[p + 1].Is("TRAN") || t[p + 1].Is("TRANSACTION") || t[p + 1].Is("DISTRIBUTED"))))
            {
                p++;
                var b = new Stmt { Block = new List<Stmt>() };
                while (SkipSemicolons() && !t[p].Is("END")) { b.Block.Add(ParseStmt()); }
                // With no END, the block simply ends with the batch, whereas SQL Server reports a
                // syntax error.
                p++;
                return b;
            }
            return new Stmt { Tokens = ReadSimple() };
        }

        List<Tok> ReadSimple()
        {
            int start = p;
            string kind = t[p].Upper;
            if (kind == "CREATE" && p + 1 < t.Count && (t[p + 1].Is("TRIGGER") || t[p + 1].Is("PROCEDURE") || t[p + 1].Is("PROC") || t[p + 1].Is("VIEW") || t[p + 1].Is("FUNCTION")))
            {
                // A CREATE of this kind takes every remaining token of the batch even when
                // statements came before it, whereas SQL Server requires it to be the first
                // statement of its batch.
                p = t.Count;
                return t.GetRange(start, p - start);
            }
            int depth = 0, cases = 0;
            bool values = false, select = kind == "SELECT";
            for (p++; p < t.Count; p++)
            {
                var x = t[p];
                if (x.IsOp("(")) { depth++; continue; }
                if (x.IsOp(")")) { depth--; continue; }
                if (depth == 0 && x.IsOp(";")) { break; }
                if (depth > 0 || x.Kind != K.Word) { continue; }
                string w = x.Upper;
                if (w == "CASE") { cases++; continue; }
                if (w == "END" && cases > 0) { cases--; continue; }
                if (w == "VALUES") { values = true; }
                if (cases > 0 || !Starters.Contains(w)) { continue; }
                var prev = t[p - 1];
                bool ends = w switch
                {
                    "SELECT" => !(prev.Is("UNION") || prev.Is("ALL") || prev.Is("EXCEPT") || prev.Is("INTERSECT") || ((kind == "INSERT" || kind == "WITH") && !values && !select)),
                    "INSERT" or "UPDATE" or "DELETE" => kind != "MERGE" && !prev.Is("ON") && !(kind == "WITH" && !select),
                    "SET" => !(kind == "UPDATE" || kind == "MERGE" || prev.Is("DELETE") || prev.Is("UPDATE")),
                    "DROP" => kind != "ALTER",
                    _ => true,
                };
                if (w == "SELECT" || (kind == "WITH" && w is "INSERT" or "UPDATE" or "DELETE")) { select = true; }
                if (ends) { break; }
            }
            var r = t.GetRange(start, p - start);
            if (p < t.Count && t[p].IsOp(";")) { p++; }
            return r;
        }
    }

    /// <summary>
    /// Turns the tokens of one statement (or part of one) into SQLite text: dbo. goes, TOP and OFFSET/FETCH become LIMIT,
    /// OUTPUT INSERTED.x becomes RETURNING x, catalogue views become queries of SQLite's catalogue, functions map to SQLite's
    /// own or to the ones the Engine registers, + between strings becomes ||.
    /// </summary>
    public sealed class Rewriter
    {
        static readonly HashSet<string> TableHints = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "NOLOCK", "READUNCOMMITTED", "UPDLOCK", "ROWLOCK", "HOLDLOCK", "TABLOCK", "TABLOCKX", "PAGLOCK", "READPAST", "XLOCK", "SERIALIZABLE", "REPEATABLEREAD", "READCOMMITTED", "NOWAIT", "INDEX",
        };

        static readonly Dictionary<string, string> Renamed = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["ISNULL"] = "ifnull", ["SCOPE_IDENTITY"] = "last_insert_rowid", ["COUNT_BIG"] = "count", ["SYSDATETIME"] = "getdate",
            ["GETUTCDATE"] = "getutcdate", ["SYSUTCDATETIME"] = "getutcdate", ["SYSDATETIMEOFFSET"] = "getdate", ["NEWSEQUENTIALID"] = "newid",
        };

        readonly Engine e;
        readonly List<Tok> t;
        readonly Dictionary<int, string> castHint = new Dictionary<int, string>();
        public readonly Dictionary<string, string> Hints = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, string> PseudoTables;
        public string Returning;

        public Rewriter(Engine engine, List<Tok> tokens)
        {
            e = engine; t = tokens;
        }

        public string All() => Emit(0, t.Count) + (Returning != null ? " RETURNING " + Returning : "");

        public static int Match(List<Tok> t, int open)
        {
            int depth = 0;
            for (int i = open; i < t.Count; i++)
            {
                if (t[i].IsOp("(")) { depth++; }
                else if (t[i].IsOp(")") && --depth == 0) { return i; }
            }
            throw new SqlError(102, "Incorrect syntax near '('.");
        }

        /// <summary>Index of the first token in [from, to) at paren depth 0 that satisfies the test, or to.</summary>
        public static int Find(List<Tok> t, int from, int to, Func<Tok, bool> test)
        {
            int depth = 0;
            for (int i = from; i < to; i++)
            {
                if (depth == 0 && test(t[i])) { return i; }
                depth += t[i].IsOp("(") ? 1 : t[i].IsOp(")") ? -1 : 0;
            }
            return to;
        }

        /// <summary>Splits [from, to) at depth-0 commas into non-empty ranges.</summary>
        public static List<(int, int)> Split(List<Tok> t, int from, int to)
        {
            var r = new List<(int, int)>();
            while (from < to)
            {
                int c = Find(t, from, to, x => x.IsOp(","));
                if (c > from) { r.Add((from, c)); }
                from = c + 1;
            }
            return r;
        }

        bool Stringy(Tok x) => x != null && (x.Kind == K.Str || (x.Kind == K.Var && e.Vars.TryGetValue(x.Text, out object v) && v is string));

        public string Emit(int from, int to)
        {
            var sb = new StringBuilder();
            var limits = new Dictionary<int, string>();
            int depth = 0;
            for (int i = from; i < to; i++)
            {
                Tok x = t[i], next = i + 1 < to ? t[i + 1] : null, prev = i > from ? t[i - 1] : null;
                string s = x.Sql;
                if (x.IsName && x.Text.Equals("dbo", StringComparison.OrdinalIgnoreCase) && next != null && next.IsOp(".") && !(prev != null && prev.IsOp(".")))
                {
                    i++;
                    continue;
                }
                if (x.IsName && (x.Text.Equals("sys", StringComparison.OrdinalIgnoreCase) || x.Text.Equals("INFORMATION_SCHEMA", StringComparison.OrdinalIgnoreCase)) && next != null && next.IsOp(".") && i + 2 < to)
                {
                    s = Catalog.Sql(x.Text.ToUpperInvariant() + "." + t[i + 2].Text.ToUpperInvariant()) ?? (x.Text + "." + t[i + 2].Text);
                    i += 2;
                }
                else if (x.Kind == K.Word)
                {
                    string w = x.Upper;
                    if (w == "TOP" && next != null)
                    {
                        if (next.IsOp("("))
                        {
                            int c = Match(t, i + 1);
                            limits[depth] = Emit(i + 2, c);
                            i = c;
                        }
                        else
                        {
                            limits[depth] = next.Sql;
                            i++;
                        }
                        // PERCENT is dropped, so TOP (10) PERCENT returns at most 10 rows rather
                        // than ten percent of them as in SQL Server.
                        if (i + 1 < to && t[i + 1].Is("PERCENT")) { i++; }
                        continue;
                    }
                    else if (w == "OFFSET" && Find(t, i + 1, to, y => y.Is("ROWS") || y.Is("ROW")) is int r1 && r1 < to)
                    {
                        string off = Emit(i + 1, r1), lim = "-1";
                        i = r1;
                        if (i + 2 < to && t[i + 1].Is("FETCH"))
                        {
                            int r2 = Find(t, i + 3, to, y => y.Is("ROWS") || y.Is("ROW"));
                            lim = Emit(i + 3, r2);
                            i = r2 + (r2 + 1 < to && t[r2 + 1].Is("ONLY") ? 1 : 0);
                        }
                        s = "LIMIT " + lim + " OFFSET " + off;
                    }
                    else if (w == "OUTPUT" && depth == 0)
                    {
                        int end = Find(t, i + 1, to, y => y.Is("VALUES") || y.Is("SELECT") || y.Is("FROM") || y.Is("WHERE") || y.Is("DEFAULT") || y.Is("INTO"));
                        var parts = new List<string>();
                        foreach (var (a, b) in Split(t, i + 1, end))
                        {
                            // DELETED.x and INSERTED.x both become plain x in RETURNING, which in
                            // SQLite gives the values after the change. An UPDATE's DELETED.x
                            // therefore yields the new value, not the old one SQL Server outputs.
                            int k = (t[a].Is("INSERTED") || t[a].Is("DELETED")) && a + 2 < b && t[a + 1].IsOp(".") ? a + 2 : a;
                            parts.Add(Emit(k, b));
                        }
                        Returning = string.Join(", ", parts);
                        i = end - 1;
                        continue;
                    }
                    else if (next != null && next.IsOp("("))
                    {
                        s = Function(w, ref i, ref depth);
                    }
                    else if (w == "CURRENT_TIMESTAMP") { s = "getdate()"; }
                    else if (PseudoTables != null && PseudoTables.TryGetValue(w, out string pseudo)) { s = "(" + pseudo + ")"; }
                    else if (w == "INSERT" && next != null && !next.Is("INTO")) { s = "INSERT INTO"; }
                    else if (w == "DELETE" && next != null && next.IsName && !next.Is("FROM") && depth == 0 && !(prev != null && prev.Is("ON")))
                    {
                        s = "DELETE FROM";
                    }
                    else if (w == "COLLATE" && next != null)
                    {
                        // Only _CI in the collation name is looked at. Case-insensitive collations
                        // become NOCASE, which folds ASCII letters alone, and the accent or width
                        // sensitivity of SQL Server collations is lost.
                        s = "COLLATE " + (next.Text.Contains("_CI", StringComparison.OrdinalIgnoreCase) ? "NOCASE" : "BINARY");
                        i++;
                    }
                    else if (w == "WITH" && next != null && next.IsOp("(") && i + 2 < to && TableHints.Contains(t[i + 2].Text))
                    {
                        // Table hints are removed, so locking hints such as UPDLOCK or HOLDLOCK
                        // take no locks here, unlike in SQL Server.
                        i = Match(t, i + 1);
                        continue;
                    }
                    else if (w == "AS" && next != null && next.IsName && castHint.Remove(depth, out string hint)) { Hints.TryAdd(next.Text, hint); }
                    else if (w == "SELECT" || w == "FROM") { castHint.Remove(depth); }
                }
                else if (x.Kind == K.Var && x.Text.StartsWith("@@")) { s = SystemVariable(x.Text); }
                else if (x.IsOp("("))
                {
                    if (next != null && TableHints.Contains(next.Text) && i + 2 < to && t[i + 2].IsOp(")") && prev != null && prev.IsName)
                    {
                        i += 2;
                        continue;
                    }
                    depth++;
                }
                else if (x.IsOp(")"))
                {
                    if (limits.Remove(depth, out string lim)) { s = " LIMIT " + lim + " )"; }
                    castHint.Remove(depth);
                    depth--;
                }
                else if (x.IsOp(",")) { castHint.Remove(depth); }
                else if (x.IsOp("+") && (Stringy(prev) || Stringy(next))) { s = "||"; }
                else if (x.IsOp("!<")) { s = ">="; }
                else if (x.IsOp("!>")) { s = "<="; }
                sb.Append(s).Append(' ');
            }
            if (limits.TryGetValue(depth, out string top)) { sb.Append("LIMIT ").Append(top).Append(' '); }
            return sb.ToString();
        }

        string Function(string w, ref int i, ref int depth)
        {
            int open = i + 1, close = Match(t, open);
            switch (w)
            {
                case "CAST": case "TRY_CAST": case "CONVERT": case "TRY_CONVERT":
                {
                    bool conv = w.EndsWith("CONVERT");
                    int split = conv ? Find(t, open + 1, close, y => y.IsOp(",")) : Find(t, open + 1, close, y => y.Is("AS"));
                    int typeFrom = conv ? open + 1 : split + 1, typeTo = conv ? split : close;
                    int exprFrom = conv ? split + 1 : open + 1, exprTo = conv ? Find(t, split + 1, close, y => y.IsOp(",")) : split;
                    string type = string.Concat(t.Skip(typeFrom).Take(typeTo - typeFrom).Select(y => y.Text)).ToLowerInvariant();
                    string expr = Emit(exprFrom, exprTo);
                    i = close;
                    castHint[depth] = type;
                    string name = type.Split('(')[0];
                    // The length in a type such as varchar(10) is not applied, and a CONVERT style
                    // argument is dropped. Decimal, numeric and money become REAL, a binary
                    // floating-point value, so exact decimals are not kept. TRY_ forms behave as
                    // the plain ones: SQLite's CAST of non-numeric text to INTEGER gives 0,
                    // instead of SQL Server's conversion error or, for TRY_CAST, NULL.
                    return name switch
                    {
                        "bit" => "tobit(" + expr + ")",
                        "int" or "bigint" or "smallint" or "tinyint" => "CAST(" + expr + " AS INTEGER)",
                        "decimal" or "numeric" or "money" or "float" or "real" => "CAST(" + expr + " AS REAL)",
                        "datetime" or "datetime2" or "smalldatetime" or "datetimeoffset" => "todatetime(" + expr + ")",
                        "date" => "substr(todatetime(" + expr + "), 1, 10)",
                        "uniqueidentifier" => "upper(CAST(" + expr + " AS TEXT))",
                        "varbinary" or "binary" => "CAST(" + expr + " AS BLOB)",
                        _ => "CAST(" + expr + " AS TEXT)",
                    };
                }
                case "DATEADD": case "DATEDIFF": case "DATEPART": case "DATENAME":
                    depth++;
                    i = open + 1;
                    return w.ToLowerInvariant() + "( '" + t[open + 1].Text.ToLowerInvariant() + "'";
                case "HAS_PERMS_BY_NAME":
                {
                    int end = Find(t, open + 1, close, y => y.IsOp(","));
                    string arg = Emit(open + 1, end);
                    i = close;
                    return "(SELECT count(*) > 0 FROM sqlite_master WHERE name = objname(" + arg + ") COLLATE NOCASE OR " + arg + " = db_name())";
                }
                case "OBJECT_ID":
                {
                    int end = Find(t, open + 1, close, y => y.IsOp(","));
                    string arg = Emit(open + 1, end);
                    i = close;
                    return "(SELECT objid(name) FROM sqlite_master WHERE name = objname(" + arg + ") COLLATE NOCASE AND type IN ('table', 'view', 'trigger') " +
                        "UNION ALL SELECT objid(name) FROM _sqlsrv_meta WHERE name = objname(" + arg + ") COLLATE NOCASE AND kind <> 'SEED' LIMIT 1)";
                }
                default:
                    return Renamed.TryGetValue(w, out string r) ? r : t[i].Text;
            }
        }

        string SystemVariable(string v)
        {
            switch (v)
            {
                // changes() counts only the rows of the last INSERT, UPDATE or DELETE, so after a
                // SELECT it differs from SQL Server, which sets @@ROWCOUNT to the rows selected.
                case "@@rowcount": return "changes()";
                case "@@identity": return "last_insert_rowid()";
                case "@@trancount": return e.TranCount.ToString();
                case "@@version": return "'" + Engine.Version + "'";
                case "@@spid": return e.Spid.ToString();
                case "@@servername": return "'" + Tds.ServerName + "'";
                case "@@language": return "'us_english'";
                // @@DATEFIRST stays 7, and @@ERROR, @@FETCH_STATUS and @@NESTLEVEL are always 0,
                // whatever SET DATEFIRST, a failed statement, a cursor fetch or a nested call
                // would give in SQL Server.
                case "@@datefirst": return "7";
                case "@@max_precision": return "38";
                case "@@error": case "@@fetch_status": case "@@nestlevel": return "0";
                default: throw new SqlError(137, "Must declare the scalar variable \"" + v + "\".");
            }
        }
    }

    /// <summary>Queries that answer SQL Server's catalogue views from SQLite's catalogue and the stand-in's constraint records.</summary>
    public static class Catalog
    {
        const string UserTables = "type = 'table' AND name NOT LIKE 'sqlite%' AND name NOT LIKE '\\_sqlsrv%' ESCAPE '\\'";
        const string Columns = "FROM sqlite_master m JOIN pragma_table_info(m.name) c WHERE m.type = 'table' AND m.name NOT LIKE 'sqlite%' AND m.name NOT LIKE '\\_sqlsrv%' ESCAPE '\\'";

        /// <summary>
        /// Only the views listed have an answer; any other sys or INFORMATION_SCHEMA view gives
        /// null, and the Rewriter then emits its name as written. Every object is reported in
        /// schema dbo (schema_id 1), and sys.schemas lists only dbo, INFORMATION_SCHEMA and sys,
        /// whereas SQL Server also has guest and the fixed role schemas.
        /// </summary>
        public static string Sql(string view) => view switch
        {
            "INFORMATION_SCHEMA.TABLES" =>
                "(SELECT db_name() AS TABLE_CATALOG, 'dbo' COLLATE NOCASE AS TABLE_SCHEMA, name COLLATE NOCASE AS TABLE_NAME, " +
                "CASE type WHEN 'view' THEN 'VIEW' ELSE 'BASE TABLE' END AS TABLE_TYPE FROM sqlite_master WHERE " + UserTables.Replace("type = 'table'", "type IN ('table', 'view')") + ")",
            "INFORMATION_SCHEMA.COLUMNS" =>
                "(SELECT db_name() AS TABLE_CATALOG, 'dbo' COLLATE NOCASE AS TABLE_SCHEMA, m.name COLLATE NOCASE AS TABLE_NAME, c.name COLLATE NOCASE AS COLUMN_NAME, " +
                "c.cid + 1 AS ORDINAL_POSITION, c.dflt_value AS COLUMN_DEFAULT, CASE WHEN c.\"notnull\" OR c.pk THEN 'NO' ELSE 'YES' END AS IS_NULLABLE, " +
                "sqltype(c.type) AS DATA_TYPE, sqltypelen(c.type) AS CHARACTER_MAXIMUM_LENGTH " + Columns + ")",
            "INFORMATION_SCHEMA.REFERENTIAL_CONSTRAINTS" =>
                "(SELECT db_name() AS CONSTRAINT_CATALOG, 'dbo' COLLATE NOCASE AS CONSTRAINT_SCHEMA, name AS CONSTRAINT_NAME, table_name AS TABLE_NAME FROM _sqlsrv_meta WHERE kind = 'F')",
            "SYS.TABLES" =>
                "(SELECT name COLLATE NOCASE AS name, objid(name) AS object_id, 1 AS schema_id, 'U' AS type, 'USER_TABLE' AS type_desc FROM sqlite_master WHERE " + UserTables + ")",
            "SYS.OBJECTS" or "SYS.ALL_OBJECTS" =>
                "(SELECT name COLLATE NOCASE AS name, objid(name) AS object_id, 1 AS schema_id, CASE type WHEN 'table' THEN 'U' WHEN 'view' THEN 'V' ELSE 'TR' END AS type, " +
                "CASE type WHEN 'trigger' THEN objid(tbl_name) ELSE 0 END AS parent_object_id FROM sqlite_master WHERE type IN ('table', 'view', 'trigger') AND name NOT LIKE 'sqlite%' AND name NOT LIKE '\\_sqlsrv%' ESCAPE '\\' " +
                "UNION ALL SELECT name, objid(name), 1, CASE kind WHEN 'UQ' THEN 'UQ' WHEN 'PK' THEN 'PK' ELSE kind END, objid(table_name) FROM _sqlsrv_meta WHERE kind <> 'SEED')",
            "SYS.COLUMNS" or "SYS.ALL_COLUMNS" =>
                "(SELECT objid(m.name) AS object_id, c.name COLLATE NOCASE AS name, c.cid + 1 AS column_id, CASE WHEN c.\"notnull\" OR c.pk THEN 0 ELSE 1 END AS is_nullable, " +
                "CASE WHEN upper(c.type) = 'INTEGER' AND c.pk THEN 1 ELSE 0 END AS is_identity, sqltype(c.type) AS type_name, sqltypelen(c.type) AS max_length " + Columns + ")",
            "SYS.TRIGGERS" =>
                "(SELECT name COLLATE NOCASE AS name, objid(name) AS object_id, objid(tbl_name) AS parent_id, 0 AS is_disabled FROM sqlite_master WHERE type = 'trigger')",
            "SYS.FOREIGN_KEYS" =>
                "(SELECT name COLLATE NOCASE AS name, objid(name) AS object_id, objid(table_name) AS parent_object_id FROM _sqlsrv_meta WHERE kind = 'F')",
            "SYS.SCHEMAS" =>
                "(SELECT 'dbo' COLLATE NOCASE AS name, 1 AS schema_id UNION ALL SELECT 'INFORMATION_SCHEMA', 3 UNION ALL SELECT 'sys', 4)",
            "SYS.DATABASES" =>
                "(SELECT value COLLATE NOCASE AS name, key + 1 AS database_id FROM json_each(dbnames()))",
            _ => null,
        };
    }
}
