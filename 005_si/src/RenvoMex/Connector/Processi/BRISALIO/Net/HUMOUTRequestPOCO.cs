/*
 * Request data holder with four text fields and one decimal quantity, no logic.
 */
namespace TrackIS.Connector.Jalrofen.BRISALIO.Net 
{
    public class HUMOUTRequestPOCO
    {
        public string ILgpla { get; set; }
        public string IMaterial { get; set; }
        /// <summary>
        /// Decimal keeps the quantity exact in base ten.
        /// </summary>
        public decimal IQty { get; set; }
        public string IRoofid { get; set; }
        public string IWerks { get; set; }
    }
}
