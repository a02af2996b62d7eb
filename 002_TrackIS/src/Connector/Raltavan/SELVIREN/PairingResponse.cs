/*
 * Result of a pairing call: a work order code and a result message, each a plain property over a
 * private field.
 */
namespace TrackIS.Connector.Raltavan.SELVIREN
{
    public class PairingResponse
    {
        private string workOrderCode;
        private string resultMessage;

        public string WorkOrderCode { get => workOrderCode; set => workOrderCode = value; }
        public string ResultMessage { get => resultMessage; set => resultMessage = value; }
    }
}
