/*
 * Forwards roof-related SAP operations to the Jalrofen BRISALIO connector: HUM container lookups,
 * moves, washes, press output and stacker input or consumption. Every action builds a new
 * SAPCommunication from the SAP user, password and production flag given in that request's query
 * string, so requests share no connection state. The first five actions await the connector task.
 * The two stacker actions wait on the task's Result and return synchronously.
 */
using Microsoft.AspNetCore.Mvc;
using System;
using System.Linq;
using System.Threading.Tasks;
using TrackIS.Connector.Jalrofen.BRISALIO;
using TrackIS.SharedMethods.Domain.SAP;
using TrackIS.Connector.Jalrofen.BRISALIO.Net;
using TrackIS.Service.Net.Communication;


namespace TrackIS.Service.Communication
{
    //This attribute will enable you to navigate from a HTTP request to this controller and its associate code functions
    [Route("TrackIS_Service/[controller]/[action]")]

    //This attribute will prevent you from accessing this through swagger interface but only through an Http request
    [HideInSwagger]
    public class JalrofenSAPController : ControllerBase
    {
        /// <summary>
        /// Looks up a single roof through GetRoofInfo and returns the ZTPV_KTL_1280 structure the
        /// connector produces.
        /// </summary>
        [HttpGet]
        public async Task<ZTPV_KTL_1280> GetHUMContainer(string roof, bool runInProduction, string SAPUser, string SAPPass)
        {
            SAPCommunication sapcomm = new SAPCommunication(SAPUser, SAPPass, runInProduction);
            return await sapcomm.GetRoofInfo(roof);
        }
        /// <summary>
        /// Takes the same inputs as GetHUMContainer but calls GetRoofMultiInfo, which returns a
        /// MultiHUMReponsePOCO.
        /// </summary>
        [HttpGet]
        public async Task<MultiHUMReponsePOCO> GetHUMMultiContainer(string roof, bool runInProduction, string SAPUser, string SAPPass)
        {
            SAPCommunication sapcomm = new SAPCommunication(SAPUser, SAPPass, runInProduction);
            return await sapcomm.GetRoofMultiInfo(roof);
        }

        /// <summary>
        /// When the query leaves out moveToLoc, an empty string is sent to RunSAPMoveProcess.
        /// </summary>
        [HttpGet]
        public async Task<SAPMoveResponse> GetHUMMove(string roof, string process, bool runInProduction, string SAPUser, string SAPPass, string moveToLoc = "")
        {
            SAPCommunication sapcomm = new SAPCommunication(SAPUser, SAPPass, runInProduction);
            return await sapcomm.RunSAPMoveProcess(roof, process, moveToLoc);
        }

        [HttpGet]
        public async Task<SAPMoveResponse> GetHUMWash(string roof, string process, bool runInProduction, string SAPUser, string SAPPass)
        {
            SAPCommunication sapcomm = new SAPCommunication(SAPUser, SAPPass, runInProduction);
            return await sapcomm.RunSAPWashProcess(roof, process);
        }

        /// <summary>
        /// Every press output detail comes from the query string, including ident, bin, quantity,
        /// workcenter and processType. A missing quantity binds as 0 and is still forwarded to
        /// RunPressOutputProcess.
        /// </summary>
        [HttpGet]
        public async Task<HUMOUTResponsePOCO> GetHUMOut(string roof, string ident, string bin, int quantity, string workcenter, string processType, bool runInProduction, string SAPUser, string SAPPass)
        {
            SAPCommunication sapcomm = new SAPCommunication(SAPUser, SAPPass, runInProduction);
            return await sapcomm.RunPressOutputProcess(roof, ident, bin, quantity, workcenter, processType);
        }

        /// <summary>
        /// Reading .Result holds the request thread until SAP answers. If the connector fails, the
        /// error arrives wrapped in an AggregateException rather than as the original exception.
        /// </summary>
        [HttpGet]
        public TrackIS.Connector.Jalrofen.BRISALIO.Net.StackerInputData.PRCSS_SF_05_01Response1 GetStackerInProcess(string roof, string workcenter,
        bool runInProduction, string processType, string SAPUser, string SAPPass)
        {
            SAPCommunication sapcomm = new SAPCommunication(SAPUser, SAPPass, runInProduction);
            return sapcomm.RunStackerInProcess(roof, workcenter, processType).Result;
        }

        /// <summary>
        /// Blocks on Result in the same way as GetStackerInProcess. It forwards the incoming HUM
        /// number and the amount to RunStackerConsProcess.
        /// </summary>
        [HttpGet]
        public TrackIS.Connector.Jalrofen.BRISALIO.Net.StackerInputData.PRCSS_SF_05_01Response1 GetStackerConsProcess(string roof, string ident, int amount,
        string humnumberin, string processType, bool runInProduction, string SAPUser, string SAPPass)
        {
            SAPCommunication sapcomm = new SAPCommunication(SAPUser, SAPPass, runInProduction);
            return sapcomm.RunStackerConsProcess(roof, ident, amount, humnumberin, processType).Result;
        }
    }
}
