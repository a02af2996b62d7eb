using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using TrackIS.Connector.Raltavan.SELVIREN;
using TrackIS.Connector.Raltavan.SELVIREN.Domain;
using TrackIS.DataModel;
using TrackIS.Service.Domain;
using TrackIS.Service.Net.Communication;

namespace TrackIS.Service.Communication
{
    //This attribute will enable you to navigate from a HTTP request to this controller and its associate code functions
    [Route("TrackIS_Service/[controller]/[action]")]
    
    //This attribute will prevent you from accessing this through swagger interface but only through an Http request
    [HideInSwagger]
    public class RaltavanSELVIRENController : ControllerBase
    {
       
        // This method must be an HttPost because it accepts objects as input parameters

        [HttpPost]
        public PairingResponse PairRfidWithWorkOrder([FromBody] PairingRequest pairingRequest)
        {
            // torPairingResponse is a task. Each .Result waits on it, and once it has completed
            // the same result object is reused.
            RaltavanCommunication raltavanCommunication = new RaltavanCommunication();
            var torPairingResponse = raltavanCommunication.PairRfidWithWorkOrder(
                pairingRequest.rfid,
                pairingRequest.workplace,
                pairingRequest.quantity
            );

            // The arguments are evaluated before the call, so if the pairing task failed, .Result
            // throws here and nothing is stored. On success the whole response is kept as JSON.
            SQLFunctions.LinkDataToRFID(
                pairingRequest.rfid,
                pairingRequest.workplace,
                torPairingResponse.Result.WorkOrderCode,
                JsonConvert.SerializeObject(torPairingResponse.Result)
            );

            return torPairingResponse.Result;
        }

        [HttpPost]
        public PalletePresentResponse NotifyPalletePresentAtGate([FromBody] RfidDataRequest data)
        {
            RaltavanCommunication raltavanCommunication = new RaltavanCommunication();
            var torPalletePresentResponse = raltavanCommunication.NotifyPalletePresentAtGate(data.rfid);
            return torPalletePresentResponse.Result;
        }


        /// <summary>
        /// One page of link rows plus the totals needed for paging.
        /// </summary>
        public class DataObject
        {
            public List<rfid_to_data> items { get; set; }
            public int totalPages { get; set; } = 0;
            public int totalItems { get; set; } = 0;
        }

        /// <summary>
        /// page is zero-based. For example, page 2 with 25 records skips the first 50 rows.
        /// </summary>
        [HttpGet]
        public DataObject GetRFIDLinkData(int page, int numberOfRecords)
        {
            var rfid_to_data_list = SQLFunctions.GetLinkData(
                page * numberOfRecords,
                numberOfRecords
            );
            int totalItems = SQLFunctions.GetLinkDataCount();
            // Ceiling division: 51 items at 25 per page gives (51 + 24) / 25 = 3 pages. A
            // numberOfRecords of 0 throws DivideByZeroException.
            int totalPages = (totalItems + numberOfRecords - 1) / numberOfRecords;

            return new DataObject
            {
                items = rfid_to_data_list,
                totalItems = totalItems,
                totalPages = totalPages
            };
        }
    }
}
