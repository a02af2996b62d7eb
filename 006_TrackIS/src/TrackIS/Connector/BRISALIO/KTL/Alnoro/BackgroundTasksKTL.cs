/*
 * Two polling loops run until their cancellation token is set or a TaskCanceledException is
 * caught: one writes a heartbeat word to the robot PLC, the other drains pending SAP booking
 * requests from SQL. The watchdog loop writes once a second and stops logging after repeated write
 * failures until a write succeeds again. The SAP loop takes the shared semaphore, reads all
 * unprocessed requests, sends each to SAP one at a time, stores each result, then pauses five
 * seconds. Other exceptions in either loop are logged and the loop continues.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Serilog.Events;
using TrackIS.Connector.Jalrofen.BRISALIO;
using TrackIS.Connector.Jalrofen.BRISALIO.Net;
using TrackIS.SharedMethods.Domain;
using TrackIS.SharedMethods.Domain.Attributes;
using TrackIS.SharedMethods.Domain.SAP;
using TrackIS.SharedMethods.Domain.Siemens;

namespace TrackIS.Connector.BRISALIO.KTL.Alnoro
{
    public class BackgroundTasksKTL
    {
        /// <summary>
        /// The count starts and caps at one, so only one holder at a time; when the SAP loop's
        /// five-second wait times out, that pass is skipped and the loop tries again at once.
        /// </summary>
        SemaphoreSlim semaphore = new SemaphoreSlim(1, 1); // Allow only 1 concurrent entry

        //ROBOT WATCHDOG komunikacija
        [PollingMethodAttribute("Thread za WatchDog funkcije na KTL Brezina")]
        private async Task RobotWatchDogThread(System.Threading.CancellationToken token)
        {
            // The IP is read once before the loop, so later setting changes are not seen; when it
            // is empty the loop only sleeps.
            string robotSiemensPLCIP = SharedMethods.CommonVariables.Instance.TPVKTLSettings.RobotPLCIP;
            int errorCount = 0;
            while (!token.IsCancellationRequested)
            {
                try
                {
                    if (!string.IsNullOrEmpty(robotSiemensPLCIP))
                    {

                        LinkedList<SiemensWriteRequestStructure> writeRequest = new LinkedList<SiemensWriteRequestStructure>();
                        // The same word value 1 goes to DB12.DBW90 on every pass.
                        writeRequest.AddLast(new SiemensWriteRequestStructure { varType = S7.Net.VarType.Word, address = "DB12.DBW90", value = "1" });

                        // A non-empty returned string is treated as the error text, and an empty
                        // one as success.
                        string resultSiemens = SiemensFunctions.WriteToPLC(S7.Net.CpuType.S71500, robotSiemensPLCIP, 0, 1, writeRequest);
                        if (!string.IsNullOrEmpty(resultSiemens))
                        {
                            // Worked case: failures one to five throw and are logged, leaving
                            // errorCount at 5; the sixth logs this warning once and raises it to
                            // 6, after which failures pass silently until a success resets it to
                            // 0.
                            if (errorCount == 5) { errorCount++;  SharedMethods.SharedFunctions.LogEvent(SharedMethods.SharedFunctions.GetCurrentMethod(), string.Format("Stopped flooding LOG with watchdog errors after 5 occurances!"), SharedMethods.CommonVariables.Instance.ProgramVersion, LogEventLevel.Warning); }

                            // A thrown failure skips the one-second delay below, so the next write
                            // attempt follows straight away.
                            if (errorCount < 5) { errorCount++; throw new Exception(resultSiemens); }
                        }
                        else
                        {
                            errorCount = 0;
                        }
                    }
                    // The delay paces the heartbeat, and it also runs after a silent failure or
                    // when no IP is set.
                    await Task.Delay(1000);
                }
                catch (TaskCanceledException taskCancel)
                {
                    break;
                }
                catch (Exception exNapaka)
                {
                    SharedMethods.SharedFunctions.LogEvent(SharedMethods.SharedFunctions.GetCurrentMethod(), string.Format("ERROR:{0} STACK TRACE:{1} ( RobotWatchDogThread )", exNapaka.Message, exNapaka.StackTrace), SharedMethods.CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
                }
            }
        }

        //Preverjanje SAP requestov
        [PollingMethodAttribute("Thread za izvajanje SAP API poizvedb za KTL Brezina")]
        private async Task SAPBookingRequestWorkerThreadFunction(System.Threading.CancellationToken token)
        {
            UserAndPass sapCredentials = new UserAndPass
            {
                username = SharedMethods.CommonVariables.Instance.SAPSettings.sapUsername,
                password = SharedMethods.CommonVariables.Instance.SAPSettings.sapPassword,
            };

            string trackISSQLConnectionString = SharedMethods.CommonVariables.Instance.ConnectionString;
            bool runInProduction = SharedMethods.CommonVariables.Instance.RunInProduction;
            // One client is built from the credentials and reused for every pass.
            SAPCommunication sapCommunication = new SAPCommunication(sapCredentials.username, sapCredentials.password, runInProduction);
            while (!token.IsCancellationRequested)
            {
                bool acquired = false;
                try
                {
                    // acquired records whether the wait succeeded, so the finally block releases
                    // only a semaphore this pass actually holds.
                    acquired = await semaphore.WaitAsync(TimeSpan.FromSeconds(5));
                    if (acquired)
                    {
                        // The list is read again on each pass, so requests added between passes
                        // are picked up on the next one.
                        LinkedList<SAPBookingRequest> allUnprocessedSAPRequests = KTLSQLFunctions.getAllUnprocessedSAPRequests(trackISSQLConnectionString, runInProduction);

                        if (allUnprocessedSAPRequests.Count > 0)
                        {
                            // An exception from one request is logged for that request, and the
                            // remaining requests in this list are still processed.
                            foreach (var sapRequest in allUnprocessedSAPRequests)
                            {
                                try
                                {
                                SharedMethods.SharedFunctions.LogEvent(SharedMethods.SharedFunctions.GetCurrentMethod(), $"Izvajam SAP akcijo: roof {sapRequest.roof}  process: {sapRequest.process}, locTo: {sapRequest.microlocationTo}, subproces: {sapRequest.sub_process}", SharedMethods.CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);
                                // Each call is awaited before the next starts, so requests run in
                                // list order, one at a time.
                                SAPMoveResponse result = await sapCommunication.RunSAPMoveProcess(sapRequest.roof, sapRequest.process, sapRequest.microlocationTo, sapRequest.sub_process);
                                // The status update runs only after a result is returned; when an
                                // exception is thrown, nothing is stored for that request.
                                SharedMethods.SharedFunctions.LogEvent(SharedMethods.SharedFunctions.GetCurrentMethod(), $"Rezultat SAP akcije: STR: {result.E_RESULT_STR} NUM: {result.E_RESULT_NUM}", SharedMethods.CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);
                                //Shrani rezultat v bazo.
                                KTLSQLFunctions.UpdateSAPBookingRequestStatus(sapRequest, result, trackISSQLConnectionString, runInProduction);
                                }
                                catch (Exception exRequest)
                                {
                                    SharedMethods.SharedFunctions.LogEvent(SharedMethods.SharedFunctions.GetCurrentMethod(), string.Format("ERROR:{0} STACK TRACE:{1} ( RunSAPMoveProcess roof {2} )", exRequest.Message, exRequest.StackTrace, sapRequest.roof), SharedMethods.CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
                                }
                            }
                        }
                        allUnprocessedSAPRequests.Clear();
                        // This wait happens while the semaphore is still held, so any other waiter
                        // is blocked for these five seconds too.
                        await Task.Delay(5000);
                    }
                }
                catch (TaskCanceledException taskCancel)
                {
                    break;
                }
                catch (Exception exNapaka)
                {
                    SharedMethods.SharedFunctions.LogEvent(SharedMethods.SharedFunctions.GetCurrentMethod(), string.Format("ERROR:{0} STACK TRACE:{1} ( RunSAPMoveProcess )", exNapaka.Message, exNapaka.StackTrace), SharedMethods.CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
                    // Pausing here keeps a failing database or SAP call from being retried in a
                    // tight loop; the semaphore is released only after this delay.
                    await Task.Delay(5000);
                }
                finally
                {
                    if (acquired)
                    {
                        semaphore.Release();
                    }
                }
            }
        }
    }
}
