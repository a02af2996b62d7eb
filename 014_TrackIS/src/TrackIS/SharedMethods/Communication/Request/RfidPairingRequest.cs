/*
 * Request body that pairs an RFID value with a tag label string.
 */
namespace TrackIS.SharedMethods.Communication.Request
{
    public class RfidPairingRequest
    {
        public string rfid { get; set; }
        public string tagLabel { get; set; }
    }
}
