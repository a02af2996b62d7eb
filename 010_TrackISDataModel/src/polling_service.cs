/*
 * Entity recording a polling service's name, description and required enabled flag.
 */
namespace TrackIS.DataModel
{
    public class polling_service
    {
        public int id { get; set; }
        public bool enabled { get; set; }
        public string description { get; set; }
        public string name { get; set; }
    }
}
