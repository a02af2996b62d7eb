/*
 * Lookup entity pairing an id with an HTTP request type name.
 */
namespace TrackIS.DataModel
{
    public class http_request_type
    {
        public int id { get; set; }
        public string type { get; set; }
    }
}
