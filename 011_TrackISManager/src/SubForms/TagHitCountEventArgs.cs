/*
 * Bundles one read point's name, id and count with tag analysis results, the static tag list and a
 * trigger flag held as a string. Every property has a public setter, so receivers can change
 * values after construction.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Windows.Forms;
using Newtonsoft.Json;
using TrackIS.DataModel;
using TrackIS.SharedMethods;
using TrackIS.SharedMethods.Domain.Siemens;


namespace TrackIS.Manager.SubForms
{
    public class TagHitCountEventArgs
    {
        public TagHitCountEventArgs(string readPointName, int readPointId, int count, List<TAGAnalyseResult> resultOfAnalysis, List<String> staticTags, string isTriggerSet)
        {
            ReadPointName = readPointName;
            ReadPointId = readPointId;
            Count = count;
            ResultOfAnalysis = resultOfAnalysis;
            // The count is taken once here, so later edits to StaticTags leave it stale; a null
            // list throws NullReferenceException.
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
