/*
 * Loads service settings into the shared CommonVariables singleton, then on host start upgrades
 * the database, caches tag names, loads transformation plugins, attaches the static result
 * handlers and starts the polling controller and log cleanup. When the process is started,
 * MainLoop builds the RFID readers, Zebra FS cameras, read points and input events from the
 * enabled database rows, starts a Siemens and a database polling thread plus a reader watchdog,
 * and then sleeps until aggregatorState.isRunning turns false or the thread is interrupted. Its
 * finally block disconnects every RFID reader it added. StopAsync undoes the startup in reverse:
 * it cancels log cleanup, stops polling and the process loop, and detaches the handlers.
 */
using System.Collections.Concurrent;
using System.Reflection;
using S7.Net;
using Serilog.Events;
using Symbol.RFID3;
using TrackIS.DataModel;
using TrackIS.Service.CustomEventArgs;
using TrackIS.Service.Domain;
using TrackIS.Service.Net.Domain;
using TrackIS.Service.Plugins;
using TrackIS.Service.PollingThreadController;
using TrackIS.SharedMethods;
using TrackIS.SharedMethods.Domain;
using TrackIS.SharedMethods.Domain.Siemens;
using static Symbol.RFID3.Events;

namespace TrackIS.Service.Net
{
    /// <summary>
    /// The start and stop of the service: settings, database upgrade, the shared storage objects
    /// and the main processing loop that connects the readers and starts the polling threads.
    /// </summary>
    public partial class TrackISWindowsService : BackgroundService
    {
        /// <summary>
        /// Static, so all threads share these objects; MainLoop swaps the RFID and camera storage
        /// for new instances at each start, so a reference taken earlier still points at the
        /// previous run's storage.
        /// </summary>
        public static RFIDReadDataStorage RFIDReadDataStorageObject = new RFIDReadDataStorage();
        public static ZebraFSCameraStorage ZebraFSCameraDataStorageObject = new ZebraFSCameraStorage();
        /// <summary>
        /// Replaced at the end of MainLoop's setup with only the type 1 input events that belong to
        /// a read point on an enabled reader.
        /// </summary>
        public static DatabaseEventInputStorage DatabaseInputEventStorageObject = new DatabaseEventInputStorage();
        /// <summary>
        /// Plain static delegate fields; ExecuteAsync adds this service's handlers and StopAsync
        /// removes them again.
        /// </summary>
        public static EventHandler<TagAnalysisEventArgs> AnalyseResultEvent;
        public static EventHandler<TagHitCountEventArgs> HitCountEvent;
        public static EventHandler<ReaderGPIStateEventArgs> GPIStatusEvent;
        private static readonly ConcurrentDictionary<int, CancellationTokenSource> _cancellationTokenSourceDelayStoppingTrigger = new();

        /// <summary>
        /// isRunning drives MainLoop's wait loop; the error path in MainLoop sets it false and
        /// stores the message in RFIDReadersConnectErrorsString.
        /// </summary>
        private AggregatorState aggregatorState = new AggregatorState();
        /// <summary>
        /// A request that runs past five seconds is cancelled with a TaskCanceledException.
        /// </summary>
        private readonly HttpClient httpClient = new HttpClient() { Timeout = TimeSpan.FromSeconds(5) };
        private readonly List<Uri> unresponsiveURIs = new List<Uri>();
        private List<ReadPointIdAndDiscrimination> readPointIdAndDiscriminationsList = new List<ReadPointIdAndDiscrimination>();
        private List<MultiGPIOPortCondition> multiGPIOconditions = new List<MultiGPIOPortCondition>();
        private List<AnaylseResultProperties> ListOfTagAnalyseResultClassProperties = new List<AnaylseResultProperties>();
        private List<Tuple<string, ITagDataTransformation>> transformationInstances = new List<Tuple<string, ITagDataTransformation>>();
        private Thread mainServiceLoop;
        /// <summary>
        /// Stays null for a run with no RFID readers, because the watchdog is then not started.
        /// </summary>
        private CancellationTokenSource readerWatchdogTokenSource;
        /// <summary>
        /// Created once and cancelled in StopAsync; a cancelled source cannot be reset, so log
        /// cleanup cannot restart on the same service instance.
        /// </summary>
        private readonly CancellationTokenSource logCleanupTokenSource = new CancellationTokenSource();
        private readonly object lockObject = new object();
        /// <summary>
        /// Minutes a DEAD reader waits before it is reported as DEREGISTERED.
        /// </summary>
        private int dissconnectTimeout = 5;
        private readonly object _scanOnlyLock = new object();
        private readonly HashSet<int> _scanOnlyReadPoints = new HashSet<int>();
        private readonly HashSet<int> _manualTriggerReadPoints = new HashSet<int>();
        private readonly WebEventBroadcaster _webEventBroadcaster = new WebEventBroadcaster();

        /// <summary>
        /// Reads TrackIS.Service.Config.xml (written with defaults when missing) into CommonVariables.
        /// </summary>
        public static void LoadServiceSettings()
        {
            // Every database context below takes its connection string from CommonVariables, so
            // these values must be in place before ExecuteAsync runs.
            ServiceSettings.Settings settings = new ServiceSettings().LoadSettings();

            // The assembly version is appended as-is, so the text carries all of its dot-separated
            // parts.
            CommonVariables.Instance.ProgramVersion = "TrackIS Service v." + Assembly.GetExecutingAssembly().GetName().Version;
            CommonVariables.Instance.AggregatorHostName = GetAggregatorHostName();
            CommonVariables.Instance.ConnectionString = settings.SQLConnectionString;
            CommonVariables.Instance.ServiceIP = settings.DefaultServiceIP;
            CommonVariables.Instance.ServicePort = settings.DefaultServiceCommandPort;
            CommonVariables.Instance.AutomaticProcessStart = settings.AutomaticProcessStart;
            CommonVariables.Instance.LogClientMessages = settings.LogClientMessages;
            CommonVariables.Instance.RunInProduction = settings.RunInProduction;
            CommonVariables.Instance.TPVKTLSettings = settings.TPVKTLSettings;
            CommonVariables.Instance.SAPSettings = settings.SAPSettings;
            CommonVariables.Instance.SwaggerSettings = settings.SwaggerSettings;
        }

        /// <summary>
        /// Returns the live object, not a copy, so a caller sees and can change the running state.
        /// </summary>
        internal AggregatorState GetAggregatorState()
        {
            return aggregatorState;
        }

        /// <summary>
        /// Maps each EPC to its name in validTAGS; an unknown EPC stays as it is.
        /// </summary>
        public static List<string> GetValidTagsNames(List<string> tags)
        {
            // A null list gives an empty list; for example ["A","B"] with validTAGS holding only
            // A→"Pallet" gives ["Pallet","B"].
            return tags?.Select(tag => validTAGS.TryGetValue(tag, out string name) ? name : tag).ToList() ?? new List<string>();
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            try
            {
                // The schema check runs before any query, so the reads below run against the
                // upgraded tables.
                CheckDatabaseAndUpgrade();

                using (var context = new TrackIS_Entities())
                {
                    context.Database.Connection.ConnectionString = CommonVariables.Instance.ConnectionString;
                    // The whole rfid table is loaded, then grouped so that duplicate tag_id rows
                    // cannot make ToDictionary throw; for two rows with the same tag_id named "a"
                    // and "b", the first one returned wins, giving "a".
                    validTAGS = context.rfid.ToList().GroupBy(tag => tag.tag_id).ToDictionary(group => group.Key, group => group.First().name);
                }

                transformationInstances = GetTransformationPlugins();

                // The handlers are attached before StartProcessLoop, so results raised once the
                // readers run find them in place.
                AnalyseResultEvent += Event_AnalyseResultReceived;
                HitCountEvent += Event_HitCountResultReceived;
                GPIStatusEvent += Event_GPIStatusReceived;

                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"{CommonVariables.Instance.ProgramVersion} started on {CommonVariables.Instance.AggregatorHostName}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);

                // With this off, only the polling controller and log cleanup start; readers and
                // cameras stay unconnected until the process is started by other means.
                if (CommonVariables.Instance.AutomaticProcessStart)
                {
                    StartProcessLoop();
                }

                // Starts whether or not the process loop was started.
                pollingThreadController = new PollingActionsThreadController();
                pollingThreadController.StartTasks();

                // ExecuteAsync does not return until this task completes; stoppingToken is not
                // used, and StopAsync ends the wait by cancelling logCleanupTokenSource.
                await SharedFunctions.ScheduleLogCleanupTask(CommonVariables.Instance.ConnectionString, logCleanupTokenSource);
            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "Start of the service failed: " + ex.Message, CommonVariables.Instance.ProgramVersion, LogEventLevel.Fatal, ex);
                // Rethrowing leaves the ExecuteAsync task faulted so the host sees the failure,
                // and the exit code records it for the process.
                Environment.ExitCode = 1;
                throw;
            }
        }

        public override async Task StopAsync(CancellationToken cancellationToken)
        {
            // Log cleanup is cancelled first, then polling and the process loop; base.StopAsync
            // runs last, cancels stoppingToken and waits for ExecuteAsync to finish.
            logCleanupTokenSource.Cancel();
            pollingThreadController?.StopTasks();
            // StopProcessLoop is called only while the process is running.
            if (aggregatorState.isRunning)
            {
                StopProcessLoop();
            }
            AnalyseResultEvent -= Event_AnalyseResultReceived;
            HitCountEvent -= Event_HitCountResultReceived;
            GPIStatusEvent -= Event_GPIStatusReceived;
            await base.StopAsync(cancellationToken);
        }

        /// <summary>
        /// Runs while the process is started: sets up readers, read points, cameras and input
        /// events from the database, starts the Siemens and database polling threads and the reader
        /// watchdog, and disconnects the readers when StopProcessLoop interrupts it.
        /// </summary>
        private void MainLoop()
        {
            // This one initializer is shared by the read point setup, the Siemens polling handler
            // and the database polling thread.
            ReaderInitializer readerInitializer = new ReaderInitializer() { Service = this, PropertyIndex = 0 };
            List<Thread> pollingThreads = new List<Thread>();

            try
            {
                // Cleared first so that a restarted loop does not add each TAGAnalyseResult
                // property a second time.
                ListOfTagAnalyseResultClassProperties.Clear();
                typeof(TAGAnalyseResult).GetProperties().ToList().ForEach(readerInitializer.AddTagAnalyseResultProperty);

                // The storage objects and lists are replaced together under
                // synchronization_locker, so another thread holding that lock never sees a
                // half-replaced set.
                lock (synchronization_locker)
                {
                    RFIDReadDataStorageObject = new RFIDReadDataStorage();
                    ZebraFSCameraDataStorageObject = new ZebraFSCameraStorage();
                    readPointIdAndDiscriminationsList = new List<ReadPointIdAndDiscrimination>();
                    multiGPIOconditions = new List<MultiGPIOPortCondition>();
                }

                List<SiemensInputEvent> siemensEvents = new List<SiemensInputEvent>();

                using (var context = new TrackIS_Entities())
                {
                    context.Database.Connection.ConnectionString = CommonVariables.Instance.ConnectionString;

                    // The maximum time scope over all read points is computed once per run and
                    // shared by every camera and reader set up below.
                    ScopeHolder scopeHolder = new ScopeHolder() { maximumScopeOfAllReadPoints = getMaximumTimeScope(), ReaderInitializer = readerInitializer };

                    // ToList loads the enabled readers first, so the context is free for the
                    // navigation and event queries made inside the loop.
                    foreach (reader currReader in context.reader.Where(r => r.enabled == true).ToList())
                    {
                        CameraRegistrar cameraRegistrar = new CameraRegistrar() { currReader = currReader, ScopeHolder = scopeHolder };

                        // Reader types 20 to 40 are Zebra FS cameras; they connect over plain TCP.
                        if (currReader.id_reader_type >= 20 && currReader.id_reader_type <= 40)
                        {
                            currReader.read_point.ToList().ForEach(cameraRegistrar.AddZebraFSCamera);
                            // Cameras skip the RFID path entirely, so they never enter RFIDReaders
                            // and are not disconnected by the finally block.
                            continue;
                        }

                        ReaderHolder readerHolder = new ReaderHolder() { newReader = new RFIDReader(), CameraRegistrar = cameraRegistrar };
                        // The connection is made before any Config or Events access on the reader
                        // object.
                        RFIDFunctions.connectReader(readerHolder.newReader, currReader.reader_IPv4);

                        readerHolder.newReader.Events.NotifyGPIEvent = true;
                        // Indexes run from 1 to Length inclusive; a reader reporting four GPI
                        // ports enables GPI[1] through GPI[4].
                        for (int j = 1; j <= readerHolder.newReader.Config.GPI.Length; j++)
                        {
                            readerHolder.newReader.Config.GPI[j].Enable = true;
                        }
                        // GPI changes reported by the reader arrive through this handler.
                        readerHolder.newReader.Events.StatusNotify += new StatusNotifyHandler(Events_ReaderIOChangeStatusNotify);

                        // Transmit power values are requested once per reader; the dictionary and
                        // set fill up as each of its read points is configured.
                        ReadPointConfigurator readPointConfigurator = new ReadPointConfigurator()
                        {
                            powerValues = RFIDFunctions.requestTransmitPowerValues(readerHolder.newReader),
                            antennaPowerIndexes = new Dictionary<int, ushort>(),
                            configuredAntennaPorts = new HashSet<int>(),
                            ReaderHolder = readerHolder
                        };
                        currReader.read_point.ToList().ForEach(readPointConfigurator.InitializeReadPointStorage);

                        // Keyed by IP address, so a second enabled reader with the same IP
                        // replaces the first entry; the ushort cast keeps only the low 16 bits of
                        // the dwell time.
                        _readerRFIDSettings[currReader.reader_IPv4] = (currReader.rfid_fast_rf_mode, currReader.rfid_state_aware_singulation, (ushort)currReader.antenna_dwell_time, readPointConfigurator.antennaPowerIndexes, readPointConfigurator.configuredAntennaPorts);

                        // A reader joins the list only after its read points are set up; if an
                        // earlier step throws, it is not in the list the finally block
                        // disconnects.
                        RFIDReaders.Add(readerHolder.newReader);
                        readerInitializer.ConfigureReader(readerHolder.newReader);
                    }

                    // Only input types 4, 2 and 5 are handled here; any other type id matches no
                    // case and is skipped, and type 1 is loaded below.
                    foreach (read_point_events inputEvent in context.read_point_events.Where(e => e.read_point.reader.enabled == true).ToList())
                    {
                        event_input input = inputEvent.event_input;

                        switch (input.id_input_event_type)
                        {
                            case 4: //MULTI_IO_PORT
                                readerInitializer.LoadMultiGpioConditions(inputEvent);
                                break;
                            case 2: //SIEMENS
                                // A single Siemens event carries no condition, so null is passed.
                                siemensEvents.Add(NewSiemensInputEvent(inputEvent, input.siemens_IPv4, input.siemens_field_definition, input.siemens_vartype, input.siemens_data_trigger_value, null));
                                break;
                            case 5: //MULTI_SIEMENS
                                // Each multi-Siemens row becomes its own SiemensInputEvent with
                                // its own PLC address and condition, all sharing the same read
                                // point and input event.
                                input.multi_siemens_event.ToList().ForEach(_multiEvent => siemensEvents.Add(NewSiemensInputEvent(inputEvent, _multiEvent.siemens_IPv4, _multiEvent.siemens_field_definition, _multiEvent.siemens_vartype, _multiEvent.siemens_data_trigger_value, _multiEvent.condition)));
                                break;
                        }
                    }

                    DatabaseInputEventStorageObject = new DatabaseEventInputStorage(context.event_input.Where(e => e.id_input_event_type == 1 && e.read_point_events.Any(rpe => rpe.read_point.reader.enabled == true)).ToList());
                }

                SiemensPollingHandler siemensPollingHandler = new SiemensPollingHandler() { siemensEvents = siemensEvents, ReaderInitializer = readerInitializer };
                // Background threads do not keep the process alive; they are not stored anywhere
                // that StopProcessLoop can reach.
                pollingThreads.Add(new Thread(siemensPollingHandler.RunSiemensPolling) { IsBackground = true });
                pollingThreads.Add(new Thread(readerInitializer.RunDatabasePolling) { IsBackground = true });
                pollingThreads.ForEach(thread => thread.Start());

                // The watchdog disposes its token source when its reader tasks end, at once when there
                // are no RFID readers (cameras only), so it runs only with readers.
                readerWatchdogTokenSource = RFIDReaders.Count > 0 ? new CancellationTokenSource() : null;
                if (readerWatchdogTokenSource != null)
                {
                    // Not awaited; the watchdog runs on its own until its token source is
                    // cancelled.
                    _ = StartReaderStatusTasks(readerWatchdogTokenSource);
                }

                NotifyClientsAboutAggregatorState(aggregatorState);

                // isRunning is checked once a second, so stopping through the flag alone can take
                // up to a second before the readers are disconnected.
                while (aggregatorState.isRunning)
                {
                    Thread.Sleep(1000);
                }
            }
            catch (ThreadInterruptedException)
            {
                // StopProcessLoop interrupts the loop to stop the process.
            }
            catch (Exception ex)
            {
                // Marking the state as stopped with the error text lets clients see why the
                // process ended.
                aggregatorState.isRunning = false;
                aggregatorState.RFIDReadersConnectErrorsString = ex.Message;
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "Main loop stopped with an error: " + ex.Message, CommonVariables.Instance.ProgramVersion, LogEventLevel.Error, ex);
                SendMessageToManagers("Napaka v glavni zanki: " + ex.Message);
                NotifyClientsAboutAggregatorState(aggregatorState);
            }
            finally
            {
                // Runs on a normal end, an interrupt and an error alike; iterating over a copy
                // keeps the enumeration valid while the list is cleared right after.
                RFIDReaders.ToList().ForEach(readerInitializer.DisconnectReader);
                RFIDReaders.Clear();
            }
        }

        /// <summary>
        /// Enum.Parse throws ArgumentException for a type name VarType does not define; MainLoop's
        /// catch then stops the whole run, and both name fields receive the input event name.
        /// </summary>
        private static SiemensInputEvent NewSiemensInputEvent(read_point_events inputEvent, string ip, string fieldDefinition, string varType, string triggerValue, string condition)
        {
            return new SiemensInputEvent()
            {
                siemens_IPv4 = ip,
                siemens_field_definition = fieldDefinition,
                siemens_var_type = (VarType)Enum.Parse(typeof(VarType), varType),
                siemens_data_trigger_value = triggerValue,
                readpoint_id = inputEvent.id_read_point,
                readpoint_name = inputEvent.read_point.name,
                id_event_input = inputEvent.id_event_input,
                name = inputEvent.event_input.name,
                event_input_name = inputEvent.event_input.name,
                negative_event = inputEvent.negative_event,
                condition = condition
            };
        }

        /// <summary>
        /// What the multi-GPIO handler sees of one GPI change: the service, the database context
        /// and the event that raised it.
        /// </summary>
        private sealed class ServiceContext
        {
            /// <summary>
            /// The database context in use while a GPI change is handled.
            /// </summary>
            public TrackIS_Entities context;
            public GpioEventScope EventScope;
        }

        /// <summary>
        /// Captures the sender and arguments of one reader status notification, so each condition
        /// it touches can be updated from the same event data.
        /// </summary>
        private sealed class GpioEventScope
        {
            public TrackISWindowsService Owner;
            public object sender;
            public StatusEventArgs e;

            /// <summary>
            /// Stores the new state and time of the port that changed, so the conditions are evaluated with it.
            /// </summary>
            internal void UpdatePortEvent(MultiGPIOPortCondition condition)
            {
                // DateTime.Now.Ticks is local time in 100-nanosecond units, so conditions can be
                // compared by when their port last changed.
                condition.PortValue = e.StatusEventData.GPIEventData.GPIPortState;
                condition.Timestamp = DateTime.Now.Ticks;
            }
        }

        private sealed partial class MultiGpioHandler
        {
            /// <summary>
            /// Gives the handler the database context and the GPI event scope of the change being
            /// processed.
            /// </summary>
            public ServiceContext Service;
            public read_point_events _inputEvent;
        }
    }
}
