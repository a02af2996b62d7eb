/*
 * Entity linking a tag_id to a product code, a work order, JSON data text, an integer status and a
 * required insert date.
 */
namespace TrackIS.DataModel
{
    using System;
    
    public class rfid_to_data
    {
        public int id { get; set; }
        public string tag_id { get; set; }
        public string product_code { get; set; }
        public string work_order { get; set; }
        public string json_data { get; set; }
        public int status { get; set; }
        public System.DateTime insert_date { get; set; }
    }
}
