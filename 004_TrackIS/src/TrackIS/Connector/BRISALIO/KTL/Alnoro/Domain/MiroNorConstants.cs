/*
 * Numeric location identifiers used for the MiroNor side.
 */
namespace TrackIS.Connector.BRISALIO.KTL.Alnoro.Domain
{
    internal static class MiroNorConstants
    {
        public static int locationBeforeKTL = 2;
        public static int locationBeforeOven = 3;
    }
}
