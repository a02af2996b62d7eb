/*
 * Response holding a result message and its details, each a plain property over a private field.
 */
namespace TrackIS.SharedProperties.Communication.Response
{
    public class RfidPairingResponse
    {
        private string resultMessage;
        private string resultMessageDetails;

        public string ResultMessage { get => resultMessage; set => resultMessage = value; }
        public string ResultMessageDetails { get => resultMessageDetails; set => resultMessageDetails = value; }
    }
}
