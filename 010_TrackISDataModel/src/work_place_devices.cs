/*
 * Device at one work place, with its IP, output_pins_csv text, and a required device type reached
 * through work_place_device_types.
 */
namespace TrackIS.DataModel
{
    public class work_place_devices
    {
        public int id { get; set; }
        public int id_work_place { get; set; }
        public string device_ip { get; set; }
        public string output_pins_csv { get; set; }
        public int id_device_type { get; set; }
    
        public virtual work_place work_place { get; set; }
        public virtual work_place_device_types work_place_device_types { get; set; }
    }
}
