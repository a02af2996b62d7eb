/*
 * Sets several digital outputs on the device at moxaIP from one GET call. The ports and values
 * texts are turned into a port-to-value map by MOXACommunication, and the request then blocks
 * until the write to the device completes.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using TrackIS.SharedMethods.Domain.MOXA;

namespace TrackIS.Service.Communication
{
    [Route("TrackIS_Service/[controller]/[action]")]
    public class MOXAController
    {
        [HttpGet]
        public string SetMOXAOutput(string moxaIP, string ports, string values)
        {
            if (ports != null && values != null)
            {
                Dictionary<int, int> dictionary = null;
                try
                {
                    dictionary = MOXACommunication.ConvertToDictionary(ports, values);
                }
                catch (Exception ex)
                {
                    throw new BadHttpRequestException("Invalid ports or values format: " + ex.Message);
                }

                try
                {
                    if (dictionary != null)
                    {
                        MOXACommunication.SetMultipleDOStatusAsync(moxaIP, dictionary).GetAwaiter().GetResult();
                    }
                }
                catch (Exception ex)
                {
                    throw new BadHttpRequestException("Error setting multiple DO status: " + ex.Message);
                }
            }
            else
            {
                throw new BadHttpRequestException("Ports or values parameter is missing");
            }
            // An empty string means every output was written.
            return "";
        }
    }
}
