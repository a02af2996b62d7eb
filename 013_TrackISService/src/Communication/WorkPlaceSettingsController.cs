/*
 * Looks up workplace settings from a scanned code through two GET actions. One is keyed by a
 * workplace barcode and the other by a bin barcode. Each returns the list from SQLFunctions
 * unchanged, and the [action] route segment chooses between them.
 */
using Microsoft.AspNetCore.Mvc;
using TrackIS.Service.Domain;
using TrackIS.SharedMethods.Domain.Communication.Response;

namespace TrackIS.Service.Communication
{
    [Route("TrackIS_Service/[controller]/[action]")]
    public class WorkPlaceSettingsController : ControllerBase
    {
        [HttpGet]
        public List<GetWorkPlaceSettingsResponse> GetWorkPlaceSettingsForBarcode(string barcode)
        {
            var result = SQLFunctions.GetWorkPlaceSettingsForBarcode(barcode);
            return result;
        }



        [HttpGet]
        public List<GetWorkPlaceSettingsResponse> GetWorkPlaceSettingsForBinBarcode(string binBarcode)
        {
            var result = SQLFunctions.GetWorkPlaceSettingsForBinBarcode(binBarcode);
            return result;
        }

    }
}
