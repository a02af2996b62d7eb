/*
 * Keeps a dictionary of camera connections, each holding one TCP connection to a camera and
 * turning the text it sends into tag read results. Connecting starts two background loops over
 * state guarded by one lock. A reader polls the stream every 10 ms and raises both DataReceived
 * and the service-wide analyse event. A monitor writes a heartbeat every 5 seconds. A failed read,
 * heartbeat or first connect leads to AttemptReconnect, which disconnects, cancels the loops and
 * retries connecting; DisconnectCamera stops everything and ReconnectCamera starts again.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TrackIS.Service.CustomEventArgs;
using TrackIS.SharedMethods;

namespace TrackIS.Service.Net.Domain
{
    public class ZebraFSCameraStorage
    {
        /// <summary>
        /// Keyed by an int the caller picks when adding; this class never adds or removes entries
        /// itself.
        /// </summary>
        public Dictionary<int, ZebraFSCamera> storage = new Dictionary<int, ZebraFSCamera>();

        public ZebraFSCameraStorage()
        {

        }

        public class ZebraFSCamera
        {
            private readonly string cameraIpAddress;
            private readonly int cameraPort;
            private TcpClient tcpClient;
            private NetworkStream networkStream;
            private Task readTask;
            private Task monitorTask;
            private CancellationTokenSource cancellationTokenSource;
            /// <summary>
            /// Guards tcpClient, networkStream and the token source across the caller, the read
            /// loop and the monitor loop. C# lock is reentrant, so ConnectToCamera can be entered
            /// while ReconnectCamera already holds it.
            /// </summary>
            private readonly object syncLock = new object();

            private int _readPointId=-1;
            private int _sourceInputTriggerId;

            public int ReadPointId 
            {
                get { return this._readPointId; }
                set { this._readPointId = value; }
            }
            public int SourceInputTriggerId
            {
                get => _sourceInputTriggerId;
                set => _sourceInputTriggerId = value;
            }

            // Event to send received data

            public event EventHandler<string> DataReceived;

            /// <summary>
            /// Connects right away. When that fails, the constructor blocks in AttemptReconnect's
            /// retry loop, so construction can last as long as the camera stays unreachable.
            /// </summary>
            public ZebraFSCamera(string ipAddress, int port, int readPointId, int sourceInputTriggerId)
            {
                this.cameraIpAddress = ipAddress;
                this.cameraPort = port;

                this._readPointId = readPointId;
                this._sourceInputTriggerId = sourceInputTriggerId;

                if (!this.ConnectToCamera()) this.AttemptReconnect();
            }

            /// <summary>
            /// One connect attempt; false when it failed.
            /// </summary>
            private bool ConnectToCamera()
            {
                lock (this.syncLock)
                {
                    // Each attempt gets a fresh token source, so the loops started by this connect
                    // are not stopped by an earlier cancellation.
                    this.cancellationTokenSource = new CancellationTokenSource();
                    try
                    {
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Connecting to camera at {cameraIpAddress}:{cameraPort}...", CommonVariables.Instance.ProgramVersion);

                        this.tcpClient = new TcpClient();
                        this.tcpClient.Connect(this.cameraIpAddress, this.cameraPort);
                        this.networkStream = this.tcpClient.GetStream();

                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Connected to camera at {cameraIpAddress}:{cameraPort}.", CommonVariables.Instance.ProgramVersion);

                        // The loops start only after the stream exists. They are started while the
                        // lock is held, but they take the lock themselves only inside their task
                        // bodies.
                        this.StartReadingData();
                        this.StartMonitoringConnection();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "Connection error: " + ex.Message, CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
                        this.tcpClient?.Close();
                        return false;
                    }
                }
            }

            private void StartReadingData()
            {
                this.readTask = Task.Run(async () =>
                {
                    try
                    {
                        // Reads at most 1024 bytes per poll, so a longer message arrives as
                        // several results, each raised separately.
                        byte[] buffer = new byte[1024];
                        while (!this.cancellationTokenSource.Token.IsCancellationRequested)
                        {
                            lock (this.syncLock)
                            {
                                // Checking DataAvailable first keeps Read from blocking while the
                                // lock is held, and a stream nulled by DisconnectCamera is simply
                                // skipped.
                                if (this.networkStream != null && this.networkStream.DataAvailable)
                                {
                                    int bytesRead = this.networkStream.Read(buffer, 0, buffer.Length);
                                    // Decoded as ASCII, so any byte above 127 becomes '?'.
                                    string receivedData = Encoding.ASCII.GetString(buffer, 0, bytesRead);

                                    // Handlers run on the read task while syncLock is held, so a
                                    // slow handler delays the heartbeat and DisconnectCamera.
                                    DataReceived?.Invoke(this, receivedData); // Raise the DataReceived event

                                    // A message containing NOREAD in any letter case, or an empty
                                    // one, becomes an error result with an empty EPC and "NO
                                    // READ". Anything else becomes a successful read whose EPC is
                                    // the trimmed text. Example: "noread\r\n" gives Error true,
                                    // while " 1234\r\n" gives TagEPC "1234".
                                    TAGAnalyseResult cameraReadResult = new TAGAnalyseResult()
                                    {
                                        AnalyseTimestamp = DateTime.Now.Ticks,
                                        BestTagInFrame = true,
                                        Discriminated = false,
                                        Error = (receivedData.ToUpper().Contains("NOREAD") || string.IsNullOrEmpty(receivedData)),
                                        ErrorMessage = (receivedData.ToUpper().Contains("NOREAD") || string.IsNullOrEmpty(receivedData)) ? "NO READ" : "",
                                        ReadPointId = this.ReadPointId,
                                        TagEPC = ((receivedData.ToUpper().Contains("NOREAD") || string.IsNullOrEmpty(receivedData)) ? "" : receivedData.Trim())
                                    };
                                    //Create CustomEventArgs class instance and pass cameraReadResult into the list

                                    CustomEventArgs.TagAnalysisEventArgs AnalyseResultEventArgs = new CustomEventArgs.TagAnalysisEventArgs(new List<TAGAnalyseResult> { cameraReadResult });

                                    // Each poll that reads data yields a list holding exactly one
                                    // result, raised through the service's static event.
                                    TrackISWindowsService.AnalyseResultEvent.Invoke(this, AnalyseResultEventArgs);
                                }
                            }
                            // The 10 ms pause runs outside the lock, which gives the monitor and
                            // DisconnectCamera a chance to acquire it.
                            await Task.Delay(10);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception ends this loop, and recovery runs through AttemptReconnect
                        // on this same background task.
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "Error reading data: " + ex.Message, CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
                        this.AttemptReconnect();
                    }
                }, this.cancellationTokenSource.Token);
            }

            private void StartMonitoringConnection()
            {
                // The token is captured once, so this loop follows the token source of the connect
                // that started it even after a later attempt replaces the field.
                CancellationToken token = this.cancellationTokenSource.Token;
                this.monitorTask = Task.Run(async () =>
                {
                    while (!token.IsCancellationRequested)
                    {
                        await Task.Delay(5000); // Send heartbeat every 5 seconds

                        // Rechecking the token avoids a reconnect when DisconnectCamera ran during
                        // the delay.
                        if (!this.TestConnection() && !token.IsCancellationRequested)
                        {
                            SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "Connection lost. Attempting to reconnect...", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Warning);
                            this.AttemptReconnect();
                        }
                    }
                }, this.cancellationTokenSource.Token);
            }

            private bool TestConnection()
            {
                lock (this.syncLock)
                {
                    try
                    {
                        // Connected reports the state as of the last socket operation, so the
                        // write below is what actually detects a dropped link.
                        if (this.tcpClient == null || !this.tcpClient.Connected)
                            return false;

                        // Send a heartbeat packet
                        byte[] heartbeatPacket = Encoding.ASCII.GetBytes("PING");
                        // The camera receives these four bytes; any exception, including one from
                        // a null stream, counts as a lost connection.
                        this.networkStream.Write(heartbeatPacket, 0, heartbeatPacket.Length);

                        return true;
                    }
                    catch
                    {
                        // If any exception occurs during write/read, the connection is considered dead
                        return false;
                    }
                }
            }

            /// <summary>
            /// Retries with a 2-second pause each time and no limit, and the thread doing the
            /// reconnect is blocked while it runs. The lock is held only during each attempt, and
            /// a DisconnectCamera between attempts cancels the failed attempt's token source and
            /// ends the retries.
            /// </summary>
            private void AttemptReconnect()
            {
                // Disconnecting first cancels the running loops and frees the old socket before
                // new ones are created.
                this.DisconnectCamera();
                Thread.Sleep(2000); // Wait before attempting to reconnect
                while (!this.ConnectToCamera())
                {
                    Thread.Sleep(2000);
                    if (this.cancellationTokenSource.IsCancellationRequested) return;
                }
            }

            public void DisconnectCamera()
            {
                lock (this.syncLock)
                {
                    // Cancelling before closing lets both loops see the request at their next
                    // check. Nulling the fields below makes the read loop skip reading and makes
                    // TestConnection return false.
                    this.cancellationTokenSource.Cancel();
                    try
                    {
                        if (this.networkStream != null)
                        {
                            this.networkStream.Close();
                            this.networkStream = null;
                        }
                        if (this.tcpClient != null)
                        {
                            this.tcpClient.Close();
                            this.tcpClient = null;
                        }

                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "Disconnected from camera.", CommonVariables.Instance.ProgramVersion);
                        Console.WriteLine("Disconnected from camera.");
                    }
                    catch (Exception ex)
                    {
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "Error during disconnection: " + ex.Message, CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
                    }
                }

                // Wait for tasks to complete
                try
                {
                    // Waits outside the lock, because the read loop needs the lock to finish its
                    // iteration. Tasks that were never started are filtered out, and the wait
                    // gives up after 5 seconds without raising an error.
                    Task.WaitAll(Array.FindAll(new[] { this.readTask, this.monitorTask }, t => t != null), TimeSpan.FromSeconds(5));
                }
                catch (AggregateException)
                {
                    // Ignore task cancellation exceptions
                }
            }

            // Method to explicitly reconnect after disconnection
            public void ReconnectCamera()
            {
                bool connected;
                lock (this.syncLock)
                {
                    // ConnectToCamera replaces this source again with its own. A failed connect
                    // falls through to AttemptReconnect's unlimited retries after the lock is
                    // released.
                    this.cancellationTokenSource = new CancellationTokenSource();
                    connected = this.ConnectToCamera();
                }
                if (!connected) this.AttemptReconnect();
            }
        }
    }
}
