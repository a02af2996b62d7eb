/*
 * Entity for a worker holding an id, a PIN and a full name, plus its linked menu actions.
 */
namespace TrackIS.Service
{
    public class worker
    {
        public int id { get; set; }
        public string pin { get; set; }
        public string full_name { get; set; }
        public virtual System.Collections.ObjectModel.ObservableCollection<menu_action> menu_action { get; set; }
    
        public worker()
        {
            // Starting with an empty collection means a new worker's menu_action is never null.
            this.menu_action = new System.Collections.ObjectModel.ObservableCollection<menu_action>();
        }
    }
}
