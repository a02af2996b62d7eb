/*
 * Entity with a version number and a count stored as text.
 */
namespace TrackIS.DataModel
{
    public class database_version
    {
        public int id { get; set; }
        public int id_database_version { get; set; }
        public string read_point_count { get; set; }
    }
}
