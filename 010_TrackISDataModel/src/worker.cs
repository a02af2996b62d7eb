/*
 * Worker entity with a pin and a full name. The worker's menu actions form a collection that
 * starts empty.
 */
namespace TrackIS.DataModel
{
    public class worker
    {

        public worker()
        {
            this.menu_action = new System.Collections.ObjectModel.ObservableCollection<menu_action>();
        }
    
        public int id { get; set; }
        public string pin { get; set; }
        public string full_name { get; set; }
    
        public virtual System.Collections.ObjectModel.ObservableCollection<menu_action> menu_action { get; set; }
    }
}
