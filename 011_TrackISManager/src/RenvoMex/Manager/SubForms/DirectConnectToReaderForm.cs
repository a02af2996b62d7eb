/*
 * Buffers RFID tag reads per read point and turns them into timed analysis results and per-second
 * hit statistics, raised through static events on DirectConnectToReaderForm. RFIDReadDataStorage
 * maps read point ids to RFIDData objects. Each RFIDData takes reads through StoreData and
 * ReadPointHitCount, and TriggerDataCollection opens or closes a collection window with optional
 * auto-stop and periodic analysis timers. AnalyseData scores each tag from the recent reads of
 * both antenna kinds and picks a best tag, giving way when another read point already holds the
 * same tag with a higher score. Pruning, analysis and static tag detection run under the shared
 * DirectConnectToReaderForm._synchronization_locker.
 */
using Serilog;
using Symbol.RFID3;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Timers;
using System.Windows.Forms;
using TrackIS.DataModel;
using TrackIS.SharedMethods;
using TrackIS.SharedMethods.Domain;
using TrackIS.SharedMethods.Domain.Siemens;
using Timer = System.Timers.Timer;

namespace TrackIS.Manager.SubForms
{
    /// <summary>
    /// Container for the per read point state; AnalyseData walks the storage of
    /// DirectConnectToReaderForm.RFIDReadDataStorageObject to compare best tags across read points.
    /// </summary>
    public class RFIDReadDataStorage
    {
        /// <summary>
        /// Keyed by read point id; AnalyseData skips the entry whose key equals its own
        /// readPointId, so the key must match RFIDData.ReadPointId.
        /// </summary>
        public Dictionary<int, RFIDData> storage = new Dictionary<int, RFIDData>();
        /// <summary>
        /// State and timers for one read point: the triggered read queue, the static detection
        /// queue, the last analysis and the per-second hit counter.
        /// </summary>
        public class RFIDData
        {
            /// <summary>
            /// Sent as text in every hit count event; in continuous mode TriggerDataCollection
            /// keeps it true, but the auto-stop timer still sets it false directly.
            /// </summary>
            private bool isTriggerSet = false;
            private bool output_on_every_analyse_interval = false;
            private bool output_on_trigger_stop = false;
            private bool output_only_best_tag = false;
            /// <summary>
            /// -1 while no window is open; set to DateTime.Now.Ticks when a window starts.
            /// </summary>
            private long triggerSetAtTick = -1;
            /// <summary>
            /// Reads with a peak RSSI below this stay out of readValues but are still added to
            /// staticValues.
            /// </summary>
            private int minAcceptableRSSI = -100;
            /// <summary>
            /// 0 means TriggerDataCollection creates no analysis timer.
            /// </summary>
            private int analyseIntervalInms = 0;
            /// <summary>
            /// Width of the read window used by AnalyseData and by pruning of readValues; also the
            /// divisor of the score scaling in AnalyseData.
            /// </summary>
            private int analyseTimeScopeInms = 0;
            /// <summary>
            /// 0 means a collection window has no auto-stop timer.
            /// </summary>
            private int triggerAutoStopInms = 0;
            private bool continuous = false;
            private bool validatedTagsOnly = true;
            private int readPointId = -1;
            private string readPointName = "";
            /// <summary>
            /// Numerator of the score scaling in AnalyseData, so scores of read points with
            /// different scopes are put on the same ratio before comparison.
            /// </summary>
            private int maximumScopeOfAllReadPoints = 0;
            private Timer autoStopTimer = null;
            private Timer analyseTimer = null;

            private bool excludeStaticTags = false;            
            private int staticTagTresholdInms = 0;
            /// <summary>
            /// Reads taken while triggered, oldest first; PruneRFIDData drops them from the front
            /// once older than analyseTimeScopeInms.
            /// </summary>
            private Queue<TIDInfo> readValues = new Queue<TIDInfo>();
            /// <summary>
            /// Every read passed to StoreData, whatever its RSSI, validation or trigger state; used
            /// only to detect static tags and pruned by staticTagTresholdInms.
            /// </summary>
            private Queue<TIDInfo> staticValues = new Queue<TIDInfo>();

            private Symbol.RFID3.RFIDReader parentRFIDReader = null;
            private Symbol.RFID3.GPIs gpis = null;

            /// <summary>
            /// Read by the AnalyseData of other read points, so a new value affects which tag they
            /// may keep as best.
            /// </summary>
            private TrackIS.SharedMethods.TAGAnalyseResult bestTagInFrame;
            private List<TrackIS.SharedMethods.TAGAnalyseResult> resultOfAnalysis;

            private Timer hitTimer;
            /// <summary>
            /// One entry per non-discrimination hit; cleared by the hit timer, so its count is the
            /// hits of roughly the last second.
            /// </summary>
            private Queue<DateTime> hitQueue = new Queue<DateTime>();
            

            private Timer pruneStaticQueueTimer;
            /// <summary>
            /// Latest static tag list, refreshed each second by the hit timer and at each analysis.
            /// </summary>
            private List<string> staticTags = new List<string>();
            /// <summary>
            /// -1 stops TriggerDataCollection(false, ...) from raising the trigger stop output.
            /// </summary>
            private int sourceInputTriggerId; 

            /// <summary>
            /// AnalyseTimestamp of the result last sent with the hit count event, so the same
            /// analysis is not sent twice.
            /// </summary>
            private long lastManagerStatisticDataEmitTimestamp = -1;
            private long lastGenerateOutputEventEmitTimestamp = -1;
            private List<GPIPortState> previousPortStates = null;
            private String previousErrorMessageGPI = "";




            /// <summary>
            /// Both timers start at construction and run for the lifetime of the object, whether or
            /// not a collection window is open.
            /// </summary>
            public RFIDData()
            {
                // Initialize the hit timer with a 1-second interval
                hitTimer = new Timer(1000);
                hitTimer.Elapsed += HitTimer_Elapsed;
                hitTimer.Start();

                pruneStaticQueueTimer = new Timer(5000);
                pruneStaticQueueTimer.Elapsed += PruneStaticQueueTimer_Elapsed;
                pruneStaticQueueTimer.Start();
            }


            // Hit timer code 
            private void HitTimer_Elapsed(object sender, ElapsedEventArgs e)
            {
                // GetStaticTags takes the shared lock itself, so this call is serialized with
                // pruning and analysis.
                staticTags = GetStaticTags(this.ReadValues, this.StaticValues, this.StaticTagTresholdInms);

                // Results are attached only when the first result's timestamp differs from the
                // last one sent; otherwise the event still goes out with a null result list so the
                // hit count is reported every second.
                if (resultOfAnalysis != null && resultOfAnalysis.Count>0 && !( lastManagerStatisticDataEmitTimestamp == resultOfAnalysis[0].AnalyseTimestamp))
                {
                    //output every statistic
                    DirectConnectToReaderForm.HitCountEvent(this, new TagHitCountEventArgs(this.readPointName, this.readPointId, hitQueue.Count, resultOfAnalysis, DirectConnectToReaderForm.GetValidTagsNames(staticTags), isTriggerSet.ToString()));
                    try
                    {
                        lastManagerStatisticDataEmitTimestamp = resultOfAnalysis[0].AnalyseTimestamp;
                    }
                    catch (Exception)
                    {
                    }
                }
                else 
                {
                    DirectConnectToReaderForm.HitCountEvent(this, new TagHitCountEventArgs(this.readPointName, this.readPointId, hitQueue.Count, null, DirectConnectToReaderForm.GetValidTagsNames(staticTags), isTriggerSet.ToString()));
                }


                // Clearing after the event makes each emitted count cover one timer period.
                hitQueue.Clear();
                // Clear the queue after each second
            }

            // Trigger method to prune old events
            private void PruneStaticQueueTimer_Elapsed(object sender, ElapsedEventArgs e)
            {


                // Pruning every five seconds keeps the queues bounded even when no analysis timer
                // runs.
                lock (DirectConnectToReaderForm._synchronization_locker)
                {
                    PruneRFIDData(this.ReadValues, this.StaticValues, this.analyseTimeScopeInms, this.staticTagTresholdInms);
                }
            }






            public bool IsDataCollectionTriggered()
            {
                return isTriggerSet;
            }

            /// <summary>
            /// Opens (value true) or closes (value false) a collection window; the id is kept so
            /// the close path can tell whether to emit a result.
            /// </summary>
            public void TriggerDataCollection(bool value, int sourceInputTriggerId)
            {
                this.sourceInputTriggerId = sourceInputTriggerId;
                //temporary stop in app
                if (!continuous)
                    isTriggerSet = value;
                else
                    isTriggerSet = true;


                // Opening clears readValues, so a new window starts from no reads; staticValues is
                // left as it is.
                if (value)
                {
                    triggerSetAtTick = DateTime.Now.Ticks;
                    readValues.Clear();
                    // Any earlier auto-stop timer is disposed before being replaced, so only one
                    // can fire per read point.
                    if (triggerAutoStopInms > 0)
                    {
                        AutoStopTimer?.Dispose();
                        AutoStopTimer = new System.Timers.Timer(triggerAutoStopInms);
                        AutoStopTimer.AutoReset = false;
                        AutoStopTimer.Enabled = true;
                        // When an analysis timer exists, the auto-stop only stops it and clears
                        // the flag, without calling TriggerDataCollection(false), so the trigger
                        // stop output is not raised on this path.
                        AutoStopTimer.Elapsed += (s, e) =>
                        {
                            this.isTriggerSet = false;
                            AnalyseTimer?.Stop();
                            // With no analysis timer the window is closed through the normal stop
                            // path, which can emit the trigger stop result.
                            if (AnalyseTimer == null)
                            {
                                this.TriggerDataCollection(false, sourceInputTriggerId);
                            }
                        };
                        AutoStopTimer.Start();
                    }

                    // The analysis timer repeats every analyseIntervalInms until the window closes
                    // or the auto-stop fires.
                    if (analyseIntervalInms > 0)
                    {
                        AnalyseTimer?.Dispose();
                        AnalyseTimer = new System.Timers.Timer(analyseIntervalInms);
                        AnalyseTimer.AutoReset = true;
                        AnalyseTimer.Enabled = true;
                        AnalyseTimer.Elapsed += (s, e) =>
                        {
                                                      
                            // Prune, analysis and reading the result run in one locked block so
                            // StoreData callers that take the same lock cannot change the queues
                            // in between; the nested lock inside GetStaticTags is allowed because
                            // Monitor locks are reentrant on the same thread.
                            lock (DirectConnectToReaderForm._synchronization_locker)
                            {
                                PruneRFIDData(this.ReadValues, this.StaticValues, this.analyseTimeScopeInms, this.staticTagTresholdInms);
                                this.ResultOfAnalysis = AnalyseData();

                                // A best tag that is marked discriminated yields null here, so
                                // nothing is emitted for that interval.
                                bestTagInFrame = this.ResultOfAnalysis.FirstOrDefault(item => item.BestTagInFrame && item.Discriminated == false);
                                if (this.output_on_every_analyse_interval)
                                {
                                    if (bestTagInFrame != null)
                                    {
                                        if (this.output_only_best_tag)
                                        {
                                            DirectConnectToReaderForm.AnalyseResultEvent(this, new TagAnalysisEventArgs(new List<TAGAnalyseResult>() { bestTagInFrame }, GetStaticTags(this.ReadValues, this.StaticValues, this.StaticTagTresholdInms)));
                                        }
                                        else 
                                        {
                                            DirectConnectToReaderForm.AnalyseResultEvent(this, new TagAnalysisEventArgs(this.ResultOfAnalysis.Where(item => item.Discriminated == false).ToList(), GetStaticTags(this.ReadValues, this.StaticValues, this.StaticTagTresholdInms)));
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
                    // Timers are stopped, not disposed; the next opening disposes and replaces
                    // them.
                    triggerSetAtTick = -1;
                    AutoStopTimer?.Stop();
                    AnalyseTimer?.Stop();
                    // Unlike the interval path, this path raises an event even when no valid best
                    // tag exists, with an empty list.
                    if (this.output_on_trigger_stop && sourceInputTriggerId != -1)
                    {
                        lock (DirectConnectToReaderForm._synchronization_locker)
                        {
                            PruneRFIDData(this.ReadValues, this.StaticValues, this.analyseTimeScopeInms, this.staticTagTresholdInms);
                            this.ResultOfAnalysis = AnalyseData();

                            bestTagInFrame = this.ResultOfAnalysis.FirstOrDefault(item => item.BestTagInFrame && item.Discriminated == false);
                            if (bestTagInFrame != null)
                            {
                                if (this.output_only_best_tag)
                                {
                                    DirectConnectToReaderForm.AnalyseResultEvent(this, new TagAnalysisEventArgs(new List<TAGAnalyseResult>() { bestTagInFrame }, GetStaticTags(this.ReadValues, this.StaticValues, this.StaticTagTresholdInms)));
                                }
                                else
                                {
                                    DirectConnectToReaderForm.AnalyseResultEvent(this, new TagAnalysisEventArgs(ResultOfAnalysis.Where(item => item.Discriminated == false).ToList(), GetStaticTags(this.ReadValues, this.StaticValues, this.StaticTagTresholdInms)));
                                }
                            }
                            else //there are no tags
                            {
                                DirectConnectToReaderForm.AnalyseResultEvent(this, new TagAnalysisEventArgs(new List<TAGAnalyseResult>(), GetStaticTags(this.ReadValues, this.StaticValues, this.StaticTagTresholdInms)));
                            }

                        }
                    }
               
                }
            }



            /// <summary>
            /// Adds one read: readValues gets it only if triggered, RSSI passes and the tag is
            /// allowed; staticValues always gets it, so static detection also sees reads outside a
            /// window.
            /// </summary>
            public void StoreData(string tagEPC, sbyte peakRSSI, bool isFromDiscriminationAntenna, bool isTriggered)
            {
                // Check if RSSI is acceptable
                if (peakRSSI >= minAcceptableRSSI)
                {


                    // Check if tag should be validated or allow-all
                    if (validatedTagsOnly == false || (validatedTagsOnly == true && DirectConnectToReaderForm.validTAGS.ContainsKey(tagEPC)))
                    {
                        // With validatedTagsOnly false every EPC is accepted; otherwise the EPC
                        // must be a key of DirectConnectToReaderForm.validTAGS.
                        if (isTriggered)
                            readValues.Enqueue(new TIDInfo { TagEPC = tagEPC, RSSI = peakRSSI, TimeStampTick = DateTime.Now.Ticks, fromDiscriminationAntenna = isFromDiscriminationAntenna });
                    }
                }
               staticValues.Enqueue(new TIDInfo { TagEPC = tagEPC, RSSI = peakRSSI, TimeStampTick = DateTime.Now.Ticks, fromDiscriminationAntenna = isFromDiscriminationAntenna });

            }

            /// <summary>
            /// Reads from the discrimination antenna are left out of the per-second hit count.
            /// </summary>
            public void ReadPointHitCount(bool discrimination)
            {
                
                // Add the current time to the hit queue
                if (discrimination == false)
                {
                    hitQueue.Enqueue(DateTime.Now);
                }

            }




            /// <summary>
            /// Builds one result per tag in readValues, scores front and discrimination antenna
            /// reads, scales the scores and marks at most one best tag. Example: front reads -60,
            /// -62, -58, -60 give average -60 and score (100 - 60) * 4 = 160; discrimination reads
            /// -50, -54 give average -52 and score 48 * 2 = 96; 160 &gt; 96, so the tag is not
            /// discriminated.
            /// </summary>
            private List<TrackIS.SharedMethods.TAGAnalyseResult> AnalyseData()
            {
                List<TrackIS.SharedMethods.TAGAnalyseResult> results = new List<TrackIS.SharedMethods.TAGAnalyseResult>();

                //I) For every tags get following statistics

                DateTime cutoffTime = DateTime.Now.AddMilliseconds(-analyseTimeScopeInms);
                long cutoffTick = cutoffTime.Ticks;
                // Deferred query: every Where and Count below scans readValues again with this
                // cutoff.
                var filteredList = readValues.Where(item => item.TimeStampTick > cutoffTick);


                this.staticTags = GetStaticTags(this.ReadValues, this.StaticValues, this.StaticTagTresholdInms);
 
                // Tags are taken from the whole queue, not only from filteredList, so a tag with
                // no recent reads still gets a result with zero counts.
                foreach(var tagLookup in readValues.ToLookup(item => item.TagEPC, item => item.RSSI))
                {
                    
                    if (ExcludeStaticTags && this.staticTags.Contains(tagLookup.Key))
                    {
                        continue;
                    }

                    TrackIS.SharedMethods.TAGAnalyseResult analyze = new TrackIS.SharedMethods.TAGAnalyseResult();
                    // FE counts front antenna reads and DA counts discrimination antenna reads of
                    // this tag within the scope.
                    int countFE = filteredList.Where(item => item.TagEPC == tagLookup.Key && item.fromDiscriminationAntenna == false).Count();
                    int countDA = filteredList.Where(item => item.TagEPC == tagLookup.Key && item.fromDiscriminationAntenna == true).Count();

                    // -100 stands in for the average when there are no reads, which makes that
                    // antenna's score 0.
                    decimal feAverage = -100;
                    decimal feReadScore = default;
                    if (countFE > 0)
                    {
                        feAverage = (decimal) filteredList.Where(item => item.TagEPC == tagLookup.Key && item.fromDiscriminationAntenna == false).Sum(item => item.RSSI) / countFE;
                        feReadScore = (100 + feAverage) * countFE;
                                    
                    }

                    decimal daAverage = -100;
                    decimal daReadScore = default;
                    if (countDA > 0)
                    {
                        daAverage = (decimal) filteredList.Where(item => item.TagEPC == tagLookup.Key && item.fromDiscriminationAntenna == true).Sum(item => item.RSSI)/ countDA;
                        daReadScore =(100 + daAverage) * countDA;

                    }

                    analyze.ReadPointName = this.readPointName;
                    analyze.ReadPointId = this.readPointId;
                    analyze.TagEPC = tagLookup.Key;
                    analyze.CountInTimeFrame = countFE;
               
                    analyze.AverageRSSI = feAverage;                
              
                    // Ratio of this tag's front reads to all recent reads of every tag and both
                    // antennas, for example 4 of 10 gives 0.4.
                    if (filteredList.Count() > 0)
                        analyze.AvailabilityPercentInFrame = (decimal)(countFE)/ (decimal) filteredList.Count();
                    else
                        analyze.AvailabilityPercentInFrame = decimal.Zero;

              
                    analyze.TagReadScore = feReadScore;
                    analyze.AnalyseTimestamp = DateTime.Now.Ticks;    
                   
                    // Ties count as discriminated, so a tag with no recent reads on either antenna
                    // (both scores 0) is marked discriminated.
                    if (feReadScore > daReadScore)
                        analyze.Discriminated = false;
                    else
                        analyze.Discriminated = true;

                    results.Add(analyze);
                }

                // Example: score 160 with 3 results, MaximumScopeOfAllReadPoints 4000 and scope
                // 2000 becomes 160 * 3 * 2 = 960. If AnalyseTimeScopeInms is 0 and there is at
                // least one result, the decimal division throws DivideByZeroException.
                results.ForEach(tag => tag.TagReadScore = tag.TagReadScore * results.Count * ((decimal)MaximumScopeOfAllReadPoints / (decimal)AnalyseTimeScopeInms));
             
                // Discriminated tags can still be picked here; callers drop them when they look
                // for BestTagInFrame.
                TrackIS.SharedMethods.TAGAnalyseResult currentBestTag = results.OrderByDescending(tag => tag.TagReadScore).FirstOrDefault();
                if (currentBestTag != null)
                {
                    currentBestTag.BestTagInFrame = true;
                    //if there is weaker tag check for maximum read score , if more of temporary, similiar scopes in read now 
                    List<TrackIS.SharedMethods.TAGAnalyseResult> validResultsAfterDiscrimination = results.OrderByDescending(tag => tag.TagReadScore).ToList();
                    int ip = 0;
                    // While another read point has the same EPC as its best tag with a higher
                    // score, this read point hands the best flag to its next tag in score order,
                    // until one is free or the list runs out and no tag stays best.
                    while (currentBestTag != null && DirectConnectToReaderForm.RFIDReadDataStorageObject.storage.Where(_storage => _storage.Key != this.readPointId && _storage.Value.bestTagInFrame?.TagEPC == currentBestTag.TagEPC && _storage.Value.bestTagInFrame?.TagReadScore > currentBestTag.TagReadScore).Count() > 0)
                    {
                        // Index ip follows currentBestTag because both lists use the same stable
                        // descending order, so index 0 is the tag chosen above.
                        validResultsAfterDiscrimination[ip].BestTagInFrame = false;
                        ip += 1;
                        if (validResultsAfterDiscrimination.Count > ip)
                        {
                            currentBestTag = validResultsAfterDiscrimination[ip];
                            validResultsAfterDiscrimination[ip].BestTagInFrame = true;
                        }
                        else 
                        {
                            currentBestTag = null;
                        }
                    }
                }

                return results;

            }

            /// <summary>
            /// The queues themselves are handed out, not copies; changes by callers affect the
            /// analysis.
            /// </summary>
            internal Queue<TIDInfo> ReadValues
            {
                get { return readValues; }
            }

            internal Queue<TIDInfo> StaticValues
            {
                get { return staticValues; }
            }

            /// <summary>
            /// A tag is static when its entries older than cutOffTime outnumber its entries within
            /// cutOffTime. Example: threshold 2000 ms with 10 older and 4 recent entries of a tag
            /// makes it static; a tag with no older entries is never static.
            /// </summary>
            private List<string> GetStaticTags(Queue<TIDInfo> readQueue, Queue<TIDInfo> staticQueue, int cutOffTime)
            {
                lock (DirectConnectToReaderForm._synchronization_locker)
                {


                    DateTime now = DateTime.Now;
                    DateTime cutoffTime = now.AddMilliseconds(-cutOffTime);
                    long cutoffTick = cutoffTime.Ticks;
                
                

                    List<string> staticList = new List<string>();

                    // TIDInfo does not override equality in this file, so Distinct compares
                    // references and TagCount equals the number of entries.
                    var ticksAreSimilarlyPartOfList = staticQueue.Where(item => item.TimeStampTick < cutoffTick)
                     .GroupBy(item => item.TagEPC)
                     .Select(item => new { TagEPC = item.Key, TagCount = item.Distinct().Count() });

                    // Only entries that PruneRFIDData has not yet removed with the same threshold
                    // can fall in the older group.
                    var ticksAreSimilarlyPartOfListRecentItem = staticQueue.Where(item => item.TimeStampTick >= cutoffTick)
                    .GroupBy(item => item.TagEPC)
                    .Select(item => new { TagEPC = item.Key, TagCount = item.Distinct().Count() });


                    foreach (var tagItem in ticksAreSimilarlyPartOfListRecentItem)
                    {
                        var tagWItem = ticksAreSimilarlyPartOfList.Where(item => item.TagEPC == tagItem.TagEPC).FirstOrDefault();
                        if (tagWItem != null && tagWItem.TagCount > tagItem.TagCount)
                        {
                            staticList.Add(tagItem.TagEPC);
                        }
                    }
                    return staticList;
                }
            }

   

            /// <summary>
            /// Drops entries from the front of each queue while they are older than its cutoff; the
            /// queues are filled with DateTime.Now at enqueue time, so front entries are the
            /// oldest. A cutoff of 0 ms drops everything stamped before now.
            /// </summary>
            private void PruneRFIDData(Queue<TIDInfo> readQueue, Queue<TIDInfo> staticQueue, int cutOffTime, int staticCutOffTime)
            {
                DateTime now = DateTime.Now;
                DateTime cutoffTime = now.AddMilliseconds(-cutOffTime);
                DateTime staticCutoffTime = now.AddMilliseconds(-staticCutOffTime);

                long cutoffTick = cutoffTime.Ticks;
                long cutoffStaticTick = staticCutoffTime.Ticks;
                if (readQueue.Count > 0)
                {
                    // TakeWhile stops at the first null or recent entry, and the loop then
                    // dequeues exactly that many items from the front.
                    var ticksToRemove = readQueue.TakeWhile(item => item != null && item.TimeStampTick < cutoffTick).ToList();

                    for (int i = 0; i < ticksToRemove.Count(); i++)
                    {
                        readQueue.Dequeue();
                    }
                }


                if (staticQueue.Count > 0)
                {
                    var staticTicksToRemove = staticQueue.TakeWhile(item => item.TimeStampTick < cutoffStaticTick).ToList();
                    for (int i = 0; i < staticTicksToRemove.Count(); i++)
                    {
                        staticQueue.Dequeue();
                    }
                }


            }

            public int MinAcceptableRSSI { get => minAcceptableRSSI; set => minAcceptableRSSI = value; }
            public int AnalyseIntervalInms { get => analyseIntervalInms; set => analyseIntervalInms = value; }
            public int AnalyseTimeScopeInms { get => analyseTimeScopeInms; set => analyseTimeScopeInms = value; }
            /// <summary>
            /// Read-only; set only by TriggerDataCollection.
            /// </summary>
            public long TriggerSetAtTick { get => triggerSetAtTick; }
            public int TriggerAutoStopInms { get => triggerAutoStopInms; set => triggerAutoStopInms = value; }
            public bool Continuous { get => continuous; set => continuous = value; }
            public int ReadPointId { get => readPointId; set => readPointId = value; }
            public string ReadPointName { get => readPointName; set => readPointName = value; }
            /// <summary>
            /// Internal so other read points can read the best tag during their own analysis.
            /// </summary>
            internal TAGAnalyseResult BestTagInFrame { get => bestTagInFrame; set => bestTagInFrame = value; }
            internal List<TAGAnalyseResult> ResultOfAnalysis { get => resultOfAnalysis; set => resultOfAnalysis = value; }
            public Timer AutoStopTimer { get => autoStopTimer; set => autoStopTimer = value; }
            public Timer AnalyseTimer { get => analyseTimer; set => analyseTimer = value; }
            public int MaximumScopeOfAllReadPoints { get => maximumScopeOfAllReadPoints; set => maximumScopeOfAllReadPoints = value; }
            public bool Output_on_every_analyse_interval { get => output_on_every_analyse_interval; set => output_on_every_analyse_interval = value; }
            public bool Output_on_trigger_stop { get => output_on_trigger_stop; set => output_on_trigger_stop = value; }
            public bool Output_only_best_tag { get => output_only_best_tag; set => output_only_best_tag = value; }
            public bool ValidatedTagsOnly { get => validatedTagsOnly; set => validatedTagsOnly = value; }
            public bool ExcludeStaticTags { get => excludeStaticTags; set => excludeStaticTags = value; }
            public int StaticTagTresholdInms { get => staticTagTresholdInms; set => staticTagTresholdInms = value; }
            public RFIDReader ParentRFIDReader { get => parentRFIDReader; set => parentRFIDReader = value; }
            public GPIs Gpis { get => gpis; set => gpis = value; }
            public Timer HitTimer { get => hitTimer; set => hitTimer = value; }
            /// <summary>
            /// Read-only; changed only through TriggerDataCollection.
            /// </summary>
            public int SourceInputTriggerId { get => sourceInputTriggerId; }
            public long LastGenerateOutputEventEmitTimestamp { get => lastGenerateOutputEventEmitTimestamp; set => lastGenerateOutputEventEmitTimestamp = value; }
        }

    }

    /// <summary>
    /// One tag read: EPC, peak RSSI, DateTime ticks at storage and whether it came from the
    /// discrimination antenna.
    /// </summary>
    internal class TIDInfo
    {
        public string TagEPC;
        public sbyte RSSI;
        public long TimeStampTick;
        public bool fromDiscriminationAntenna;
    }

    
    /// <summary>
    /// Associates a host name and an optional physical antenna port with a read point id and the
    /// discrimanate flag.
    /// </summary>
    public class ReadPointIdAndDiscrimination
    {
        public int? antennaPhysicalPort = null;
        public string hostName;
        public int readPointId;
        public bool discrimanate;
    }

}
