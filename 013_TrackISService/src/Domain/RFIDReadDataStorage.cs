/*
 * Keeps a buffer of RFID tag reads for each read point in a dictionary keyed by read point id, and
 * turns those reads into per-tag scores, trigger-frame results, per-second hit statistics and
 * stop-time diagnostics. Each RFIDData takes samples through StoreData and ReadPointHitCount into
 * three time-ordered queues and a hit queue, while two one-second timers emit hit statistics and
 * prune old samples. TriggerDataCollection opens and closes a collection frame. On start it trims
 * the read buffer and can start a one-shot auto-stop timer and a repeating analysis timer; on
 * stop, with output enabled, it runs a final analysis and builds a TriggerDiagnosticsReport.
 * AnalyseData scores tags from the read queue and looks at the other read points' latest results
 * through the service-wide storage, so a contested best tag goes to the read point that scored it
 * higher. The timer paths access the queues under the service-wide synchronization_locker.
 */
using Serilog.Events;
using Symbol.RFID3;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using TrackIS.Service.CustomEventArgs;
using TrackIS.Service.Net;
using TrackIS.SharedMethods;
using System.Linq;

namespace TrackIS.Service.Domain
{
    /// <summary>
    /// The service keeps one instance, reachable as
    /// TrackISWindowsService.RFIDReadDataStorageObject. AnalyseData and BuildDiagnosticsReport go
    /// through that instance to reach the sibling read points.
    /// </summary>
    public class RFIDReadDataStorage
    {
        /// <summary>
        /// Returns false instead of throwing when the service-wide storage object or its dictionary
        /// is not created yet. Both null-conditional steps, followed by the == true comparison,
        /// turn a null result into false.
        /// </summary>
        public static bool StorageContains(int readPointId)
        {
            return TrackIS.Service.Net.TrackISWindowsService.RFIDReadDataStorageObject?.storage?.ContainsKey(readPointId) == true;
        }
        /// <summary>
        /// Keyed by read point id. AnalyseData skips its own key when it searches for competing
        /// scores, so each read point must be stored under the same id as its RFIDData.readPointId.
        /// </summary>
        public Dictionary<int, RFIDData> storage = new Dictionary<int, RFIDData>();

        public RFIDReadDataStorage()
        {

        }

        #region RFIDData class
        /// <summary>
        /// Buffer and analyser for one read point. readValues holds the accepted samples used for
        /// scoring, staticValues holds every raw sample for static detection, antennaTimelineValues
        /// holds port-tagged samples for diagnostics, and hitQueue counts hits between one-second
        /// statistic emissions.
        /// </summary>
        public class RFIDData
        {
            /// <summary>
            /// Both timers start as soon as the object is built, so statistics and pruning run
            /// before any configuration property is set. Each timer first fires one second after
            /// construction.
            /// </summary>
            public RFIDData()
            {
                hitTimer = new System.Timers.Timer();
                hitTimer.Interval = 1000; //Data being stored for each read point every second
                hitTimer.Elapsed += HitTimer_Elapsed;
                hitTimer.Start();

                //+++ added code fixing memory leak, normally stale TIDInfo records clear while analysing data but when there are hardware issues eg. comms failure data doesnt fill up so stale data stays forever
                pruneStaticQueueTimer = new System.Timers.Timer();
                pruneStaticQueueTimer.Interval = 1000;
                pruneStaticQueueTimer.Elapsed += PruneStaticQueueTimer_Elapsed;
                pruneStaticQueueTimer.Start();
                //END+++ added code fixing memory leak, normally stale TIDInfo records clear while analysing data but when there are hardware issues eg. comms failure data doesnt fill up so stale data stays forever
            }

            /// <summary>
            /// Set only by the stop branch of TriggerDataCollection, and only when
            /// output_on_trigger_stop is on and the stop carries an input trigger id. It keeps the
            /// last report until the next such stop.
            /// </summary>
            public TriggerDiagnosticsReport LastDiagnosticsReport { get; private set; }

            /// <summary>
            /// AnalyseData multiplies every score by the number of ports here, with a minimum of 1.
            /// BuildDiagnosticsReport lists each of these ports even when it had no reads.
            /// </summary>
            public HashSet<int> ConfiguredAntennaPorts { get; set; } = new HashSet<int>();

            private void HitTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e) //Emits the read point statistics and is called every 1s
            {
                DateTime sec = DateTime.Now.AddMilliseconds(-analyseTimeScopeInms);
                long cutoffTick = sec.Ticks;

                lock (Net.TrackISWindowsService.synchronization_locker)
                {
                    List<TIDInfo> toClearReadList = readValues.Where(item => item.TimeStampTick > cutoffTick).ToList();
                }

                // The millisecond threshold is multiplied by 10,000 because DateTime ticks are 100
                // ns, so 3000 ms becomes 30,000,000 ticks. This list is replaced again by
                // GetStaticTags whenever AnalyseData runs.
                staticTags = SeparateStaticAndDynamicValues(staticValues, staticTagTresholdInms*10000);

                //+++ add code for avoiding re-emiting with the same analyzed/committed data
                if (resultOfAnalysis != null && resultOfAnalysis.Count > 0 && lastManagerStatisticDataEmitTimestamp != resultOfAnalysis[0].AnalyseTimestamp)
                {
                    // The full event, with analysis results and the per-second timeline, goes out
                    // only when a fresh analysis exists. The first result's AnalyseTimestamp is
                    // compared with the last one sent, so each analysis is emitted at most once,
                    // even though this timer fires every second and the analysis interval can be
                    // longer.
                    TrackISWindowsService.HitCountEvent(this, new TagHitCountEventArgs(parentRFIDReader.HostName, readPointName, readPointId, hitQueue.Count(), resultOfAnalysis, TrackISWindowsService.GetValidTagsNames(staticTags), isTriggerSet.ToString(), PrepareTimelineData(readValues)));
                    try
                    {
                        // Recording the timestamp after sending means later ticks take the
                        // count-only branch until AnalyseData produces a new list.
                        lastManagerStatisticDataEmitTimestamp = resultOfAnalysis[0].AnalyseTimestamp;
                    }
                    catch (Exception em)
                    {
                    }
                }

                else //enough to communicate approximate Tag count
                {
                    // The count-only event carries no analysis results and no timeline: only the
                    // hits since the last tick, the static tag names and the trigger state.
                    TrackISWindowsService.HitCountEvent(this, new TagHitCountEventArgs(parentRFIDReader.HostName, readPointName, readPointId, hitQueue.Count(), null, TrackISWindowsService.GetValidTagsNames(staticTags), isTriggerSet.ToString(), null));
                }
                // Clearing here makes hitQueue.Count the number of hits in roughly the last
                // second, not a running total.
                hitQueue.Clear();
            }

            //+++ added code fixing memory leak, normally stale TIDInfo records clear while analysing data but when there are hardware issues eg. comms failure data doesnt fill up so stale data stays forever
            private void PruneStaticQueueTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e) //Prunes the stored data and is called every 1s
            {
                // Taken under the shared lock because the analysis timer and the trigger handlers
                // dequeue from and enumerate the same queues.
                lock (Net.TrackISWindowsService.synchronization_locker)
                {
                    // The read and timeline queues keep one analysis scope and the static queue
                    // keeps twice the static threshold. While trigger stacking runs, PruneRFIDData
                    // returns without removing anything.
                    PruneRFIDData(readValues, staticValues, analyseTimeScopeInms, staticTagTresholdInms);
                }
            }
            //END+++ added code fixing memory leak, normally stale TIDInfo records clear while analysing data but when there are hardware issues eg. comms failure data doesnt fill up so stale data stays forever

            public bool IsDataCollectionTriggered()
            {
                return isTriggerSet;
            }

            /// <summary>
            /// A value of true starts a collection frame and false ends it. _sourceInputTriggerId
            /// names the input trigger behind the call; -1 is treated as no input trigger, which
            /// suppresses the manager messages and the stop-time output.
            /// </summary>
            public void TriggerDataCollection(bool value, int _sourceInputTriggerId)
            {
                if (_sourceInputTriggerId != -1)
                {
                    Program._trackIsService.SendMessageToManagers($" Znotraj TriggerDataCollection. SourceInput trigger id: {_sourceInputTriggerId}");
                }
                // Stored before the timers are created, so the auto-stop and analysis handlers
                // read the id of the latest trigger, not of the one that started an earlier timer.
                this.sourceInputTriggerId = _sourceInputTriggerId;

                // In continuous mode the flag is forced to true even on a stop call, so only the
                // auto-stop handler can clear it.
                if (!continuous)
                {
                    isTriggerSet = value;
                }
                else
                {
                    isTriggerSet = true;
                }

                if (value == true)
                {
                    // Kept as the frame start. Diagnostic sample times are offsets in milliseconds
                    // from this tick.
                    triggerSetAtTick = DateTime.Now.Ticks;

                    lock (Net.TrackISWindowsService.synchronization_locker)
                    {
                        // If a trigger stop happens, prune the pre-trigger part of the frame.
                        // If triggerAutoStopInms == 0 there is no trigger stop mechanism, so keep
                        // the normal analyseTimeScopeInms frame.
                        int preTriggerScopeInms = triggerAutoStopInms > 0 ? Math.Max(0, analyseTimeScopeInms - triggerAutoStopInms) : analyseTimeScopeInms;

                        if (preTriggerScopeInms > 0)
                        {
                            DateTime sec = DateTime.Now;
                            sec = sec.AddMilliseconds(-preTriggerScopeInms);
                            long cutoffTick = sec.Ticks;

                            // Dequeuing from the front is enough because samples are enqueued with
                            // DateTime.Now. The queue is therefore in time order and the first
                            // entry is the oldest.
                            while (readValues.Count > 0 && readValues.Peek().TimeStampTick < cutoffTick)
                                readValues.Dequeue();
                        }
                        else
                        {
                            readValues.Clear();
                        }
                    }

                    if (triggerAutoStopInms > 0)
                    {
                        // A new timer is made on every trigger-on; the earlier one is disposed
                        // first so it no longer fires.
                        AutoStopTimer?.Dispose();
                        AutoStopTimer = new System.Timers.Timer(triggerAutoStopInms);
                        // AutoReset false makes this timer fire once per trigger-on.
                        AutoStopTimer.AutoReset = false;
                        AutoStopTimer.Enabled = true;
                        AutoStopTimer.Elapsed += (object s, System.Timers.ElapsedEventArgs e) =>
                         {
                             // The handler clears the flag and stops the analysis timer. It calls
                             // the stop path of TriggerDataCollection, with the final analysis and
                             // diagnostics, only when no analysis timer has been created.
                             isTriggerSet = false;
                            AnalyseTimer?.Stop();
                            if (AnalyseTimer == null)
                             {
                                 Program._trackIsService.SendMessageToManagers("Atomatska zaustavitev triggerja za readpoint " + readPointName);
                                 TriggerDataCollection(false, this.sourceInputTriggerId);
                                // The stacking stopwatch's elapsed time is only reported here;
                                // AnalyseData is what stops the stopwatch.
                                TimeSpan elapsed = triggerStackStopwatch.Elapsed;
                                if (allowTriggerStacking) {
                                    Program._trackIsService.SendMessageToManagers($" IO TRIGGER:DATA ALL GOOD (STOP) ELAPSED: {elapsed.TotalSeconds} s" );
                                }
                             }
                             
                        };
                        Program._trackIsService.SendMessageToManagers($" Init autostop triggerja za readpoint {readPointName}:{triggerAutoStopInms}");
                        AutoStopTimer.Start();
                    }

                    if (analyseIntervalInms > 0)
                    {
                        // The previous analysis timer is disposed before it is replaced, so a
                        // repeated trigger-on leaves a single repeating analysis running.
                        AnalyseTimer?.Dispose();
                        AnalyseTimer = new System.Timers.Timer(analyseIntervalInms);
                        // Repeats every analyseIntervalInms until the auto-stop handler or a stop
                        // call stops it.
                        AnalyseTimer.AutoReset = true;
                        AnalyseTimer.Enabled = true;
                        AnalyseTimer.Elapsed += (object s, System.Timers.ElapsedEventArgs e) =>
                         {
                             // Pruning, analysis and the reads of other read points' results all
                             // run under the shared lock. This keeps the other handlers that take
                             // this lock from changing the queues in the middle of an analysis.
                             lock (Net.TrackISWindowsService.synchronization_locker)
                             {
                                 PruneRFIDData(readValues, staticValues, analyseTimeScopeInms, staticTagTresholdInms);
                                 ResultOfAnalysis = AnalyseData();
                                 // Only a tag that is flagged best and not discriminated counts
                                 // here. AnalyseData can flag a discriminated tag as best, and in
                                 // that case this yields null.
                                 bestTagInFrame = ResultOfAnalysis.Where(item => item.BestTagInFrame == true && item.Discriminated == false).FirstOrDefault();

                                 if (output_on_every_analyse_interval == true)
                                 {
                                     if (bestTagInFrame != null)
                                     {
                                         // Lists only non-discriminated tags as name and EPC
                                         // pairs; discriminated tags get their own list. An empty
                                         // list is printed as "None".
                                         string prefiltered = string.Join("; ", ResultOfAnalysis.Where(item => item.Discriminated == false).OrderBy(item => item.TagReadScore).Select(tag => $"(Name:{tag.TagName} EPC: {tag.TagEPC})")) ?? "";
                                         string discriminated = string.Join("; ", ResultOfAnalysis.Where(item => item.Discriminated == true).Select(tag => $"(Name:{tag.TagName} EPC: {tag.TagEPC})")) ?? "";

                                         if (output_only_best_tag == true)
                                         {
                                             Program._trackIsService.SendMessageToManagers($"Only BEST: {bestTagInFrame} ALL Candidates ordered from best to worst: {(string.IsNullOrEmpty(prefiltered) ? "None" : prefiltered)} Discriminated: {(string.IsNullOrEmpty(discriminated) ? "None" : discriminated)}");
                                         }
                                         else Program._trackIsService.SendMessageToManagers("ALL Candidates ordered from best to worst: " + (string.IsNullOrEmpty(prefiltered) ? "None" : prefiltered) + " Discriminated: " + (string.IsNullOrEmpty(discriminated) ? "None" : discriminated));

                                         // The event carries every non-discriminated result, not
                                         // just the best tag. output_only_best_tag changes only
                                         // the manager message text.
                                         TrackISWindowsService.AnalyseResultEvent(this,new TagAnalysisEventArgs(ResultOfAnalysis.Where(item => item.Discriminated == false).ToList()));
                                     }
                                     else
                                     {
                                        // With no best tag, the results are still forwarded each
                                        // interval when the frame came from an input trigger, so
                                        // the receiver gets the non-discriminated list, which may
                                        // be empty.
                                        if (sourceInputTriggerId != -1)
                                        {
                                            Program._trackIsService.SendMessageToManagers($"Pogoj še vedno izpolnjen za vhodi pogoj id {sourceInputTriggerId}");
                                            TrackISWindowsService.AnalyseResultEvent(this, new TagAnalysisEventArgs(ResultOfAnalysis.Where(item => item.Discriminated == false).ToList()));
                                        }
                                     }
                                 }
                             }
                         };
                        AnalyseTimer.Start();
                    }
                }
                else
                {
                    // The scope and start tick are captured before triggerSetAtTick is reset, so
                    // the diagnostics report still gets the start of the frame being closed.
                    int frameSpanOnStop = analyseTimeScopeInms;
                    long triggerStartTickOnStop = triggerSetAtTick;

                    if (_sourceInputTriggerId != -1)
                    {
                        Program._trackIsService.SendMessageToManagers($"Okvir analize podatkov bralne točke '{readPointName}' (id: {readPointId}): {frameSpanOnStop} ms");
                    }

                    // Reset the trigger start tick immediately so late reads cannot become part of this closed frame.
                    triggerSetAtTick = -1;
                    // Stopping the auto-stop timer on a manual stop before the timeout keeps its
                    // handler from entering this stop path a second time.
                    AutoStopTimer?.Stop();
                    AnalyseTimer?.Stop(); //in case of autostop on timeout occurs first

                    // The final analysis and diagnostics run only when stop output is enabled and
                    // the stop came from an input trigger. Otherwise closing the frame only stops
                    // the timers and leaves the buffers to normal pruning.
                    if (output_on_trigger_stop == true && _sourceInputTriggerId != -1)
                    {
                        lock (Net.TrackISWindowsService.synchronization_locker)
                        {
                            // Temporarily widen scope so the final diagnostics and analysis see the full closed frame.
                            int savedScope = analyseTimeScopeInms;
                            analyseTimeScopeInms = frameSpanOnStop;

                            // Taken together with readsInWindow, this total lets the report show
                            // how many buffered reads fell outside the frame.
                            int readsBeforePrune = ReadValues.Count;

                            // Count how many reads fall inside the closed frame before pruning,
                            // so the diagnostics report can distinguish frame misses from genuinely weak signals.
                            DateTime diagNow = DateTime.Now;
                            DateTime diagWindowStart = diagNow.AddMilliseconds(-analyseTimeScopeInms);
                            long diagCutoffTick = diagWindowStart.Ticks;
                            // Counts reads of every tag on both antenna kinds with a tick strictly
                            // after the cutoff. Example: a 3000 ms scope with reads 3500, 2000 and
                            // 100 ms ago gives 2.
                            int readsInWindow = ReadValues.Count(r => r.TimeStampTick > diagCutoffTick);

                            // Final prune/analysis for manual trigger-stop mode.
                            PruneRFIDData(ReadValues, StaticValues, analyseTimeScopeInms, staticTagTresholdInms);
                            ResultOfAnalysis = AnalyseData();

                            bestTagInFrame = ResultOfAnalysis.Where(item => item.BestTagInFrame == true && item.Discriminated == false).FirstOrDefault();

                            // Built from the same result list that is sent below, so the report's
                            // best-tag flags and cross-read reasons match the emitted results.
                            LastDiagnosticsReport = BuildDiagnosticsReport(triggerStartTickOnStop, DateTime.Now, analyseTimeScopeInms, readsBeforePrune, readsInWindow, ResultOfAnalysis);

                            if (bestTagInFrame != null)
                            {
                                string prefiltered = string.Join("; ", ResultOfAnalysis.Where(item => item.Discriminated == false).OrderBy(item => item.TagReadScore).Select(tag => $"(Name:{tag.TagName} EPC: {tag.TagEPC})")) ?? "";
                                string discriminated = string.Join("; ", ResultOfAnalysis.Where(item => item.Discriminated == true).Select(tag => $"(Name:{tag.TagName} EPC: {tag.TagEPC})")) ?? "";

                                if (output_only_best_tag == true)
                                {
                                    Program._trackIsService.SendMessageToManagers($"Only BEST: {bestTagInFrame} ALL Candidates ordered from best to worst: {(string.IsNullOrEmpty(prefiltered) ? "None" : prefiltered)} Discriminated: {(string.IsNullOrEmpty(discriminated) ? "None" : discriminated)}");
                                }
                                else Program._trackIsService.SendMessageToManagers("ALL Candidates ordered from best to worst: " + (string.IsNullOrEmpty(prefiltered) ? "None" : prefiltered) + " Discriminated: " + (string.IsNullOrEmpty(discriminated) ? "None" : discriminated));

                                TrackISWindowsService.AnalyseResultEvent(this, new TagAnalysisEventArgs(ResultOfAnalysis.Where(item => item.Discriminated == false).ToList()));
                            }
                            else
                            {
                                Program._trackIsService.SendMessageToManagers("Dogodek brez rezultatov");
                                // Even with no best tag an empty list is sent, so each qualifying
                                // stop produces exactly one result event.
                                TrackISWindowsService.AnalyseResultEvent(this, new TagAnalysisEventArgs(new List<TAGAnalyseResult>()));
                            }

                            analyseTimeScopeInms = savedScope;
                        }
                    }
                }
            }

            /// <summary>
            /// Records one sample into up to three queues. The RSSI threshold gates the timeline
            /// and read queues, the validation list gates only the read queue, and the static queue
            /// takes every sample. Example: with minAcceptableRSSI -70, a -75 dBm sample from a
            /// validated tag on port 2 goes only into staticValues.
            /// </summary>
            public void StoreData(string tagEPC, sbyte peakRSSI, bool isFromDiscriminationAntenna,bool isTriggered, ushort antennaPort = 0)
            {
                if (peakRSSI >= minAcceptableRSSI)
                {
                    // Always record every antenna sample (also filtered ones) for the per-tag RSSI timeline.
                    if (antennaPort > 0)
                        antennaTimelineValues.Enqueue(new TIDInfo { TagEPC = tagEPC, RSSI = peakRSSI, TimeStampTick = DateTime.Now.Ticks, fromDiscriminationAntenna = isFromDiscriminationAntenna, AntennaPort = antennaPort });

                    // Only enqueue tags in the readValues queue if they match the validation list (when ValidatedTagsOnly is true) or if validation is disabled
                    if (!validatedTagsOnly || (validatedTagsOnly && TrackISWindowsService.validTAGS.ContainsKey(tagEPC)))
                    {
                        // antennaPort defaults to 0. Such a sample stays out of the timeline queue
                        // and out of the per-port diagnostics, but it can still be scored from
                        // this queue.
                        readValues.Enqueue(new TIDInfo { TagEPC = tagEPC, RSSI = peakRSSI, TimeStampTick = DateTime.Now.Ticks, fromDiscriminationAntenna = isFromDiscriminationAntenna, AntennaPort = antennaPort });
                    }
                }

                // Static tag detection must use every raw RSSI sample that reached the RFID reader.
                // This includes RSSI below MinAcceptableRSSI and tags that are not in the validation list,
                // otherwise a static tag below the RSSI threshold may artificially appear as a moving tag
                // because its repeated samples are discarded before static detection.
                staticValues.Enqueue(new TIDInfo { TagEPC = tagEPC, RSSI = peakRSSI, TimeStampTick = DateTime.Now.Ticks, fromDiscriminationAntenna = isFromDiscriminationAntenna, AntennaPort=antennaPort });
            }

            /// <summary>
            /// Only the number of timestamps matters: HitTimer_Elapsed reports hitQueue.Count and
            /// then clears the queue.
            /// </summary>
            public void ReadPointHitCount(bool discrimination) //This is done on every tag EPC regardless on the EPC validation (but filtered by the RSSI threshold)
            {
                if (discrimination == false)
                {
                    hitQueue.Enqueue(DateTime.Now);
                }
            }

            /// <summary>
            /// Groups all buffered reads by EPC and counts and scores each tag's reads inside the
            /// window, separately for each antenna kind. A tag is marked discriminated unless its
            /// read score beats its discrimination score. The scores are then scaled, the highest
            /// is flagged best, and the flag moves down the ranking while another read point holds
            /// a higher non-discriminated score for the same EPC. Both callers in this class hold
            /// synchronization_locker.
            /// </summary>
            private List<TAGAnalyseResult> AnalyseData()
            {
                int analyseTime = analyseTimeScopeInms;
                // Trigger stacking: while the stacking stopwatch runs, the elapsed stacking time is used
                // as the analysis scope when it is longer than the configured analyseTimeScopeInms.
                if (allowTriggerStacking && triggerStackStopwatch.IsRunning) {
                    // Stopping the stopwatch freezes the stacked duration and lets PruneRFIDData
                    // prune again. Example: 4500 ms of stacking with a 3000 ms scope gives a 4500
                    // ms window, while 1200 ms of stacking keeps 3000 ms.
                    triggerStackStopwatch.Stop();
                    TimeSpan elapsed = triggerStackStopwatch.Elapsed;
                    int elapsedMilliseconds = (int)elapsed.TotalMilliseconds;
                    analyseTime = Math.Max(elapsedMilliseconds, analyseTimeScopeInms);
                }
                List<TAGAnalyseResult> tagResults = new List<TAGAnalyseResult>();
                DateTime sec = DateTime.Now.AddMilliseconds(-analyseTime);
                long cutoffTick = sec.Ticks;
                // This is a lazy query, so each Where or Count below walks readValues again. The
                // cutoff stays fixed at this tick for the whole method.
                IEnumerable<TIDInfo> filteredRFIDData = readValues.Where(item => item.TimeStampTick > cutoffTick);
                // Replaces the list that HitTimer_Elapsed built with
                // SeparateStaticAndDynamicValues. The diagnostics report reads this latest list.
                staticTags = GetStaticTags(staticValues, staticTagTresholdInms);
                // Grouping runs over the whole buffer, not just the window. A tag whose reads are
                // all older than the cutoff still gets a result with zero counts, an average of
                // -100 and a score of 0, and it is marked discriminated because 0 is not greater
                // than 0.
                foreach (var tagLookup in readValues.ToLookup(item => item.TagEPC, item => item.RSSI))
                {
                    if (ExcludeStaticTags == true && staticTags.Contains(tagLookup.Key))
                    {
                        // Tag is static/non-accepted, so do not score it and do not send it to backend.
                        continue;
                    }

                    TAGAnalyseResult tagRead = new TAGAnalyseResult();

                    int countReadAntenna = filteredRFIDData.Where(item => item.TagEPC == tagLookup.Key && item.fromDiscriminationAntenna == false).Count();
                    int countDiscrAntenna = filteredRFIDData.Where(item => item.TagEPC == tagLookup.Key && item.fromDiscriminationAntenna == true).Count();

                    // -100 is the average reported when the tag has no reads on this antenna kind
                    // inside the window.
                    decimal avgRSSIReadAntenna = -100;
                    decimal readScore = 0;
                    if (countReadAntenna > 0)
                    {
                        //Calculate average RSSI
                        avgRSSIReadAntenna = (decimal)filteredRFIDData.Where(item => item.TagEPC == tagLookup.Key && item.fromDiscriminationAntenna == false).Sum(item => item.RSSI) / (decimal)countReadAntenna;

                        //Calculate read score
                        readScore = (decimal)filteredRFIDData.Where(item => item.TagEPC == tagLookup.Key && item.fromDiscriminationAntenna == false).Sum(item => Math.Pow(10, (double)((double)item.RSSI / (double)10.0)));
                    }

                    decimal avgRSSIDiscAntenna = -100;
                    decimal discScore = 0;
                    if (countDiscrAntenna > 0)
                    {
                        //Calculate average RSSI
                        avgRSSIDiscAntenna = (decimal)filteredRFIDData.Where(item => item.TagEPC == tagLookup.Key && item.fromDiscriminationAntenna == true).Sum(item => item.RSSI) / (decimal)countDiscrAntenna;

                        //Calculate read score
                        discScore = (decimal)filteredRFIDData.Where(item => item.TagEPC == tagLookup.Key && item.fromDiscriminationAntenna == true).Sum(item => Math.Pow(10, (double)((double)item.RSSI / (double)10.0)));
                    }

                    tagRead.ReadPointName = readPointName;
                    tagRead.ReadPointId = readPointId;
                    tagRead.TagEPC = tagLookup.Key;
                    tagRead.CountInTimeFrame = countReadAntenna;
                    tagRead.AverageRSSI = avgRSSIReadAntenna;
                    if (filteredRFIDData.Count() > 0) //Prevent DIV with 0 exception
                    {
                        // The share of all windowed reads, across every tag and both antenna
                        // kinds, that are this tag's read-antenna reads, given as a fraction: 30
                        // of 120 gives 0.25.
                        tagRead.AvailabilityPercentInFrame = (decimal)countReadAntenna / (decimal)filteredRFIDData.Count();
                    }
                    else
                    {
                        tagRead.AvailabilityPercentInFrame = 0;
                    }
                    tagRead.TagReadScore = readScore;
                    // Each result gets its own DateTime.Now tick. HitTimer_Elapsed compares the
                    // first result's value to detect a new analysis.
                    tagRead.AnalyseTimestamp = DateTime.Now.Ticks;
                    // The distinct read-antenna ports above 0, in ascending order and
                    // comma-separated, for example "1, 3".
                    tagRead.AntennaPortsRead = string.Join(", ", filteredRFIDData
                        .Where(item => item.TagEPC == tagLookup.Key && item.fromDiscriminationAntenna == false && item.AntennaPort > 0)
                        .Select(item => (int)item.AntennaPort)
                        .Distinct()
                        .OrderBy(p => p));

                    // Only Accept a tag for output if readScore > discScore, else declare tag as discriminated
                    if (readScore > discScore)
                    {
                        // Because the test is strict, a tie on both antenna kinds, including two
                        // zero scores, marks the tag discriminated.
                        tagRead.Discriminated = false;
                    }
                    else
                    {
                        tagRead.Discriminated = true;
                    }

                    // Logs the raw scores before the scaling below.
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(),
                        $"[TAG SCORE] RP:{readPointName} TAG:{tagLookup.Key} | " +
                        $"ReadAnt: count={countReadAntenna} avgRSSI={avgRSSIReadAntenna:F1}dBm score={readScore:F8} | " +
                        $"DiscrimAnt: count={countDiscrAntenna} avgRSSIDiscr={avgRSSIDiscAntenna:F1}dBm score={discScore:F8} | " +
                        $"Discriminated={tagRead.Discriminated}",
                        CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);

                    tagResults.Add(tagRead);
                }

                // Normalize against the number of tags that have a read score
                int normalizationCount = tagResults.Count(r => r.TagReadScore > 0);
                // Increase scores for multiple antennas
                int antennaCountFactor = Math.Max(1, ConfiguredAntennaPorts.Count);
                // Example: a raw score of 0.000001, three tags with a positive score,
                // MaximumScopeOfAllReadPoints 4000, analyseTime 2000 and two configured ports give
                // 0.000001 × 3 × 2 × 2 = 0.000012. The scope ratio puts windows of different
                // lengths on the scale of the longest one before the cross-read check compares
                // scores between read points.
                tagResults.ForEach(tag => tag.TagReadScore = tag.TagReadScore * normalizationCount * ((decimal)MaximumScopeOfAllReadPoints / (decimal)(analyseTime)) * antennaCountFactor);

                // Dump all candidates and their final weighted scores
                string candidateDump = string.Join(" | ",
                    tagResults.OrderByDescending(t => t.TagReadScore)
                        .Select(t => $"{t.TagEPC} score={t.TagReadScore:F8} disc={t.Discriminated}"));
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(),
                    $"[TAG CANDIDATES] RP:{readPointName} antennas={antennaCountFactor} analyseTime={analyseTime}ms count={tagResults.Count} >> {candidateDump}",
                    CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);

                // The highest scaled score wins whatever its Discriminated flag. On a tie, list
                // order decides, and that follows the order in which tags first appear in
                // readValues.
                TAGAnalyseResult currentBestTag = tagResults.OrderByDescending(tag => tag.TagReadScore).FirstOrDefault();
                if (currentBestTag != null)
                {
                    currentBestTag.BestTagInFrame = true;
                    // Cross-read guard: if another read point holds a higher, non-discriminated score for the
                    // current best tag, that read point claims it and the next candidate by score takes over.
                    var scoreRank = tagResults.OrderByDescending(t => t.TagReadScore).ToList();
                    int si = 0;
                    while (currentBestTag != null)
                    { //This condition will eventually run out once we loop through all the candidates
                        // Searches the last ResultOfAnalysis of every other read point in storage
                        // and takes the highest non-discriminated score for the same EPC that
                        // beats this one. Those lists come from each read point's latest analysis
                        // and can be older than this one.
                        TAGAnalyseResult lastBestTagVoteSum = TrackISWindowsService.RFIDReadDataStorageObject.storage
                            .Where(_storage => _storage.Key != readPointId) //do not get value from the same readpoint
                            .Select(_storage => _storage.Value.ResultOfAnalysis)
                            .Where(list => list != null)
                            .SelectMany(list => list)
                            .Where(t => t != null && !t.Discriminated && t.TagEPC == currentBestTag.TagEPC && t.TagReadScore > currentBestTag.TagReadScore)
                            .OrderByDescending(t => t.TagReadScore)
                            .FirstOrDefault();

                        if (lastBestTagVoteSum == null)
                        { //When there is no more other tags with bigger weight, break the loop
                            break;
                        }
                        else
                        {
                            // Example: A scores 5 here and B scores 3, while another read point
                            // last scored A at 8. A loses the flag and records that read point's
                            // name, and B is flagged. If a read point also holds B at 4, B is
                            // demoted too, and with no third candidate no tag stays best.
                            currentBestTag.BestTagInFrame = false;
                            currentBestTag.CrossReadDemotedByReadPoint = lastBestTagVoteSum.ReadPointName ?? "?";
                            si++;
                            if (scoreRank.Count > si)
                            {
                                currentBestTag = scoreRank[si];
                                currentBestTag.BestTagInFrame = true;
                            }
                            else
                            {
                                currentBestTag = null; //no unclaimed candidate remains
                                break;
                            }
                        }
                    }
                }
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(),
                    currentBestTag != null
                        ? $"[BEST TAG] RP:{readPointName} => {currentBestTag.TagEPC} score={currentBestTag.TagReadScore:F6}"
                        : $"[BEST TAG] RP:{readPointName} => none (all discriminated or outscored by other read point)",
                    CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);

                // The returned list keeps every scored tag, including discriminated and demoted
                // ones, so callers filter on BestTagInFrame and Discriminated themselves.
                return tagResults;
            }

            /// <summary>
            /// A tag counts as static when staticQueue holds reads of it both older and newer than
            /// cutOffTime milliseconds, that is, when its total entries exceed its entries inside
            /// the window. Example: with a 5000 ms threshold and reads 7 s and 1 s ago, 2 &gt; 1,
            /// so the tag is static. A tag seen only within the last 5 s, or only before them, is
            /// not listed.
            /// </summary>
            private List<string> GetStaticTags(Queue<TIDInfo> staticQueue, int cutOffTime)
            {
                DateTime sec = DateTime.Now;
                sec = sec.AddMilliseconds(-cutOffTime);
                

                // lock uses Monitor, which is reentrant, so calls from AnalyseData that already
                // hold this lock do not deadlock.
                lock (Net.TrackISWindowsService.synchronization_locker)
                {
              
                    long cutoffTick = sec.Ticks;
                    List<string> staticTags = new List<string>();

                    var tm = staticQueue.GroupBy(item => item.TagEPC)
                        .Select(item => new {
                            TagEPC = item.Key,
                            TagCount = item.Distinct().Count()
                        });

                    var tmf = staticQueue.Where(item => item.TimeStampTick >= cutoffTick)
                        .GroupBy(item => item.TagEPC)
                        .Select(item => new {
                            TagEPC = item.Key,
                            TagCount = item.Distinct().Count()
                        });

                    // Compare total count with count after the cutoffTick
                    foreach (var tagItem in tmf)
                    {
                        // Every EPC in tmf also appears in tm. The nullable type only covers a
                        // missing group, and a null would compare false.
                        int? totalCount = tm.Where(item => item.TagEPC == tagItem.TagEPC).FirstOrDefault()?.TagCount;
                        int currentCount = tagItem.TagCount;
                        if (totalCount > currentCount)
                        {
                            staticTags.Add(tagItem.TagEPC);
                        }
                    }
                    return staticTags;

                }
            }

            /// <summary>
            /// Builds the per-tag activity for the statistic event. The key is the EPC followed by
            /// the validated name in parentheses; the value lists each distinct second in which the
            /// tag was read, plus its total read count. Example: three reads in one second and one
            /// in the next give two timestamps and a Count of 4.
            /// </summary>
            private static Dictionary<string, TrackIS.SharedMethods.Domain.TimelineData> PrepareTimelineData(Queue<TIDInfo> queue)
            {

                Dictionary<string, TrackIS.SharedMethods.Domain.TimelineData> output = new Dictionary<string, TrackIS.SharedMethods.Domain.TimelineData>();
                lock (Net.TrackISWindowsService.synchronization_locker)
                {
                    foreach (var item in queue)
                    {
                        // Dividing ticks by ticks per second gives whole seconds since year 1.
                        // Formatting the TimeSpan with hh drops the days, so the result is the
                        // time of day of the DateTime.Now stamp, for example 14:03:27.
                        long totalSeconds = item.TimeStampTick / TimeSpan.TicksPerSecond;

                        // Create a TimeSpan object
                        TimeSpan timeSpan = TimeSpan.FromSeconds(totalSeconds);

                        // Format the TimeSpan as hh:mm:ss
                        string formattedTime = timeSpan.ToString(@"hh\:mm\:ss");
                        var tagString = item.TagEPC + "  " + (TrackISWindowsService.validTAGS.ContainsKey(item.TagEPC) == true ? "(" + TrackISWindowsService.validTAGS[item.TagEPC] + ")" : "") + " ";
                        if (output.ContainsKey(tagString))
                        {
                            if (output[tagString].Timestamps.Contains(formattedTime) == true)
                            {
                                output[tagString].Count++;
                            }
                            else
                            {
                                output[tagString].Timestamps.Add(formattedTime);
                                output[tagString].Count++;
                            }
                        }
                        else
                        {
                            output[tagString] = new TrackIS.SharedMethods.Domain.TimelineData
                            {
                                Timestamps = new List<string> { formattedTime },
                                Count = 1
                            };
                        }
                    }

                    return output;
                }
            }

            /// <summary>
            /// A second static test, used by the one-second statistic. A tag is static when it has
            /// more than one read, at least one read older than half the threshold, a newest read
            /// within half the threshold, and a span from first to last read longer than
            /// timeThreshold ticks. Example: with 4000 ms and reads 5 s, 3 s and 0.5 s ago, the
            /// span of 4.5 s exceeds 4 s, so the tag is static.
            /// </summary>
            private List<string> SeparateStaticAndDynamicValues(Queue<TIDInfo> staticQueue, long timeThreshold)
            {
                lock (Net.TrackISWindowsService.synchronization_locker)
                {
                    List<string> staticTagList = new List<string>();

                    // Each tag's reads are sorted by tick, so First and Last are its oldest and
                    // newest reads.
                    Dictionary<string, List<TIDInfo>> readsByTag = staticQueue
                        .GroupBy(t => t.TagEPC)
                        .ToDictionary(g => g.Key, g => g.OrderBy(t => t.TimeStampTick).ToList());

                    foreach (var tagReads in readsByTag)
                    {
                        List<TIDInfo> reads = tagReads.Value;

                        // A static tag has been read for longer than half the threshold and is still being read
                        bool hasOldRead = reads.Any(t => DateTime.Now.Ticks - t.TimeStampTick > staticTagTresholdInms / 2 * 10000);
                        // The half-threshold checks use the field, not the parameter; only the
                        // span test uses timeThreshold.
                        bool hasRecentRead = DateTime.Now.Ticks - reads.Last().TimeStampTick <= staticTagTresholdInms / 2 * 10000L;

                        if (hasOldRead && hasRecentRead && reads.Count > 1)
                        {
                            long firstTick = reads.First().TimeStampTick;
                            long lastTick = reads.Last().TimeStampTick;
                            if (lastTick - firstTick > timeThreshold)
                            {
                                staticTagList.Add(tagReads.Key);
                            }
                        }
                    }

                    return staticTagList;
                }
            }

            /// <summary>
            /// Builds the stop-time report: frame counts, per-tag entries with RSSI statistics,
            /// exclusion reasons and sample series, per-port activity across the read points on the
            /// same reader host, and what every other read point read in the same window. The
            /// window reaches windowMs back from triggerEnd.
            /// </summary>
            private TriggerDiagnosticsReport BuildDiagnosticsReport(long triggerStartTick, DateTime triggerEnd, int windowMs, int totalReadsBeforePrune, int readsInWindow, List<TAGAnalyseResult> analyseResults)
            {
                // TriggerStart reads "unknown" when the tick is not positive, for example -1 when
                // no trigger start was recorded.
                TriggerDiagnosticsReport report = new TriggerDiagnosticsReport
                {
                    ReadPointId = readPointId,
                    ReadPointName = readPointName,
                    TriggerStart = triggerStartTick > 0 ? new DateTime(triggerStartTick).ToString("HH:mm:ss.fff") : "unknown",
                    TriggerEnd = triggerEnd.ToString("HH:mm:ss.fff"),
                    AnalysisWindowMs = windowMs,
                    TotalReadsInBufferBeforePrune = totalReadsBeforePrune,
                    ReadsInAnalysisWindow = readsInWindow,
                    UniqueTagsInBuffer = ReadValues.Select(r => r.TagEPC).Distinct().Count(),
                    StaticTagsDetected = new List<string>(staticTags)
                };

                long cutoffTick = triggerEnd.AddMilliseconds(-windowMs).Ticks;
                // The final output set is the non-discriminated EPCs, so a tag that was only
                // demoted by a cross-read stays in it.
                HashSet<string> outputTags = new HashSet<string>(analyseResults.Where(r => !r.Discriminated).Select(r => r.TagEPC));

                // Per-tag diagnostics
                foreach (TAGAnalyseResult result in analyseResults)
                {
                    List<TIDInfo> tagReads = ReadValues.Where(r => r.TagEPC == result.TagEPC).ToList();
                    List<TIDInfo> tagReadsInWindow = tagReads.Where(r => r.TimeStampTick > cutoffTick).ToList();
                    List<TIDInfo> readAntennaReads = tagReadsInWindow.Where(r => !r.fromDiscriminationAntenna).ToList();
                    List<TIDInfo> discriminationReads = tagReadsInWindow.Where(r => r.fromDiscriminationAntenna).ToList();

                    // The first matching reason wins, so a tag that is both static and
                    // discriminated shows only the discrimination reason.
                    string exclusionReason = "";
                    if (result.Discriminated)
                    {
                        exclusionReason = $"Discriminated (readScore={result.TagReadScore:F6} <= discrScore)";
                    }
                    else if (staticTags.Contains(result.TagEPC))
                    {
                        exclusionReason = "Static tag";
                    }
                    else if (!string.IsNullOrEmpty(result.CrossReadDemotedByReadPoint))
                    {
                        exclusionReason = "Cross-read: claimed by " + result.CrossReadDemotedByReadPoint;
                    }
                    else if (!outputTags.Contains(result.TagEPC))
                    {
                        exclusionReason = "Filtered by output_only_best_tag";
                    }

                    // Each series keeps at most the 2000 earliest samples. Ms is (tick − start) /
                    // 10000, so a read 1.25 s after the trigger start gives 1250.
                    List<RssiSample> rssiSamples = readAntennaReads
                        .OrderBy(r => r.TimeStampTick)
                        .Take(2000)
                        .Select(r => new RssiSample { Ms = (int)((r.TimeStampTick - triggerStartTick) / 10000), Rssi = r.RSSI, Antenna = r.AntennaPort })
                        .ToList();

                    List<RssiSample> discriminationRssiSamples = discriminationReads
                        .OrderBy(r => r.TimeStampTick)
                        .Take(2000)
                        .Select(r => new RssiSample { Ms = (int)((r.TimeStampTick - triggerStartTick) / 10000), Rssi = r.RSSI, Antenna = r.AntennaPort })
                        .ToList();

                    bool isValidated = TrackISWindowsService.validTAGS.ContainsKey(result.TagEPC);

                    report.Tags.Add(new TagDiagnosticEntry
                    {
                        EPC = result.TagEPC,
                        Name = isValidated ? TrackISWindowsService.validTAGS[result.TagEPC] : "",
                        IsValidated = isValidated,
                        ReadsInWindowOnReadAntennas = readAntennaReads.Count,
                        ReadsInWindowOnDiscriminationAntennas = discriminationReads.Count,
                        ReadsOutsideWindow = tagReads.Count - tagReadsInWindow.Count,
                        AvgRSSI = readAntennaReads.Count > 0 ? readAntennaReads.Average(r => (double)r.RSSI) : 0d,
                        MinRSSI = readAntennaReads.Count > 0 ? readAntennaReads.Min(r => r.RSSI) : (sbyte)0,
                        MaxRSSI = readAntennaReads.Count > 0 ? readAntennaReads.Max(r => r.RSSI) : (sbyte)0,
                        ReadScore = (double)result.TagReadScore,
                        DiscriminationScore = 0d,
                        Discriminated = result.Discriminated,
                        IsStatic = staticTags.Contains(result.TagEPC),
                        InFinalOutput = outputTags.Contains(result.TagEPC),
                        IsBestTag = result.BestTagInFrame,
                        ExclusionReason = exclusionReason,
                        RssiSamples = rssiSamples,
                        DiscriminationRssiSamples = discriminationRssiSamples
                    });
                }

                // Antenna activity of all read points on the same reader
                string readerHost = parentRFIDReader?.HostName;
                // Without a reader host name, only this read point is treated as being on the
                // reader.
                List<RFIDData> sameReaderReadPoints;
                if (readerHost == null)
                {
                    sameReaderReadPoints = new List<RFIDData> { this };
                }
                else
                {
                    sameReaderReadPoints = TrackISWindowsService.RFIDReadDataStorageObject.storage.Values
                        .Where(rd => rd.ParentRFIDReader?.HostName == readerHost)
                        .ToList();
                }

                // Merges the timeline samples of every read point on the same reader, inside the
                // window and with a port, into one time-ordered stream. Antenna switching is then
                // measured for the reader as a whole.
                List<TIDInfo> antennaTimeline = sameReaderReadPoints
                    .SelectMany(rd => rd.AntennaTimelineValues.Where(r => r.TimeStampTick > cutoffTick && r.AntennaPort > 0))
                    .OrderBy(r => r.TimeStampTick)
                    .ToList();
                List<TIDInfo> readAntennaWindowReads = ReadValues
                    .Where(r => r.TimeStampTick > cutoffTick && !r.fromDiscriminationAntenna && r.AntennaPort > 0)
                    .ToList();

                Dictionary<int, List<int>> dwellTimes = new Dictionary<int, List<int>>();
                Dictionary<int, long> firstReadTicks = new Dictionary<int, long>();
                Dictionary<int, long> lastReadTicks = new Dictionary<int, long>();
                Dictionary<int, int> readCounts = new Dictionary<int, int>();

                if (antennaTimeline.Count > 0)
                {
                    // Dwell example: port 1 at 0, 50 and 100 ms, port 2 at 120 and 150 ms, then
                    // port 1 at 200 ms gives port 1 [100, 0] and port 2 [30]. A run lasts from its
                    // first sample to its last, so gaps between runs are not counted.
                    long dwellStartTick = antennaTimeline[0].TimeStampTick;
                    int currentAntenna = antennaTimeline[0].AntennaPort;
                    long previousTick = antennaTimeline[0].TimeStampTick;
                    foreach (TIDInfo read in antennaTimeline)
                    {
                        if (read.AntennaPort != currentAntenna)
                        {
                            if (!dwellTimes.ContainsKey(currentAntenna))
                                dwellTimes[currentAntenna] = new List<int>();
                            dwellTimes[currentAntenna].Add((int)((previousTick - dwellStartTick) / 10000));
                            dwellStartTick = read.TimeStampTick;
                            currentAntenna = read.AntennaPort;
                        }
                        previousTick = read.TimeStampTick;
                    }
                    if (!dwellTimes.ContainsKey(currentAntenna))
                        dwellTimes[currentAntenna] = new List<int>();
                    // The last run is closed after the loop because no port change follows it.
                    dwellTimes[currentAntenna].Add((int)((previousTick - dwellStartTick) / 10000));
                }

                // Counts only this read point's own read-antenna samples, unlike the dwell times,
                // which cover the whole reader.
                foreach (TIDInfo read in readAntennaWindowReads)
                {
                    int port = read.AntennaPort;
                    if (!firstReadTicks.ContainsKey(port))
                        firstReadTicks[port] = read.TimeStampTick;
                    lastReadTicks[port] = read.TimeStampTick;
                    readCounts[port] = readCounts.TryGetValue(port, out int count) ? count + 1 : 1;
                }

                HashSet<int> configuredPorts = sameReaderReadPoints.SelectMany(rd => rd.ConfiguredAntennaPorts).ToHashSet();
                // One row per port, in ascending order: the configured ports of every same-reader
                // read point plus any port this read point read on. A port with no reads gets
                // zeros.
                foreach (int port in configuredPorts.Union(readCounts.Keys).OrderBy(p => p))
                {
                    bool hasReads = readCounts.ContainsKey(port);
                    int firstReadMs = hasReads ? (int)((firstReadTicks[port] - triggerStartTick) / 10000) : 0;
                    int lastReadMs = hasReads ? (int)((lastReadTicks[port] - triggerStartTick) / 10000) : 0;
                    List<int> dwells = dwellTimes.ContainsKey(port) ? dwellTimes[port] : new List<int>();

                    report.AntennaActivity.Add(new AntennaActivityEntry
                    {
                        AntennaPort = port,
                        ReadCount = hasReads ? readCounts[port] : 0,
                        FirstReadMs = firstReadMs,
                        LastReadMs = lastReadMs,
                        ActiveSpanMs = lastReadMs - firstReadMs,
                        TotalDwellMs = dwells.Count > 0 ? dwells.Sum() : 0,
                        AvgDwellMs = dwells.Count > 0 ? Math.Round(dwells.Average(), 1) : 0d,
                        MaxDwellMs = dwells.Count > 0 ? dwells.Max() : 0
                    });
                }

                // Snapshot of what the other read points saw in the same window
                foreach (RFIDData sibling in TrackISWindowsService.RFIDReadDataStorageObject.storage.Values.Where(rd => rd != this))
                {
                    // Covers every other read point in storage, not only those on the same reader,
                    // using its read-antenna reads inside this window.
                    List<TIDInfo> siblingReads = sibling.ReadValues
                        .Where(r => r.TimeStampTick > cutoffTick && !r.fromDiscriminationAntenna)
                        .ToList();

                    // Sibling scores are the raw sum of 10^(RSSI/10), without the scaling
                    // AnalyseData applies, and the tags are sorted by average RSSI, highest first.
                    List<SiblingTagSummary> siblingTags = siblingReads
                        .GroupBy(r => r.TagEPC)
                        .Select(g => new SiblingTagSummary
                        {
                            EPC = g.Key,
                            Name = TrackISWindowsService.validTAGS.ContainsKey(g.Key) ? TrackISWindowsService.validTAGS[g.Key] : "",
                            AvgRSSI = g.Average(r => (double)r.RSSI),
                            Reads = g.Count(),
                            ReadScore = g.Sum(r => Math.Pow(10, r.RSSI / 10.0))
                        })
                        .OrderByDescending(t => t.AvgRSSI)
                        .ToList();

                    report.SiblingReadpoints.Add(new SiblingReadpointSnapshot
                    {
                        ReadPointId = sibling.readPointId,
                        ReadPointName = sibling.readPointName,
                        Tags = siblingTags
                    });
                }

                return report;
            }

            /// <summary>
            /// Removes entries from the front of each queue while they are too old, relying on time
            /// order. The read and timeline queues keep cutOffTime ms; the static queue keeps twice
            /// staticCutOffTime, so with 5000 ms it keeps 10 s and GetStaticTags can still see
            /// reads older than its 5 s window.
            /// </summary>
            private void PruneRFIDData(Queue<TIDInfo> readQueue, Queue<TIDInfo> staticQueue, int cutOffTime, int staticCutOffTime, bool skipReadQueuePrunning = false)
            {
                // While trigger stacking is running, all collected data is kept for the final analysis
                if (allowTriggerStacking && triggerStackStopwatch.IsRunning)
                {
                    return;
                }

                // A single now for all three loops keeps their cutoffs consistent with each other.
                DateTime now = DateTime.Now;

                // The timeline queue is trimmed with the read cutoff even when
                // skipReadQueuePrunning is set.
                while (antennaTimelineValues.Count > 0 && now.Ticks - antennaTimelineValues.Peek().TimeStampTick > cutOffTime * 10000)
                    antennaTimelineValues.Dequeue();

                if (!skipReadQueuePrunning)
                {
                    while (readQueue.Count > 0 && now.Ticks - readQueue.Peek().TimeStampTick > cutOffTime * 10000)
                        readQueue.Dequeue();
                }

                while (staticQueue.Count > 0 && now.Ticks - staticQueue.Peek().TimeStampTick > staticCutOffTime * 2 * 10000)
                    staticQueue.Dequeue();
            }

            public GPIs Gpis
            {
                get => gpis;
                set => gpis = value;
            }

            private System.Timers.Timer hitTimer;

            /// <summary>
            /// These accessors hand out the live queues. BuildDiagnosticsReport reads the queues of
            /// sibling read points through them.
            /// </summary>
            internal Queue<TIDInfo> ReadValues
            {
                get => readValues;
            }

            internal Queue<TIDInfo> AntennaTimelineValues
            {
                get => antennaTimelineValues;
            }

            internal Queue<TIDInfo> StaticValues
            {
                get => staticValues;
            }

            /// <summary>
            /// Compared with the sbyte peakRSSI in StoreData; the default of -100 sets the lowest
            /// accepted RSSI.
            /// </summary>
            public int MinAcceptableRSSI
            {
                get => minAcceptableRSSI;
                set => minAcceptableRSSI = value;
            }

            public int AnalyseIntervalInms
            {
                get => analyseIntervalInms;
                set => analyseIntervalInms = value;
            }

            /// <summary>
            /// Sets both the analysis window and the age limit PruneRFIDData applies to the read
            /// and timeline queues.
            /// </summary>
            public int AnalyseTimeScopeInms
            {
                get => analyseTimeScopeInms;
                set => analyseTimeScopeInms = value;
            }

            /// <summary>
            /// Holds -1 whenever no frame is open, because the stop path resets it.
            /// </summary>
            public long TriggerSetAtTick
            {
                get => triggerSetAtTick;
            }

            /// <summary>
            /// 0 disables auto-stop, and a trigger-on then keeps the full analysis scope of
            /// pre-trigger reads.
            /// </summary>
            public int TriggerAutoStopInms
            {
                get => triggerAutoStopInms;
                set => triggerAutoStopInms = value;
            }

            public bool Continuous
            {
                get => continuous;
                set => continuous = value;
            }            

            public int ReadPointId
            {
                get => readPointId;
                set => readPointId = value;
            }

            public string ReadPointName
            {
                get => readPointName;
                set => readPointName = value;
            }

            internal TAGAnalyseResult BestTagInFrame { get => bestTagInFrame; set => bestTagInFrame = value; }
            public System.Timers.Timer AutoStopTimer { get => autoStopTimer; set => autoStopTimer = value; }
            /// <summary>
            /// Used as the numerator of the scope ratio in AnalyseData; a value of 0 makes every
            /// scaled score 0.
            /// </summary>
            public int MaximumScopeOfAllReadPoints { get => maximumScopeOfAllReadPoints; set => maximumScopeOfAllReadPoints = value; }
            public bool Output_on_every_analyse_interval { get => output_on_every_analyse_interval; set => output_on_every_analyse_interval = value; }
            public bool Output_on_trigger_stop { get => output_on_trigger_stop; set => output_on_trigger_stop = value; }
            public bool Output_only_best_tag { get => output_only_best_tag; set => output_only_best_tag = value; }
            /// <summary>
            /// Other read points read this list during their cross-read check, so it must stay the
            /// latest full result list.
            /// </summary>
            internal List<TAGAnalyseResult> ResultOfAnalysis { get => resultOfAnalysis; set => resultOfAnalysis = value; }
            public bool ValidatedTagsOnly { get => validatedTagsOnly; set => validatedTagsOnly = value; }
            public bool ExcludeStaticTags { get => excludeStaticTags; set => excludeStaticTags = value; }
            public int StaticTagTresholdInms { get => staticTagTresholdInms; set => staticTagTresholdInms = value; }
            public System.Timers.Timer AnalyseTimer { get => analyseTimer; set => analyseTimer = value; }
            public RFIDReader ParentRFIDReader { get => parentRFIDReader; set => parentRFIDReader = value; }
 
            public System.Timers.Timer HitTimer { get => hitTimer; set => hitTimer = value; }
            /// <summary>
            /// CompareExchange with a comparand and value of 0 returns the current value and
            /// changes nothing except rewriting 0 over 0, so it works as an atomic read.
            /// </summary>
            public int SourceInputTriggerId { get => Interlocked.CompareExchange(ref this.sourceInputTriggerId, 0, 0); set => Interlocked.Exchange(ref this.sourceInputTriggerId, value); }
            public long LastGenerateOutputEventEmitTimestamp { get => lastGenerateOutputEventEmitTimestamp; set => lastGenerateOutputEventEmitTimestamp = value; }
            /// <summary>
            /// While it runs, PruneRFIDData keeps all data; AnalyseData stops it and uses its
            /// elapsed time as a longer window.
            /// </summary>
            public Stopwatch TriggerStackStopwatch { get => triggerStackStopwatch; set => triggerStackStopwatch = value; }
            public bool AllowTriggerStacking { get => allowTriggerStacking; set => allowTriggerStacking = value; }

            private bool isTriggerSet = false;
            /// <summary>
            /// -1 marks that no trigger frame is open.
            /// </summary>
            private long triggerSetAtTick = -1;
            private int minAcceptableRSSI = -100;
            private int analyseIntervalInms = 0;
            private int analyseTimeScopeInms = 0;
            private int triggerAutoStopInms = 0;
            private bool continuous = false;
            private bool output_on_every_analyse_interval = false;
            private bool output_on_trigger_stop = false;
            private bool output_only_best_tag = false;
            /// <summary>
            /// Defaults to true, so only EPCs in the service's validTAGS list reach readValues
            /// unless this is changed.
            /// </summary>
            private bool validatedTagsOnly = true;
            private int readPointId = -1;
            private string readPointName = "";
            private TAGAnalyseResult bestTagInFrame;
            private int maximumScopeOfAllReadPoints = 0;
            private List<TAGAnalyseResult> resultOfAnalysis;
            private bool excludeStaticTags = false;
            private int staticTagTresholdInms = 0;

            private Queue<TIDInfo> readValues = new Queue<TIDInfo>();
            private Queue<TIDInfo> staticValues = new Queue<TIDInfo>();

            // Every (antenna, timestamp, RSSI) sample above the RSSI threshold, including tags that are not
            // in the validation list. Used to render the per-tag RSSI-by-antenna timeline.
            private Queue<TIDInfo> antennaTimelineValues = new Queue<TIDInfo>();

            private System.Timers.Timer autoStopTimer;
            private System.Timers.Timer analyseTimer;
            private GPIs gpis = null;
            private RFIDReader parentRFIDReader;
            /// <summary>
            /// Starts at 0 until TriggerDataCollection sets it; the checks in this class compare it
            /// against -1.
            /// </summary>
            private int sourceInputTriggerId;

            private Queue<DateTime> hitQueue = new Queue<DateTime>(); //The hit count of read tags
            private System.Timers.Timer pruneStaticQueueTimer;       //Used to prune (to avoid memory leaks) the static tags queue on host irrespective of the readpoint hitcount which is constantly counting tags to be consumed by event emiter
            /// <summary>
            /// Shared by the statistic event, AnalyseData's static exclusion and the diagnostics
            /// report; whichever of HitTimer_Elapsed and AnalyseData ran last sets it.
            /// </summary>
            private List<string> staticTags = new List<string>();
            /// <summary>
            /// Compared with the first result's AnalyseTimestamp in HitTimer_Elapsed.
            /// </summary>
            private long lastManagerStatisticDataEmitTimestamp = -1; //Used to avoid sending the same data twice per analys
            private long lastGenerateOutputEventEmitTimestamp = -1; //Used to avoid sending the same data twice per analysis
            private bool allowTriggerStacking = false; //used to extend the analysis scope while triggers are stacked
            private Stopwatch triggerStackStopwatch = new Stopwatch(); //used together with trigger stacking (elapsed - triggerOff) to avoid waitnig for analyse timeout
        }
        #endregion
    }
}
