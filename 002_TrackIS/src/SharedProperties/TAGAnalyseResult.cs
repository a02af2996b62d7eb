/*
 * Carries the result of analysing one tag: identity, read statistics, a score, a best-in-frame
 * flag, error state and a list of named transformation results, each held as an arbitrary object.
 * AnalyseTimestamp is left out of JSON, while the derived AnalyseAgeInms is serialized instead.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace TrackIS.SharedProperties
{
    public class TAGAnalyseResult
    {
        private string tagEPC;
        private string tagName;
        //Povprečni RSSI tega tag-a v analizi gledan
        private double averageRSSI;
        //koliko krat je bil prebran v analizi gledan
        private int countInTimeFrame;
        //kolikšen % časa je bil v analizi gledanem prebran
        private double availabilityPercentInFrame;
        //score sestavljen iz zgornjih treh faktorjev
        private double tagReadScore;
        //zagotovljeno boljši kot ostali
        private bool bestTagInFrame;
        /// <summary>
        /// Tick count of the analysis; AnalyseAgeInms compares it with DateTime.Now.Ticks, so it
        /// has to use the same local-time tick units.
        /// </summary>
        private long analyseTimestamp;
        // ali je prišlo do napake pri analizi
        private bool error;
        //opis napake
        private string errorMessage;
        private List<TransformationResult> jsonTransformations;

        public string TagEPC { get => tagEPC; set => tagEPC = value; }
        public string TagName { get => tagName; set => tagName = value; }
        public double AverageRSSI { get => averageRSSI; set => averageRSSI = value; }
        public int CountInTimeFrame { get => countInTimeFrame; set => countInTimeFrame = value; }
        public double AvailabilityPercentInFrame { get => availabilityPercentInFrame; set => availabilityPercentInFrame = value; }
        public double TagReadScore { get => tagReadScore; set => tagReadScore = value; }
        public bool BestTagInFrame { get => bestTagInFrame; set => bestTagInFrame = value; }
        [JsonIgnore]
        public long AnalyseTimestamp { get => analyseTimestamp; set => analyseTimestamp = value; }
        public bool Error { get => error; set => error = value; }
        public string ErrorMessage { get => errorMessage; set => errorMessage = value; }

        public long AnalyseAgeInms
        {
            get
            {
                // Returns 0 when error is set; otherwise it returns the elapsed milliseconds. For
                // example, a timestamp 25,000,000 ticks older than now gives 25,000,000 / 10,000 =
                // 2500. A timestamp left at 0 gives a very large age.
                return (error == true) ? 0 : (DateTime.Now.Ticks - AnalyseTimestamp) / TimeSpan.TicksPerMillisecond;
            }
        }

        public List<TransformationResult> JsonTransformations { get => jsonTransformations; set => jsonTransformations = value; }
    }
    public class TransformationResult
    {
        private string transformationPluginName;
        /// <summary>
        /// Holds any object; its JSON shape depends on its runtime type.
        /// </summary>
        private Object transformationJson;

        public string TransformationPluginName { get => transformationPluginName; set => transformationPluginName = value; }
        public Object TransformationJson { get => transformationJson; set => transformationJson = value; }
    }
}
