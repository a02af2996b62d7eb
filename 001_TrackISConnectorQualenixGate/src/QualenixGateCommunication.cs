/*
 * Compares RFID tag reads from a gate with the handling units (HUs) expected to pass it, then
 * posts the result to a monitoring endpoint. CheckGateHu wraps each HU in a check object and runs
 * every tag through the shared result, which marks matched items and gathers tags that belong to
 * no HU. SendApiCallsAsync then sends that result as JSON to an IP, but only if the IP is still in
 * the shared dictionary of active REST connections. When the send keeps failing, the IP is removed
 * from that dictionary, so later calls for it only log a warning.
 */
using System.Collections.Concurrent;
using System.Text;
using System.Text.Json;
using TrackIS.SharedMethods;

namespace TrackIS.Connector.Qualenix.Gate
{
    public class QualenixGateCommunication
    {
        /// <summary>
        /// Each HU is copied into a fresh check object with every item unread, so the outcome
        /// depends only on the tags passed in; tags are applied in list order, and an unmatched EPC
        /// seen twice is listed twice.
        /// </summary>
        public static QualenixGateHUCheckResult CheckGateHu(List<TAGAnalyseResult> AnalasysResult, List<QualenixGateHU> HUData) {
            var HUCheckList = new List<QualenixGateHUCheck>();
            HUData.ForEach(hu => HUCheckList.Add(new QualenixGateHUCheck(hu)));
            QualenixGateHUCheckResult checkResult = new QualenixGateHUCheckResult(HUCheckList);

            AnalasysResult.ForEach(tag => { checkResult.CheckTag(tag); });

            var jsonString = JsonSerializer.Serialize(checkResult);

            return checkResult;
        }

        /// <summary>
        /// An IP missing from the dictionary gets no call at all. Up to three attempts are made;
        /// for example, if attempts 1 and 2 fail and attempt 3 succeeds, the log reports success on
        /// attempt 3.
        /// </summary>
        public static async Task SendApiCallsAsync(string ip, QualenixGateHUCheckResult checkResult, ConcurrentDictionary<string, int> trackISMonitorActiveRESTConnections)
        {

            if (trackISMonitorActiveRESTConnections.TryGetValue(ip, out int readPoint))
            {
                bool success = false;
                int retries = 0;

                while (retries < 3 && !success)
                {
                    try
                    {
                        // A new client with a 5-second timeout is made per attempt; a timeout or
                        // connection error lands in the catch block and counts as a failed
                        // attempt.
                        using (HttpClient client = new HttpClient())
                        {
                            client.Timeout = TimeSpan.FromSeconds(5);

                            string requestUri = $"http://{ip}:8080/api/QualenixHUData";
                            string jsonContent = JsonSerializer.Serialize(checkResult);
                            StringContent content = new StringContent(jsonContent, Encoding.UTF8, "application/json");

                            HttpResponseMessage response = await client.PostAsync(requestUri, content);

                            if (response.IsSuccessStatusCode)
                            {
                                success = true; // Mark as success if the call works
                                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"API call to IP {ip} succeeded on attempt {retries + 1}.", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Information);
                            }
                            else
                            {
                                // The counter rises only on failure, so it equals the number of
                                // failed attempts; the 1-second wait also runs after the third
                                // failure, before giving up.
                                retries++;
                                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"API call to IP {ip} failed with status code {response.StatusCode} on attempt {retries}. Retrying...", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Warning);
                                await Task.Delay(1000); // Wait 1 second before retrying
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        retries++;
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Exception during API call to IP {ip} on attempt {retries}: {ex.Message}. Retrying...", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
                        await Task.Delay(1000); // Wait 1 second before retrying
                    }
                }

                // Three failed attempts remove the IP, so other code reading the dictionary stops
                // treating it as active.
                if (!success)
                {
                    trackISMonitorActiveRESTConnections.TryRemove(ip, out int _); // Remove the IP from the connections
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Failed to contact IP {ip} after {retries} attempts. IP has been removed from the connections dictionary.", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
                }
            }
            else
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"IP {ip} not found in the connections dictionary.", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Warning);
            }
        }
    }
}
