// Stands in for the customer's SAP system: the handling units it keeps, read from and written back to
// a JSON data file (edit the file while the stand-in runs; every request reads it again).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace SapSoapStandIn
{
    /// <summary>A roof (external handling unit number) with where it is and what it holds.</summary>
    public class Unit
    {
        public string Humnumberin { get; set; } = "";
        public string Location { get; set; } = "";
        public decimal Weightbr { get; set; }
        public decimal Weightnt { get; set; }
        public string Weightuom { get; set; } = "KG";
        public List<Content> Contents { get; set; } = new List<Content>();
        /// <summary>Process types booked on the unit, oldest first; GETHUMCONTAINER_01 reports them as characteristics.</summary>
        public List<string> Bookings { get; set; } = new List<string>();
    }

    /// <summary>One inner handling unit (ME) holding a quantity of one material.</summary>
    public class Content
    {
        public string Humnumberin { get; set; } = "";
        public string Matnr { get; set; } = "";
        public string Maktx { get; set; } = "";
        public decimal Quantity { get; set; }
        public string Uom { get; set; } = "ST";
        public string Bin { get; set; } = "";
        /// <summary>Characteristics of class ZTPV_KTL_1280 (name to value).</summary>
        public Dictionary<string, string> Characteristics { get; set; } = new Dictionary<string, string>();
    }

    public class UnitFile
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { WriteIndented = true, PropertyNameCaseInsensitive = true };
        private readonly string path;
        public Dictionary<string, Unit> Units { get; private set; }

        public UnitFile(string path)
        {
            this.path = path;
            Units = File.Exists(path) && new FileInfo(path).Length > 0
                ? JsonSerializer.Deserialize<Dictionary<string, Unit>>(File.ReadAllText(path), Options)
                : new Dictionary<string, Unit>();
        }

        public void Save()
        {
            File.WriteAllText(path + ".tmp", JsonSerializer.Serialize(Units, Options));
            File.Move(path + ".tmp", path, true);
        }
    }
}
