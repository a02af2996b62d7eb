/*
 * Handles POST requests to TrackIS_Service/GetMenu. It passes the request body straight to
 * SQLFunctions.GetMenuForUser and returns that menu response unchanged.
 */
using Microsoft.AspNetCore.Mvc;
using TrackIS.Service.Domain;
using TrackIS.SharedMethods.Communication.Request;
using TrackIS.SharedMethods.Communication.Response;

namespace TrackIS.Service.Communication
{
    [Route("TrackIS_Service/[controller]")]
    public class GetMenuController : ControllerBase
    {
        [HttpPost]
        public GetMenuResponse GetMenu([FromBody] GetMenuRequest getMenuRequest)
        {
            var GetMenuResponse = SQLFunctions.GetMenuForUser(getMenuRequest);
            return GetMenuResponse;
        }
    }
}
