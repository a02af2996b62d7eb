/*
 * Wraps a list of tag analysis results; the list is kept as passed, not copied.
 */
using System.Collections.Generic;
using TrackIS.SharedMethods;

namespace TrackIS.Service.CustomEventArgs
{
    public class TagAnalysisEventArgs
    {
        public TagAnalysisEventArgs(List<TAGAnalyseResult> results)
        {
            Results = results;
        }
        public List<TAGAnalyseResult> Results { get; set; }
    }
}
