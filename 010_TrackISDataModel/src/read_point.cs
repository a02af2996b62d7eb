/*
 * Read-point entity that groups antennas under an optional reader and holds the settings for how
 * tag reads are filtered and reported. Its antenna and read_point_events collections start empty
 * on new instances, so children can be added without null checks.
 */
namespace TrackIS.DataModel
{
    using System;
    
    public class read_point
    {

        public read_point()
        {
            this.antenna = new System.Collections.ObjectModel.ObservableCollection<antenna>();
            this.read_point_events = new System.Collections.ObjectModel.ObservableCollection<read_point_events>();
        }
    
        public int id { get; set; }
        public Nullable<int> id_reader { get; set; }
        public string name { get; set; }
        /// <summary>
        /// continuous and trigger_autostop_in_ms are required, while the RSSI minimum and the
        /// analyse interval and time scope may be null.
        /// </summary>
        public bool continuous { get; set; }
        public int trigger_autostop_in_ms { get; set; }
        public Nullable<int> min_acceptable_RSSI { get; set; }
        public Nullable<int> analyse_interval_in_ms { get; set; }
        public Nullable<int> analyse_time_scope_in_ms { get; set; }
        public bool output_on_every_analyse_interval { get; set; }
        public bool output_on_trigger_stop { get; set; }
        public bool output_only_best_tag { get; set; }
        public bool validated_tags_only { get; set; }
        public bool exclude_static_tags { get; set; }
        /// <summary>
        /// static_tag_treshold_in_ms is a required int even though exclude_static_tags is a
        /// separate flag.
        /// </summary>
        public int static_tag_treshold_in_ms { get; set; }
        public bool allow_trigger_stacking { get; set; }
        /// <summary>
        /// trigger_stacking_gap_time is nullable while allow_trigger_stacking is a required flag.
        /// </summary>
        public Nullable<int> trigger_stacking_gap_time { get; set; }
    
        public virtual System.Collections.ObjectModel.ObservableCollection<antenna> antenna { get; set; }
        public virtual System.Collections.ObjectModel.ObservableCollection<read_point_events> read_point_events { get; set; }
        public virtual reader reader { get; set; }
    }
}
