/*
 * Outcome of a camera read: a numeric error code, a message and the read text.
 */
namespace TrackIS.SharedMethods.Domain
{
    public class VisionReadResult
    {
        public int error { get; set; }
        public string errorMessage { get; set; }
        public string readResult { get; set; }
    }
}
