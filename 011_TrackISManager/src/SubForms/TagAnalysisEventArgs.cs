using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TrackIS.SharedMethods;

namespace TrackIS.Manager.SubForms
{
    /// <summary>
    /// EventArgs to notify a subscriber, that there are TAG-Analysis-Results
    /// </summary>
    public class TagAnalysisEventArgs
    {
        /// <summary>
        /// Both lists are kept by reference, not copied, and neither is checked for null.
        /// </summary>
        public TagAnalysisEventArgs(List<TAGAnalyseResult> results, List<string> staticList)
        {
            Results = results;
            StaticList = staticList;
        }
        public List<TAGAnalyseResult> Results { get; set; }
        public List<string> StaticList { get; set; }
    }
}
