/*
 * Watches the enabled readers by pinging each one on its own background task every five seconds
 * and posting the reader's state to every active manager REST connection. StartDiagnostics loads
 * the enabled readers from the database and builds one ReaderState per reader. It then starts one
 * looping task per reader, and all of these tasks share a single cancellation token source.
 * StopDiagnostics cancels that source to stop every loop at once. PingReader updates the shared
 * ReaderState in place and logs reconnections and failed pings.
 */
using Serilog.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using TrackIS.SharedProperties;
using static TrackISWindowsService.TrackISService;

namespace TrackIS.Service.Diagnostics
{
    class DiagnosticTools
    {
        /// <summary>
        /// One static client is shared by every reader task for its state posts.
        /// </summary>
        static HttpClient httpClient = new HttpClient();
        /// <summary>
        /// The reader loops call PingReader through this shared instance.
        /// </summary>
        public static DiagnosticTools Diagnostic = new DiagnosticTools();

        int _servicePort;
        string _serviceIP;

        /// <summary>
        /// Rebuilt on every StartDiagnostics call, with one entry per enabled reader.
        /// </summary>
        List<ReaderState> _readerStateList;
        private bool _diagnosticsRunning { get; set; }
        /// <summary>
        /// Replaced with a fresh source whenever diagnostics start with readers, so a source
        /// already cancelled by StopDiagnostics is never handed to new tasks.
        /// </summary>
        CancellationTokenSource _tokenSource = new CancellationTokenSource();



        /// <summary>
        /// Port and IP are read from settings once, when the static instance is created.
        /// </summary>
        internal DiagnosticTools()
        {
            _servicePort = GetDefaultPortFromSettings();
            _serviceIP = GetDefaultIPFromSettings();
            _diagnosticsRunning = false;
        }
        public void PingReader(ReaderState readerState)
        {
            try
            {
                using (Ping pingSender = new Ping())
                {
                    /* Send the ping to the reader's address */
                    PingReply reply = pingSender.Send(readerState.hostName);
                    // Any status other than Success, such as a timeout, counts as disconnected.
                    if (reply.Status == IPStatus.Success)
                    {
                        // A new ReaderState starts as Disconnected, so the first successful ping
                        // of a reader also logs "reconnected".
                        if (readerState.status == ReaderStateStatus.Disconnected)
                        {
                            SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Reader {readerState.hostName} reconnected!", CommonVariables.ProgramVersion, LogEventLevel.Information, null);
                        }
                        readerState.status = ReaderStateStatus.Connected;
                    }
                    else
                    {
                        readerState.status = ReaderStateStatus.Disconnected;
                        // Each failed ping overwrites disconnectTime and logs again, so the time
                        // marks the latest failure, not the first one.
                        readerState.disconnectTime = DateTime.Now;
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Reader {readerState.hostName} is disconnected!", CommonVariables.ProgramVersion, LogEventLevel.Information, null);
                    }
                }
            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(),
                    String.Format("TrackIS aggregator Windows Service", ex.Message, DateTime.Now, Dns.GetHostName(), _servicePort), CommonVariables.ProgramVersion, LogEventLevel.Information, ex);
            }
        }
        internal bool StartDiagnostics()
        {
            _readerStateList = new List<ReaderState>();
            var readerStateTasks = new List<Task>();
            List<reader> readerList;
            // If diagnostics are already running, nothing is loaded and the method returns true.
            if (_diagnosticsRunning == false)
            {
                using (var _db = new TrackIS_Entities())
                {
                    _db.Database.Connection.ConnectionString = GetSQLConnectionStringFromSettings();
                    readerList = _db.reader.Where(r => r.enabled == true).ToList();
                    // With zero enabled readers, diagnostics stay off and the method returns
                    // false.
                    if (readerList.Count > 0)
                    {
                        _diagnosticsRunning = true;
                        _tokenSource = new CancellationTokenSource();
                        readerList.ForEach(r =>
                        {
                            ReaderState readerState = new ReaderState(r.reader_IPv4, r.name, ReaderStateStatus.Disconnected);
                            _readerStateList.Add(readerState);
                            // Every task takes its token from the same source, so one Cancel call
                            // stops them all.
                            CancellationToken ct = _tokenSource.Token;
                            readerStateTasks.Add(Task.Run(() =>
                            {
                                // Were we already canceled?
                                ct.ThrowIfCancellationRequested();
                                while (true)
                                {
                                    Diagnostic.PingReader(readerState);
                                    foreach (Uri connectionString in trackISManagerActiveRESTConnections)
                                    {
                                        // The post is not awaited, so the loop moves on without
                                        // waiting for the reply or seeing its errors.
                                        var postTask = httpClient.PostAsJsonAsync(connectionString + "/TrackIS_Manager/DiagnosticsSetReaderState", readerState);
                                    }
                                    // Cancellation is checked on both sides of the 5-second sleep,
                                    // so a stop takes effect within about one ping plus one sleep.
                                    // The task then ends by throwing OperationCanceledException.
                                    ct.ThrowIfCancellationRequested();
                                    Thread.Sleep(5000);
                                    ct.ThrowIfCancellationRequested();
                                }
                            }, ct));
                        });
                    }
                    else
                    {
                        _diagnosticsRunning = false;
                    }
                }
            }
            return _diagnosticsRunning;
        }

        /// <summary>
        /// Always returns false. It does not wait for the reader tasks to finish.
        /// </summary>
        internal bool StopDiagnostics()
        {
            _diagnosticsRunning = false;
            _tokenSource.Cancel();

            return _diagnosticsRunning;
        }
    }


}
