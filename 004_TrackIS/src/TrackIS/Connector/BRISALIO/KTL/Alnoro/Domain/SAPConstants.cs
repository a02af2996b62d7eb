/*
 * SAP process and location identifiers used when booking moves into and out of KTL.
 */
namespace TrackIS.Connector.BRISALIO.KTL.Alnoro.Domain
{
    internal static class SAPConstants
    {
        public static string processKTLMOVE = "HUMMOVE_01";
        public static string locationKTLIN = "128200_IN";
        public static string processKTLIN = "1280_128300_KTLIN_01";
        public static string processKTLOUT = "1280_128300_KTLOUT_01";
    }
}
