/*
 * Bundles one read point's tag-count snapshot: reader host, read point name and id, a count,
 * analysis results, static tags, a trigger flag string and timeline data by key. All values are
 * stored as passed, so the sender and any handler share the same lists and dictionary.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TrackIS.SharedMethods;
using TrackIS.SharedMethods.Domain;

namespace TrackIS.Service.CustomEventArgs
{
    public class TagHitCountEventArgs
    {
        public TagHitCountEventArgs(string readerHostName,
                                    string readPointName,
                                    int readPointId,
                                    int count,
                                    List<TAGAnalyseResult> resultOfAnalysis,
                                    List<string> staticTags,
                                    string isTriggerSet,
                                    Dictionary<string, TimelineData> timelineData)
        {
            ReaderHostName = readerHostName;
            ReadPointName = readPointName;
            ReadPointId = readPointId;
            Count = count;
            ResultOfAnalysis = resultOfAnalysis;
            // The count is taken once here, so it does not follow later changes to StaticTags, and
            // a null staticTags argument throws here.
            StaticTagsCount = staticTags.Count;
            StaticTags = staticTags;
            IsTriggerSet = isTriggerSet;
            TimelineData = timelineData;
        }
        public string ReaderHostName { get; set; }
        public string ReadPointName { get; set; }
        public int ReadPointId { get; set; }
        public int Count { get; set; }
        public List<TAGAnalyseResult> ResultOfAnalysis { get; set; }
        public int StaticTagsCount { get; set; }

        public List<string> StaticTags { get; set; }
        public string IsTriggerSet { get; set; }
        /// <summary>
        /// Get-only, so timeline data can be set only through the constructor.
        /// </summary>
        public Dictionary<string, TimelineData> TimelineData { get; }
    }
}
