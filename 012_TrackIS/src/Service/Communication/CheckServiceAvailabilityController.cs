using System.Web.Http;
using static TrackIS.SharedProperties.SharedFunctions;

namespace TrackIS.Service.Communication
{
    /// <summary>
    /// Check if service is running locally ... if it does not respond throw exception on client side.
    /// </summary>
    public class CheckServiceAvailabilityController : ApiController
    {
        public bool GetValue()
        {
            // Always true; getting any answer at all is the signal that the service is up.
            return true;
        }
    }
}
