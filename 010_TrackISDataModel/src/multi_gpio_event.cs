namespace TrackIS.DataModel
{
    using System;
    
    /// <summary>
    /// One step of a multi-GPIO event; belongs to an input, an output, or both.
    /// </summary>
    public class multi_gpio_event
    {
        public int id { get; set; }
        /// <summary>
        /// Gives the step order when the owner's sequence_matters flag is set.
        /// </summary>
        public int sequence_number { get; set; }
        public int port { get; set; }
        public string value { get; set; }
        public string condition { get; set; }
        public Nullable<int> event_input_id { get; set; }
        public Nullable<int> event_output_id { get; set; }
        /// <summary>
        /// Not a table column: it lives only in memory and is false for every row read.
        /// </summary>
        public bool ended { get; set; }
    
        public virtual event_input event_input { get; set; }
        public virtual event_output event_output { get; set; }
    }
}
