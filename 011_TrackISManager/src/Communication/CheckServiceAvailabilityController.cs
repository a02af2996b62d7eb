/*
 * Web API endpoint whose GET action always returns true, so a caller can check that the host
 * answers.
 */
using System.Net.Http;
using System.Web.Http;
using TrackIS.SharedMethods;

namespace TrackIS.Manager.Communication
{
    public class CheckServiceAvailabilityController : ApiController
    {
        public bool GetValue()
        {
            return true;
        }
    }
}
