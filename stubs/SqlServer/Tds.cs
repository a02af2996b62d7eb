// Stands in for Microsoft SQL Server: the TDS wire format (packets, tokens, type encodings) that SqlClient speaks.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>A SQL Server column type, parsed from a declared type name such as "NVARCHAR(50)".</summary>
    public sealed class SqlType
    {
        public string Name;      // int, bigint, smallint, tinyint, bit, float, real, decimal, datetime, datetime2, date, uniqueidentifier, nvarchar, varchar, varbinary
        public int Length;       // characters or bytes; -1 is MAX
        public byte Precision, Scale;

        public SqlType(string name, int length = 0, int precision = 0, int scale = 0) => (Name, Length, Precision, Scale) = (name, length, (byte)precision, (byte)scale);

        public bool IsText => Name == "nvarchar" || Name == "varchar";
        public bool IsMax => Length == -1 && (IsText || Name == "varbinary");

        public static SqlType Parse(string decl)
        {
            if (string.IsNullOrWhiteSpace(decl)) { return null; }
            string d = decl.Replace("[", "").Replace("]", "").Trim().ToLowerInvariant();
            int p = d.IndexOf('(');
            string name = (p < 0 ? d : d.Substring(0, p)).Trim();
            string[] args = p < 0 ? new string[0] : d.Substring(p + 1).TrimEnd(')', ' ').Split(',');
            int Arg(int i, int def) => args.Length > i && int.TryParse(args[i].Trim(), out int v) ? v : (args.Length > i && args[i].Trim() == "max" ? -1 : def);
            switch (name)
            {
                case "int": case "integer": return new SqlType("int");
                case "bigint": case "smallint": case "tinyint": case "bit": case "real": case "datetime": case "date": case "uniqueidentifier":
                    return new SqlType(name);
                // smalldatetime becomes datetime here, so columns of that type are described and
                // sent as 8-byte datetime, where SQL Server sends smalldatetime as a 4-byte value.
                case "smalldatetime": return new SqlType("datetime");
                case "float": return new SqlType(Arg(0, 53) <= 24 ? "real" : "float");
                case "double": return new SqlType("float");
                case "decimal": case "numeric": return new SqlType("decimal", 0, Arg(0, 18), Arg(1, 0));
                // money and smallmoney become decimal columns here, where SQL Server describes and
                // sends them with its own money types.
                case "money": return new SqlType("decimal", 0, 19, 4);
                case "smallmoney": return new SqlType("decimal", 0, 10, 4);
                // datetimeoffset is treated as datetime2, so result columns carry no offset,
                // unlike SQL Server, which sends the offset with each value.
                case "datetime2": case "datetimeoffset": return new SqlType("datetime2", 0, 0, Arg(0, 7));
                // nchar, and below char and binary, become variable-length types here with no
                // space or zero padding, where SQL Server sends fixed-length columns padded to
                // their declared length.
                case "nvarchar": case "nchar": return new SqlType("nvarchar", Arg(0, 1));
                // ntext and xml become nvarchar(max) here, where SQL Server describes them as
                // NTEXT and XML columns.
                case "ntext": case "xml": return new SqlType("nvarchar", -1);
                case "sysname": return new SqlType("nvarchar", 128);
                case "varchar": case "char": return new SqlType("varchar", Arg(0, 1));
                case "text": return new SqlType("varchar", -1);
                case "varbinary": case "binary": return new SqlType("varbinary", Arg(0, 1));
                case "image": return new SqlType("varbinary", -1);
                case "timestamp": case "rowversion": return new SqlType("varbinary", 8);
                // time becomes 16-character text here, where SQL Server has a time type and sends
                // it to TDS 7.3 clients as a binary time value.
                case "time": return new SqlType("nvarchar", 16);
                default: return null;
            }
        }
    }

    /// <summary>A result column: name, SQL Server type and whether it is an identity.</summary>
    public sealed class Column
    {
        public string Name;
        public SqlType Type;
        public bool Identity;

        public Column(string name, SqlType type, bool identity = false) => (Name, Type, Identity) = (name, type, identity);
    }

    /// <summary>TDS type information of a parameter or bulk-load column as the client sends it.</summary>
    public sealed class TypeInfo
    {
        public byte Type;
        public int Len;
        public byte Precision, Scale;
        public bool Plp;
    }

    /// <summary>Reads the little-endian values of a request payload.</summary>
    public sealed class TdsReader
    {
        public readonly byte[] B;
        public int Pos;

        public TdsReader(byte[] b) => B = b;

        public bool End => Pos >= B.Length;
        public byte Byte() => B[Pos++];
        public ushort UShort() { ushort v = BitConverter.ToUInt16(B, Pos); Pos += 2; return v; }
        public int Int() { int v = BitConverter.ToInt32(B, Pos); Pos += 4; return v; }
        public long Long() { long v = BitConverter.ToInt64(B, Pos); Pos += 8; return v; }
        public byte[] Bytes(int n) { var r = new byte[n]; Array.Copy(B, Pos, r, 0, n); Pos += n; return r; }
        public string Chars(int n) { string s = Encoding.Unicode.GetString(B, Pos, n * 2); Pos += n * 2; return s; }
        public string BVarChar() => Chars(Byte());
        public string UsVarChar() => Chars(UShort());

        public TypeInfo ReadTypeInfo()
        {
            var t = new TypeInfo { Type = Byte() };
            switch (t.Type)
            {
                case 0x30: case 0x32: t.Len = 1; break;                        // INT1, BIT
                case 0x34: t.Len = 2; break;                                   // INT2
                case 0x38: case 0x3A: case 0x3B: case 0x7A: t.Len = 4; break;  // INT4, DATETIM4, FLT4, MONEY4
                case 0x7F: case 0x3C: case 0x3D: case 0x3E: t.Len = 8; break;  // INT8, MONEY, DATETIME, FLT8
                case 0x1F: break;                                              // NULL
                case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24: t.Len = Byte(); break;
                case 0x6A: case 0x6C: case 0x37: case 0x3F: t.Len = Byte(); t.Precision = Byte(); t.Scale = Byte(); break;
                case 0x28: break;                                              // DATEN
                case 0x29: case 0x2A: case 0x2B: t.Scale = Byte(); break;      // TIMEN, DATETIME2N, DATETIMEOFFSETN
                case 0xA5: case 0xAD: t.Len = UShort(); t.Plp = t.Len == 0xFFFF; break;
                case 0xA7: case 0xAF: case 0xE7: case 0xEF: t.Len = UShort(); t.Plp = t.Len == 0xFFFF; Pos += 5; break;
                case 0x23: case 0x63: t.Len = Int(); Pos += 5; break;          // TEXT, NTEXT
                case 0x22: t.Len = Int(); break;                               // IMAGE
                case 0xF1:                                                     // XML
                    t.Plp = true;
                    if (Byte() != 0) { BVarChar(); BVarChar(); UsVarChar(); }
                    break;
                default: throw new NotSupportedException("TDS type 0x" + t.Type.ToString("X2") + " is not supported by the stand-in");
            }
            return t;
        }

        public object ReadValue(TypeInfo t)
        {
            int n;
            switch (t.Type)
            {
                case 0x1F: return null;
                case 0x30: case 0x32: case 0x34: case 0x38: case 0x7F: case 0x3A: case 0x3B: case 0x7A: case 0x3C: case 0x3D: case 0x3E:
                    return Fixed(t.Type, t.Len);
                case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24:
                    n = Byte();
                    return n == 0 ? null : Fixed(t.Type, n);
                case 0x6A: case 0x6C: case 0x37: case 0x3F:
                    n = Byte();
                    if (n == 0) { return null; }
                    bool positive = Byte() == 1;
                    var mag = new BigInteger(Bytes(n - 1), isUnsigned: true);
                    decimal d = (decimal)mag / (decimal)BigInteger.Pow(10, t.Scale);
                    return positive ? d : -d;
                case 0x28: case 0x29: case 0x2A: case 0x2B:
                    n = Byte();
                    return n == 0 ? null : Temporal(t.Type, t.Scale, n);
                case 0xA5: case 0xAD: case 0xA7: case 0xAF: case 0xE7: case 0xEF: case 0xF1:
                    byte[] raw;
                    if (t.Plp) { raw = Plp(); }
                    else
                    {
                        n = UShort();
                        raw = n == 0xFFFF ? null : Bytes(n);
                    }
                    return Decode(t.Type, raw);
                case 0x23: case 0x63: case 0x22:
                    n = Int();
                    return n == -1 ? null : Decode(t.Type, Bytes(n));
            }
            throw new NotSupportedException("TDS type 0x" + t.Type.ToString("X2"));
        }

        byte[] Plp()
        {
            ulong total = (ulong)Long();
            if (total == ulong.MaxValue) { return null; }
            var ms = new MemoryStream();
            for (int len = Int(); len != 0; len = Int())
            {
                ms.Write(B, Pos, len);
                Pos += len;
            }
            return ms.ToArray();
        }

        static object Decode(byte type, byte[] raw)
        {
            if (raw == null) { return null; }
            switch (type)
            {
                case 0xE7: case 0xEF: case 0x63: case 0xF1: return Encoding.Unicode.GetString(raw);
                case 0xA7: case 0xAF: case 0x23: return Tds.Ansi.GetString(raw);
                default: return raw;
            }
        }

        object Fixed(byte type, int n)
        {
            switch (type)
            {
                case 0x68: case 0x32: return Byte() != 0;
                case 0x6D: case 0x3B: case 0x3E: if (n == 4) { float f = BitConverter.ToSingle(B, Pos); Pos += 4; return (double)f; } double dv = BitConverter.ToDouble(B, Pos); Pos += 8; return dv;
                case 0x6E: case 0x3C: case 0x7A: if (n == 4) { return Int() / 10000m; } long hi = Int(); long lo = (uint)Int(); return ((hi << 32) | lo) / 10000m;
                case 0x6F: case 0x3A: case 0x3D:
                    if (n == 4)
                    {
                        int days = UShort(), mins = UShort();
                        return new DateTime(1900, 1, 1).AddDays(days).AddMinutes(mins);
                    }
                    int d = Int(); uint ticks = (uint)Int();
                    return new DateTime(1900, 1, 1).AddDays(d).AddMilliseconds(Math.Round(ticks * 10 / 3.0));
                case 0x24: return new Guid(Bytes(16));
                default:
                    switch (n)
                    {
                        case 1: return (long)Byte();
                        case 2: return (long)(short)UShort();
                        case 4: return (long)Int();
                        default: return Long();
                    }
            }
        }

        object Temporal(byte type, byte scale, int n)
        {
            if (type == 0x28) { return DateTime.MinValue.AddDays(UInt(3)); }
            int timeLen = scale <= 2 ? 3 : scale <= 4 ? 4 : 5;
            long units = (long)UInt(timeLen);
            var time = TimeSpan.FromTicks(units * (long)Math.Pow(10, 7 - scale));
            if (type == 0x29) { return time; }
            var dt = DateTime.MinValue.AddDays(UInt(3)).Add(time);
            if (type == 0x2B)
            {
                short offset = (short)UShort();
                return dt.AddMinutes(offset);   // the value is UTC; keep the clock time of its own offset
            }
            return dt;
        }

        ulong UInt(int len)
        {
            ulong v = 0;
            for (int i = 0; i < len; i++) { v |= (ulong)B[Pos + i] << (8 * i); }
            Pos += len;
            return v;
        }
    }

    /// <summary>Builds a token stream of a server response.</summary>
    public sealed class TdsWriter
    {
        /// <summary>
        /// Every text column here carries this one fixed collation, where SQL Server sends the
        /// collation of each column.
        /// </summary>
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };   // SQL_Latin1_General_CP1_CI_AS
        readonly MemoryStream ms = new MemoryStream();
        readonly BinaryWriter w;
        readonly int version;   // TDS version as 0x7n00000m
        int lastDone = -1;

        public TdsWriter(int version) => (w, this.version) = (new BinaryWriter(ms), version);

        bool Tds72 => (uint)version >= 0x72090002;
        bool Tds73 => (uint)version >= 0x730A0003;
        public byte[] ToArray() => ms.ToArray();
        public void Byte(byte b) => w.Write(b);
        public void UShort(int v) => w.Write((ushort)v);
        public void Int(int v) => w.Write(v);
        public void Bytes(byte[] b) => w.Write(b);
        public void BVarChar(string s) { w.Write((byte)s.Length); w.Write(Encoding.Unicode.GetBytes(s)); }
        public void UsVarChar(string s) { w.Write((ushort)s.Length); w.Write(Encoding.Unicode.GetBytes(s)); }

        public void EnvChange(byte type, string newValue, string oldValue)
        {
            byte[] n = Encoding.Unicode.GetBytes(newValue), o = Encoding.Unicode.GetBytes(oldValue);
            Byte(0xE3); UShort(3 + n.Length + o.Length); Byte(type);
            Byte((byte)newValue.Length); Bytes(n); Byte((byte)oldValue.Length); Bytes(o);
        }

        public void EnvChange(byte type, byte[] newValue, byte[] oldValue)
        {
            Byte(0xE3); UShort(3 + newValue.Length + oldValue.Length); Byte(type);
            Byte((byte)newValue.Length); Bytes(newValue); Byte((byte)oldValue.Length); Bytes(oldValue);
        }

        public void LoginAck()
        {
            const string prog = "Microsoft SQL Server";
            Byte(0xAD); UShort(1 + 4 + 1 + prog.Length * 2 + 4); Byte(1);
            Byte((byte)(version >> 24)); Byte((byte)(version >> 16)); Byte((byte)(version >> 8)); Byte((byte)version);
            BVarChar(prog);
            // The product version sent here is fixed, where SQL Server reports its own build in
            // the login acknowledgement.
            Byte(15); Byte(0); Byte(0x07); Byte(0xD0);   // 15.0.2000
        }

        public void Error(int number, string message, byte cls = 16, byte state = 1)
        {
            byte[] m = Encoding.Unicode.GetBytes(message), srv = Encoding.Unicode.GetBytes(Tds.ServerName);
            Byte(0xAA); UShort(4 + 1 + 1 + 2 + m.Length + 1 + srv.Length + 1 + (Tds72 ? 4 : 2));
            Int(number); Byte(state); Byte(cls); UShort(message.Length); Bytes(m);
            Byte((byte)Tds.ServerName.Length); Bytes(srv); Byte(0);
            // The procedure name is always empty and the line number is always 1 here, where SQL
            // Server reports the procedure and the line of the failing statement.
            if (Tds72) { Int(1); } else { UShort(1); }
        }

        public void ReturnStatus(int value) { Byte(0x79); Int(value); }

        public void Done(byte token, int status, long count, int curCmd = 0)
        {
            lastDone = (int)ms.Position + 1;
            Byte(token); UShort(status); UShort(curCmd);
            if (Tds72) { w.Write(count); } else { Int((int)count); }
        }

        /// <summary>Clears the MORE bit of the last DONE token written, making it the final one.</summary>
        public void EndWithLastDone()
        {
            if (lastDone < 0)
            {
                Done(0xFD, 0, 0);
                return;
            }
            var buf = ms.GetBuffer();
            buf[lastDone] &= 0xFE;
        }

        public void ColMetadata(List<Column> cols)
        {
            Byte(0x81); UShort(cols.Count);
            foreach (var c in cols)
            {
                if (Tds72) { Int(0); } else { UShort(0); }
                // Every column is flagged nullable here, with only the identity bit added, where
                // SQL Server clears the nullable bit for NOT NULL columns.
                UShort(0x0001 | (c.Identity ? 0x0010 : 0));
                TypeInfo(c.Type);
                BVarChar(c.Name ?? "");
            }
        }

        bool Legacy(SqlType t) => t.IsMax && !Tds72;

        void TypeInfo(SqlType t)
        {
            switch (t.Name)
            {
                case "int": Byte(0x26); Byte(4); break;
                case "bigint": Byte(0x26); Byte(8); break;
                case "smallint": Byte(0x26); Byte(2); break;
                case "tinyint": Byte(0x26); Byte(1); break;
                case "bit": Byte(0x68); Byte(1); break;
                case "float": Byte(0x6D); Byte(8); break;
                case "real": Byte(0x6D); Byte(4); break;
                case "decimal": Byte(0x6A); Byte(DecimalLength(t.Precision)); Byte(t.Precision); Byte(t.Scale); break;
                case "datetime": Byte(0x6F); Byte(8); break;
                case "datetime2": if (Tds73) { Byte(0x2A); Byte(t.Scale); } else { Byte(0x6F); Byte(8); } break;
                case "date": if (Tds73) { Byte(0x28); } else { Byte(0x6F); Byte(8); } break;
                case "uniqueidentifier": Byte(0x24); Byte(16); break;
                case "nvarchar": case "varchar": case "varbinary":
                    bool bin = t.Name == "varbinary";
                    if (Legacy(t))
                    {
                        Byte(bin ? (byte)0x22 : t.Name == "nvarchar" ? (byte)0x63 : (byte)0x23); Int(0x7FFFFFFF);
                        if (!bin) { Bytes(Collation); }
                        UShort(0);
                        break;
                    }
                    Byte(bin ? (byte)0xA5 : t.Name == "nvarchar" ? (byte)0xE7 : (byte)0xA7);
                    UShort(t.IsMax ? 0xFFFF : t.Length * (t.Name == "nvarchar" ? 2 : 1));
                    if (!bin) { Bytes(Collation); }
                    break;
                default: throw new InvalidOperationException("type " + t.Name);
            }
        }

        static byte DecimalLength(int precision) => (byte)(precision <= 9 ? 5 : precision <= 19 ? 9 : precision <= 28 ? 13 : 17);

        public void Row(List<Column> cols, object[] row)
        {
            Byte(0xD1);
            for (int i = 0; i < cols.Count; i++) { Value(cols[i].Type, row[i]); }
        }

        void Value(SqlType t, object v)
        {
            bool bytesKind = t.Name == "nvarchar" || t.Name == "varchar" || t.Name == "varbinary";
            if (v == null)
            {
                if (!bytesKind || Legacy(t)) { Byte(0); }
                else if (t.IsMax) { w.Write(ulong.MaxValue); }
                else { UShort(0xFFFF); }
                return;
            }
            switch (t.Name)
            {
                case "int": Byte(4); Int((int)Conv.ToLong(v)); break;
                case "bigint": Byte(8); w.Write(Conv.ToLong(v)); break;
                case "smallint": Byte(2); w.Write((short)Conv.ToLong(v)); break;
                case "tinyint": Byte(1); Byte((byte)Conv.ToLong(v)); break;
                case "bit": Byte(1); Byte(Conv.ToBool(v) ? (byte)1 : (byte)0); break;
                case "float": Byte(8); w.Write(Conv.ToDouble(v)); break;
                case "real": Byte(4); w.Write((float)Conv.ToDouble(v)); break;
                case "decimal":
                    decimal d = Math.Round(Conv.ToDecimal(v), t.Scale, MidpointRounding.AwayFromZero);
                    byte len = DecimalLength(t.Precision);
                    var mag = new BigInteger(Math.Abs(d) * (decimal)BigInteger.Pow(10, t.Scale));
                    var mb = mag.ToByteArray(isUnsigned: true);
                    Byte(len); Byte(d < 0 ? (byte)0 : (byte)1);
                    Bytes(mb); Bytes(new byte[len - 1 - mb.Length]);
                    break;
                case "datetime":
                    DateTime dt = Conv.ToDateTime(v);
                    int days = (dt.Date - new DateTime(1900, 1, 1)).Days;
                    long ticks = (long)Math.Round(dt.TimeOfDay.TotalMilliseconds * 0.3);
                    if (ticks >= 300L * 86400) { days++; ticks = 0; }
                    Byte(8); Int(days); Int((int)ticks);
                    break;
                case "datetime2": case "date":
                    DateTime d2 = Conv.ToDateTime(v);
                    if (!Tds73) { Value(new SqlType("datetime"), d2); break; }
                    byte[] date = BitConverter.GetBytes(d2.Date.Subtract(DateTime.MinValue).Days);
                    if (t.Name == "date") { Byte(3); w.Write(date, 0, 3); break; }
                    int timeLen = t.Scale <= 2 ? 3 : t.Scale <= 4 ? 4 : 5;
                    long units = d2.TimeOfDay.Ticks / (long)Math.Pow(10, 7 - t.Scale);
                    Byte((byte)(timeLen + 3)); w.Write(BitConverter.GetBytes(units), 0, timeLen); w.Write(date, 0, 3);
                    break;
                case "uniqueidentifier": Byte(16); Bytes(Conv.ToGuid(v).ToByteArray()); break;
                default:
                    byte[] b = t.Name == "nvarchar" ? Encoding.Unicode.GetBytes(Conv.ToText(v)) : t.Name == "varchar" ? Tds.Ansi.GetBytes(Conv.ToText(v)) : Conv.ToBytes(v);
                    if (Legacy(t)) { Byte(16); Bytes(new byte[16]); Bytes(new byte[8]); Int(b.Length); Bytes(b); }
                    else if (t.IsMax)
                    {
                        w.Write((ulong)b.Length);
                        if (b.Length > 0) { Int(b.Length); Bytes(b); }
                        Int(0);
                    }
                    else { UShort(b.Length); Bytes(b); }
                    break;
            }
        }
    }

    /// <summary>Conversions between stored SQLite values and the values that the wire carries.</summary>
    public static class Conv
    {
        public const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public static string Canon(DateTime d) => d.ToString(DateFormat, Inv);

        public static long ToLong(object v) => v switch
        {
            long l => l,
            double d => (long)d,
            bool b => b ? 1 : 0,
            decimal m => (long)m,
            string s => long.TryParse(s.Trim(), NumberStyles.Integer, Inv, out long l) ? l : (long)decimal.Parse(s.Trim(), NumberStyles.Float, Inv),
            _ => Convert.ToInt64(v, Inv),
        };

        public static bool ToBool(object v) => v switch
        {
            string s => s.Trim().Equals("true", StringComparison.OrdinalIgnoreCase) || (!s.Trim().Equals("false", StringComparison.OrdinalIgnoreCase) && ToLong(s) != 0),
            _ => ToLong(v) != 0,
        };

        public static double ToDouble(object v) => v is string s ? double.Parse(s.Trim(), NumberStyles.Float, Inv) : Convert.ToDouble(v, Inv);
        public static decimal ToDecimal(object v) => v is string s ? decimal.Parse(s.Trim(), NumberStyles.Float, Inv) : v is double d ? (decimal)d : Convert.ToDecimal(v, Inv);

        public static DateTime ToDateTime(object v) => v switch
        {
            DateTime d => d,
            string s => DateTime.Parse(s, Inv, DateTimeStyles.AllowWhiteSpaces),
            _ => throw new FormatException("Conversion failed when converting date and/or time from character string."),
        };

        public static Guid ToGuid(object v) => v is byte[] b && b.Length == 16 ? new Guid(b) : Guid.Parse(ToText(v));
        public static byte[] ToBytes(object v) => v is byte[] b ? b : Encoding.UTF8.GetBytes(ToText(v));

        public static string ToText(object v) => v switch
        {
            string s => s,
            double d => d.ToString("R", Inv),
            byte[] b => "0x" + Convert.ToHexString(b),
            _ => Convert.ToString(v, Inv),
        };

        /// <summary>A parameter or bulk value as SQLite stores it: integer, real, text, blob or null.</summary>
        public static object ToStored(object v) => v switch
        {
            null or DBNull => null,
            bool b => b ? 1L : 0L,
            byte or sbyte or short or ushort or int or uint or long => Convert.ToInt64(v, Inv),
            float or double => Convert.ToDouble(v, Inv),
            decimal m => m == Math.Truncate(m) && Math.Abs(m) < long.MaxValue ? (object)(long)m : (double)m,
            DateTime d => Canon(d),
            DateTimeOffset o => Canon(o.DateTime),
            TimeSpan t => t.ToString("c", Inv),
            Guid g => g.ToString().ToUpperInvariant(),
            string or byte[] => v,
            _ => Convert.ToString(v, Inv),
        };
    }

    /// <summary>Packet framing.</summary>
    public static class Tds
    {
        public static readonly Encoding Ansi = Encoding.GetEncoding(1252);
        public static string ServerName = Environment.MachineName;

        public static byte[] ReadMessage(Stream s, out byte type, out byte status)
        {
            var header = new byte[8];
            var body = new MemoryStream();
            type = 0; status = 0;
            bool first = true;
            while (true)
            {
                if (!Fill(s, header, 8)) { return null; }
                if (first) { type = header[0]; status = header[1]; first = false; }
                int len = (header[2] << 8) | header[3];
                var data = new byte[len - 8];
                if (!Fill(s, data, data.Length)) { return null; }
                body.Write(data, 0, data.Length);
                if ((header[1] & 0x01) != 0) { return body.ToArray(); }
            }
        }

        static bool Fill(Stream s, byte[] buf, int n)
        {
            for (int got = 0; got < n;)
            {
                int r = s.Read(buf, got, n - got);
                if (r <= 0) { return false; }
                got += r;
            }
            return true;
        }

        public static void WriteMessage(Stream s, byte type, byte[] data, int packetSize, int spid)
        {
            int chunk = packetSize - 8, id = 1;
            for (int off = 0; off < data.Length || off == 0; off += chunk)
            {
                int n = Math.Min(chunk, data.Length - off);
                bool last = off + n >= data.Length;
                var p = new byte[n + 8];
                p[0] = type; p[1] = (byte)(last ? 1 : 0); p[2] = (byte)((n + 8) >> 8); p[3] = (byte)(n + 8);
                p[4] = (byte)(spid >> 8); p[5] = (byte)spid; p[6] = (byte)id++; p[7] = 0;
                Array.Copy(data, off, p, 8, n);
                s.Write(p, 0, p.Length);
                if (last) { break; }
            }
            s.Flush();
        }
    }
}
