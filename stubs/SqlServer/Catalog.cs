// STAND-IN for Microsoft SQL Server: databases are SQLite files in the data folder, each built on
// first use from its T-SQL script (sql/<name>.sql of the program, then <name>.sql of this stand-in).
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

class Settings
{
    public string Address = "127.0.0.1";
    public int Port = 1433;
    public string DataDir = "data";
    public string User = "zenderio", Password = "zenderio";
    public string ServerName = "ZENDERIO";
    public List<string> ScriptDirs = new();
}

/// <summary>The databases of this server and their files.</summary>
class Catalog
{
    public readonly Settings Settings;
    readonly object gate = new();
    public Catalog(Settings settings)
    {
        Settings = settings;
        Directory.CreateDirectory(settings.DataDir);
        var master = FileOf("master");
        if (!File.Exists(master))
        {
            using var c = Open(master);
            Run(c, "CREATE TABLE servers (server_id INTEGER PRIMARY KEY, name TEXT COLLATE NOCASE, product TEXT, data_source TEXT COLLATE NOCASE, is_linked bit)");
        }
    }

    public string FileOf(string db) => Path.Combine(Settings.DataDir, db.ToUpperInvariant() + ".db");

    public static SqliteConnection Open(string file)
    {
        var c = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = file, Pooling = false, DefaultTimeout = 30 }.ToString());
        c.Open();
        Run(c, "PRAGMA journal_mode=WAL; PRAGMA busy_timeout=10000;");
        Functions.Register(c);
        return c;
    }

    public static void Run(SqliteConnection c, string sql)
    {
        using var cmd = c.CreateCommand();
        cmd.CommandText = sql;
        cmd.ExecuteNonQuery();
    }

    /// <summary>Makes sure the database exists, building it from its scripts on first use.</summary>
    public void Ensure(string db)
    {
        if (db.Equals("master", StringComparison.OrdinalIgnoreCase)) return;
        lock (gate)
        {
            var file = FileOf(db);
            if (File.Exists(file)) return;
            var scripts = Settings.ScriptDirs
                .SelectMany(d => new[] { Path.Combine(d, db + ".sql"), Path.Combine(d, db + ".sample.sql") })
                .Where(File.Exists).ToList();
            if (!scripts.Any(s => !s.EndsWith(".sample.sql")))
                throw new SqlError(4060, $"Cannot open database \"{db}\" requested by the login. The login failed.", 11);
            var tmp = file + ".new";
            File.Delete(tmp);
            using (var c = Open(tmp))
            {
                var session = new Session(this, c, db);
                foreach (var s in scripts)
                    session.ExecuteScript(File.ReadAllText(s));
            }
            File.Move(tmp, file);
        }
    }
}
