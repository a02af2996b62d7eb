/*
 * Drives RFIDData read points in-process, without the HTTP host. Each test registers read points
 * in the service's static storage, marks EPCs as valid tags, stores reads under the service's
 * synchronization lock, and starts and stops a trigger with an input id. Results are captured from
 * the static AnalyseResultEvent and from the read point query methods of a TrackISWindowsService
 * instance that is also set as Program's service. Storage, valid tags and the event are static, so
 * Dispose stops each read point's timers and removes only what the test added. The captured list
 * is locked because tests read it while delayed stops complete.
 */
using System.Diagnostics;
using System.Reflection;
using System.Text.Json;
using Symbol.RFID3;
using TrackIS.Service.CustomEventArgs;
using TrackIS.Service.Net;
using TrackIS.Service.Plugins;
using TrackIS.SharedMethods;
using Xunit;
using static TrackIS.Service.Domain.RFIDReadDataStorage;

namespace TrackIS.Service.Tests
{
    /// <summary>
    /// The read point analysis of RFIDData as the service drives it: reads stored under the service
    /// lock, a trigger start and stop with an input id, and the result raised through
    /// TrackISWindowsService.AnalyseResultEvent or answered by the read point queries.
    /// </summary>
    [Collection("service statics")]
    public sealed class ReadPointAnalysisTests : IDisposable
    {
        /// <summary>
        /// Read points this test created, kept so Dispose can stop their timers and remove them
        /// from storage.
        /// </summary>
        private readonly List<RFIDData> readPoints = new List<RFIDData>();
        private readonly List<string> addedTags = new List<string>();
        /// <summary>
        /// Each raised result is kept with its sender, so RaisedFor can pick out one read point's
        /// results.
        /// </summary>
        private readonly List<(object sender, List<TAGAnalyseResult> results)> raised = new List<(object, List<TAGAnalyseResult>)>();
        private readonly TrackISWindowsService service = new TrackISWindowsService();

        public ReadPointAnalysisTests()
        {
            Program._trackIsService = service;
            TrackISWindowsService.AnalyseResultEvent += OnAnalyseResult;
        }

        public void Dispose()
        {
            TrackISWindowsService.AnalyseResultEvent -= OnAnalyseResult;
            foreach (RFIDData readPoint in readPoints)
            {
                // Timers are stopped before the read point leaves storage, so none fires after the
                // test.
                readPoint.HitTimer.Stop();
                readPoint.AutoStopTimer?.Stop();
                readPoint.AnalyseTimer?.Stop();
                TrackISWindowsService.RFIDReadDataStorageObject.storage.Remove(readPoint.ReadPointId);
            }
            // Removes only the EPCs this test added and leaves other valid tags in place.
            addedTags.ForEach(epc => TrackISWindowsService.validTAGS.Remove(epc));
        }

        [Fact]
        public void TriggerStop_RaisesTheAcceptedTagsWithTheHighestScoreAsBest()
        {
            RFIDData readPoint = NewReadPoint(7301);
            readPoint.MinAcceptableRSSI = -65;
            string strong = ValidTag("E7301A", "Alpha");
            string atThreshold = ValidTag("E7301B", "Beta");
            string weak = ValidTag("E7301C", "Gamma");
            string discriminated = ValidTag("E7301D", "Delta");

            // Starts collection with input id 7; the matching stop below analyses the reads
            // because Output_on_trigger_stop is set.
            readPoint.TriggerDataCollection(true, 7);
            Read(readPoint, strong, -40, 2);
            Read(readPoint, atThreshold, -65, 5);          // more reads, lower score
            Read(readPoint, weak, -66, 10);                // below MinAcceptableRSSI
            Read(readPoint, "E7301F", -30, 5);             // strongest, but not a validated tag
            Read(readPoint, discriminated, -50, 2);
            // The second batch of the same tag is stored with the discrimination flag.
            Read(readPoint, discriminated, -45, 2, discrimination: true);
            readPoint.TriggerDataCollection(false, 7);

            List<TAGAnalyseResult> results = Assert.Single(RaisedFor(readPoint));
            // Only strong and atThreshold are raised: weak is under -65, E7301F is not a valid
            // tag, and the discriminated tag is left out.
            Assert.Equal(new[] { strong, atThreshold }, results.Select(tag => tag.TagEPC).OrderBy(epc => epc));
            // Two reads at -40 beat five at -65, so signal strength outweighs read count in the
            // score here.
            Assert.Equal(strong, results.Single(tag => tag.BestTagInFrame).TagEPC);
            Assert.Equal(2, results.Single(tag => tag.TagEPC == strong).CountInTimeFrame);
            Assert.Equal(strong, readPoint.BestTagInFrame.TagEPC);

            // The queries answer "Process is not running" until the aggregator state is marked
            // running.
            service.GetAggregatorState().isRunning = true;
            TAGAnalyseResult best = service.GetBestTagOfReadpoint(readPoint.ReadPointId);
            // The name comes from validTAGS, and Error is false for a found best tag.
            Assert.Equal(("Alpha", false), (best.TagName, best.Error));
            Assert.Contains($"\"TagEPC\":\"{strong}\"", service.GetBestTagOfReadpointFlat(readPoint.ReadPointId));
            // Each transformation plugin's output keeps a key of its own.
            typeof(TrackISWindowsService).GetField("transformationInstances", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(service, new List<Tuple<string, ITagDataTransformation>> { new("Up", new Prefix("U")), new("Low", new Prefix("L")) });
            // Keys follow list order: 0 holds the "U" prefix output and 1 holds the "L" prefix
            // output, each as prefix:name.
            string flat = service.GetBestTagOfReadpointFlat(readPoint.ReadPointId);
            Assert.Contains("\"TransformationJson0\":\"U:Alpha\"", flat);
            Assert.Contains("\"TransformationJson1\":\"L:Alpha\"", flat);
            Assert.Equal(strong, Assert.Single(service.GetBestNTagsOfReadpoint(readPoint.ReadPointId, 1)).TagEPC);
            // The stored analysis still holds the discriminated tag, only the raised list leaves it out.
            List<TAGAnalyseResult> all = service.GetAllTagsOfReadpoint(readPoint.ReadPointId);
            Assert.Equal(3, all.Count);
            Assert.True(all.Single(tag => tag.TagEPC == discriminated).Discriminated);
        }

        [Fact]
        public void TriggerStop_WithoutReads_RaisesAnEmptyListAndTheQueriesAnswerNoValue()
        {
            RFIDData readPoint = NewReadPoint(7302);
            service.GetAggregatorState().isRunning = true;

            // A stop without an input trigger (-1, as CollectData sends) analyses nothing and raises nothing.
            readPoint.TriggerDataCollection(true, -1);
            readPoint.TriggerDataCollection(false, -1);
            Assert.Empty(RaisedFor(readPoint));
            // None of the four query forms has an analysis to report.
            Assert.All(Answers(readPoint.ReadPointId), answer => Assert.Equal("No value", answer));

            // A real input id makes the stop analyse, which raises an empty list because no reads
            // were stored.
            readPoint.TriggerDataCollection(true, 4);
            readPoint.TriggerDataCollection(false, 4);
            Assert.Empty(Assert.Single(RaisedFor(readPoint)));
            Assert.False(readPoint.IsDataCollectionTriggered());
            Assert.Empty(service.GetAllTagsOfReadpoint(readPoint.ReadPointId));
            Assert.Equal("No value", service.GetBestTagOfReadpoint(readPoint.ReadPointId).ErrorMessage);
        }

        [Fact]
        public void ReadPointQueries_AnswerNotRunningThenInvalidReadPointForAnUnknownId()
        {
            // A fresh service instance is not running, so this answer comes before any read point
            // lookup.
            Assert.All(Answers(7399), answer => Assert.Equal("Process is not running", answer));

            service.GetAggregatorState().isRunning = true;
            // Once running, id 7399 is not in storage, so every form answers with the invalid read
            // point message.
            Assert.All(Answers(7399), answer => Assert.Equal("Invalid read point", answer));
            Assert.True(service.GetBestTagOfReadpoint(7399).Error);
        }

        [Fact]
        public void StaticTags_AreLeftOutWhenExcluded_AndUnvalidatedTagsCountWhenValidationIsOff()
        {
            RFIDData readPoint = NewReadPoint(7303);
            readPoint.ExcludeStaticTags = true;
            // Tags read across more than 500 ms count as static and are excluded.
            readPoint.StaticTagTresholdInms = 500;
            // With validation off, EPCs that are not in validTAGS still count.
            readPoint.ValidatedTagsOnly = false;

            readPoint.TriggerDataCollection(true, 3);
            Read(readPoint, "E7303S", -45, 2);
            Thread.Sleep(650);                              // the static tag is read for longer than the threshold
            Read(readPoint, "E7303S", -45, 2);
            // The moving tag is read only at the end, well inside the 500 ms threshold.
            Read(readPoint, "E7303M", -50, 2);
            readPoint.TriggerDataCollection(false, 3);

            TAGAnalyseResult moving = Assert.Single(Assert.Single(RaisedFor(readPoint)));
            Assert.Equal("E7303M", moving.TagEPC);
            Assert.True(moving.BestTagInFrame);
        }

        [Fact]
        public void BestTag_ClaimedWithAHigherScoreByAnotherReadPoint_GoesToTheNextCandidate()
        {
            RFIDData first = NewReadPoint(7304);
            RFIDData second = NewReadPoint(7305);
            string shared = ValidTag("E7304X", "Shared");
            string own = ValidTag("E7305Y", "Own");

            first.TriggerDataCollection(true, 1);
            Read(first, shared, -40, 3);
            // The first read point's analysis holds the shared tag at -40.
            first.TriggerDataCollection(false, 1);

            second.TriggerDataCollection(true, 1);
            // The second read point reads the shared tag more weakly, at -50, so the first read
            // point's higher score claims it.
            Read(second, shared, -50, 3);
            Read(second, own, -60, 2);
            second.TriggerDataCollection(false, 1);

            List<TAGAnalyseResult> results = Assert.Single(RaisedFor(second));
            TAGAnalyseResult demoted = results.Single(tag => tag.TagEPC == shared);
            Assert.False(demoted.BestTagInFrame);
            // The demoted result names the read point that claimed the tag.
            Assert.Equal(first.ReadPointName, demoted.CrossReadDemotedByReadPoint);
            Assert.True(results.Single(tag => tag.TagEPC == own).BestTagInFrame);
            Assert.Equal(own, second.BestTagInFrame.TagEPC);
        }

        [Fact]
        public void TriggerStacking_NewerDelayedStopCancelsTheOlderOfItsReadPoint_AndTheStopAnalysesTheWholeStack()
        {
            // A 200 ms scope, shorter than the whole stack, so only the stack start keeps the
            // earlier reads in range.
            RFIDData readPoint = NewReadPoint(7306, scopeInms: 200);
            readPoint.AllowTriggerStacking = true;
            string tag = ValidTag("E7306A", "Stacked");

            // As the input handler does on the first passing event of a stack.
            readPoint.TriggerStackStopwatch.Restart();
            readPoint.TriggerDataCollection(true, 9);
            Thread.Sleep(50);                               // reads in the stack's first millisecond fall outside its window
            Read(readPoint, tag, -45, 3);
            service.StopTriggerDataCollectionWithDelay(readPoint.ReadPointId, 9, "first", 100);
            // Two delayed stops for the same read point and input; the newer 500 ms stop cancels
            // the 100 ms one.
            service.StopTriggerDataCollectionWithDelay(readPoint.ReadPointId, 9, "second", 500);

            // At 300 ms the cancelled 100 ms stop would already have fired, yet nothing is raised
            // and the trigger is still on.
            Thread.Sleep(300);
            Assert.Empty(RaisedFor(readPoint));
            Assert.True(readPoint.IsDataCollectionTriggered());

            Stopwatch waited = Stopwatch.StartNew();
            // Polls for up to 2 s for the 500 ms stop to raise its result.
            while (RaisedFor(readPoint).Count == 0 && waited.ElapsedMilliseconds < 2000)
            {
                Thread.Sleep(20);
            }
            // A short extra wait, so a second raise would appear before Assert.Single counts.
            Thread.Sleep(100);
            // The reads are older than the 200 ms scope, yet count because the stack started before them.
            TAGAnalyseResult result = Assert.Single(Assert.Single(RaisedFor(readPoint)));
            Assert.Equal((tag, 3), (result.TagEPC, result.CountInTimeFrame));
            Assert.False(readPoint.IsDataCollectionTriggered());

            // A delayed stop of another read point leaves the pending one in place.
            RFIDData first = NewReadPoint(7307), second = NewReadPoint(7308);
            first.TriggerDataCollection(true, 9);
            second.TriggerDataCollection(true, 9);
            service.StopTriggerDataCollectionWithDelay(first.ReadPointId, 9, "first", 100);
            service.StopTriggerDataCollectionWithDelay(second.ReadPointId, 9, "second", 100);
            // Each read point's delayed stop fires, so the second stop did not cancel the first.
            Assert.True(RunningReader.WaitFor(() => !first.IsDataCollectionTriggered() && !second.IsDataCollectionTriggered(), 2000));
        }

        /// <summary>
        /// Transformation that returns the prefix, a colon and the name, and always reports
        /// success.
        /// </summary>
        private sealed class Prefix(string prefix) : ITagDataTransformation
        {
            public object TransformTAGName(string TAGName) => prefix + ":" + TAGName;
            public TransformationStatus GetStatus() => new TransformationStatus { success = true };
        }

        /// <summary>
        /// Registers a read point in the static storage under its id, replacing any entry with that
        /// id. The scope sets both the analyse scope and the maximum scope, and
        /// Output_on_trigger_stop makes a trigger stop raise the result.
        /// </summary>
        private RFIDData NewReadPoint(int id, int scopeInms = 2000)
        {
            RFIDData readPoint = new RFIDData
            {
                ReadPointId = id,
                ReadPointName = "RP" + id,
                AnalyseTimeScopeInms = scopeInms,
                MaximumScopeOfAllReadPoints = scopeInms,
                Output_on_trigger_stop = true,
                ParentRFIDReader = new RFIDReader { HostName = "reader" + id },
            };
            TrackISWindowsService.RFIDReadDataStorageObject.storage[id] = readPoint;
            readPoints.Add(readPoint);
            return readPoint;
        }

        private string ValidTag(string epc, string name)
        {
            // Registers the EPC with its name as a valid tag and records it for removal in
            // Dispose.
            TrackISWindowsService.validTAGS[epc] = name;
            addedTags.Add(epc);
            return epc;
        }

        /// <summary>
        /// Stores reads the way the service's tag read handler does, under its lock.
        /// </summary>
        private static void Read(RFIDData readPoint, string epc, sbyte rssi, int times, bool discrimination = false)
        {
            lock (TrackISWindowsService.synchronization_locker)
            {
                for (int i = 0; i < times; i++)
                {
                    // Each read carries the read point's current trigger state, read at store
                    // time.
                    readPoint.StoreData(epc, rssi, discrimination, readPoint.IsDataCollectionTriggered(), 1);
                }
            }
        }

        /// <summary>
        /// The four query forms in one order. The flat form answers a JSON string, which is
        /// deserialized before the text is compared, and each list form is expected to hold a
        /// single error entry.
        /// </summary>
        private string[] Answers(int readPointId) => new[]
        {
            service.GetBestTagOfReadpoint(readPointId).ErrorMessage,
            JsonSerializer.Deserialize<string>(service.GetBestTagOfReadpointFlat(readPointId)),
            service.GetBestNTagsOfReadpoint(readPointId, 2).Single().ErrorMessage,
            service.GetAllTagsOfReadpoint(readPointId).Single().ErrorMessage,
        };

        private void OnAnalyseResult(object sender, TagAnalysisEventArgs e)
        {
            lock (raised)
            {
                // Records the sender and the results under the lock that RaisedFor also takes.
                raised.Add((sender, e.Results));
            }
        }

        private List<List<TAGAnalyseResult>> RaisedFor(RFIDData readPoint)
        {
            lock (raised)
            {
                // Matches the sender by reference to the read point object.
                return raised.Where(item => item.sender == readPoint).Select(item => item.results).ToList();
            }
        }
    }
}
