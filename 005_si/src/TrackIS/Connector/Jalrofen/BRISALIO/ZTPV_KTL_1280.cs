/*
 * Holds one handling unit as a plain set of settable properties with no logic of its own, so every
 * rule about reading it lives with the code that fills or reads it.
 */
namespace TrackIS.Connector.Jalrofen.BRISALIO
{
    /// <summary>
    /// A handling unit as SAP GETHUM returns it: result code and text, weights, material and the
    /// coating-line characteristics of class ZTPV_KTL_1280. Flags are the strings SAP sends ("1" = set).
    /// </summary>
    public class ZTPV_KTL_1280
    {
        public int E_RESULT_NUM { get; set; }
        public string E_RESULT_STR { get; set; }

        /// <summary>
        /// Unset numeric properties stay 0, so a zero weight, material or number can't be told
        /// apart from a value that was never filled.
        /// </summary>
        public double WEIGHTBR { get; set; }
        public double WEIGHTNT { get; set; }
        public int MATNR { get; set; }
        public int HUMNUMBERIN { get; set; }

        /// <summary>
        /// Flag characteristics are strings, so a test compares with "1" and must allow null. K_019
        /// and K_064 are the only numeric ones in this group.
        /// </summary>
        public string K_001_128300_LAKIRANJE { get; set; }
        public string K_010_128300_DEBELINA { get; set; }
        public double K_019_128300_POVRSINA { get; set; }
        public string K_028_128300_ROBOT { get; set; }
        public string K_037_128300_JEDKANJE { get; set; }
        public string K_046_128300_RAZMASCEVANJE1 { get; set; }
        public string K_055_128300_RAZMASCEVANJE2 { get; set; }
        public double K_064_128300_TEMPERATURA { get; set; }
        public string K_073_128300_ULTRAZVOK2 { get; set; }
        public string K_082_128300_ULTRAZVOK3 { get; set; }
        public string K_091_128300_ULTRAZVOK9 { get; set; }
        public string K_100_128300_IZPIHOVANJE { get; set; }
        public string K_109_128300_SOBE { get; set; }
        public string K_118_128300_SPUSCANJE { get; set; }
        public string K_127_128300_ODCEJANJE { get; set; }
        public string K_136_128300_UPOCASNITEV { get; set; }
        public string K_145_128300_OSCILACIJA { get; set; }
        public string K_154_128300_SUSENJE { get; set; }
    }
}
