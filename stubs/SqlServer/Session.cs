// STAND-IN for Microsoft SQL Server: one connection's state and the statements it runs
// (variables, IF, transactions of T-SQL and of SqlTransaction, SELECT/INSERT/UPDATE/DELETE, the few procedures the program calls,
// and the bulk load that SqlBulkCopy sends).
using System.Globalization;
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn;

class Session
{
    readonly Catalog catalog;
    public readonly SqliteConnection Db;
    public readonly string Database;
    readonly Dictionary<string, (SqlType type, object value)> vars = new(StringComparer.OrdinalIgnoreCase);
    readonly HashSet<string> attached = new(StringComparer.OrdinalIgnoreCase);
    bool nocount, fmtonly;
    int trancount;
    long api, lastApi; // the descriptor of a transaction begun by SqlTransaction (0: none)
    long lastCount;
    byte doneToken = 0xFD;
    TdsWriter w = new();
    (string sql, List<Column> cols)? bulk;

    public Session(Catalog catalog, SqliteConnection db, string database)
    {
        this.catalog = catalog;
        Db = db;
        Database = database;
        Attach("master");
    }

    // ---------------------------------------------------------------- names

    static string Q(string n) => Translator.Q(n);

    void Attach(string db)
    {
        if (db.Equals(Database, StringComparison.OrdinalIgnoreCase) || attached.Contains(db)) return;
        if (!db.Equals("master", StringComparison.OrdinalIgnoreCase) && !File.Exists(catalog.FileOf(db)))
        {
            try { catalog.Ensure(db); }
            catch (SqlError) { throw new SqlError(911, $"Database '{db}' does not exist. Make sure that the name is entered correctly."); }
        }
        Catalog.Run(Db, $"ATTACH DATABASE '{catalog.FileOf(db).Replace("'", "''")}' AS {Q(db.ToUpperInvariant())}");
        attached.Add(db);
    }

    static string Part(Identifier i) => string.IsNullOrEmpty(i?.Value) ? null : i.Value;

    string Alias(string db) => db == null || db.Equals(Database, StringComparison.OrdinalIgnoreCase) ? "main" : db.ToUpperInvariant();

    List<Column> Columns(string alias, string table)
    {
        var cols = new List<Column>();
        using var cmd = Db.CreateCommand();
        cmd.CommandText = $"PRAGMA {Q(alias)}.table_info({Q(table)})";
        using var r = cmd.ExecuteReader();
        while (r.Read()) cols.Add(new Column(r.GetString(1), Translator.ParseDecl(r.GetString(2))));
        return cols;
    }

    /// <summary>A table named in one to four parts, as SQLite SQL with its columns; a server part must be a linked server.</summary>
    public (string sql, List<Column> cols) Table(SchemaObjectName n)
    {
        var server = Part(n.ServerIdentifier);
        var name = n.BaseIdentifier.Value;
        if (server != null && !Registered(server, " AND is_linked = 1"))
            throw new SqlError(7202, $"Could not find server '{server}' in sys.servers. Verify that the correct server name was specified. If necessary, execute the stored procedure sp_addlinkedserver to add the server to sys.servers.", 11);
        // Any object in schema sys is looked up in the master file, which here holds only the
        // servers table, so SQL Server's other catalog views give an invalid object name.
        var alias = n.SchemaIdentifier?.Value.Equals("sys", StringComparison.OrdinalIgnoreCase) == true ? "master" : Alias(Part(n.DatabaseIdentifier));
        var cols = Columns(alias, name);
        if (cols.Count == 0) throw new SqlError(208, $"Invalid object name '{string.Join(".", n.Identifiers.Select(i => i.Value))}'.");
        return ($"{Q(alias)}.{Q(name)}", cols);
    }

    bool Registered(string server, string condition)
    {
        using var cmd = Db.CreateCommand();
        cmd.CommandText = "SELECT COUNT(*) FROM master.servers WHERE name = $s" + condition;
        cmd.Parameters.AddWithValue("$s", server);
        return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
    }

    /// <summary>Attaches every database that the batch names (SQLite cannot attach inside a transaction).</summary>
    class Names : TSqlFragmentVisitor
    {
        public readonly List<SchemaObjectName> Found = new();
        public override void Visit(SchemaObjectName node) => Found.Add(node);
    }

    // ---------------------------------------------------------------- variables

    public string Variable(string name)
    {
        if (!vars.ContainsKey(name)) throw new SqlError(137, $"Must declare the scalar variable \"{name}\".", 15);
        return name;
    }

    public SqlType VariableType(string name) => vars[name].type;

    public string Global(string name) => name.ToUpperInvariant() switch
    {
        "@@ERROR" => "0",
        "@@TRANCOUNT" => trancount.ToString(CultureInfo.InvariantCulture),
        "@@ROWCOUNT" => lastCount.ToString(CultureInfo.InvariantCulture),
        _ => throw new SqlError(137, $"Must declare the scalar variable \"{name}\".", 15),
    };

    SqliteCommand Cmd(string sql)
    {
        var c = Db.CreateCommand();
        c.CommandText = sql;
        foreach (var (k, v) in vars) c.Parameters.AddWithValue(k, Bind(v.value));
        return c;
    }

    static object Bind(object v) => v switch
    {
        null => DBNull.Value,
        DateTime d => d.ToString(Dates.Format, CultureInfo.InvariantCulture),
        bool b => b ? 1 : 0,
        decimal m => (double)m,
        _ => v,
    };

    /// <summary>A value converted to a SQL Server type, failing as SQL Server does.</summary>
    public static object Value(object v, SqlType t)
    {
        if (v == null || v is DBNull) return null;
        try
        {
            switch (t.Kind)
            {
                case T.Int: return v is string s ? int.Parse(s.Trim(), CultureInfo.InvariantCulture) : v is bool b ? (b ? 1 : 0) : Convert.ToInt32(v, CultureInfo.InvariantCulture);
                case T.BigInt: return v is string s2 ? long.Parse(s2.Trim(), CultureInfo.InvariantCulture) : Convert.ToInt64(v, CultureInfo.InvariantCulture);
                // Any string other than "1", "true" or "True" becomes false, so "TRUE" or "abc"
                // give false here, whereas SQL Server accepts TRUE and FALSE in any case and fails
                // on text it cannot convert.
                case T.Bit: return v is string s3 ? s3.Trim() is "1" or "true" or "True" : Convert.ToDouble(v, CultureInfo.InvariantCulture) != 0;
                // Math.Round rounds halves to even, so 2.345 at scale 2 gives 2.34 here but 2.35
                // in SQL Server, and a value too large for the declared precision is kept instead
                // of raising an arithmetic overflow.
                case T.Decimal: return Math.Round(Convert.ToDecimal(v, CultureInfo.InvariantCulture), t.Scale);
                case T.Float: return Convert.ToDouble(v, CultureInfo.InvariantCulture);
                case T.DateTime: return Functions.ToDate(v);
                case T.Binary: return v;
                default: return v is DateTime d ? d.ToString(Dates.Format, CultureInfo.InvariantCulture) : v is bool b2 ? (b2 ? "1" : "0") : Convert.ToString(v, CultureInfo.InvariantCulture);
            }
        }
        catch (FormatException)
        {
            throw new SqlError(245, $"Conversion failed when converting the nvarchar value '{v}' to data type {Translator.Decl(t)}.");
        }
    }

    object Scalar(string sql)
    {
        using var c = Cmd(sql);
        return c.ExecuteScalar();
    }

    void Assign(string name, ScalarExpression e)
    {
        var type = vars[Variable(name)].type;
        var (sql, _) = new Translator(this).Expr(e, new Scope());
        vars[name] = (type, Value(Scalar("SELECT " + sql), type));
    }

    // ---------------------------------------------------------------- batches

    /// <summary>Runs a script (several batches split by GO) without a client, as when a database is built.</summary>
    public void ExecuteScript(string sql)
    {
        w = new TdsWriter();
        Run(sql, null);
    }

    /// <summary>Runs a SQL batch, or the statement of sp_executesql with its parameters; the tokens go to the response.</summary>
    public void Run(string sql, Dictionary<string, (SqlType, object)> parameters)
    {
        var script = Parse(sql);
        var names = new Names();
        script.Accept(names);
        foreach (var n in names.Found)
        {
            if (Part(n.DatabaseIdentifier) != null) Attach(n.DatabaseIdentifier.Value);
        }
        foreach (var batch in script.Batches)
        {
            vars.Clear();
            if (parameters != null) foreach (var (k, v) in parameters) vars[k] = v;
            foreach (var st in batch.Statements) Exec(st);
        }
    }

    static TSqlScript Parse(string sql)
    {
        var parser = new TSql160Parser(true);
        var fragment = parser.Parse(new StringReader(sql), out var errors);
        if (errors.Count > 0) throw new SqlError(102, errors[0].Message, 15);
        return (TSqlScript)fragment;
    }

    void Done(int curCmd, long count) =>
        w.Done(TdsWriter.DoneMore | (nocount ? 0 : TdsWriter.DoneCount), curCmd, nocount ? 0 : count, doneToken);

    void Exec(TSqlStatement st)
    {
        switch (st)
        {
            case DeclareVariableStatement d:
                foreach (var el in d.Declarations)
                {
                    // Declaring a name that already exists in the batch just replaces it here,
                    // whereas SQL Server rejects the batch because the variable is already
                    // declared.
                    vars[el.VariableName.Value] = (Translator.TypeOf(el.DataType), null);
                    if (el.Value != null) Assign(el.VariableName.Value, el.Value);
                }
                break;
            case SetVariableStatement s: Assign(s.Variable.Name, s.Expression); break;
            case PredicateSetStatement p:
                // Only NOCOUNT and FMTONLY are kept; every other SET option of this kind is
                // accepted and ignored, unlike SQL Server, which applies it.
                if (p.Options.HasFlag(SetOptions.NoCount)) nocount = p.IsOn;
                if (p.Options.HasFlag(SetOptions.FmtOnly)) fmtonly = p.IsOn;
                break;
            case SelectStatement s: Select(s); break;
            case InsertStatement i: Dml(Insert(i.InsertSpecification), 0xC3); break;
            case UpdateStatement u: Dml(Update(u.UpdateSpecification), 0xC5); break;
            case DeleteStatement d: Dml(Delete(d.DeleteSpecification), 0xC4); break;
            case IfStatement f:
                if (Convert.ToInt64(Scalar($"SELECT CASE WHEN {new Translator(this).Bool(f.Predicate, new Scope())} THEN 1 ELSE 0 END")) == 1) Exec(f.ThenStatement);
                else if (f.ElseStatement != null) Exec(f.ElseStatement);
                break;
            case BeginEndBlockStatement b: foreach (var x in b.StatementList.Statements) Exec(x); break;
            case BeginTransactionStatement:
                if (trancount++ == 0) Catalog.Run(Db, "BEGIN");
                break;
            case CommitTransactionStatement:
                if (trancount == 0) throw new SqlError(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
                if (--trancount == 0) Catalog.Run(Db, "COMMIT");
                break;
            case RollbackTransactionStatement:
                if (trancount == 0) throw new SqlError(3903, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
                trancount = 0;
                Catalog.Run(Db, "ROLLBACK");
                break;
            case ExecuteStatement e when e.ExecuteSpecification.ExecutableEntity is ExecutableProcedureReference p:
                Procedure(p.ProcedureReference.ProcedureReference.Name.BaseIdentifier.Value,
                    p.Parameters.Select(x => (x.Variable?.Name, Value(Scalar("SELECT " + new Translator(this).Expr(x.ParameterValue, new Scope()).sql), SqlType.NVarChar))).ToList());
                break;
            case InsertBulkStatement b:
                bulk = Table(b.To);
                w.Done(TdsWriter.DoneMore, 0, 0, doneToken);
                break;
            case CreateTableStatement c: CreateTable(c); break;
            default: throw new SqlError(102, $"Statement '{st.GetType().Name}' is not supported by this stand-in.");
        }
    }

    void Select(SelectStatement s)
    {
        var assigns = new List<string>();
        var (sql, cols) = new Translator(this).Query(s.QueryExpression, null, assigns);
        // A SELECT that assigns variables returns without updating lastCount, so @@ROWCOUNT keeps
        // the count of an earlier statement, whereas SQL Server sets it to the rows read.
        if (assigns.Count > 0)
        {
            using var c = Cmd(sql);
            using var r = c.ExecuteReader();
            while (r.Read())
                for (int i = 0; i < assigns.Count; i++)
                {
                    var type = vars[assigns[i]].type;
                    vars[assigns[i]] = (type, Value(r.GetValue(i), type));
                }
            return;
        }
        w.ColMetadata(cols);
        long n = 0;
        if (!fmtonly)
        {
            using var c = Cmd(sql);
            using var r = c.ExecuteReader();
            var values = new object[cols.Count];
            while (r.Read())
            {
                for (int i = 0; i < cols.Count; i++) values[i] = Value(r.GetValue(i), cols[i].Type);
                w.Row(cols, values);
                n++;
            }
        }
        lastCount = n;
        Done(0xC1, n);
    }

    void Dml(string sql, int curCmd)
    {
        using var c = Cmd(sql);
        int n = c.ExecuteNonQuery();
        lastCount = n;
        Done(curCmd, n);
    }

    SqlType ColumnType(List<Column> cols, string name) =>
        cols.FirstOrDefault(c => c.Name.Equals(name, StringComparison.OrdinalIgnoreCase))?.Type ?? throw new SqlError(207, $"Invalid column name '{name}'.");

    string Insert(InsertSpecification i)
    {
        var (target, tcols) = Table(((NamedTableReference)i.Target).SchemaObject);
        var names = i.Columns.Count > 0 ? i.Columns.Select(c => c.MultiPartIdentifier.Identifiers[^1].Value).ToList() : tcols.Select(c => c.Name).ToList();
        var types = names.Select(n => ColumnType(tcols, n)).ToList();
        var tr = new Translator(this);
        string source;
        switch (i.InsertSource)
        {
            case ValuesInsertSource v:
                source = "VALUES " + string.Join(", ", v.RowValues.Select(r =>
                {
                    if (r.ColumnValues.Count != names.Count) throw new SqlError(213, "Column name or number of supplied values does not match table definition.");
                    return "(" + string.Join(", ", r.ColumnValues.Select((x, k) => Translator.Convert(tr.Expr(x, new Scope()).sql, types[k]))) + ")";
                }));
                break;
            case SelectInsertSource s:
                {
                    var (q, qc) = tr.Query(s.Select, null);
                    if (qc.Count != names.Count)
                        throw new SqlError(qc.Count < names.Count ? 120 : 121, $"The select list for the INSERT statement contains {(qc.Count < names.Count ? "fewer" : "more")} items than the insert list. The number of SELECT values must match the number of INSERT columns.", 15);
                    source = "SELECT " + string.Join(", ", qc.Select((c, k) => Translator.Convert("q." + Q(c.Name == "" ? "c" + k : c.Name), types[k]))) + $" FROM ({q}) AS q";
                    break;
                }
            default: throw new SqlError(102, "This INSERT form is not supported by this stand-in.");
        }
        return $"INSERT INTO {target} ({string.Join(", ", names.Select(Q))}) {source}";
    }

    string Update(UpdateSpecification u)
    {
        if (u.FromClause != null) throw new SqlError(102, "UPDATE ... FROM is not supported by this stand-in.");
        var target = (NamedTableReference)u.Target;
        var (sql, cols) = Table(target.SchemaObject);
        var name = target.Alias?.Value ?? target.SchemaObject.BaseIdentifier.Value;
        var sc = new Scope();
        sc.Sources.Add(new Source { Name = name, Cols = cols });
        var tr = new Translator(this);
        var sets = u.SetClauses.Select(x =>
        {
            var a = x as AssignmentSetClause ?? throw new SqlError(102, "This SET form is not supported by this stand-in.");
            var col = a.Column.MultiPartIdentifier.Identifiers[^1].Value;
            return $"{Q(col)} = {Translator.Convert(tr.Expr(a.NewValue, sc).sql, ColumnType(cols, col))}";
        });
        var where = u.WhereClause == null ? "" : " WHERE " + tr.Bool(u.WhereClause.SearchCondition, sc);
        return $"UPDATE {sql} AS {Q(name)} SET {string.Join(", ", sets)}{where}";
    }

    string Delete(DeleteSpecification d)
    {
        var target = (NamedTableReference)d.Target;
        var (sql, cols) = Table(target.SchemaObject);
        var name = target.Alias?.Value ?? target.SchemaObject.BaseIdentifier.Value;
        var tr = new Translator(this);
        var sc = new Scope();
        if (d.FromClause == null)
        {
            sc.Sources.Add(new Source { Name = name, Cols = cols });
            return $"DELETE FROM {sql} AS {Q(name)}" + (d.WhereClause == null ? "" : " WHERE " + tr.Bool(d.WhereClause.SearchCondition, sc));
        }
        // DELETE t FROM t INNER JOIN ...: the rows of t that the join finds.
        var from = string.Join(", ", d.FromClause.TableReferences.Select(t => tr.From(t, sc)));
        var where = d.WhereClause == null ? "" : " WHERE " + tr.Bool(d.WhereClause.SearchCondition, sc);
        return $"DELETE FROM {sql} WHERE rowid IN (SELECT {Q(name)}.rowid FROM {from}{where})";
    }

    void CreateTable(CreateTableStatement c)
    {
        var tr = new Translator(this);
        var cols = c.Definition.ColumnDefinitions.Select(d =>
        {
            var def = d.DefaultConstraint == null ? "" : " DEFAULT (" + tr.Expr(d.DefaultConstraint.Expression, new Scope()).sql + ")";
            // Only the column type, NOT NULL and DEFAULT reach SQLite; PRIMARY KEY, UNIQUE,
            // IDENTITY, checks and table constraints are dropped, so, unlike in SQL Server, they
            // are neither enforced nor filled in.
            var notNull = d.Constraints.OfType<NullableConstraintDefinition>().Any(n => !n.Nullable) ? " NOT NULL" : "";
            return $"{Q(d.ColumnIdentifier.Value)} {Translator.Decl(Translator.TypeOf(d.DataType))}{notNull}{def}";
        });
        Catalog.Run(Db, $"CREATE TABLE {Q(Alias(Part(c.SchemaObjectName.DatabaseIdentifier)))}.{Q(c.SchemaObjectName.BaseIdentifier.Value)} ({string.Join(", ", cols)})");
    }

    // ---------------------------------------------------------------- procedures

    void Procedure(string name, List<(string name, object value)> args)
    {
        object Arg(int i, string n) => args.FirstOrDefault(a => n.Equals(a.name, StringComparison.OrdinalIgnoreCase)).value
                                       ?? (args.Count > i && args[i].name == null ? args[i].value : null);
        switch (name.ToLowerInvariant())
        {
            case "sp_addlinkedserver":
                {
                    var server = (string)Arg(0, "@server");
                    if (Registered(server, "")) throw new SqlError(15028, $"The server '{server}' already exists.");
                    using (var c = Db.CreateCommand())
                    {
                        c.CommandText = "INSERT INTO master.servers (name, product, data_source, is_linked) VALUES ($s, $p, IFNULL($d, $s), 1)";
                        c.Parameters.AddWithValue("$s", server);
                        c.Parameters.AddWithValue("$p", Arg(1, "@srvproduct") ?? DBNull.Value);
                        c.Parameters.AddWithValue("$d", Arg(3, "@datasrc") ?? DBNull.Value);
                        c.ExecuteNonQuery();
                    }
                    break;
                }
            case "sp_tablecollations_100":
                {
                    var table = ((string)Arg(0, "@object")).Split('.')[^1].Trim('[', ']');
                    var cols = Columns(Alias(null), table);
                    var meta = new List<Column> { new("colid", SqlType.Int), new("name", SqlType.NVarChar), new("tds_collation", SqlType.Binary), new("collation", SqlType.NVarChar) };
                    w.ColMetadata(meta);
                    // Every string column reports the fixed SQL_Latin1_General_CP1_CI_AS
                    // collation, whereas SQL Server reports each column's own collation.
                    for (int i = 0; i < cols.Count; i++)
                        w.Row(meta, new object[] { i + 1, cols[i].Name, cols[i].Type.IsString ? TdsWriter.Collation : null, cols[i].Type.IsString ? "SQL_Latin1_General_CP1_CI_AS" : null });
                    w.Done(TdsWriter.DoneMore | TdsWriter.DoneCount, 0xC1, cols.Count, doneToken);
                    break;
                }
            default: throw new SqlError(2812, $"Could not find stored procedure '{name}'.");
        }
    }

    // ---------------------------------------------------------------- requests from the client

    /// <summary>Answers a SQL batch or an RPC request; errors end the request as SQL Server reports them.</summary>
    public byte[] Request(byte type, byte[] data, bool reset)
    {
        w = new TdsWriter();
        if (reset) { Reset(); }
        bool rpc = type == 3;
        doneToken = rpc ? (byte)0xFF : (byte)0xFD;
        try
        {
            var r = new TdsReader(data);
            if (type == 7) BulkLoad(r);
            else if (type == 14) Transaction(r);
            else
            {
                r.SkipAllHeaders();
                if (rpc) Rpc(r);
                else Run(Encoding(r), null);
            }
            if (rpc) { w.U8(0x79); w.I32(0); w.Done(0, 0, 0, 0xFE); }
            else w.Done(0, 0, 0);
        }
        catch (Exception e) when (e is SqlError or SqliteException or InvalidCastException or OverflowException or FormatException)
        {
            // Any of these errors ends the request and rolls back an open transaction here,
            // whereas SQL Server by default goes on with the batch after many statement errors and
            // keeps the transaction open.
            var err = e as SqlError ?? new SqlError(e is SqliteException ? 50000 : 8114, e.Message);
            Console.Error.WriteLine($"error {err.Number}: {err.Message}");
            w.Info(true, err.Number, err.Message, catalog.Settings.ServerName, err.Class);
            if (trancount > 0) { trancount = 0; Catalog.Run(Db, "ROLLBACK"); }
            if (api != 0) { w.EnvChange(10, 0, api); api = 0; }
            if (rpc) { w.U8(0x79); w.I32(-6); }
            w.Done(TdsWriter.DoneError, 0, 0, rpc ? (byte)0xFE : (byte)0xFD);
        }
        return w.ToArray();
    }

    static string Encoding(TdsReader r) => System.Text.Encoding.Unicode.GetString(r.Buf, r.Pos, r.Buf.Length - r.Pos);

    void Reset()
    {
        if (trancount > 0) { trancount = 0; Catalog.Run(Db, "ROLLBACK"); }
        api = 0;
        nocount = fmtonly = false;
    }

    void Rpc(TdsReader r)
    {
        int len = r.U16();
        // Of the procedure ids the client may send instead of a name, only 10 (sp_executesql) is
        // known. Any other id becomes sp_unknown and fails as a missing procedure, though SQL
        // Server supports the others too.
        string name = len == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "sp_unknown") : r.Ucs2(len);
        r.U16();
        var args = new List<(string name, SqlType type, object value)>();
        while (r.More && r.Buf[r.Pos] != 0xFF && r.Buf[r.Pos] != 0x80)
        {
            var pname = r.Ucs2(r.U8());
            // The parameter status flags are skipped, so an OUTPUT parameter is never sent back to
            // the client, unlike in SQL Server.
            r.U8();
            var (tok, ptype) = r.TypeInfo();
            args.Add((pname == "" ? null : pname, ptype, r.Value(tok, ptype)));
        }
        if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
        {
            var ps = args.Skip(2).ToDictionary(a => a.name, a => (a.type.Kind == T.NVarChar ? SqlType.NVarChar : a.type, a.value), StringComparer.OrdinalIgnoreCase);
            Run((string)args[0].value, ps);
        }
        else Procedure(name, args.Select(a => (a.name, a.value)).ToList());
    }

    /// <summary>A transaction manager request of SqlTransaction: begin (5), commit (7) or roll back (8) the whole
    /// transaction; the client learns its descriptor from the ENVCHANGE.</summary>
    void Transaction(TdsReader r)
    {
        r.SkipAllHeaders();
        int request = r.U16();
        if (request == 5)
        {
            if (trancount++ == 0) Catalog.Run(Db, "BEGIN");
            api = ++lastApi;
            w.EnvChange(8, api, 0);
            return;
        }
        if (request != 7 && request != 8) throw new SqlError(102, $"Transaction request {request} is not supported by this stand-in.");
        if (trancount == 0) throw new SqlError(request == 7 ? 3902 : 3903, $"The {(request == 7 ? "COMMIT" : "ROLLBACK")} TRANSACTION request has no corresponding BEGIN TRANSACTION.");
        trancount = 0;
        Catalog.Run(Db, request == 7 ? "COMMIT" : "ROLLBACK");
        w.EnvChange((byte)(request == 7 ? 9 : 10), 0, api);
        api = 0;
    }

    void BulkLoad(TdsReader r)
    {
        if (bulk == null) throw new SqlError(4804, "While reading current row from host, a premature end-of-message was encountered.");
        var (table, tcols) = bulk.Value;
        bulk = null;
        if (r.U8() != 0x81) throw new SqlError(4804, "The bulk load has no column metadata.");
        int count = r.U16();
        var cols = new List<(string name, byte tok, SqlType type)>();
        for (int i = 0; i < count; i++)
        {
            r.I32(); r.U16();
            var (tok, type) = r.TypeInfo();
            cols.Add((r.Ucs2(r.U8()), tok, type));
        }
        var names = cols.Select(c => c.name).ToList();
        var types = names.Select(n => ColumnType(tcols, n)).ToList();
        using var c = Db.CreateCommand();
        c.CommandText = $"INSERT INTO {table} ({string.Join(", ", names.Select(Q))}) VALUES ({string.Join(", ", names.Select((_, i) => "$p" + i))})";
        long rows = 0;
        while (r.More && r.Buf[r.Pos] == 0xD1)
        {
            r.U8();
            c.Parameters.Clear();
            for (int i = 0; i < cols.Count; i++)
                c.Parameters.AddWithValue("$p" + i, Bind(Value(r.Value(cols[i].tok, cols[i].type), types[i])));
            c.ExecuteNonQuery();
            rows++;
        }
        w.Done(TdsWriter.DoneMore | TdsWriter.DoneCount, 0xF0, rows);
    }
}
