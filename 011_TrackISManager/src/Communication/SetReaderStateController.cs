using System.Linq;
using System.Net.Http;
using System.Web.Http;
using TrackIS.Manager.CustomEventArgs;
using TrackIS.SharedMethods;

namespace TrackIS.Manager.Communication
{
    /// <summary>
    /// This class enable the Manager application to get the reader state from the Aggregator application.
    /// </summary>
    public class SetReaderStateController : ApiController
    {
        /// <summary>
        /// Handlers run synchronously, so the HTTP response is not sent until every MainForm
        /// handler returns.
        /// </summary>
        [HttpPost]
        public void SetReaderState(ReaderState readerState)
        {
            //// Update the MainForm with the new ReaderState object.

            MainForm.AggregatorReaderStateRecieved?.Invoke(this, new AggregatorReaderStateEventArgs(readerState));

        }

    }
}
