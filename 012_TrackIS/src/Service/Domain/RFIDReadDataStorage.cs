using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using TrackIS.SharedProperties;
using TrackIS.Service.CustomEventArgs;
using Symbol.RFID3;

namespace TrackIS.Service.Domain
{
    /// <summary>
    /// Holds per-antenna RFID read state, keyed by reader antenna.
    /// </summary>
    internal class RFIDReadDataStorage
    {
        // Dictionary of reader antenna -> strcture of tag info
        public Dictionary<int, RFIDData> storage = new Dictionary<int, RFIDData>();

        /// <summary>
        /// State for one read point: the filtered reads, the reads used for static-tag detection,
        /// and the hits per second. It also holds the timers that analyse the data and report to
        /// managers. Shared collections are accessed under
        /// TrackISWindowsService.synchronization_locker.
        /// </summary>
        public class RFIDData {
            private long triggerSetAtTick = -1;    // triger property is set on TIME in [ticks]
            private bool isTriggerSet = false;     // set or unset - start or stop collection of TAGData
            private bool output_on_every_analyse_interval;
            private bool output_on_trigger_stop;
            private bool output_only_best_tag;
            private int minAcceptableRSSI = -100;
            private int analyseIntervalInms = 0;
            private int analyseTimeScopeInms = 0;
            private int triggerAutoStopInms = 0;
            private bool continuous = false;
            private bool validatedTagsOnly = true;
            private int readPointId = -1;
            private string readPointName = "";
            private Symbol.RFID3.RFIDReader parentRFIDReader;

            private System.Timers.Timer autoStopTimer;
            private System.Timers.Timer analyseTimer;
            private System.Timers.Timer hitTimer;

            private TAGAnalyseResult bestTagInFrame;
            private List<TAGAnalyseResult> resultOfAnalysis;

            private int maximumScopeOfAllReadPoints = 0;

            private Queue<TIDInfo> readValues = new Queue<TIDInfo>();
            private Queue<TIDInfo> staticValues = new Queue<TIDInfo>();
            private Queue<DateTime> hitQueue = new Queue<DateTime>();
            private List<string> staticTags = new List<string>();

            private System.Timers.Timer pruneStaticQueueTimer;
            private long lastManagerStatisticDataEmitTimestamp = -1;
            private int sourceInputTriggerId;

            /// <summary>
            /// Both timers start as soon as the object is built, whatever the trigger state. The
            /// hit timer reports every second and the prune timer runs every 5 seconds.
            /// </summary>
            public RFIDData() {
                hitTimer = new System.Timers.Timer(1000);  // 1 sek
                hitTimer.Elapsed += HitTimer_Elapsed;
                hitTimer.Start();

                pruneStaticQueueTimer = new System.Timers.Timer(5000);
                pruneStaticQueueTimer.Elapsed += PruneStaticQueueTimer_Elapsed;
                pruneStaticQueueTimer.Start();
            }

            private void HitTimer_Elapsed(object sender, ElapsedEventArgs e)
            {
                // pošlji na manager
                DateTime cutoffTimestamp = DateTime.Now.AddMilliseconds(-this.analyseTimeScopeInms);
                long cutoffTick = cutoffTimestamp.Ticks;

                lock (TrackISWindowsService.synchronization_locker)
                {
                    // The filtered list is not used. Only its evaluation happens while the lock is
                    // held.
                    List<TIDInfo> shorterList = this.readValues.Where(item => item.TimeStampTick > cutoffTick).ToList();
                }

                // GetStaticTags takes the shared lock itself. The monitor is reentrant, so calling
                // it while already holding the lock is allowed.
                this.staticTags = this.GetStaticTags((Queue<TIDInfo>)this.ReadValues, this.StaticValues, this.AnalyseTimeScopeInms);

                // Analysis results are sent only once per analysis run, identified by its
                // timestamp. Later ticks with no new run send null results but still send the hit
                // count.
                if (this.resultOfAnalysis != null && this.resultOfAnalysis.Count > 0 && this.lastManagerStatisticDataEmitTimestamp != this.resultOfAnalysis[0].AnalyseTimestamp)
                {
                    TrackISWindowsService.HitCountEvent(this, new TagHitCountEventArgs(this.readPointName, this.readPointId, this.hitQueue.Count<DateTime>(), this.resultOfAnalysis, TrackISWindowsService.GetValidTagsNames(this.staticTags), this.isTriggerSet.ToString()));
                    try
                    {
                        this.lastManagerStatisticDataEmitTimestamp = this.resultOfAnalysis[0].AnalyseTimestamp;
                    }
                    catch (Exception ex)
                    {
                    }
                }
                else
                {
                    TrackISWindowsService.HitCountEvent(this, new TagHitCountEventArgs(this.readPointName, this.readPointId, this.hitQueue.Count<DateTime>(), (List<TAGAnalyseResult>)null, TrackISWindowsService.GetValidTagsNames(this.staticTags), this.isTriggerSet.ToString()));
                }
                // The clear happens after the event, so each event carries the number of hits
                // since the previous one-second tick. Enqueue on other threads is not locked here.
                this.hitQueue.Clear();
            }

            private void PruneStaticQueueTimer_Elapsed(object sender, ElapsedEventArgs e)
            {
                lock (TrackISWindowsService.synchronization_locker)
                    this.PruneRFIDData((Queue<TIDInfo>)this.ReadValues, this.StaticValues, this.analyseTimeScopeInms);
            }

            /// <summary>
            /// Gets if data collection is triggered (being collected).
            /// </summary>
            /// <returns>True or False depending if the storage is triggered or not.</returns>
            public bool IsDataCollectionTriggered() {
                return isTriggerSet;
            }

            
            /// <summary>
            /// Sets the trigger to true or false. If true, it sets the starting TICK time of trigger actuation in triggerSetAtTick .
            /// </summary>
            /// <param name="value">If true - started data reading if false - stopped data reading.</param>
            public void TriggerDataCollection(bool value, int sourceInputTriggerId) {
                TrackISWindowsService.TrackISService.SendMessageToManagers(" Znotraj TriggerDataCollection");
                this.sourceInputTriggerId = sourceInputTriggerId;
                // Ali lahko spreminjamo continuous ali ne?
                if (this.continuous == false)
                {
                    isTriggerSet = value;
                }
                else
                {
                    isTriggerSet = true;
                }

                if (value)
                {
                    // The read queue is cleared on every start, so an analysis only sees reads
                    // from this trigger session. Static reads are kept.
                    triggerSetAtTick = DateTime.Now.Ticks;

                    // clear whole ReadValues queue
                    readValues.Clear();

                    // timer, ki zaustavi trigger pri samodejnem vklopu
                    if (this.triggerAutoStopInms > 0)
                    {
                        // A new timer is created on each start; the earlier one is disposed
                        // first so it no longer fires.
                        this.AutoStopTimer?.Dispose();
                        this.AutoStopTimer = new System.Timers.Timer(this.triggerAutoStopInms);
                        this.AutoStopTimer.AutoReset = false;
                        this.AutoStopTimer.Enabled = true;
                        this.AutoStopTimer.Elapsed += new ElapsedEventHandler((s, e) =>
                        {
                            // Clearing the flag first means that reads arriving afterwards are not
                            // treated as triggered. When an analyse timer exists, only that timer
                            // is stopped. TriggerDataCollection(false) is then not called, so the
                            // trigger-stop output does not run.
                            this.isTriggerSet = false;

                            if (this.AnalyseTimer != null)
                                this.AnalyseTimer.Stop();
                            else
                            {
                                // trigger the return data
                                // run the trigger off command so that trigger variable gets reset
                                // but only if there is no timer active
                                TrackISWindowsService.TrackISService.SendMessageToManagers(" Atomatska zaustavitev triggerja");
                                // This goes through the normal stop path so that triggerSetAtTick
                                // is reset and the trigger-stop output can run.
                                TriggerDataCollection(false, sourceInputTriggerId);
                            }                          
                        });
                        TrackISWindowsService.TrackISService.SendMessageToManagers(" Init autostop triggerja: " + this.triggerAutoStopInms.ToString());
                        this.AutoStopTimer.Start();
                    }


                    // timer, ki vzame prebrane TIDje in jih analizira
                    if (this.analyseIntervalInms > 0)
                    {
                        // Fires repeatedly every analyseIntervalInms until the trigger stops. Each
                        // run prunes, analyses and stores its results, all under the shared lock.
                        this.AnalyseTimer?.Stop();
                        this.AnalyseTimer?.Dispose();
                        this.AnalyseTimer = new System.Timers.Timer(this.analyseIntervalInms);
                        this.AnalyseTimer.AutoReset = true;
                        this.AnalyseTimer.Enabled = true;
                        this.AnalyseTimer.Elapsed += new ElapsedEventHandler((s, e) =>
                        {
                            TrackISWindowsService.TrackISService.SendMessageToManagers(" Analiza po intervalu");
                            lock (TrackISWindowsService.synchronization_locker)
                            {
                                // throw out too old reads
                                PruneRFIDData((Queue<TIDInfo>)this.ReadValues, this.StaticValues, this.analyseTimeScopeInms);
                                                        
                                // analyse retrieved data
                                this.ResultOfAnalysis = AnalyseData();

                                // find best tag in THIS timeframe
                                this.bestTagInFrame = this.ResultOfAnalysis.FirstOrDefault(item => item.BestTagInFrame == true);
                                TrackISWindowsService.TrackISService.SendMessageToManagers(" BEST IN FRAME: " + this.bestTagInFrame?.TagEPC);


                                // send it back to manager
                                // actually, fire an event with FillDataWithAnalyseResults as eventargs
                                // that event is linked to the function SendResultToManagers
                                if (output_on_every_analyse_interval)
                                {
                                    if (ResultOfAnalysis.Count > 0)
                                    {
                                        TrackISWindowsService.TrackISService.SendMessageToManagers(" Rezultati: " + this.ResultOfAnalysis.Count.ToString());
                                        if (output_only_best_tag)
                                        {
                                            TrackISWindowsService.TrackISService.SendMessageToManagers(" Only BEST: " + this.ResultOfAnalysis.Count.ToString());
                                            // The list holds bestTagInFrame, which is null when no
                                            // result kept the best flag after the cross-antenna
                                            // check.
                                            TrackISWindowsService.AnalyseResultEvent(this, new TagAnalysisEventArgs(new List<TAGAnalyseResult>() { this.bestTagInFrame }));
                                        }
                                        else
                                        {
                                            TrackISWindowsService.TrackISService.SendMessageToManagers(" All results " + this.ResultOfAnalysis.Count.ToString());
                                            TrackISWindowsService.AnalyseResultEvent(this, new TagAnalysisEventArgs(this.ResultOfAnalysis));
                                        }
                                     }
                                }
                            }
                        });
                        this.AnalyseTimer.Start();
                    }
                   
                }
                else
                {
                    // -1 marks that no trigger is active.
                    triggerSetAtTick = -1;

                    this.AutoStopTimer?.Stop();
                    this.AnalyseTimer?.Stop();

                    // analyse on trigger stop
                    if (output_on_trigger_stop)
                    {
                        lock (TrackISWindowsService.synchronization_locker)
                        {
                            // throw out too old reads
                            PruneRFIDData((Queue<TIDInfo>)this.ReadValues, this.StaticValues, this.analyseTimeScopeInms);

                            // analyse retrieved data
                            this.ResultOfAnalysis = AnalyseData();

                            // find best tag in THIS timeframe
                            this.bestTagInFrame = this.ResultOfAnalysis.FirstOrDefault(item => item.BestTagInFrame == true);


                            // send it back to manager
                            if (ResultOfAnalysis.Count > 0)
                            {
                                if (output_only_best_tag)
                                {
                                    TrackISWindowsService.AnalyseResultEvent(this, new TagAnalysisEventArgs(new List<TAGAnalyseResult>() { this.bestTagInFrame }));
                                }
                                else
                                {
                                    TrackISWindowsService.AnalyseResultEvent(this, new TagAnalysisEventArgs(this.ResultOfAnalysis));
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Stores data into a RFIDData structure queue sorter by timestamp.
            /// </summary>
            /// <param name="tagEPC">The EPC of the tag received.</param>
            /// <param name="peakRSSI">The Read Signal Strength Indicator of the received tag.</param>
            /// <param name="isFromDiscriminationAntenna">Was the value received by the discrimination antenna or the normal one.</param>
            /// <param name="isTriggered">Are we operating under continuous read or we are withing a trigger active state.</param>
            public void StoreData(string tagEPC, sbyte peakRSSI, bool isFromDiscriminationAntenna, bool isTriggered)
            {
                // check through all filters
                // 1. filter - RSSI signal level filter
                // 2. filter - is tag valid before added to the Readvalues queue
                // full inclusion criteria

                if (peakRSSI >= this.minAcceptableRSSI && (!this.validatedTagsOnly || this.validatedTagsOnly && TrackISWindowsService.validTAGS.ContainsKey(tagEPC)))
                {
                    // is Triggered first because we want to test readpoint if the item is actually being read
                    if (isTriggered)
                        readValues.Enqueue(new TIDInfo()
                        {
                            TagEPC = tagEPC,
                            RSSI = peakRSSI,
                            TimeStampTick = DateTime.Now.Ticks,
                            fromDiscriminationAntenna = isFromDiscriminationAntenna
                        });
                }
                // we always put into static values - so triggered values can also generate statics
                if (!continuous)
                    staticValues.Enqueue(new TIDInfo()
                    {
                        TagEPC = tagEPC,
                        RSSI = peakRSSI,
                        TimeStampTick = DateTime.Now.Ticks,
                        fromDiscriminationAntenna = isFromDiscriminationAntenna
                    });

            }

            /// <summary>
            /// If data collection is not discrimination antenna-based, adds timestamp to a HitQueue. Timestamp is handled by a one second timer.
            /// </summary>
            /// <param name="discrimination"></param>
            public void ReadPointHitCount(bool discrimination) {
                // we report every hit on the antenna that is reporting - continuously and every second
                // this will give us valuable data
                //use only non-discrimination antenna reads
                if (!discrimination)
                {
                    // Each hit is counted by its timestamp. HitTimer_Elapsed reports the count and
                    // then clears the queue.
                    hitQueue.Enqueue(DateTime.Now);
                }
            }


            /// <summary>
            /// Analyses all TIDInfo data in Read Queue and returns a list of TAGAnalyseResult depending on predefine conditions.
            /// Conditions in the signal level (RSSI), duration of the signal (count of EPCs per timeinterval - stability of signal).
            /// </summary>
            /// <returns>Collection of TAGAnalyseResult sorted by Best Tag Score.</returns>
            private List<TAGAnalyseResult> AnalyseData() {

                List<TAGAnalyseResult> results = new List<TAGAnalyseResult>();

                // take data only from the analysis window
                DateTime cutoffTimestamp = DateTime.Now.AddMilliseconds(-this.analyseTimeScopeInms);
                long cutoffTick = cutoffTimestamp.Ticks;

                // calculate the oldest timestamp we allow
                IEnumerable<TIDInfo> dataInFrame = this.readValues.Where(item => item.TimeStampTick > cutoffTick);

                // GetStaticTags refreshes the static tag list, but it does not affect the scores
                // below.
                this.staticTags = GetStaticTags(ReadValues, StaticValues, AnalyseTimeScopeInms);

                // Tags are grouped over the whole read queue, but the counts use only reads inside
                // the window. A tag whose reads are all older than the cutoff therefore scores 0
                // and is dropped.
                ILookup<string, sbyte> tagLookup = this.readValues.ToLookup(item => item.TagEPC, item => item.RSSI);
                foreach (IGrouping<string, sbyte> lookup in tagLookup)
                {
                    TAGAnalyseResult result = new TAGAnalyseResult();

                    int countNonDiscirmination = dataInFrame.Where(item => item.TagEPC == lookup.Key && item.fromDiscriminationAntenna == false).Count();
                    int countInDiscirmination = dataInFrame.Where(item => item.TagEPC == lookup.Key && item.fromDiscriminationAntenna == true).Count();
                    double averageRSSINonDiscrimination = -100;
                    double nonDiscriminationScore = 0;
                    if (countNonDiscirmination > 0)
                    {
                        averageRSSINonDiscrimination = (double)dataInFrame.Where(item => item.TagEPC == lookup.Key && item.fromDiscriminationAntenna == false).Sum(item => item.RSSI) / countNonDiscirmination; // Average RSSI
                        // Each read adds (100 + average RSSI), so a read at -100 dBm counts as
                        // nothing. For example, 4 reads averaging -60 give (100-60)*4 = 160.
                        nonDiscriminationScore = (100 + averageRSSINonDiscrimination) * countNonDiscirmination; // Score for nondiscrimination antenna
                    }

                    double averageRSSIDiscrimination = -100;
                    double DiscriminationScore = 0;
                    if (countInDiscirmination > 0)
                    {
                        averageRSSIDiscrimination = (double)dataInFrame.Where(item => item.TagEPC == lookup.Key && item.fromDiscriminationAntenna == true).Sum(item => item.RSSI) / countInDiscirmination; // Average RSSI
                        DiscriminationScore = (100 + averageRSSIDiscrimination) * countInDiscirmination; // Score for discrimination antenna
                    }

                    // A tag only enters the results when its main-antenna score is strictly
                    // greater than its discrimination-antenna score. On a tie, or when neither
                    // antenna read it in the window, the tag is dropped.
                    if (nonDiscriminationScore>DiscriminationScore)
                    {
                        result.TagEPC = lookup.Key;
                        result.CountInTimeFrame = countNonDiscirmination;
                        result.AverageRSSI = averageRSSINonDiscrimination;
                        // The denominator counts reads in the window from both antennas and all
                        // tags, so this gives the tag's share of all traffic. It is never 0 here,
                        // because countNonDiscirmination > 0.
                        result.AvailabilityPercentInFrame = (double)countNonDiscirmination / dataInFrame.Count();
                        result.TagReadScore = nonDiscriminationScore; // temporarily set TagReadScore to nondiscrimination score

                        result.AnalyseTimestamp = DateTime.Now.Ticks;

                        results.Add(result);
                    } 

                }

                // socrating multiplier - factor this with total items counted
                results.ForEach(tag => tag.TagReadScore = tag.TagReadScore * results.Count * ((double)this.MaximumScopeOfAllReadPoints / this.AnalyseTimeScopeInms));

                // find best one
                TAGAnalyseResult currentBestTag = results.OrderByDescending(tag => tag.TagReadScore).FirstOrDefault();




                if (currentBestTag != null)
                {
                    currentBestTag.BestTagInFrame = true;

                    // check if this tag is not set as bestTagInFrame assigned on any other antenna
                    // another antenna NN has a higher detection rate for the tag selected
                    // it has to be bestOnAllAntennasInFrame instead
                    // repeat until true

                    List<TAGAnalyseResult> sortedResults = results.OrderByDescending(tag => tag.TagReadScore).ToList();
                    int i = 0;
                    // Walks down the score-sorted list until it finds a tag that no other read
                    // point holds as its best with a higher score. Each tag it rejects has its
                    // BestTagInFrame flag cleared, and the next tag is promoted. If every tag is
                    // rejected, no result in this frame is marked best.
                    while (currentBestTag != null)
                    {
                        // Reads bestTagInFrame from every other read point's RFIDData while
                        // holding only the shared lock. A tag can only be taken from this point
                        // when another point's current best has the same EPC and a strictly higher
                        // score. On an equal score, both points keep the tag.
                        int tagCounter = TrackISWindowsService.RFIDReadDataStorageObject.storage.Where(_storage => (_storage.Key != this.readPointId
                        && (_storage.Value.bestTagInFrame?.TagEPC == currentBestTag.TagEPC) == true
                        && _storage.Value.bestTagInFrame?.TagReadScore > currentBestTag.TagReadScore)).Count();

                        // another bestTAgInFrame for the currentBestTag (currentTAGEPC) has a higher score - on the other antenna
                        // we have to start with the next tag in line instead 
                        if (tagCounter > 0)
                        {
                            // sortedResults[i] is the same object as currentBestTag. It holds for
                            // i == 0 because the first element of the descending order matches
                            // currentBestTag. After that, currentBestTag is always reassigned to
                            // sortedResults[i].
                            sortedResults[i].BestTagInFrame = false;                      // cancel last positive on this reader
                            i++;
                            if (sortedResults.Count > i)
                            {
                                currentBestTag = sortedResults[i];
                                sortedResults[i].BestTagInFrame = true;
                            }
                            else
                            { // no more items
                                currentBestTag = null;
                            }
                        }
                        else
                            break;
                    }
                }



                return results;
                // send back raw results
                // leave jalrofenng of data to someone else
            }

            /// <summary>
            /// Analyses the collected tag readings and searches for tagIds that were read continuously and with high RSSI. These tags are known as Static tags<br/>
            /// and are ignored during consumption validation analysis
            /// </summary>
            /// <param name="readQueue"></param>
            /// <param name="staticQueue"></param>
            /// <param name="cutOffTime"></param>
            /// <returns></returns>
             List<string> GetStaticTags(Queue<TIDInfo> readQueue, Queue<TIDInfo> staticQueue, int cutOffTime)

            {
                // Locks internally because the hit timer calls this method without holding the
                // lock.
                lock (TrackISWindowsService.synchronization_locker)
                {
                    DateTime now = DateTime.Now;
                    DateTime cutoffTimestamp = now.AddMilliseconds((double)-cutOffTime);
                    long cutOffTick = cutoffTimestamp.Ticks;
                    List<string> staticTags = new List<string>();

                    // pick only TIDs with count higher
                    // than the same ones TIDs in the read queue
                    // therefore less good peaks
                    var staticGrouped = staticQueue.Where(item => item.TimeStampTick < cutOffTick).GroupBy(item => item.TagEPC).Select(item => new { TagEPC = item.Key, TagCount = item.Distinct().Count() });
                    // Both groups come from the static queue. Reads older than the window act as
                    // the baseline, and reads inside the window are the recent sample. A tag
                    // counts as static when it was read more often before the window than during
                    // it. A tag that never appeared before the window gives a null count, and the
                    // comparison with null is false, so that tag is never static.
                    var readGrouped = staticQueue.Where(item => item.TimeStampTick >= cutOffTick).GroupBy(item => item.TagEPC).Select(item => new { TagEPC = item.Key, TagCount = item.Distinct().Count() });
                    foreach (var tagItem in readGrouped)
                    {
                        int? staticTagCount = staticGrouped.Where(item => item.TagEPC == tagItem.TagEPC).FirstOrDefault()?.TagCount;
                        int tagCount = tagItem.TagCount;
                        if (staticTagCount > tagCount)
                            staticTags.Add(tagItem.TagEPC);
                    }
                    return staticTags;
                }
            }

            /// <summary>
            /// Removes all stored tags before cutOffTime
            /// </summary>
            /// <param name="cutOffTime">How long is the TAG retained in the queue (how old the cutoff timestamp is for TAG storage).</param>
            private void PruneRFIDData(Queue<TIDInfo> readQueue, Queue<TIDInfo> staticQueue, int cutOffTime)
            {
                // throws out all TAGs that have been added more then cutOffTime from now
                DateTime now = DateTime.Now;
                DateTime cutoffTimestamp = now.AddMilliseconds(-cutOffTime);
                // Static reads are kept for five times the analysis window, so there is older
                // history to compare against in GetStaticTags. For example, a 2000 ms scope keeps
                // static reads for 10000 ms.
                DateTime cutoffStaticTimestamp = now.AddMilliseconds(-5 * cutOffTime);
                long cutoffTick = cutoffTimestamp.Ticks;
                long cutoffStaticTick = cutoffStaticTimestamp.Ticks;
                // The queues are filled in time order, so old entries are all at the front.
                // TakeWhile stops at the first entry that is still inside the window. The count is
                // taken first and the dequeueing done afterwards, because dequeueing while
                // enumerating the queue would throw.
                var listToDelete = readQueue.TakeWhile(item => item.TimeStampTick < cutoffTick);
                int l = listToDelete.Count<TIDInfo>();
                for (int i = 0; i < l; ++i)
                   readQueue.Dequeue();
                var staticListToDelete = staticQueue.TakeWhile(item => item.TimeStampTick < cutoffStaticTick);
                int sl = staticListToDelete.Count<TIDInfo>();
                for (int i = 0; i < sl; ++i)
                    staticQueue.Dequeue();
            }

            // Properties

            internal Queue<TIDInfo> ReadValues =>   readValues;
            internal Queue<TIDInfo> StaticValues => staticValues;

            /// <summary>
            /// Signal level filter. All acceptable TAGS must have a higher RSSI signal than this parameter.
            /// </summary>
            public int MinAcceptableRSSI {
                get { return this.minAcceptableRSSI; }
                set { this.minAcceptableRSSI = value; }
            }

            /// <summary>
            /// If Analyse outcomes on every analyse interval is ON, this parameter defines the length of the interval in miliseconds.
            /// </summary>
            public int AnalyseIntervalInms {
                get { return this.analyseIntervalInms; }
                set { this.analyseIntervalInms = value; }
            }

            /// <summary>
            /// The analyse window for all collected tags. After how many miliseconds are raw TAG records lost.
            /// </summary>
            public int AnalyseTimeScopeInms {
                get { return this.analyseTimeScopeInms; }
                set { this.analyseTimeScopeInms = value; }
            }

            public long TriggerSetAtTick {
                get { return this.triggerSetAtTick; }
            }

            public int TriggerAutoStopInms {
                get { return this.triggerAutoStopInms; }
                set { this.triggerAutoStopInms = value; }
            }

            public int ReadPointId {
                get { return this.readPointId; }
                set { this.readPointId = value; }
            }

            public string ReadPointName {
                get { return this.readPointName; }
                set { this.readPointName = value; }
            }

            internal TAGAnalyseResult BestTagInFrame {
                get { return this.bestTagInFrame; }
                set { this.bestTagInFrame = value; }
            }

            internal List<TAGAnalyseResult> ResultOfAnalysis {
                get { return this.resultOfAnalysis; }
                set { this.resultOfAnalysis = value; }
            }

            public Timer AutoStopTimer {
                get { return this.autoStopTimer; }
                set { this.autoStopTimer = value; }
            }

            public Timer AnalyseTimer {
                get { return this.analyseTimer; }
                set { this.analyseTimer = value; }
            }

            public int MaximumScopeOfAllReadPoints {
                get { return this.maximumScopeOfAllReadPoints; }
                set { this.maximumScopeOfAllReadPoints = value; }
            }

            public bool Output_on_every_analyse_interval {
                get { return this.output_on_every_analyse_interval; }
                set { this.output_on_every_analyse_interval = value; }
            }

            public bool Output_on_trigger_stop {
                get { return this.output_on_trigger_stop; }
                set { this.output_on_trigger_stop = value; }
            }

            public bool Output_only_best_tag {
                get { return this.output_only_best_tag; }
                set { this.output_only_best_tag = value; }
            }

            /// <summary>
            /// Should only TAGs stored within the TAG_Tag table be accepted or should all TAGS (registered and non-registered) be stored.
            /// </summary>
            public bool ValidatedTagsOnly {
                get { return this.validatedTagsOnly; }
                set { this.validatedTagsOnly = value; }
            }

            public RFIDReader ParentRFIDReader {
                get { return this.parentRFIDReader; }
                set { this.parentRFIDReader = value; }
            }

            public Timer HitTimer {
                get { return this.hitTimer; }
                set { this.hitTimer = value; }
            }

            public int SourceInputTriggerId {
                get { return this.sourceInputTriggerId; }
            }



        }
    }
}
