using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using TrackIS.Connector.BRISALIO.PralnaLinija.Torronix;
using TrackIS.DataModel;
using TrackIS.Service.Domain;
using TrackIS.Service.Net.Communication;
using TrackIS.SharedMethods;
using TrackIS.SharedMethods.Domain;

namespace TrackIS.Service.Communication
{
    //This attribute will enable you to navigate from a HTTP request to this controller and its associate code functions
    [Route("TrackIS_Service/[controller]/[action]")]

    //This attribute will prevent you from accessing this through swagger interface but only through an Http request
    [HideInSwagger]
    public class BRISALIOPralnaLinijaTorronixController : ControllerBase
    {

        /// <summary>
        /// Receives the RFID tags read at a read point and hands them to the Torronix wash-out
        /// routine. The SAP login, connection string and production flag come from the shared
        /// settings, not from the caller.
        /// </summary>
        [HttpPost]
        public string WashOut([FromBody] List<TagProperties> roofList, int readPointId)
        {
            // A null body becomes an empty list and is logged as a warning, so the wash-out still
            // runs with no tags.
            if (roofList == null)
            {
                roofList = new List<TagProperties>();
                string message = $"Torronix WashOut empty result of RFID reading";
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), message, CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Warning);
            }

            return PralnaLinija.WashOutTorronix(roofList, readPointId, CommonVariables.Instance.SAPSettings.sapUsername,
            CommonVariables.Instance.SAPSettings.sapPassword, CommonVariables.Instance.ConnectionString, CommonVariables.Instance.RunInProduction);




        }


    }
}
