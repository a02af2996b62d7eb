/*
 * Response carrying only a result message and its details, each a string property backed by a
 * private field.
 */
namespace TrackIS.SharedProperties.Communication.Response
{
    public class RfidPairingResponse
    {
        string resultMessage;
        public string ResultMessage
        { get => resultMessage; set => resultMessage = value; }

        string resultMessageDetails;
        public string ResultMessageDetails
        { get => resultMessageDetails; set => resultMessageDetails = value; }
    }
}
