/*
 * Bin entity belonging to one required work place, with a barcode and a bin number.
 */
namespace TrackIS.DataModel
{
    public class work_place_bin
    {
        public int id { get; set; }
        public int id_work_place { get; set; }
        public string barcode { get; set; }
        public int bin_number { get; set; }
    
        public virtual work_place work_place { get; set; }
    }
}
