/*
 * Handles GET requests to TrackIS_Service/GetMobileSettings. It passes the mobile_setting_id query
 * value to SQLFunctions.GetMobileSettingsForId and returns the list as is; a missing value binds
 * as 0.
 */
using Microsoft.AspNetCore.Mvc;
using TrackIS.Service.Domain;
using TrackIS.SharedMethods.Communication.Response;

namespace TrackIS.Service.Communication
{
    [Route("TrackIS_Service/[controller]")]
    public class GetMobileSettingsController : ControllerBase
    {
        [HttpGet]
        public List<GetMobileSettingsResponse> GetMobileSettings(int mobile_setting_id)
        {
            var result = SQLFunctions.GetMobileSettingsForId(mobile_setting_id);
            return result;
        }
    }
}
