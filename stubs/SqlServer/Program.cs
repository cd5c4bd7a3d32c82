// STAND-IN for Microsoft SQL Server (the local server with database BAZA and the main ERP server):
// a small TDS server that the program's own System.Data.SqlClient connects to. It parses the T-SQL
// with ScriptDom and runs it on SQLite files (one per database) in a data folder. One process plays
// both servers. It is not SQL Server: it knows only what ZendeRio sends.
//
//   dotnet SqlServer.dll [--address 127.0.0.1] [--port 1433] [--data DIR] [--scripts DIR[:DIR...]]
//                        [--user zenderio] [--password zenderio]
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn;

static class Program
{
    static int Main(string[] args)
    {
        var s = new Settings();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            var v = args[i + 1];
            switch (args[i])
            {
                case "--address": s.Address = v; break;
                case "--port": s.Port = int.Parse(v); break;
                case "--data": s.DataDir = v; break;
                case "--scripts": s.ScriptDirs.AddRange(v.Split(':', StringSplitOptions.RemoveEmptyEntries)); break;
                case "--user": s.User = v; break;
                case "--password": s.Password = v; break;
                default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
            }
        }
        s.ScriptDirs.Add(AppContext.BaseDirectory);
        var catalog = new Catalog(s);
        var listener = new TcpListener(IPAddress.Parse(s.Address), s.Port);
        listener.Start();
        Console.WriteLine($"SQL Server stand-in listening on {s.Address}:{s.Port}, data in {Path.GetFullPath(s.DataDir)}");
        while (true)
        {
            var client = listener.AcceptTcpClient();
            new Thread(() => Serve(catalog, client)) { IsBackground = true }.Start();
        }
    }

    static void Serve(Catalog catalog, TcpClient client)
    {
        Session session = null;
        try
        {
            using var net = client.GetStream();
            var tds = new TdsStream(net);
            while (tds.Read() is var (type, data, reset))
            {
                switch (type)
                {
                    case 0x12: tds.Write(4, PreloginResponse()); break;
                    case 0x10:
                        {
                            var (reply, opened) = Login(catalog, data, tds);
                            tds.Write(4, reply);
                            if (opened == null) return;
                            session = opened;
                            break;
                        }
                    case 0x01: case 0x03: case 0x07: case 0x0E:
                        if (session == null) return;
                        tds.Write(4, session.Request(type, data, reset));
                        break;
                    // An attention message is read only after the previous request has been
                    // answered, so it cancels nothing and just gets the acknowledging DONE,
                    // whereas SQL Server stops a running request.
                    case 0x06:
                        {
                            var w = new TdsWriter();
                            w.Done(0x20, 0, 0);
                            tds.Write(4, w.ToArray());
                            break;
                        }
                    default: return;
                }
            }
        }
        catch (IOException) { }
        finally
        {
            session?.Db.Dispose();
            client.Dispose();
        }
    }

    static byte[] PreloginResponse()
    {
        // VERSION, ENCRYPTION (not supported: no TLS), INSTOPT, THREADID, MARS off.
        var options = new (byte token, byte[] data)[]
        {
            (0, new byte[] { 16, 0, 0x10, 0x00, 0, 0 }), (1, new byte[] { 2 }), (2, new byte[] { 0 }), (3, new byte[4]), (4, new byte[] { 0 }),
        };
        var ms = new MemoryStream();
        int offset = options.Length * 5 + 1;
        foreach (var (token, d) in options)
        {
            ms.WriteByte(token);
            ms.WriteByte((byte)(offset >> 8)); ms.WriteByte((byte)offset);
            ms.WriteByte((byte)(d.Length >> 8)); ms.WriteByte((byte)d.Length);
            offset += d.Length;
        }
        ms.WriteByte(0xFF);
        foreach (var (_, d) in options) ms.Write(d);
        return ms.ToArray();
    }

    static (byte[] reply, Session session) Login(Catalog catalog, byte[] data, TdsStream tds)
    {
        var r = new TdsReader(data);
        string Field(int at, bool password = false)
        {
            r.Pos = at;
            int off = r.U16(), len = r.U16();
            var b = data.AsSpan(off, len * 2).ToArray();
            if (password) for (int i = 0; i < b.Length; i++) { int x = b[i] ^ 0xA5; b[i] = (byte)(((x & 0x0F) << 4) | (x >> 4)); }
            return Encoding.Unicode.GetString(b);
        }
        r.Pos = 8;
        int packetSize = r.I32();
        string user = Field(40), password = Field(44, true), database = Field(68);
        // An empty database name opens master here, whereas SQL Server opens the login's default
        // database.
        if (database == "") database = "master";
        var w = new TdsWriter();
        try
        {
            // Only the one user and password from the settings are accepted, unlike SQL Server,
            // which checks its own logins or Windows accounts.
            if (user != catalog.Settings.User || password != catalog.Settings.Password)
                throw new SqlError(18456, $"Login failed for user '{user}'.", 14);
            catalog.Ensure(database);
            var session = new Session(catalog, Catalog.Open(catalog.FileOf(database)), database);
            tds.PacketSize = packetSize;
            w.EnvChange(1, database, "master");
            w.U8(0xE3); w.U16(8); w.U8(7); w.U8(5); w.Bytes(TdsWriter.Collation); w.U8(0);
            w.EnvChange(4, packetSize.ToString(), packetSize.ToString());
            w.LoginAck();
            w.Done(0, 0, 0);
            return (w.ToArray(), session);
        }
        catch (SqlError e)
        {
            w.Info(true, e.Number, e.Message, catalog.Settings.ServerName, e.Class);
            w.Done(TdsWriter.DoneError, 0, 0);
            return (w.ToArray(), null);
        }
    }
}
