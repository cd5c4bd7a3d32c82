// STAND-IN for Microsoft SQL Server: the SQL Server functions that SQLite lacks, as SQLite functions.
using System.Globalization;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

static class Functions
{
    public static void Register(SqliteConnection c)
    {
        c.CreateFunction("dt", (object v) => Canonical(v), isDeterministic: true);
        c.CreateFunction("dt_add", (string part, long n, object v) => Add(part, n, v), isDeterministic: true);
        c.CreateFunction("xmlesc", (object v) => v == null ? null : Convert.ToString(v, CultureInfo.InvariantCulture).Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;"), isDeterministic: true);
    }

    /// <summary>A datetime as this stand-in stores it: text yyyy-MM-dd HH:mm:ss.fff, so that it compares as text.</summary>
    public static string Canonical(object v)
    {
        var d = ToDate(v);
        return d?.ToString(Dates.Format, CultureInfo.InvariantCulture);
    }

    public static DateTime? ToDate(object v)
    {
        switch (v)
        {
            case null: case DBNull: return null;
            case DateTime d: return d;
            case string s:
                if (DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out var r)) return r;
                if (DateTime.TryParseExact(s, new[] { "yyyyMMdd", "yyyyMMdd HH:mm:ss" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out r)) return r;
                throw new SqlError(241, "Conversion failed when converting date and/or time from character string.");
            case long l: return new DateTime(1900, 1, 1).AddDays(l);
            case double f: return new DateTime(1900, 1, 1).AddDays(f);
        }
        throw new SqlError(241, "Conversion failed when converting date and/or time from character string.");
    }

    static string Add(string part, long n, object v)
    {
        var d = ToDate(v);
        if (d == null) return null;
        // Only the year, month, day, hour, minute and second parts are handled. SQL Server's
        // DATEADD also accepts others, such as quarter, week and millisecond, which this stub
        // rejects with error 155.
        var r = part.ToLowerInvariant() switch
        {
            "year" or "yy" or "yyyy" => d.Value.AddYears((int)n),
            "month" or "mm" or "m" => d.Value.AddMonths((int)n),
            "day" or "dd" or "d" => d.Value.AddDays(n),
            "hour" or "hh" => d.Value.AddHours(n),
            "minute" or "mi" or "n" => d.Value.AddMinutes(n),
            "second" or "ss" or "s" => d.Value.AddSeconds(n),
            _ => throw new SqlError(155, $"'{part}' is not a recognized dateadd option."),
        };
        return r.ToString(Dates.Format, CultureInfo.InvariantCulture);
    }
}
