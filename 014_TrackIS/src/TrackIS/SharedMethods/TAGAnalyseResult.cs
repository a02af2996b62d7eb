/*
 * Result of analysing one tag: EPC, name, read statistics for a time frame, the read point,
 * transformation outputs and error state, with each public property backed by a private field.
 * AnalyseTimestamp is left out of JSON, while the age derived from it is computed on every read
 * and serialized.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace TrackIS.SharedMethods
{
    public class TAGAnalyseResult
    {
        string tagEPC;
        string tagName;
        decimal averageRSSI;
        int countInTimeFrame;
        decimal availabilityPercentInFrame;
        decimal tagReadScore;
        bool bestTagInFrame;
        long analyseTimestamp;
        bool error;
        string errorMessage;
        /// <summary>
        /// Private auto-properties used only as storage behind ReadPointName and ReadPointId.
        /// </summary>
        string readPointName { get; set; }
        int readPointId { get; set; }
        List<TransformationResult> jsonTransformations;
        bool discriminated;
        string antennaPortsRead;
        string crossReadDemotedByReadPoint;
        public string ReadPointName { get => readPointName; set => readPointName = value; }
        public int ReadPointId { get => readPointId; set => readPointId = value; }
        public string TagEPC { get => tagEPC; set => tagEPC = value; }
        public string TagName { get => tagName; set => tagName = value; }
        public decimal AverageRSSI { get => averageRSSI; set => averageRSSI = value; }
        public int CountInTimeFrame { get => countInTimeFrame; set => countInTimeFrame = value; }
        public decimal AvailabilityPercentInFrame { get => availabilityPercentInFrame; set => availabilityPercentInFrame = value; }
        public decimal TagReadScore { get => tagReadScore; set => tagReadScore = value; }
        public bool BestTagInFrame { get => bestTagInFrame; set => bestTagInFrame = value; }
        /// <summary>
        /// A System.Text.Json attribute, so only that library's serializer honors it.
        /// </summary>
        [JsonIgnore]
        public long AnalyseTimestamp { get => analyseTimestamp; set => analyseTimestamp = value; }
        public bool Error { get => error; set => error = value; }
        public string ErrorMessage { get => errorMessage; set => errorMessage = value; }
        /// <summary>
        /// Reads AnalyseTimestamp as local DateTime ticks: a timestamp set from DateTime.Now.Ticks
        /// 1.5 s earlier gives 1500. The age is 0 whenever Error is true, and a timestamp left at 0
        /// gives the milliseconds since year 1.
        /// </summary>
        public long AnalyseAgeInms => error ? 0 : (DateTime.Now.Ticks - this.AnalyseTimestamp) / TimeSpan.TicksPerMillisecond;
        public List<TransformationResult> JsonTransformations { get => jsonTransformations; set => jsonTransformations = value; }
        public bool Discriminated { get => discriminated; set => discriminated = value; }
        public string AntennaPortsRead { get => antennaPortsRead; set => antennaPortsRead = value; }
        public string CrossReadDemotedByReadPoint { get => crossReadDemotedByReadPoint; set => crossReadDemotedByReadPoint = value; }
    }
}
