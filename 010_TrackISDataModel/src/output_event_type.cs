/*
 * Lookup entity naming a kind of output event. Its collection of event_output rows starts empty on
 * new instances.
 */
namespace TrackIS.DataModel
{
    public class output_event_type
    {

        public output_event_type()
        {
            this.event_output = new System.Collections.ObjectModel.ObservableCollection<event_output>();
        }
    
        public int id { get; set; }
        public string name { get; set; }
    
        public virtual System.Collections.ObjectModel.ObservableCollection<event_output> event_output { get; set; }
    }
}
