/*
 * Bundles one read point's name, id, hit count, analysis results, static tags and trigger flag for
 * event handlers.
 */
using System.Collections.Generic;
using TrackIS.SharedProperties;

namespace TrackIS.Service.CustomEventArgs
{
    internal class TagHitCountEventArgs
    {
        public TagHitCountEventArgs(string readPointName, int readPointId, int count, List<TAGAnalyseResult> resultOfAnalysis, List<string> staticTags, string isTriggerSet)
        {
            ReadPointName = readPointName;
            ReadPointId = readPointId;
            Count = count;
            ResultOfAnalysis = resultOfAnalysis;
            // The count is captured once here, so later changes to StaticTags do not update it,
            // and a null staticTags list throws.
            StaticTagsCount = staticTags.Count;
            StaticTags = staticTags;
            IsTriggerSet = isTriggerSet;
        }

        public string ReadPointName { get; set; }
        public int ReadPointId { get; set; }
        public int Count { get; set; }
        public List<TAGAnalyseResult> ResultOfAnalysis { get; set; }
        public int StaticTagsCount { get; set; }
        public List<string> StaticTags { get; set; }
        public string IsTriggerSet { get; set; }

    }
}
