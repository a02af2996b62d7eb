/*
 * Work place entity identified by a description and a barcode, with optional extra data. Its
 * devices and bins are child collections that start empty.
 */
namespace TrackIS.DataModel
{
    public class work_place
    {

        public work_place()
        {
            // Both collections are created here, so a new work place can take devices and bins
            // without null checks.
            this.work_place_devices = new System.Collections.ObjectModel.ObservableCollection<work_place_devices>();
            this.work_place_bin = new System.Collections.ObjectModel.ObservableCollection<work_place_bin>();
        }
    
        public int id { get; set; }
        public string description { get; set; }
        public string barcode { get; set; }
        public string optional_data { get; set; }
    
        public virtual System.Collections.ObjectModel.ObservableCollection<work_place_devices> work_place_devices { get; set; }
        public virtual System.Collections.ObjectModel.ObservableCollection<work_place_bin> work_place_bin { get; set; }
    }
}
