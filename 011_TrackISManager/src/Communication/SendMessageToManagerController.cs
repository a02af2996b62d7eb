using System.Linq;
using System.Net.Http;
using System.Web.Http;
using TrackIS.Manager.CustomEventArgs;

namespace TrackIS.Manager.Communication
{
    /// <summary>
    /// This class enable the Manager application to get messages from the Aggregator application.
    /// </summary>
    public class SendMessageToManagerController : ApiController
    {
        /// <summary>
        /// Without HttpPost, the Get prefix makes this a GET action, and message binds from the
        /// query string.
        /// </summary>
        public void GetValue(string message)
        {
            // Update the MainForm with the new string message.

            MainForm.AggregatorMessageReceived?.Invoke(this, new AggregatorMessageEventArgs(message));
        }

    }
}
