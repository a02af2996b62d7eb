/*
 * Lookup entity naming a kind of input event. Its collection holds the event_input rows of that
 * kind and is empty on new instances.
 */
namespace TrackIS.DataModel
{
    public class input_event_type
    {

        public input_event_type()
        {
            this.event_input = new System.Collections.ObjectModel.ObservableCollection<event_input>();
        }
    
        public int id { get; set; }
        public string name { get; set; }
    
        public virtual System.Collections.ObjectModel.ObservableCollection<event_input> event_input { get; set; }
    }
}
