/*
 * Request body pairing an RFID value with a tag label text.
 */
namespace TrackIS.SharedProperties.Communication.Request
{
    public class RfidPairingRequest
    {
        public string rfid;
        public string tagLabel;
    }
}
