/*
 * Holds the SAP process code that wash-out booking requests are stored with.
 */
namespace TrackIS.Connector.BRISALIO.PralnaLinija.Torronix.Domain
{
    static class SAPConstants
    {
        public static string processTorronixWashOut = "1210_121615_WASHOUT";
    }
}
