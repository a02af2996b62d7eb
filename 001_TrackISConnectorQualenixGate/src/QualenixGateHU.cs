/*
 * Expected handling unit: an identifier and its item EPC strings.
 */
namespace TrackIS.Connector.Qualenix.Gate
{
    public class QualenixGateHU
    {
        public string HU { get; set; }
        public List<string> Items { get; set; }
    }
}
