using System;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using TrackIS.SharedProperties;
using static TrackIS.SharedProperties.SharedFunctions;

namespace TrackIS.Service.Communication
{

    /// <summary>
    /// Gives each connecting Manager a port of its own and records it in the shared connection
    /// list, so later requests see that port as taken.
    /// </summary>
    public class GetDesignatedWCFPortController : ApiController
    {
        public WCFIPAndPort GetValue()
        {
            var remoteIpAddress = "";
            // FirstOrDefault yields a default pair with a null Value when the OWIN environment has
            // no server.RemoteIpAddress key, so remoteIpAddress then stays empty.
            var remoteIpAddressObject = Request.GetOwinContext().Environment.FirstOrDefault((item) => item.Key == "server.RemoteIpAddress").Value;
            
            if (remoteIpAddressObject != null)
            {
                remoteIpAddress = remoteIpAddressObject.ToString();
            }

            //Remove existing ... probable cause is reconnection
            Uri uriToRemove = null;
            // The loop stops at the first URI whose host equals the caller's address, so at most
            // one entry is dropped and a reconnecting caller does not hold two ports. The removal
            // happens after the loop, because removing inside the foreach would change the
            // collection being enumerated.
            foreach (Uri toTest in TrackISWindowsService.trackISManagerActiveRESTConnections)
            {
                if (toTest.Host.Equals(remoteIpAddress))
                {
                    LogEvent(GetCurrentMethod(), string.Format("REST povezava aggregatorja z Managerjem z naslovom {0} že obstaja, zato bo povezava odstranjena in narejena nova.", remoteIpAddress), CommonVariables.ProgramVersion, Serilog.Events.LogEventLevel.Information);
                    uriToRemove = toTest;
                    break;
                }
            }
            if (uriToRemove != null)
            {
                TrackISWindowsService.trackISManagerActiveRESTConnections.Remove(uriToRemove);
            }            

            //Get designated port for improving performance
            var occupiedPorts = new System.Collections.Generic.HashSet<int>();
            // Occupied ports are collected after the removal, so the caller's old port is free
            // again. For example, with servicePort 9000, 9001 held by another host and 9002 by
            // this caller, only 9001 is occupied and the caller gets 9002 back.
            TrackISWindowsService.trackISManagerActiveRESTConnections.ToList().ForEach(occupied => occupiedPorts.Add(occupied.Port));

            // Takes the lowest candidate from servicePort + 1 upward that no stored URI uses, so
            // 9001 and 9003 taken yields 9002. First throws InvalidOperationException if every
            // candidate is taken.
            var port = Enumerable.Range(TrackISWindowsService.servicePort + 1, TrackISWindowsService.servicePort + 100).Where(i => !occupiedPorts.Contains(i)).First();

            var wcfObj = new WCFIPAndPort() { IP = remoteIpAddress, Port = port };
            // Registering the URI now marks the port as occupied for every later request.
            TrackISWindowsService.trackISManagerActiveRESTConnections.Add(new Uri("http://" + remoteIpAddress + ":" + port.ToString()));

            return wcfObj;
        }
    }
    /// <summary>
    /// Start process loop so that reading would be externally controlled.
    /// </summary>
    public class StartProcessController : ApiController
    {
        /// <summary>
        /// The controller keeps no state of its own; the bool is whatever StartProcessLoop reports.
        /// </summary>
        public bool GetValue()
        {
            return TrackISWindowsService.TrackISService.StartProcessLoop();
        }
    }
    /// <summary>
    /// Stop automatic operation so that reading would be externally controlled.
    /// </summary>
    public class StopProcessController : ApiController
    {
        public bool GetValue()
        {
            return TrackISWindowsService.TrackISService.StopProcessLoop();
        }
    }
    /// <summary>
    /// Disconnect specific client IP address.
    /// </summary>
    public class DisconenctClientController : ApiController
    {
        /// <summary>
        /// clientIP is bound from the query string, and the action returns no content, so the
        /// caller gets no result for the disconnect.
        /// </summary>
        public void GetValue(string clientIP)
        {
            TrackISWindowsService.TrackISService.RequestDisconnectClient(clientIP);
        }
    }

    public class GetAggregatorStateController : ApiController
    {
        public SharedProperties.AggregatorState GetValue()
        {
            return TrackISWindowsService.TrackISService.GetAggregatorState();
        }
    }

    public class GetSQLConnectionStringController : ApiController
    {
        public string GetValue()
        {
            return TrackISWindowsService.TrackISService.GetSQLConnectionStringFromSettings();
        }
    }

    public class GetAggregatorHostNameController : ApiController
    {
        public string GetValue()
        {
            // Unlike its neighbours, this calls a static member of TrackISWindowsService rather
            // than the TrackISService instance.
            return TrackISWindowsService.GetAggregatorHostName();
        }
    }

    public class GetReadPointsController : ApiController
    {
        public System.Collections.Generic.List<System.Tuple<int, string>> GetValue()
        {
            return TrackISWindowsService.TrackISService.GetReadPoints();
        }
    }

    public class TriggerReadingController : ApiController
    {
        public bool GetValue(int readpoint, string value)
        {
            return TrackISWindowsService.TrackISService.WebApiTrigger(readpoint, value);
        }
    }

    public class GetBestTagOfReadpointController : ApiController
    {
        public SharedProperties.TAGAnalyseResult GetValue(int readpoint, int analyseTime = 0)
        {
            // When analyseTime is above zero, the read point is first triggered through
            // ExternalApplicationTrigger, and the best tag is read only after that call returns.
            // The default of zero, or any negative value, skips the trigger and returns what the
            // service currently holds.
            if (analyseTime > 0)
            {
                TrackISWindowsService.TrackISService.ExternalApplicationTrigger(readpoint, analyseTime);                
                return TrackISWindowsService.TrackISService.GetBestTagOfReadpoint(readpoint);
            }
            else
            {
                return TrackISWindowsService.TrackISService.GetBestTagOfReadpoint(readpoint);
            }            
        }
    }

    public class GetBestNTagsOfReadpointController : ApiController
    {        
        public System.Collections.Generic.List< SharedProperties.TAGAnalyseResult> GetValue(int readpoint, int n, int analyseTime = 0)
        {
            // Uses the same trigger-then-read order as the single-tag action; n is passed through
            // as the count requested from GetBestNTagsOfReadpoint.
            if (analyseTime > 0)
            {
                TrackISWindowsService.TrackISService.ExternalApplicationTrigger(readpoint, analyseTime);
                return TrackISWindowsService.TrackISService.GetBestNTagsOfReadpoint(readpoint, n);
            }
            else
            {
                return TrackISWindowsService.TrackISService.GetBestNTagsOfReadpoint(readpoint, n);
            }
            
        }
    }

    public class GetBestTagOfReadpointFlatController : ApiController
    {
        public string GetValue(int readpoint)
        {
            return TrackISWindowsService.TrackISService.GetBestTagOfReadpointFlat(readpoint);
        }
    }

    public class GetAllTagsOfReadpointController : ApiController
    {
        public System.Collections.Generic.List<SharedProperties.TAGAnalyseResult> GetValue(int readpoint, int analyseTime = 0)
        {
            // Uses the same trigger-then-read order; when the query omits analyseTime it is 0 and
            // the tags are read without a trigger.
            if (analyseTime > 0)
            {
                TrackISWindowsService.TrackISService.ExternalApplicationTrigger(readpoint, analyseTime);                
                return TrackISWindowsService.TrackISService.GetAllTagsOfReadpoint(readpoint);
            }
            else
            {
                return TrackISWindowsService.TrackISService.GetAllTagsOfReadpoint(readpoint);
            }
            
        }
    }

    public class GetTransformationPluginNamesController : ApiController
    {
        public System.Collections.Generic.List<string> GetValue(int readpoint)
        {
            return TrackISWindowsService.TrackISService.GetTransformationPluginNames();
        }
    }

    public class WriteRFIDTagMemoryController : ApiController
    {
        public System.Collections.Generic.List<string> GetValue(int readpointID, string TagIDInHex, string MemoryBank, string password, UInt16 offset, UInt16 LengthInBytes, string EPCValueInHex)
        {
            return TrackISWindowsService.TrackISService.WriteRFIDTagMemory(readpointID, TagIDInHex, MemoryBank, password, offset, LengthInBytes, EPCValueInHex);
        }
    }

    public class GetTransformationsForTagNameController : ApiController
    {
        public System.Collections.Generic.List<SharedProperties.TransformationResult> GetValue(string tagName)
        {
            System.Collections.Generic.List<SharedProperties.TransformationResult> transformationList = new System.Collections.Generic.List<SharedProperties.TransformationResult>();
            System.Collections.Generic.List<System.Tuple<string, TrackIS.Service.Plugins.ITagDataTransformation>> pluginInstances = TrackISWindowsService.GetTransformationPlugins();
            // Builds one TransformationResult per plugin, in the order the plugin list gives,
            // holding that plugin's TransformTAGName output; with no plugins the list comes back
            // empty. An exception in any plugin propagates, and the whole request fails.
            pluginInstances.ForEach(_pluginInstance =>
            {
                transformationList.Add(new SharedProperties.TransformationResult() { TransformationPluginName = _pluginInstance.Item1, TransformationJson = _pluginInstance.Item2.TransformTAGName(tagName) });
            });

            return transformationList;
        }
    }

    public class GetUserForPinController : ApiController
    {
        public string GetValue(string pin)
        {
            // Returns the first matching worker's full name, or null when no worker has that pin.
            return Domain.SQLFunctions.GetUserForPin(pin);
        }
    }

    public class StartDiagnosticsController : ApiController
    {
        public bool GetValue()
        {
            return Diagnostics.DiagnosticTools.Diagnostic.StartDiagnostics();
        }
    }

    public class StopDiagnosticsController : ApiController
    {
        public bool GetValue()
        {
            return Diagnostics.DiagnosticTools.Diagnostic.StopDiagnostics();
        }
    }

    public class RFIDPairingController : ApiController
    {
        /// <summary>
        /// Inserts a pairing only if the tag has none yet; an empty ResultMessage in the response
        /// means success.
        /// </summary>
        [HttpPost]
        public SharedProperties.Communication.Response.RfidPairingResponse PairRfidWithRfidLabel(SharedProperties.Communication.Request.RfidPairingRequest pairingRequest)
        {
            return Domain.SQLFunctions.PairRfidWithRfidLabel(pairingRequest);
        }

        [HttpPost]
        public SharedProperties.Communication.Response.RfidPairingResponse UpdateRfidPairing(SharedProperties.Communication.Request.RfidPairingRequest pairingRequest)
        {
            return Domain.SQLFunctions.UpdatePairRfidWithRfidLabel(pairingRequest);
        }



        /// <summary>
        /// Check if there exists a new pairing for a defined RFID tag
        /// </summary>
        /// <param name="rfid"></param>
        /// <returns></returns>
        public string GetPairedValueForRfidTag(string rfid)
        {
            // Returns the paired label, or an ErrorMessages constant when there is no pairing or
            // the query fails, so callers can only tell these cases apart by comparing with those
            // constants.
            return Domain.SQLFunctions.GetPairedValue(rfid);
        }
    }

    public class GetMenuController : ApiController
    {
        [HttpPost]
        public SharedProperties.Communication.Response.GetMenuResponse GetMenu(SharedProperties.Communication.Request.GetMenuRequest getMenuRequest)
        {
            return Domain.SQLFunctions.GetMenuForUser(getMenuRequest);
        }

    }

    public class RaltavanSELVIRENController : ApiController
    {
        [HttpPost]
        public Connector.Raltavan.SELVIREN.PairingResponse PairRfidWithWorkOrder(Connector.Raltavan.SELVIREN.PairingRequest pairingRequest)
        {
            var raltavanCommunication = new Connector.Raltavan.SELVIREN.RaltavanCommunication();
            // The workplace is stored as product_code, the returned WorkOrderCode as work_order,
            // and the whole serialized connector result as json_data.
            var result = raltavanCommunication.PairRfidWithWorkOrder(pairingRequest.rfid, pairingRequest.workplace, pairingRequest.quantity);
            // LinkDataToRFID rethrows database errors, so a failed local insert fails the request
            // after the connector call has already been made.
            Domain.SQLFunctions.LinkDataToRFID(pairingRequest.rfid, pairingRequest.workplace, result.Result.WorkOrderCode, Newtonsoft.Json.JsonConvert.SerializeObject(result));
            return result.Result;
        }

        [HttpPost]
        public Connector.Raltavan.SELVIREN.PalletePresentResponse NotifyPalletePresentAtGate(Connector.Raltavan.SELVIREN.Domain.RfidDataRequest data)
        {
            var raltavanCommunication = new Connector.Raltavan.SELVIREN.RaltavanCommunication();
            var result = raltavanCommunication.NotifyPalletePresentAtGate(data.rfid);
            return result.Result;
        }

        [HttpGet]
        public DataObject GetRFIDLinkData(int page, int numberOfRecords)
        {
            // page is zero-based: page 0 skips nothing, and page 2 with 10 records per page skips
            // 20 rows. Rows come newest first.
            var result = Domain.SQLFunctions.GetLinkData(page * numberOfRecords, numberOfRecords);
            var total = Domain.SQLFunctions.GetLinkDataCount();
            // Rounds up, so 25 rows at 10 per page gives (25 + 9) / 10 = 3 pages. A
            // numberOfRecords of 0 throws DivideByZeroException here.
            var totalPages = (total + numberOfRecords - 1) / numberOfRecords;

            return new DataObject { items = result, totalItems = total, totalPages = totalPages };
        }

        /// <summary>
        /// Public fields, so the serializer writes items, totalItems and totalPages exactly as set.
        /// </summary>
        public class DataObject
        {
            public System.Collections.Generic.List<rfid_to_data> items;
            public int totalPages = 0;
            public int totalItems = 0;
        }
    }

    /// <summary>
    /// SAP connector currently has the simplest possible interface
    /// </summary>
    public class JalrofenSAPController : ApiController
    {
        [HttpGet]
        public Connector.Jalrofen.BRISALIO.ZTPV_KTL_1280 GetHUMContainer(string roof, bool runInProduction, string SAPUser, string SAPPass)
        {
            // Credentials and the production flag arrive with each request and go straight to the
            // connector.
            var sapCommunication = new Connector.Jalrofen.BRISALIO.SAPCommunication();
            var result = sapCommunication.GetRoofInfo(roof, SAPUser, SAPPass, runInProduction);
            return result.Result;
        }

        [HttpGet]
        public string GetHUMMove(string roof, string process, string moveToLoc, bool runInProduction, string SAPUser, string SAPPass)
        {
            var sapCommunication = new Connector.Jalrofen.BRISALIO.SAPCommunication();
            var result = sapCommunication.RunSAPMoveProcess(roof, process, moveToLoc, SAPUser, SAPPass, runInProduction);
            return result.Result;
        }
    }

    public class SiemensS7Controller : ApiController
    {
        [HttpPost]
        public string WriteToPLC(SharedProperties.Communication.Request.GetMenuRequest getMenuRequest)
        {
            return "";
        }
        [HttpPost]
        public string ReadFromPLC(SharedProperties.Communication.Request.GetMenuRequest getMenuRequest)
        {
            return "";
        }
    }
}
