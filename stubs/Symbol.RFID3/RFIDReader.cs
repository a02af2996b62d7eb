// Stand-in for the Zebra (Symbol) RFID3 SDK's RFIDReader (Symbol.RFID3.dll). Connect() opens a TCP
// connection to HostName:Port (HostName may be "host:port"), where Simulator/ReaderSimulator plays
// the reader. Text lines, one command or report per line:
//   reader -> SDK:  HELLO antennas=1,2,3,4 gpi=0,1,0,0 gpo=4 (GPI levels) | TAG <epc> <antenna> <rssi> | GPI <port> <0|1>
//                   | OK <id> | ERR <id> <message>
//   SDK -> reader:  INVENTORY START <antennas|*> | INVENTORY STOP | PURGE | PREFILTER CLEAR
//                   | PREFILTER ADD <bank> <bitOffset> <bitCount> <hex> <action> | GPO <port> <0|1>
//                   | <id> WRITE <epc> <bank> <byteOffset> <hex> <password>
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Symbol.RFID3
{
    public class RFIDReader : IDisposable
    {
        private readonly object sendLock = new object();
        private readonly ConcurrentDictionary<int, TaskCompletionSource<string>> pending = new ConcurrentDictionary<int, TaskCompletionSource<string>>();
        private TcpClient client;
        private StreamWriter writer;
        private volatile bool connected;
        private int requestId;

        public RFIDReader()
        {
            Events = new Events(this);
            Config = new ReaderConfig(this);
            Actions = new ReaderActions(this);
            Info = new ReaderInfo(this);
        }

        public RFIDReader(string hostName, uint port, uint timeoutMilliseconds) : this()
        {
            HostName = hostName;
            Port = port;
            TimeoutMilliseconds = timeoutMilliseconds;
        }

        public string HostName { get; set; }
        public uint Port { get; set; } = 5084;
        /// <summary>Connect and request timeout; 0 means the default of 5 s.</summary>
        public uint TimeoutMilliseconds { get; set; }
        public bool IsConnected => connected;
        public Events Events { get; }
        public ReaderConfig Config { get; }
        public ReaderActions Actions { get; }
        public ReaderInfo Info { get; }
        public ReaderCapabilitiesData ReaderCapabilities { get; } = new ReaderCapabilitiesData();

        private int Timeout => TimeoutMilliseconds == 0 ? 5000 : (int)TimeoutMilliseconds;

        public void Connect()
        {
            if (connected)
            {
                throw new OperationFailureException(RFIDResults.RFID_CONNECTION_ALREADY_EXISTS, "Connection Already exists");
            }
            string host = HostName ?? "";
            int port = (int)Port;
            int colon = host.LastIndexOf(':');
            if (colon > 0 && int.TryParse(host.Substring(colon + 1), out int hostPort))
            {
                port = hostPort;
                host = host.Substring(0, colon);
            }

            var newClient = new TcpClient();
            try
            {
                if (!newClient.ConnectAsync(host, port).Wait(Timeout))
                {
                    throw new TimeoutException("connect timed out");
                }
                newClient.ReceiveTimeout = Timeout;
                var reader = new StreamReader(newClient.GetStream(), new UTF8Encoding(false));
                string hello = reader.ReadLine();
                if (hello == null || !hello.StartsWith("HELLO"))
                {
                    throw new IOException("no HELLO from reader");
                }
                newClient.ReceiveTimeout = 0;
                ApplyHello(hello);
                client = newClient;
                writer = new StreamWriter(newClient.GetStream(), new UTF8Encoding(false)) { NewLine = "\n", AutoFlush = true };
                Actions.Inventory.Running = false;
                connected = true;
                new Thread(() => ReceiveLoop(newClient, reader)) { IsBackground = true, Name = "RFID3 " + HostName }.Start();
            }
            catch (Exception ex)
            {
                newClient.Dispose();
                throw new OperationFailureException(RFIDResults.RFID_READER_NOT_CONNECTED, $"Connection to {host}:{port} failed", ex.GetBaseException().Message);
            }
        }

        public void Disconnect()
        {
            TcpClient old = client;
            connected = false;
            client = null;
            old?.Dispose();
        }

        public void Dispose() => Disconnect();

        private void ApplyHello(string hello)
        {
            ushort[] antennas = new ushort[0];
            bool[] gpi = new bool[0];
            int gpo = 0;
            foreach (string part in hello.Split(' ').Skip(1))
            {
                string[] kv = part.Split('=');
                if (kv.Length != 2) continue;
                if (kv[0] == "antennas") antennas = kv[1].Split(',').Where(s => s.Length > 0).Select(ushort.Parse).ToArray();
                if (kv[0] == "gpi") gpi = kv[1].Split(',').Where(s => s.Length > 0).Select(s => s == "1").ToArray();
                if (kv[0] == "gpo") gpo = int.Parse(kv[1]);
            }
            Config.Reset(antennas, gpi, gpo);
        }

        private void ReceiveLoop(TcpClient own, StreamReader reader)
        {
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string[] p = line.Split(new[] { ' ' }, 4);
                    if (p[0] == "TAG" && p.Length >= 4)
                    {
                        Events.RaiseRead(new TagData { TagID = p[1], AntennaID = ushort.Parse(p[2]), PeakRSSI = sbyte.Parse(p[3]) });
                    }
                    else if (p[0] == "GPI" && p.Length >= 3)
                    {
                        int port = int.Parse(p[1]);
                        bool high = p[2] == "1";
                        if (port >= 1 && port <= Config.GPI.Length)
                        {
                            Config.GPI[port].PortState = high ? GPIs.GPI_PORT_STATE.GPI_PORT_STATE_HIGH : GPIs.GPI_PORT_STATE.GPI_PORT_STATE_LOW;
                            if (Config.GPI[port].Enable)
                            {
                                Events.RaiseGpi(port, high);
                            }
                        }
                    }
                    else if ((p[0] == "OK" || p[0] == "ERR") && p.Length >= 2 && pending.TryRemove(int.Parse(p[1]), out var answer))
                    {
                        answer.TrySetResult(line);
                    }
                }
            }
            catch (Exception)
            {
                // The connection broke; handled below.
            }
            if (client == own && connected)
            {
                // Lost without Disconnect() being called.
                connected = false;
                client = null;
                own.Dispose();
                Actions.Inventory.Running = false;
                Events.RaiseDisconnect(DISCONNECTION_EVENT_TYPE.CONNECTION_LOST);
            }
            foreach (var key in pending.Keys)
            {
                if (pending.TryRemove(key, out var waiting)) waiting.TrySetResult("ERR " + key + " connection closed");
            }
        }

        internal void Send(string line)
        {
            lock (sendLock)
            {
                if (!connected)
                {
                    throw new OperationFailureException(RFIDResults.RFID_READER_NOT_CONNECTED, "Reader is not connected");
                }
                try
                {
                    writer.WriteLine(line);
                }
                catch (Exception ex)
                {
                    throw new OperationFailureException(RFIDResults.RFID_READER_NOT_CONNECTED, "Sending to reader failed", ex.Message);
                }
            }
        }

        /// <summary>Sends a command that the reader answers with OK or ERR; ERR throws.</summary>
        internal void Request(string command)
        {
            int id = Interlocked.Increment(ref requestId);
            var answer = new TaskCompletionSource<string>();
            pending[id] = answer;
            try
            {
                Send(id + " " + command);
            }
            catch
            {
                pending.TryRemove(id, out _);
                throw;
            }
            if (!answer.Task.Wait(Timeout))
            {
                pending.TryRemove(id, out _);
                throw new OperationFailureException(RFIDResults.RFID_API_COMMAND_TIMEOUT, "No answer from reader");
            }
            string[] p = answer.Task.Result.Split(new[] { ' ' }, 3);
            // Every ERR answer becomes RFID_ACCESS_TAG_NOT_FOUND carrying the reader's text,
            // including "connection closed" from ReceiveLoop and "Unknown command" from the
            // simulator. The real SDK reports a distinct result code for each kind of failure.
            if (p[0] != "OK")
            {
                string message = p.Length > 2 ? p[2] : "failed";
                throw new OperationFailureException(RFIDResults.RFID_ACCESS_TAG_NOT_FOUND, message, message);
            }
        }

        internal static string ToHex(byte[] data, int length)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < length; i++) sb.Append(data[i].ToString("X2"));
            return sb.ToString();
        }

        public class ReaderInfo
        {
            private readonly RFIDReader reader;
            internal ReaderInfo(RFIDReader reader) { this.reader = reader; }
            /// <summary>Same text as the Events sender's ToString().</summary>
            public string ComputerName => reader.HostName;
        }

        public class ReaderConfig
        {
            private readonly RFIDReader reader;

            internal ReaderConfig(RFIDReader reader)
            {
                this.reader = reader;
                Reset(new ushort[0], new bool[0], 0);
            }

            public Antennas Antennas { get; private set; }
            public GPIs GPI { get; private set; }
            public GPOs GPO { get; private set; }

            internal void Reset(ushort[] antennas, bool[] gpi, int gpo)
            {
                Antennas = new Antennas(antennas);
                GPI = new GPIs(gpi);
                GPO = new GPOs(reader, gpo);
            }
        }

        public class ReaderActions
        {
            private readonly RFIDReader reader;

            internal ReaderActions(RFIDReader reader)
            {
                this.reader = reader;
                Inventory = new InventoryActions(reader);
                PreFilters = new PreFilters(reader);
                TagAccess = new TagAccess(reader);
            }

            public InventoryActions Inventory { get; }
            public PreFilters PreFilters { get; }
            public TagAccess TagAccess { get; }

            /// <summary>Drops the tags buffered on the reader.</summary>
            public void PurgeTags() => reader.Send("PURGE");
        }

        public class InventoryActions
        {
            private readonly RFIDReader reader;

            internal InventoryActions(RFIDReader reader)
            {
                this.reader = reader;
            }

            internal bool Running { get; set; }

            /// <summary>Starts reading on the given antennas (all when null); tags are reported only while it runs.</summary>
            public void Perform(object postFilter = null, TriggerInfo triggerInfo = null, AntennaInfo antennaInfo = null)
            {
                if (Running)
                {
                    throw new OperationFailureException(RFIDResults.RFID_INVENTORY_IN_PROGRESS, "Inventory is already running");
                }
                // postFilter and triggerInfo are ignored, so tags are not post-filtered and the
                // inventory runs until Stop. The real SDK applies the post filter and the start
                // and stop triggers it is given.
                string antennas = antennaInfo?.AntennaID == null || antennaInfo.AntennaID.Length == 0 ? "*" : string.Join(",", antennaInfo.AntennaID);
                reader.Send("INVENTORY START " + antennas);
                Running = true;
            }

            public void Stop()
            {
                if (!Running)
                {
                    throw new OperationFailureException(RFIDResults.RFID_NO_INVENTORY_IN_PROGRESS, "No inventory is running");
                }
                reader.Send("INVENTORY STOP");
                Running = false;
            }
        }
    }
}
