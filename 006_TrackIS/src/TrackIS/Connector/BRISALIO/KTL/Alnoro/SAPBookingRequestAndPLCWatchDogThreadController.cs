/*
 * Runs two background loops that share only the isRunning flag. The first polls the database every
 * five seconds for unprocessed SAP booking requests, sends each one to SAP as a move process and
 * writes the result back through KTLSQLFunctions. The second writes the value 1 to a fixed word of
 * a Siemens PLC data block once a second as a heartbeat. StartThread sets the flag and starts both
 * loops, and StopThread clears it and joins the threads.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Serilog.Events;
using TrackIS.Connector.Jalrofen.BRISALIO;
using TrackIS.SharedMethods;
using TrackIS.SharedMethods.Domain;
using TrackIS.SharedMethods.Interfaces;
using static TrackIS.Connector.BRISALIO.KTL.Alnoro.SAPBookingRequestAndPLCWatchDogThreadController;
using S7.Net;
using Microsoft.IdentityModel.Tokens;
using System.Threading;
using TrackIS.SharedMethods.Domain.Siemens;
using TrackIS.Connector.BRISALIO.KTL.Alnoro.Domain;

namespace TrackIS.Connector.BRISALIO.KTL.Alnoro {
    /// <summary>
    /// One queued SAP booking row read from the database. Its roof, process, target microlocation
    /// and sub-process go to SAP, and the whole object is passed back when its status is stored.
    /// </summary>
    internal class SAPBookingRequest {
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
        public bool success;
    }
    public class SAPBookingRequestAndPLCWatchDogThreadController : IThreadController {
        private Thread workerThread;
        private Thread workerThreadWatchDog;
        private bool isRunning = false;
        /// <summary>
        /// Single-slot lock taken around each polling pass. Only the booking loop uses it, so one
        /// pass, including its five-second pause, cannot overlap another.
        /// </summary>
        private SemaphoreSlim semaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// The flag is set before the threads start, because each loop exits as soon as it reads
        /// isRunning as false.
        /// </summary>
        public void StartThread(UserAndPass sapCredentials, string trackISSQLConnectionString,string robotSiemensPLCIP, bool runInProduction) {
            isRunning = true;

            SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "Starting SAPBookingRequest Thread", CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);
            workerThread = new Thread(() => SAPBookingRequestWorkerThreadFunction(sapCredentials, trackISSQLConnectionString, runInProduction));
            workerThread.Start();

            SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "Starting WatchDog Thread", CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);
            workerThreadWatchDog = new Thread(() => RobotWatchDogThread(robotSiemensPLCIP));
            workerThreadWatchDog.Start();
        }
        public void StopThread() {
            SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "Stopping SAPBookingRequest and Robot WatchDog Thread", CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);
            // Clearing the flag first lets both loops leave at their next check, so the joins
            // below can finish.
            isRunning = false;
            if (workerThread != null && workerThread.IsAlive) {
                workerThread.Join();
            }
            if (workerThreadWatchDog != null && workerThreadWatchDog.IsAlive) {
                workerThreadWatchDog.Join();
            }
        }
        /// <summary>
        /// Changes only the flag; unlike StopThread, it does not wait for either loop to finish.
        /// </summary>
        public void SetRunning(bool running) {
            isRunning = running;
        }
        private async void SAPBookingRequestWorkerThreadFunction(UserAndPass sapCredentials, string trackISSQLConnectionString, bool runInProduction) {
            while (isRunning) {
                bool semaphoreAcquired = false;
                try {
                    // Waits up to five seconds for the lock. On timeout the result is false,
                    // nothing is processed and the loop tries again.
                    semaphoreAcquired = await semaphore.WaitAsync(TimeSpan.FromSeconds(5));
                    if (semaphoreAcquired) {
                        LinkedList<SAPBookingRequest> allUnprocessedSAPRequests = KTLSQLFunctions.getAllUnprocessedSAPRequests(trackISSQLConnectionString, runInProduction);
                        if (allUnprocessedSAPRequests.Count > 0) {
                            // The SAP client is built only when there is work, and the same
                            // credentials serve every request in this pass.
                            SAPCommunication sAPCommunication = new SAPCommunication(sapCredentials.username, sapCredentials.password, runInProduction);
                            foreach (var sapRequest in allUnprocessedSAPRequests) {
                                // Each request has its own try, so a failing booking is logged
                                // with its roof and the rest of the batch still runs. A request
                                // whose SAP call throws gets no status update here.
                                try {
                                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Izvajam SAP akcijo: roof {sapRequest.roof}  process: {sapRequest.process}, locTo: {sapRequest.microlocationTo}, subproces: {sapRequest.sub_process}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);
                                var result = await sAPCommunication.RunSAPMoveProcess(sapRequest.roof, sapRequest.process, sapRequest.microlocationTo, sapRequest.sub_process);
                                
                                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Rezultat SAP akcije: STR: {result.E_RESULT_STR} NUM: {result.E_RESULT_NUM}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);
                                // The status is stored only after SAP has returned a result, so
                                // the row reflects that answer.
                                KTLSQLFunctions.UpdateSAPBookingRequestStatus(sapRequest, result, trackISSQLConnectionString, runInProduction);
                                } catch (Exception exRequest) {
                                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format("ERROR:{0} STACK TRACE:{1} ( RunSAPMoveProcess roof {2} )", exRequest.Message, exRequest.StackTrace, sapRequest.roof), CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                                }
                            }
                        }
                        // The pause sits inside the locked section, so the lock is held for the
                        // full polling interval.
                        await Task.Delay(5000);
                    }
                } catch (Exception exNapaka) {
                    // Errors outside the per-request try, such as a failed database read, are
                    // logged and followed by a five-second wait before the next pass.
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format("ERROR:{0} STACK TRACE:{1} ( RunSAPMoveProcess )", exNapaka.Message, exNapaka.StackTrace), CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                    await Task.Delay(5000);
                } finally {
                    // Release only when WaitAsync returned true, since releasing a
                    // SemaphoreSlim(1,1) that is not held throws SemaphoreFullException.
                    if (semaphoreAcquired) {
                        semaphore.Release();
                    }
                }
            }
        }
        private async void RobotWatchDogThread(string robotSiemensPLCIP) {
            // Counts consecutive failed PLC writes so that logging can be capped.
            int errorCount = 0;
            while (isRunning) {
                try {

                    // With no PLC address, each turn of the loop only waits one second.
                    if (!robotSiemensPLCIP.IsNullOrEmpty()) {
                        //zapisi v plc DW90
                        LinkedList<SiemensWriteRequestStructure> writeRequest = new LinkedList<SiemensWriteRequestStructure>();
                        writeRequest.AddLast(new SiemensWriteRequestStructure() {
                            varType = VarType.Word,
                            address = "DB12.DBW90",
                            value = "1"
                        });

                        // An empty result means the write succeeded; any other text is treated as
                        // the error message.
                        string resultSiemens = SiemensFunctions.WriteToPLC(CpuType.S71500, robotSiemensPLCIP, 0, 1, writeRequest);
                        if (!resultSiemens.IsNullOrEmpty()) {
                            // Trace: failures one to five throw and are logged as errors, raising
                            // errorCount to 5. The sixth failure sees 5, moves it to 6 and logs a
                            // single warning. Later failures match neither branch and pass
                            // silently until a success resets the count to 0.
                            if (errorCount == 5) {
                                errorCount++;
                                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format("Stopped flooding LOG with watchdog errors after 5 occurances!"), CommonVariables.Instance.ProgramVersion, LogEventLevel.Warning);
                            }

                            if (errorCount < 5) {
                                errorCount++;
                                // The thrown exception skips the one-second delay below, so these
                                // first retries follow straight away.
                                throw new Exception(resultSiemens);
                            }

                        } else {
                            errorCount = 0;
                        }

                    }
                    // Sets the heartbeat rate at one write per second while the flag stays set.
                    await Task.Delay(1000);
                } catch (Exception exNapaka) {
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format("ERROR:{0} STACK TRACE:{1} ( RobotWatchDogThread )", exNapaka.Message, exNapaka.StackTrace), CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                }
            }
        }
    }
}
