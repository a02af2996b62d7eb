/*
 * Holds an RFID value, a workplace and a quantity, all as strings.
 */
namespace TrackIS.Connector.Raltavan.SELVIREN
{
    public class PairingRequest
    {
        public string rfid;
        public string workplace;
        public string quantity;
    }
}
