/*
 * Enumerations for input event sources, action codes, RFID-to-data processing status and reader
 * connection state.
 */
namespace TrackIS.SharedProperties
{
    /// <summary>
    /// Members take implicit values 0 through 3 in declaration order, so reordering them changes
    /// their numeric values.
    /// </summary>
    public enum InputEventType
    {
        IO_PORT,
        DATABASE,
        SIEMENS,
        WEB_API
    } 

    public enum ActionType
    {
        SELVIREN_DELOVNI_NALOGI = 10001,
        RFID_UPARJANJE = 10002,
    }

    public enum RfidToDataStatus
    {
        unprocessed = 1,
        rocessed = 2,
        error = 3
    }

    public enum ReaderStateStatus
    {
        Connected = 1,
        Disconnected = 2,
        Offline = 3
    }
}
