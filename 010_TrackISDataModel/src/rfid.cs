/*
 * Tag entity mapping a tag_id to a name, with an optional change date.
 */
namespace TrackIS.DataModel
{
    using System;
    
    public class rfid
    {
        public int Id { get; set; }
        public string tag_id { get; set; }
        public string name { get; set; }
        public Nullable<System.DateTime> change_date { get; set; }
    }
}
