/*
 * Holds shared names for this KTL connector: one numeric location value and the names of a SQL
 * Server production-data table with its columns. The columns come in three parallel groups, A, B
 * and C, with seven per-item columns each, followed by one column name per process setting. Every
 * member is a mutable public static field rather than a const, so any code in the program can
 * reassign it at runtime.
 */
namespace RenvoMex.Connector.BRISALIO.KTL.Alnoro.Domain
{
    public static class MiroNorConstants
    {
        /// <summary>
        /// InsertTestRecordToPostGreSQL passes this as the reader number. With runInProduction
        /// false the insert stores the literal 10 instead, so changing this value does not change
        /// the test row.
        /// </summary>
        public static int locationBeforeOven = 10;

        /// <summary>
        /// These are SQL Server names for PRODUCTION_DATA. The PostgreSQL insert writes to
        /// products_brezina with its own literal column names, so editing these names does not
        /// affect that insert.
        /// </summary>
        public static class SQLServerTableAndColumnNames
        {
            public static string tableName = "PRODUCTION_DATA";
            public static string idColumnName = "ID";
            /// <summary>
            /// Each group has the same seven columns: SAP id, roof barcode, material number,
            /// weight, weight unit, surface area and surface area unit. The SAP id columns are
            /// numbered 1 to 3, while the others use the A/B/C prefix.
            /// </summary>
            public static string aSapIdColumnName = "SAP_ID_1";      
            public static string aRoofBarcodeColumnName = "A_ROOF_BARCODE";
            public static string aMatNrColumnName = "A_MATNR";
            public static string aWeightColumnName = "A_WEIGHT";
            public static string aWeightUnitColumnName = "A_WEIGHT_UNIT";
            public static string aSurfaceAreaColumnName = "A_SURFACE_AREA";
            public static string aSurfaceAreaUnitColumnName = "A_SURFACE_AREA_UNIT";
            public static string bSapIdColumnName = "SAP_ID_2";
            public static string bRoofBarcodeColumnName = "B_ROOF_BARCODE";
            public static string bMatNrColumnName = "B_MATNR";
            public static string bWeightColumnName = "B_WEIGHT";
            public static string bWeightUnitColumnName = "B_WEIGHT_UNIT";
            public static string bSurfaceAreaColumnName = "B_SURFACE_AREA";
            public static string bSurfaceAreaUnitColumnName = "B_SURFACE_AREA_UNIT";
            public static string cSapIdColumnName = "SAP_ID_3";
            public static string cRoofBarcodeColumnName = "C_ROOF_BARCODE";
            public static string cMatNrColumnName = "C_MATNR";
            public static string cWeightColumnName = "C_WEIGHT";
            public static string cWeightUnitColumnName = "C_WEIGHT_UNIT";
            public static string cSurfaceAreaColumnName = "C_SURFACE_AREA";
            public static string cSurfaceAreaUnitColumnName = "C_SURFACE_AREA_UNIT";

            /// <summary>
            /// The names of these settings fields match the Triplet properties that the PostgreSQL
            /// insert reads. Each value is the matching SQL Server column name.
            /// </summary>
            public static string _K_001_128300_LAKIRANJE = "LAKIRANJE_DA_NE";
            public static string _K_010_128300_DEBELINA = "DEBELINA";
            public static string _K_037_128300_JEDKANJE = "JEDKANJE_DA_NE";
            public static string _K_046_128300_RAZMASCEVANJE1 = "RAZMASCEVANJE1_DA_NE";
            public static string _K_055_128300_RAZMASCEVANJE2 = "RAZMASCEVANJE2_DA_NE";
            public static string _K_073_128300_ULTRAZVOK2 = "ULTRAZVOK2_DA_NE";
            public static string _K_082_128300_ULTRAZVOK3 = "ULTRAZVOK3_DA_NE";
            public static string _K_091_128300_ULTRAZVOK9 = "ULTRAZVOK9_DA_NE";
            public static string _K_100_128300_IZPIHOVANJE = "IZPIHOVANJE_DA_NE";
            public static string _K_109_128300_SOBE = "KTL_SOBE_DA_NE";
            public static string _K_118_128300_SPUSCANJE = "POCASEN_SPUST_DA_NE";
            public static string _K_127_128300_ODCEJANJE = "CAS_ODCEJANJA_PRI_SUSILCU_V_S";
            public static string _K_136_128300_UPOCASNITEV = "UPOCASNEN_BYPASS_HORIZ_POMIK_DA_NE";
            public static string _K_145_128300_OSCILACIJA = "KTL_OSCILACIJA_DA_NE";
            public static string _K_154_128300_SUSENJE = "SUSENJE_DA_NE";

            public static string _K_064_128300_TEMPERATURA = "TEMPERATURA";
            //FOR INFORMATION
            public static string routerIdColumnName = "ROUTER_ID";
        }


    }
}
