/*
 * Watches the RFID readers, tries to bring back the ones that drop out, and loads the plugins and
 * settings that tag reads use. StartReaderStatusTasks pings each entry of RFIDReaders once to get
 * its starting state. It then runs one long-lived task per reader. Every five seconds that task
 * pings the reader, checks its connection and, when the reader is DEAD, calls ReviveReader.
 * ReviveReader builds and configures a replacement RFIDReader from the database and swaps it into
 * RFIDReaders. Each cycle also posts the reader's state, with its summed reads per second, to
 * every responsive manager endpoint.
 */
using Serilog;
using Serilog.Events;
using Symbol.RFID3;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using TrackIS.DataModel;
using TrackIS.SharedMethods;
using TrackIS.SharedMethods.Domain;
using TrackIS.Service.Domain;
using System.IO;
using System.Configuration.Internal;
using System.Runtime.CompilerServices;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.DependencyInjection;
using System.Text.Json;
using System.ComponentModel.Design;
using System.Net.NetworkInformation;
using System.Resources;
using Opc.Ua;
using S7.Net;
using System.Reflection.PortableExecutable;
using System.IO.Compression;
using System.Net.Sockets;
using static System.Net.Mime.MediaTypeNames;
using System.Configuration.Provider;
using System.Threading.Channels;
using TrackIS.Service.Plugins;
using System.Text.Json.Serialization;
using System.ComponentModel.Design.Serialization;

namespace TrackIS.Service.Net
{
    public partial class TrackISWindowsService : BackgroundService
    {
        /// <summary>
        /// Runs until the token is cancelled. The token source is disposed here in the end, so the
        /// caller must not use it after this method returns.
        /// </summary>
        public async Task StartReaderStatusTasks(CancellationTokenSource tokenSource)
        {
            //Get stored settings from the database
            List<ReaderState> readerStateList = new List<ReaderState>();
            // Collects one task per reader so that all of them can be awaited together at the end.
            List<Task> readerStateTasks = new List<Task>();

            using (TrackIS_Entities context = new TrackIS_Entities())
            {
                // The connection string is set on every context in this file before any query
                // runs.
                context.Database.Connection.ConnectionString = CommonVariables.Instance.ConnectionString;

                RFIDReaders.ForEach(RFIDreader =>
                {
                    using (Ping pingSender = new Ping())
                    {
                        // A single ping decides the starting state; unlike PingReader there is no
                        // retry.
                        PingReply reply = pingSender.Send(RFIDreader.HostName);

                        // First needs a reader row whose reader_IPv4 equals the host name. With no
                        // such row it throws, and no status task is started.
                        reader settingsReader = context.reader.Where(r => r.reader_IPv4 == RFIDreader.HostName).First();

                        // The state carries the database name and address; later cycles update its
                        // status, disconnectTime and readsPerSecond in place.
                        readerStateList.Add(new ReaderState(settingsReader.reader_IPv4, settingsReader.name, reply.Status == IPStatus.Success ? ReaderStateStatus.LIVE : ReaderStateStatus.DEAD));
                    }
                });
            }

            CancellationToken ct = tokenSource.Token;
            // These two lists are shared by every reader task, so each access to them goes through
            // a lock on the list.
            List<ReaderState> currentPingList = new List<ReaderState>();
            List<RFIDReader> currentRevivalList = new List<RFIDReader>();
            
            readerStateList.ForEach(readerState =>
            {
                // The token is passed to Task.Run, so a task that has not started before
                // cancellation is cancelled and never runs.
                readerStateTasks.Add(Task.Run(() =>
                {
                    // Throws OperationCanceledException when cancellation has already happened;
                    // the catch around Task.WhenAll handles it.
                    ct.ThrowIfCancellationRequested();

                    // Cancellation is checked only here and before a revival starts, so a stop
                    // request can wait through the five-second sleep and a full cycle.
                    while (!ct.IsCancellationRequested)
                    {
                        Thread.Sleep(5000);

                        if (RFIDReaders.Count > 0)
                        {
                            bool startPing;
                            // The check and the add happen in one lock, so two loops working on an
                            // equal state cannot both start a ping.
                            lock (currentPingList)
                            {
                                startPing = !currentPingList.Contains(readerState);
                                if (startPing) currentPingList.Add(readerState);
                            }
                            if (startPing)
                            {
                                // PingReader only ever moves the state to DEAD; it never sets LIVE
                                // back on success.
                                PingReader(readerState);
                                lock (currentPingList) { currentPingList.Remove(readerState); }
                            }

                            RFIDReader ? RFIDreader;
                            // The reader object is looked up again on each cycle because
                            // ReviveReader swaps a new RFIDReader into the list under the same
                            // host name. First throws if no reader in the list has this host name.
                            lock (RFIDReaders) { RFIDreader = RFIDReaders.Where(rfidReader => rfidReader.HostName == readerState.hostName).First(); }

                            // A reader the library reports as disconnected counts as DEAD even
                            // when the ping answered.
                            if (!RFIDreader.IsConnected)
                            {
                                readerState.status = ReaderStateStatus.DEAD;
                            }

                            if (readerState.status == ReaderStateStatus.DEAD)
                            {
                                bool inRevival;
                                // The revival list stops this loop from starting a second revival
                                // of the same reader object; ReviveReader also guards by host name
                                // with processingReaders.
                                lock (currentRevivalList) { inRevival = currentRevivalList.Contains(RFIDreader); }
                                if (!inRevival)
                                {
                                    if (!ct.IsCancellationRequested)
                                    {
                                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Reader {readerState.hostName} going into revival mode",
                                        CommonVariables.Instance.ProgramVersion, LogEventLevel.Warning);

                                        lock (currentRevivalList) { currentRevivalList.Add(RFIDreader); }
                                        // Runs synchronously inside this task, so this reader's
                                        // cycle stalls for the whole revival, which may include
                                        // two-second waits between failed pings.
                                        ReviveReader(RFIDreader, readerState);
                                        // Removed after the call returns, whatever the outcome, so
                                        // a later cycle can try again.
                                        lock (currentRevivalList) { currentRevivalList.Remove(RFIDreader); }
                                    }
                                }
                                else
                                {
                                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Reader {readerState.hostName} in revival mode - not starting new one!",
                                   CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);
                                }
                            }

                            DateTime current_date_time = DateTime.Now;

                            // disconnectTime is set by PingReader when the state first turns DEAD.
                            // Example: with dissconnectTimeout 10 and a disconnect at 10:00, a
                            // cycle at 10:10 or later that still sees DEAD moves the reader to
                            // DEREGISTERED.
                            if ((readerState.disconnectTime.AddMinutes(dissconnectTimeout) <= current_date_time) &&
                                 (readerState.status == ReaderStateStatus.DEAD))
                            {
                                readerState.status = ReaderStateStatus.DEREGISTERED;
                                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(),
                                    $"Reader {readerState.hostName} reconnect timeout!",
                                    CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);
                            }
                        }

                        lock (synchronization_locker)
                        {
                            // Adds up the per-read-point rates stored for this host under
                            // synchronization_locker, which guards that shared dictionary. A host
                            // with no entry reports 0.
                            readerState.readsPerSecond = _readerReadPointReadsPerSec.TryGetValue(readerState.hostName, out var readPointsReads)
                            ? readPointsReads.Sum(x => x.Value)
                            : 0;
                        }

                        // ToList takes a snapshot, so the loop is not disturbed when the
                        // connection collection changes while it runs.
                        foreach (var URI in trackISManagerActiveRESTConnections.ToList())
                        {
                            try
                            {
                                // URIs already marked unresponsive are skipped. The post is handed
                                // to FireForgetNotifyManager and is not awaited here.
                                if (!unresponsiveURIs.Contains(URI))
                                    FireForgetNotifyManager(URI, httpClient.PostAsJsonAsync(URI?.ToString() + "/TrackIS_Manager/SetReaderState", readerState));
                            }
                            catch (Exception ex)
                            {
                                // unresponsiveURIs is changed under the manager-clients lock.
                                lock (synchronization_locker_for_manager_clients)
                                {
                                    unresponsiveURIs.Add(URI);
                                }

                                // An AggregateException is logged once per inner exception so that
                                // each cause is recorded.
                                if (ex is AggregateException aggrEx)
                                {
                                    foreach (var exInner in aggrEx.InnerExceptions)
                                    {
                                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), 
                                            $"TrackIS Manager client unresponsive! (StartReaderStatusTasks) {ex.Message} {DateTime.Now} {Dns.GetHostName()} {CommonVariables.Instance.ServicePort} (Client {URI.AbsoluteUri}) ",
                                            CommonVariables.Instance.ProgramVersion, LogEventLevel.Information, exInner);
                                    }
                                }
                                else
                                {
                                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), 
                                        $"TrackIS Manager client unresponsive! (StartReaderStatusTasks) {ex.Message} {DateTime.Now} {Dns.GetHostName()} {CommonVariables.Instance.ServicePort} (Client {URI.AbsoluteUri}) ",
                                        CommonVariables.Instance.ProgramVersion, LogEventLevel.Information, ex);
                                }
                            }
                            // Runs after every URI, not once after the loop, with the set of URIs
                            // gathered so far.
                            RemoveUnresponsiveClients(unresponsiveURIs);
                        }
                    }
                }, ct));
            });

            try
            {
                // Task.WhenAll ends only when every reader task has ended. Only
                // OperationCanceledException is caught here; any other failure leaves the method
                // after the finally block runs.
                await Task.WhenAll(readerStateTasks);
            }
            catch (OperationCanceledException exQuitTask)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(),
                    $"TrackIS Manager client unresponsive! (StartReaderStatusTasks) {exQuitTask.Message} {DateTime.Now} {Dns.GetHostName()} {CommonVariables.Instance.ServicePort}  ",
                    CommonVariables.Instance.ProgramVersion, LogEventLevel.Information, exQuitTask);
            }
            finally
            {
                // Disposal happens on every exit path, including cancellation.
                tokenSource.Dispose();
            }
        }

        /// <summary>
        /// Logs and swallows its own failures, such as an unresolvable host name, so the calling
        /// loop keeps running.
        /// </summary>
        public void PingReader(ReaderState readerState)
        {
            try
            {
                // Up to three pings are tried; the first success stops the retries.
                int pingAttempts = 3;

                using (Ping pingSender = new Ping())
                {
                    PingReply reply = null;

                    for (int i = 0; i < pingAttempts; i++)
                    {
                        reply = pingSender.Send(readerState.hostName);
                        if (reply.Status == IPStatus.Success) break;
                    }

                    // reply holds the result of the last attempt, so the reader counts as
                    // disconnected only when all three attempts failed.
                    if (reply.Status != IPStatus.Success)
                    {
                        // disconnectTime is stamped only on the move into DEAD. A reader that
                        // stays DEAD or DEREGISTERED keeps its first stamp, so the timeout counts
                        // from the first failure.
                        if (readerState.status != ReaderStateStatus.DEAD && readerState.status != ReaderStateStatus.DEREGISTERED)
                            readerState.disconnectTime = DateTime.Now;
                        readerState.status = ReaderStateStatus.DEAD;

                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), 
                            $"Reader {readerState.hostName} is disconnected! Ping failed {pingAttempts} times in row.", 
                            CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(),
                  $"TrackIS aggregator Windows Service {ex.Message} {DateTime.Now} {Dns.GetHostName()} {CommonVariables.Instance.ServicePort}",
                  CommonVariables.Instance.ProgramVersion,
                  LogEventLevel.Information,
                  ex);
            }
        }

        /// <summary>
        /// Tries to reconnect a reader by pinging it up to twice and, on an answer, connecting and
        /// configuring a fresh RFIDReader. It ends early when the existing connection turns out to
        /// be still held.
        /// </summary>
        public void ReviveReader(RFIDReader reader, ReaderState readerState)
        {
            // processingReaders is keyed by host name and guarded by lockObject. The check and the
            // set to true happen in one lock, so only one revival per host can pass this point at
            // a time.
            lock (lockObject)
            {
                if (processingReaders.TryGetValue(readerState.hostName, out var isProcessing) && isProcessing)
                {
                    return;             //Already ongoing reader revival so exit
                }

                if (!processingReaders.ContainsKey(readerState.hostName))
                {
                    processingReaders.Add(readerState.hostName, false);
                }

                // Reset to false in the outer finally, so a failed or thrown revival never leaves
                // the host blocked.
                processingReaders[readerState.hostName] = true;
            }

            try
            {
                using Ping pingSender = new Ping();

                // At most two attempts; a failed ping waits two seconds before the next one, and a
                // failed connect goes straight to the next attempt.
                for (int i = 0; i < 2; i++)
                {
                    PingReply reply = pingSender.Send(readerState.hostName);

                    if (reply.Status == IPStatus.Success)
                    {
                        RFIDReader newReader = null;
                        try
                        {

                            newReader = new RFIDReader();
                            bool result = false;

                            try
                            {
                                // A false result, or an exception without the matched message,
                                // leaves result false. The finally block then disposes the new
                                // reader and the loop moves on.
                                result = RFIDFunctions.connectReader(newReader, readerState.hostName);
                            }
                            catch (Exception exConnect)
                            {
                                // This message means the connection to the host still exists, so
                                // the old reader object is kept and no replacement is built.
                                if (exConnect.Message.Contains("Connection Already exists"))
                                {
                                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Reader {readerState.hostName} reconnected!",
                                    CommonVariables.Instance.ProgramVersion, LogEventLevel.Information, exConnect);
                                    readerState.status = ReaderStateStatus.LIVE;

                                    //Restart read operation in case we lost connection for a while and switched to deregistered status running in background
                                    RFIDReader _oldReader;
                                    lock (RFIDReaders) { _oldReader = RFIDReaders.FirstOrDefault(r => r.HostName == readerState.hostName); }
                                    // Settings saved by an earlier successful revival are reused
                                    // to restart reading. With no saved entry, or no reader for
                                    // the host, the state is set LIVE without restarting reading.
                                    if (_oldReader != null && _readerRFIDSettings.TryGetValue(readerState.hostName, out var savedSettings))
                                    {
                                        ApplyValidatedTagPreFilters(_oldReader);
                                        RFIDFunctions.startReadOperation(_oldReader, savedSettings.fastMode, savedSettings.rfState, savedSettings.antDwell, savedSettings.antPowerIdx, savedSettings.configuredPorts);
                                    }

                                    break;
                                }
                            }

                            if (result)
                            {

                                //Enable GPIs
                                newReader.Events.NotifyGPIEvent = true;
                                // GPI ports are addressed with indices 1 through Length.
                                for (int j = 1; j <= newReader.Config.GPI.Length; j++)
                                {
                                    newReader.Config.GPI[j].Enable = true;
                                }
                                // Status events are routed to Events_ReaderIOChangeStatusNotify;
                                // the GPI notify flag set above lets GPI changes arrive there.
                                newReader.Events.StatusNotify += new Events.StatusNotifyHandler(Events_ReaderIOChangeStatusNotify);

                                using (TrackIS_Entities context = new TrackIS_Entities())
                                {
                                    context.Database.Connection.ConnectionString = CommonVariables.Instance.ConnectionString;

                                    // Single needs exactly one reader row for the host and throws
                                    // on none or on duplicates; the outer catch in this block logs
                                    // that.
                                    var settingsReader = context.reader.Where(reader => reader.reader_IPv4 == readerState.hostName).Single();

                                    bool readerFastMode = settingsReader.rfid_fast_rf_mode;
                                    bool readerRfState = settingsReader.rfid_state_aware_singulation;

                                    newReader.Events.ReadNotify += new Events.ReadNotifyHandler(Events_ReadNotifyRFID);

                                    // The supported transmit power values are fetched once and
                                    // used to map each antenna's configured level to a power
                                    // index.
                                    int[] powerValues = RFIDFunctions.requestTransmitPowerValues(newReader);

                                    Dictionary<int, ushort> antennaPowerIndexes = new Dictionary<int, ushort>();
                                    HashSet<int> configuredAntennaPorts = new HashSet<int>();

                                    // Each read point's storage entry, keyed by read point id, is
                                    // filled from the database and tied to the new reader and its
                                    // GPIs.
                                    settingsReader.read_point.ToList().ForEach(_readpoint =>
                                    {
                                        // Missing values fall back to -100 for minimum RSSI and to
                                        // -1 for the analyse interval and time scope.
                                        RFIDReadDataStorageObject.storage[_readpoint.id].MinAcceptableRSSI = !_readpoint.min_acceptable_RSSI.HasValue ? -100 : _readpoint.min_acceptable_RSSI.Value;
                                        RFIDReadDataStorageObject.storage[_readpoint.id].AnalyseIntervalInms = !_readpoint.analyse_interval_in_ms.HasValue ? -1 : (int)_readpoint.analyse_interval_in_ms.Value;
                                        RFIDReadDataStorageObject.storage[_readpoint.id].AnalyseTimeScopeInms = !_readpoint.analyse_time_scope_in_ms.HasValue ? -1 : (int)_readpoint.analyse_time_scope_in_ms.Value;
                                        // getMaximumTimeScope runs a fresh database query for each
                                        // read point.
                                        RFIDReadDataStorageObject.storage[_readpoint.id].MaximumScopeOfAllReadPoints = getMaximumTimeScope();
                                        // A continuous read point gets 0 as its auto-stop time;
                                        // otherwise the stored trigger auto-stop value is used.
                                        RFIDReadDataStorageObject.storage[_readpoint.id].TriggerAutoStopInms = _readpoint.continuous ? 0 : (int)_readpoint.trigger_autostop_in_ms;
                                        RFIDReadDataStorageObject.storage[_readpoint.id].ReadPointId = _readpoint.id;
                                        RFIDReadDataStorageObject.storage[_readpoint.id].ReadPointName = _readpoint.name;

                                        RFIDReadDataStorageObject.storage[_readpoint.id].Output_on_every_analyse_interval = _readpoint.output_on_every_analyse_interval;
                                        RFIDReadDataStorageObject.storage[_readpoint.id].Output_only_best_tag = _readpoint.output_only_best_tag;
                                        RFIDReadDataStorageObject.storage[_readpoint.id].Output_on_trigger_stop = _readpoint.output_on_trigger_stop;
                                        RFIDReadDataStorageObject.storage[_readpoint.id].ValidatedTagsOnly = _readpoint.validated_tags_only;

                                        RFIDReadDataStorageObject.storage[_readpoint.id].ParentRFIDReader = newReader;
                                        RFIDReadDataStorageObject.storage[_readpoint.id].Gpis = newReader.Config.GPI;

                                        RFIDReadDataStorageObject.storage[_readpoint.id].AllowTriggerStacking = _readpoint.allow_trigger_stacking;
                                        _readpoint.antenna.ToList().ForEach(_antenna =>
                                        {
                                            if (_antenna.physical_port_number.HasValue)
                                            {
                                                int port = (int)_antenna.physical_port_number.Value;

                                                // Picks the supported power index whose value is
                                                // closest to the configured level. The level is
                                                // first cast to ushort, then to int.
                                                ushort closestIndex = SharedFunctions.FindClosestPowerIndex(powerValues, (int)(ushort)_antenna.power_level);

                                                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), new TrackIS.SharedMethods.Domain.MessageException($"Reader: {_readpoint} Antena: {port} moč nastavljena na: {closestIndex} (V nastavitvah: {_antenna.power_level})"), CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);
                                                // Keyed by physical port, so when two read points
                                                // name the same port the later one's index replaces
                                                // the earlier one.
                                                antennaPowerIndexes[port] = closestIndex; // keep as index for simplicity
                                                configuredAntennaPorts.Add(port);
                                            }
                                        });

                                        // Holds only the ports of this read point, while
                                        // configuredAntennaPorts collects the ports of all read
                                        // points on the reader.
                                        RFIDReadDataStorageObject.storage[_readpoint.id].ConfiguredAntennaPorts
                                            = new HashSet<int>(
                                                _readpoint.antenna
                                                    .Where(a => a.physical_port_number.HasValue)
                                                    .Select(a => a.physical_port_number.Value)
                                            );
                                    });

                                    // Stored by reader address so that the "Connection Already
                                    // exists" path can restart reading with the same settings.
                                    _readerRFIDSettings[settingsReader.reader_IPv4] =
                                                    (readerFastMode,
                                                    readerRfState,
                                                    (ushort)settingsReader.antenna_dwell_time,
                                                    antennaPowerIndexes,
                                                    configuredAntennaPorts);

                                    // Pre-filters are applied before startReadOperation, in the
                                    // same order the reconnect path uses.
                                    ApplyValidatedTagPreFilters(newReader);
                                    RFIDFunctions.startReadOperation(newReader, readerFastMode, readerRfState, (ushort)settingsReader.antenna_dwell_time, antennaPowerIndexes, configuredAntennaPorts);
                                }

                                // The add and the remove happen in one lock, so the status loop's
                                // lookup by host name finds either the old reader or the new one.
                                lock (RFIDReaders)
                                {
                                    RFIDReaders.Add(newReader);
                                    RFIDReaders.Remove(reader);
                                }
                                // Cleared so the finally block does not dispose the reader that
                                // now lives in RFIDReaders; the replaced reader is disposed
                                // instead.
                                newReader = null;
                                reader.Dispose();

                                readerState.status = ReaderStateStatus.LIVE;

                                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Reader {readerState.hostName} reconnected!",
                                    CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);

                                break;
                            }
                        }

                        catch (Exception ex)
                        {
                            SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(),
                                $"TrackIS aggregator Windows Service {ex.Message} {DateTime.Now} {Dns.GetHostName()} {CommonVariables.Instance.ServicePort}",
                              CommonVariables.Instance.ProgramVersion,
                              LogEventLevel.Information,
                              ex);
                        }
                        finally
                        {
                            // Disposes the new reader whenever it was not moved into RFIDReaders,
                            // whether connect failed or setup threw.
                            newReader?.Dispose();
                        }
                    }
                    else
                    {
                        Thread.Sleep(2000);
                    }
                }
            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(),
                    $"TrackIS aggregator Windows Service {ex.Message} {DateTime.Now} {Dns.GetHostName()} {CommonVariables.Instance.ServicePort}",
                    CommonVariables.Instance.ProgramVersion,
                    LogEventLevel.Information,
                    ex);
            }
            finally
            {
                lock (lockObject)
                {
                    processingReaders[readerState.hostName] = false;
                }
            }
        }

        /// <summary>
        /// Loads each file in the plugins folder as an assembly and creates the first type in it
        /// that implements ITagDataTransformation. Each result is paired with that type's name.
        /// </summary>
        public static List<Tuple<string, ITagDataTransformation>> GetTransformationPlugins()
        {
            List<Tuple<string, ITagDataTransformation>> retInstances = new();

            string pluginLocation = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plugins");

            // The folder is created when missing, so a first run returns an empty list instead of
            // throwing.
            if (!Directory.Exists(pluginLocation)) Directory.CreateDirectory(pluginLocation);

            string[] pluginFiles = Directory.GetFiles(pluginLocation);

            pluginFiles.ToList().ForEach(_pluginFile =>
           {
               // GetFiles returns full paths, and Path.Combine returns its second argument when
               // that argument is rooted. A file that cannot be loaded as an assembly throws here
               // and ends the whole method.
               Assembly assembly = Assembly.LoadFile(Path.Combine(pluginLocation, _pluginFile));

               Type pluginInterface = typeof(ITagDataTransformation);

               // Only the first matching type in each assembly is used; further implementations in
               // the same file are ignored.
               Type found = assembly.GetTypes().Where(type => pluginInterface.IsAssignableFrom(type)).FirstOrDefault();

               if (found != null)
               {
                   // Activator.CreateInstance needs a public parameterless constructor on the
                   // plugin type.
                   retInstances.Add(new Tuple<string, ITagDataTransformation>(found.Name, (ITagDataTransformation)Activator.CreateInstance(found)));
               }
           });

            return retInstances;
        }

        /// <summary>
        /// Returns the largest analyse time scope over every read point of every enabled reader, or
        /// 0 when there is none. Example: scopes 500, null and 1200 give 1200.
        /// </summary>
        private int getMaximumTimeScope()
        {
            int? maxScope = 0;

            using (TrackIS_Entities context = new TrackIS_Entities())
            {
                context.Database.Connection.ConnectionString = CommonVariables.Instance.ConnectionString;

                context.reader.Where(r => r.enabled == true).ToList().ForEach(_reader =>
                {
                    _reader.read_point.ToList().ForEach(_readPoint =>
                    {
                        // Comparing against a null scope is false, so read points without a scope
                        // are skipped.
                        if (maxScope < _readPoint.analyse_time_scope_in_ms)
                            maxScope = _readPoint.analyse_time_scope_in_ms;
                    });
                });
            }

            return maxScope.HasValue ? (int)maxScope : 0;
        }

        /// <summary>
        /// The sender is cast to the library's Events type to get the host name that StoreTagData
        /// needs with the tag data.
        /// </summary>
        private void Events_ReadNotifyRFID(object sender, Symbol.RFID3.Events.ReadEventArgs e)
        {
            string hostName = ((Events)sender).HostName;

            StoreTagData(hostName, e.ReadEventData.TagData.AntennaID, e.ReadEventData.TagData.TagID, e.ReadEventData.TagData.PeakRSSI);
        }

        /// <summary>
        /// Finds the read point and discrimination setting for a physical antenna port on an
        /// enabled reader. It scans every read point, so when a port appears more than once the
        /// last match wins; with no match, info keeps its default values.
        /// </summary>
        private ReadPointIdAndDiscrimination GetReadPointIdAndTypeOfAntenna(string hostName, ushort antennaPhysicalPort)
        {
            ReadPointIdAndDiscrimination info = new ReadPointIdAndDiscrimination();

            using (TrackIS_Entities context = new TrackIS_Entities())
            {
                context.Database.Connection.ConnectionString = CommonVariables.Instance.ConnectionString;

                context.reader.Where(r => r.enabled == true && r.reader_IPv4 == hostName).FirstOrDefault().read_point.ToList().ForEach(_readpoint =>
                {
                    _readpoint.antenna.ToList().ForEach(_antenna =>
                    {
                        // The ushort port is compared with the nullable database value, so
                        // antennas with no port number never match.
                        if (_antenna.physical_port_number == antennaPhysicalPort)
                        {
                            info.readPointId = _readpoint.id;
                            info.discrimanate = _antenna.discrimination;
                        }
                    });
                });
            }

            return info;
        }
    }
}
