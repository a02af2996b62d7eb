/*
 * Antenna entity tied to at most one read point, holding its power level, name, an optional
 * physical port and a discrimination flag.
 */
namespace TrackIS.DataModel
{
    using System;
    
    public class antenna
    {
        public int id { get; set; }
        public Nullable<int> id_read_point { get; set; }
        public int power_level { get; set; }
        public string name { get; set; }
        public Nullable<int> physical_port_number { get; set; }
        public bool discrimination { get; set; }
    
        public virtual read_point read_point { get; set; }
    }
}
