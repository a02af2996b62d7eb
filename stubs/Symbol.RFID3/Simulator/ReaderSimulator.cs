// Stand-in for a Zebra FX fixed RFID reader, the device the Symbol.RFID3 SDK stand-in connects to.
// It listens on 127.0.0.1:<port>, greets each connection with its antennas, GPI levels and GPO count, keeps
// each connection's inventory state and prefilters, and prints every command it receives
// (inventory start/stop, purge, prefilters, GPO writes, tag memory writes). Tag reads and GPI
// changes come from the user (HandleInput) or a test (SendTag, SetGpi). The line protocol is
// described at the top of ../RFIDReader.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Symbol.RFID3.Simulator
{
    public sealed class ReaderSimulator : IDisposable
    {
        private readonly TcpListener listener;
        private readonly List<Client> clients = new List<Client>();
        private readonly List<string> received = new List<string>();
        private readonly HashSet<string> tagsInField = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, byte[]> tagMemory = new Dictionary<string, byte[]>();
        private readonly ushort[] antennas;
        private readonly bool[] gpi;
        private readonly bool[] gpo;
        private readonly TextWriter output;
        private int clientCount;

        private sealed class Client
        {
            public int Number;
            public TcpClient Tcp;
            public StreamWriter Writer;
            public bool Running;
            public HashSet<int> InventoryAntennas;
            public List<(int offset, int bits, byte[] pattern)> Filters = new List<(int, int, byte[])>();
        }

        private ReaderSimulator(int port, int antennaCount, int gpiCount, int gpoCount, TextWriter output)
        {
            antennas = Enumerable.Range(1, antennaCount).Select(i => (ushort)i).ToArray();
            gpi = new bool[gpiCount];
            gpo = new bool[gpoCount];
            this.output = output ?? TextWriter.Null;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true, Name = "ReaderSimulator accept" }.Start();
        }

        /// <summary>Starts a reader on 127.0.0.1:port (0 = a free port, see Port).</summary>
        public static ReaderSimulator Start(int port, int antennaCount = 4, int gpiCount = 4, int gpoCount = 4, TextWriter output = null)
            => new ReaderSimulator(port, antennaCount, gpiCount, gpoCount, output);

        public int Port { get; }

        /// <summary>Every command line received from the SDK so far, in order.</summary>
        public IReadOnlyList<string> ReceivedCommands { get { lock (received) return received.ToList(); } }

        public int ConnectionCount { get { lock (clients) return clients.Count; } }

        public bool InventoryRunning { get { lock (clients) return clients.Any(c => c.Running); } }

        public bool GetGpo(int port) { lock (clients) return gpo[port - 1]; }

        /// <summary>The contents of a tag memory bank as written so far (null when nothing was written).</summary>
        public byte[] GetTagMemory(string epc, string bank) { lock (clients) return tagMemory.TryGetValue(epc.ToUpperInvariant() + "/" + bank, out var m) ? m.ToArray() : null; }

        /// <summary>A tag seen on an antenna; returns how many connections with a running inventory got it.</summary>
        public int SendTag(string epc, int antenna = 1, int rssi = -50)
        {
            epc = epc.ToUpperInvariant();
            byte[] epcBytes = FromHex(epc);
            if (epcBytes == null || epcBytes.Length == 0 || !antennas.Contains((ushort)antenna) || rssi < sbyte.MinValue || rssi > sbyte.MaxValue)
            {
                throw new ArgumentException("Tag needs a hex EPC, an existing antenna and an RSSI in -128..127");
            }
            int reached = 0;
            lock (clients)
            {
                tagsInField.Add(epc);
                foreach (Client c in clients.Where(c => c.Running && (c.InventoryAntennas == null || c.InventoryAntennas.Contains(antenna))))
                {
                    // A tag passes when any one EPC-bank filter matches. The filter action (last
                    // field of PREFILTER ADD) is only printed, so state-aware actions, which a
                    // real reader applies to the tags' inventory flags, have no effect here.
                    if (c.Filters.Count == 0 || c.Filters.Any(f => Matches(epcBytes, f.offset, f.bits, f.pattern)))
                    {
                        reached += Send(c, $"TAG {epc} {antenna} {rssi}") ? 1 : 0;
                    }
                }
            }
            Print($"tag {epc} antenna {antenna} rssi {rssi}: " + (reached > 0 ? $"reported to {reached} connection(s)" : "not reported (no inventory running on that antenna, or filtered out)"));
            return reached;
        }

        /// <summary>Changes a GPI level and reports it to every connection.</summary>
        public void SetGpi(int port, bool high)
        {
            if (port < 1 || port > gpi.Length)
            {
                throw new ArgumentException($"GPI ports are 1..{gpi.Length}");
            }
            lock (clients)
            {
                gpi[port - 1] = high;
                clients.ToList().ForEach(c => Send(c, $"GPI {port} {(high ? 1 : 0)}"));
            }
            Print($"GPI {port} -> {(high ? "HIGH" : "LOW")}");
        }

        /// <summary>Closes every connection, as a reader that drops off the network would.</summary>
        public void DropConnections()
        {
            lock (clients)
            {
                clients.ForEach(c => c.Tcp.Dispose());
                clients.Clear();
            }
            Print("all connections dropped");
        }

        /// <summary>One typed line; returns false for quit.</summary>
        public bool HandleInput(string line)
        {
            string[] p = (line ?? "").Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                if (p.Length == 0) return true;
                switch (p[0].ToLowerInvariant())
                {
                    case "quit":
                    case "exit":
                        return false;
                    case "help":
                        Print($"reader simulator on 127.0.0.1:{Port}, antennas {string.Join(",", antennas)}, {gpi.Length} GPI, {gpo.Length} GPO. Type:\n" +
                              "  <EPC hex> [antenna=1] [rssi=-50]   a tag read\n  gpi <port> <0|1>                  a GPI change\n" +
                              "  status | drop (close connections) | quit");
                        return true;
                    case "gpi":
                        SetGpi(int.Parse(p[1]), p[2] == "1" || p[2].Equals("high", StringComparison.OrdinalIgnoreCase));
                        return true;
                    case "drop":
                        DropConnections();
                        return true;
                    case "status":
                        lock (clients)
                        {
                            Print($"connections {clients.Count}, inventory {(clients.Any(c => c.Running) ? "running" : "stopped")}, " +
                                  $"GPI {string.Join("", gpi.Select(b => b ? 1 : 0))}, GPO {string.Join("", gpo.Select(b => b ? 1 : 0))}, tags seen {tagsInField.Count}");
                        }
                        return true;
                    default:
                        SendTag(p[0], p.Length > 1 ? int.Parse(p[1]) : 1, p.Length > 2 ? int.Parse(p[2]) : -50);
                        return true;
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is IndexOutOfRangeException || ex is OverflowException)
            {
                Print($"can't use '{line}': {ex.Message} (type help)");
                return true;
            }
        }

        public void Dispose()
        {
            listener.Stop();
            DropConnections();
        }

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient tcp;
                try
                {
                    tcp = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                var client = new Client { Tcp = tcp, Number = Interlocked.Increment(ref clientCount) };
                client.Writer = new StreamWriter(tcp.GetStream(), new UTF8Encoding(false)) { NewLine = "\n", AutoFlush = true };
                lock (clients)
                {
                    clients.Add(client);
                    Send(client, $"HELLO antennas={string.Join(",", antennas)} gpi={string.Join(",", gpi.Select(high => high ? 1 : 0))} gpo={gpo.Length}");
                }
                Print($"connection {client.Number} from {tcp.Client.RemoteEndPoint}");
                new Thread(() => Serve(client)) { IsBackground = true, Name = "ReaderSimulator " + client.Number }.Start();
            }
        }

        private void Serve(Client client)
        {
            try
            {
                var reader = new StreamReader(client.Tcp.GetStream(), Encoding.UTF8);
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    lock (received) received.Add(line);
                    lock (clients) Execute(client, line);
                }
            }
            catch (Exception)
            {
                // Connection closed.
            }
            lock (clients) clients.Remove(client);
            client.Tcp.Dispose();
            Print($"connection {client.Number} closed");
        }

        private void Execute(Client c, string line)
        {
            string[] p = line.Split(' ');
            string who = $"[{c.Number}] ";
            if (line.StartsWith("INVENTORY START"))
            {
                c.Running = true;
                c.InventoryAntennas = p.Length < 3 || p[2] == "*" ? null : new HashSet<int>(p[2].Split(',').Select(int.Parse));
                Print(who + "inventory START on antennas " + (c.InventoryAntennas == null ? "all" : p[2]));
            }
            else if (line == "INVENTORY STOP")
            {
                c.Running = false;
                Print(who + "inventory STOP");
            }
            else if (line == "PURGE")
            {
                Print(who + "purge tags");
            }
            else if (line == "PREFILTER CLEAR")
            {
                c.Filters.Clear();
                Print(who + "prefilters cleared");
            }
            else if (p[0] == "PREFILTER" && p.Length >= 6)
            {
                // Only EPC bank filters are evaluated; they match from bit 32 (after CRC and PC) on.
                if (p[2] == "MEMORY_BANK_EPC")
                {
                    c.Filters.Add((int.Parse(p[3]), int.Parse(p[4]), FromHex(p[5])));
                }
                Print(who + $"prefilter added: {p[2]} bit offset {p[3]}, {p[4]} bits, pattern {p[5]}, {p[6]}");
            }
            else if (p[0] == "GPO" && p.Length == 3 && int.TryParse(p[1], out int port) && port >= 1 && port <= gpo.Length)
            {
                gpo[port - 1] = p[2] == "1";
                Print(who + $"GPO {port} -> {(gpo[port - 1] ? "HIGH" : "LOW")}");
            }
            else if (p.Length == 7 && p[1] == "WRITE")
            {
                // <id> WRITE <epc> <bank> <byteOffset> <hex> <password>
                string epc = p[2].ToUpperInvariant();
                byte[] data = p[5] == "-" ? new byte[0] : FromHex(p[5]);
                // tagsInField only ever grows, so a write succeeds on any EPC reported at some
                // time since start, however long ago. A real reader can only write to a tag that
                // is in its field at the time of the write.
                if (!tagsInField.Contains(epc) || data == null)
                {
                    Print(who + $"write to {epc} {p[3]} failed: no such tag in the field");
                    Send(c, $"ERR {p[0]} No tag with EPC {epc} in the field");
                    return;
                }
                string key = epc + "/" + p[3];
                int offset = int.Parse(p[4]);
                tagMemory.TryGetValue(key, out byte[] memory);
                memory = memory ?? new byte[0];
                // The bank grows to fit whatever offset and length arrive, padding with zeros. For
                // example, offset 4 with 2 bytes on an empty bank gives 6 bytes with 4 leading
                // zeros. A real tag's banks have a fixed size, and it rejects writes past the end.
                if (memory.Length < offset + data.Length) Array.Resize(ref memory, offset + data.Length);
                Array.Copy(data, 0, memory, offset, data.Length);
                tagMemory[key] = memory;
                Print(who + $"write to tag {epc}: {p[3]} byte offset {offset} data {p[5]} (password {p[6]}); bank now {BitConverter.ToString(memory).Replace("-", "")}");
                Send(c, $"OK {p[0]}");
            }
            else
            {
                Print(who + "unknown command: " + line);
                if (p.Length > 1 && int.TryParse(p[0], out _)) Send(c, $"ERR {p[0]} Unknown command");
            }
        }

        private bool Send(Client c, string line)
        {
            try
            {
                c.Writer.WriteLine(line);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void Print(string text)
        {
            lock (output) output.WriteLine(text);
        }

        /// <summary>EPC memory is CRC (16 bits), PC (16 bits), EPC; a prefilter compares bits from its offset.</summary>
        private static bool Matches(byte[] epc, int bitOffset, int bitCount, byte[] pattern)
        {
            byte[] bank = new byte[4 + epc.Length];
            // The CRC bytes stay 0, and the PC word holds only the EPC length in words in its top
            // 5 bits. For example, a 12-byte EPC gives 6 words, 6 << 3 = 0x30, so the PC is 3000.
            // A real tag holds its computed CRC and its own PC flag bits, so filters over bits
            // 0..31 can match differently there.
            bank[2] = (byte)((epc.Length / 2) << 3);
            Array.Copy(epc, 0, bank, 4, epc.Length);
            if (bitOffset + bitCount > bank.Length * 8 || bitCount > pattern.Length * 8) return false;
            for (int i = 0; i < bitCount; i++)
            {
                int a = (bank[(bitOffset + i) / 8] >> (7 - (bitOffset + i) % 8)) & 1;
                int b = (pattern[i / 8] >> (7 - i % 8)) & 1;
                if (a != b) return false;
            }
            return true;
        }

        private static byte[] FromHex(string hex)
        {
            if (hex.Length % 2 != 0 || !hex.All(Uri.IsHexDigit)) return null;
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }
    }
}
