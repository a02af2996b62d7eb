// Stand-in for S7.Net (S7netplus): parses S7 data block addresses (DB12.DBX0.2, DB12.DBB3,
// DB12.DBW90, DB12.DBD100) and converts values to and from the PLC's big-endian bytes.
// Shared by the Plc stand-in and Simulator/PlcSimulator.
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace S7.Net
{
    internal sealed class S7Address
    {
        public int Db { get; private set; }
        /// <summary>X (bit), B (byte), W (word), D (double word).</summary>
        public char Kind { get; private set; }
        public int Byte { get; private set; }
        public int Bit { get; private set; }
        public int Size => Kind == 'W' ? 2 : Kind == 'D' ? 4 : 1;

        public static S7Address Parse(string text)
        {
            var m = Regex.Match((text ?? "").Trim().ToUpperInvariant(), @"^DB(\d+)\.DB([XBWD])(\d+)(?:\.(\d+))?$");
            if (!m.Success || (m.Groups[2].Value == "X") != m.Groups[4].Success || (m.Groups[4].Success && int.Parse(m.Groups[4].Value) > 7))
            {
                throw new ArgumentException($"Invalid S7 address '{text}'");
            }
            return new S7Address
            {
                Db = int.Parse(m.Groups[1].Value),
                Kind = m.Groups[2].Value[0],
                Byte = int.Parse(m.Groups[3].Value),
                Bit = m.Groups[4].Success ? int.Parse(m.Groups[4].Value) : 0
            };
        }

        /// <summary>Value as S7.Net returns it: bool, byte, ushort or uint.</summary>
        public object Decode(byte[] b)
        {
            switch (Kind)
            {
                case 'X': return ((b[0] >> Bit) & 1) == 1;
                case 'B': return b[0];
                case 'W': return (ushort)((b[0] << 8) | b[1]);
                default: return (uint)((b[0] << 24) | (b[1] << 16) | (b[2] << 8) | b[3]);
            }
        }

        /// <summary>Bytes to write: a string is written as its characters from this byte on.</summary>
        public byte[] Encode(object value)
        {
            if (value is string s)
            {
                return Encoding.ASCII.GetBytes(s);
            }
            if (Kind == 'X')
            {
                return new[] { Convert.ToBoolean(value) ? (byte)1 : (byte)0 };
            }
            if (Kind == 'D' && (value is float || value is double))
            {
                value = BitConverter.ToUInt32(BitConverter.GetBytes(Convert.ToSingle(value)), 0);
            }
            if (value is float || value is double || value is decimal || value is bool)
            {
                throw new ArgumentException($"A {value.GetType().Name} value can't be written to {Kind} address");
            }
            ulong v = unchecked((ulong)Convert.ToInt64(value is ulong u ? unchecked((long)u) : value));
            var bytes = new byte[Size];
            for (int i = 0; i < Size; i++)
            {
                bytes[i] = (byte)(v >> (8 * (Size - 1 - i)));
            }
            return bytes;
        }

        /// <summary>Parses a typed value for this address: 0/1/true/false for bits, a number with a '.' as a Real.</summary>
        public object ParseValue(string text)
        {
            if (Kind == 'X')
            {
                return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
            }
            if (text.Contains("."))
            {
                return float.Parse(text, CultureInfo.InvariantCulture);
            }
            return long.Parse(text, CultureInfo.InvariantCulture);
        }

        /// <summary>Readable form of bytes at this address, for printing.</summary>
        public string Describe(byte[] b)
        {
            object v = Decode(b);
            switch (Kind)
            {
                case 'W': return $"{v} (Int {(short)(ushort)v})";
                case 'D': return $"{v} (DInt {(int)(uint)v}, Real {BitConverter.ToSingle(BitConverter.GetBytes((uint)v), 0).ToString(CultureInfo.InvariantCulture)})";
                default: return v.ToString();
            }
        }

        public override string ToString() => Kind == 'X' ? $"DB{Db}.DBX{Byte}.{Bit}" : $"DB{Db}.DB{Kind}{Byte}";
    }
}
