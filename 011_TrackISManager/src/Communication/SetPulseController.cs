/*
 * Takes a boolean pulse through a Get-prefixed action and raises MainForm.PulseReceived with it,
 * if any handler is attached.
 */
using System.Net.Http;
using System.Web.Http;
using TrackIS.Manager.CustomEventArgs;
using TrackIS.SharedMethods;

namespace TrackIS.Manager.Communication
{
    public class SetPulseController : ApiController
    {
        public void GetValue(bool pulse)
        {
            MainForm.PulseReceived?.Invoke(this, new PulseEventArgs(pulse));
        }
    }
}
