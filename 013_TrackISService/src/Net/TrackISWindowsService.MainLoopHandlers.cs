/*
 * Holds the helper classes that the service's main loop uses for hardware events, reader setup and
 * web event output. MultiGpioHandler and MultiGpioPredicates process a GPI change from an RFID
 * reader. They record the new port state, test all conditions of the affected input event, and
 * then either start or stop RFID data collection for the read point or emit output events
 * directly. ReaderInitializer, CameraRegistrar and ReadPointConfigurator are linked through
 * ScopeHolder and ReaderHolder, so a read point's setup can reach the current reader, the shared
 * scope value and the service. WebEventBroadcaster keeps a short history of web events and copies
 * each new event to every subscribed channel.
 */
using System;
using System.Diagnostics;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TrackIS.DataModel;
using TrackIS.SharedMethods;
using TrackIS.SharedMethods.Domain;
using TrackIS.SharedMethods.Domain.Siemens;
using TrackIS.Service.Net.Domain;
using static TrackIS.Service.Net.Domain.ZebraFSCameraStorage;
using Microsoft.Extensions.Hosting;
using Serilog.Events;
using Symbol.RFID3;

namespace TrackIS.Service.Net
{
    public partial class TrackISWindowsService : BackgroundService
    {
        private sealed partial class MultiGpioHandler
        {
            internal void HandleMultiGpioEvent(multi_gpio_event _result)
            {
                // Holds the current event and this handler so its two methods can serve as LINQ
                // predicates without capturing locals.
                MultiGpioPredicates predicates = new MultiGpioPredicates();
                predicates._result = _result;
                predicates.Handler = this;

                //First add Condition for current event
                var currentEvent = Service.EventScope.Owner.multiGPIOconditions.Where(predicates.MatchesTriggerEvent).ToList();

                // Each condition for the port that just changed is passed to UpdatePortEvent
                // before the evaluation below, so the evaluation sees the new port state.
                currentEvent.ForEach(Service.EventScope.UpdatePortEvent);

                //Now Evaluate all MultiGPIO conditions and set flag for Active and Inactive Events
                var multigpio_event_Groups = Service.EventScope.Owner.multiGPIOconditions.Where(predicates.MatchesReader).GroupBy(c => c.EventId);

                // MatchesReader already restricts conditions to the single event_input_id of this
                // event, so this loop runs at most once, over every port condition of that input
                // on this reader.
                foreach (var group in multigpio_event_Groups)
                {
                    // If no event_input row has this id, the name is null and the messages below
                    // simply contain an empty name.
                    string current_input_name = Service.context.event_input.Where(_name => _name.id == group.Key).FirstOrDefault()?.name;

                    // Inputs that trigger RFID reading start or stop data collection. Other inputs
                    // only emit output events, further down.
                    if (_inputEvent.event_input.trigger_rfid_reading)
                    {
                        //TriggerInputEvent
                        bool allConditionsMet = MultiGPIOPortCondition.EvaluateConditions(group.ToList());
                        // The first pass with all conditions true starts collection. Later passes
                        // while collection is already running only extend it.
                        if (allConditionsMet)
                        {
                            // Handle the event condition met logic
                            if (!RFIDReadDataStorageObject.storage[_inputEvent.id_read_point].IsDataCollectionTriggered())
                            {
                                //if stacking trigger is allowed reset timer on every first trigger pass
                                if (RFIDReadDataStorageObject.storage[_inputEvent.id_read_point].AllowTriggerStacking)
                                {
                                    // Restarting the stack stopwatch on the first pass marks the
                                    // start of this stacked trigger.
                                    RFIDReadDataStorageObject.storage[_inputEvent.id_read_point].TriggerStackStopwatch.Restart();
                                }

                                Service.EventScope.Owner.SendMessageToManagers(" MULTI IO TRIGGER " + current_input_name + ": DATA ALL GOOD (START)"); //Vidno v WatchDog-u

                                // Records the triggering input id, so the collected data is tied
                                // to this input event.
                                RFIDReadDataStorageObject.storage[_inputEvent.id_read_point].TriggerDataCollection(true, _inputEvent.id_event_input);
                            }
                            else
                            {
                                //if stacking trigger is allowed cancel cancelationtoken for triggerstop delay
                                if (RFIDReadDataStorageObject.storage[_inputEvent.id_read_point].AllowTriggerStacking)
                                {
                                    // A pass while collection is already running cancels the read
                                    // point's pending delayed stop, so the stacked trigger continues.
                                    if (_cancellationTokenSourceDelayStoppingTrigger.TryGetValue(_inputEvent.id_read_point, out CancellationTokenSource pendingStop)) pendingStop.Cancel();
                                }

                                //Improved implementaion of autostop feature
                                RFIDReadDataStorageObject.storage[_inputEvent.id_read_point].AutoStopTimer?.Stop();//stop the autostop timer if it's running
                                // Stopping and then starting the timer makes the autostop period
                                // count again from this event.
                                RFIDReadDataStorageObject.storage[_inputEvent.id_read_point].AutoStopTimer?.Start();//restart the autostop timer between events
                            }
                        }
                        else
                        {
                            //Conditions not met (Data Not OK) 
                            //if Data Acquisition is Generaly Triggered and Autostop is not set up, stop data collection imediatelly.
                            if (RFIDReadDataStorageObject.storage[_inputEvent.id_read_point].IsDataCollectionTriggered() && RFIDReadDataStorageObject.storage[_inputEvent.id_read_point].TriggerAutoStopInms == 0)
                            {
                                // The stop is made only while collection is running and autostop
                                // is 0. With a nonzero autostop, this branch does nothing and
                                // collection keeps running.
                                if (RFIDReadDataStorageObject.storage[_inputEvent.id_read_point].AllowTriggerStacking)
                                {
                                    // With stacking, the stop is delayed by the read point's gap
                                    // time. A new all-conditions-met pass within that gap cancels
                                    // it through the token source used above.
                                    Service.EventScope.Owner.StopTriggerDataCollectionWithDelay(_inputEvent.id_read_point, _inputEvent.id_event_input, current_input_name, _inputEvent.read_point.trigger_stacking_gap_time);
                                }
                                else
                                {
                                    Service.EventScope.Owner.SendMessageToManagers(" MULTI IO TRIGGER " + current_input_name + " :DATA ALL GOOD (STOP)");

                                    RFIDReadDataStorageObject.storage[_inputEvent.id_read_point].TriggerDataCollection(false, _inputEvent.id_event_input);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Outputs are only generated when the reader that raised the event is the
                        // reader owning this read point.
                        if (RFIDReadDataStorageObject.storage[_inputEvent.id_read_point].ParentRFIDReader.HostName == (Service.EventScope.sender as Symbol.RFID3.Events).HostName)
                        {
                            bool allConditionsMet = MultiGPIOPortCondition.EvaluateConditions(group.ToList());

                            if (allConditionsMet)
                            {
                                // Ticks are 100 ns, so dividing by 10000 gives milliseconds. This
                                // throttles output to at most once per 1000 ms. Example:
                                // 12,000,000 ticks since the last emit gives 1200 ms, so output is
                                // emitted; 8,000,000 ticks gives 800 ms, so it is skipped.
                                if (((DateTime.Now.Ticks - RFIDReadDataStorageObject.storage[_inputEvent.id_read_point].LastGenerateOutputEventEmitTimestamp) / 10000) > 1000)
                                {
                                    RFIDReadDataStorageObject.storage[_inputEvent.id_read_point].LastGenerateOutputEventEmitTimestamp = DateTime.Now.Ticks;

                                    Service.EventScope.Owner.SendMessageToManagers(" MULTI IO TRIGGER " + current_input_name + ": GENERATING OUTPUT EVENTS (NO RFID Collecting)");

                                    // Stores which input caused the output before
                                    // GenerateOutputEvents runs.
                                    RFIDReadDataStorageObject.storage[_inputEvent.id_read_point].SourceInputTriggerId = _inputEvent.id_event_input;

                                    Service.EventScope.Owner.GenerateOutputEvents(_inputEvent.id_read_point, _inputEvent.id_event_input, null, false, false, false);//trigger direct output events
                                }
                            }
                            else
                            {
                                // When the conditions fail, the source is cleared to -1, the same
                                // value used for no triggering input at setup.
                                RFIDReadDataStorageObject.storage[_inputEvent.id_read_point].SourceInputTriggerId = -1;
                            }
                        }
                    }
                }
            }
        }

        private sealed class MultiGpioPredicates
        {
            public multi_gpio_event _result;
            public MultiGpioHandler Handler;

            /// <summary>
            /// Matches conditions that belong to this input event, the exact GPI port from the
            /// current status event, and the sending reader's host name.
            /// </summary>
            internal bool MatchesTriggerEvent(MultiGPIOPortCondition _targetEvent)
            {
                return _targetEvent.EventId == _result.event_input_id &&
                       _targetEvent.Port == Handler.Service.EventScope.e.StatusEventData.GPIEventData.PortNumber &&
                       _targetEvent.Hostname == (Handler.Service.EventScope.sender as Symbol.RFID3.Events).HostName;
            }

            /// <summary>
            /// Unlike MatchesTriggerEvent, this does not check the port, so it returns all of the
            /// input's conditions on this reader.
            /// </summary>
            internal bool MatchesReader(MultiGPIOPortCondition _reader)
            {
                return _reader.Hostname == (Handler.Service.EventScope.sender as Symbol.RFID3.Events).HostName &&
                       _reader.EventId == _result.event_input_id;
            }
        }

        private sealed class OutputEventHandler
        {
            public read_point_events _inputEvent;
            public ServiceContext Service;

            /// <summary>
            /// Sets the timestamp that the 1000 ms throttle in HandleMultiGpioEvent checks. Output
            /// goes to the output event's read point but carries the input event's id.
            /// </summary>
            internal void GenerateOutputEventsForReadPoint(read_point_events _outputEvent)
            {
                RFIDReadDataStorageObject.storage[_outputEvent.id_read_point].LastGenerateOutputEventEmitTimestamp = DateTime.Now.Ticks;
                Service.EventScope.Owner.GenerateOutputEvents(_outputEvent.id_read_point, _inputEvent.id_event_input, null, false, false, false);
            }
        }

        private sealed class ReaderInitializer
        {
            public TrackISWindowsService Service;
            public int PropertyIndex;

            /// <summary>
            /// Ids follow call order: each call takes PropertyIndex and then increments it. If
            /// PropertyIndex starts at 0, three properties get ids 0, 1 and 2.
            /// </summary>
            internal void AddTagAnalyseResultProperty(PropertyInfo item)
            {
                Service.ListOfTagAnalyseResultClassProperties.Add(new AnaylseResultProperties() { PropertyName = item.Name, PropertyId = PropertyIndex });
                PropertyIndex++;
            }

            internal void ConfigureReader(RFIDReader reader)
            {
                // Connects tag reads to the service handler and enables disconnect notifications
                // before reading starts.
                reader.Events.ReadNotify += Service.Events_ReadNotifyRFID;
                reader.Events.NotifyReaderDisconnectEvent = true;

                // Settings are looked up by the reader's host name, and their five tuple items
                // become the arguments of startReadOperation.
                _readerRFIDSettings.TryGetValue(reader.HostName, out var readerSettings);

                // Tag pre-filters are applied before the read operation starts.
                Service.ApplyValidatedTagPreFilters(reader);
                RFIDFunctions.startReadOperation(reader, readerSettings.Item1, readerSettings.Item2, readerSettings.Item3, readerSettings.Item4, readerSettings.Item5);
            }

            internal void RunDatabasePolling() => Service.DatabasePollingLoop(DatabaseInputEventStorageObject.storage);

            /// <summary>
            /// Turns each multi_gpio_event row of the input into a MultiGPIOPortCondition, keyed by
            /// input id, reader host name and port. These are the conditions that
            /// HandleMultiGpioEvent later filters and evaluates.
            /// </summary>
            internal void LoadMultiGpioConditions(read_point_events _inputEvent)
            {
                _inputEvent.event_input.multi_gpio_event.ToList().ForEach(_multiEvent =>
                {
                    MultiGPIOPortCondition condition = new MultiGPIOPortCondition();
                    condition.EventId = _inputEvent.id_event_input;
                    condition.Hostname = RFIDReadDataStorageObject.storage[_inputEvent.id_read_point].ParentRFIDReader.HostName;
                    condition.Port = _multiEvent.port;
                    // A null condition becomes None. Any other value is parsed by its name into
                    // the enum, and a name not in the enum makes Enum.Parse throw.
                    condition.Condition = _multiEvent.condition == null
                        ? MultiGPIOPortCondition.LogicalCondition.None
                        : (MultiGPIOPortCondition.LogicalCondition)Enum.Parse(typeof(MultiGPIOPortCondition.LogicalCondition), _multiEvent.condition.ToString());
                    // Only a value that converts to 1 requires the port to be true. Every other
                    // value requires it to be false.
                    condition.PortRequiredValue = Convert.ToInt32(_multiEvent.value) == 1;
                    condition.Sequence = _multiEvent.sequence_number;
                    // Reading .Value requires the nullable sequence flag to be set for every input
                    // that has multi-GPIO rows.
                    condition.SequenceMatters = _inputEvent.event_input.multi_gpio_event_event_sequence_matters.Value;

                    Service.multiGPIOconditions.Add(condition);
                });
            }

            /// <summary>
            /// Detaching the read handler runs in its own try, so a failure there still lets the
            /// stop and disconnect run.
            /// </summary>
            internal void DisconnectReader(RFIDReader reader)
            {
                try
                {
                    reader.Events.ReadNotify -= Service.Events_ReadNotifyRFID;
                }
                catch
                {
                }

                try
                {
                    // Reading is stopped before disconnecting. An exception from either step is
                    // logged and not rethrown.
                    RFIDFunctions.stopReadOperation(reader);
                    reader.Disconnect();
                }
                catch (Exception ex)
                {
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format("Generalna napaka pri odklopu čitalcev (glavna zanka). Napaka {0}, stack trace {1}", ex.Message, ex.StackTrace), CommonVariables.Instance.ProgramVersion, LogEventLevel.Information, ex);
                }
            }
        }

        /// <summary>
        /// Shared link that gives camera and read-point setup access to the largest analyse scope
        /// and the reader initializer.
        /// </summary>
        private sealed class ScopeHolder
        {
            public int maximumScopeOfAllReadPoints;
            public ReaderInitializer ReaderInitializer;
        }

        private sealed class CameraRegistrar
        {
            public reader currReader;
            public ScopeHolder ScopeHolder;

            /// <summary>
            /// Registers one camera per read point id, using the current reader's IPv4 address and
            /// port. The event id is the first read_point_events entry, or -1 if the read point has
            /// none.
            /// </summary>
            internal void AddZebraFSCamera(read_point _readpoint)
            {
                int eventInputId = -1;

                if (_readpoint.read_point_events.Count > 0)
                {
                    eventInputId = _readpoint.read_point_events.First().id_event_input;
                }

                ZebraFSCameraDataStorageObject.storage.Add(_readpoint.id, new ZebraFSCamera(currReader.reader_IPv4, currReader.port.Value, _readpoint.id, eventInputId));
            }
        }

        private sealed class ReaderHolder
        {
            public RFIDReader newReader;
            public CameraRegistrar CameraRegistrar;
        }

        /// <summary>
        /// The power table, the port-to-power-index map and the configured-port set are shared by
        /// all read points configured through this instance.
        /// </summary>
        private sealed class ReadPointConfigurator
        {
            public int[] powerValues;
            public Dictionary<int, ushort> antennaPowerIndexes;
            public HashSet<int> configuredAntennaPorts;
            public ReaderHolder ReaderHolder;

            internal void InitializeReadPointStorage(read_point _readpoint)
            {
                var readData = new TrackIS.Service.Domain.RFIDReadDataStorage.RFIDData();
                // The object is added to storage first and then filled in. The stored entry is
                // this same instance, so it ends up fully set.
                RFIDReadDataStorageObject.storage.Add(_readpoint.id, readData);

                // Missing values fall back to an RSSI floor of -100 and intervals of -1.
                readData.MinAcceptableRSSI = _readpoint.min_acceptable_RSSI ?? -100;
                readData.AnalyseIntervalInms = _readpoint.analyse_interval_in_ms ?? -1;
                readData.AnalyseTimeScopeInms = _readpoint.analyse_time_scope_in_ms ?? -1;
                readData.MaximumScopeOfAllReadPoints = ReaderHolder.CameraRegistrar.ScopeHolder.maximumScopeOfAllReadPoints;
                // A continuous read point gets an autostop of 0, and the next line starts its
                // collection immediately with source -1. A triggered read point starts idle.
                readData.TriggerAutoStopInms = _readpoint.continuous ? 0 : _readpoint.trigger_autostop_in_ms;
                readData.ReadPointId = _readpoint.id;
                readData.ReadPointName = _readpoint.name;
                readData.Output_on_every_analyse_interval = _readpoint.output_on_every_analyse_interval;
                readData.Output_only_best_tag = _readpoint.output_only_best_tag;
                readData.Output_on_trigger_stop = _readpoint.output_on_trigger_stop;
                readData.TriggerDataCollection(_readpoint.continuous, -1);
                readData.ValidatedTagsOnly = _readpoint.validated_tags_only;
                readData.ParentRFIDReader = ReaderHolder.newReader;
                readData.Gpis = ReaderHolder.newReader.Config.GPI;
                readData.ExcludeStaticTags = _readpoint.exclude_static_tags;
                readData.StaticTagTresholdInms = _readpoint.static_tag_treshold_in_ms;
                readData.AllowTriggerStacking = _readpoint.allow_trigger_stacking;

                _readpoint.antenna.ToList().ForEach(_antenna =>
                {
                    if (_antenna.physical_port_number.HasValue)
                    {
                        int physicalPort = _antenna.physical_port_number.Value;
                        // The configured power level is mapped to an index in the reader's
                        // powerValues table, and that index is what the map stores.
                        ushort powerIndex = SharedFunctions.FindClosestPowerIndex(powerValues, (ushort)_antenna.power_level);
                        reader currReader = ReaderHolder.CameraRegistrar.currReader;

                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), new MessageException($"Reader: {currReader.name} ({currReader.reader_IPv4}) Antena: {physicalPort} moč nastavljena na: {powerIndex} (V nastavitvah: {_antenna.power_level})"), CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);

                        // If two antennas use the same physical port, the later one's power index
                        // replaces the earlier one. The set keeps the port only once.
                        antennaPowerIndexes[physicalPort] = powerIndex;
                        configuredAntennaPorts.Add(physicalPort);

                        // One entry per antenna that has a physical port, linking the port and its
                        // discrimination setting to this read point and the reader's IPv4 address.
                        ReaderHolder.CameraRegistrar.ScopeHolder.ReaderInitializer.Service.readPointIdAndDiscriminationsList.Add(new TrackIS.Service.Domain.ReadPointIdAndDiscrimination()
                        {
                            readPointId = _readpoint.id,
                            readPointName = _readpoint.name,
                            antennaPhysicalPort = _antenna.physical_port_number,
                            discrimanate = _antenna.discrimination,
                            hostName = currReader.reader_IPv4
                        });
                    }
                });

                // Contains only this read point's ports. The shared configuredAntennaPorts
                // collects ports across read points.
                readData.ConfiguredAntennaPorts = new HashSet<int>(_readpoint.antenna.Where(a => a.physical_port_number.HasValue).Select(a => a.physical_port_number.Value));
            }
        }

        private sealed class SiemensPollingHandler
        {
            public List<SiemensInputEvent> siemensEvents;
            public ReaderInitializer ReaderInitializer;

            internal void RunSiemensPolling() => ReaderInitializer.Service.SiemensPollingLoop(siemensEvents);
        }
    }

    public class WebEventBroadcaster
    {
        /// <summary>
        /// History is capped at MaxHistory entries, oldest first. New subscribers do not receive
        /// it; they can read it through GetHistory.
        /// </summary>
        private readonly ConcurrentQueue<WebEventEntry> _history = new ConcurrentQueue<WebEventEntry>();
        private readonly List<System.Threading.Channels.Channel<WebEventEntry>> _subscribers = new List<System.Threading.Channels.Channel<WebEventEntry>>();
        private readonly object _lock = new object();
        private const int MaxHistory = 200;

        public void Broadcast(WebEventEntry entry)
        {
            // History is trimmed outside the lock, so concurrent broadcasts can leave it above 200
            // for a moment before later trimming.
            _history.Enqueue(entry);
            while (_history.Count > MaxHistory)
                _history.TryDequeue(out _);

            lock (_lock)
            {
                // Subscriber channels are unbounded, so TryWrite does not drop entries for lack of
                // space. It fails only for a channel whose writer was completed.
                foreach (var sub in _subscribers)
                    sub.Writer.TryWrite(entry);
            }
        }

        /// <summary>
        /// Returns a copy of the queue, so callers can enumerate it while broadcasts continue.
        /// </summary>
        public IReadOnlyList<WebEventEntry> GetHistory() => _history.ToList();

        public System.Threading.Channels.Channel<WebEventEntry> Subscribe()
        {
            // Each subscriber gets its own channel and reads from it on its own.
            var ch = System.Threading.Channels.Channel.CreateUnbounded<WebEventEntry>();
            lock (_lock) _subscribers.Add(ch);
            return ch;
        }

        public void Unsubscribe(System.Threading.Channels.Channel<WebEventEntry> ch)
        {
            lock (_lock) _subscribers.Remove(ch);
            // Completing the writer after removing the channel ends readers waiting on it, and no
            // further broadcasts reach it.
            ch.Writer.TryComplete();
        }
    }
}
