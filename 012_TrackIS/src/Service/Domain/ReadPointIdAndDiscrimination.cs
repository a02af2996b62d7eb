/*
 * Carries a read point's id and name, its reader host, its antenna port, and a discrimination
 * flag.
 */
namespace TrackIS.Service.Domain
{
    internal class ReadPointIdAndDiscrimination
    {
        public int? antennaPhysicalPort;
        public string hostName;
        public int readPointId;
        public string readPointName;
        public bool discrimanate;
    }
}
