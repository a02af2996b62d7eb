/*
 * Holds the checks for all expected HUs of one gate pass, plus the EPCs that matched none of them.
 */
using TrackIS.SharedMethods;
using static TrackIS.Connector.Qualenix.Gate.QualenixGateHUCheck;

namespace TrackIS.Connector.Qualenix.Gate
{
    public class QualenixGateHUCheckResult
    {
        public List<QualenixGateHUCheck> Items { get; set; }
        public List<string> SingleTagList { get; set; }

        public QualenixGateHUCheckResult(List<QualenixGateHUCheck> items)
        {
            Items = items;
            SingleTagList = new List<string>();
        }

        /// <summary>
        /// Every HU is checked without stopping early, so a tag listed on several HUs marks items
        /// in each of them.
        /// </summary>
        public void CheckTag(TAGAnalyseResult tag) {
            bool isTagOnHU = false;
            Items.ForEach(item => {
                if (item.CheckTag(tag)) isTagOnHU = true;
            });
            if (!isTagOnHU) SingleTagList.Add(tag.TagEPC);
        }
    }
}
