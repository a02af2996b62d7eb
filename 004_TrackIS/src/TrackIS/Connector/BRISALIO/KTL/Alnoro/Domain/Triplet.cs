/*
 * Holds one database row describing three slots, A, B and C, processed together. Each slot carries
 * its SAP id, roof, material number and optional weight and surface area, each with its own unit
 * string. The row also carries per-step process settings, the oven temperature and its unit, and
 * flags for whether the item was identified at KTL entry and at oven entry.
 */
namespace TrackIS.Connector.BRISALIO.KTL.Alnoro.Domain
{
    internal class Triplet
    {
        public int id;
        public int A_sap_id;
        public int A_roof;
        public int A_matNr;
        public decimal? A_weight;
        public string A_weight_unit;
        public decimal? A_surface_area;
        public string A_surface_area_unit;
        public int B_sap_id;
        public int B_roof;
        public int B_matNr;
        public decimal? B_weight;
        public string B_weight_unit;
        public decimal? B_surface_area;
        public string B_surface_area_unit;
        public int C_sap_id;
        public int C_roof;
        public int C_matNr;
        public decimal? C_weight;
        public string C_weight_unit;
        public decimal? C_surface_area;
        public string C_surface_area_unit;
        /// <summary>
        /// Process step switches and values kept under their column-style names; only TEMPERATURA
        /// and DEBELINA are integers, the rest are on or off flags.
        /// </summary>
        public bool _K_001_128300_LAKIRANJE;
        public int _K_010_128300_DEBELINA;
        public bool _K_037_128300_JEDKANJE;
        public bool _K_046_128300_RAZMASCEVANJE1;
        public bool _K_055_128300_RAZMASCEVANJE2;
        public bool _K_073_128300_ULTRAZVOK2;
        public bool _K_082_128300_ULTRAZVOK3;
        public bool _K_091_128300_ULTRAZVOK9;
        public bool _K_100_128300_IZPIHOVANJE;
        public bool _K_109_128300_SOBE;
        public bool _K_118_128300_SPUSCANJE;
        public bool _K_127_128300_ODCEJANJE;
        public bool _K_136_128300_UPOCASNITEV;
        public bool _K_145_128300_OSCILACIJA;
        public bool _K_154_128300_SUSENJE;
        public int _K_064_128300_TEMPERATURA;
        public string oven_temperature_unit;
        /// <summary>
        /// Set independently, so an item can be identified at one entry point and not the other.
        /// </summary>
        public bool identified_at_KTL_entry;
        public bool identified_at_oven_entry;
        public bool repeat_drying;
    }
}
