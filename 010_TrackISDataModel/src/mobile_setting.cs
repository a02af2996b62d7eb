/*
 * Named mobile setting whose values live in mobile_setting_value rows. The collection starts
 * empty, so a new setting can take values at once.
 */
namespace TrackIS.DataModel
{
    public class mobile_setting
    {

        public mobile_setting()
        {
            this.mobile_setting_value = new System.Collections.ObjectModel.ObservableCollection<mobile_setting_value>();
        }
    
        public int id { get; set; }
        public string name { get; set; }
    
        public virtual System.Collections.ObjectModel.ObservableCollection<mobile_setting_value> mobile_setting_value { get; set; }
    }
}
