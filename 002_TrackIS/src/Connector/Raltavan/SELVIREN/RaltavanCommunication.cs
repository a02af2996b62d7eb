/*
 * Calls two HTTP JSON endpoints and turns every outcome into a response object rather than an
 * exception. Each public method reads its endpoint URL from this assembly's own .config file,
 * posts a small JSON object built from a string dictionary, requires status 200, and deserializes
 * the body into PairingResponse or PalletePresentResponse. Any error is rethrown with a context
 * message, caught by the method's outer handler, logged through SharedFunctions.LogEvent and
 * returned as the response's ResultMessage. The two methods share no state, so they can be called
 * in any order.
 */
using System;
using System.Collections.Generic;
using TrackIS.Connector.Raltavan.SELVIREN.Domain;
using System.Configuration;
using System.Reflection;
using System.Net.Http;
using System.Text.Json;
using System.Text;
using System.Net;
using System.Threading.Tasks;
using TrackIS.SharedMethods;

namespace TrackIS.Connector.Raltavan.SELVIREN
{
    public class RaltavanCommunication
    {
        private class PairingMessages
        {
            public const string OK = "OK";
            public const string MissingParameterRFID = "MissingParameter-rfid";
            public const string MissingParameterWorkplaceCode = "MissingParameter-workplaceCode";
            public const string MissingParameterQuantity = "MissingParameter-quantity";
            public const string NoWorkOrderOnWorkplace = "NoWorkOrderOnWorkplace";
        }

        /// <summary>
        /// Posts rfid, workplaceCode and quantity to the pairing endpoint. Errors inside the try
        /// never fault the task. On failure the task resolves to a PairingResponse with a null
        /// WorkOrderCode and ResultMessage set to the logged error text, so callers inspect
        /// ResultMessage instead of catching.
        /// </summary>
        public async Task<PairingResponse> PairRfidWithWorkOrder(string rfid, string workPlace, string quantity)
        {
            // Declared outside the try so the error message can name it; if reading the setting
            // fails, the logged text shows ENDPOINT:undefined.
            string endpoint = "undefined";
            try
            {
                using (HttpClient client = new HttpClient())
                {

                    // Opens the configuration file tied to this assembly's own file path, so the
                    // endpoint setting is read from the library's .dll.config.
                    System.Configuration.Configuration config = System.Configuration.ConfigurationManager.OpenExeConfiguration(Assembly.GetExecutingAssembly().Location);
                    endpoint = config.AppSettings.Settings["PairRfidWithWorkOrder_Endpoint"].Value;
                    // A setting that exists but is blank is reported here with its key name; this
                    // throw reaches the outer catch like every other error.
                    if (string.IsNullOrEmpty(endpoint))
                    {
                        throw new Exception(String.Format("(PairRfidWithWorkOrder) Nastavitev za endpoint PairRfidWithWorkOrder_Endpoint ne obstaja v TrackIS.Connector.Raltavan.SELVIREN.dll.config"));
                    }

                    Dictionary<string, string> data = new Dictionary<string, string>();
                    data.Add("rfid", rfid);
                    data.Add("workplaceCode", workPlace);
                    // A null or empty quantity is sent as "0". For rfid "A1", workplace "W3" and
                    // quantity "", the body holds rfid "A1", workplaceCode "W3" and quantity "0".
                    // A null rfid or workplace is sent as JSON null.
                    data.Add("quantity", string.IsNullOrEmpty(quantity) ? "0" : quantity);
                    string json = JsonSerializer.Serialize(data);

                    StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                    string responseContent = "{}";

                    HttpResponseMessage response;

                    try
                    {
                        response = await client.PostAsync(endpoint, content);
                        responseContent = await response.Content.ReadAsStringAsync();
                    }
                    catch (Exception ex)
                    {
                        //napaka pri izvajanju lkienta	
                        throw new Exception(String.Format("(PairRfidWithWorkOrder) Klic web service-a ni uspel! Napaka: {0}; InnerException: {1}", ex.Message, ex.InnerException?.Message));
                    }
                    // Only exactly 200 counts as success; other 2xx codes such as 201 or 204 are
                    // treated as failures too.
                    if (response.StatusCode != System.Net.HttpStatusCode.OK)
                    {
                        throw new Exception(String.Format("(PairRfidWithWorkOrder) Web Service HTTP response is NOT 200 (OK), but is {0}", response.StatusCode));
                    }
                    try
                    {
                        // System.Text.Json matches property names case-sensitively by default, so
                        // the body must use WorkOrderCode and ResultMessage exactly. Unmatched
                        // keys leave those properties null, and a literal null body returns null.
                        PairingResponse returnValue = JsonSerializer.Deserialize<PairingResponse>(responseContent);
                        return returnValue;
                    }
                    catch (Exception ExNapaka)
                    {
                        throw new Exception(String.Format("(PairRfidWithWorkOrder)Deserializacija rezultata ni uspela! Napaka: {0}; Vsebina odgovora strežnika: {1}; {2}", ExNapaka.Message, response.Content.ToString(), response));
                    }

                }


            }

            catch (Exception ex)
            {
                //napaka pri izvajanju lkienta
                string errorMessage = String.Format("TrackIS.Connector.Raltavan.SELVIREN:  {0} v metodi {1}; ENDPOINT:{2}", ex.Message, SharedFunctions.GetCurrentMethod(), endpoint);
                SharedFunctions.LogEvent(errorMessage, ex, CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
                // The returned ResultMessage always begins with the
                // TrackIS.Connector.Raltavan.SELVIREN prefix, which sets it apart from short codes
                // such as OK.
                return new PairingResponse() { ResultMessage = errorMessage };
            }

        }


        private class NotifyPalletePresentAtGateMessages
        {
            public const string OK = "OK";
            public const string MissingParameterRFID = "MissingParameter-rfid";
            public const string RfidNotLinked = "RfidNotLinked";
        }

        /// <summary>
        /// Follows the same flow as PairRfidWithWorkOrder, but reads
        /// NotifyPalletePresentAtGate_Endpoint, sends only rfid and returns a
        /// PalletePresentResponse. Failures likewise come back as ResultMessage text.
        /// </summary>
        public async Task<PalletePresentResponse> NotifyPalletePresentAtGate(string rfid)
        {
            string endpoint = "undefined";
            try
            {
                using (HttpClient client = new HttpClient())
                {

                    System.Configuration.Configuration config = System.Configuration.ConfigurationManager.OpenExeConfiguration(Assembly.GetExecutingAssembly().Location);
                    endpoint = config.AppSettings.Settings["NotifyPalletePresentAtGate_Endpoint"].Value;
                    if (string.IsNullOrEmpty(endpoint))
                    {
                        throw new Exception(String.Format("(NotifyPalletePresentAtGate) Nastavitev za endpoint NotifyPalletePresentAtGate_Endpoint ne obstaja v TrackIS.Connector.Raltavan.SELVIREN.dll.config"));
                    }

                    Dictionary<string, string> data = new Dictionary<string, string>();
                    data.Add("rfid", rfid);
                    string json = JsonSerializer.Serialize(data);
                    StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

                    string responseContent = "{}";
                    HttpResponseMessage response;
                    try
                    {
                        response = await client.PostAsync(endpoint, content);
                        responseContent = await response.Content.ReadAsStringAsync();
                    }
                    catch (Exception ex)
                    {
                        //napaka pri izvajanju lkienta	
                        throw new Exception(String.Format("(NotifyPalletePresentAtGate) Klic web service-a ni uspel! Napaka: {0} InnerException: {1}", ex.Message, ex.InnerException?.Message));
                    }
                    if (response.StatusCode != System.Net.HttpStatusCode.OK)
                    {
                        throw new Exception(String.Format("(NotifyPalletePresentAtGate) Web Service HTTP response is NOT 200 (OK), but is {0}", response.StatusCode));
                    }
                    try
                    {
                        // Keys are matched case-sensitively, so only a ResultMessage key fills the
                        // result; a literal null body gives a null return.
                        PalletePresentResponse returnValue = JsonSerializer.Deserialize<PalletePresentResponse>(responseContent);
                        return returnValue;
                    }
                    catch (Exception ExNapaka)
                    {
                        throw new Exception(String.Format("(NotifyPalletePresentAtGate) Deserializacija rezultata ni uspela! Napaka: {0} Vsebina odgovora strežnika: {1}; {2}", ExNapaka.Message, responseContent, response));
                    }
                }
            }

            catch (Exception ex)
            {
                //napaka pri izvajanju lkienta
                string errorMessage = String.Format("TrackIS.Connector.Raltavan.SELVIREN:  {0} v metodi {1}; ENDPOINT:{2}", ex.Message, SharedFunctions.GetCurrentMethod(), endpoint);
                SharedFunctions.LogEvent(errorMessage, ex, CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
                return new PalletePresentResponse() { ResultMessage = errorMessage };
            }
        }
    }
}
