// Stand-in for a Siemens S7 PLC (S7-1500), the device the S7.Net stand-in connects to. It listens on
// 127.0.0.1:<port>, holds data blocks as byte arrays in memory (created and grown on first use),
// answers READ/WRITE lines (protocol at the top of ../Plc.cs) and prints every write it receives.
// The user (HandleInput) or a test (Set, Get, SetString, GetString) reads and sets addresses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using TrackIS.Stubs;

namespace S7.Net.Simulator
{
    public sealed class PlcSimulator : TcpSimulator
    {
        private readonly Dictionary<int, byte[]> blocks = new Dictionary<int, byte[]>();
        private readonly List<string> writes = new List<string>();

        private PlcSimulator(int port, TextWriter output) : base(port, output)
        {
        }

        /// <summary>Starts a PLC on 127.0.0.1:port (0 = a free port, see Port).</summary>
        public static PlcSimulator Start(int port, TextWriter output = null) => new PlcSimulator(port, output);

        /// <summary>Every WRITE received from clients, as "address hex".</summary>
        public IReadOnlyList<string> Writes { get { lock (blocks) return writes.ToList(); } }

        /// <summary>Sets an address: 0/1/true/false for DBX, a number for DBB/DBW/DBD (with a '.' a Real).</summary>
        public void Set(string address, string value)
        {
            S7Address a = S7Address.Parse(address);
            Store(a, a.Encode(a.ParseValue(value)));
        }

        /// <summary>The value as S7.Net reads it (bool, byte, ushort, uint) in text.</summary>
        public string Get(string address)
        {
            S7Address a = S7Address.Parse(address);
            return a.Decode(Load(a.Db, a.Byte, a.Size)).ToString();
        }

        /// <summary>A string in the layout the TrackIS code uses: length at address+1, characters from address+2.</summary>
        public void SetString(string address, string text)
        {
            S7Address a = S7Address.Parse(address);
            // Only the current-length byte at +1 and the characters are written. The byte at +0 is
            // left as it was, which is zero in a block just created. In an S7 STRING on a real
            // PLC, that byte holds the declared maximum length.
            Store(S7Address.Parse($"DB{a.Db}.DBB{a.Byte + 1}"), new[] { (byte)text.Length }.Concat(Encoding.ASCII.GetBytes(text)).ToArray());
        }

        public string GetString(string address)
        {
            S7Address a = S7Address.Parse(address);
            int length = Load(a.Db, a.Byte + 1, 1)[0];
            return Encoding.ASCII.GetString(Load(a.Db, a.Byte + 2, length));
        }

        /// <summary>One typed line; returns false for quit.</summary>
        public bool HandleInput(string line)
        {
            string[] p = (line ?? "").Split(new[] { ' ', '\t' }, 3, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                if (p.Length == 0) return true;
                switch (p[0].ToLowerInvariant())
                {
                    case "quit":
                    case "exit":
                        return false;
                    case "set":
                        Set(p[1], p[2]);
                        Print($"{S7Address.Parse(p[1])} = {Describe(p[1])}");
                        return true;
                    case "get":
                        Print($"{S7Address.Parse(p[1])} = {Describe(p[1])}");
                        return true;
                    case "setstr":
                        SetString(p[1], p.Length > 2 ? p[2] : "");
                        Print($"{p[1]} string = \"{GetString(p[1])}\"");
                        return true;
                    case "getstr":
                        Print($"{p[1]} string = \"{GetString(p[1])}\"");
                        return true;
                    default:
                        Print($"PLC simulator on 127.0.0.1:{Port}. Type:\n" +
                              "  set <address> <value>    e.g. set DB12.DBW90 5 | set DB991.DBX0.2 1 | set DB12.DBD112 12.5\n" +
                              "  get <address>            e.g. get DB12.DBD104\n" +
                              "  setstr <address> <text>  string as the code reads it (length at +1, text from +2)\n" +
                              "  getstr <address> | quit");
                        return true;
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is IndexOutOfRangeException || ex is OverflowException)
            {
                Print($"can't use '{line}': {ex.Message} (type help)");
                return true;
            }
        }

        private string Describe(string address)
        {
            S7Address a = S7Address.Parse(address);
            return a.Describe(Load(a.Db, a.Byte, a.Size));
        }

        protected override void Serve(TcpClient tcp)
        {
            Print($"connection from {tcp.Client.RemoteEndPoint}");
            var reader = new StreamReader(tcp.GetStream(), Encoding.ASCII);
            var writer = new StreamWriter(tcp.GetStream(), Encoding.ASCII) { NewLine = "\n", AutoFlush = true };
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                writer.WriteLine(Answer(line));
            }
        }

        private string Answer(string line)
        {
            string[] p = line.Split(' ');
            try
            {
                S7Address a = S7Address.Parse(p.Length > 1 ? p[1] : "");
                if (p[0] == "READ" && p.Length == 2)
                {
                    return "OK " + BitConverter.ToString(Load(a.Db, a.Byte, a.Size)).Replace("-", "");
                }
                if (p[0] == "WRITE" && p.Length == 3 && p[2].Length % 2 == 0 && p[2].Length > 0)
                {
                    byte[] data = Enumerable.Range(0, p[2].Length / 2).Select(i => Convert.ToByte(p[2].Substring(i * 2, 2), 16)).ToArray();
                    Store(a, data);
                    lock (blocks) writes.Add($"{a} {p[2]}");
                    string shown = a.Kind == 'B' && data.Length > 1 ? $"\"{Encoding.ASCII.GetString(data)}\"" : Describe(a.ToString());
                    Print($"write {a} = {shown}");
                    return "OK";
                }
                return "ERR unknown request";
            }
            catch (Exception ex) when (ex is FormatException || ex is ArgumentException)
            {
                return "ERR " + ex.Message;
            }
        }

        private void Store(S7Address a, byte[] data)
        {
            lock (blocks)
            {
                byte[] block = Block(a.Db, a.Byte + data.Length);
                if (a.Kind == 'X')
                {
                    block[a.Byte] = (byte)(data[0] != 0 ? block[a.Byte] | (1 << a.Bit) : block[a.Byte] & ~(1 << a.Bit));
                }
                else
                {
                    Array.Copy(data, 0, block, a.Byte, data.Length);
                }
            }
        }

        private byte[] Load(int db, int offset, int count)
        {
            lock (blocks)
            {
                byte[] block = Block(db, offset + count);
                return block.Skip(offset).Take(count).ToArray();
            }
        }

        private byte[] Block(int db, int size)
        {
            // A real S7 PLC answers an access to a data block that doesn't exist, or past its end,
            // with an error. Here the block is created or enlarged to at least 1024 bytes, and new
            // bytes read as zero, so every address answers.
            if (!blocks.TryGetValue(db, out byte[] block) || block.Length < size)
            {
                Array.Resize(ref block, Math.Max(size, 1024));
                blocks[db] = block;
            }
            return block;
        }
    }
}
