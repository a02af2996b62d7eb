using System.Net.Http;
using System.Web.Http;
using TrackIS.Manager.CustomEventArgs;
using TrackIS.SharedMethods;

namespace TrackIS.Manager.Communication
{
    /// <summary>
    /// This class enable the Manager application to get the diagnostic reader state.
    /// </summary>
    public class DiagnosticsSetReaderStateController : ApiController
    {
        /// <summary>
        /// Same flow as SetReaderStateController, but it raises DiagnosticReaderStateRecieved
        /// rather than AggregatorReaderStateRecieved.
        /// </summary>
        [HttpPost]
        public void DiagnosticsSetReaderState(ReaderState readerState)
        {
            //// Update the MainForm with the new ReaderState object.

            MainForm.DiagnosticReaderStateRecieved?.Invoke(this, new DiagnosticReaderStateEventArgs(readerState));

        }

    }
}
