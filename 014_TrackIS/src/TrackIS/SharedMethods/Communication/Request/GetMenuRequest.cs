/*
 * Request body carrying the worker id whose menu is being requested.
 */
namespace TrackIS.SharedMethods.Communication.Request
{
    public class GetMenuRequest
    {
        public int worker_id { get; set; }
    }
}
