/*
 * Reader entity with connection and RF settings, a required reader type, and read points and IO
 * ports held in collections that start empty.
 */
namespace TrackIS.DataModel
{
    using System;
    
    public class reader
    {

        public reader()
        {
            this.read_point = new System.Collections.ObjectModel.ObservableCollection<read_point>();
            this.reader_io = new System.Collections.ObjectModel.ObservableCollection<reader_io>();
        }
    
        public int id { get; set; }
        public string name { get; set; }
        public bool enabled { get; set; }
        /// <summary>
        /// id_reader_type is required and refers to the same row as the reader_type navigation
        /// property.
        /// </summary>
        public int id_reader_type { get; set; }
        public string reader_IPv4 { get; set; }
        public int antenna_dwell_time { get; set; }
        /// <summary>
        /// port and tag_stop_delay are nullable, while antenna_dwell_time and the two RF flags
        /// always hold a value.
        /// </summary>
        public Nullable<int> port { get; set; }
        public bool rfid_fast_rf_mode { get; set; }
        public bool rfid_state_aware_singulation { get; set; }
        public Nullable<int> tag_stop_delay { get; set; }
    
        public virtual System.Collections.ObjectModel.ObservableCollection<read_point> read_point { get; set; }
        public virtual System.Collections.ObjectModel.ObservableCollection<reader_io> reader_io { get; set; }
        public virtual reader_type reader_type { get; set; }
    }
}
