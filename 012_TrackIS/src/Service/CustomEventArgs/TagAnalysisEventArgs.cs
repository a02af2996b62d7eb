/*
 * Carries a list of tag analysis results to event handlers; the list reference is stored as
 * passed.
 */
using System.Collections.Generic;
using TrackIS.SharedProperties;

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
