/*
 * Handles GET requests to TrackIS_Service/StartDiagnostics by calling Diagnostic.StartDiagnostics
 * and returning its boolean result.
 */
using Microsoft.AspNetCore.Mvc;
using static TrackIS.Service.Diagnostics.DiagnosticTools;

namespace TrackIS.Service.Communication
{
    [Route("TrackIS_Service/[controller]")]
    public class StartDiagnosticsController : ControllerBase
    {
        [HttpGet]
        public bool GetValue()
        {
            return Diagnostic.StartDiagnostics();
        }
    }
}
