using System;
using System.Collections.Generic;
using System.Linq;

namespace TrackIS.SharedProperties
{
    public class TAGAnalyseResult
    {
        private string tagEPC;
        /// <summary>
        /// Unique TAG identifier for Analyse properties (specific TAG with specific name may have different signal strength and availability)
        /// We should reinclude TAG identification as soon as TAG is in inventoryReport in case plugin wants to take control over pairing
        /// </summary>
        public string TagEPC { get => tagEPC; set => tagEPC = value; }
        /// <summary>
        /// Tag name if materialized
        /// </summary>
        private string tagName;
        public string TagName { get => tagName; set => tagName = value; }
        /// <summary>
        /// TAG Signal strength average for entire Analyse interval
        /// </summary>
        private double averageRSSI;
        public double AverageRSSI { get => averageRSSI; set => averageRSSI = value; }
        /// <summary>
        /// How many times was this TAg read in Analyse interval
        /// </summary>
        private Int32 countInTimeFrame;
        public Int32 CountInTimeFrame { get => countInTimeFrame; set => countInTimeFrame = value; }
        /// <summary>
        /// TAGs availability in time frame compared to others (Calculated based on CountInTimeFrame * AverageRSSI)
        /// </summary>
        private double availabilityPercentInFrame;
        public double AvailabilityPercentInFrame { get => availabilityPercentInFrame; set => availabilityPercentInFrame = value; }
        /// <summary>
        /// How many percent of all read confirmations is beeing sent by specific read point on a specific antenna
        /// We cannot really rely on just single antenna, because if is tag not showing up on that antenna it will never confirm read
        /// It may be beneficial to set up reading rate and adjust dwell-time because multiple antennas and points should be tied together 
        /// But if we would compare this to the percent of attempted read passes we can derive pass-velocity and necessary dwell time
        /// </summary>
        private double tagReadScore;
        public double TagReadScore { get => tagReadScore; set => tagReadScore = value; }
        /// <summary>
        /// Should this tag be consider a clear candidate for tag (okay to mark it as output tag and proceed with output) if read point definition demand this to be true
        /// BestTagInFrame is a calculated property based on criteria selected on read point, but may be also read from external custom defined Plugin code
        /// </summary>
        private bool bestTagInFrame;
        public bool BestTagInFrame { get => bestTagInFrame; set => bestTagInFrame = value; }
        /// <summary>
        /// Timestamp of last Analyse attemp - used to asses TAG realtime presence in area of interest
        /// !!! Attention: AnalyseResultList is passed to the analyser.dll and is used/persisted in SQL! Never rename existing property or change property datatype in executed analyser since this will destroy integration and functionality of the service & SQL server
        /// </summary>
        private long analyseTimestamp;
        [System.Text.Json.Serialization.JsonIgnore]
        public long AnalyseTimestamp { get => analyseTimestamp; set => analyseTimestamp = value; }
        /// <summary>
        /// Mark an error while performing Analyse function in analyser.dll to stop further processing/outputing
        /// </summary>
        private bool error;
        public bool Error { get => error; set => error = value; }
        private string errorMessage;
        /// <summary>
        /// ErrorMessage can be passed back to service for logging purpose
        /// !!! Attention: AnalyseResultList is passed to the analyser.dll and is used/persisted in SQL! Never rename existing property or change property datatype in executed analyser since this will destroy integration and functionality of the service & SQL server
        /// </summary>
        public string ErrorMessage { get => errorMessage; set => errorMessage = value; }
        /// <summary>
        /// Return age of last known analyse record in ms. If read point is configured with autoread = false, new analyse reports cannot be made until read point is triggered again.
        /// Based on this property a program functionality to include/exclude expired tag analyse result is provided.
        /// Tags can silently sit behind the antenna field, but since antenna/readpoint is not in inventory mode, they cannot be read and consequently can not be analysed.
        /// </summary>
        public long AnalyseAgeInms
        {
            get => error ? 0 : (DateTime.Now.Ticks - this.AnalyseTimestamp) / TimeSpan.TicksPerMillisecond;
        }
        /// <summary>
        /// It is possible for multiple transformation plugins to be defined for one ReadPoint or one ReadPoint/Antenna combination
        /// Each data-to string representation from Transformation plugin will be evaluated and appended to Analyse result object
        /// Each element may hold many string properties that can be used in output query or output web-service functionality
        /// Each transformed data string is linked to the plugin that created it (including it name and Json from plugin in PluginData object)
        /// </summary>
        private List<TransformationResult> jsonTransformations;
        public List<TransformationResult> JsonTransformations { get => jsonTransformations; set => jsonTransformations = value; }
    }
}
