/*
 * Exposes the service's HTTP API. Each controller is routed under TrackIS_Service/ by its class
 * name minus the Controller suffix. Most controllers pass one GET or POST straight to the running
 * service instance in Program._trackIsService, or to static helpers on TrackISWindowsService.
 * Process control, reader reconnection, read-point queries, tag analysis, tag memory writes and
 * diagnostics all go through that one shared instance. GetDesignatedWCFPortController is the one
 * controller with logic of its own. It maintains the static list of active manager connections,
 * replacing any entry the calling host already has and giving the new entry a port no other listed
 * connection uses.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Primitives;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json;
using TrackIS.Service;
using TrackIS.Service.Net;
using TrackIS.Service.Net.Domain;
using TrackIS.Service.Plugins;
using TrackIS.SharedMethods;
using TrackIS.SharedMethods.Domain.Attributes;

namespace TrackIS.Service.Communication
{
    /// <summary>
    /// Liveness probe that answers true whenever the web host can serve requests, without
    /// consulting the service instance.
    /// </summary>
    [Route("TrackIS_Service/[controller]")]
    public class CheckServiceAvailabilityController : ControllerBase
    {
        [HttpGet]
        public bool GetValue()
        {           

            return true;
        }

    }

    [Route("TrackIS_Service/[controller]")]
    public class ReconnectReaderController : ControllerBase
    {
        [HttpGet]
        public bool GetValue()
        {           

            // Reconnecting is done by calling the same StartProcessLoop as StartProcessController,
            // and its result is returned unchanged.
            return Program._trackIsService.StartProcessLoop();
        }
    }

    [Route("TrackIS_Service/[controller]")]
    public class GetPollingMethodsController : ControllerBase
    {
        [HttpGet]
        public List<KeyValuePair<string, string>> GetValue()
        {

            // The scanner supplies the method list, and each method is paired with the Description
            // of its PollingMethodAttribute.
            List<MethodInfo> pollingMethods = TrackIS.SharedMethods.PollingMethodScanner.GetAllPollingMethods();
            List<KeyValuePair<string, string>> pollingMethodsDescritpionList = new List<KeyValuePair<string, string>>();

            foreach(MethodInfo _mInfo in pollingMethods)
            {
                // GetCustomAttribute returns null when the attribute is absent, so this line
                // relies on the scanner returning only methods that carry PollingMethodAttribute.
                KeyValuePair<string, string> pair = new KeyValuePair<string, string>(_mInfo.Name, _mInfo.GetCustomAttribute<PollingMethodAttribute>().Description);
                pollingMethodsDescritpionList.Add(pair);
            }



            return pollingMethodsDescritpionList;
        }
    }

    [Route("TrackIS_Service/[controller]")]
    public class GetDesignatedWCFPortController : ControllerBase
    {
        [HttpGet]
        public WCFIPAndPort GetValue()
        {
            string remoteIpAddress = HttpContext.Connection.RemoteIpAddress.ToString();
            // IPv6 addresses are wrapped in brackets because Uri.Host reports them that way, so
            // the host comparison below and the URI built later both use the bracketed form; for
            // example ::1 becomes [::1], while an IPv4 address stays as it is.
            string remoteHost = HttpContext.Connection.RemoteIpAddress.AddressFamily == AddressFamily.InterNetworkV6 ? "[" + remoteIpAddress + "]" : remoteIpAddress;

            // Holds the connection already registered for this host; the loop stops at the first
            // match, so at most one entry is replaced per call.
            Uri existingConnection = null;
            foreach (Uri _connection in TrackISWindowsService.trackISManagerActiveRESTConnections)
            {
                if(_connection.Host.Equals(remoteHost))
                {
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format("REST povezava aggregatorja z Managerjem z naslovom {0} že obstaja, zato bo povezava odstranjena in narejena nova.", remoteIpAddress), CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Information, null);
                    existingConnection = _connection;
                    break;
                }
            }

            if (existingConnection != null)
            {
                // Removal happens after the loop rather than inside it, because changing the list
                // while foreach enumerates it would throw.
                TrackISWindowsService.trackISManagerActiveRESTConnections.Remove(existingConnection);
            }

            HashSet<int> exclude = new HashSet<int>();
            // Collects the ports held by every remaining connection, so the new entry avoids them.
            TrackISWindowsService.trackISManagerActiveRESTConnections.ToList().ForEach(occupied => exclude.Add(occupied.Port));

            // Picks the lowest port above ServicePort that no remaining connection holds; for
            // example, with ServicePort 5000 and ports 5001 and 5002 taken, the result is 5003.
            // First throws if every candidate is taken.
            int port = Enumerable.Range(CommonVariables.Instance.ServicePort + 1, CommonVariables.Instance.ServicePort + 100).Where(i => !exclude.Contains(i)).First();

            Uri destination = new Uri("http://" + remoteHost + ":" + port.ToString());
            // Registering the caller here makes later callers from other hosts skip this port.
            TrackISWindowsService.trackISManagerActiveRESTConnections.Add(destination);

            // The caller gets back its unbracketed IP together with the assigned port.
            var wcfIPAndPort = new WCFIPAndPort { IP = remoteIpAddress, Port = port };
            return wcfIPAndPort;
        }
    }

    [Route("TrackIS_Service/[controller]")]
    public class StartProcessController : ControllerBase
    {
        [HttpGet]
        public bool GetValue()
        {
            return Program._trackIsService.StartProcessLoop();
        }
    }

    [Route("TrackIS_Service/[controller]")]
    public class StopProcessController : ControllerBase
    {
        [HttpGet]
        public bool GetValue()
        {
            return Program._trackIsService.StopProcessLoop();
        }
    }

    [Route("TrackIS_Service/[controller]")]
    public class DisconenctClientController : ControllerBase
    {
        [HttpGet]
        public void GetValue(string clientIP)
        {
            // Returns nothing, so the caller gets no indication of whether the disconnect
            // succeeded.
            Program._trackIsService.RequestDisconnectClient(clientIP);
        }
    }

    [Route("TrackIS_Service/[controller]")]
    public class GetAggregatorStateController : ControllerBase
    {
        [HttpGet]
        public AggregatorState GetValue()
        {
            return Program._trackIsService.GetAggregatorState();
        }
    }

    [Route("TrackIS_Service/[controller]")]
    public class GetSQLConnectionStringController : ControllerBase
    {
        [HttpGet]
        public IActionResult GetValue()
        {
            // Wraps the connection string in a 200 result and limits output formatting to the
            // text/json media type.
            var result = new ObjectResult(CommonVariables.Instance.ConnectionString) { StatusCode = 200, ContentTypes = new Microsoft.AspNetCore.Mvc.Formatters.MediaTypeCollection() { "text/json" } };
            return result;
        }
    }

    [Route("TrackIS_Service/[controller]")]
    public class GetAggregatorHostNameController : ControllerBase
    {
        [HttpGet]
        public string GetValue()
        {
            return TrackISWindowsService.GetAggregatorHostName();
        }
    }

    [Route("TrackIS_Service/[controller]")]
    public class GetReadPointsController : ControllerBase
    {
        [HttpGet]
        public List<Tuple<int, string>> GetValue()
        {
            return Program._trackIsService.GetReadPoints();
        }
    }

    [Route("TrackIS_Service/[controller]")]
    public class TestMultiGPIOConditionManuallyController : ControllerBase
    {
        [HttpPost]
        public bool GetValue([FromBody] List<MultiGPIOPortCondition> conditions)
        {
            // Evaluates the posted JSON list of conditions with the static evaluator, without
            // going through the service instance.
            return MultiGPIOPortCondition.EvaluateConditions(conditions);
        }
    }

    [Route("TrackIS_Service/[controller]")]
    public class TriggerReadingController : ControllerBase
    {
        [HttpGet]
        public bool GetValue(int readpoint, string value)
        {
            return Program._trackIsService.WebApiTrigger(readpoint, value);
        }
    }

    [Route("TrackIS_Service/[controller]")]
    public class GetTriggerDiagnosticsController : ControllerBase
    {
        [HttpGet]
        public ActionResult GetValue(int readpoint)
        {
            // Checking storage first lets an unknown read point and a not-yet-produced report
            // return different 404 messages.
            if (!Domain.RFIDReadDataStorage.StorageContains(readpoint))
                return NotFound($"Readpoint {readpoint} not found.");

            var report = Program._trackIsService.GetLastDiagnosticsReport(readpoint);
            if (report == null)
                return NotFound("No diagnostics report available yet. Trigger a reading cycle first.");

            // The report is serialized as JSON with the framework's default serializer settings.
            return new JsonResult(report);
        }
    }

    [Route("TrackIS_Service/[controller]")]
    public class TriggerReadingDirectController : ControllerBase
    {
        [HttpGet]
        public int GetValue(int readpoint)
        { 
            return Program._trackIsService.TriggerReadingDirect(readpoint);
        }
    }

    [Route("TrackIS_Service/[controller]")]
    public class TriggerScanOnlyController : ControllerBase
    {
        [HttpGet]
        public IActionResult GetValue(int readpoint)
        {
            // Maps the numeric result to a response: 1 means the service is not running, 2 means
            // the read point is unknown, and 3 means it is already triggered. Any other value,
            // including 0, gives 200 OK with an empty body.
            int result = Program._trackIsService.TriggerScanOnly(readpoint);
            if (result == 1)
                return BadRequest("Service is not running.");
            if (result == 2)
                return BadRequest($"Read point {readpoint} not found in RFID storage.");
            if (result == 3)
                return BadRequest($"Read point {readpoint} is already triggered.");
            return Ok();
        }
    }

    [Route("TrackIS_Service/[controller]")]
    public class GetBestTagOfReadpointController : ControllerBase
    {
        [HttpGet]
        public TAGAnalyseResult GetValue(int readpoint, int analyseTime = 0)
        {
            // A positive analyseTime calls ExternalApplicationTrigger for that read point and time
            // before the best tag is fetched. Zero or a negative value fetches whatever result the
            // service currently holds.
            if (analyseTime > 0)
            {
                Program._trackIsService.ExternalApplicationTrigger(readpoint, analyseTime);
                return Program._trackIsService.GetBestTagOfReadpoint(readpoint);
            }
            else
            {
                return Program._trackIsService.GetBestTagOfReadpoint(readpoint);
            }
        }
    }

    [Route("TrackIS_Service/[controller]")]
    public class GetBestNTagsOfReadpointController : ControllerBase
    {
        [HttpGet]
        public List<TAGAnalyseResult> GetValue(int readpoint, int n, int analyseTime = 0)
        {
            // Same trigger-then-read pattern as GetBestTagOfReadpoint, but it returns up to the
            // service's top n results.
            if (analyseTime > 0)
            {
                Program._trackIsService.ExternalApplicationTrigger(readpoint, analyseTime);
                return Program._trackIsService.GetBestNTagsOfReadpoint(readpoint, n);
            }
            else
            {
                return Program._trackIsService.GetBestNTagsOfReadpoint(readpoint, n);
            }
        }
    }

    [Route("TrackIS_Service/[controller]")]
    public class GetBestTagOfReadpointFlatController : ControllerBase
    {
        [HttpGet]
        public string GetValue(int readpoint)
        {
            return Program._trackIsService.GetBestTagOfReadpointFlat(readpoint);
        }
    }

    [Route("TrackIS_Service/[controller]")]
    public class GetAllTagsOfReadpointController : ControllerBase
    {
        [HttpGet]
        public List<TAGAnalyseResult> GetValue(int readpoint, int analyseTime = 0)
        { 
            // Same trigger-then-read pattern, returning every analysed tag of the read point.
            if (analyseTime > 0)
            {
                Program._trackIsService.ExternalApplicationTrigger(readpoint, analyseTime);
                return Program._trackIsService.GetAllTagsOfReadpoint(readpoint);
            }
            else
            {
                return Program._trackIsService.GetAllTagsOfReadpoint(readpoint);
            }
        }
    }

    [Route("TrackIS_Service/[controller]")]
    public class GetTransformationPluginNamesController : ControllerBase
    {
        [HttpGet]
        public List<string> GetValue(int readpoint)
        {
            return Program._trackIsService.GetTransformationPluginNames();
        }
    }

    [Route("TrackIS_Service/[controller]")]
    public class WriteRFIDTagMemoryController : ControllerBase
    {
        [HttpGet]
        public List<string> GetValue(int readpointID, string TagIDInHex, string MemoryBank, string password, ushort offset, ushort LengthInBytes, string EPCValueInHex)
        {
            // Forwards all query parameters to the service unchanged, in the order its method
            // takes them.
            return Program._trackIsService.WriteRFIDTagMemory(
                readpointID,
                TagIDInHex,
                MemoryBank,
                password,
                offset,
                LengthInBytes,
                EPCValueInHex);
        }
    }

    [Route("TrackIS_Service/[controller]")]
    public class GetTransformationsForTagNameController : ControllerBase
    {
        [HttpGet]
        public List<TransformationResult> GetValue(string tagName)
        {
            List<TransformationResult> transformationList = new List<TransformationResult>();
            // Each tuple pairs a plugin's name (Item1) with its instance (Item2).
            List<Tuple<string, ITagDataTransformation>> availableTransformationPluginsList = TrackISWindowsService.GetTransformationPlugins();
            // Runs tagName through every available plugin in list order. An exception from any
            // plugin escapes ForEach and fails the whole request, so no partial list is returned.
            availableTransformationPluginsList.ForEach(_pluginInstance =>
            {
                transformationList.Add(new TransformationResult
                {
                    TransformationPluginName = _pluginInstance.Item1,
                    TransformationJson = _pluginInstance.Item2.TransformTAGName(tagName)
                });
            });

            return transformationList;

        }
    }

}
