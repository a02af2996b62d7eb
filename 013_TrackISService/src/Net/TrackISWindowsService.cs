/*
 * Holds the control and query entry points of a background service that drives RFID read points.
 * StartProcessLoop runs a pre-start check and, if it passes, sets aggregatorState.isRunning and
 * starts MainLoop on a new thread; StopProcessLoop cancels the reader watchdog, interrupts that
 * thread, halts per-read-point timers and cameras, and clears the flag. Most other methods refuse
 * to act while isRunning is false. Triggers and queries share RFIDReadDataStorageObject.storage,
 * keyed by read point id, which holds each point's timers, raw reads and analysis results. Query
 * results get their tag name from validTAGS (EPC to name) and, when named, one JSON output per
 * plugin in transformationInstances.
 */
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json.Linq;
using Opc.Ua;
using Opc.Ua.Client;
using S7.Net;
using Serilog;
using Symbol.RFID3;
using System.Data;
using System.Data.Entity;
using System.Diagnostics;
using System.Net.Sockets;
using System.Text.Json;
using System.Text.RegularExpressions;
using TrackIS.DataModel;
using TrackIS.Service.Domain;
using TrackIS.Service.Net.Domain;
using TrackIS.Service.Plugins;
using TrackIS.SharedMethods;

using static TrackIS.Service.Domain.RFIDReadDataStorage;
using static TrackIS.Service.Domain.RFIDReadDataStorage.RFIDData;

namespace TrackIS.Service.Net
{
    public partial class TrackISWindowsService : BackgroundService
    {
        /// <summary>
        /// Always returns false, so a caller can treat the return as the new running state.
        /// Thread.Interrupt only takes effect when the main loop thread is blocked in a wait, sleep
        /// or join, or the next time it blocks. The null-conditional operators let this run even if
        /// the service was never started.
        /// </summary>
        internal bool StopProcessLoop()
        {
            readerWatchdogTokenSource?.Cancel();
            mainServiceLoop?.Interrupt();

            // ToList copies the values into a list before iterating. Each read point's AutoStop,
            // Analyse and Hit timers are stopped so that none of them fires after the loop is
            // gone.
            RFIDReadDataStorageObject?.storage.Values.ToList().ForEach((_storage) =>
            {
                _storage.AutoStopTimer?.Stop();
                _storage.AnalyseTimer?.Stop();
                _storage.HitTimer?.Stop();
            });

            ZebraFSCameraDataStorageObject?.storage.Values.ToList().ForEach((_readPointStorage) =>
            {
                _readPointStorage.DisconnectCamera();
            });

            // The flag is cleared only after timers and cameras are halted; every trigger and
            // query method checks it and refuses work once it is false.
            aggregatorState.isRunning = false;
            NotifyClientsAboutAggregatorState(aggregatorState);

            return false;
        }

        /// <summary>
        /// Does nothing when already running and returns true in that case. Otherwise
        /// aggregatorState is replaced as a whole by the PrestartCheck result. On success the flag
        /// is set and a new MainLoop thread is started. On failure the check's status text goes to
        /// managers, clients are notified, and false is returned.
        /// </summary>
        internal bool StartProcessLoop()
        {
            if (!aggregatorState.isRunning)
            {
                //This is important if the code is started first and then restarted - we need to read the new state with new values.
                //We read the state only on start and not on any call from the DIALOG for performance reasons.
                aggregatorState = PrestartCheck();

                if (aggregatorState.prestartCheckSuccessul)
                {
                    aggregatorState.isRunning = true;
                    // Each successful start creates a fresh thread, and mainServiceLoop then
                    // refers to it, so StopProcessLoop interrupts only the most recent one.
                    mainServiceLoop = new Thread(this.MainLoop);
                    mainServiceLoop.Start();
                }
                else
                {
                    //If we have a prestart check error, we will not let start the process and give informations out.
                    SendMessageToManagers("Pre-start preverjanje spodletelo:" + Environment.NewLine + aggregatorState.prestartCheckStatusString);

                    NotifyClientsAboutAggregatorState(aggregatorState);
                }
            }

            return aggregatorState.isRunning;
        }

        /// <summary>
        /// Does not depend on isRunning and reads straight from the database. It returns one (id,
        /// name) pair for every read point of every enabled reader, or an empty list when no reader
        /// is enabled.
        /// </summary>
        internal List<Tuple<int, string>> GetReadPoints()
        {
            List<Tuple<int, string>> allReadPoints = new();

            using (var context = new TrackIS_Entities())
            {
                //Fetch connectionstring from registry
                context.Database.Connection.ConnectionString = CommonVariables.Instance.ConnectionString;

                // The read_point navigation is enumerated inside the using block, while the
                // context is still open.
                context.reader.Where(r => r.enabled == true).ToList().ForEach((_reader) =>
                {
                    _reader.read_point.ToList().ForEach((_readpoint) =>
                    {
                        allReadPoints.Add(new(item1: _readpoint.id, item2: _readpoint.name));
                    });
                });
            }

            return allReadPoints;
        }

        /// <summary>
        /// Matches events of this read point whose input's WCF_service_trigger_value equals value
        /// and whose reader is enabled. An input with trigger_rfid_reading set starts collection if
        /// it is idle, and one without it stops collection if it is running. Returns true if any
        /// start or stop happened, and false when nothing matched, nothing changed, or the process
        /// is not running.
        /// </summary>
        internal bool WebApiTrigger(int readPointId, string value)
        {
            bool foundPoint = false;

            if (aggregatorState.isRunning)
            {
                using (var context = new TrackIS_Entities())
                {
                    //Fetch connectionstring from registry
                    context.Database.Connection.ConnectionString = CommonVariables.Instance.ConnectionString;

                    // Matched events are handled in database order, and the triggered state is
                    // checked again for each one. For example, a start event and a stop event that
                    // share the same value both fire: the first turns collection on and the second
                    // turns it off.
                    context.read_point_events.Where(_events => _events.id_read_point == readPointId && _events.event_input.WCF_service_trigger_value == value && _events.read_point.reader.enabled == true).ToList().ForEach((_inputEvent) =>
                    {
                        //If we trigger for a read and we are not yet triggered, the look at the values and trigger appropriate
                        if (!RFIDReadDataStorageObject.storage[_inputEvent.id_read_point].IsDataCollectionTriggered() && _inputEvent.event_input.trigger_rfid_reading)
                        {
                            RFIDReadDataStorageObject.storage[_inputEvent.id_read_point].TriggerDataCollection(true, _inputEvent.id_event_input);
                            foundPoint = true;
                        }
                        //IF we are triggered and we want to stop triggering, then look at the values and untrigger appropriate
                        if (RFIDReadDataStorageObject.storage[_inputEvent.id_read_point].IsDataCollectionTriggered() && !_inputEvent.event_input.trigger_rfid_reading)
                        {
                            RFIDReadDataStorageObject.storage[_inputEvent.id_read_point].TriggerDataCollection(false, _inputEvent.id_event_input);
                            foundPoint = true;
                        }
                    });
                }
            }
            return foundPoint;
        }

        /// <summary>
        /// EPC prefilters are kept on a reader only when every read point attached to it accepts
        /// validated tags only. If any attached point accepts all tags, or no point is attached,
        /// the filters are removed so the reader reports every tag. The filters are built from the
        /// minimal EPC prefixes that cover all keys of validTAGS.
        /// </summary>
        private void ApplyValidatedTagPreFilters(RFIDReader reader)
        {
            // Read points are matched to this reader by reference equality on ParentRFIDReader.
            var readPointsOnReader = RFIDReadDataStorageObject.storage.Values
                .Where(rp => rp.ParentRFIDReader == reader)
                .ToList();

            // Unless every read point on this reader accepts validated tags only, clear the filters.
            if (readPointsOnReader.Count == 0 || !readPointsOnReader.All(rp => rp.ValidatedTagsOnly))
            {
                // Failures while deleting filters are swallowed, so a reader that refuses the call
                // does not abort the caller.
                try { reader.Actions.PreFilters.DeleteAll(); } catch { /* best-effort */ }
                return;
            }

            var allEpcs = validTAGS.Keys.Distinct().ToList();
            // With no validated tags the method returns early, and any prefilters already on the
            // reader are left untouched.
            if (allEpcs.Count == 0) return;

            // Collapses the EPC list into as few prefixes as possible so that fewer filters are
            // needed.
            var prefixes = RFIDFunctions.ExtractMinimalEPCPrefixes(allEpcs);

            // Above 100 prefixes, filtering is dropped entirely rather than applied in part. For
            // example, 5000 tags that collapse to 120 prefixes produce a warning, and the reader
            // is cleared to report everything.
            if (prefixes.Count > 100)
            {
                SharedFunctions.LogEvent(
                    SharedFunctions.GetCurrentMethod(),
                    $"Reader {reader.HostName}: skipping EPC prefilters — {prefixes.Count} minimal prefixes (from {allEpcs.Count} tags) exceeds limit of {100}.",
                    CommonVariables.Instance.ProgramVersion,
                    logEventLevel: Serilog.Events.LogEventLevel.Warning);
                try { reader.Actions.PreFilters.DeleteAll(); } catch { /* best-effort */ }
                return;
            }

            // Applied only on the path where every read point on the reader is validated-only and
            // the prefix count is within the limit.
            RFIDFunctions.SetEPCPreFilters(reader, prefixes);

            SharedFunctions.LogEvent(
                SharedFunctions.GetCurrentMethod(),
                $"Reader {reader.HostName}: applied {prefixes.Count} EPC prefilter(s) covering {allEpcs.Count} validated tags.",
                CommonVariables.Instance.ProgramVersion,
                Serilog.Events.LogEventLevel.Information);
        }

        /// <summary>
        /// Returns null for an unknown read point. It does not check isRunning, so the report
        /// stored last stays readable after a stop.
        /// </summary>
        internal TriggerDiagnosticsReport GetLastDiagnosticsReport(int readPointId)
        {
            if (!RFIDReadDataStorageObject.storage.ContainsKey(readPointId))
                return null;

            return RFIDReadDataStorageObject.storage[readPointId].LastDiagnosticsReport;
        }

        /// <summary>
        /// Status codes: 0 means collection was started, 1 means the process is not running, 2
        /// means an unknown read point, 3 means collection is already running on that point. The
        /// checks run in that order, so a stopped service reports 1 even for an unknown id.
        /// </summary>
        internal int TriggerReadingDirect(int readPointId)
        {
            if (!aggregatorState.isRunning)
                return 1;
            if (!RFIDReadDataStorageObject.storage.ContainsKey(readPointId))
                return 2;
            if (RFIDReadDataStorageObject.storage[readPointId].IsDataCollectionTriggered())
                return 3;

            int triggerValueId = 0;
            using (var context = new TrackIS_Entities())
            {
                context.Database.Connection.ConnectionString = CommonVariables.Instance.ConnectionString;
                // Takes the first event input configured to start reading on this read point.
                // FirstOrDefault on an int gives 0 when none is configured, and that 0 is passed
                // on as the source id.
                triggerValueId = context.read_point_events
                    .Where(rpe => rpe.id_read_point == readPointId && rpe.event_input.trigger_rfid_reading)
                    .Select(rpe => rpe.id_event_input)
                    .FirstOrDefault();
            }
            // The read point is added to _manualTriggerReadPoints before collection is triggered,
            // so the mark is already present when collection begins. The set is guarded by the
            // same lock as _scanOnlyReadPoints.
            lock (_scanOnlyLock)
            {
                _manualTriggerReadPoints.Add(readPointId);
            }
            RFIDReadDataStorageObject.storage[readPointId].TriggerDataCollection(true, triggerValueId);
            return 0;
        }

        /// <summary>
        /// Same checks, status codes and source-id lookup as TriggerReadingDirect. The difference
        /// is that the read point is marked in _scanOnlyReadPoints instead of
        /// _manualTriggerReadPoints.
        /// </summary>
        internal int TriggerScanOnly(int readPointId)
        {
            if (!aggregatorState.isRunning)
                return 1;
            if (!RFIDReadDataStorageObject.storage.ContainsKey(readPointId))
                return 2;
            if (RFIDReadDataStorageObject.storage[readPointId].IsDataCollectionTriggered())
                return 3;

            int triggerValueId = 0;
            using (var context = new TrackIS_Entities())
            {
                context.Database.Connection.ConnectionString = CommonVariables.Instance.ConnectionString;
                triggerValueId = context.read_point_events
                    .Where(rpe => rpe.id_read_point == readPointId && rpe.event_input.trigger_rfid_reading)
                    .Select(rpe => rpe.id_event_input)
                    .FirstOrDefault();
            }
            lock (_scanOnlyLock)
            {
                _scanOnlyReadPoints.Add(readPointId);
            }
            RFIDReadDataStorageObject.storage[readPointId].TriggerDataCollection(true, triggerValueId);
            return 0;
        }

        /// <summary>
        /// Runs CollectData on a new thread and joins it, so the caller blocks for the whole
        /// collection window. When running, that is at least analyseTime plus 100 ms. The result
        /// travels back through the captured local value.
        /// </summary>
        internal bool ExternalApplicationTrigger(int readPointId, int analyseTime)
        {
            bool value = false;
            var t = new Thread(() => { value = CollectData(readPointId, ref analyseTime); });
            t.Start();
            t.Join();
            return value;
        }

        /// <summary>
        /// Runs one timed collection on a read point. It saves the point's analyse interval and
        /// scope and sets both to the requested analyseTime. It then clears old reads and results,
        /// restarts the analyse timer, triggers collection with source id -1 if it is idle, sleeps,
        /// stops collection if it is still running, and restores the saved settings. Returns false
        /// when not running, when the id is unknown, or when an exception occurs.
        /// </summary>
        private bool CollectData(int readPointId, ref int analyseTime)
        {
            if (aggregatorState.isRunning)
            {
                if (!RFIDReadDataStorageObject.storage.ContainsKey(readPointId))
                {
                    return false;
                }
                else
                {
                    var _AnalyseIntervalInms = RFIDReadDataStorageObject.storage[readPointId].AnalyseIntervalInms;
                    var _analyseTimeScopeInms = RFIDReadDataStorageObject.storage[readPointId].AnalyseTimeScopeInms;

                    try
                    {
                        //We add 100 ms for the default extra time of the normal process
                        analyseTime = analyseTime + 100;

                        if (!RFIDReadDataStorageObject.storage.ContainsKey(readPointId))
                        {
                            RFIDReadDataStorageObject.storage.Add(readPointId, new RFIDData());
                        }

                        //We need to clear the array values if we have something leftover from a panic button pressed, etc.
                        RFIDReadDataStorageObject.storage[readPointId].ReadValues.Clear();
                        RFIDReadDataStorageObject.storage[readPointId].ResultOfAnalysis?.Clear();

                        // The analyse interval and scope both temporarily equal the caller's
                        // window, so the analysis covers exactly the requested time. The originals
                        // are put back in the finally block.
                        RFIDReadDataStorageObject.storage[readPointId].AnalyseIntervalInms = analyseTime - 100;
                        RFIDReadDataStorageObject.storage[readPointId].AnalyseTimeScopeInms = analyseTime - 100;

                        RFIDReadDataStorageObject.storage[readPointId].AnalyseTimer?.Stop();
                        RFIDReadDataStorageObject.storage[readPointId].AnalyseTimer?.Start();

                        //If we are not triggered, start, else, trigger the whole thing!
                        if (!RFIDReadDataStorageObject.storage[readPointId].IsDataCollectionTriggered())
                        {
                            // Uses -1 as the source input id instead of a configured event input
                            // id. The same -1 is used when stopping, so the start and the stop
                            // carry the same source.
                            RFIDReadDataStorageObject.storage[readPointId].TriggerDataCollection(true, _sourceInputTriggerId: -1);
                        }

                        //Sleep for the time we need
                        Thread.Sleep(analyseTime);

                        // Collection may already have ended during the sleep, and in that case it
                        // is not stopped a second time.
                        if (RFIDReadDataStorageObject.storage[readPointId].IsDataCollectionTriggered())
                        {
                            RFIDReadDataStorageObject.storage[readPointId].TriggerDataCollection(false, _sourceInputTriggerId: -1);
                        }
                    }
                    catch (Exception ex)
                    {

                        // Exceptions are logged at Information level, and the method reports
                        // false. The finally block below still restores the saved settings.
                        SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), ex, CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Information);
                        return false;

                    }
                    finally
                    {

                        // Restoring the settings has its own try block, so a failure here is
                        // logged instead of escaping a method that reports success or failure as a
                        // bool.
                        try
                        {
                            RFIDReadDataStorageObject.storage[readPointId].AnalyseIntervalInms = _AnalyseIntervalInms;
                            RFIDReadDataStorageObject.storage[readPointId].AnalyseTimeScopeInms = _analyseTimeScopeInms;
                        }
                        catch (Exception ex)
                        {
                            SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), ex, CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Information);
                        }
                    }

                    return true;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Works on the stored BestTagInFrame object itself, not on a copy. The tag name is
        /// refreshed from validTAGS, and is empty when the EPC is not validated. When the name is
        /// non-empty, JsonTransformations is rebuilt with one entry per plugin, in plugin order.
        /// Failures come back as a result with Error set and a message, not as an exception.
        /// </summary>
        internal TAGAnalyseResult GetBestTagOfReadpoint(int readPointId)
        {
            TAGAnalyseResult result;
            if (aggregatorState.isRunning)
            {
                try
                {
                    if (RFIDReadDataStorageObject.storage.ContainsKey(readPointId))
                    {
                        if (RFIDReadDataStorageObject.storage[readPointId].BestTagInFrame != null)
                        {
                            // The name is looked up again on every call, so a change to validTAGS
                            // is reflected the next time the result is read.
                            RFIDReadDataStorageObject.storage[readPointId].BestTagInFrame.TagName = validTAGS.ContainsKey(RFIDReadDataStorageObject.storage[readPointId].BestTagInFrame.TagEPC) ? validTAGS[RFIDReadDataStorageObject.storage[readPointId].BestTagInFrame.TagEPC] : "";

                            if (!string.IsNullOrEmpty(RFIDReadDataStorageObject.storage[readPointId].BestTagInFrame.TagName))
                            {
                                List<TransformationResult> jsonTransformations = new();
                                transformationInstances.ForEach((_pluginInstance) =>
                                {
                                    jsonTransformations.Add(new() { TransformationPluginName = _pluginInstance.Item1, TransformationJson = _pluginInstance.Item2.TransformTAGName(RFIDReadDataStorageObject.storage[readPointId].BestTagInFrame.TagName) });
                                });
                                RFIDReadDataStorageObject.storage[readPointId].BestTagInFrame.JsonTransformations = jsonTransformations;
                            }

                            // The stored instance is returned, so the caller and the storage share
                            // the same object.
                            result = RFIDReadDataStorageObject.storage[readPointId].BestTagInFrame;
                        }
                        else
                        {
                            result = new() { Error = true, ErrorMessage = "No value" };
                        }
                    }
                    else
                    {
                        result = new() { Error = true, ErrorMessage = "Invalid read point" };
                    }
                }
                catch (Exception ex)
                {
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), ex, CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Information);

                    result = new() { Error = true, ErrorMessage = ex.Message };
                }
            }
            else
            {
                result = new() { Error = true, ErrorMessage = "Process is not running" };
            }

            return result;
        }

        /// <summary>
        /// Prepares the best tag the same way as GetBestTagOfReadpoint, then flattens it into a
        /// single-level JSON object of strings. The object is serialized with System.Text.Json,
        /// parsed with Newtonsoft, and every leaf value's path becomes a key. Errors come back as a
        /// bare JSON string literal such as "No value", not as an object.
        /// </summary>
        internal string GetBestTagOfReadpointFlat(int readPointId)
        {
            string returnJsonString;
            if (aggregatorState.isRunning)
            {
                try
                {
                    if (RFIDReadDataStorageObject.storage.ContainsKey(readPointId))
                    {
                        if (RFIDReadDataStorageObject.storage[readPointId].BestTagInFrame != null)
                        {
                            RFIDReadDataStorageObject.storage[readPointId].BestTagInFrame.TagName = validTAGS.ContainsKey(RFIDReadDataStorageObject.storage[readPointId].BestTagInFrame.TagEPC) ? validTAGS[RFIDReadDataStorageObject.storage[readPointId].BestTagInFrame.TagEPC] : "";

                            if (!string.IsNullOrEmpty(RFIDReadDataStorageObject.storage[readPointId].BestTagInFrame.TagName))
                            {
                                List<TransformationResult> jsonTransformations = new();
                                transformationInstances.ForEach((_pluginInstance) =>
                                {
                                    jsonTransformations.Add(new() { TransformationPluginName = _pluginInstance.Item1, TransformationJson = _pluginInstance.Item2.TransformTAGName(RFIDReadDataStorageObject.storage[readPointId].BestTagInFrame.TagName) });
                                });
                                RFIDReadDataStorageObject.storage[readPointId].BestTagInFrame.JsonTransformations = jsonTransformations;
                            }

                            JObject value1 = JObject.Parse(JsonSerializer.Serialize(RFIDReadDataStorageObject.storage[readPointId].BestTagInFrame));
                            // Only leaf values (JValue) are collected, so nested objects and
                            // arrays are flattened into their leaves. Paths within one JSON
                            // document are unique, so ToDictionary does not meet duplicate keys
                            // here.
                            Dictionary<string, string> results = value1.Descendants().OfType<Newtonsoft.Json.Linq.JValue>().ToDictionary(jv => jv.Path, jv => jv.ToString());

                            //baked in fixup, because for some reason, Newtonsoft.Json.JsonSerializer cannot be removed and it causes problems with serialisation
                            Dictionary<string, string> displayableResults = new();
                            foreach (KeyValuePair<string, string> keyvalue in results)
                            {
                                int lastDotIndex = keyvalue.Key.LastIndexOf(".");
                                // Only the last path segment is kept. For example, "TagEPC" stays
                                // "TagEPC", and "JsonTransformations[0].TransformationPluginName"
                                // becomes "TransformationPluginName" before its index suffix is
                                // added.
                                string key = lastDotIndex > -1 ? keyvalue.Key.Substring(lastDotIndex + 1) : keyvalue.Key;

                                // An array element's index is appended, e.g.
                                // "JsonTransformations[1].TransformationJson" becomes "TransformationJson1".
                                Match number = Regex.Match(keyvalue.Key.ToString(), @"\[([0-9]+)\]\.");
                                // The regex requires "]." after the index, so it only matches
                                // array elements that have a named property after them. When a
                                // path holds several indices, the first one is used.
                                if (number.Success)
                                    key += number.Groups[1].Value;

                                // When two paths shorten to the same key, the first one
                                // encountered in document order wins and later ones are dropped.
                                if (!displayableResults.ContainsKey(key))
                                    displayableResults.Add(key, keyvalue.Value);
                            }

                            returnJsonString = JsonSerializer.Serialize(displayableResults);
                        }
                        else
                        {
                            returnJsonString = JsonSerializer.Serialize("No value");
                        }
                    }
                    else
                    {
                        returnJsonString = JsonSerializer.Serialize("Invalid read point");
                    }
                }
                catch (Exception ex)
                {
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), ex, CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Information);

                    returnJsonString = JsonSerializer.Serialize(ex.Message);
                }
            }
            else
            {
                returnJsonString = JsonSerializer.Serialize("Process is not running");
            }

            return returnJsonString;
        }

        /// <summary>
        /// The presence of BestTagInFrame decides whether results exist. The list itself is
        /// ResultOfAnalysis ordered by descending TagReadScore, with the first n entries taken. An
        /// n of zero or less gives an empty list, and an n larger than the count gives every entry.
        /// Errors come back as a one-element list whose entry has Error set.
        /// </summary>
        internal List<TAGAnalyseResult> GetBestNTagsOfReadpoint(int readPointId, int n)
        {
            List<TAGAnalyseResult> result;
            if (aggregatorState.isRunning)
            {
                try
                {
                    if (RFIDReadDataStorageObject.storage.ContainsKey(readPointId))
                    {
                        if (RFIDReadDataStorageObject.storage[readPointId].BestTagInFrame != null)
                        {
                            // The entries are the stored result objects, so transformations
                            // attached below are also written into the storage.
                            result = RFIDReadDataStorageObject.storage[readPointId].ResultOfAnalysis.OrderByDescending(tag => tag.TagReadScore).Take(n).ToList();

                            //We add this here unsure of its true benefits, because sometimes the cross-check of serialnumber in the frame analysis can mess things up
                            RFIDReadDataStorageObject.storage[readPointId].BestTagInFrame.TagName = validTAGS.ContainsKey(RFIDReadDataStorageObject.storage[readPointId].BestTagInFrame.TagEPC) ? validTAGS[RFIDReadDataStorageObject.storage[readPointId].BestTagInFrame.TagEPC] : "";

                            result.ForEach((_analyseResult) =>
                            {
                                if (!string.IsNullOrEmpty(_analyseResult.TagName))
                                {
                                    List<TransformationResult> jsonTransformations = new();
                                    transformationInstances.ForEach((_pluginInstance) =>
                                    {
                                        jsonTransformations.Add(new() { TransformationPluginName = _pluginInstance.Item1, TransformationJson = _pluginInstance.Item2.TransformTAGName(_analyseResult.TagName) });
                                    });
                                    _analyseResult.JsonTransformations = jsonTransformations;
                                }
                            });
                        }
                        else
                        {
                            result = new() { new() { Error = true, ErrorMessage = "No value" } };
                        }
                    }
                    else
                    {
                        result = new() { new() { Error = true, ErrorMessage = "Invalid read point" } };
                    }
                }
                catch (Exception ex)
                {
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), ex, CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Information);

                    result = new() { new() { Error = true, ErrorMessage = ex.Message } };
                }
            }
            else
            {
                result = new() { new() { Error = true, ErrorMessage = "Process is not running" } };
            }

            return result;
        }

        /// <summary>
        /// Refreshes TagName on every stored analysis result from validTAGS, then attaches plugin
        /// transformations to each entry that has a non-empty name. The stored list itself is
        /// returned. A null ResultOfAnalysis gives a "No value" error entry.
        /// </summary>
        internal List<TAGAnalyseResult> GetAllTagsOfReadpoint(int readPointId)
        {
            List<TAGAnalyseResult> result;
            if (aggregatorState.isRunning)
            {
                try
                {
                    if (RFIDReadDataStorageObject.storage.ContainsKey(readPointId))
                    {
                        if (RFIDReadDataStorageObject.storage[readPointId].ResultOfAnalysis != null)
                        {
                            // The names are set in a separate pass first, so the transformation
                            // pass below sees the current name of every entry.
                            RFIDReadDataStorageObject.storage[readPointId].ResultOfAnalysis.ForEach((_analyseResult) => _analyseResult.TagName = validTAGS.ContainsKey(_analyseResult.TagEPC) ? validTAGS[_analyseResult.TagEPC] : "");
                            RFIDReadDataStorageObject.storage[readPointId].ResultOfAnalysis.ForEach((_analyseResult) =>
                            {
                                if (!string.IsNullOrEmpty(_analyseResult.TagName))
                                {
                                    List<TransformationResult> jsonTransformations = new();
                                    transformationInstances.ForEach((_pluginInstance) =>
                                    {
                                        jsonTransformations.Add(new() { TransformationPluginName = _pluginInstance.Item1, TransformationJson = _pluginInstance.Item2.TransformTAGName(_analyseResult.TagName) });
                                    });
                                    _analyseResult.JsonTransformations = jsonTransformations;
                                }
                            });
                            result = RFIDReadDataStorageObject.storage[readPointId].ResultOfAnalysis;
                        }
                        else
                        {
                            result = new() { new() { Error = true, ErrorMessage = "No value" } };
                        }
                    }
                    else
                    {
                        result = new() { new() { Error = true, ErrorMessage = "Invalid read point" } };
                    }
                }
                catch (Exception ex)
                {
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), ex, CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Information);

                    result = new() { new() { Error = true, ErrorMessage = ex.Message } };
                }
            }
            else
            {
                result = new() { new() { Error = true, ErrorMessage = "Process is not running" } };
            }

            return result;
        }

        /// <summary>
        /// Collects the first tuple item (the plugin name) from GetTransformationPlugins instead of
        /// from transformationInstances, and makes no isRunning check.
        /// </summary>
        internal List<string> GetTransformationPluginNames()
        {
            List<string> transformationPlugins = new();
            GetTransformationPlugins().ForEach(_plugin => transformationPlugins.Add(_plugin.Item1));
            return transformationPlugins;
        }
    }
}
