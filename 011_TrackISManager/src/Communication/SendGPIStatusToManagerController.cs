using System.Net.Http;
using System.Web.Http;
using TrackIS.Manager.CustomEventArgs;

namespace TrackIS.Manager.Communication
{
    /// <summary>
    /// This class enables the Manager application to get the GPI status of the Aggregator application.
    /// </summary>
    public class SendGPIStatusToManagerController : ApiController
    {
        /// <summary>
        /// Receives the GPI status of the Aggregator application and updates the MainForm.
        /// </summary>
        /// <param name="e">The event arguments containing the ReaderGPIState object.</param>
        [HttpPost]
        public void SendGPIStatusToManager(AggregatorReaderGPIStateEventArgs e)
        {
            //// Update the MainForm with the new ReaderGPIState object.
            MainForm.AggregatorGPIStatusReceived?.Invoke(this, e);
        }
    }
}
