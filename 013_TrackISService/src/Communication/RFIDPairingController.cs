/*
 * Maps RFID pairing requests onto SQLFunctions and keeps no state of its own. Two POST actions
 * create or update a pairing from a request body. Two lookups return the paired value for one tag
 * taken from the query string, or for a list of tags sent in the body. Each action is a single
 * direct call.
 */
using System.Net.Sockets;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Formatters;
using Newtonsoft.Json;
using TrackIS.Service.Domain;
using TrackIS.Sharedthods.Communication.Response;
using TrackIS.SharedMethods;
using TrackIS.SharedMethods.Communication.Request;
using TrackIS.SharedMethods.Domain;

namespace TrackIS.Service.Communication
{
    [Route("TrackIS_Service/[controller]/[action]")]
    public class RFIDPairingController : ControllerBase
    {
        [HttpPost]
        public RfidPairingResponse PairRfidWithRfidLabel([FromBody] RfidPairingRequest pairingRequest)
        {
            return SQLFunctions.PairRfidWithRfidLabel(pairingRequest);
        }

        [HttpPost]
        public RfidPairingResponse UpdateRfidPairing([FromBody] RfidPairingRequest pairingRequest)
        {
            return SQLFunctions.UpdatePairRfidWithRfidLabel(pairingRequest);
        }

        [HttpGet]
        public string GetPairedValueForRfidTag(string rfid)
        {
            return SQLFunctions.GetPairedValue(rfid);
        }

        [HttpPost]
        public List<RfidItem> GetPairedValuesForRfidTags([FromBody] List<string> rfidList)
        {
            return SQLFunctions.GetPairedValues(rfidList);
        }
    }
}
