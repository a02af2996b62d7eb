/*
 * Repeatedly pings every enabled reader from the database and pushes each reader's connection
 * state to the active TrackIS Manager REST connections. StartDiagnostics loads the enabled
 * readers, creates one ReaderState per reader and starts one background loop for each. Each loop
 * calls PingReader, which updates that shared state object and logs connection changes, then posts
 * the state and sleeps. StopDiagnostics cancels the shared token source, which ends the loops at
 * their next check.
 */
using Serilog.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Json;
using System.Threading;
using TrackIS.DataModel;
using TrackIS.SharedMethods;

namespace TrackIS.Service.Diagnostics
{
    internal class DiagnosticTools
    {
        /// <summary>
        /// Shared instance; the reader loops call PingReader through it rather than through the
        /// instance that started them.
        /// </summary>
        public static DiagnosticTools Diagnostic = new DiagnosticTools();

        /// <summary>
        /// One HttpClient shared by all loops, reused for every state post.
        /// </summary>
        static System.Net.Http.HttpClient httpClient = new System.Net.Http.HttpClient();
        private int _servicePort;
        private string _serviceIP;
        private List<ReaderState> _readerStateList;
        /// <summary>
        /// Replaced on each successful start, so a stop cancels only the loops from the latest
        /// start.
        /// </summary>
        private CancellationTokenSource _tokenSource = new CancellationTokenSource();
        private bool _diagnosticsRunning { get; set; }

        internal DiagnosticTools()
        {

            _servicePort = CommonVariables.Instance.ServicePort;
            _serviceIP = CommonVariables.Instance.ServiceIP;
            _diagnosticsRunning = false;
        }

        public void PingReader(ReaderState readerState)
        {
            try
            {
                using (System.Net.NetworkInformation.Ping pingSender = new System.Net.NetworkInformation.Ping())
                {
                    // Pings hostName with the default timeout; an exception, such as an
                    // unresolvable host, goes to the catch and leaves the state unchanged.
                    System.Net.NetworkInformation.PingReply reply = pingSender.Send(readerState.hostName);
                    if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
                    {
                        // Only a change from disconnected to connected is logged, so a reader that
                        // stays up does not log on every cycle.
                        if (readerState.status == ReaderStateStatus.disconnected)
                        {
                            SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Reader {readerState.hostName} reconnected!",
                                CommonVariables.Instance.ProgramVersion, LogEventLevel.Warning);
                        }
                        readerState.status = ReaderStateStatus.connected;
                    }
                    else
                    {
                        // Every failed ping logs an error and resets disconnectTime to now, so it
                        // holds the latest failed ping, not the first.
                        readerState.status = ReaderStateStatus.disconnected;
                        readerState.disconnectTime = DateTime.Now;
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Reader {readerState.hostName} is disconnected!",
                            CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"TrackIS aggregator Windows Service...\n\r" +
                                        $"Service exception - {ex.Message}...\n\r" +
                                        $"Date/Time - {DateTime.Now}...\n\r" +
                                        $"Service on machine name {System.Net.Dns.GetHostName()}, port number {_servicePort}." +
                                        $" Unable to complete readReadpointBuffer method successfully...",
                                        CommonVariables.Instance.ProgramVersion, LogEventLevel.Information, ex);
            }
        }

        /// <summary>
        /// Returns true if diagnostics are running after the call: true when already running or
        /// when at least one enabled reader was found, false when none were.
        /// </summary>
        internal bool StartDiagnostics()
        {
            _readerStateList = new List<ReaderState>();
            List<System.Threading.Tasks.Task> readerStateTasks = new List<System.Threading.Tasks.Task>();

            if (!_diagnosticsRunning)
            {
                using (TrackIS_Entities entities = new TrackIS_Entities())
                {
                    entities.Database.Connection.ConnectionString = CommonVariables.Instance.ConnectionString;
                    // Only readers with enabled set to true are watched; readers enabled later are
                    // not picked up until a stop and a new start.
                    List<reader> enabledReaders = entities.reader.Where(r => r.enabled == true).ToList();

                    if (enabledReaders.Count > 0)
                    {
                        _diagnosticsRunning = true;
                        // A fresh source is needed because a cancelled CancellationTokenSource
                        // cannot be reset.
                        _tokenSource = new CancellationTokenSource();
                        enabledReaders.ForEach(r =>
                        {
                            // Each reader starts as disconnected, so its first successful ping
                            // logs a reconnected warning.
                            ReaderState readerState = new ReaderState(r.reader_IPv4, r.name, ReaderStateStatus.disconnected);
                            _readerStateList.Add(readerState);
                            CancellationToken ct = _tokenSource.Token;
                            // Passing ct to Task.Run also means a loop still queued when
                            // cancellation happens never runs.
                            readerStateTasks.Add(System.Threading.Tasks.Task.Run(() =>
                            {
                                if (ct.IsCancellationRequested)
                                {
                                    ct.ThrowIfCancellationRequested();
                                }
                                while (true)
                                {
                                    Diagnostic.PingReader(readerState);
                                    // The posts are not awaited, so a slow endpoint does not hold
                                    // up the ping loop.
                                    foreach (var restConnection in TrackIS.Service.Net.TrackISWindowsService.trackISManagerActiveRESTConnections)
                                    {
                                        httpClient.PostAsJsonAsync(restConnection + "/TrackIS_Manager/DiagnosticsSetReaderState", readerState);
                                    };
                                    // Cancellation ends the loop by throwing
                                    // OperationCanceledException, which marks the task as
                                    // canceled; checking before and after the sleep makes a stop
                                    // take effect within about 5 seconds.
                                    if (ct.IsCancellationRequested)
                                    {
                                        ct.ThrowIfCancellationRequested();
                                    }
                                    // Each reader is pinged about once every 5 seconds, plus the
                                    // time the ping itself takes.
                                    Thread.Sleep(5000);
                                    if (ct.IsCancellationRequested)
                                    {
                                        ct.ThrowIfCancellationRequested();
                                    }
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
        /// Always returns false; the running loops stop at their next cancellation check, not
        /// immediately.
        /// </summary>
        internal bool StopDiagnostics()
        {
            _diagnosticsRunning = false;
            _tokenSource.Cancel();
            return _diagnosticsRunning;
        }
    }
}
