/*
 * Tracks, for one HU, which of its expected items have been seen by the gate, and rates the HU
 * from that. Tags mark items through CheckTag. DetermineState then combines the read flags with
 * the list of tags that matched no HU.
 */
using TrackIS.SharedMethods;

namespace TrackIS.Connector.Qualenix.Gate
{
    public class QualenixGateHUCheck
    {
        public string HU { get; set; }
        public List<QualenixGateHUCheckItem> Items { get; set; }
        /// <summary>
        /// -1 means no state has been set; DetermineState leaves it unchanged when no rule applies.
        /// </summary>
        public int State { get; set; } = -1;
        public string TimeStamp { get; set; } = "";

        public QualenixGateHUCheck(QualenixGateHU qualenixGateHU) {
            HU = qualenixGateHU.HU;
            Items = new List<QualenixGateHUCheckItem>();
            // Local time at construction, formatted with the current culture.
            TimeStamp = DateTime.Now.ToString();
            
            Items = qualenixGateHU.Items.Select(item => new QualenixGateHUCheckItem(item)).ToList();
        }

        /// <summary>
        /// Leaves HU null, TimeStamp empty and State at -1.
        /// </summary>
        public QualenixGateHUCheck() {
            Items = new List<QualenixGateHUCheckItem>();
        }

        /// <summary>
        /// Every item whose name equals the EPC is marked, not only the first, so duplicate item
        /// names are all set by one tag.
        /// </summary>
        public bool CheckTag(TAGAnalyseResult tag) { 
            var isTagOnHU = false;
            Items.ForEach(item => { 
                if (item.Name == tag.TagEPC)
                {
                    item.isRead = true;
                    isTagOnHU = true;
                }
            });
            return isTagOnHU;
        }

        /// <summary>
        /// With no items, both All checks are true and Any is false: this gives 0 with no stray
        /// tags, else 1. Some items read gives 1 whatever the stray tags are. With all items unread
        /// and no stray tags, State is left as it was.
        /// </summary>
        public void DetermineState(List<string> singleTagList) {
            bool AllItemsRead = Items.All(item => item.isRead);
            bool AllItemsUnread = Items.All(item => !item.isRead);
            bool SomeItemsRead = Items.Any(item => item.isRead);

            if (AllItemsRead && singleTagList.Count == 0) State = 0; 
            else if(SomeItemsRead || (AllItemsRead && singleTagList.Count > 0)) State = 1;
            else if (AllItemsUnread && singleTagList.Count > 0) State = 2;
        }

        public class QualenixGateHUCheckItem
        {
            public string Name { get; set; }
            public bool isRead { get; set; }

            public QualenixGateHUCheckItem(string name) { 
                Name = name;
                isRead = false;
            }
        }

    }
}
