/*
 * Link entity joining one read point, one input event and one output event, all required, with an
 * execution order for the output and a negative_event flag.
 */
namespace TrackIS.DataModel
{
    public class read_point_events
    {
        public int id { get; set; }
        public int id_read_point { get; set; }
        public int id_event_input { get; set; }
        public int id_event_output { get; set; }
        public int output_event_execution_order { get; set; }
        public bool negative_event { get; set; }
    
        public virtual event_input event_input { get; set; }
        public virtual event_output event_output { get; set; }
        public virtual read_point read_point { get; set; }
    }
}
