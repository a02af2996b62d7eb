using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using TrackIS.Connector.BRISALIO.KTL.Alnoro;
using TrackIS.DataModel;
using TrackIS.Service.Domain;
using TrackIS.Service.Net.Communication;
using TrackIS.SharedMethods;
using TrackIS.SharedMethods.Domain;

namespace TrackIS.Service.Communication
{
    //This attribute will enable you to navigate from a HTTP request to this controller and its associate code functions
    [Route("TrackIS_Service/[controller]/[action]")]

    //This attribute will prevent you from accessing this through swagger interface but only through an Http request
    [HideInSwagger]
    public class TPVKTLBreziceController : ControllerBase
    {

        //this is the method to call the ktl unloading of furnace to buffer procedure that calls the RfREadPoint method via an http POST call (connects)
        //the trkservice is nat the method call but is just a part of the url path
        [HttpPost]
        public async Task<string> KTLRobotBufferEntryAction([FromBody] List<TagProperties> roofList, int readPointId)
        {
            // A null body becomes an empty list and is logged as a warning, so the buffer entry
            // action still runs with no roofs.
            if (roofList == null)
            {
                roofList = new List<TagProperties>();
                string message = $"KTLRobotBufferEntryAction empty result of RFID reading result";
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), message, CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Warning);
            }

            // Awaited so the response carries the returned string. The SAP login and robot PLC
            // address come from the shared settings, not from the request.
            return await KTLBrezice.KTLRobotBufferEntryAction(roofList, readPointId, CommonVariables.Instance.SAPSettings.sapUsername,
            CommonVariables.Instance.SAPSettings.sapPassword, CommonVariables.Instance.TPVKTLSettings.RobotPLCIP, CommonVariables.Instance.ConnectionString, CommonVariables.Instance.RunInProduction);




        }


        //this is the method to call the ktl robot peela peek API call (may be multiple calls) via an http POST call
        //the trkservice is nat the method call but is just a part of the url path
        [HttpPost]
        public async Task<string> KTLRobotEntryAction([FromBody] List<TagProperties> roofList, int readPointId)
        {
            // Same null handling as the buffer entry action: an empty list is used and a warning
            // is logged.
            if (roofList == null)
            {
                roofList = new List<TagProperties>();
                string message = $"KTLRobotEntryAction empty result of RFID reading result";
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), message, CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Warning);
            }

            return await KTLBrezice.KTLRobotEntryAction(roofList, readPointId, CommonVariables.Instance.SAPSettings.sapUsername,
            CommonVariables.Instance.SAPSettings.sapPassword, CommonVariables.Instance.TPVKTLSettings.RobotPLCIP, CommonVariables.Instance.ConnectionString, CommonVariables.Instance.RunInProduction);

        }



        //this is the method to call the ktl robot finished caldan loading procedure via an http POST call
        //the trkservice is not the method call but is just a part of the url path
        [HttpPost]
        public string KTLRobotFinishedCaldanLoadingAction()
        {

            // Takes nothing from the request. The -1 is a fixed argument passed on every call.
            return KTLBrezice.KTLRobotFinishedCaldanLoadingAction(CommonVariables.Instance.SAPSettings.sapUsername,
            CommonVariables.Instance.SAPSettings.sapPassword, CommonVariables.Instance.TPVKTLSettings.RobotPLCIP, CommonVariables.Instance.ConnectionString, -1, CommonVariables.Instance.RunInProduction);




        }


        //this is the method to call the ktl robot finished caldan unloading and dekopirti Presa procedure via an http POST call
        //the trkservice is not the method call but is just a part of the url path
        [HttpPost]
        public string KTLRobotFinishedCaldanUnloadingAction([FromBody] List<TagProperties> roofList)
        {
            // A null body is replaced by an empty list and logged, so the unloading action always
            // receives a list.
            if (roofList == null)
            {
                roofList = new List<TagProperties>();
                string message = $"KTLRobotFinishedCaldanUnloadingAction empty result of RFID reading result";
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), message, CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Warning);
            }

            // Unlike the loading action, no SAP credentials are passed. The fixed -1 appears here
            // as well.
            return KTLBrezice.KTLRobotFinishedCaldanUnloadingAction(roofList, CommonVariables.Instance.TPVKTLSettings.RobotPLCIP, CommonVariables.Instance.ConnectionString, -1, CommonVariables.Instance.RunInProduction);




        }


        //this is the method to call the linkage of rfids and the OPC memory quant and idnumber fields on PLC and KTL oven entry via an http POST call
        //the trkservice is not the method call but is just a part of the url path
        [HttpPost]
        public string KTLPaintProcessEntryAction([FromBody] List<TagProperties> roofList)
        {
            // Paint and oven entry both pass the main connection string and the PostgreSQL
            // connection string from the KTL settings.
            if (roofList == null)
            {
                roofList = new List<TagProperties>();
                string message = $"KTL Paint Process started with empty result of RFID reading result";
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), message, CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Warning);
            }

            return KTLBrezice.KTLPaintProcessEntryAction(roofList, CommonVariables.Instance.ConnectionString, CommonVariables.Instance.TPVKTLSettings.miroNorConnectionString, CommonVariables.Instance.RunInProduction);




        }

        //this is the method to call the linkage of rfids and the OPC memory quant and idnumber fields on PLC and KTL oven entry via an http POST call
        //the trkservice is not the method call but is just a part of the url path
        [HttpPost]
        public string KTLOvenProcessEntryAction([FromBody] List<TagProperties> roofList)
        {
            // A null body becomes an empty list and is logged as a warning before the oven entry
            // runs.
            if (roofList == null)
            {
                roofList = new List<TagProperties>();
                string message = $"KTL Oven Process started with empty result of RFID reading result";
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), message, CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Warning);
            }

            return KTLBrezice.KTLOvenProcessEntryAction(roofList, CommonVariables.Instance.ConnectionString, CommonVariables.Instance.TPVKTLSettings.miroNorConnectionString, CommonVariables.Instance.RunInProduction);


        }

        /// <summary>
        /// Uses the same PostgreSQL connection string as the paint and oven entry actions.
        /// </summary>
        [HttpGet]
        public string TestPostGreSQLConnection()
        {
            return KTLPostGreSQLFunctions.TestPostGreSQLConnection(CommonVariables.Instance.TPVKTLSettings.miroNorConnectionString);
        }

        /// <summary>
        /// Talks to the same robot PLC address that the production robot actions use.
        /// </summary>
        [HttpGet]
        public string TestWriteStatusFromEnumerator()
        {
            string returnValue = KTLBrezice.TestWriteStatusFromEnumerator(CommonVariables.Instance.TPVKTLSettings.RobotPLCIP);

            return returnValue;
        }

        /// <summary>
        /// topN comes from the query string. A missing value binds as 0.
        /// </summary>
        [HttpGet]
        public string GetLatestPostGreSQLInserts(int topN)
        {
            return KTLPostGreSQLFunctions.GetLatestPostGreSQLInserts(CommonVariables.Instance.TPVKTLSettings.miroNorConnectionString, topN);
        }

        

        /// <summary>
        /// Runs against the same PostgreSQL connection string as the production actions.
        /// </summary>
        [HttpGet]
        public string InsertTestRecordToPostGreSQL()
        {
            return KTLPostGreSQLFunctions.InsertTestRecordToPostGreSQL(CommonVariables.Instance.TPVKTLSettings.miroNorConnectionString);
        }

        /// <summary>
        /// A GET whose roof, SAP process, location and readPointId all come from the query string.
        /// Only the connection string and production flag come from settings.
        /// </summary>
        [HttpGet]
        public string PresaInPralnicaSAPBookingRequestAction(string roof, string SAPProcess, string SAPLocation, int readPointId)
        {
            return KTLBrezice.PresaInPralnicaSAPBookingRequestAction(roof, SAPProcess, SAPLocation, CommonVariables.Instance.ConnectionString, readPointId, CommonVariables.Instance.RunInProduction);
        }

        


    }
}
