// STAND-IN for Microsoft SQL Server: turns the T-SQL that the program sends (parsed by ScriptDom)
// into SQLite SQL, keeping the SQL Server type of every expression so that results go back typed.
using System.Globalization;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn;

class Source
{
    public string Name;
    public List<Column> Cols;
}

class Scope
{
    public Scope Outer;
    public readonly List<Source> Sources = new();
    public List<Column> Aliases = new();
}

class Translator
{
    readonly Session session;
    public Translator(Session session) { this.session = session; }

    public static string Q(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";
    static string Lit(string s) => "'" + s.Replace("'", "''") + "'";

    // ---------------------------------------------------------------- types

    public static SqlType TypeOf(DataTypeReference d)
    {
        if (d is not SqlDataTypeReference s) return SqlType.NVarChar;
        int P(int i, int def) => s.Parameters.Count > i && s.Parameters[i] is IntegerLiteral l ? int.Parse(l.Value) : def;
        // SmallInt and TinyInt become Int, and Date, SmallDateTime and DateTime2 all become
        // DateTime, so SQL Server's range limits and separate date type are not kept. Types not
        // listed fall back to NVarChar.
        return s.SqlDataTypeOption switch
        {
            SqlDataTypeOption.Int or SqlDataTypeOption.SmallInt or SqlDataTypeOption.TinyInt => SqlType.Int,
            SqlDataTypeOption.BigInt => SqlType.BigInt,
            SqlDataTypeOption.Bit => SqlType.Bit,
            SqlDataTypeOption.Decimal or SqlDataTypeOption.Numeric => new SqlType(T.Decimal, (byte)P(0, 18), (byte)P(1, 0)),
            SqlDataTypeOption.Money or SqlDataTypeOption.SmallMoney => new SqlType(T.Decimal, 19, 4),
            SqlDataTypeOption.Float or SqlDataTypeOption.Real => SqlType.Float,
            SqlDataTypeOption.DateTime or SqlDataTypeOption.SmallDateTime or SqlDataTypeOption.Date or SqlDataTypeOption.DateTime2 => SqlType.DateTime,
            SqlDataTypeOption.Binary or SqlDataTypeOption.VarBinary or SqlDataTypeOption.Image => new SqlType(T.Binary, Length: 8000),
            _ => SqlType.NVarChar,
        };
    }

    /// <summary>The declared type that a stand-in table keeps for a column (read back by ParseDecl).</summary>
    public static string Decl(SqlType t) => t.Kind switch
    {
        T.Int => "int", T.BigInt => "bigint", T.Bit => "bit", T.Float => "float", T.DateTime => "datetime",
        T.Decimal => $"decimal({t.Precision},{t.Scale})", T.Binary => "varbinary", _ => "nvarchar COLLATE NOCASE",
    };

    public static SqlType ParseDecl(string decl)
    {
        var d = decl.ToLowerInvariant();
        if (d.StartsWith("decimal("))
        {
            var ps = d[8..d.IndexOf(')')].Split(',');
            return new SqlType(T.Decimal, byte.Parse(ps[0]), byte.Parse(ps[1]));
        }
        return d switch
        {
            "int" => SqlType.Int, "integer" => SqlType.BigInt, "bigint" => SqlType.BigInt, "bit" => SqlType.Bit, "float" => SqlType.Float,
            "datetime" => SqlType.DateTime, "varbinary" => SqlType.Binary, _ => SqlType.NVarChar,
        };
    }

    static SqlType Wider(SqlType a, SqlType b)
    {
        if (a == null) return b;
        if (b == null) return a;
        if (a.Kind == T.Float || b.Kind == T.Float) return SqlType.Float;
        if (a.Kind == T.Decimal || b.Kind == T.Decimal)
            return new SqlType(T.Decimal, 38, Math.Max(a.Kind == T.Decimal ? a.Scale : (byte)0, b.Kind == T.Decimal ? b.Scale : (byte)0));
        if (a.Kind == T.BigInt || b.Kind == T.BigInt) return SqlType.BigInt;
        if (a.Kind == T.DateTime || b.Kind == T.DateTime) return SqlType.DateTime;
        if (a.Kind == T.Int || b.Kind == T.Int || a.Kind == T.Bit || b.Kind == T.Bit) return SqlType.Int;
        return a;
    }

    /// <summary>SQL that converts a value to be stored in, or compared with, a column of type t.</summary>
    public static string Convert(string sql, SqlType t) => t?.Kind switch
    {
        T.DateTime => $"dt({sql})",
        T.Int or T.BigInt => $"CAST({sql} AS INTEGER)",
        T.Bit => $"(CASE WHEN {sql} IS NULL THEN NULL WHEN {sql} THEN 1 ELSE 0 END)",
        T.Decimal => $"ROUND({sql}, {t.Scale})",
        T.Float => $"CAST({sql} AS REAL)",
        T.NVarChar => $"CAST({sql} AS TEXT)",
        _ => sql,
    };

    // ---------------------------------------------------------------- expressions

    public (string sql, SqlType type) Expr(ScalarExpression e, Scope sc)
    {
        switch (e)
        {
            case IntegerLiteral i:
                // A literal above the int range is typed BigInt here, whereas SQL Server types it
                // as numeric.
                return (i.Value, long.Parse(i.Value) > int.MaxValue ? SqlType.BigInt : SqlType.Int);
            case NumericLiteral n:
                {
                    int dot = n.Value.IndexOf('.');
                    // Precision is always 38 here, while SQL Server takes it from the literal's
                    // digits: 1.50 is numeric(3,2) there and decimal(38,2) here.
                    return (n.Value, new SqlType(T.Decimal, 38, (byte)(dot < 0 ? 0 : n.Value.Length - dot - 1)));
                }
            case RealLiteral r: return (r.Value, SqlType.Float);
            case MoneyLiteral m: return (m.Value.TrimStart('$'), new SqlType(T.Decimal, 19, 4));
            case StringLiteral s: return (Lit(s.Value), SqlType.NVarChar);
            case NullLiteral: return ("NULL", null);
            case VariableReference v: return (session.Variable(v.Name), session.VariableType(v.Name));
            case GlobalVariableExpression g: return (session.Global(g.Name), SqlType.Int);
            case ParenthesisExpression p: { var (x, t) = Expr(p.Expression, sc); return ($"({x})", t); }
            case UnaryExpression u:
                {
                    var (x, t) = Expr(u.Expression, sc);
                    // Only negation is rewritten. A bitwise NOT (~) is dropped and its operand
                    // passes through, unlike in SQL Server.
                    return (u.UnaryExpressionType == UnaryExpressionType.Negative ? $"(-{x})" : x, t);
                }
            case BinaryExpression b:
                {
                    var (l, lt) = Expr(b.FirstExpression, sc);
                    var (r, rt) = Expr(b.SecondExpression, sc);
                    if (b.BinaryExpressionType == BinaryExpressionType.Add && (lt ?? rt)?.IsString == true && (rt ?? lt)?.IsString == true)
                        return ($"({l} || {r})", SqlType.NVarChar);
                    string op = b.BinaryExpressionType switch
                    {
                        BinaryExpressionType.Add => "+", BinaryExpressionType.Subtract => "-", BinaryExpressionType.Multiply => "*",
                        BinaryExpressionType.Divide => "/", BinaryExpressionType.Modulo => "%",
                        _ => throw new SqlError(102, "Operator " + b.BinaryExpressionType + " is not supported."),
                    };
                    // Any decimal result gets precision 38 and the larger input scale. Under SQL
                    // Server's rules, decimal(5,2)*decimal(5,2) is decimal(11,4); here it is
                    // decimal(38,2).
                    var type = Wider(lt?.IsString == true ? null : lt, rt?.IsString == true ? null : rt) ?? SqlType.Int;
                    return ($"({l} {op} {r})", type);
                }
            case ColumnReferenceExpression c: return Column(c, sc);
            case FunctionCall f: return Function(f, sc);
            case LeftFunctionCall l: return ($"substr({Expr(l.Parameters[0], sc).sql}, 1, {Expr(l.Parameters[1], sc).sql})", SqlType.NVarChar);
            case RightFunctionCall r: return ($"substr({Expr(r.Parameters[0], sc).sql}, -({Expr(r.Parameters[1], sc).sql}))", SqlType.NVarChar);
            case CastCall c: { var t = TypeOf(c.DataType); return (Cast(Expr(c.Parameter, sc).sql, c.DataType), t); }
            case ConvertCall c: { var t = TypeOf(c.DataType); return (Cast(Expr(c.Parameter, sc).sql, c.DataType), t); }
            case CoalesceExpression c:
                {
                    var parts = c.Expressions.Select(x => Expr(x, sc)).ToList();
                    // The type comes from the first typed argument, whereas SQL Server uses the
                    // highest-precedence type among all of them. For example, COALESCE(int_col,
                    // 1.5) is Int here and numeric there.
                    return ($"COALESCE({string.Join(", ", parts.Select(p => p.sql))})", parts.Select(p => p.type).FirstOrDefault(t => t != null));
                }
            case ScalarSubquery s:
                {
                    var (sql, cols) = Query(s.QueryExpression, sc);
                    return ($"({sql})", cols.Count > 0 ? cols[0].Type : null);
                }
            case SearchedCaseExpression c:
                {
                    var parts = c.WhenClauses.Select(w => (when: Bool(w.WhenExpression, sc), then: Expr(w.ThenExpression, sc))).ToList();
                    var els = c.ElseExpression == null ? null : (string)Expr(c.ElseExpression, sc).sql;
                    // The type comes from the first typed THEN, and ELSE is not considered; SQL
                    // Server uses the highest precedence among all result expressions.
                    return ("(CASE " + string.Concat(parts.Select(p => $"WHEN {p.when} THEN {p.then.sql} ")) + (els == null ? "" : $"ELSE {els} ") + "END)",
                        parts.Select(p => p.then.type).FirstOrDefault(t => t != null));
                }
            case SimpleCaseExpression c:
                {
                    var input = Expr(c.InputExpression, sc).sql;
                    var parts = c.WhenClauses.Select(w => (when: Expr(w.WhenExpression, sc).sql, then: Expr(w.ThenExpression, sc))).ToList();
                    var els = c.ElseExpression == null ? null : (string)Expr(c.ElseExpression, sc).sql;
                    return ($"(CASE {input} " + string.Concat(parts.Select(p => $"WHEN {p.when} THEN {p.then.sql} ")) + (els == null ? "" : $"ELSE {els} ") + "END)",
                        parts.Select(p => p.then.type).FirstOrDefault(t => t != null));
                }
        }
        throw new SqlError(102, $"Expression '{e.GetType().Name}' is not supported by this stand-in.");
    }

    string Cast(string sql, DataTypeReference d)
    {
        if (d is SqlDataTypeReference s && s.SqlDataTypeOption == SqlDataTypeOption.Date) return $"dt(date({sql}))";
        // A length given to a string type, as in CAST(x AS nvarchar(3)), is not applied, so
        // nothing is truncated as SQL Server would do; the style argument of CONVERT is ignored.
        return Convert(sql, TypeOf(d));
    }

    (string, SqlType) Column(ColumnReferenceExpression c, Scope sc)
    {
        if (c.ColumnType == ColumnType.Wildcard) return ("*", null);
        var ids = c.MultiPartIdentifier.Identifiers;
        var name = ids[^1].Value;
        if (ids.Count > 1)
        {
            var qual = ids[^2].Value;
            for (var s = sc; s != null; s = s.Outer)
                foreach (var src in s.Sources)
                    if (src.Name.Equals(qual, StringComparison.OrdinalIgnoreCase))
                    {
                        var col = src.Cols.FirstOrDefault(x => x.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                            ?? throw new SqlError(207, $"Invalid column name '{name}'.");
                        return ($"{Q(src.Name)}.{Q(col.Name)}", col.Type);
                    }
            throw new SqlError(4104, $"The multi-part identifier \"{string.Join(".", ids.Select(i => i.Value))}\" could not be bound.");
        }
        for (var s = sc; s != null; s = s.Outer)
        {
            foreach (var src in s.Sources)
            {
                var col = src.Cols.FirstOrDefault(x => x.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
                // The first source with a matching column wins, whereas SQL Server raises
                // ambiguous column error 209 when two sources at one level have it.
                if (col != null) return ($"{Q(src.Name)}.{Q(col.Name)}", col.Type);
            }
            var alias = s.Aliases.FirstOrDefault(x => x.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
            if (alias != null) return (Q(alias.Name), alias.Type);
        }
        throw new SqlError(207, $"Invalid column name '{name}'.");
    }

    (string, SqlType) Function(FunctionCall f, Scope sc)
    {
        var name = f.FunctionName.Value.ToUpperInvariant();
        var args = f.Parameters.Select(p => p is ColumnReferenceExpression { ColumnType: ColumnType.Wildcard } || name == "DATEADD" && p == f.Parameters[0] ? ("*", null) : Expr(p, sc)).ToList();
        string A(int i) => args[i].Item1;
        switch (name)
        {
            case "ISNULL": return ($"IFNULL({A(0)}, {A(1)})", args[0].Item2 ?? args[1].Item2);
            case "COUNT":
                return ($"COUNT({(f.UniqueRowFilter == UniqueRowFilter.Distinct ? "DISTINCT " : "")}{A(0)})" + Over(f, sc), SqlType.Int);
            case "SUM":
                {
                    var t = args[0].Item2;
                    return ($"SUM({A(0)})" + Over(f, sc), t?.Kind == T.Decimal ? new SqlType(T.Decimal, 38, t.Scale) : t ?? SqlType.Int);
                }
            case "MAX": case "MIN": return ($"{name}({A(0)})" + Over(f, sc), args[0].Item2);
            case "AVG": return ($"AVG({A(0)})" + Over(f, sc), args[0].Item2?.Kind == T.Int ? SqlType.Int : args[0].Item2);
            case "ROW_NUMBER": return ("ROW_NUMBER()" + Over(f, sc), SqlType.BigInt);
            case "GETDATE": case "SYSDATETIME": case "CURRENT_TIMESTAMP":
                return ("strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')", SqlType.DateTime);
            case "DATEADD":
                {
                    var part = f.Parameters[0] is ColumnReferenceExpression p ? p.MultiPartIdentifier.Identifiers[0].Value : ((IdentifierLiteral)f.Parameters[0]).Value;
                    return ($"dt_add({Lit(part)}, {A(1)}, {A(2)})", SqlType.DateTime);
                }
            case "YEAR": return ($"CAST(strftime('%Y', dt({A(0)})) AS INTEGER)", SqlType.Int);
            case "MONTH": return ($"CAST(strftime('%m', dt({A(0)})) AS INTEGER)", SqlType.Int);
            case "DAY": return ($"CAST(strftime('%d', dt({A(0)})) AS INTEGER)", SqlType.Int);
            case "UPPER": case "LOWER": return ($"{name}({A(0)})", SqlType.NVarChar);
            case "LTRIM": case "RTRIM": return ($"{name}({A(0)})", SqlType.NVarChar);
            case "LEN": return ($"LENGTH(RTRIM({A(0)}))", SqlType.Int);
        }
        throw new SqlError(195, $"'{f.FunctionName.Value}' is not a recognized built-in function name.");
    }

    string Over(FunctionCall f, Scope sc)
    {
        if (f.OverClause == null) return "";
        var parts = new List<string>();
        if (f.OverClause.Partitions.Count > 0) parts.Add("PARTITION BY " + string.Join(", ", f.OverClause.Partitions.Select(p => Expr(p, sc).sql)));
        if (f.OverClause.OrderByClause != null) parts.Add(OrderBy(f.OverClause.OrderByClause, sc));
        return " OVER(" + string.Join(" ", parts) + ")";
    }

    string OrderBy(OrderByClause o, Scope sc) =>
        "ORDER BY " + string.Join(", ", o.OrderByElements.Select(e => Expr(e.Expression, sc).sql + (e.SortOrder == SortOrder.Descending ? " DESC" : " ASC")));

    // ---------------------------------------------------------------- conditions

    public string Bool(BooleanExpression b, Scope sc)
    {
        switch (b)
        {
            case BooleanComparisonExpression c:
                {
                    var (l, lt) = Expr(c.FirstExpression, sc);
                    var (r, rt) = Expr(c.SecondExpression, sc);
                    if (lt?.Kind == T.DateTime && rt?.Kind != T.DateTime) r = $"dt({r})";
                    if (rt?.Kind == T.DateTime && lt?.Kind != T.DateTime) l = $"dt({l})";
                    string op = c.ComparisonType switch
                    {
                        BooleanComparisonType.Equals => "=",
                        BooleanComparisonType.NotEqualToBrackets or BooleanComparisonType.NotEqualToExclamation => "<>",
                        BooleanComparisonType.GreaterThan => ">", BooleanComparisonType.LessThan => "<",
                        BooleanComparisonType.GreaterThanOrEqualTo => ">=", BooleanComparisonType.LessThanOrEqualTo => "<=",
                        _ => throw new SqlError(102, "Comparison " + c.ComparisonType + " is not supported."),
                    };
                    return $"({l} {op} {r})";
                }
            case BooleanBinaryExpression bb:
                return $"({Bool(bb.FirstExpression, sc)} {(bb.BinaryExpressionType == BooleanBinaryExpressionType.And ? "AND" : "OR")} {Bool(bb.SecondExpression, sc)})";
            case BooleanNotExpression n: return $"(NOT {Bool(n.Expression, sc)})";
            case BooleanParenthesisExpression p: return $"({Bool(p.Expression, sc)})";
            case BooleanIsNullExpression n: return $"({Expr(n.Expression, sc).sql} IS {(n.IsNot ? "NOT " : "")}NULL)";
            case LikePredicate l:
                return $"({Expr(l.FirstExpression, sc).sql} {(l.NotDefined ? "NOT " : "")}LIKE {Expr(l.SecondExpression, sc).sql}" +
                       (l.EscapeExpression == null ? ")" : $" ESCAPE {Expr(l.EscapeExpression, sc).sql})");
            case InPredicate i:
                {
                    var list = i.Subquery != null ? Query(i.Subquery.QueryExpression, sc).sql : string.Join(", ", i.Values.Select(v => Expr(v, sc).sql));
                    return $"({Expr(i.Expression, sc).sql} {(i.NotDefined ? "NOT " : "")}IN ({list}))";
                }
            case ExistsPredicate x: return $"(EXISTS ({Query(x.Subquery.QueryExpression, sc).sql}))";
            case BooleanTernaryExpression t:
                return $"({Expr(t.FirstExpression, sc).sql} {(t.TernaryExpressionType == BooleanTernaryExpressionType.NotBetween ? "NOT " : "")}BETWEEN {Expr(t.SecondExpression, sc).sql} AND {Expr(t.ThirdExpression, sc).sql})";
        }
        throw new SqlError(102, $"Condition '{b.GetType().Name}' is not supported by this stand-in.");
    }

    // ---------------------------------------------------------------- queries

    public string From(TableReference t, Scope sc)
    {
        switch (t)
        {
            case NamedTableReference n:
                {
                    var (sql, cols) = session.Table(n.SchemaObject);
                    var name = n.Alias?.Value ?? n.SchemaObject.BaseIdentifier.Value;
                    sc.Sources.Add(new Source { Name = name, Cols = cols });
                    return $"{sql} AS {Q(name)}";
                }
            case QualifiedJoin j:
                {
                    var l = From(j.FirstTableReference, sc);
                    var r = From(j.SecondTableReference, sc);
                    var kind = j.QualifiedJoinType switch
                    {
                        QualifiedJoinType.Inner => "INNER JOIN", QualifiedJoinType.LeftOuter => "LEFT OUTER JOIN",
                        QualifiedJoinType.RightOuter => "RIGHT OUTER JOIN", _ => "FULL OUTER JOIN",
                    };
                    return $"{l} {kind} {r} ON {Bool(j.SearchCondition, sc)}";
                }
            // CROSS APPLY and OUTER APPLY also arrive as UnqualifiedJoin and are emitted as a
            // plain CROSS JOIN, so OUTER APPLY does not keep unmatched left rows as SQL Server
            // does.
            case UnqualifiedJoin u: return $"{From(u.FirstTableReference, sc)} CROSS JOIN {From(u.SecondTableReference, sc)}";
            case QueryDerivedTable d:
                {
                    var (sql, cols) = Query(d.QueryExpression, sc.Outer);
                    sc.Sources.Add(new Source { Name = d.Alias.Value, Cols = cols });
                    return $"({sql}) AS {Q(d.Alias.Value)}";
                }
        }
        throw new SqlError(102, $"Table source '{t.GetType().Name}' is not supported by this stand-in.");
    }

    /// <summary>A query as SQLite SQL with its columns; variable assignments (SELECT @v = ...) are listed in assigns.</summary>
    public (string sql, List<Column> cols) Query(QueryExpression q, Scope outer, List<string> assigns = null)
    {
        switch (q)
        {
            case QueryParenthesisExpression p: return Query(p.QueryExpression, outer, assigns);
            case BinaryQueryExpression b:
                {
                    var (l, cols) = Query(b.FirstQueryExpression, outer, assigns);
                    var (r, _) = Query(b.SecondQueryExpression, outer);
                    var op = b.BinaryQueryExpressionType switch
                    {
                        BinaryQueryExpressionType.Union => b.All ? "UNION ALL" : "UNION",
                        BinaryQueryExpressionType.Except => "EXCEPT", _ => "INTERSECT",
                    };
                    var sc = new Scope { Outer = outer, Aliases = cols };
                    return ($"{l} {op} {r}" + (b.OrderByClause == null ? "" : " " + OrderBy(b.OrderByClause, sc)), cols);
                }
            case QuerySpecification s: return Specification(s, outer, assigns);
        }
        throw new SqlError(102, $"Query '{q.GetType().Name}' is not supported by this stand-in.");
    }

    (string, List<Column>) Specification(QuerySpecification s, Scope outer, List<string> assigns)
    {
        var sc = new Scope { Outer = outer };
        var from = s.FromClause == null ? "" : " FROM " + string.Join(", ", s.FromClause.TableReferences.Select(t => From(t, sc)));
        var cols = new List<Column>();
        var items = new List<string>();
        foreach (var el in s.SelectElements)
        {
            switch (el)
            {
                case SelectScalarExpression se:
                    {
                        var (x, t) = Expr(se.Expression, sc);
                        var name = se.ColumnName?.Value ?? (se.Expression as ColumnReferenceExpression)?.MultiPartIdentifier.Identifiers[^1].Value ?? "";
                        items.Add($"{x} AS {Q(name == "" ? "c" + items.Count : name)}");
                        cols.Add(new Column(name, t ?? SqlType.NVarChar));
                        break;
                    }
                case SelectStarExpression st:
                    foreach (var src in sc.Sources.Where(x => st.Qualifier == null || x.Name.Equals(st.Qualifier.Identifiers[^1].Value, StringComparison.OrdinalIgnoreCase)))
                        foreach (var c in src.Cols)
                        {
                            items.Add($"{Q(src.Name)}.{Q(c.Name)} AS {Q(c.Name)}");
                            cols.Add(c);
                        }
                    break;
                case SelectSetVariable sv:
                    {
                        var (x, t) = Expr(sv.Expression, sc);
                        items.Add($"{x} AS {Q("c" + items.Count)}");
                        cols.Add(new Column(sv.Variable.Name, t ?? SqlType.NVarChar));
                        assigns?.Add(sv.Variable.Name);
                        break;
                    }
            }
        }
        // Select-list aliases become visible to WHERE, GROUP BY and HAVING, which SQL Server
        // allows only in ORDER BY.
        sc.Aliases = cols;
        var where = s.WhereClause == null ? "" : " WHERE " + Bool(s.WhereClause.SearchCondition, sc);
        var group = s.GroupByClause == null ? "" : " GROUP BY " + string.Join(", ",
            s.GroupByClause.GroupingSpecifications.Select(g => g is ExpressionGroupingSpecification e ? Expr(e.Expression, sc).sql : throw new SqlError(102, "GROUP BY form not supported.")));
        var having = s.HavingClause == null ? "" : " HAVING " + Bool(s.HavingClause.SearchCondition, sc);
        var order = s.OrderByClause == null ? "" : " " + OrderBy(s.OrderByClause, sc);
        // Every FOR XML form is treated as PATH('') over the first select item. SQL Server wraps
        // rows in elements for other paths and for RAW or AUTO.
        if (s.ForClause is XmlForClause)
        {
            // FOR XML PATH(''): the rows' single value, XML-escaped, joined into one string.
            var value = items[0][..items[0].LastIndexOf(" AS ", StringComparison.Ordinal)];
            var orderBy = s.OrderByClause == null ? "" : " " + order.Trim();
            return ($"SELECT group_concat(xmlesc({value}), ''{orderBy}){from}{where}{group}{having}", new List<Column> { new("", SqlType.NVarChar) });
        }
        // TOP PERCENT and WITH TIES are ignored; the number is used only as a row limit.
        var top = s.TopRowFilter == null ? "" : " LIMIT " + Expr(s.TopRowFilter.Expression, sc).sql;
        var distinct = s.UniqueRowFilter == UniqueRowFilter.Distinct ? "DISTINCT " : "";
        return ($"SELECT {distinct}{string.Join(", ", items)}{from}{where}{group}{having}{order}{top}", cols);
    }
}
