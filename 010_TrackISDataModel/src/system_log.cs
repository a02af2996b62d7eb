/*
 * Log entry entity with a message, a level, exception text and an optional timestamp, keyed by Id.
 */
namespace TrackIS.DataModel
{
    using System;
    
    public class system_log
    {
        public int Id { get; set; }
        public string Message { get; set; }
        public string Level { get; set; }
        public Nullable<System.DateTime> TimeStamp { get; set; }
        public string Exception { get; set; }
    }
}
