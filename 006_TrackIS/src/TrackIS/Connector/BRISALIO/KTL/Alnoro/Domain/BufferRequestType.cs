/*
 * String codes for buffer request kinds, "-1" meaning undefined, held in writable static fields.
 */
namespace TrackIS.Connector.BRISALIO.KTL.Alnoro.Domain {
    static class BufferRequestType {
        public static string Undefined = "-1";
        public static string ReadRFID = "1";
        public static string OverrideRoofFromReader = "2";
        public static string EmptyRoofWithTagReturnToPLC = "3";
        public static string EmptyRoofWithNoAction = "4";

    }
}
