/*
 * Join entity holding a text value for one setting and one option. Both links are nullable, so
 * either side may be absent.
 */
namespace TrackIS.DataModel
{
    using System;
    
    public class mobile_setting_value
    {
        public int id { get; set; }
        public Nullable<int> mobile_setting_id { get; set; }
        public Nullable<int> mobile_setting_option_id { get; set; }
        public string setting_value { get; set; }
    
        public virtual mobile_setting mobile_setting { get; set; }
        public virtual mobile_setting_option mobile_setting_option { get; set; }
    }
}
