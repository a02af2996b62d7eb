namespace TrackIS.SharedMethods
{
    /// <summary>
    /// Error code strings returned to clients; handheld codes are resolved to text through a
    /// resource file, and the code itself is shown when a key is missing.
    /// </summary>
    public class ErrorMessages
    {
        public ErrorMessages()
        {
        }

        /// <summary>
        /// These are public mutable static fields, so any code can reassign a code at run time.
        /// </summary>
        public static string GENERAL_APPLICATION_ERROR_LOOK_INTO_SYSLOG = "BLX_1";
        public static string GENERAL_SQL_ERROR_LOOK_INTO_SYSLOG = "BLX_2";
        public static string RFID_TAG_ALREADY_PAIRED_WITH_LABEL = "BLX_3";
        public static string RFID_TAG_UPDATE_FAILED_NO_TID_FOUND = "BLX_4";
        //The following messages are being used in the RenvoMex_Handheld application.
        //Each message must be defined in the resource file with language specific text for the message.
        //When a key is not found in the resource file, the value is used as the message text.
        public static string USER_MENU_NOT_DEFINED = "BLX_5";
        public static string NO_VALUE_FOR_RFID_TAG_ID = "BLX_6";
        public static string NO_PLC_IP_DEFINED_FOR_WORKPLACE = "BLX_7";
        public static string PLC_REPORTS_NO_BINS_READY_FOR_SAP_BOOKING_ON_WORKPLACE = "BLX_8";
        public static string PLC_REPORTED_MORE_THAN_ONE_ACTIVE_BIN = "BLX_9";
        public static string ERROR_IN_PROCESSING_HANDHELD_DATA = "BLX_10";
        public static string EXCEPTION_IN_PROCESSING_HANDHELD_DATA = "BLX_11";
        public static string PLC_READ_TIMEOUT = "BLX_12";
        public static string PLC_READ_EXCEPTION = "BLX_13";
        public static string NO_BIN_NUMBER_DEFINED_FOR_BIN_BARCODE = "BLX_14";
        public static string NO_MOXA_DEVICE_DEFINED_FOR_BIN = "BLX_15";
        public static string NO_MOXA_PINS_DEFINED_FOR_BIN = "BLX_16";
        public static string ERROR_RETRIEVING_BOOKING_DATA = "BLX_17";
        public static string NO_BOOKING_DATA_IN_LIMITED_HISTORY = "BLX_18";
    }
}
