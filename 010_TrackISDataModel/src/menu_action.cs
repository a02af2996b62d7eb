/*
 * Menu action entity with a title, a required action type and an optional worker, each also
 * reachable through a navigation property.
 */
namespace TrackIS.DataModel
{
    using System;
    
    public class menu_action
    {
        public int id { get; set; }
        public string action_title { get; set; }
        public int id_menu_action_type { get; set; }
        public Nullable<int> id_worker { get; set; }
    
        public virtual menu_action_type menu_action_type { get; set; }
        public virtual worker worker { get; set; }
    }
}
