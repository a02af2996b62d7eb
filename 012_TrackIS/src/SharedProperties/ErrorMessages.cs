/*
 * Named error codes held as public static string fields, one per failure case; the field names
 * describe the cases, while the values are short codes.
 */
namespace TrackIS.SharedProperties
{
    public class ErrorMessages
    {
        public static string GENERAL_APPLICATION_ERROR_LOOK_INTO_SYSLOG = "BLX_1";
        public static string GENERAL_SQL_ERROR_LOOK_INTO_SYSLOG = "BLX_2";
        public static string RFID_TAG_ALREADY_PAIRED_WITH_LABEL = "BLX_3";
        public static string RFID_TAG_UPDATE_FAILED_NO_TID_FOUND = "BLX_4";
        public static string USER_MENU_NOT_DEFINED = "BLX_5";
        public static string NO_VALUE_FOR_RFID_TAG_ID = "BLX_6";
    }
}
