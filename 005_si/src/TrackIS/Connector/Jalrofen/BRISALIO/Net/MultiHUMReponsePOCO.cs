/*
 * Plain data holders that mirror the GETHUMCONTAINER_01 answer as a tree. MultiHUMReponsePOCO
 * wraps one EOut, which carries the result code and text plus a list of HuDetail rows; each row
 * holds its materials, each material its Class001 groups, and each group its characteristics. No
 * member has an initializer, so every nested object and list stays null until something assigns
 * it, and readers have to check each level before walking down.
 */
using System.Collections.Generic;

namespace TrackIS.Connector.Jalrofen.BRISALIO.Net
{
    /// <summary>
    /// The answer of SAP GETHUMCONTAINER_01 (several handling units per roof), filled by
    /// SoapResponseMapper. EResultNum 0 means OK.
    /// </summary>
    public class MultiHUMReponsePOCO
    {
        public EOut eOut { get; set; }
    }

    public class EOut
    {
        public int EResultNum { get; set; }
        public string EResultStr { get; set; }
        public string Reqdatetime1 { get; set; }
        public string Reqdatetime2 { get; set; }
        /// <summary>
        /// One entry per handling unit; null, not empty, when never assigned.
        /// </summary>
        public List<HuDetail> EHuDetails { get; set; }
    }

    public class HuDetail
    {
        public string Humnumberex { get; set; }
        public string Humnumberin { get; set; }
        public string Roofnumber { get; set; }
        public decimal Quantity { get; set; }
        public string Uom { get; set; }
        public string Weightuom { get; set; }
        public decimal Weightbr { get; set; }
        public decimal Weightnt { get; set; }
        public string Date1 { get; set; }
        public string Time1 { get; set; }
        public string Date2 { get; set; }
        public string Time2 { get; set; }
        public List<Material> Material { get; set; }
    }

    public class Material
    {
        public string Matnr { get; set; }
        public string Maktx { get; set; }
        public List<MatClass001> Class001 { get; set; }
    }

    public class MatClass001
    {
        public string Name { get; set; }
        public List<Charact> Charact { get; set; }
    }

    public class Charact
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Value { get; set; }
        public string Uom { get; set; }
        public string Type { get; set; }
    }
}
