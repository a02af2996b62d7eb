/*
 * Describes a web request as an endpoint, a RequestType, and paired key and value strings for URL,
 * query, JSON body and headers.
 */
using TrackIS.SharedMethods;

namespace TrackIS.Manager.Domain
{
    public class WebEvent
    {
        /// <summary>
        /// Sets every string to empty and uses a newly constructed RequestType, so no string
        /// property starts null.
        /// </summary>
        public WebEvent() : this("", new RequestType(), "", "", "", "", "", "", "", "") { }

        /// <summary>
        /// Arguments are stored as given, in parameter order. Each key string is held apart from
        /// its value string, so pairing them up is left to the code that reads them.
        /// </summary>
        public WebEvent(string endpoint, RequestType requestTypem, string urlKeys, string urlValues, string queryKeys, string queryValues, string jsonKeys, string jsonValues, string headersKeys, string headersValues)
        {
            this.Endpoint = endpoint;
            this.RequestType = requestTypem;
            this.UrlKeys = urlKeys;
            this.UrlValues = urlValues;
            this.QueryKeys = queryKeys;
            this.QueryValues = queryValues;
            this.JsonKeys = jsonKeys;
            this.JsonValues = jsonValues;
            this.HeadersKeys = headersKeys;
            this.HeadersValues = headersValues;
        }
        public string Endpoint { get; set; }
        public RequestType RequestType { get; set; }
        public string UrlKeys { get; set; }
        public string UrlValues { get; set; }
        public string QueryKeys { get; set; }
        public string QueryValues { get; set; }
        public string JsonKeys { get; set; }
        public string JsonValues { get; set; }
        public string HeadersKeys { get; set; }
        public string HeadersValues { get; set; }
    }
}
