/*
 * Named option for mobile settings. mobile_setting_value rows join it to a mobile_setting, and new
 * instances start with an empty value collection.
 */
namespace TrackIS.DataModel
{
    public class mobile_setting_option
    {

        public mobile_setting_option()
        {
            this.mobile_setting_value = new System.Collections.ObjectModel.ObservableCollection<mobile_setting_value>();
        }
    
        public int id { get; set; }
        public string setting_name { get; set; }
    
        public virtual System.Collections.ObjectModel.ObservableCollection<mobile_setting_value> mobile_setting_value { get; set; }
    }
}
