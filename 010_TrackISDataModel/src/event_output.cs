/*
 * Output-event entity for one action that can fire. It has columns for a database query, a Siemens
 * value, a reader IO state and a web service call, plus key and value lists for a web event
 * request's URL, query, JSON body and headers. Its output_event_type link gives its kind, and
 * read-point event rows and multi-step GPIO and Siemens conditions refer back to it.
 */
namespace TrackIS.DataModel
{
    using System;
    
    public class event_output
    {

        public event_output()
        {
            // The collections start empty, so child rows can be added to a new instance without
            // null checks.
            this.read_point_events = new System.Collections.ObjectModel.ObservableCollection<read_point_events>();
            this.multi_gpio_event = new System.Collections.ObjectModel.ObservableCollection<multi_gpio_event>();
            this.multi_siemens_event = new System.Collections.ObjectModel.ObservableCollection<multi_siemens_event>();
        }
    
        public int id { get; set; }
        public string name { get; set; }
        public string db_connection_string { get; set; }
        public string db_query { get; set; }
        public string db_values { get; set; }
        public string siemens_IPv4 { get; set; }
        public string siemens_data_value { get; set; }
        public Nullable<bool> reader_io_state { get; set; }
        public string web_service_address { get; set; }
        public string web_service_JSON_Keys { get; set; }
        public string web_service_JSON_values { get; set; }
        public int id_output_event_type { get; set; }
        public string web_event_endpoint { get; set; }
        public string web_event_url_keys { get; set; }
        public string web_event_url_values { get; set; }
        public string web_event_query_keys { get; set; }
        public string web_event_query_values { get; set; }
        public string web_event_JSON_keys { get; set; }
        public string web_event_JSON_values { get; set; }
        /// <summary>
        /// id_web_event_request_type is a plain int with no navigation property here, so the
        /// matching http_request_type row must be looked up separately.
        /// </summary>
        public int id_web_event_request_type { get; set; }
        public string web_event_headers_keys { get; set; }
        public string web_event_headers_values { get; set; }
        /// <summary>
        /// id_read_point_event and plugin_id are nullable ints without navigation properties,
        /// unlike the read_point_events collection below.
        /// </summary>
        public Nullable<int> id_read_point_event { get; set; }
        public Nullable<bool> active { get; set; }
        public Nullable<bool> process_single_execution { get; set; }
        public Nullable<int> plugin_id { get; set; }
        /// <summary>
        /// Not a table column: it names, in memory only, what triggered the current dispatch.
        /// </summary>
        public string TriggerSource { get; set; }
    
        public virtual output_event_type output_event_type { get; set; }
        public virtual System.Collections.ObjectModel.ObservableCollection<read_point_events> read_point_events { get; set; }
        public virtual System.Collections.ObjectModel.ObservableCollection<multi_gpio_event> multi_gpio_event { get; set; }
        public virtual System.Collections.ObjectModel.ObservableCollection<multi_siemens_event> multi_siemens_event { get; set; }
    }
}
