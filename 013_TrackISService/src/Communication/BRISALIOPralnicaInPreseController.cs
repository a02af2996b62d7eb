/*
 * Passes press, stacker, wash and failed-booking requests from HTTP GET calls to the static
 * PralnicaInPreseBrezice connector and turns its results into HTTP responses. Actions that take
 * required string parameters first reject blank values with 400 before the connector is called.
 * Asynchronous connector calls are awaited by blocking on .Result. Success returns 200 with a JSON
 * body, while a false or error result and any thrown exception are logged through
 * SharedFunctions.LogEvent with CommonVariables.Instance.ProgramVersion and answered with an error
 * status. The actions keep no state of their own between calls.
 */
using Microsoft.AspNetCore.Mvc;
using System.Text.Json;
using TrackIS.Connector.BRISALIO.Pralnica.In.Prese.Net;
using TrackIS.Connector.Jalrofen.BRISALIO.Net;
using TrackIS.SharedMethods;
using TrackIS.Service.Net.Communication;
using Serilog.Events;

namespace TrackIS.Service.Communication
{
    /// <summary>
    /// The [controller] token drops the Controller suffix, so a call reaches for example
    /// TrackIS_Service/BRISALIOPralnicaInPrese/PressInput?workPlaceBarcode=...&amp;binNumber=...&amp;externalRoof=...
    /// </summary>
    [Route("TrackIS_Service/[controller]/[action]")]
    [HideInSwagger]
    public class BRISALIOPralnicaInPreseController : ControllerBase
    {
        #region BRISALIO Methods
        #region InputMethods
        [HttpGet]
        public IActionResult PressInput(string workPlaceBarcode, int binNumber, string externalRoof)
        {
            // Only the workplace is checked; binNumber falls back to 0 when the query omits it,
            // and externalRoof goes to the connector as given, possibly null.
            if (string.IsNullOrWhiteSpace(workPlaceBarcode))
            {
                return BadRequest("ERROR: Missing workplace");
            }
            try
            {
                // .Result blocks the request thread until the connector finishes and throws an
                // AggregateException if the task faults, so ex.Message below is normally that
                // wrapper's message.
                bool isDone = PralnicaInPreseBrezice.PressInput(workPlaceBarcode, binNumber, externalRoof).Result;
                if (isDone)
                {
                    // The value is serialized to text here and the text is handed to Ok, so the
                    // body carries the characters true rather than an object.
                    return Ok(JsonSerializer.Serialize(true, new JsonSerializerOptions { WriteIndented = true }));
                }
                else
                {
                    // The same text is used as the log message and as ExceptionMessage, and a
                    // false result and an exception both return 501 with ExceptionCode 1, so only
                    // the message tells them apart.
                    string MethodName = "Error occured in PressInput - check LOG";
                    SharedFunctions.LogEvent(MethodName, "", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                    return StatusCode(501, new { ExceptionCode = 1, ExceptionMessage = MethodName });
                }
            }
            catch (Exception ex)
            {
                string MethodName = "Exception occured in PressInput";
                SharedFunctions.LogEvent(MethodName, ex, CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                return StatusCode(501, new { ExceptionCode = 1, ExceptionMessage = $"General Exception in PressInput. Error: {ex.Message}" });
            }
        }
        /// <summary>
        /// When the query has no workcenter, the literal text "empty" is passed on to the connector
        /// rather than null.
        /// </summary>
        [HttpGet]

        public IActionResult PressStackerOnInputActivate(string workPlaceBarcode, int binNumber, string workcenter = "empty")
        {

            if (string.IsNullOrWhiteSpace(workPlaceBarcode))
            {
                return BadRequest("ERROR: Missing workplace");
            }
            try
            {
                bool isDone = PralnicaInPreseBrezice.PressStackerOnInputActivate(workPlaceBarcode, binNumber, workcenter).Result;
                if (isDone)
                {
                    return Ok(JsonSerializer.Serialize(true, new JsonSerializerOptions { WriteIndented = true }));
                }
                else
                {
                    string MethodName = "Error occured in PressInputActivation";
                    SharedFunctions.LogEvent(MethodName, "", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                    return StatusCode(501, new { ExceptionCode = 1, ExceptionMessage = MethodName });
                }
            }
            catch (Exception ex)
            {
                string MethodName = "Exception occured in PressInputActivation";
                SharedFunctions.LogEvent(MethodName, ex, CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                return StatusCode(501, new { ExceptionCode = 1, ExceptionMessage = $"General Exception in PressInputActivation. Error: {ex.Message}" });
            }
        }
        /// <summary>
        /// Follows the same checks and response mapping as the activation action, calling the
        /// connector's deactivate operation instead.
        /// </summary>
        [HttpGet]

        public IActionResult PressStackerOnInputDeactivate(string workPlaceBarcode, int binNumber, string workcenter = "empty")
        {

            if (string.IsNullOrWhiteSpace(workPlaceBarcode))
            {
                return BadRequest("ERROR: Missing workplace");
            }
            try
            {
                bool isDone = PralnicaInPreseBrezice.PressStackerOnInputDeactivate(workPlaceBarcode, binNumber, workcenter).Result;
                if (isDone)
                {
                    return Ok(JsonSerializer.Serialize(true, new JsonSerializerOptions { WriteIndented = true }));
                }
                else
                {
                    string MethodName = "Error occured in PressInputDectivation";
                    SharedFunctions.LogEvent(MethodName, "", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                    return StatusCode(501, new { ExceptionCode = 1, ExceptionMessage = MethodName });
                }
            }
            catch (Exception ex)
            {
                string MethodName = "Exception occured in PressInputDeactivation";
                SharedFunctions.LogEvent(MethodName, ex, CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                return StatusCode(501, new { ExceptionCode = 1, ExceptionMessage = $"General Exception in PressInputDeactivation. Error: {ex.Message}" });
            }
        }
        #endregion
        #region OutputMethods

        /// <summary>
        /// Both roof and bin barcode are required; the work center is not taken from the caller.
        /// </summary>
        [HttpGet]
        public IActionResult PressOutputHandheld(string roof, string binBarcode)
        {
            if (string.IsNullOrWhiteSpace(roof))
            {
                return BadRequest("ERROR: Missing ROOF information");
            }
            if (string.IsNullOrWhiteSpace(binBarcode))
            {
                return BadRequest("ERROR: Missing bin barcode information");
            }
            try
            {
                // Every handheld output is booked against work center 1280, whatever the device
                // sends.
                string workCenter = "1280";
                string serializedResult = PralnicaInPreseBrezice.PressOutputHandheld(roof, binBarcode, workCenter).Result;
                // The connector reports success as a null or empty string and failure as non-empty
                // error text, so the same value is both the result and the error.
                string error = serializedResult;
                if (String.IsNullOrEmpty(error))
                {
                    // On success the value is empty, so the body is the JSON text "" for an empty
                    // string or null for a null one.
                    return Ok(JsonSerializer.Serialize(serializedResult, new JsonSerializerOptions { WriteIndented = true }));
                }
                else
                {
                    string MethodName = "Error occured in HandheldPressOutput";
                    SharedFunctions.LogEvent(MethodName, error, CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                    // An error beginning with BLX_ reaches the client unchanged; any other error
                    // text is only logged and the client gets the generic handheld-processing
                    // message.
                    return BadRequest((error.StartsWith("BLX_") ? error : ErrorMessages.ERROR_IN_PROCESSING_HANDHELD_DATA));
                }
            }
            catch (Exception ex)
            {
                string MethodName = "Exception occured in HandheldPressOutput";
                SharedFunctions.LogEvent(MethodName, ex, CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                // Unlike the input actions, an exception here gives 400 with a fixed message
                // instead of 501 with the exception text.
                return BadRequest(ErrorMessages.EXCEPTION_IN_PROCESSING_HANDHELD_DATA);
            }
        }

        [HttpGet]
        public IActionResult PressOutputAutomaticProcessBinRequest(string workPlaceBarcode, int binNumber, string workcenter = "empty")
        {
            if (string.IsNullOrWhiteSpace(workPlaceBarcode))
            {
                return BadRequest("ERROR: workplace parameter");
            }
            try
            {
                // The connector returns one entry per bin content line, each able to carry an
                // Error.
                List<PralnicaInPreseBrezice.BinContentOutput> pressOutputResult = PralnicaInPreseBrezice.AutomaticPressOutput(workPlaceBarcode, binNumber, workcenter).Result;
                // Only the first entry's Error decides the outcome; an empty list makes this index
                // throw, which the catch below returns as 400 with the exception message.
                string error = pressOutputResult[0].Error;
                if (String.IsNullOrEmpty(error))
                {
                    // On success the whole list is serialized, not just the first entry.
                    return Ok(JsonSerializer.Serialize(pressOutputResult, new JsonSerializerOptions { WriteIndented = true }));
                }
                else
                {
                    string MethodName = "Error occured in AutomaticProcessBinRequest";
                    SharedFunctions.LogEvent(MethodName, error, CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                    return BadRequest(error);
                }
            }
            catch (Exception ex)
            {
                string MethodName = "Exception occured in AutomaticProcessBinRequest";
                SharedFunctions.LogEvent(MethodName, ex, CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                // The raw exception message goes back to the client, including any
                // AggregateException text from .Result.
                return BadRequest(ex.Message);
            }
        }
        #endregion
        [HttpGet]
        public IActionResult ProcessWashIn(string roof, string workPlaceBarcode)
        {
            if (string.IsNullOrWhiteSpace(roof))
            {
                return BadRequest("ERROR: Missing ROOF information");
            }
            if (string.IsNullOrWhiteSpace(workPlaceBarcode))
            {
                return BadRequest("ERROR: Missing Work Place barcode information");
            }
            try
            {
                bool checkStatus = PralnicaInPreseBrezice.WashInput(roof, workPlaceBarcode).Result;
                // Success returns the serialized true; false is handled as an error.
                if (checkStatus)
                    return Ok(JsonSerializer.Serialize(checkStatus, new JsonSerializerOptions { WriteIndented = true }));
                else
                {
                    string MethodName = "Error occured in ProcessWashIn";
                    SharedFunctions.LogEvent(MethodName, "", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                    // Both a false result and an exception return 400 with only this fixed text;
                    // exception details appear only in the log.
                    return BadRequest(MethodName);
                }
            }
            catch (Exception ex)
            {
                string MethodName = "Exception occured in ProcessWashIn";
                SharedFunctions.LogEvent(MethodName, ex, CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                return BadRequest(MethodName);
            }
        }
        /// <summary>
        /// Mirrors ProcessWashIn with the same checks and responses, calling the connector's wash
        /// output operation.
        /// </summary>
        [HttpGet]
        public IActionResult ProcessWashOut(string roof, string workPlaceBarcode)
        {
            if (string.IsNullOrWhiteSpace(roof))
            {
                return BadRequest("ERROR: Missing ROOF information");
            }
            if (string.IsNullOrWhiteSpace(workPlaceBarcode))
            {
                return BadRequest("ERROR: Missing Work Place barcode information");
            }
            try
            {
                bool checkStatus = PralnicaInPreseBrezice.WashOutput(roof, workPlaceBarcode).Result;
                if (checkStatus)
                    return Ok(JsonSerializer.Serialize(checkStatus, new JsonSerializerOptions { WriteIndented = true }));
                else
                {
                    string MethodName = "Error occured in ProcessWashOut";
                    SharedFunctions.LogEvent(MethodName, "", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                    return BadRequest(MethodName);
                }
            }
            catch (Exception ex)
            {
                string MethodName = "Exception occured in ProcessWashOut";
                SharedFunctions.LogEvent(MethodName, ex, CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                return BadRequest(MethodName);
            }
        }
        /// <summary>
        /// hoursBack sets the look-back window passed to the connector, 8 hours when the query
        /// omits it.
        /// </summary>
        [HttpGet]
        public IActionResult GetFailedSAPRequests(int hoursBack = 8)
        {

            try
            {
                // This connector call is synchronous, unlike the others, so no .Result is needed.
                LinkedList<SAPBookingRequest> requests = PralnicaInPreseBrezice.getFailedSAPRequests(hoursBack);
                // A null or empty list is logged as an error and returns 400, so having no failed
                // requests in the window looks the same to the caller as a failed lookup.
                if (requests != null && requests.Count > 0)
                {

                    // The list is handed to Ok as an object and serialized by the configured
                    // output formatter, unlike the other actions, which send text that is already
                    // serialized.
                    return Ok(requests);
                }
                else
                {
                    string MethodName = "Error occured in GetFailedSAPRequests";
                    SharedFunctions.LogEvent(MethodName, "", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                    return BadRequest(MethodName);
                }
            }
            catch (Exception ex)
            {
                string MethodName = "Exception occured in GetFailedSAPRequests";
                SharedFunctions.LogEvent(MethodName, ex, CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                return BadRequest(MethodName);
            }
        }


        #endregion
    }
}
