namespace TrackIS.SharedProperties
{
    public class ErrorMessages
    {
        /// <summary>
        /// Nepričakovana napaka, podrobnosti v log datoteki.
        /// </summary>
        public static string GENERAL_APPLICATION_ERROR_LOOK_INTO_SYSLOG = "BLX_1";

        /// <summary>
        /// Napaka pri izvajanju operacije na podatkovni bazi, podrobnosti v log datoteki.
        /// </summary>
        public static string GENERAL_SQL_ERROR_LOOK_INTO_SYSLOG = "BLX_2";

        /// <summary>
        /// Podan RFID tag je že priparjan z labelo **Labela**. Nadaljujem?
        /// </summary>
        public static string RFID_TAG_ALREADY_PAIRED_WITH_LABEL = "BLX_3";

        /// <summary>
        /// NAPAKA pri posodabljanju uparjanja: Na RFID tagu ni bilo vrednosti TID!!!!
        /// </summary>
        public static string RFID_TAG_UPDATE_FAILED_NO_TID_FOUND = "BLX_4";

        /// <summary>
        /// Izbran uporabniški menu 'UserMenu' ni definiran na strani pisarniske aplikacije.
        /// </summary>
        public static string USER_MENU_NOT_DEFINED = "BLX_5";

        /// <summary>
        /// Kodo upravljavca ni mogoče razbrati s skeniranega RFID taga (RFID Tag ID je prazen)
        /// </summary>
        public static string NO_VALUE_FOR_RFID_TAG_ID = "BLX_6";
    }
}
