/*
 * Exposes HTTP endpoints that store and fetch HU contents in the database. They also check a batch
 * of read RFID tags against the stored HU data and light a red, yellow or green output on the
 * reader that owns the read point. InsertHUData and GetHUData hand their input straight to
 * QualenixGateSQLFunctions with the shared connection string. CheckHUContents resolves a read
 * point and its parent reader's GPO ports, has QualenixGateCommunication compare the tags with the
 * HUs loaded from the database, pulses one port, and forwards the result to monitors.
 * RegisterMonitor maintains the shared IP-to-read-point map that CheckHUContents reads, so a
 * monitor receives results only after registering.
 */
using Microsoft.AspNetCore.Mvc;
using Serilog.Events;
using System.Linq;
using TrackIS.Connector.Qualenix.Gate;
using TrackIS.SharedMethods;
using TrackIS.Service.Net;
using TrackIS.Service.Net.Communication;

namespace TrackIS.Service.Communication
{
    /// <summary>
    /// Each action is reached at TrackIS_Service/QualenixGate/ followed by the action name, because
    /// [controller] drops the Controller suffix.
    /// </summary>
    [Route("TrackIS_Service/[controller]/[action]")]
    [HideInSwagger]
    public class QualenixGateController : ControllerBase
    {
        [HttpPost]
        public IActionResult InsertHUData([FromBody] QualenixGateHU request)
        {
            // Checked first so the HU and Items reads below never dereference a null body.
            if (request == null)
            {
                return BadRequest("ERROR: Missing request body");
            }
            var hu = request.HU;
            var items = request.Items;
            // A whitespace-only HU counts as missing, the same as null or empty.
            if (String.IsNullOrWhiteSpace(hu))
            {
                return BadRequest("ERROR: Missing HU");
            }
            // An HU with a null or empty item list is rejected, so nothing is written for it.
            if (items == null || items.Count == 0)
            {
                return BadRequest("ERROR: Missing HU contents");
            }
            // There is no try/catch around this call, so a database exception propagates out of
            // the action instead of becoming a BadRequest as in GetHUData.
            QualenixGateSQLFunctions.InsertQUALENIXGateHUData(request, CommonVariables.Instance.ConnectionString);
            return Ok();
        }

        [HttpGet]
        public IActionResult GetHUData(string hu)
        {
            if (string.IsNullOrWhiteSpace(hu))
            {
                return BadRequest("ERROR: Missing HU");
            }
            // Database failures are logged with the current method name and returned as 400 with
            // the exception message.
            try
            {
                var huData = QualenixGateSQLFunctions.GetQUALENIXGateHUData(hu, CommonVariables.Instance.ConnectionString);
                return Ok(huData);
            }
            catch (Exception ex)
            {
                var errorMessage = $"TrackIS.Connector.Qualenix.Gate: {ex.Message} v metodi {SharedFunctions.GetCurrentMethod()};";
                SharedFunctions.LogEvent(errorMessage, ex, CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Drives the three outputs of the reader behind readPointId through
        /// SharedFunctions.TestSemaphore. The defaults select pins 3, 2 and 1 and pass 250 as
        /// timeInms.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> TestSemaphore(
            int readPointId = 1,
            int redPin = 3,
            int yellowPin = 2,
            int greenPin = 1,
            int timeInms = 250)
        {
            // Zero or negative pin numbers are refused before the reader is looked up.
            if (redPin <= 0 || yellowPin <= 0 || greenPin <= 0)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "ERROR: Missing semaphore pins", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                return BadRequest("ERROR: Missing semaphore pins");
            }
            // The storage entry for the read point supplies the reader whose outputs are driven.
            var parentRFIDReader = TrackISWindowsService.RFIDReadDataStorageObject.storage[readPointId].ParentRFIDReader;
            if (parentRFIDReader == null)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "ERROR: Parent reader not found", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                return BadRequest("ERROR: Parent reader not found");
            }
            await SharedFunctions.TestSemaphore(parentRFIDReader, redPin, yellowPin, greenPin, timeInms);
            return Ok();
        }

        /// <summary>
        /// For each hu in hu list - check received tag epc's for conflicts
        /// </summary>
        [HttpPost]
        public IActionResult CheckHUContents([FromBody] List<TAGAnalyseResult> ListTagEpc, int redPin = 3, int yellowPin = 2, int greenPin = 1, int timeInms = 2000, int? readPointId = null)
        {
            // The outer try covers the steps before the ports are resolved. A failure there is
            // logged and returned without lighting any output, because no port is known yet.
            try
            {
                // The same pin check as TestSemaphore, done before any lookup.
                if (redPin <= 0 || yellowPin <= 0 || greenPin <= 0)
                {
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "ERROR: Missing semaphore pins", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                    return BadRequest("ERROR: Missing semaphore pins");
                }

                // With no readPointId from the query, the first tag's ReadPointId is used for the
                // whole batch. An empty list leaves readPointId null.
                if (!readPointId.HasValue)
                    readPointId = ListTagEpc.FirstOrDefault()?.ReadPointId;
                if (!readPointId.HasValue)
                {
                    // When readPointId is still null, an empty batch is reported as a warning.
                    // Tags that carry no read point are reported as an error.
                    if (ListTagEpc.Count == 0)
                    {
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "ERROR: No RFID TAGs read in this event", CommonVariables.Instance.ProgramVersion, LogEventLevel.Warning);
                        return BadRequest("ERROR: No RFID TAGs read in this event");
                    }
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "ERROR: Parent reader not found for resulting list of RFIDs", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                    return BadRequest("ERROR: Parent reader not found for resulting list of RFIDs");
                }

                // The storage must exist and contain the read point. If it does not, the
                // aggregator state decides between the whole process being stopped and only this
                // read point being unknown.
                if (TrackISWindowsService.RFIDReadDataStorageObject == null
                    || !TrackISWindowsService.RFIDReadDataStorageObject.storage.ContainsKey(readPointId.Value))
                {
                    if (!Program._trackIsService.GetAggregatorState().isRunning)
                    {
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "ERROR: Process is not running", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                        return BadRequest("ERROR: Process is not running");
                    }
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR: readpoint {readPointId} not found!", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                    return BadRequest($"ERROR: readpoint {readPointId} not found!");
                }

                var parentRFIDReader = TrackISWindowsService.RFIDReadDataStorageObject.storage[readPointId.Value].ParentRFIDReader;
                if (parentRFIDReader == null)
                {
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "ERROR: Parent reader not found", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                    return BadRequest("ERROR: Parent reader not found");
                }
                // Pin numbers index the reader's GPO collection. Resolving all three ports here
                // lets every later branch, including the inner catch, pulse red.
                var greenPort = parentRFIDReader.Config.GPO[greenPin];
                var yellowPort = parentRFIDReader.Config.GPO[yellowPin];
                var redPort = parentRFIDReader.Config.GPO[redPin];
                try
                {
                    // Reached with a null or empty list only when readPointId came from the query.
                    // The gate then shows red and the call returns 400.
                    if (ListTagEpc == null || ListTagEpc.Count == 0)
                    {
                        SharedFunctions.SetGPOtoTrueForXms(redPort, timeInms);
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "SEMAFORE RED: there are no RFID TAGs read in this event", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                        return BadRequest("ERROR: there are no RFID TAGs read in this event");
                    }
                    // Loads the HU data for the received tags from the database. CheckGateHu then
                    // compares the tags with those HUs and returns per-HU check items plus a
                    // SingleTagList used in the colour decision.
                    var dbHUList = QualenixGateSQLFunctions.GetQUALENIXGateHUDataList(ListTagEpc, CommonVariables.Instance.ConnectionString);

                    var HUCheckList = QualenixGateCommunication.CheckGateHu(ListTagEpc, dbHUList);
                    // No HU matched means red and a 400.
                    if (HUCheckList.Items == null || HUCheckList.Items.Count == 0)
                    {
                        SharedFunctions.SetGPOtoTrueForXms(redPort, timeInms);
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "SEMAFORE RED: there are no HUs detected", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                        return BadRequest("ERROR: there are no HUs detected");
                    }
                    // Two flags summarise every item of every HU: whether any item was read and
                    // whether any item was not read.
                    bool hasItemsTrue = false;
                    bool hasItemsFalse = false;
                    foreach (QualenixGateHUCheck hu in HUCheckList.Items)
                    {
                        hu.Items.ForEach(x =>
                        {
                            if (x.isRead)
                            {
                                hasItemsTrue = true;
                            }
                            else
                            {
                                hasItemsFalse = true;
                            }
                        }
                        );
                    }
                    // Each HU's state is set from the SingleTagList before the result is returned
                    // and sent to monitors.
                    HUCheckList.Items.ForEach(huCheck => huCheck.DetermineState(HUCheckList.SingleTagList));
                    // Green needs at least one read item, no unread item, and a null or empty
                    // SingleTagList. For example, items read/read with no single tags give green.
                    // Read/unread gives yellow, and read/read with one single tag also gives
                    // yellow. Only unread items, or HUs with no items, give red.
                    if (hasItemsTrue && !hasItemsFalse && (HUCheckList.SingleTagList == null || HUCheckList.SingleTagList.Count == 0))
                    {
                        SharedFunctions.SetGPOtoTrueForXms(greenPort, timeInms);
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "SEMAFORE: GREEN", CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);
                    }
                    else if ((hasItemsTrue && hasItemsFalse) || (hasItemsTrue && HUCheckList.SingleTagList != null && HUCheckList.SingleTagList.Count > 0))
                    {
                        SharedFunctions.SetGPOtoTrueForXms(yellowPort, timeInms);
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "SEMAFORE: YELLOW", CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);
                    }
                    else
                    {
                        SharedFunctions.SetGPOtoTrueForXms(redPort, timeInms);
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "SEMAFORE: RED", CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);
                    }
                    // Only monitors registered for this read point receive the result. The map is
                    // keyed by monitor IP with the read point as its value, so several IPs can
                    // share one read point.
                    if (readPointId.HasValue && TrackISWindowsService.trackISMonitorActiveRESTConnections != null && TrackISWindowsService.trackISMonitorActiveRESTConnections.Values.Contains(readPointId.Value))
                    {
                        IEnumerable<string> matchingKeys = from kvp in TrackISWindowsService.trackISMonitorActiveRESTConnections
                                                           where kvp.Value == readPointId.Value
                                                           select kvp.Key;

                        // Each matching monitor IP gets its own call with the same HUCheckList.
                        foreach (string key in matchingKeys)
                        {
                            // The call is not awaited here, and the shared map itself is passed
                            // along with the key.
                            QualenixGateCommunication.SendApiCallsAsync(key, HUCheckList, TrackISWindowsService.trackISMonitorActiveRESTConnections);
                        }
                    }
                    return Ok(HUCheckList);
                }
                catch (Exception ex)
                {
                    // Any failure after the ports are resolved pulses red, so an error still shows
                    // at the gate before the 400 is returned.
                    SharedFunctions.SetGPOtoTrueForXms(redPort, timeInms);
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), ex, CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                    return BadRequest(ex.Message);
                }
            }

            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), ex, CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                return BadRequest(ex.Message);
            }
        }
        /// <summary>
        /// Adds, updates or removes a monitor IP in the shared map that CheckHUContents uses to
        /// forward results.
        /// </summary>
        [HttpGet]
        public IActionResult RegisterMonitor(int readPointId, string IP, bool removeRegistration = false)
        {
            // The lock makes each ContainsKey check and the write that follows it one step with
            // respect to other registration calls.
            lock (TrackISWindowsService.trackISMonitorActiveRESTConnections)
            {
                if (removeRegistration)
                {
                    // Removal needs only the IP, and readPointId appears only in the log line. An
                    // unknown IP is ignored and the call still returns 200.
                    if (TrackISWindowsService.trackISMonitorActiveRESTConnections.ContainsKey(IP))
                    {
                        TrackISWindowsService.trackISMonitorActiveRESTConnections.TryRemove(IP, out var _); //odstranimo
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Monitor deregistered: {IP} (readpoint id: {readPointId})", CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);
                    }
                }
                else
                {
                    // Only a valid IPv4 string is stored. A known IP is moved to the new read
                    // point, so one IP maps to exactly one read point at a time.
                    if (SharedFunctions.IsValidIPv4(IP))
                    {
                        if (TrackISWindowsService.trackISMonitorActiveRESTConnections.ContainsKey(IP))
                        {
                            TrackISWindowsService.trackISMonitorActiveRESTConnections[IP] = readPointId;
                            SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Monitor registration change: {IP} (readpoint id: {readPointId})", CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);
                        }
                        else
                        {
                            TrackISWindowsService.trackISMonitorActiveRESTConnections.TryAdd(IP, readPointId);
                            SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Monitor registration: {IP} (readpoint id: {readPointId})", CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);
                        }
                    }
                    else
                    {
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Monitor registration failed - invalid IP: {IP} (readpoint id: {readPointId})", CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);
                        // An invalid IP is answered with 406 and leaves the map unchanged.
                        return StatusCode(406); //Not acceptable
                    }
                }
            }
            return Ok();
        }
    }
}
