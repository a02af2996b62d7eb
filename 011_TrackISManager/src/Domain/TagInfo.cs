/*
 * Accumulates read statistics for one RFID tag. The constructor seeds them from the first TagData,
 * and each UpdateTagInfo call appends a read and recomputes count, peak and average RSSI, and
 * last-seen time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Symbol.RFID3;

namespace TrackIS.Manager.Domain
{
    internal class TagInfo
    {

        public string TagEPC { get; set; }
        public int Count { get; set; } = 0;
        public int Rssi { get; set; } = 0;
        public DateTime FirstSeen { get; set; } = new DateTime();
        public DateTime LastSeen { get; set; } = new DateTime();
        public int MaxRssi { get; set; } = 0;
        public int AvgRssi { get; set; } = 0;

        /// <summary>
        /// Keeps every read passed in; Max and Average rescan the whole list on each update.
        /// </summary>
        private List<TagData> tagDataList { get; set; }
        public TagInfo(TagData tag) 
        {
            tagDataList = new List<TagData>() { tag };
            Count = tagDataList.Count;
            TagEPC = tag.TagID;
            Rssi = tag.PeakRSSI;
            MaxRssi = tag.PeakRSSI;
            AvgRssi = tag.PeakRSSI;

            FirstSeen = DateTime.Now;
            LastSeen = FirstSeen;
        }

        public void UpdateTagInfo(TagData tag)
        {
            tagDataList.Add(tag);
            Count = tagDataList.Count;
            Rssi = tag.PeakRSSI;
            MaxRssi = tagDataList.Max(tagData => tagData.PeakRSSI);
            // The int cast truncates toward zero, so readings -60 and -61 average -60.5 and are
            // stored as -60.
            AvgRssi = (int)tagDataList.Average(tagData => tagData.PeakRSSI);
            // Times come from the local clock at arrival, not from the tag read itself.
            LastSeen = DateTime.Now;

        }

    }
}
