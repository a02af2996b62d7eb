/*
 * Holds an EPC and a product name set through the constructor; ToString prints both as
 * RfidItem(Epc=..., ProductName=...).
 */
namespace TrackIS.SharedMethods.Domain
{
    public class RfidItem
    {
        public string Epc { get; set; }
        public string ProductName { get; set; }

        public RfidItem(string epc, string productName)
        {
            Epc = epc;
            ProductName = productName;
        }

        public override string ToString()
        {
            return $"RfidItem(Epc={Epc}, ProductName={ProductName})";
        }
    }

}
