/*
 * Holds a product code and a work order, matching the same-named rfid_to_data fields.
 */
namespace TrackIS.SharedProperties
{
    public class LinkData
    {
        public string product_code { get; set; }
        public string work_order { get; set; }
    }
}
