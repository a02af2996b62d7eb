/*
 * Static, process-wide values; the licence count and aggregator host name can be set only inside
 * this assembly.
 */
namespace TrackIS.SharedProperties
{
    public class CommonVariables
    {
        public static string ProgramVersion;
        public static string ConnectionString;
        public static int ActiveLicences { get; internal set; }
        public static string AggregatorHostName { get; internal set; }
    }
}
