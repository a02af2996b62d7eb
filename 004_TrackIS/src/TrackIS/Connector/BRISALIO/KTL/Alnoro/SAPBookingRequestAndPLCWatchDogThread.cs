/*
 * Runs two background loops that share one isRunning flag: one drains pending SAP booking requests
 * from the TrackIS database and books each one through SAPCommunication, and the other writes a
 * watchdog word to a Siemens S7-1500 PLC once a second. StartThread launches both threads, and
 * StopThread clears the flag and joins them, so shutdown waits for each loop to finish its current
 * pass. Requests are read through KTLSQLFunctions and sent to SAP one at a time, and each SAP
 * response goes back to KTLSQLFunctions to record the outcome. Exceptions in either loop are
 * logged and the loop keeps running.
 */
using TrackIS.SharedMethods.Interfaces;
using TrackIS.Connector.Jalrofen.BRISALIO;
using System;
using System.Collections.Generic;
using TrackIS.SharedMethods;
using Serilog.Events;
using TrackIS.SharedMethods.Domain.Siemens;
using System.Threading;
using Microsoft.IdentityModel.Tokens;

namespace TrackIS.Connector.BRISALIO.KTL.Alnoro
{
    /// <summary>
    /// One pending booking row as returned by KTLSQLFunctions; the worker passes only roof,
    /// process, microlocationTo and sub_process to SAP, and hands the whole object back when
    /// recording the response.
    /// </summary>
    internal class SAPBookingRequest
    {
        public int id;
        public string roof;
        public string process;
        public string sub_process;
        public string microlocationTo;
        public string microlocationFrom;
        public DateTime insertDateTime;
        public int retryCount;
        public DateTime lastRetryDateTime;
        public string lastErrorMessage;
        public Boolean success;
    }
    public class SAPBookingRequestAndPLCWatchDogThreadController : IThreadController {
        /// <summary>
        /// Both loops check this shared stop flag at the top of each iteration, so clearing it lets
        /// each thread exit after its current pass.
        /// </summary>
        private Boolean isRunning = false;
        private Thread workerThread;
        private Thread workerThreadWatchDog;
        /// <summary>
        /// Each thread gets its settings through parameters captured by its lambda, so nothing else
        /// is shared between the two threads except isRunning.
        /// </summary>
        public void StartThread(SharedMethods.Domain.UserAndPass sapCredentials, string trackISSQLConnectionString, string robotSiemensPLCIP, bool runInProduction) {
            isRunning = true;
            SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "Starting SAPBookingRequest Thread", CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);
            workerThread = new Thread(() => { SAPBookingRequestWorkerThreadFunction(sapCredentials, trackISSQLConnectionString, runInProduction); });
            workerThread.Start();
            SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "Starting WatchDog Thread", CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);
            workerThreadWatchDog = new Thread(() => { RobotWatchDogThread(robotSiemensPLCIP); });
            workerThreadWatchDog.Start();
        }

        public void StopThread() {
            SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "Stopping SAPBookingRequest and Robot WatchDog Thread", CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);
            isRunning = false;
            if (workerThread != null && workerThread.IsAlive) {
                // Join blocks until the loop sees the cleared flag, which can take up to the
                // 5-second SAP poll plus any SAP call in progress, or the 1-second watchdog sleep.
                workerThread.Join();
            }
            if (workerThreadWatchDog != null && workerThreadWatchDog.IsAlive) {
                workerThreadWatchDog.Join();
            }
        }

        /// <summary>
        /// Only sets the flag; unlike StopThread it does not wait for the threads, and setting it
        /// to true does not restart loops that have already exited.
        /// </summary>
        public void SetRunning(bool running) {
            isRunning = running;
        }

        private void SAPBookingRequestWorkerThreadFunction(SharedMethods.Domain.UserAndPass sapCredentials, string trackISSQLConnectionString, bool runInProduction) {
            while (isRunning) {
                try {
                    LinkedList<SAPBookingRequest> allUnprocessedSAPRequests = KTLSQLFunctions.getAllUnprocessedSAPRequests(trackISSQLConnectionString, runInProduction);
                    // A SAPCommunication is built only when requests are waiting, so an idle poll
                    // creates none.
                    if (allUnprocessedSAPRequests.Count > 0) {
                        SAPCommunication sapCommunication = new SAPCommunication(sapCredentials.username, sapCredentials.password, runInProduction);
                        foreach(SAPBookingRequest sapBookingRequest in allUnprocessedSAPRequests) {
                            System.Threading.Tasks.Task<SharedMethods.Domain.SAP.SAPMoveResponse> responseTask = sapCommunication.RunSAPMoveProcess(sapBookingRequest.roof, sapBookingRequest.process, sapBookingRequest.microlocationTo, sapBookingRequest.sub_process);
                            // Blocking on Result keeps requests strictly sequential, so each
                            // booking is sent and recorded before the next one starts; a failed
                            // task surfaces here as an exception and is logged by the catch below.
                            SharedMethods.Domain.SAP.SAPMoveResponse response = responseTask.Result;
                            KTLSQLFunctions.UpdateSAPBookingRequestStatus(sapBookingRequest, response, trackISSQLConnectionString, runInProduction);
                        }
                    }
                    // Wait between passes over the request table.
                    Thread.Sleep(5000);
                }
                catch (Exception ex) {
                    SharedFunctions.LogEvent(
                        SharedFunctions.GetCurrentMethod(),
                        $"ERROR:{ex.Message} STACK TRACE:{ex.StackTrace} ( RunSAPMoveProcess )",
                        CommonVariables.Instance.ProgramVersion,
                        LogEventLevel.Error
                    );
                }
            }
        }
        /// <summary>
        /// Consecutive write failures are counted, so only the first five are logged as errors,
        /// followed by one warning, after which failures are silent until a successful write resets
        /// the count.
        /// </summary>
        private void RobotWatchDogThread(string robotSiemensPLCIP) {
            int alreadyThrownErrorCount = 0;
            while (isRunning) {
                try {
                    // With no PLC address configured, the loop writes nothing and only sleeps each
                    // second.
                    if (robotSiemensPLCIP.IsNullOrEmpty() == false) {
                        LinkedList<SiemensWriteRequestStructure> watchDogWriteRequest = new LinkedList<SiemensWriteRequestStructure>();
                        // Writes word value 1 to DB12.DBW90 on every pass.
                        watchDogWriteRequest.AddLast(new SiemensWriteRequestStructure {varType = S7.Net.VarType.Word, address = "DB12.DBW90", value = "1" });
                        string error = SiemensFunctions.WriteToPLC(S7.Net.CpuType.S71500, robotSiemensPLCIP, 0, 1, watchDogWriteRequest);
                        if (error.IsNullOrEmpty() == false) {
                            // Example: failures one to five raise the count from 0 to 5, and each
                            // one is thrown and logged. The sixth failure finds the count at 5,
                            // raises it to 6 and logs the warning once. This check runs before the
                            // < 5 test, so that sixth failure is not also thrown. From then on the
                            // count stays above 5, so neither branch fires.
                            if (alreadyThrownErrorCount == 5) {
                                alreadyThrownErrorCount = alreadyThrownErrorCount + 1;
                                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Stopped flooding LOG with watchdog errors after 5 occurances!", CommonVariables.Instance.ProgramVersion, LogEventLevel.Warning);
                            }
                            // Throwing sends the PLC error text to the catch block, which logs it
                            // at error level.
                            if (alreadyThrownErrorCount < 5) {
                                alreadyThrownErrorCount = alreadyThrownErrorCount + 1;
                                throw new Exception(error);
                            }
                        }
                        else {
                            // Any successful write resets the count, so logging starts again with
                            // the next run of failures.
                            alreadyThrownErrorCount = 0;
                        }
                    }
                    Thread.Sleep(1000);
                }
                catch (Exception ex) {
                    SharedFunctions.LogEvent(
                        SharedFunctions.GetCurrentMethod(),
                        $"ERROR:{ex.Message} STACK TRACE:{ex.StackTrace} ( RobotWatchDogThread )",
                        CommonVariables.Instance.ProgramVersion,
                        LogEventLevel.Error
                    );
                }
            }
        }
    }
}
