using System.Net.Http;
using System.Web.Http;
using TrackIS.Manager.CustomEventArgs;
using TrackIS.SharedMethods;

namespace TrackIS.Manager.Communication
{
    /// <summary>
    /// This class enable the Manager application to get the state of the Aggregator application.
    /// </summary>
    public class SetAggregatorServiceStateController : ApiController
    {
        /// <summary>
        /// HttpPost overrides the Get prefix convention, so this action accepts POST and binds the
        /// state from the request body.
        /// </summary>
        [HttpPost]
        public void GetValue(AggregatorState aggregatorState)
        {
            // Update the MainForm with the new value of the AggregatorState

            MainForm.AggregatorStateReceived?.Invoke(this, new AggregatorStateEventArgs(aggregatorState));
            
        }

    }
}
