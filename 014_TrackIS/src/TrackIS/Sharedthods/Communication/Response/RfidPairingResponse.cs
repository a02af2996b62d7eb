/*
 * Holds two settable strings: a result message and its details.
 */
namespace TrackIS.Sharedthods.Communication.Response
{
    public class RfidPairingResponse
    {
        public string resultMessage { get; set; }
        public string resultMessageDetails { get; set; }
    }
}
