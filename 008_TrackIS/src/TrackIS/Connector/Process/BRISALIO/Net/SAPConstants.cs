namespace TrackIS.Connector.Process.BRISALIO.Net
{
    /// <summary>
    /// Process and location codes of the press and wash bookings (Pralnica In Prese); they must
    /// match what the ERP side expects. Same pattern as the KTL codes: plant_workcenter_PROCESS_01
    /// for process types, workcenter_IN for locations, HUMMOVE_01 for a plain move.
    /// </summary>
    static class SAPConstants
    {
        public static string processPressInputActivate = "1280_128100_STACKERIN_01";
        public static string processPressInputDeActivate = "1280_128100_STACKERCONS_01";
        public static string processPressOutput = "1280_128100_HUMOUT_01";
        public static string processWashMOVE = "HUMMOVE_01";
        public static string locationWashIN = "128150_IN";
        public static string processWashPranjeIn01 = "1280_128150_PRANJEIN_01";
        public static string processWashPranjeOut01 = "1280_128150_PRANJEOUT_01";
    }
}
