using System.Collections.Generic;

namespace TrackIS.Service.Domain
{
    /// <summary>
    /// Explains how one trigger window was judged for a readpoint, with the counts, per-tag scores
    /// and sibling context behind the outcome.
    /// </summary>
    public class TriggerDiagnosticsReport
    {
        public int ReadPointId { get; set; }
        public string ReadPointName { get; set; }
        /// <summary>
        /// Start and end are kept as preformatted strings, so ordering or arithmetic on them needs
        /// parsing first.
        /// </summary>
        public string TriggerStart { get; set; }
        public string TriggerEnd { get; set; }
        public int AnalysisWindowMs { get; set; }

        /// <summary>
        /// Total reads in pipeline before triggered-window slicing/pruning.
        /// </summary>
        public int TotalReadsInBufferBeforePrune { get; set; }

        /// <summary>
        /// Reads inside the triggered window after pruning.
        /// </summary>
        public int ReadsInAnalysisWindow { get; set; }

        /// <summary>
        /// Counts distinct tags across the whole buffer, not just the analysis window, so it can
        /// exceed Tags.Count.
        /// </summary>
        public int UniqueTagsInBuffer { get; set; }
        /// <summary>
        /// Every list and map starts empty rather than null, so callers can add to it or serialise
        /// it without checks.
        /// </summary>
        public List<string> StaticTagsDetected { get; set; } = new List<string>();
        public List<TagDiagnosticEntry> Tags { get; set; } = new List<TagDiagnosticEntry>();

        /// <summary>
        /// Per-antenna port activity summary computed over reads in the triggered window.
        /// </summary>
        public List<AntennaActivityEntry> AntennaActivity { get; set; } = new List<AntennaActivityEntry>();

        /// <summary>
        /// Antenna port -> readpoint name map configured for the evaluated readpoint.
        /// </summary>
        public Dictionary<int, string> AntennaReadpointMap { get; set; } = new Dictionary<int, string>();

        /// <summary>
        /// Host-level snapshot of same-host readpoints and TAGs that were in their triggered set.
        /// Helps explain cross-readpoint winner logic during battle-royale.
        /// </summary>
        public List<SiblingReadpointSnapshot> SiblingReadpoints { get; set; } = new List<SiblingReadpointSnapshot>();
    }

    /// <summary>
    /// Snapshot of another readpoint on the same host at trigger-close time.
    /// </summary>
    public class SiblingReadpointSnapshot
    {
        public int ReadPointId { get; set; }
        public string ReadPointName { get; set; }
        public List<SiblingTagSummary> Tags { get; set; } = new List<SiblingTagSummary>();
    }

    public class SiblingTagSummary
    {
        public string EPC { get; set; }
        public string Name { get; set; }
        public double AvgRSSI { get; set; }
        public int Reads { get; set; }
        public bool IsBestTag { get; set; }
        public bool InFinalOutput { get; set; }
        public double ReadScore { get; set; }
    }

    /// <summary>
    /// Aggregated dwell/activity for a single antenna port over the triggered window.
    /// </summary>
    public class AntennaActivityEntry
    {
        /// <summary>
        /// Int here while TIDInfo and RssiSample use ushort for the port, so values are converted
        /// when this is filled.
        /// </summary>
        public int AntennaPort { get; set; }
        public int ReadCount { get; set; }

        /// <summary>
        /// Ms from trigger-start to first read on this antenna.
        /// </summary>
        public int FirstReadMs { get; set; }

        /// <summary>
        /// Ms from trigger-start to last read on this antenna.
        /// </summary>
        public int LastReadMs { get; set; }

        /// <summary>
        /// LastReadMs - FirstReadMs.
        /// </summary>
        public int ActiveSpanMs { get; set; }

        /// <summary>
        /// Sum of bounded dwell estimates: each read contributes up to the measured read interval,
        /// up to a conservative field cap.
        /// </summary>
        public int TotalDwellMs { get; set; }
        /// <summary>
        /// Average of the per-read dwell estimates; with 4 reads totalling 200 ms it is 50.
        /// </summary>
        public double AvgDwellMs { get; set; }
        public int MaxDwellMs { get; set; }
    }

    public class RssiSample
    {
        /// <summary>
        /// Offset in milliseconds from trigger start, matching the FirstReadMs and LastReadMs base.
        /// </summary>
        public int Ms { get; set; }
        public sbyte Rssi { get; set; }
        public ushort Antenna { get; set; }
    }

    public class TagDiagnosticEntry
    {
        public string EPC { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// ReadsOutsideWindow never feeds ReadScore; only reads on read antennas inside the window
        /// count.
        /// </summary>
        public bool IsValidated { get; set; }

        /// <summary>
        /// Reads in the triggered window on read-capable antennas (RSSI less negative than floor).
        /// Drives avgRSSI, minRSSI, maxRSSI, and all read-score math.
        /// </summary>
        public int ReadsInWindowOnReadAntennas { get; set; }

        /// <summary>
        /// Reads in the triggered window on discrimination-only antennas (RSSI at or below floor).
        /// These do NOT contribute to read score or average RSSI.
        /// </summary>
        public int ReadsInWindowOnDiscriminationAntennas { get; set; }

        /// <summary>
        /// Reads in the pre-trigger pipeline bucket. Excluded from scoring.
        /// </summary>
        public int ReadsOutsideWindow { get; set; }

        /// <summary>
        /// Average RSSI of reads on read-capable antennas in the triggered window.
        /// </summary>
        public double AvgRSSI { get; set; }
        /// <summary>
        /// Sbyte fits dBm readings from -128 to 127; these come only from read-antenna reads, like
        /// AvgRSSI.
        /// </summary>
        public sbyte MinRSSI { get; set; }
        public sbyte MaxRSSI { get; set; }
        public double ReadScore { get; set; }
        public double DiscriminationScore { get; set; }
        public bool Discriminated { get; set; }
        public bool IsStatic { get; set; }
        public bool InFinalOutput { get; set; }
        public bool IsBestTag { get; set; }
        public List<RssiSample> RssiSamples { get; set; } = new List<RssiSample>();
        /// <summary>
        /// Kept apart from RssiSamples so discrimination reads never enter the read-score math.
        /// </summary>
        public List<RssiSample> DiscriminationRssiSamples { get; set; } = new List<RssiSample>();
        /// <summary>
        /// Gives the cause when a tag is left out of the final output.
        /// </summary>
        public string ExclusionReason { get; set; }
    }
}
