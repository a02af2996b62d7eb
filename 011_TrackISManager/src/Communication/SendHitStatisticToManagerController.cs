using System.Net.Http;
using System.Web.Http;
using TrackIS.Manager.CustomEventArgs;

namespace TrackIS.Manager.Communication
{
    /// <summary>
    /// This class enable the Manager application to get the hit statistics of the Aggregator application.
    /// </summary>
    public class SendHitStatisticToManagerController : ApiController
    {
        /// <summary>
        /// The object bound from the request body goes as-is to MainForm handlers, with no
        /// validation.
        /// </summary>
        [HttpPost]
        public void SendHitStatisticToManager(AggregatorHitStatsEventArgs e)
        {
            // Update the MainForm with the new hit statistics.

            MainForm.AggregatorHitStatsReceived?.Invoke(this, e);

        }

    }
}
