/*
 * Pairs a URL with an HTML string in two settable properties.
 */
using System.Text.Json.Serialization;

namespace TrackIS.SharedMethods.Domain.Communication.Request
{
    public class StoreWebQueryRequest
    {
        public string url { get; set; }
        public string html { get; set; }
    }
}
