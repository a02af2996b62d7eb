// Stand-in for the Zebra (Symbol) RFID3 SDK (Symbol.RFID3.dll): enums, exceptions, event data,
// antenna, GPI/GPO, prefilter and tag access types. Only the members TrackIS calls; written from
// the callers. RFIDReader.cs holds the reader and its connection to Simulator/ReaderSimulator.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Symbol.RFID3
{
    public enum RFIDResults
    {
        RFID_API_SUCCESS = 0,
        RFID_API_PARAM_ERROR,
        RFID_NO_ACCESS_IN_PROGRESS,
        RFID_READER_NOT_CONNECTED,
        RFID_CONNECTION_ALREADY_EXISTS,
        RFID_INVENTORY_IN_PROGRESS,
        RFID_NO_INVENTORY_IN_PROGRESS,
        RFID_ACCESS_TAG_NOT_FOUND,
        RFID_API_COMMAND_TIMEOUT
    }

    public enum ACCESS_OPERATION_CODE { ACCESS_OPERATION_READ, ACCESS_OPERATION_WRITE }

    public enum MEMORY_BANK { MEMORY_BANK_RESERVED = 0, MEMORY_BANK_EPC = 1, MEMORY_BANK_TID = 2, MEMORY_BANK_USER = 3 }

    [Flags]
    public enum DISCONNECTION_EVENT_TYPE { READER_INITIATED_DISCONNECTION = 1, READER_EXCEPTION = 2, CONNECTION_LOST = 4 }

    public enum SESSION { SESSION_S0, SESSION_S1, SESSION_S2, SESSION_S3 }

    public enum INVENTORY_STATE { INVENTORY_STATE_A, INVENTORY_STATE_B, INVENTORY_STATE_AB_FLIP }

    public enum FILTER_ACTION { FILTER_ACTION_DEFAULT, FILTER_ACTION_STATE_AWARE, FILTER_ACTION_STATE_UNAWARE }

    public enum ANTENNA_STOP_TRIGGER_TYPE { ANTENNA_STOP_TRIGGER_NONE, ANTENNA_STOP_TAG_OBSERVATION_TRIGGER }

    public class OperationFailureException : Exception
    {
        public OperationFailureException(RFIDResults result, string statusDescription, string vendorMessage = "")
            : base(statusDescription)
        {
            Result = result;
            StatusDescription = statusDescription;
            VendorMessage = vendorMessage;
        }

        public RFIDResults Result { get; }
        public string StatusDescription { get; }
        public string VendorMessage { get; }
    }

    public class InvalidUsageException : Exception
    {
        public InvalidUsageException(string info, string vendorMessage = "")
            : base(info)
        {
            Info = info;
            VendorMessage = vendorMessage;
        }

        public string Info { get; }
        public string VendorMessage { get; }
    }

    public class TagData
    {
        public string TagID { get; set; }
        public ushort AntennaID { get; set; }
        public sbyte PeakRSSI { get; set; }
    }

    /// <summary>Event source of one reader; it is the sender of ReadNotify and StatusNotify.</summary>
    public class Events
    {
        private readonly RFIDReader reader;

        internal Events(RFIDReader reader)
        {
            this.reader = reader;
        }

        public delegate void ReadNotifyHandler(object sender, ReadEventArgs e);
        public delegate void StatusNotifyHandler(object sender, StatusEventArgs e);

        public event ReadNotifyHandler ReadNotify;
        public event StatusNotifyHandler StatusNotify;

        public bool NotifyGPIEvent { get; set; }
        public bool NotifyReaderDisconnectEvent { get; set; }
        public bool AttachTagDataWithReadEvent { get; set; } = true;
        public string HostName => reader.HostName;

        public override string ToString() => reader.HostName;

        internal void RaiseRead(TagData tag)
        {
            var args = new ReadEventArgs(new ReadEventData { TagData = AttachTagDataWithReadEvent ? tag : null });
            try { ReadNotify?.Invoke(this, args); } catch { /* a failing handler must not stop the receiver */ }
        }

        internal void RaiseGpi(int port, bool high)
        {
            if (!NotifyGPIEvent)
            {
                return;
            }
            var data = new StatusEventData();
            data.GPIEventData.PortNumber = port;
            data.GPIEventData.GPIPortState = new GPIEventData.PortLevel(high);
            try { StatusNotify?.Invoke(this, new StatusEventArgs(data)); } catch { }
        }

        internal void RaiseDisconnect(DISCONNECTION_EVENT_TYPE type)
        {
            if (!NotifyReaderDisconnectEvent)
            {
                return;
            }
            var data = new StatusEventData();
            data.DisconnectionEventData.DisconnectEventInfo = type;
            try { StatusNotify?.Invoke(this, new StatusEventArgs(data)); } catch { }
        }

        public class ReadEventArgs : EventArgs
        {
            public ReadEventArgs(ReadEventData data) { ReadEventData = data; }
            public ReadEventData ReadEventData { get; }
        }

        public class ReadEventData
        {
            public TagData TagData { get; internal set; }
        }

        public class StatusEventArgs : EventArgs
        {
            public StatusEventArgs(StatusEventData data) { StatusEventData = data; }
            public StatusEventData StatusEventData { get; }
        }

        /// <summary>GPI changes carry PortNumber 1..n; disconnections carry PortNumber 0.</summary>
        public class StatusEventData
        {
            public GPIEventData GPIEventData { get; } = new GPIEventData();
            public DisconnectionEventData DisconnectionEventData { get; } = new DisconnectionEventData();
        }

        public class GPIEventData
        {
            public int PortNumber { get; internal set; }
            public PortLevel GPIPortState { get; internal set; }

            /// <summary>A GPI level: compares as bool (true = high) and as int (1 = high, 0 = low).</summary>
            public struct PortLevel
            {
                private readonly bool high;

                public PortLevel(bool high) { this.high = high; }

                public static implicit operator bool(PortLevel level) => level.high;
                public static implicit operator int(PortLevel level) => level.high ? 1 : 0;
                public static implicit operator GPIs.GPI_PORT_STATE(PortLevel level) => level.high ? GPIs.GPI_PORT_STATE.GPI_PORT_STATE_HIGH : GPIs.GPI_PORT_STATE.GPI_PORT_STATE_LOW;

                public override string ToString() => ((GPIs.GPI_PORT_STATE)this).ToString();
            }
        }

        public class DisconnectionEventData
        {
            public DISCONNECTION_EVENT_TYPE DisconnectEventInfo { get; internal set; }
        }
    }

    /// <summary>General purpose inputs, indexed from 1.</summary>
    public class GPIs
    {
        private readonly InputPort[] ports;

        internal GPIs(bool[] levels)
        {
            ports = levels.Select(high => new InputPort { PortState = high ? GPI_PORT_STATE.GPI_PORT_STATE_HIGH : GPI_PORT_STATE.GPI_PORT_STATE_LOW }).ToArray();
        }

        public enum GPI_PORT_STATE { GPI_PORT_STATE_LOW = 0, GPI_PORT_STATE_HIGH = 1, GPI_PORT_STATE_UNKNOWN = 2 }

        public int Length => ports.Length;

        public InputPort this[int portNumber] => ports[portNumber - 1];

        public class InputPort
        {
            public bool Enable { get; set; }
            public GPI_PORT_STATE PortState { get; internal set; }
        }
    }

    /// <summary>General purpose outputs, indexed from 1; setting PortState writes it to the reader.</summary>
    public class GPOs
    {
        private readonly Port[] ports;

        internal GPOs(RFIDReader reader, int count)
        {
            ports = Enumerable.Range(1, count).Select(n => new Port(reader, n)).ToArray();
        }

        public enum GPO_PORT_STATE { FALSE = 0, TRUE = 1 }

        public int Length => ports.Length;

        public Port this[int portNumber] => ports[portNumber - 1];

        public class Port
        {
            private readonly RFIDReader reader;
            private readonly int number;
            private GPO_PORT_STATE state;

            internal Port(RFIDReader reader, int number)
            {
                this.reader = reader;
                this.number = number;
            }

            public GPO_PORT_STATE PortState
            {
                get => state;
                set
                {
                    reader.Send($"GPO {number} {(value == GPO_PORT_STATE.TRUE ? 1 : 0)}");
                    state = value;
                }
            }
        }
    }

    /// <summary>Antenna settings; the reader reports which antennas exist, the settings are kept here.</summary>
    public class Antennas
    {
        private readonly Dictionary<int, AntennaItem> items = new Dictionary<int, AntennaItem>();

        internal Antennas(ushort[] available)
        {
            AvailableAntennas = available;
            foreach (ushort id in available)
            {
                items[id] = new AntennaItem();
            }
        }

        public ushort[] AvailableAntennas { get; }

        public AntennaItem this[int antennaId]
        {
            get
            {
                if (!items.TryGetValue(antennaId, out AntennaItem item))
                {
                    throw new InvalidUsageException($"Antenna {antennaId} does not exist on this reader");
                }
                return item;
            }
        }

        public class Config
        {
            public ushort TransmitPowerIndex { get; set; }
            public ushort TransmitFrequencyIndex { get; set; }
            public ushort ReceiveSensitivityIndex { get; set; }
            internal Config Copy() => (Config)MemberwiseClone();
        }

        public class RFMode
        {
            public uint TableIndex { get; set; }
            internal RFMode Copy() => (RFMode)MemberwiseClone();
        }

        public class AntennaRfConfig
        {
            public StopTriggerConfig AntennaStopTriggerConfig { get; set; } = new StopTriggerConfig();
            internal AntennaRfConfig Copy() => new AntennaRfConfig { AntennaStopTriggerConfig = (StopTriggerConfig)AntennaStopTriggerConfig.MemberwiseCopy() };
        }

        public class StopTriggerConfig
        {
            public ANTENNA_STOP_TRIGGER_TYPE StopTriggerType { get; set; }
            public uint AntennaStopConditionValue { get; set; }
            internal object MemberwiseCopy() => MemberwiseClone();
        }

        public class SingulationControl
        {
            public SESSION Session { get; set; }
            public ushort TagPopulation { get; set; } = 100;
            public SingulationAction Action { get; set; } = new SingulationAction();
            internal SingulationControl Copy() => new SingulationControl { Session = Session, TagPopulation = TagPopulation, Action = (SingulationAction)Action.MemberwiseCopy() };
        }

        public class SingulationAction
        {
            public bool PerformStateAwareSingulationAction { get; set; }
            public INVENTORY_STATE InventoryState { get; set; }
            internal object MemberwiseCopy() => MemberwiseClone();
        }

        public class PhysicalProperties
        {
            public bool IsConnected { get; internal set; }
        }

        /// <summary>One antenna port: Get* return copies, Set* store them.</summary>
        public class AntennaItem
        {
            private Config config = new Config();
            private RFMode rfMode = new RFMode();
            private AntennaRfConfig rfConfig = new AntennaRfConfig();
            private SingulationControl singulation = new SingulationControl();

            public Config GetConfig() => config.Copy();
            public void SetConfig(Config value)
            {
                // Antenna settings are only stored in this object and never sent to the reader, so
                // they change nothing the simulator reports. The real SDK applies them on the
                // reader.
                if (value.TransmitPowerIndex >= ReaderCapabilitiesData.PowerLevels.Length)
                {
                    throw new InvalidUsageException($"TransmitPowerIndex {value.TransmitPowerIndex} is out of range");
                }
                config = value.Copy();
            }

            public RFMode GetRFMode() => rfMode.Copy();
            public void SetRFMode(RFMode value) => rfMode = value.Copy();

            public AntennaRfConfig GetRfConfig() => rfConfig.Copy();
            public void SetRfConfig(AntennaRfConfig value) => rfConfig = value.Copy();

            public SingulationControl GetSingulationControl() => singulation.Copy();
            public void SetSingulationControl(SingulationControl value) => singulation = value.Copy();

            /// <summary>
            /// Always reports the antenna as connected. The real SDK reports whether an antenna is
            /// actually attached to the port.
            /// </summary>
            public PhysicalProperties GetPhysicalProperties() => new PhysicalProperties { IsConnected = true };
        }
    }

    public class RFModeTable
    {
        private readonly ModeEntry[] entries;

        internal RFModeTable(ModeEntry[] entries)
        {
            this.entries = entries;
        }

        public int Length => entries.Length;

        public ModeEntry this[int index] => entries[index];

        public class ModeEntry
        {
            public uint ModeIdentifier { get; internal set; }
            public uint BdrValue { get; internal set; }
        }
    }

    /// <summary>Fixed capabilities of the simulated reader (an FX-class fixed reader).</summary>
    public class ReaderCapabilitiesData
    {
        // Transmit power table in tenths of dBm: index 0 = 10.0 dBm ... index 200 = 30.0 dBm.
        internal static readonly int[] PowerLevels = Enumerable.Range(0, 201).Select(i => 100 + i).ToArray();

        public int[] TransmitPowerLevelValues => (int[])PowerLevels.Clone();

        public RFModeTable[] RFModes { get; } =
        {
            new RFModeTable(new[]
            {
                new RFModeTable.ModeEntry { ModeIdentifier = 0, BdrValue = 40000 },
                new RFModeTable.ModeEntry { ModeIdentifier = 1, BdrValue = 160000 },
                new RFModeTable.ModeEntry { ModeIdentifier = 2, BdrValue = 320000 },
                new RFModeTable.ModeEntry { ModeIdentifier = 3, BdrValue = 640000 }
            })
        };

        public bool IsTagInventoryStateAwareSingulationSupported => true;
        public bool IsHoppingEnabled => true;
    }

    public class AntennaInfo
    {
        public AntennaInfo()
        {
        }

        public AntennaInfo(ushort[] antennaID)
        {
            AntennaID = antennaID;
        }

        public ushort[] AntennaID { get; set; }
    }

    public class TriggerInfo
    {
    }

    public class PreFilter
    {
        public MEMORY_BANK MemoryBank { get; set; }
        public uint BitOffset { get; set; }
        public uint TagPatternBitCount { get; set; }
        public byte[] TagPattern { get; set; }
        public FILTER_ACTION FilterAction { get; set; }
    }

    /// <summary>Prefilters kept on the reader: a tag is reported when any filter matches it.</summary>
    public class PreFilters
    {
        private readonly RFIDReader reader;
        private int count;

        internal PreFilters(RFIDReader reader)
        {
            this.reader = reader;
        }

        public int Length => count;

        public void Add(PreFilter filter)
        {
            if (filter == null || filter.TagPattern == null || filter.TagPatternBitCount > filter.TagPattern.Length * 8)
            {
                throw new InvalidUsageException("Invalid prefilter pattern");
            }
            reader.Send($"PREFILTER ADD {filter.MemoryBank} {filter.BitOffset} {filter.TagPatternBitCount} {RFIDReader.ToHex(filter.TagPattern, filter.TagPattern.Length)} {filter.FilterAction}");
            count++;
        }

        public void DeleteAll()
        {
            reader.Send("PREFILTER CLEAR");
            count = 0;
        }
    }

    public class TagAccess
    {
        private readonly RFIDReader reader;

        internal TagAccess(RFIDReader reader)
        {
            this.reader = reader;
        }

        public class WriteAccessParams
        {
            public uint AccessPassword { get; set; }
            public MEMORY_BANK MemoryBank { get; set; }
            public uint ByteOffset { get; set; }
            public uint WriteDataLength { get; set; }
            public byte[] WriteData { get; set; }
        }

        /// <summary>Writes to the tag with this EPC and waits for the reader's answer.</summary>
        public void WriteWait(string tagID, WriteAccessParams writeAccessParams, AntennaInfo antennaInfo)
        {
            if (string.IsNullOrEmpty(tagID) || writeAccessParams == null || writeAccessParams.WriteData == null
                || writeAccessParams.WriteDataLength > writeAccessParams.WriteData.Length)
            {
                throw new InvalidUsageException("Invalid tag ID or write parameters");
            }
            string data = RFIDReader.ToHex(writeAccessParams.WriteData, (int)writeAccessParams.WriteDataLength);
            // antennaInfo is not used, so the write carries no antenna selection. The real SDK
            // limits the access operation to the antennas it is given.
            reader.Request($"WRITE {tagID} {writeAccessParams.MemoryBank} {writeAccessParams.ByteOffset} {(data.Length == 0 ? "-" : data)} {writeAccessParams.AccessPassword:X8}");
        }
    }
}
