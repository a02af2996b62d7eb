/*
 * Lookup entity naming a device type. Its collection lists the work place devices of that type and
 * starts empty on new instances.
 */
namespace TrackIS.DataModel
{
    public class work_place_device_types
    {

        public work_place_device_types()
        {
            this.work_place_devices = new System.Collections.ObjectModel.ObservableCollection<work_place_devices>();
        }
    
        public int id { get; set; }
        public string type_name { get; set; }
    
        public virtual System.Collections.ObjectModel.ObservableCollection<work_place_devices> work_place_devices { get; set; }
    }
}
