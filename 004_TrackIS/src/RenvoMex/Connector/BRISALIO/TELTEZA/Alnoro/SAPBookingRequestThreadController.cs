/*
 * Runs a background loop that polls a database for unprocessed SAP booking requests, sends each
 * one as an SAP move and records the response against that request. StartThread sets the shared
 * isRunning flag before launching the worker, and StopThread clears it and waits. The worker
 * checks the flag once per pass, so a stop takes effect only after the current batch and pause
 * finish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenvoMex.SharedMethods.Interfaces;
using System.Threading;
using RenvoMex.SharedMethods;
using RenvoMex.SharedMethods.Domain.SAP;
using System.Data.Common;
using RenvoMex.Connector.Processi.BRISALIO;
using Devart.Data.PostgreSql;

namespace RenvoMex.Connector.BRISALIO.TELTEZA.Alnoro
{
    public class SAPBookingRequestThreadController : IThreadController
    {
        /// <summary>
        /// Shared with the worker thread: the loop condition reads it on each pass, and
        /// StartThread, StopThread and SetRunning write it.
        /// </summary>
        private bool isRunning = false;
        private Thread workerThread;

        public void StartThread(RenvoMex.SharedMethods.Domain.UserAndPass sapCredentials, string renvoMexSQLConnectionString, bool runInProduction)
        {
            SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "Starting SAPBookingRequest Thread", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Information, null);

            // This is set before the thread starts so that the worker's first loop check sees
            // true.
            this.isRunning = true;

            workerThread = new Thread(() => SAPBookingRequestWorkerThreadFunction(sapCredentials, renvoMexSQLConnectionString, runInProduction));
            workerThread.Start();
        }

        public void StopThread()
        {
            SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "Stopping SAPBookingRequest Thread", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Information, null);

            this.isRunning = false;

            // Wait for the thread to finish, only if it's running
            if (workerThread != null && workerThread.IsAlive)
            {
                workerThread.Join();
            }
        }

        public void SetRunning(bool running)
        {
            // Clearing this ends the loop after the current pass without waiting for the thread.
            // Setting it true after the worker has exited does not start a new one.
            this.isRunning = running;
        }

        private void SAPBookingRequestWorkerThreadFunction(RenvoMex.SharedMethods.Domain.UserAndPass sapCredentials, string renvoMexSQLConnectionString, bool runInProduction)
        {
            while (isRunning)
            {
                try
                {
                    LinkedList<SAPBookingRequest> linkedListOfRequests = KTLSQLFunctions.getAllUnprocessedSAPRequests(renvoMexSQLConnectionString, runInProduction);
                    if (linkedListOfRequests.Count > 0)
                    {
                        // A client is created only when there is work, once per batch, and is
                        // reused for every request in that batch.
                        SAPCommunication sapCommunication = new SAPCommunication(sapCredentials.username, sapCredentials.password, runInProduction);
                        foreach (SAPBookingRequest sapBookingRequest in linkedListOfRequests)
                        {
                            Task<SAPMoveResponse> result = sapCommunication.RunSAPMoveProcess(sapBookingRequest.roof, sapBookingRequest.process, sapBookingRequest.microlocationTo);

                            // Blocks the worker until the move completes, so requests run one at a
                            // time in list order and the status update receives a finished
                            // response.
                            SAPMoveResponse sapMoveResponse = result.Result;

                            KTLSQLFunctions.UpdateSAPBookingRequestStatus(sapBookingRequest, sapMoveResponse, renvoMexSQLConnectionString, runInProduction);
                        }
                    }
                    Thread.Sleep(5000); // 5 seconds delay
                }
                catch (Exception e)
                {
                    // A failure in any request ends the whole batch here and skips the sleep, so
                    // the next poll starts at once.
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:{e.Message} STACK TRACE:{e.StackTrace} ( RunSAPMoveProcess )", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error, null);
                }
            }
        }
    }
}
