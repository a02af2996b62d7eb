/*
 * Named setting that can hold an optional integer and a string value.
 */
namespace TrackIS.DataModel
{
    using System;
    
    public class setting
    {
        public int id { get; set; }
        public string name { get; set; }
        public Nullable<int> int_value { get; set; }
        public string string_value { get; set; }
    }
}
