/*
 * Entity storing a URL together with HTML text in each row.
 */
namespace TrackIS.DataModel
{
    public class mobile_query_store
    {
        public int id { get; set; }
        public string url { get; set; }
        public string html { get; set; }
    }
}
