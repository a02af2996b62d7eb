using Microsoft.AspNetCore.Mvc;
using TrackIS.Service.Domain;

namespace TrackIS.Service.Communication
{
    /// <summary>
    /// The PIN arrives in the query string of a GET to TrackIS_Service/GetUserForPin.
    /// </summary>
    [Route("TrackIS_Service/[controller]")]
    public class GetUserForPinController : ControllerBase
    {
        [HttpGet]
        public int? GetValue(string pin)        //vrne bodisi UserId, če je PIN ustrezen, ali null, če PIN ni ustrezen
        {
            return SQLFunctions.GetUserForPin(pin);
        }
    }
}
