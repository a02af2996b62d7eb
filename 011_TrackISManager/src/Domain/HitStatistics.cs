using System.Collections.Generic;
using TrackIS.SharedMethods;
using TrackIS.SharedMethods.Domain;

namespace TrackIS.Manager.Domain
{
    /// <summary>
    /// The latest hit statistics of one read point, as the service last sent them.
    /// </summary>
    public class HitStatistics
    {
        public int ReadPointId { get; set; }
        public string ReadPointName { get; set; }
        public int Count { get; set; }
        public List<TAGAnalyseResult> ResultOfAnalysis { get; set; }
        public int StaticTagsCount { get; set; }
        public List<string> StaticTags { get; set; }
        public string IsTriggerSet { get; set; }
        public Dictionary<string, TimelineData> TimelineData { get; set; }
    }
}
