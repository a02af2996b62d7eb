/*
 * Exposes the KTL line operations as ASP.NET Web API actions. Each action reads connection
 * strings, SAP credentials, the robot PLC address and the production flag from the shared
 * CommonVariables.Instance settings. It forwards them, with any request data, to a static
 * KTLBrezice or KTLPostGreSQLFunctions method and returns that method's string unchanged as the
 * response body. Only the paint and oven entry actions check their input here; the robot actions
 * pass roofList and readPointId straight through.
 */
using System.Collections.Generic;
using System.Web.Http;
using static TrackIS.Service.Service;

namespace TrackIS.Service.Communication
{
    using Connector.BRISALIO.KTL.Brezice.Domain;
    using Serilog.Events;
    using SharedMethods;
    using SharedMethods.Domain;
    using System.Net.Http.Formatting;
    using System.Web.Http.ValueProviders.Providers;
    using TrackIS.Connector.Jalrofen.BRISALIO;
    using TrackIS.Connector.BRISALIO.KTL.Alnoro;
    using TrackIS.Service.Administration;
    using TrackIS.Service.Administration.Service;
    using TrackIS.Service.CustomEventArgs;

    /// <summary>
    /// Settings are read from CommonVariables.Instance inside each action, so a change to that
    /// shared object applies to the next request handled.
    /// </summary>
    public class TPVKTLBreziceController : ApiController
    {

        /// <summary>
        /// By default Web API binds the complex roofList from the request body and the simple
        /// readPointId from the URI. This action and KTLRobotEntryAction pass the same seven
        /// arguments and differ only in which KTLBrezice method receives them.
        /// </summary>
        [HttpPost]
        public string KTLRobotBufferEntryAction(List<TagProperties> roofList, int readPointId)
        {
            var message = KTLBrezice.KTLRobotBufferEntryAction(roofList,
                                                                readPointId,
                                                                CommonVariables.Instance.TPVKTLSettings.sapUsername,
                                                                CommonVariables.Instance.TPVKTLSettings.sapPassword,
                                                                CommonVariables.Instance.TPVKTLSettings.RobotPLCIP,
                                                                CommonVariables.Instance.ConnectionString,
                                                                CommonVariables.Instance.RunInProduction);


            return message;
        }

        [HttpPost]
        public string KTLRobotEntryAction(List<TagProperties> roofList, int readPointId)
        {
            var message = KTLBrezice.KTLRobotEntryAction(roofList,
                                                         readPointId,
                                                         CommonVariables.Instance.TPVKTLSettings.sapUsername,
                                                         CommonVariables.Instance.TPVKTLSettings.sapPassword,
                                                         CommonVariables.Instance.TPVKTLSettings.RobotPLCIP,
                                                         CommonVariables.Instance.ConnectionString,
                                                         CommonVariables.Instance.RunInProduction);


            return message;
        }

        /// <summary>
        /// Takes no request data: the SAP credentials, robot PLC address, connection string and
        /// production flag all come from the settings.
        /// </summary>
        [HttpPost]
        public string KTLRobotFinishedCaldanLoadingAction()
        {
            var message = KTLBrezice.KTLRobotFinishedCaldanLoadingAction(CommonVariables.Instance.TPVKTLSettings.sapUsername,
                                                                         CommonVariables.Instance.TPVKTLSettings.sapPassword,
                                                                         CommonVariables.Instance.TPVKTLSettings.RobotPLCIP,
                                                                         CommonVariables.Instance.ConnectionString,
                                                                         CommonVariables.Instance.RunInProduction);


            return message;
        }

        /// <summary>
        /// Unlike the other robot actions, this one passes no SAP username, password or
        /// readPointId, only the roofs, robot PLC address, connection string and production flag.
        /// </summary>
        [HttpPost]
        public string KTLRobotFinishedCaldanUnloadingAction(List<TagProperties> roofList)
        {
            var message = KTLBrezice.KTLRobotFinishedCaldanUnloadingAction(roofList,
                                                                           CommonVariables.Instance.TPVKTLSettings.RobotPLCIP,
                                                                           CommonVariables.Instance.ConnectionString,
                                                                           CommonVariables.Instance.RunInProduction);


            return message;
        }


        /// <summary>
        /// Both the main connection string and miroNorConnectionString are handed on; the
        /// PostgreSQL test endpoints below use miroNorConnectionString as well.
        /// </summary>
        [HttpPost]
        public string KTLPaintProcessEntryAction(List<TagProperties> roofList)
        {
            // A null or empty list is rejected before KTLBrezice is called. A warning is logged
            // with the program version, and the same text is returned as a normal response, not as
            // an error status.
            if (roofList == null || roofList.Count == 0)
            {
                var message = $"At least one roof input is neccessary for KTL Paint Process";
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), message, CommonVariables.Instance.ProgramVersion, LogEventLevel.Warning, null);
                return message;
            }
            else
            {
                var message = KTLBrezice.KTLPaintProcessEntryAction(roofList,
                                                                    CommonVariables.Instance.ConnectionString,
                                                                    CommonVariables.Instance.TPVKTLSettings.miroNorConnectionString,
                                                                    CommonVariables.Instance.RunInProduction);

                return message;
            }
        }

        /// <summary>
        /// Mirrors KTLPaintProcessEntryAction, with the same empty-input guard, but forwards to
        /// KTLOvenProcessEntryAction.
        /// </summary>
        [HttpPost]
        public string KTLOvenProcessEntryAction(List<TagProperties> roofList)
        {
            if (roofList == null || roofList.Count == 0)
            {
                var message = $"At least one roof input is neccessary for KTL Oven Process";
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), message, CommonVariables.Instance.ProgramVersion, LogEventLevel.Warning, null);
                return message;
            }
            else
            {
                var message = KTLBrezice.KTLOvenProcessEntryAction(roofList,
                                                                   CommonVariables.Instance.ConnectionString,
                                                                   CommonVariables.Instance.TPVKTLSettings.miroNorConnectionString,
                                                                   CommonVariables.Instance.RunInProduction);

                return message;
            }
        }

        /// <summary>
        /// Diagnostic GET endpoint that returns whatever text the connection test yields for
        /// miroNorConnectionString.
        /// </summary>
        [HttpGet]
        public string TestPostGreSQLConnection()
        {
            string message = KTLPostGreSQLFunctions.TestPostGreSQLConnection(CommonVariables.Instance.TPVKTLSettings.miroNorConnectionString);
            return message;
        }


        /// <summary>
        /// Diagnostic GET endpoint that hands only the robot PLC address to KTLBrezice and returns
        /// its status string.
        /// </summary>
        [HttpGet]
        public string TestWriteStatusFromEnumerator()
        {
            var status = KTLBrezice.TestWriteStatusFromEnumerator(CommonVariables.Instance.TPVKTLSettings.RobotPLCIP);
            return status;
        }

        /// <summary>
        /// topN is passed on unchecked, so zero or negative values reach GetLatestPostGreSQLInserts
        /// as given.
        /// </summary>
        [HttpGet]
        public string GetLatestPostGreSQLInserts(int topN)
        {
            string message = KTLPostGreSQLFunctions.GetLatestPostGreSQLInserts(CommonVariables.Instance.TPVKTLSettings.miroNorConnectionString, topN);
            return message;
        }

    }
    


}
