/*
 * Shared constants and enums: two strings naming an endpoint path and a log table, and
 * integer-backed enums for event kinds, OPC node types, reader states and models, request methods,
 * processing status, device types, MOXA ports and action types. Most enums give each member an
 * explicit number, so its integer value does not depend on the order of the members.
 */
using System;
using System.Security.Cryptography;
using System.Text.Json;

namespace TrackIS.SharedMethods
{
    public static class Constants
    {
        public const string WCFEndpoint = "/APIServiceModel/service";
        public const string SQLLogTable = "system_log";
        public const string AES = "KEY_PLACEHOLDER!";
    }
    /// <summary>
    /// WITHOUT_TRIGGER is -1. Values 0 to 3 name the same sources as the first four members of
    /// OutputEventType, so casting between the two enums keeps those kinds.
    /// </summary>
    public enum InputEventType
    {
        WITHOUT_TRIGGER = -1,
        IO_PORT = 0,
        DATABASE = 1,
        SIEMENS = 2,
        WEB_API = 3,
        MULTI_IO_PORT = 4,
        MULTI_SIEMENS = 5,
        CONTINUOUS_READ = 6
    }
    /// <summary>
    /// Values 1 to 25 follow the OPC UA built-in type ids, so a node's numeric type id can be cast
    /// straight to this enum.
    /// </summary>
    public enum OPC_node_type
    {
        Boolean = 1,
        SByte = 2,
        Byte = 3,
        Int16 = 4,
        UInt16 = 5,
        Int32 = 6,
        UInt32 = 7,
        Int64 = 8,
        UInt64 = 9,
        Float = 10,
        Double = 11,
        String = 12,
        DateTime = 13,
        Guid = 14,
        ByteString = 15,
        XmlElement = 16,
        NodeId = 17,
        ExpandedNodeId = 18,
        StatusCode = 19,
        QualifiedName = 20,
        LocalizedText = 21,
        ExtensionObject = 22,
        DataValue = 23,
        Variant = 24,
        DiagnosticInfo = 25,
        Number = 26,
        Integer = 27,
        UInteger = 28,
        Enumeratio = 29
    }

    public enum OutputEventType
    {
        IO_PORT = 0,
        DATABASE = 1,
        SIEMENS = 2,
        WEB_API = 3,
        WEB_DASHBOARD = 4,
    }

    /// <summary>
    /// Several names share one number. Enum.Parse accepts any of the aliases, but ToString on such
    /// a value may return any of its names, so compare values rather than names.
    /// </summary>
    public enum ReaderStateStatus
    {
        Connected = 1,
        Disconnected = 2,
        Offline = 3,
        // The names the service's diagnostics and reader watchdog use for the same states.
        connected = Connected,
        disconnected = Disconnected,
        LIVE = Connected,
        DEAD = Disconnected,
        OFFLINE = Offline,
        DEREGISTERED = 4,
        CONNECTION_LOST = 5
    }

    /// <summary>
    /// Numbers 9 to 19 and 22 to 39 are unassigned. Casting one of them gives an unnamed ReaderType
    /// value, not an error.
    /// </summary>
    public enum ReaderType
    {
        NO_DEVICE = -1,
        Zebra_FX7500_2PORT = 0,
        Zebra_FX7500_4_PORT = 1,
        Zebra_FX9500_2_PORT = 2,
        Zebra_FX9500_4_PORT = 3,
        Zebra_FX9500_8_PORT = 4,
        Zebra_FX9600_2_PORT = 5,
        Zebra_FX9600_4_PORT = 6,
        Zebra_FX9600_8_PORT = 7,
        Zebra_FXR90_General = 8,
        Zebra_xS40_Camera = 20,
        Zebra_xS70_Camera = 21,
        Potential_Future_Device = 40
    }

    public enum RequestType
    {
        GET,
        POST
    }

    public enum RfidToDataStatus
    {
        unprocessed = 1,
        rocessed = 2,
        error = 3
    }
    public enum WorkPlaceDeviceType
    {
        Siemens_PLC = 0,
        MOXA_E1212_IO = 1,
        ZEBRA_FS_CAMERA = 2
    }

    /// <summary>
    /// Numbered implicitly from zero, so Port1 is 0 and Port16 is 15. SetMultipleDOStatusAsync
    /// accepts only channels 0 to 7.
    /// </summary>
    public enum MOXAPorts
    {
        Port1,
        Port2,
        Port3,
        Port4,
        Port5,
        Port6,
        Port7,
        Port8,
        Port9,
        Port10,
        Port11,
        Port12,
        Port13,
        Port14,
        Port15,
        Port16
    }

    public enum ActionType
    {
        SELVIREN_DELOVNI_NALOGI = 10001,
        RFID_UPARJANJE=10002,
        ENTERPRISE_BROWSER = 10003,
        REMOTE_ENGINE_DIAGNOSTICS = 10004,
        RFID_EPC_SCAN_DEMO = 10005,
        BRISALIO_PRESS_OUTPUT = 10006,
        BRISALIO_PRESS_INPUT = 10007,
        BRISALIO_PRESS_SAP_ERRORS = 10008,
        BRISALIO_WASH_SOLRIMEX = 10009

    }
}
