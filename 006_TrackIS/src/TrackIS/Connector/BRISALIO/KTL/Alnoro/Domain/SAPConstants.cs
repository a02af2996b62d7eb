/*
 * Process and location identifiers in text form for SAP calls, kept in writable static string
 * fields.
 */
namespace TrackIS.Connector.BRISALIO.KTL.Alnoro.Domain {
    static class SAPConstants {
        public static string processKTLMOVE = "HUMMOVE_01";
        public static string locationKTLIN = "128200_IN";
        public static string processKTLIN = "1280_128300_KTLIN_01";
        public static string processKTLOUT = "1280_128300_KTLOUT_01";
        
    }
}
