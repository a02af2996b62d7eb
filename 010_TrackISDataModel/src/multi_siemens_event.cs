/*
 * One step of a multi-step Siemens condition, owned by an input or an output event through
 * nullable keys. sequence_number gives the step's place among the steps, and each step carries its
 * own IPv4 address, field definition, variable type, trigger value and condition text.
 */
namespace TrackIS.DataModel
{
    using System;
    
    public class multi_siemens_event
    {
        public int id { get; set; }
        public Nullable<int> event_input_id { get; set; }
        public Nullable<int> event_output_id { get; set; }
        public int sequence_number { get; set; }
        public string siemens_IPv4 { get; set; }
        public string siemens_data_trigger_value { get; set; }
        public string siemens_field_definition { get; set; }
        public string siemens_vartype { get; set; }
        public string condition { get; set; }
    
        public virtual event_input event_input { get; set; }
        public virtual event_output event_output { get; set; }
    }
}
