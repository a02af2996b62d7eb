/*
 * Stores and reads the SQL Server rows that follow KTL roofs: per-roof data from a ZTPV_KTL_1280
 * record, triplets of three roofs built from PLC values keyed by Siemens S7 style addresses, and
 * queued SAP booking requests. Each method that runs SQL opens its own SqlConnection from the
 * passed string and picks a _P or _Q table from runInProduction, so one call only ever touches one
 * of the two table sets. Booking requests move through a cycle: InsertSAPBookingRequest writes
 * rows with success 0 and retryCount 0, getAllUnprocessedSAPRequests returns the pending ones, and
 * UpdateSAPBookingRequestStatus either marks a row successful or raises its retryCount until it
 * leaves the pending set. Triplets are written by InsertTripletsInfo and later claimed by
 * GetTripletParameters, which flags the claimed row in a caller-chosen check column.
 * InsertHUMInfo, InsertTripletsInfo and InsertSAPBookingRequestsForTriplet log and then rethrow
 * errors, while the other methods log and return their default value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.Data.SqlClient;
using TrackIS.Connector.Jalrofen.BRISALIO;
using TrackIS.Connector.Jalrofen.BRISALIO.Net;
using TrackIS.Connector.BRISALIO.KTL.Alnoro.Domain;
using TrackIS.Connector.BRISALIO.PralnaLinija.Torronix;
using TrackIS.SharedMethods;
using TrackIS.SharedMethods.Domain.SAP;
using static TrackIS.SharedMethods.SharedFunctions;

namespace TrackIS.Connector.BRISALIO.KTL.Alnoro
{
    /// <summary>
    /// Holds only static methods and no fields, so each call depends solely on its arguments, the
    /// database and the shared logging setup.
    /// </summary>
    class KTLSQLFunctions
    {
        /// <summary>
        /// SqlClient treats a parameter whose Value is a C# null as not supplied and rejects the
        /// command, so nullable values are turned into DBNull.Value, which is sent as SQL NULL; any
        /// non-null object is passed through unchanged.
        /// </summary>
        private static object NullSafe(object variable)
        {
            return variable == null ? DBNull.Value : variable;
        }

        /// <summary>
        /// Writes one row per call, with the read point and roof from the caller and every other
        /// column from the record. It either returns true after the insert or throws, so a caller
        /// never sees false.
        /// </summary>
        public static Boolean InsertHUMInfo(String roof, int readPointId, String trackISSQLConnectionString, ZTPV_KTL_1280 data, bool runInProduction)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(trackISSQLConnectionString))
                {
                    using (SqlCommand command = new SqlCommand("", conn))
                    {
                        conn.Open();
                        // The table name is chosen from two fixed literals and concatenated, while
                        // every value goes through a named parameter. The column list and the
                        // VALUES list pair up by position, so adding or moving a column means
                        // changing both lists and adding the matching parameter below.
                        command.CommandText = @"INSERT INTO " + (runInProduction ? "KTL_roof_info_P" : "KTL_roof_info_Q") +
                        @"
                        (
                            id_read_point,  
                            roof,
	                        _E_RESULT_NUM,
	                        _E_RESULT_STR,
                            _HUMNUMBERIN,
                            _MATNR,
                            _WEIGHTBR,
                            _WEIGHTNT,	                        
                            _K_019_128300_POVRSINA,
	                        _K_064_128300_TEMPERATURA,
	                        _K_001_128300_LAKIRANJE,
	                        _K_010_128300_DEBELINA,
	                        _K_028_128300_ROBOT,
	                        _K_037_128300_JEDKANJE,
	                        _K_046_128300_RAZMASCEVANJE1,
	                        _K_055_128300_RAZMASCEVANJE2,
	                        _K_073_128300_ULTRAZVOK2,
	                        _K_082_128300_ULTRAZVOK3,
	                        _K_091_128300_ULTRAZVOK9,
	                        _K_100_128300_IZPIHOVANJE,
	                        _K_109_128300_SOBE,
	                        _K_118_128300_SPUSCANJE,
	                        _K_127_128300_ODCEJANJE,
	                        _K_136_128300_UPOCASNITEV,
	                        _K_145_128300_OSCILACIJA,
	                        _K_154_128300_SUSENJE
                        )
                        VALUES
                        (
							@read_point_id,
                            @roof,
	                        @_E_RESULT_NUM,
	                        @_E_RESULT_STR,
                            @_HUMNUMBERIN,
                            @_MATNR,
                            @_WEIGHTBR,
                            @_WEIGHTNT,
                            @_K_019_128300_POVRSINA,
	                        @_K_064_128300_TEMPERATURA,
	                        @_K_001_128300_LAKIRANJE,
	                        @_K_010_128300_DEBELINA,
	                        @_K_028_128300_ROBOT,
	                        @_K_037_128300_JEDKANJE,
	                        @_K_046_128300_RAZMASCEVANJE1,
	                        @_K_055_128300_RAZMASCEVANJE2,
	                        @_K_073_128300_ULTRAZVOK2,
	                        @_K_082_128300_ULTRAZVOK3,
	                        @_K_091_128300_ULTRAZVOK9,
	                        @_K_100_128300_IZPIHOVANJE,
	                        @_K_109_128300_SOBE,
	                        @_K_118_128300_SPUSCANJE,
	                        @_K_127_128300_ODCEJANJE,
	                        @_K_136_128300_UPOCASNITEV,
	                        @_K_145_128300_OSCILACIJA,
	                        @_K_154_128300_SUSENJE
                        )";

                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@read_point_id", readPointId);
                        // roof is not wrapped in NullSafe like the record fields below, so it must
                        // be non-null or the command fails for a missing parameter value.
                        command.Parameters.AddWithValue("@roof", roof);
                        // Each record field goes through NullSafe, so a null property in the
                        // record becomes NULL in its column instead of breaking the insert.
                        command.Parameters.AddWithValue("@_E_RESULT_NUM", NullSafe(data.E_RESULT_NUM));
                        command.Parameters.AddWithValue("@_E_RESULT_STR", NullSafe(data.E_RESULT_STR));
                        command.Parameters.AddWithValue("@_HUMNUMBERIN", NullSafe(data.HUMNUMBERIN));
                        command.Parameters.AddWithValue("@_MATNR", NullSafe(data.MATNR));
                        command.Parameters.AddWithValue("@_WEIGHTBR", NullSafe(data.WEIGHTBR));
                        command.Parameters.AddWithValue("@_WEIGHTNT", NullSafe(data.WEIGHTNT));
                        command.Parameters.AddWithValue("@_K_019_128300_POVRSINA", NullSafe(data.K_019_128300_POVRSINA));
                        command.Parameters.AddWithValue("@_K_064_128300_TEMPERATURA", NullSafe(data.K_064_128300_TEMPERATURA));
                        command.Parameters.AddWithValue("@_K_001_128300_LAKIRANJE", NullSafe(data.K_001_128300_LAKIRANJE));
                        command.Parameters.AddWithValue("@_K_010_128300_DEBELINA", NullSafe(data.K_010_128300_DEBELINA));
                        command.Parameters.AddWithValue("@_K_028_128300_ROBOT", NullSafe(data.K_028_128300_ROBOT));
                        command.Parameters.AddWithValue("@_K_037_128300_JEDKANJE", NullSafe(data.K_037_128300_JEDKANJE));
                        command.Parameters.AddWithValue("@_K_046_128300_RAZMASCEVANJE1", NullSafe(data.K_046_128300_RAZMASCEVANJE1));
                        command.Parameters.AddWithValue("@_K_055_128300_RAZMASCEVANJE2", NullSafe(data.K_055_128300_RAZMASCEVANJE2));
                        command.Parameters.AddWithValue("@_K_073_128300_ULTRAZVOK2", NullSafe(data.K_073_128300_ULTRAZVOK2));
                        command.Parameters.AddWithValue("@_K_082_128300_ULTRAZVOK3", NullSafe(data.K_082_128300_ULTRAZVOK3));
                        command.Parameters.AddWithValue("@_K_091_128300_ULTRAZVOK9", NullSafe(data.K_091_128300_ULTRAZVOK9));
                        command.Parameters.AddWithValue("@_K_100_128300_IZPIHOVANJE", NullSafe(data.K_100_128300_IZPIHOVANJE));
                        command.Parameters.AddWithValue("@_K_109_128300_SOBE", NullSafe(data.K_109_128300_SOBE));
                        command.Parameters.AddWithValue("@_K_118_128300_SPUSCANJE", NullSafe(data.K_118_128300_SPUSCANJE));
                        command.Parameters.AddWithValue("@_K_127_128300_ODCEJANJE", NullSafe(data.K_127_128300_ODCEJANJE));
                        command.Parameters.AddWithValue("@_K_136_128300_UPOCASNITEV", NullSafe(data.K_136_128300_UPOCASNITEV));
                        command.Parameters.AddWithValue("@_K_145_128300_OSCILACIJA", NullSafe(data.K_145_128300_OSCILACIJA));
                        command.Parameters.AddWithValue("@_K_154_128300_SUSENJE", NullSafe(data.K_154_128300_SUSENJE));
                        // Only one row is expected; the affected-row count is not checked, and
                        // reaching the return below means no exception was raised.
                        command.ExecuteNonQuery();
                    }

                }
            }
            catch (Exception e)
            {
                // The error is logged with message and stack trace and then rethrown, so the
                // caller still receives the failure and decides what to do with it.
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:{e.Message} STACK TRACE:{e.StackTrace}", CommonVariables.Instance.ProgramVersion);
                throw e;
            }

            return true;
        }

        /// <summary>
        /// Flattens one PLC read into a single triplet row: three roof blocks (A, B, C) with id,
        /// material, weight, area and units, followed by process flags, thickness and oven
        /// temperature shared by all three. Every address listed below must be present in
        /// resultSiemens; a missing key throws KeyNotFoundException, which is logged and rethrown,
        /// and no row is written.
        /// </summary>
        internal static bool InsertTripletsInfo(
            string trackISSQLConnectionString,
            Dictionary<string, string> resultSiemens,
            bool runInProduction)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(trackISSQLConnectionString))
                {
                    using (SqlCommand command = new SqlCommand("", conn))
                    {
                        conn.Open();
                        // As in InsertHUMInfo, only the table name is concatenated, and the column
                        // and VALUES lists must stay in the same order as the parameters added
                        // below.
                        command.CommandText = @"INSERT INTO " + (runInProduction ? "KTLBreziceTriplets_P" : "KTLBreziceTriplets_Q") + 
                        @"
                        (
                            A_sap_id,
                            A_roof,
	                        A_matNr,
                            A_weight,
                            A_weight_unit,
                            A_surface_area,
                            A_surface_area_unit,
                            
                            B_sap_id,
                            B_roof,
	                        B_matNr,
                            B_weight,
                            B_weight_unit,
                            B_surface_area,
                            B_surface_area_unit,

	                        C_sap_id,
                            C_roof,
	                        C_matNr,
                            C_weight,
                            C_weight_unit,
                            C_surface_area,
                            C_surface_area_unit,

                            _K_001_128300_LAKIRANJE,
                            _K_010_128300_DEBELINA,
                            _K_037_128300_JEDKANJE,
	                        _K_046_128300_RAZMASCEVANJE1,
	                        _K_055_128300_RAZMASCEVANJE2,
	                        _K_073_128300_ULTRAZVOK2,
	                        _K_082_128300_ULTRAZVOK3,
	                        _K_091_128300_ULTRAZVOK9,
	                        _K_100_128300_IZPIHOVANJE,
	                        _K_109_128300_SOBE,
	                        _K_118_128300_SPUSCANJE,
	                        _K_127_128300_ODCEJANJE,
	                        _K_136_128300_UPOCASNITEV,
	                        _K_145_128300_OSCILACIJA,
	                        _K_154_128300_SUSENJE,
                            _K_064_128300_TEMPERATURA,
                            oven_temperature_unit,
                            repeat_drying
                        )
                        VALUES
                        (
                            @A_sap_id,
                            @A_roof,
	                        @A_matNr,
                            @A_weight,
                            @A_weight_unit,
                            @A_surface_area,
                            @A_surface_area_unit,
                            
                            @B_sap_id,
                            @B_roof,
	                        @B_matNr,
                            @B_weight,
                            @B_weight_unit,
                            @B_surface_area,
                            @B_surface_area_unit,
                            
	                        @C_sap_id,
                            @C_roof,
	                        @C_matNr,
                            @C_weight,
                            @C_weight_unit,
                            @C_surface_area,
                            @C_surface_area_unit,
                            
                            @_K_001_128300_LAKIRANJE,
                            @_K_010_128300_DEBELINA,
                            @_K_037_128300_JEDKANJE,
	                        @_K_046_128300_RAZMASCEVANJE1,
	                        @_K_055_128300_RAZMASCEVANJE2,
	                        @_K_073_128300_ULTRAZVOK2,
	                        @_K_082_128300_ULTRAZVOK3,
	                        @_K_091_128300_ULTRAZVOK9,
	                        @_K_100_128300_IZPIHOVANJE,
	                        @_K_109_128300_SOBE,
	                        @_K_118_128300_SPUSCANJE,
	                        @_K_127_128300_ODCEJANJE,
	                        @_K_136_128300_UPOCASNITEV,
	                        @_K_145_128300_OSCILACIJA,
	                        @_K_154_128300_SUSENJE,
                            @_K_064_128300_TEMPERATURA,
                            @oven_temperature_unit,
                            @repeat_drying
                        )";

                        // The keys use S7 data block addressing inside DB12: DBD marks a double
                        // word, DBW a word, DBB a byte and DBX a single bit given as byte.bit. The
                        // values arrive already converted to strings.
                        command.Parameters.Clear();

                        command.Parameters.AddWithValue("@A_sap_id", NullSafe(resultSiemens["DB12.DBD700"]));
                        command.Parameters.AddWithValue("@A_roof", NullSafe(resultSiemens["DB12.DBD704"]));
                        command.Parameters.AddWithValue("@A_matNr", NullSafe(resultSiemens["DB12.DBD708"]));
                        // Weights and areas are parsed as float after swapping a decimal comma for
                        // a dot, so the result does not depend on the machine culture: "12,5"
                        // becomes "12.5" and then 12.5f. An empty or non-numeric string throws
                        // FormatException, which aborts the whole insert.
                        command.Parameters.AddWithValue("@A_weight", NullSafe(float.Parse(resultSiemens["DB12.DBD712"].Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture)));
                        // Units are stored as the raw string read from a single byte address, with
                        // no conversion.
                        command.Parameters.AddWithValue("@A_weight_unit", NullSafe(resultSiemens["DB12.DBB716"]));
                        command.Parameters.AddWithValue("@A_surface_area", NullSafe(float.Parse(resultSiemens["DB12.DBD724"].Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture)));
                        command.Parameters.AddWithValue("@A_surface_area_unit", NullSafe(resultSiemens["DB12.DBB728"]));
                        
                        // Roof B repeats roof A's layout shifted by 36 bytes: sap id 700 to 736,
                        // roof 704 to 740, weight 712 to 748, weight unit 716 to 752, area 724 to
                        // 760, area unit 728 to 764.
                        command.Parameters.AddWithValue("@B_sap_id", NullSafe(resultSiemens["DB12.DBD736"]));
                        command.Parameters.AddWithValue("@B_roof", NullSafe(resultSiemens["DB12.DBD740"]));
                        command.Parameters.AddWithValue("@B_matNr", NullSafe(resultSiemens["DB12.DBD744"]));
                        command.Parameters.AddWithValue("@B_weight", NullSafe(float.Parse(resultSiemens["DB12.DBD748"].Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture)));
                        command.Parameters.AddWithValue("@B_weight_unit", NullSafe(resultSiemens["DB12.DBB752"]));
                        command.Parameters.AddWithValue("@B_surface_area", NullSafe(float.Parse(resultSiemens["DB12.DBD760"].Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture)));
                        command.Parameters.AddWithValue("@B_surface_area_unit", NullSafe(resultSiemens["DB12.DBB764"]));
                        
                        // Roof C is shifted a further 36 bytes: 772, 776, 780, 784, 788, 796 and
                        // 800, matching the same relative offsets used for A and B.
                        command.Parameters.AddWithValue("@C_sap_id", NullSafe(resultSiemens["DB12.DBD772"]));
                        command.Parameters.AddWithValue("@C_roof", NullSafe(resultSiemens["DB12.DBD776"]));
                        command.Parameters.AddWithValue("@C_matNr", NullSafe(resultSiemens["DB12.DBD780"]));
                        command.Parameters.AddWithValue("@C_weight", NullSafe(float.Parse(resultSiemens["DB12.DBD784"].Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture)));
                        command.Parameters.AddWithValue("@C_weight_unit", NullSafe(resultSiemens["DB12.DBB788"]));
                        command.Parameters.AddWithValue("@C_surface_area", NullSafe(float.Parse(resultSiemens["DB12.DBD796"].Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture)));
                        command.Parameters.AddWithValue("@C_surface_area_unit", NullSafe(resultSiemens["DB12.DBB800"]));

                        // The process flags are single bits: byte 808 bit 0, then bits 0 to 7 of
                        // byte 812 and bits 0 to 4 of byte 813 in order. Thickness between them is
                        // a word at 810.
                        command.Parameters.AddWithValue("@_K_001_128300_LAKIRANJE", NullSafe(resultSiemens["DB12.DBX808.0"]));
                        command.Parameters.AddWithValue("@_K_010_128300_DEBELINA", NullSafe(resultSiemens["DB12.DBW810"]));
                        command.Parameters.AddWithValue("@_K_037_128300_JEDKANJE", NullSafe(resultSiemens["DB12.DBX812.0"]));
                        command.Parameters.AddWithValue("@_K_046_128300_RAZMASCEVANJE1", NullSafe(resultSiemens["DB12.DBX812.1"]));
                        command.Parameters.AddWithValue("@_K_055_128300_RAZMASCEVANJE2", NullSafe(resultSiemens["DB12.DBX812.2"]));
                        command.Parameters.AddWithValue("@_K_073_128300_ULTRAZVOK2", NullSafe(resultSiemens["DB12.DBX812.3"]));
                        command.Parameters.AddWithValue("@_K_082_128300_ULTRAZVOK3", NullSafe(resultSiemens["DB12.DBX812.4"]));
                        command.Parameters.AddWithValue("@_K_091_128300_ULTRAZVOK9", NullSafe(resultSiemens["DB12.DBX812.5"]));
                        command.Parameters.AddWithValue("@_K_100_128300_IZPIHOVANJE", NullSafe(resultSiemens["DB12.DBX812.6"]));
                        command.Parameters.AddWithValue("@_K_109_128300_SOBE", NullSafe(resultSiemens["DB12.DBX812.7"]));
                        command.Parameters.AddWithValue("@_K_118_128300_SPUSCANJE", NullSafe(resultSiemens["DB12.DBX813.0"]));
                        command.Parameters.AddWithValue("@_K_127_128300_ODCEJANJE", NullSafe(resultSiemens["DB12.DBX813.1"]));
                        command.Parameters.AddWithValue("@_K_136_128300_UPOCASNITEV", NullSafe(resultSiemens["DB12.DBX813.2"]));
                        command.Parameters.AddWithValue("@_K_145_128300_OSCILACIJA", NullSafe(resultSiemens["DB12.DBX813.3"]));
                        command.Parameters.AddWithValue("@_K_154_128300_SUSENJE", NullSafe(resultSiemens["DB12.DBX813.4"]));

                        // Oven temperature is a word at 814 and its unit a byte at 816, stored as
                        // strings like the other values.
                        command.Parameters.AddWithValue("@_K_064_128300_TEMPERATURA", NullSafe(resultSiemens["DB12.DBW814"]));
                        command.Parameters.AddWithValue("@oven_temperature_unit", NullSafe(resultSiemens["DB12.DBB816"]));
                        command.Parameters.AddWithValue("@repeat_drying", "0"); // repeat drying is obsolete and always passed as false


                        // The row is inserted with repeat_drying fixed to "0", so this flag never
                        // reflects a PLC value.
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                // Parse errors, missing keys and SQL errors all reach this catch, are logged and
                // then rethrown to the caller.
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:{e.Message} STACK TRACE:{e.StackTrace}", CommonVariables.Instance.ProgramVersion);
                throw e;
            }

            return true;
        }

        /// <summary>
        /// Inserts SAPBookingRequests for each roof of a triplet
        /// </summary>
        /// <param name="trackISSQLConnectionString">Connection string</param>
        /// <param name="resultSiemens">Values read from the PLC, keyed by address</param>
        /// <param name="SAPProcessMove">Constant definied in SAPConstants</param>
        /// <param name="SAPLocation">Constant definied in SAPConstants</param>
        /// <param name="SAPProcessKTLIN">Constant definied in SAPConstants</param>
        /// <param name="runInProduction">To which tables to insert this data: _Q or _P</param>
        /// <returns>true</returns>
        internal static bool InsertSAPBookingRequestsForTriplet(
            string trackISSQLConnectionString,
            Dictionary<string, string> resultSiemens,
            String SAPProcessMove,
            String SAPLocation,
            string SAPProcessKTLIN,
            int readPointId,
            bool runInProduction)
        {
            // The inner try blocks only exist to tag a failure with the roof letter A, B or C;
            // this outer catch then logs that tagged message and rethrows it. No transaction spans
            // the three inserts, so if roof B fails, roof A's request stays in the table and roof
            // C is not attempted.
            try
            {
                try
                {
                    // A roof slot is skipped when its value is empty, "0" or "-1"; for example
                    // roofs "1234", "0" and "5678" produce requests for A and C only. A missing
                    // address key throws and is reported as a failure for that roof.
                    if (!string.IsNullOrEmpty(resultSiemens["DB12.DBD704"]) && resultSiemens["DB12.DBD704"] != "0" && resultSiemens["DB12.DBD704"] != "-1")
                    {
                        // Delegates to PralnaLinijaSQLFunctions.InsertSAPBookingRequest, which
                        // also takes the read point, rather than the local overload without it;
                        // the PLC roof value is passed as the roof id.
                        PralnaLinijaSQLFunctions.InsertSAPBookingRequest(
                            resultSiemens["DB12.DBD704"],
                            trackISSQLConnectionString,
                            SAPProcessMove,
                            SAPLocation,
                            SAPProcessKTLIN,
                            readPointId,
                            runInProduction);
                    }
                }
                catch (Exception e)
                {
                    // The new exception carries the original message and stack trace as text only,
                    // not as an inner exception, so the original exception type is lost for
                    // callers.
                    throw new Exception($"Failed to insert ROOF A of triplet into {(runInProduction ? "SAPBookingRequest_P" : "SAPBookingRequest_Q")} ERROR: {e.Message} Stack trace: {e.StackTrace}");
                }

                try
                {
                    // Roof B's id is read from 740, the same address InsertTripletsInfo stores as
                    // B_roof, with the same empty, "0" and "-1" checks.
                    if (!string.IsNullOrEmpty(resultSiemens["DB12.DBD740"]) && resultSiemens["DB12.DBD740"] != "0" && resultSiemens["DB12.DBD740"] != "-1")
                    {
                        PralnaLinijaSQLFunctions.InsertSAPBookingRequest(
                            resultSiemens["DB12.DBD740"],
                            trackISSQLConnectionString,
                            SAPProcessMove,
                            SAPLocation,
                            SAPProcessKTLIN,
                            readPointId,
                            runInProduction);
                    }
                }
                catch (Exception e)
                {
                    throw new Exception($"Failed to insert ROOF B of triplet into {(runInProduction ? "SAPBookingRequest_P" : "SAPBookingRequest_Q")} ERROR: {e.Message} Stack trace: {e.StackTrace}");
                }

                try
                {
                    // Roof C's id comes from 776, the address stored as C_roof, checked the same
                    // way.
                    if (!string.IsNullOrEmpty(resultSiemens["DB12.DBD776"]) && resultSiemens["DB12.DBD776"] != "0" && resultSiemens["DB12.DBD776"] != "-1")
                    {
                        PralnaLinijaSQLFunctions.InsertSAPBookingRequest(
                            resultSiemens["DB12.DBD776"],
                            trackISSQLConnectionString,
                            SAPProcessMove,
                            SAPLocation,
                            SAPProcessKTLIN,
                            readPointId,
                            runInProduction);
                    }
                }
                catch (Exception e)
                {
                    throw new Exception($"Failed to insert ROOF C of triplet into {(runInProduction ? "SAPBookingRequest_P" : "SAPBookingRequest_Q")} ERROR: {e.Message} Stack trace: {e.StackTrace}");
                }
            }
            catch (Exception e)
            {
                // Logs the roof-tagged message once and rethrows, so a failed triplet booking both
                // appears in the log and stops the caller.
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:{e.Message} STACK TRACE:{e.StackTrace}", CommonVariables.Instance.ProgramVersion);
                throw e;
            }

            return true;
        }

        /// <summary>
        /// Inserts a SAPBookingRequest for a single roof
        /// </summary>
        /// <param name="roof">Roof id</param>
        /// <param name="trackISSQLConnectionString">Connection string</param>
        /// <param name="SAPProcess">Constant definied in SAPConstants</param>
        /// <param name="SAPLocation">Constant definied in SAPConstants</param>
        /// <param name="SAPSubProcess">Constant definied in SAPConstants</param>
        /// <param name="runInProduction">To which tables to insert this data: _Q or _P</param>
        /// <returns>false</returns>
        internal static bool InsertSAPBookingRequest(
            string roof,
            string trackISSQLConnectionString,
            String SAPProcess,
            String SAPLocation,
            string SAPSubProcess,
            bool runInProduction)
        {
            // Stays false on every path, including a successful insert.
            var result = false;

            try
            {
                using (SqlConnection conn = new SqlConnection(trackISSQLConnectionString))
                {
                    using (SqlCommand command = new SqlCommand("", conn))
                    {
                        conn.Open();
                        // Writes a new pending request for one roof; only the table name is
                        // concatenated, and all values, including the SAP constants, go through
                        // parameters.
                        command.CommandText = @"INSERT INTO " + (runInProduction ? "SAPBookingRequest_P" : "SAPBookingRequest_Q") +
                        @"
                        (
                            roof,
                            process,
                            sub_process,
                            microlocationTo,
                            microlocationFrom,
                            retryCount,
                            success
                        )
                        VALUES
                        (
							@roof,
                            @process,
                            @sub_process,
                            @microlocationTo,
                            @microlocationFrom,
                            @retryCount,
                            @success
                        )";

                        try
                        {
                            command.Parameters.Clear();

                            command.Parameters.AddWithValue("@roof", roof);
                            command.Parameters.AddWithValue("@process", SAPProcess);
                            command.Parameters.AddWithValue("@sub_process", SAPSubProcess);
                            command.Parameters.AddWithValue("@microlocationTo", SAPLocation);
                            // The source microlocation is written as an empty string rather than
                            // NULL.
                            command.Parameters.AddWithValue("@microlocationFrom", "");
                            // retryCount 0 and success 0 put the new row into the set that
                            // getAllUnprocessedSAPRequests selects (success = 0 and retryCount <
                            // 3).
                            command.Parameters.AddWithValue("@retryCount", 0);
                            command.Parameters.AddWithValue("@success", 0);

                            command.ExecuteNonQuery();
                        }
                        catch (Exception e)
                        {
                            // Wraps the SQL error with the target table name so the log shows
                            // whether _P or _Q failed.
                            throw new Exception($"Failed to insert into {(runInProduction ? "SAPBookingRequest_P" : "SAPBookingRequest_Q")} ERROR: {e.Message} Stack trace: {e.StackTrace}");
                        }

                    }
                }
            }
            catch (Exception e)
            {
                // Unlike the other insert methods, this catch logs without rethrowing, so a failed
                // connection or insert does not reach the caller as an exception.
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:{e.Message} STACK TRACE:{e.StackTrace}", CommonVariables.Instance.ProgramVersion);
            }

            return result;

        }

        /// <summary>
        /// Returns pending booking requests oldest first. If reading fails partway, the error is
        /// logged and the rows read so far are returned, so an empty list can mean either no
        /// pending rows or a failure before the first row.
        /// </summary>
        internal static LinkedList<SAPBookingRequest> getAllUnprocessedSAPRequests(String trackISSQLConnectionString, bool runInProduction)
        {
            LinkedList<SAPBookingRequest> requests = new LinkedList<SAPBookingRequest>();

            try
            {
                using (SqlConnection conn = new SqlConnection(trackISSQLConnectionString))
                {
                    using (SqlCommand command = new SqlCommand("", conn))
                    {
                        conn.Open();
                        // A row stays pending while success is 0 and fewer than three attempts
                        // have failed: retryCount 0, 1 or 2 is selected, and 3 is not. Ordering by
                        // id ascending hands older requests to the caller first.
                        command.CommandText = @"SELECT id, roof, process, sub_process, microlocationTo, microlocationFrom, insertDateTime, retryCount, lastRetryDateTime, lastErrorMessage, success FROM " + (runInProduction ? "SAPBookingRequest_P" : "SAPBookingRequest_Q") + @"
                                             WHERE success  = 0 AND retryCount < 3
                                             ORDER BY ID ASC";
                        using (SqlDataReader dataReader = command.ExecuteReader())
                        {
                            while (dataReader.Read())
                            {
                                // Each column is read through reader extension helpers by name, so
                                // renaming a column in the SELECT requires the same name here.
                                requests.AddLast(new SAPBookingRequest
                                {
                                    id = dataReader.GetIntFromReader("id"),
                                    roof = dataReader.GetStringFromReader("roof"),
                                    process = dataReader.GetStringFromReader("process"),
                                    sub_process = dataReader.GetStringFromReader("sub_process"),
                                    microlocationTo = dataReader.GetStringFromReader("microlocationTo"),
                                    microlocationFrom = dataReader.GetStringFromReader("microlocationFrom"),
                                    insertDateTime = dataReader.GetDateTimeFromReader("insertDateTime"),
                                    retryCount = dataReader.GetIntFromReader("retryCount"),
                                    lastRetryDateTime = dataReader.GetDateTimeFromReader("lastRetryDateTime"),
                                    lastErrorMessage = dataReader.GetStringFromReader("lastErrorMessage"),
                                    success = dataReader.GetBooleanFromReader("success"),
                                });
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:{e.Message} STACK TRACE:{e.StackTrace}", CommonVariables.Instance.ProgramVersion);
            }

            return requests;
        }

        /// <summary>
        /// Records the outcome of one SAP booking attempt against the request's id. Errors,
        /// including a null response, are caught and logged, not rethrown.
        /// </summary>
        internal static bool UpdateSAPBookingRequestStatus(
            SAPBookingRequest sAPBookingRequest,
            SAPMoveResponse response,
            String trackISSQLConnectionString,
            bool runInProduction
        )
        {
            var result = false;

            try
            {
                using (SqlConnection conn = new SqlConnection(trackISSQLConnectionString))
                {
                    using (SqlCommand command = new SqlCommand("", conn))
                    {
                        conn.Open();

                        // E_RESULT_NUM 0 is treated as success; any other value, positive or
                        // negative, counts as a failed attempt.
                        if (response.E_RESULT_NUM == 0)
                        {
                            var methodInfo = SharedFunctions.GetCurrentMethod();
                            SharedFunctions.LogEvent(methodInfo, $"SAP Knjižba uspela - update tabele { (runInProduction ? "SAPBookingRequest_P" : "SAPBookingRequest_Q") } s statusom 1 id {sAPBookingRequest.id} ", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Information);

                            // Setting success to 1 removes the row from the pending set read by
                            // getAllUnprocessedSAPRequests.
                            command.CommandText = @"UPDATE " + (runInProduction ? "SAPBookingRequest_P" : "SAPBookingRequest_Q") + @" SET success = @success WHERE id = @id";
                            command.Parameters.Clear();
                            command.Parameters.AddWithValue("@success", 1);
                            command.Parameters.AddWithValue("@id", sAPBookingRequest.id);
                            command.ExecuteNonQuery();
                        }
                        else
                        {
                            var methodInfo = SharedFunctions.GetCurrentMethod();
                            SharedFunctions.LogEvent(methodInfo, $"SAP Knjižba NI uspela - update tabele { (runInProduction ? "SAPBookingRequest_P" : "SAPBookingRequest_Q") } s statusom 0 za id {sAPBookingRequest.id} (Napaka: {response.E_RESULT_STR} (Num: {response.E_RESULT_NUM}))", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Information);

                            // A failure raises retryCount by one and stamps the server time with
                            // GetDate(). A row at retryCount 2 that fails again reaches 3 and is
                            // no longer selected as pending. The success = 0 condition leaves rows
                            // already marked successful untouched.
                            command.CommandText = @"UPDATE " + (runInProduction ? "SAPBookingRequest_P":"SAPBookingRequest_Q") + @" SET retryCount = retryCount+1, lastRetryDateTime = GetDate(), lastErrorMessage = @lastErrorMessage WHERE id = @id and success = @success";
                            command.Parameters.Clear();
                            // The SAP error text goes through NullSafe, so a response without a
                            // message stores NULL in lastErrorMessage.
                            command.Parameters.AddWithValue("@lastErrorMessage", NullSafe(response.E_RESULT_STR));
                            command.Parameters.AddWithValue("@id", sAPBookingRequest.id);
                            command.Parameters.AddWithValue("@success", 0);
                            command.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Connection and update errors end here and are only logged, so the caller cannot
                // tell a failed status update from a successful one by exception.
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:{e.Message} STACK TRACE:{e.StackTrace}", CommonVariables.Instance.ProgramVersion);
            }

            return result;
        }

        /// <summary>
        /// Finds the unclaimed triplet row that best matches the three given roofs and claims it by
        /// setting checkColumn to 1, so a later call with the same checkColumn skips it. Returns
        /// null when nothing matches or when any error occurs, which is logged.
        /// </summary>
        internal static Triplet GetTripletParameters(string roofA, string roofB, string roofC, string trackISSQLConnectionString, string checkColumn, bool runInProduction)
        {
            Triplet response = null;

            try
            {
                using (SqlConnection conn = new SqlConnection(trackISSQLConnectionString))
                {
                    conn.Open();

                    using (SqlCommand command = new SqlCommand("", conn))
                    {
                        // checkColumn cannot be sent as a parameter because it is a column name,
                        // so it is wrapped in square brackets with every "]" doubled, which keeps
                        // the whole text as one identifier: "a]b" becomes "[a]]b]". A null
                        // checkColumn throws here, is logged, and the method returns null.
                        string quotedCheckColumn = "[" + checkColumn.Replace("]", "]]") + "]";

                        // matching_count adds 1 for each stored roof slot that equals any of the
                        // three given roofs. With roofs 101, 102, 103, a row with A=101, B=102,
                        // C=999 scores 2 and beats a row scoring 1; on equal scores the higher id,
                        // the newer row, wins. Only rows with checkColumn still 0 and at least one
                        // match are candidates.
                        command.CommandText = @"
                    SELECT TOP 1
                            CASE
                                WHEN A_roof IN (@param1, @param2, @param3) THEN 1 ELSE 0
                            END +
                            CASE
                                WHEN B_roof IN (@param1, @param2, @param3) THEN 1 ELSE 0
                            END +
                            CASE
                                WHEN C_roof IN (@param1, @param2, @param3) THEN 1 ELSE 0
                            END AS matching_count, *
                    FROM " + (runInProduction ? "KTLBreziceTriplets_P" : "KTLBreziceTriplets_Q") + @"
                    WHERE
                        (A_roof IN (@param1, @param2, @param3) OR
                            B_roof IN (@param1, @param2, @param3) OR
                            C_roof IN (@param1, @param2, @param3))
                    AND " + quotedCheckColumn + @" = 0                        
                    ORDER BY matching_count DESC, id DESC";

                        command.Parameters.Clear();
                        // Null roofs become NULL, and in SQL an IN comparison with NULL never
                        // matches, so a null roof simply adds nothing to the score.
                        command.Parameters.AddWithValue("@param1", NullSafe(roofA));
                        command.Parameters.AddWithValue("@param2", NullSafe(roofB));
                        command.Parameters.AddWithValue("@param3", NullSafe(roofC));

                        // The reader sits in its own using block so it is closed before the same
                        // command and connection run the UPDATE below; without multiple active
                        // result sets SqlClient refuses a new command while a reader is still
                        // open.
                        using (SqlDataReader dataReader = command.ExecuteReader())
                        {
                            // TOP 1 returns at most one row, so a single Read is enough; no row
                            // leaves response null and skips the claim.
                            if (dataReader.Read())
                            {
                                response = new Triplet
                                {
                                    id = dataReader.GetIntFromReader("id"),
                                    A_sap_id = dataReader.GetIntFromReader("A_sap_id"),
                                    A_roof = dataReader.GetIntFromReader("A_roof"),
                                    A_matNr = dataReader.GetIntFromReader("A_matNr"),
                                    A_weight = dataReader.GetDecimalNullableFromReader("A_weight"),
                                    A_weight_unit = dataReader.GetStringFromReader("A_weight_unit"),
                                    A_surface_area = dataReader.GetDecimalNullableFromReader("A_surface_area"),
                                    A_surface_area_unit = dataReader.GetStringFromReader("A_surface_area_unit"),

                                    B_sap_id = dataReader.GetIntFromReader("B_sap_id"),
                                    B_roof = dataReader.GetIntFromReader("B_roof"),
                                    B_matNr = dataReader.GetIntFromReader("B_matNr"),
                                    B_weight = dataReader.GetDecimalNullableFromReader("B_weight"),
                                    B_weight_unit = dataReader.GetStringFromReader("B_weight_unit"),
                                    B_surface_area = dataReader.GetDecimalNullableFromReader("B_surface_area"),
                                    B_surface_area_unit = dataReader.GetStringFromReader("B_surface_area_unit"),


                                    C_sap_id = dataReader.GetIntFromReader("C_sap_id"),
                                    C_roof = dataReader.GetIntFromReader("C_roof"),
                                    C_matNr = dataReader.GetIntFromReader("C_matNr"),
                                    C_weight = dataReader.GetDecimalNullableFromReader("C_weight"),
                                    C_weight_unit = dataReader.GetStringFromReader("C_weight_unit"),
                                    C_surface_area = dataReader.GetDecimalNullableFromReader("C_surface_area"),
                                    C_surface_area_unit = dataReader.GetStringFromReader("C_surface_area_unit"),


                                    _K_001_128300_LAKIRANJE = dataReader.GetBooleanFromReader("_K_001_128300_LAKIRANJE"),
                                    _K_010_128300_DEBELINA = dataReader.GetIntFromReader("_K_010_128300_DEBELINA"),
                                    _K_037_128300_JEDKANJE = dataReader.GetBooleanFromReader("_K_037_128300_JEDKANJE"),
                                    _K_046_128300_RAZMASCEVANJE1 = dataReader.GetBooleanFromReader("_K_046_128300_RAZMASCEVANJE1"),
                                    _K_055_128300_RAZMASCEVANJE2 = dataReader.GetBooleanFromReader("_K_055_128300_RAZMASCEVANJE2"),
                                    _K_073_128300_ULTRAZVOK2 = dataReader.GetBooleanFromReader("_K_073_128300_ULTRAZVOK2"),
                                    _K_082_128300_ULTRAZVOK3 = dataReader.GetBooleanFromReader("_K_082_128300_ULTRAZVOK3"),
                                    _K_091_128300_ULTRAZVOK9 = dataReader.GetBooleanFromReader("_K_091_128300_ULTRAZVOK9"),
                                    _K_100_128300_IZPIHOVANJE = dataReader.GetBooleanFromReader("_K_100_128300_IZPIHOVANJE"),
                                    _K_109_128300_SOBE = dataReader.GetBooleanFromReader("_K_109_128300_SOBE"),
                                    _K_118_128300_SPUSCANJE = dataReader.GetBooleanFromReader("_K_118_128300_SPUSCANJE"),
                                    _K_127_128300_ODCEJANJE = dataReader.GetBooleanFromReader("_K_127_128300_ODCEJANJE"),
                                    _K_136_128300_UPOCASNITEV = dataReader.GetBooleanFromReader("_K_136_128300_UPOCASNITEV"),
                                    _K_145_128300_OSCILACIJA = dataReader.GetBooleanFromReader("_K_145_128300_OSCILACIJA"),
                                    _K_154_128300_SUSENJE = dataReader.GetBooleanFromReader("_K_154_128300_SUSENJE"),
                                    _K_064_128300_TEMPERATURA = dataReader.GetIntFromReader("_K_064_128300_TEMPERATURA"),
                                    oven_temperature_unit = dataReader.GetStringFromReader("oven_temperature_unit"),
                                    identified_at_KTL_entry = dataReader.GetBooleanFromReader("identified_at_KTL_entry"),
                                    identified_at_oven_entry = dataReader.GetBooleanFromReader("identified_at_oven_entry"),
                                    repeat_drying = dataReader.GetBooleanFromReader("repeat_drying")
                                };
                            }
                        }

                        // The claim has its own try so that a failed UPDATE is logged while the
                        // already read triplet is still returned, unclaimed.
                        try
                        {
                            if(response != null)
                            {
                                // Marks only the selected row by id, using the same bracketed
                                // column name as the SELECT.
                                command.CommandText = $"UPDATE {(runInProduction ? "KTLBreziceTriplets_P" : "KTLBreziceTriplets_Q")} SET {quotedCheckColumn} = 1 WHERE id = @id";
                                command.Parameters.Clear();
                                command.Parameters.AddWithValue("@id", response.id);
                                command.ExecuteNonQuery();
                            }
                        }
                        catch (Exception e)
                        {
                            // Logged without rethrow; the outer catch is not reached for a failed
                            // claim.
                            SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:{e.Message} STACK TRACE:{e.StackTrace}", CommonVariables.Instance.ProgramVersion);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A failure before or during the read ends here and returns null, the same value
                // as no match.
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:{e.Message} STACK TRACE:{e.StackTrace}", CommonVariables.Instance.ProgramVersion);
            }

            return response;
        }

        /// <summary>
        /// Returns the roofs of recent KTL OUT bookings. The window is the 20 newest rows of the
        /// booking table across all processes, filtered afterwards to KTL OUT, so if 5 of those 20
        /// rows are KTL OUT the list has 5 entries, and older KTL OUT rows are never included.
        /// </summary>
        internal static List<string> getRoofsFromRecentSAPBookingsKTLOUT(string trackISSQLConnectionString, bool runInProduction)
        {
            List<string> roofs = new List<string>(); ;

            try
            {
                using (SqlConnection conn = new SqlConnection(trackISSQLConnectionString))
                {
                    using (SqlCommand command = new SqlCommand("", conn))
                    {
                        conn.Open();

                        // The TOP 20 with ORDER BY id DESC sits in the subquery, and the outer
                        // query has no ORDER BY, so the order of the returned roofs is not
                        // defined.
                        command.CommandText = @"
                        SELECT roof
                        FROM (
                            SELECT TOP 20 *
                            FROM " + (runInProduction ? "SAPBookingRequest_P" : "SAPBookingRequest_Q") + @"
                            ORDER BY id DESC
                        ) AS LatestRecords
                        WHERE process = @process";

                        command.Parameters.Clear();
                        // The process is matched by parameter against the shared SAPConstants
                        // value, so rows written with any other process text are excluded.
                        command.Parameters.AddWithValue("@process", SAPConstants.processKTLOUT);

                        using (SqlDataAdapter adapter = new SqlDataAdapter(command))
                        {
                            DataTable dataTable = new DataTable();
                            adapter.Fill(dataTable);
                            // Field<string> returns null for a NULL roof, so the list can hold
                            // null entries.
                            roofs = dataTable.AsEnumerable().Select(row => row.Field<string>("roof")).ToList();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are logged and the list stays empty, so an empty result can mean either
                // no recent KTL OUT bookings or a failed query.
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:{e.Message} STACK TRACE:{e.StackTrace}", CommonVariables.Instance.ProgramVersion);
            }

            return roofs;
        }
    }
}
