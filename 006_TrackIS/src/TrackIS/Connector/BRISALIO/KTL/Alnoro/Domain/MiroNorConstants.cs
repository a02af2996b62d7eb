/*
 * Two integer location numbers, 2 and 3, in writable static fields.
 */
namespace TrackIS.Connector.BRISALIO.KTL.Alnoro.Domain {
    static class MiroNorConstants {
        public static int locationBeforeKTL = 2;
        public static int locationBeforeOven = 3;
    }
}
