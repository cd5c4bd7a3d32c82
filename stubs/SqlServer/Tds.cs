// STAND-IN for Microsoft SQL Server: the TDS 7.4 wire format (packets, LOGIN7, RPC, tokens) that
// System.Data.SqlClient speaks. Only what the program's client sends and reads is here.
using System.Buffers.Binary;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn;

/// <summary>
/// Frames TDS messages over a socket and converts between TDS encodings and .NET values. TdsStream
/// joins incoming packets into one message and splits outgoing data into packets. TdsReader walks a
/// client message's little-endian fields, parameter TYPE_INFO and values. TdsWriter builds the
/// response token stream: environment changes, login ack, messages, column metadata, rows and done.
/// SqlType, with its kind T, is the column type both directions map to, and SqlError carries a
/// server error number and class.
/// </summary>
enum T { Int, BigInt, Bit, Decimal, Float, DateTime, NVarChar, Binary }

/// <summary>A column or value type as SQL Server names it; Scale/Precision for decimal.</summary>
record SqlType(T Kind, byte Precision = 18, byte Scale = 0, int Length = 4000)
{
    public static readonly SqlType Int = new(T.Int), BigInt = new(T.BigInt), Bit = new(T.Bit), Float = new(T.Float),
        DateTime = new(T.DateTime), NVarChar = new(T.NVarChar), Binary = new(T.Binary, Length: 5);
    public bool IsString => Kind == T.NVarChar;
    public bool IsNumber => Kind is T.Int or T.BigInt or T.Bit or T.Decimal or T.Float;
}

record Column(string Name, SqlType Type);

class SqlError : Exception
{
    public int Number, Class;
    public SqlError(int number, string message, int cls = 16) : base(message) { Number = number; Class = cls; }
}

/// <summary>Reads and writes TDS packets on one connection.</summary>
class TdsStream
{
    readonly NetworkStream net;
    public int PacketSize = 4096;
    public TdsStream(NetworkStream net) { this.net = net; }

    /// <summary>Reads one message (packets up to end of message): its type, data and whether the client asks
    /// to reset the pooled connection; null at end of stream.</summary>
    public (byte type, byte[] data, bool reset)? Read()
    {
        var ms = new MemoryStream();
        byte type = 0;
        bool reset = false;
        var head = new byte[8];
        while (true)
        {
            if (!Fill(head)) return null;
            if (ms.Length == 0) reset = (head[1] & 0x18) != 0;
            type = head[0];
            int len = BinaryPrimitives.ReadUInt16BigEndian(head.AsSpan(2));
            var body = new byte[len - 8];
            if (!Fill(body)) return null;
            ms.Write(body);
            if ((head[1] & 1) != 0) return (type, ms.ToArray(), reset);
        }
    }

    bool Fill(byte[] buf)
    {
        int n = 0;
        while (n < buf.Length)
        {
            int r = net.Read(buf, n, buf.Length - n);
            if (r <= 0) return false;
            n += r;
        }
        return true;
    }

    public void Write(byte type, byte[] data)
    {
        int max = PacketSize - 8, pos = 0;
        byte id = 1;
        do
        {
            int n = Math.Min(max, data.Length - pos);
            var pkt = new byte[n + 8];
            pkt[0] = type;
            pkt[1] = (byte)(pos + n >= data.Length ? 1 : 0);
            BinaryPrimitives.WriteUInt16BigEndian(pkt.AsSpan(2), (ushort)(n + 8));
            pkt[6] = id++;
            Array.Copy(data, pos, pkt, 8, n);
            net.Write(pkt);
            pos += n;
        } while (pos < data.Length);
        net.Flush();
    }
}

/// <summary>Reads the little-endian fields of a client message.</summary>
class TdsReader
{
    public readonly byte[] Buf;
    public int Pos;
    public TdsReader(byte[] buf, int pos = 0) { Buf = buf; Pos = pos; }
    public bool More => Pos < Buf.Length;
    public byte U8() => Buf[Pos++];
    public ushort U16() { var v = BinaryPrimitives.ReadUInt16LittleEndian(Buf.AsSpan(Pos)); Pos += 2; return v; }
    public int I32() { var v = BinaryPrimitives.ReadInt32LittleEndian(Buf.AsSpan(Pos)); Pos += 4; return v; }
    public long I64() { var v = BinaryPrimitives.ReadInt64LittleEndian(Buf.AsSpan(Pos)); Pos += 8; return v; }
    public byte[] Bytes(int n) { var b = Buf.AsSpan(Pos, n).ToArray(); Pos += n; return b; }
    public string Ucs2(int chars) { var s = Encoding.Unicode.GetString(Buf, Pos, chars * 2); Pos += chars * 2; return s; }

    public void SkipAllHeaders() { int total = I32(); Pos += total - 4; }

    /// <summary>TYPE_INFO of a parameter or a bulk-load column.</summary>
    public (byte token, SqlType type) TypeInfo()
    {
        byte t = U8();
        switch (t)
        {
            case 0x26: { int len = U8(); return (t, len == 8 ? SqlType.BigInt : SqlType.Int); }
            case 0x38: return (t, SqlType.Int);
            case 0x7F: return (t, SqlType.BigInt);
            case 0x32: return (t, SqlType.Bit);
            case 0x68: U8(); return (t, SqlType.Bit);
            case 0x6A: case 0x6C: { U8(); byte p = U8(), s = U8(); return (t, new SqlType(T.Decimal, p, s)); }
            case 0x6D: U8(); return (t, SqlType.Float);
            case 0x3E: return (t, SqlType.Float);
            case 0x6F: U8(); return (t, SqlType.DateTime);
            case 0x3D: return (t, SqlType.DateTime);
            case 0x28: return (t, SqlType.DateTime);
            case 0x2A: U8(); return (t, SqlType.DateTime);
            case 0xE7: case 0xEF: case 0xA7: case 0xAF: { int max = U16(); Pos += 5; return (t, max == 0xFFFF ? new SqlType(T.NVarChar, Length: -1) : SqlType.NVarChar); }
            case 0x63: case 0x23: I32(); Pos += 5; return (t, SqlType.NVarChar);
            case 0xA5: case 0xAD: { int max = U16(); return (t, new SqlType(T.Binary, Length: max == 0xFFFF ? -1 : max)); }
            // Any other type token is refused with error 8016 in this stub, while SQL Server
            // accepts many more parameter types.
            default: throw new SqlError(8016, $"The incoming tabular data stream (TDS) protocol stream is incorrect: type 0x{t:X2} is not supported.");
        }
    }

    /// <summary>A value in the format of its TYPE_INFO; null for NULL.</summary>
    public object Value(byte token, SqlType type)
    {
        switch (token)
        {
            case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x6A: case 0x6C: case 0x2A:
                {
                    int len = U8();
                    if (len == 0) return null;
                    int start = Pos;
                    Pos += len;
                    var s = Buf.AsSpan(start, len);
                    // A datetime2 value (0x2A) is refused with an error here, whereas SQL Server
                    // accepts datetime2 parameters.
                    return token switch
                    {
                        0x26 => len == 8 ? BinaryPrimitives.ReadInt64LittleEndian(s) : len == 4 ? BinaryPrimitives.ReadInt32LittleEndian(s) : len == 2 ? BinaryPrimitives.ReadInt16LittleEndian(s) : s[0],
                        0x68 => s[0] != 0,
                        0x6D => len == 8 ? BinaryPrimitives.ReadDoubleLittleEndian(s) : BinaryPrimitives.ReadSingleLittleEndian(s),
                        0x6F => len == 8 ? Dates.FromTds(BinaryPrimitives.ReadInt32LittleEndian(s), BinaryPrimitives.ReadUInt32LittleEndian(s[4..]))
                                         : new DateTime(1900, 1, 1).AddDays(BinaryPrimitives.ReadUInt16LittleEndian(s)).AddMinutes(BinaryPrimitives.ReadUInt16LittleEndian(s[2..])),
                        0x2A => throw new SqlError(8016, "datetime2 parameters are not supported."),
                        _ => Decimals.FromTds(s, type.Scale),
                    };
                }
            case 0x38: return I32();
            case 0x7F: return I64();
            case 0x32: return U8() != 0;
            case 0x3E: { var v = BinaryPrimitives.ReadDoubleLittleEndian(Buf.AsSpan(Pos)); Pos += 8; return v; }
            case 0x3D: { int d = I32(); uint t = (uint)I32(); return Dates.FromTds(d, t); }
            case 0xE7: case 0xEF: case 0xA7: case 0xAF:
                {
                    bool wide = token is 0xE7 or 0xEF;
                    byte[] raw;
                    if (type.Length == -1) { raw = Plp(); if (raw == null) return null; }
                    else { int len = U16(); if (len == 0xFFFF) return null; raw = Bytes(len); }
                    return wide ? Encoding.Unicode.GetString(raw) : Encoding.Latin1.GetString(raw);
                }
            case 0x63: case 0x23:
                {
                    int len = I32();
                    if (len == -1) return null;
                    var raw = Bytes(len);
                    return token == 0x63 ? Encoding.Unicode.GetString(raw) : Encoding.Latin1.GetString(raw);
                }
            case 0xA5: case 0xAD:
                {
                    if (type.Length == -1) return Plp();
                    int len = U16();
                    return len == 0xFFFF ? null : Bytes(len);
                }
        }
        throw new SqlError(8016, "Unsupported value.");
    }

    byte[] Plp()
    {
        long total = I64();
        if (total == -1) return null;
        var ms = new MemoryStream();
        for (int n = I32(); n != 0; n = I32()) ms.Write(Bytes(n));
        return ms.ToArray();
    }
}

static class Dates
{
    static readonly DateTime Base = new(1900, 1, 1);
    public static DateTime FromTds(int days, uint ticks) => Base.AddDays(days).AddMilliseconds(Math.Round(ticks * 10 / 3.0));
    public static (int days, uint ticks) ToTds(DateTime d)
    {
        int days = (d.Date - Base).Days;
        uint ticks = (uint)Math.Round((d - d.Date).TotalMilliseconds * 3 / 10);
        return (days, ticks);
    }
    public const string Format = "yyyy-MM-dd HH:mm:ss.fff";
}

static class Decimals
{
    public static decimal FromTds(ReadOnlySpan<byte> s, byte scale)
    {
        var lo = BinaryPrimitives.ReadInt32LittleEndian(s[1..]);
        var mid = BinaryPrimitives.ReadInt32LittleEndian(s[5..]);
        var hi = s.Length > 9 ? BinaryPrimitives.ReadInt32LittleEndian(s[9..]) : 0;
        return new decimal(lo, mid, hi, s[0] == 0, scale);
    }
}

/// <summary>Builds a server response: a stream of tokens.</summary>
class TdsWriter
{
    readonly MemoryStream ms = new();
    public byte[] ToArray() => ms.ToArray();
    public int Length => (int)ms.Length;
    public void U8(byte v) => ms.WriteByte(v);
    public void U16(int v) { Span<byte> b = stackalloc byte[2]; BinaryPrimitives.WriteUInt16LittleEndian(b, (ushort)v); ms.Write(b); }
    public void I32(int v) { Span<byte> b = stackalloc byte[4]; BinaryPrimitives.WriteInt32LittleEndian(b, v); ms.Write(b); }
    public void I64(long v) { Span<byte> b = stackalloc byte[8]; BinaryPrimitives.WriteInt64LittleEndian(b, v); ms.Write(b); }
    public void Bytes(ReadOnlySpan<byte> b) => ms.Write(b);
    public void BVarChar(string s) { U8((byte)s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    public void UsVarChar(string s) { U16(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

    public void EnvChange(byte type, string newValue, string oldValue)
    {
        var body = new TdsWriter();
        body.U8(type); body.BVarChar(newValue); body.BVarChar(oldValue);
        U8(0xE3); U16(body.Length); Bytes(body.ToArray());
    }

    /// <summary>ENVCHANGE of a transaction: begin (8), commit (9), rollback (10), with its 8-byte descriptor.</summary>
    public void EnvChange(byte type, long newValue, long oldValue)
    {
        U8(0xE3); U16(1 + (newValue != 0 ? 9 : 1) + (oldValue != 0 ? 9 : 1)); U8(type);
        foreach (var v in new[] { newValue, oldValue })
            if (v != 0) { U8(8); I64(v); } else U8(0);
    }

    public void LoginAck()
    {
        var body = new TdsWriter();
        body.U8(1); body.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
        // The LOGINACK always reports TDS 7.4 and a fixed program version here, whereas SQL Server
        // reports its own build.
        body.BVarChar("Microsoft SQL Server"); body.Bytes(new byte[] { 16, 0, 0x10, 0x00 });
        U8(0xAD); U16(body.Length); Bytes(body.ToArray());
    }

    public void Info(bool error, int number, string message, string server, int cls = 16)
    {
        var body = new TdsWriter();
        body.I32(number); body.U8(1); body.U8((byte)cls);
        // State, procedure name and the trailing field are fixed here, whereas SQL Server fills
        // them from the statement that raised the message.
        body.UsVarChar(message); body.BVarChar(server); body.BVarChar(""); body.I32(1);
        U8(error ? (byte)0xAA : (byte)0xAB); U16(body.Length); Bytes(body.ToArray());
    }

    public const int DoneMore = 1, DoneError = 2, DoneCount = 0x10;
    public void Done(int status, int curCmd, long rows, byte token = 0xFD) { U8(token); U16(status); U16(curCmd); I64(rows); }

    public void ColMetadata(IList<Column> cols)
    {
        U8(0x81); U16(cols.Count);
        foreach (var c in cols)
        {
            I32(0); U16(c.Type.Kind == T.Binary ? 0x08 : 0x09);
            TypeInfo(c.Type);
            BVarChar(c.Name);
        }
    }

    void TypeInfo(SqlType t)
    {
        switch (t.Kind)
        {
            case T.Int: U8(0x26); U8(4); break;
            case T.BigInt: U8(0x26); U8(8); break;
            case T.Bit: U8(0x68); U8(1); break;
            case T.Float: U8(0x6D); U8(8); break;
            case T.DateTime: U8(0x6F); U8(8); break;
            case T.Decimal: U8(0x6A); U8(17); U8(t.Precision); U8(t.Scale); break;
            case T.Binary: U8(0xA5); U16(t.Length); break;
            // Every string column, nvarchar(max) included, is described as nvarchar with an
            // 8000-byte limit and one fixed collation. SQL Server instead sends each column's
            // declared length and collation, and uses 0xFFFF with partially length-prefixed row
            // values for max types.
            default: U8(0xE7); U16(8000); Bytes(Collation); break;
        }
    }

    public void Row(IList<Column> cols, object[] values)
    {
        U8(0xD1);
        for (int i = 0; i < cols.Count; i++) Value(cols[i].Type, values[i]);
    }

    void Value(SqlType t, object v)
    {
        if (v == null || v is DBNull)
        {
            if (t.Kind is T.NVarChar or T.Binary) U16(0xFFFF); else U8(0);
            return;
        }
        switch (t.Kind)
        {
            case T.Int: U8(4); I32(Convert.ToInt32(v)); break;
            case T.BigInt: U8(8); I64(Convert.ToInt64(v)); break;
            case T.Bit: U8(1); U8(Convert.ToBoolean(v) ? (byte)1 : (byte)0); break;
            case T.Float: U8(8); I64(BitConverter.DoubleToInt64Bits(Convert.ToDouble(v))); break;
            case T.DateTime: { var (d, tk) = Dates.ToTds((DateTime)v); U8(8); I32(d); I32((int)tk); break; }
            case T.Decimal:
                {
                    var m = Math.Round(Convert.ToDecimal(v), t.Scale);
                    var scaled = new System.Numerics.BigInteger(Math.Abs(m) * Pow10(t.Scale));
                    U8(17); U8(m < 0 ? (byte)0 : (byte)1);
                    var bytes = new byte[16];
                    scaled.TryWriteBytes(bytes, out _, isUnsigned: true);
                    Bytes(bytes);
                    break;
                }
            case T.Binary: { var b = (byte[])v; U16(b.Length); Bytes(b); break; }
            default: { var b = Encoding.Unicode.GetBytes(Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture)); U16(b.Length); Bytes(b); break; }
        }
    }

    static decimal Pow10(int n) { decimal r = 1; while (n-- > 0) r *= 10; return r; }
}
