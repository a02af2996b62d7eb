/*
 * Names each kind of buffer request with a numeric string code, all held in one static class.
 */
namespace RenvoMex.Connector.BRISALIO.KTL.Alnoro.Domain
{
    static class BufferRequestType
    {
        /// <summary>
        /// Stays outside the 1 to 4 range used by the defined request kinds.
        /// </summary>
        public static string Undefined = "-1";
        public static string ReadRFID = "1";
        public static string OverrideRoofFromReader = "2";
        public static string EmptyRoofWithTagReturnToPLC = "3";
        public static string EmptyRoofWithNoAction = "4";
    }
}
