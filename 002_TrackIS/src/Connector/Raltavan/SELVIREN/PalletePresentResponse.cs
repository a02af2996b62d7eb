/*
 * Holds only a result message string, exposed through a plain property.
 */
namespace TrackIS.Connector.Raltavan.SELVIREN
{
    public class PalletePresentResponse
    {
        private string resultMessage;

        public string ResultMessage { get => resultMessage; set => resultMessage = value; }
    }
}
