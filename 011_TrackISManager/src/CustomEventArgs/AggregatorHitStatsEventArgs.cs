/*
 * Carries one read point's hit statistics, tag analysis results, static tags and timeline data.
 * SendHitStatisticToManagerController receives it from the request body and passes it straight to
 * MainForm.AggregatorHitStatsReceived handlers.
 */
using System;
using System.Collections.Generic;
using TrackIS.SharedMethods;
using TrackIS.SharedMethods.Domain;

namespace TrackIS.Manager.CustomEventArgs
{
    public class AggregatorHitStatsEventArgs : EventArgs
    {
        public AggregatorHitStatsEventArgs(string readPointName, int readPointId, int count, List<TAGAnalyseResult> resultOfAnalysis, int staticTagsCount, List<string> staticTags, string isTriggerSet, Dictionary<string, TimelineData> timelineData)
        {
            ReadPointName = readPointName;
            ReadPointId = readPointId;
            Count = count;
            ResultOfAnalysis = resultOfAnalysis;
            StaticTagsCount = staticTagsCount;
            StaticTags = staticTags;
            IsTriggerSet = isTriggerSet;
            TimelineData = timelineData;
        }

        public string ReadPointName { get; set; }
        public int ReadPointId { get; set; }
        public int Count { get; set; }
        public List<TAGAnalyseResult> ResultOfAnalysis { get; set; }
        /// <summary>
        /// Stored apart from StaticTags; nothing here keeps it equal to StaticTags.Count.
        /// </summary>
        public int StaticTagsCount { get; set; }
        /// <summary>
        /// Get-only, so only the constructor can set it; the list reference is stored as passed.
        /// </summary>
        public List<string> StaticTags { get; }
        public string IsTriggerSet { get; set; }
        /// <summary>
        /// Get-only like StaticTags, so it can only be set through the constructor.
        /// </summary>
        public Dictionary<string,TimelineData> TimelineData { get; }
    }
}
