/*
 * Request with a single public integer field, the worker id.
 */
namespace TrackIS.SharedProperties.Communication.Request
{
    public class GetMenuRequest
    {
        public int worker_id;
    }
}
