/*
 * Accepts a StoreWebQueryRequest in the POST body at TrackIS_Service/StoreWebQueryAndResponse. It
 * hands the request to SQLFunctions.StoreWebQueryInfo and returns that call's boolean result.
 */
using Microsoft.AspNetCore.Mvc;
using TrackIS.Service.Domain;
using TrackIS.SharedMethods.Domain.Communication.Request;

namespace TrackIS.Service.Communication
{
    [Route("TrackIS_Service/[controller]")]
    public class StoreWebQueryAndResponseController : ControllerBase
    {
        [HttpPost]
        public bool StoreWebQueryAndResponse([FromBody] StoreWebQueryRequest request)
        {
            var result = SQLFunctions.StoreWebQueryInfo(request);
            return result;
        }
    }
}
