/*
 * Input-event entity that describes one trigger, with columns for a database query, Siemens
 * fields, a reader IO port and a WCF service value, and an input_event_type link that gives its
 * kind. Read-point event rows and multi-step GPIO and Siemens conditions point back to it through
 * its three collections.
 */
namespace TrackIS.DataModel
{
    using System;
    
    public class event_input
    {

        public event_input()
        {
            // The collections start empty, so new instances can take child rows without null
            // checks, and Entity Framework fills them when the entity is loaded.
            this.read_point_events = new System.Collections.ObjectModel.ObservableCollection<read_point_events>();
            this.multi_gpio_event = new System.Collections.ObjectModel.ObservableCollection<multi_gpio_event>();
            this.multi_siemens_event = new System.Collections.ObjectModel.ObservableCollection<multi_siemens_event>();
        }
    
        public int id { get; set; }
        public bool trigger_rfid_reading { get; set; }
        public string name { get; set; }
        public string db_connection_string { get; set; }
        public string db_trigger_query { get; set; }
        public string db_trigger_value { get; set; }
        public string siemens_IPv4 { get; set; }
        public string siemens_data_trigger_value { get; set; }
        public Nullable<int> reader_io_port_number { get; set; }
        public Nullable<int> reader_io_trigger_value { get; set; }
        public string WCF_service_trigger_value { get; set; }
        /// <summary>
        /// The link to input_event_type is required, unlike most other columns here, which may be
        /// left null.
        /// </summary>
        public int id_input_event_type { get; set; }
        public string siemens_field_definition { get; set; }
        /// <summary>
        /// The multi_gpio and multi_siemens columns are nullable, so a row may leave them unset.
        /// </summary>
        public Nullable<bool> multi_gpio_event_event_sequence_matters { get; set; }
        public Nullable<int> multi_gpio_event_event_id { get; set; }
        public string siemens_vartype { get; set; }
        public Nullable<int> multi_siemens_event_event_id { get; set; }
        public Nullable<bool> multi_siemens_event_event_sequence_matters { get; set; }
    
        public virtual input_event_type input_event_type { get; set; }
        public virtual System.Collections.ObjectModel.ObservableCollection<read_point_events> read_point_events { get; set; }
        public virtual System.Collections.ObjectModel.ObservableCollection<multi_gpio_event> multi_gpio_event { get; set; }
        public virtual System.Collections.ObjectModel.ObservableCollection<multi_siemens_event> multi_siemens_event { get; set; }
    }
}
