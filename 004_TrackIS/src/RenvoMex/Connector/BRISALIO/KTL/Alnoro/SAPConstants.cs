/*
 * Holds two pairs of process and location identifier strings as shared static fields, one pair for
 * IN and one for OUT.
 */
namespace RenvoMex.Connector.BRISALIO.KTL.Alnoro
{
    static class SAPConstants
    {
        /// <summary>
        /// Each process string pairs with the location string right after it.
        /// </summary>
        public static string processKTLIN = "1280_128300_KTLIN_01";
        public static string locationKTLIN = "12380_IN";
        public static string processKTLOUT = "1280_128300_KTLOUT_01";
        public static string locationKTLOUT = "12380_OUT";
    }
}
