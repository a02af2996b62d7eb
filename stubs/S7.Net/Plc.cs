// Stand-in for S7.Net (S7netplus): Plc, CpuType and VarType, the members TrackIS calls. Open()
// connects by TCP to ip:port (port 102 by default; "ip:port" in the address also works), where
// Simulator/PlcSimulator holds the data blocks. Text lines, one request and one answer each:
//   READ <address>         -> OK <hex bytes> | ERR <message>
//   WRITE <address> <hex>  -> OK | ERR <message>     (a bit address takes 00 or 01)
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace S7.Net
{
    public enum CpuType { S7200 = 0, S7300 = 10, S7400 = 20, S71200 = 30, S71500 = 40 }

    public enum VarType { Bit, Byte, Word, DWord, Int, DInt, Real, String }

    public class Plc : IDisposable
    {
        private readonly object sync = new object();
        private TcpClient client;
        private StreamReader reader;
        private StreamWriter writer;

        public Plc(CpuType cpu, string ip, int port, short rack, short slot)
        {
            CPU = cpu;
            IP = ip;
            Port = port;
            Rack = rack;
            Slot = slot;
            int colon = ip.LastIndexOf(':');
            if (colon > 0 && int.TryParse(ip.Substring(colon + 1), out int ipPort))
            {
                IP = ip.Substring(0, colon);
                Port = ipPort;
            }
        }

        public Plc(CpuType cpu, string ip, short rack, short slot) : this(cpu, ip, 102, rack, slot)
        {
        }

        public CpuType CPU { get; }
        public string IP { get; }
        public int Port { get; }
        public short Rack { get; }
        public short Slot { get; }
        public int ReadTimeout { get; set; } = 10000;
        public int WriteTimeout { get; set; } = 10000;
        public bool IsConnected => client != null && client.Connected;

        public void Open()
        {
            lock (sync)
            {
                Close();
                var newClient = new TcpClient();
                try
                {
                    if (!newClient.ConnectAsync(IP, Port).Wait(Math.Max(ReadTimeout, 1000)))
                    {
                        throw new TimeoutException($"Connecting to PLC {IP}:{Port} timed out");
                    }
                }
                catch
                {
                    newClient.Dispose();
                    throw;
                }
                client = newClient;
                reader = new StreamReader(client.GetStream(), Encoding.ASCII);
                writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { NewLine = "\n", AutoFlush = true };
            }
        }

        public void Close()
        {
            lock (sync)
            {
                client?.Dispose();
                client = null;
            }
        }

        public void Dispose() => Close();

        /// <summary>DBX gives bool, DBB byte, DBW ushort, DBD uint.</summary>
        public object Read(string variable)
        {
            S7Address address = S7Address.Parse(variable);
            string hex = Exchange($"READ {address}", ReadTimeout);
            var bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return address.Decode(bytes);
        }

        /// <summary>Takes bool, byte, short, ushort, int, uint, float or string (written from this byte on).</summary>
        public void Write(string variable, object value)
        {
            S7Address address = S7Address.Parse(variable);
            var hex = new StringBuilder();
            foreach (byte b in address.Encode(value))
            {
                hex.Append(b.ToString("X2"));
            }
            Exchange($"WRITE {address} {hex}", WriteTimeout);
        }

        private string Exchange(string request, int timeout)
        {
            lock (sync)
            {
                if (!IsConnected)
                {
                    throw new InvalidOperationException($"PLC {IP}:{Port} is not connected");
                }
                string answer;
                try
                {
                    client.ReceiveTimeout = timeout;
                    writer.WriteLine(request);
                    answer = reader.ReadLine() ?? throw new IOException("PLC closed the connection");
                }
                catch
                {
                    // A broken or timed-out exchange leaves the stream out of step: drop it, Open() again.
                    Close();
                    throw;
                }
                if (!answer.StartsWith("OK"))
                {
                    throw new InvalidOperationException($"PLC {IP}:{Port}: {answer}");
                }
                return answer.Length > 3 ? answer.Substring(3) : "";
            }
        }
    }
}
