/*
 * Lookup entity describing a kind of menu action. Its collection of menu_action rows starts empty
 * on new instances.
 */
namespace TrackIS.DataModel
{
    public class menu_action_type
    {

        public menu_action_type()
        {
            this.menu_action = new System.Collections.ObjectModel.ObservableCollection<menu_action>();
        }
    
        public int id { get; set; }
        public string action_description { get; set; }
    
        public virtual System.Collections.ObjectModel.ObservableCollection<menu_action> menu_action { get; set; }
    }
}
