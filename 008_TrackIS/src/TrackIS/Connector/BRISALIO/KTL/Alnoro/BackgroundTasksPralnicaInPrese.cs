/*
 * Runs a long-lived loop that works through pending SAP booking requests for the washing and press
 * stations. Each pass takes the instance semaphore and loads the unprocessed requests from SQL.
 * For each request it picks a SAPCommunication call by its process code, writes the returned
 * result number and text back with UpdateSAPBookingRequestStatus, and logs the outcome. Settings
 * and the SAP client are created once, before the loop, and every pass reuses them. The semaphore
 * is held for the whole batch and the 5 second pause after it, so two runs of this worker on the
 * same instance cannot work through a batch at the same time.
 */
using TrackIS.Connector.Process.BRISALIO.Net;
using TrackIS.Connector.Jalrofen.BRISALIO;
using TrackIS.Connector.Jalrofen.BRISALIO.Net;
using TrackIS.Connector.BRISALIO.Pralnica.In.Prese.Net;
using TrackIS.SharedMethods;
using TrackIS.SharedMethods.Domain;
using TrackIS.SharedMethods.Domain.Attributes;
using TrackIS.SharedMethods.Domain.SAP;

namespace TrackIS.Connector.BRISALIO.KTL.Alnoro;
public class BackgroundTasksPralnicaInPrese
{
    /// <summary>
    /// Holds one permit at a time, with a maximum of one, so a pass runs only while it holds that
    /// permit. Because the field belongs to the instance, separate instances do not share it.
    /// </summary>
    private SemaphoreSlim semaphore = new(1, 1);

    [PollingMethodAttribute("Thread za izvajanje SAP API poizvedb pralnice in preš v BRISALIO brezina")]
    private async Task SAPBookingRequestWorkerForWashingAndPress(CancellationToken token)
    {
        // The credentials, connection string and production flag are read into locals once, so
        // changes to CommonVariables after the worker starts are not picked up until it is started
        // again.
        UserAndPass sapUserPass = new()
        {
            username = CommonVariables.Instance.SAPSettings.sapUsername,
            password = CommonVariables.Instance.SAPSettings.sapPassword,
        };
        string connectionString = CommonVariables.Instance.ConnectionString;
        bool runInProduction = CommonVariables.Instance.RunInProduction;
        // A single SAP client is built here and reused for every request in every pass.
        SAPCommunication sapc = new SAPCommunication(sapUserPass.username, sapUserPass.password, runInProduction);
        // The token is checked only here, at the top of each pass. A cancellation that arrives
        // during a batch or during the pause takes effect when the next check runs, unless a
        // cancelled task throws first.
        while (!token.IsCancellationRequested)
        {
            // This flag is reset on every pass so that the finally block releases only a permit
            // taken in this pass. Releasing a SemaphoreSlim already at its maximum count of 1
            // would throw SemaphoreFullException.
            bool semaphoreEntered = false;
            try
            {
                try
                {
                    // Waits up to 5 seconds for the permit, and no token is passed. When the wait
                    // times out, the pass does nothing and the loop tries again at once.
                    semaphoreEntered = await semaphore.WaitAsync(TimeSpan.FromSeconds(5));
                    if (semaphoreEntered)
                    {
                        LinkedList<SAPBookingRequest> unprocessedSAPBookingRequests = PralnicaInPreseSQLFunctions.getAllUnprocessedSAPRequests(connectionString, runInProduction);
                        if (unprocessedSAPBookingRequests.Count > 0)
                        {
                            // The catch blocks sit outside this loop. If one request throws, the
                            // requests after it in the list are not attempted in this pass.
                            foreach (SAPBookingRequest sapBookingRequest in unprocessedSAPBookingRequests)
                            {
                                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Izvajam SAP proces: {sapBookingRequest.process}  Vrednosti class-a (SAPBookingRequest): {SAPBookingRequest.ConcatFields(sapBookingRequest)}", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Information, null);
                                // Every case matches the same type, so the when guards decide the
                                // branch. They are tested in order and the first match wins, which
                                // works like an if/else chain on process.
                                switch (sapBookingRequest)
                                {
                                    case SAPBookingRequest rfcRequest when rfcRequest.process == SAPConstants.processPressInputActivate:
                                        {
                                            // Activating press input sends the roof, workcenter
                                            // and process. The result fields are nested under
                                            // response.Response, unlike the output and move
                                            // responses further down.
                                            StackerInputData.PRCSS_SF_05_01Response1 response = await sapc.RunStackerInProcess(sapBookingRequest.roof, sapBookingRequest.workcenter, sapBookingRequest.process);
                                            PralnicaInPreseSQLFunctions.UpdateSAPBookingRequestStatus(sapBookingRequest, response.Response.ResultNum, response.Response.ResultStr, connectionString, runInProduction);
                                            SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Rezultat SAP akcije: STR: {response.Response.ResultStr} NUM: {response.Response.ResultNum}", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Information, null);
                                        }
                                        break;
                                    case SAPBookingRequest rfcRequest when rfcRequest.process == SAPConstants.processPressInputDeActivate:
                                        {
                                            // Deactivation sends the amount as an int. When
                                            // SafeDecimalToInt yields no value, nothing is sent to
                                            // SAP and the request status is not updated here; only
                                            // an error is logged.
                                            var conversionToInteger = SharedFunctions.SafeDecimalToInt(sapBookingRequest.amount);
                                            if (conversionToInteger.HasValue)
                                            {
                                                // HasValue was checked just above, so
                                                // GetValueOrDefault returns the converted amount and
                                                // never the default.
                                                int safeAmount = conversionToInteger.GetValueOrDefault();
                                                StackerInputData.PRCSS_SF_05_01Response1 response = await sapc.RunStackerConsProcess(sapBookingRequest.roof, sapBookingRequest.ident, safeAmount, sapBookingRequest.humnumberin, sapBookingRequest.process);
                                                PralnicaInPreseSQLFunctions.UpdateSAPBookingRequestStatus(sapBookingRequest, response.Response.ResultNum, response.Response.ResultStr, connectionString, runInProduction);
                                                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Rezultat SAP akcije: STR: {response.Response.ResultStr} NUM: {response.Response.ResultNum}", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Information, null);
                                            }
                                            else
                                            {
                                                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Neveljavna količina za SAPBookingRequest: {sapBookingRequest.id} - količina je null ({rfcRequest.process})", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error, null);
                                            }
                                        }
                                        break;
                                    case SAPBookingRequest rfcRequest when rfcRequest.process == SAPConstants.processPressOutput:
                                        {
                                            var conversionToInteger = SharedFunctions.SafeDecimalToInt(sapBookingRequest.amount);
                                            if (conversionToInteger.HasValue)
                                            {
                                                int safeAmount = conversionToInteger.GetValueOrDefault();
                                                // Press output also needs an int amount, plus the
                                                // target micro-location and workcenter. Its response
                                                // is a flat POCO whose result fields are EResultNum
                                                // and EResultStr.
                                                HUMOUTResponsePOCO response = await sapc.RunPressOutputProcess(sapBookingRequest.roof, sapBookingRequest.ident, sapBookingRequest.microlocationTo, safeAmount, sapBookingRequest.workcenter, sapBookingRequest.process);
                                                PralnicaInPreseSQLFunctions.UpdateSAPBookingRequestStatus(sapBookingRequest, response.EResultNum, response.EResultStr, connectionString, runInProduction);
                                                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Rezultat SAP akcije: STR: {response.EResultStr} NUM: {response.EResultNum}", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Information, null);
                                            }
                                            else
                                            {
                                                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Neveljavna količina za SAPBookingRequest: {sapBookingRequest.id} - količina je null ({rfcRequest.process})", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error, null);
                                            }
                                        }
                                        break;
                                    case SAPBookingRequest rfcRequest when rfcRequest.process == SAPConstants.processWashMOVE:
                                        {
                                            // The move process sends the roof, the process code
                                            // and the target micro-location, and reads
                                            // E_RESULT_NUM and E_RESULT_STR from the response.
                                            SAPMoveResponse sapProcessResult = await sapc.RunSAPMoveProcess(sapBookingRequest.roof, sapBookingRequest.process, sapBookingRequest.microlocationTo);
                                            PralnicaInPreseSQLFunctions.UpdateSAPBookingRequestStatus(sapBookingRequest, sapProcessResult.E_RESULT_NUM, sapProcessResult.E_RESULT_STR, connectionString, runInProduction);
                                            SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Rezultat SAP akcije: STR: {sapProcessResult.E_RESULT_STR} NUM: {sapProcessResult.E_RESULT_NUM}", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Information, null);
                                        }
                                        break;
                                    // PRANJE
                                    case SAPBookingRequest rfcRequest when rfcRequest.process == SAPConstants.processWashPranjeIn01:
                                        {
                                            // The constant is passed rather than
                                            // sapBookingRequest.process. The guard above has
                                            // already made the two equal, so SAP receives the same
                                            // value either way.
                                            SAPMoveResponse sapProcessResult = await sapc.RunSAPWashProcess(sapBookingRequest.roof, SAPConstants.processWashPranjeIn01);
                                            PralnicaInPreseSQLFunctions.UpdateSAPBookingRequestStatus(sapBookingRequest, sapProcessResult.E_RESULT_NUM, sapProcessResult.E_RESULT_STR, connectionString, runInProduction);
                                            SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Rezultat SAP akcije: STR: {sapProcessResult.E_RESULT_STR} NUM: {sapProcessResult.E_RESULT_NUM}", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Information, null);
                                        }
                                        break;
                                    case SAPBookingRequest rfcRequest when rfcRequest.process == SAPConstants.processWashPranjeOut01:
                                        {
                                            SAPMoveResponse sapProcessResult = await sapc.RunSAPWashProcess(sapBookingRequest.roof, SAPConstants.processWashPranjeOut01);
                                            PralnicaInPreseSQLFunctions.UpdateSAPBookingRequestStatus(sapBookingRequest, sapProcessResult.E_RESULT_NUM, sapProcessResult.E_RESULT_STR, connectionString, runInProduction);
                                            SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Rezultat SAP akcije: STR: {sapProcessResult.E_RESULT_STR} NUM: {sapProcessResult.E_RESULT_NUM}", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Information, null);
                                        }
                                        break;

                                    // A process code that matches no case is logged as an error.
                                    // No SAP call is made and UpdateSAPBookingRequestStatus is not
                                    // called for that request.
                                    default:
                                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Neznan proces: {sapBookingRequest.process} za roof: {sapBookingRequest.roof}", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error, null);
                                        break;

                                }
                            }
                        }
                        // Empties the list of requests that this pass loaded, before the pause.
                        unprocessedSAPBookingRequests.Clear();
                        // The pause runs while the permit is still held and takes no token, so
                        // every pass that finds the permit free lasts at least about 5 seconds.
                        await Task.Delay(5000); // 5s
                    }
                }
                catch (TaskCanceledException)
                {
                    // Leaves the while loop when a cancelled task throws. The finally block below
                    // still runs on this break and returns the permit if it was taken.
                    break;
                }
                catch (Exception ex)
                {
                    // Any other failure is logged with its message and stack trace, and the loop
                    // continues. Unlike a normal pass, this path skips the 5 second pause, because
                    // the exception jumps past it.
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:{ex.Message} STACK TRACE:{ex.StackTrace} ( SAPBookingRequestWorkerForWashingAndPress )", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error, null);
                }
            }
            finally
            {
                // This runs on every way out of the try, whether normal, break or caught
                // exception, so a permit taken in this pass is always returned.
                if (semaphoreEntered)
                {
                    semaphore.Release();
                }
            }
        }
    }
}
