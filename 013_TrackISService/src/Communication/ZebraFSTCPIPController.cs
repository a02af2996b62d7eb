using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using TrackIS.SharedMethods.Domain;
using TrackIS.SharedMethods.Domain.Zebra;

namespace TrackIS.Service.Communication
{
    //This attribute will enable you to navigate from a HTTP request to this controller and its associate code functions
    [Route("TrackIS_Service/[controller]/[action]")]


    public class ZebraFSTCPIPController : ControllerBase
    {
        [HttpGet]
        public async Task<VisionReadResult> TriggerRead(string ipAddress, int port)
        {
            // The values 1000 and 10000 are fixed for every read. The caller chooses only the
            // address and port.
            VisionReadResult result = await VisionFunctions.TiggerRead(ipAddress, port, 1000, 10000);
            return result;
        }
    }
}
