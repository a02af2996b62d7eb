/*
 * Moves KTL data between the TrackIS SQL Server database and the rest of the program through
 * static methods. Each method opens its own connection, runs one parameterised statement and
 * disposes of both. Every statement picks its table by runInProduction: the _P table when true,
 * the _Q table otherwise. Writes cover per-roof rows from ZTPV_KTL_1280 data, triplet rows read
 * from a key-to-string dictionary, and booking requests. Reads return the pending requests and one
 * matching triplet. Booking requests cycle through insert with retryCount and success at 0, fetch
 * of rows with success 0 and fewer than three retries, then an update from the SAPMoveResponse.
 */
using System;
using System.Collections.Generic;
using System.Data.Sql;
using System.Data.SqlClient;
using TrackIS.SharedMethods;
using TrackIS.Connector.Jalrofen.BRISALIO;
using TrackIS.Connector.BRISALIO.KTL.Alnoro;
using TrackIS.Connector.BRISALIO.KTL.Alnoro.Domain;
using TrackIS.SharedMethods.Domain.SAP;
using System.Globalization;
using Microsoft.IdentityModel.Tokens;
using DbCommHelper = TrackIS.SharedMethods.DbCommHelper;

namespace TrackIS.Connector.BRISALIO.KTL.Alnoro
{
    /// <summary>
    /// Holds only static methods and keeps no state between calls, so each caller passes the
    /// connection string and the runInProduction flag every time.
    /// </summary>
    class KTLSQLFunctions
    {
        /// <summary>
        /// Turns a null argument into DBNull.Value and passes any other value through unchanged.
        /// ADO.NET's AddWithValue with a plain null leaves the parameter without a value, and the
        /// command then fails because a parameter was not supplied.
        /// </summary>
        private static object NullSafe(object variable)
        {
            return variable ?? DBNull.Value;
        }

        /// <summary>
        /// Inserts one row for a roof at a read point, copying the result fields, HUMNUMBERIN,
        /// MATNR, both weights and every K_ field of data. Each field of data goes through
        /// NullSafe, so a missing value is stored as SQL NULL; roof and readPointId are bound as
        /// given. Any failure is logged and rethrown, so the method either returns true or throws.
        /// </summary>
        public static bool InsertHUMInfo(string roof, int readPointId, string trackISSQLConnectionString, ZTPV_KTL_1280 data, bool runInProduction)
        {
            try
            {
                // The using blocks dispose of the command and the connection on both the normal
                // path and the rethrow path.
                using (SqlConnection myConnection = new SqlConnection(trackISSQLConnectionString))
                {
                    using (SqlCommand myCommand = new SqlCommand("", myConnection))
                    {
                        myConnection.Open();
                        // Only the table name is concatenated into the SQL text, and it comes from
                        // two fixed literals; every value goes in through a parameter. The VALUES
                        // list maps to the column list by position, so both lists must keep the
                        // same order and count. Note that the column id_read_point is filled from
                        // @read_point_id.
                        myCommand.CommandText = "INSERT INTO " + (runInProduction ? "KTL_roof_info_P" : "KTL_roof_info_Q") + @"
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
                        // The parameter list is cleared before binding, so the command carries
                        // exactly the parameters added below.
                        myCommand.Parameters.Clear();
                        // readPointId is an int and cannot be null, so it is bound without
                        // NullSafe.
                        myCommand.Parameters.AddWithValue("@read_point_id", readPointId);
                        myCommand.Parameters.AddWithValue("@roof", roof);

                        // Every value taken from data is wrapped in NullSafe, so an unset field is
                        // written as NULL instead of making the command fail.
                        myCommand.Parameters.AddWithValue("@_E_RESULT_NUM", NullSafe(data.E_RESULT_NUM));
                        myCommand.Parameters.AddWithValue("@_E_RESULT_STR", NullSafe(data.E_RESULT_STR));
                        myCommand.Parameters.AddWithValue("@_HUMNUMBERIN", NullSafe(data.HUMNUMBERIN));
                        myCommand.Parameters.AddWithValue("@_MATNR", NullSafe(data.MATNR));
                        myCommand.Parameters.AddWithValue("@_WEIGHTBR", NullSafe(data.WEIGHTBR));
                        myCommand.Parameters.AddWithValue("@_WEIGHTNT", NullSafe(data.WEIGHTNT));
                        myCommand.Parameters.AddWithValue("@_K_019_128300_POVRSINA", NullSafe(data.K_019_128300_POVRSINA));
                        myCommand.Parameters.AddWithValue("@_K_064_128300_TEMPERATURA", NullSafe(data.K_064_128300_TEMPERATURA));
                        myCommand.Parameters.AddWithValue("@_K_001_128300_LAKIRANJE", NullSafe(data.K_001_128300_LAKIRANJE));
                        myCommand.Parameters.AddWithValue("@_K_010_128300_DEBELINA", NullSafe(data.K_010_128300_DEBELINA));
                        myCommand.Parameters.AddWithValue("@_K_028_128300_ROBOT", NullSafe(data.K_028_128300_ROBOT));
                        myCommand.Parameters.AddWithValue("@_K_037_128300_JEDKANJE", NullSafe(data.K_037_128300_JEDKANJE));
                        myCommand.Parameters.AddWithValue("@_K_046_128300_RAZMASCEVANJE1", NullSafe(data.K_046_128300_RAZMASCEVANJE1));
                        myCommand.Parameters.AddWithValue("@_K_055_128300_RAZMASCEVANJE2", NullSafe(data.K_055_128300_RAZMASCEVANJE2));
                        myCommand.Parameters.AddWithValue("@_K_073_128300_ULTRAZVOK2", NullSafe(data.K_073_128300_ULTRAZVOK2));
                        myCommand.Parameters.AddWithValue("@_K_082_128300_ULTRAZVOK3", NullSafe(data.K_082_128300_ULTRAZVOK3));
                        myCommand.Parameters.AddWithValue("@_K_091_128300_ULTRAZVOK9", NullSafe(data.K_091_128300_ULTRAZVOK9));
                        myCommand.Parameters.AddWithValue("@_K_100_128300_IZPIHOVANJE", NullSafe(data.K_100_128300_IZPIHOVANJE));
                        myCommand.Parameters.AddWithValue("@_K_109_128300_SOBE", NullSafe(data.K_109_128300_SOBE));
                        myCommand.Parameters.AddWithValue("@_K_118_128300_SPUSCANJE", NullSafe(data.K_118_128300_SPUSCANJE));
                        myCommand.Parameters.AddWithValue("@_K_127_128300_ODCEJANJE", NullSafe(data.K_127_128300_ODCEJANJE));
                        myCommand.Parameters.AddWithValue("@_K_136_128300_UPOCASNITEV", NullSafe(data.K_136_128300_UPOCASNITEV));
                        myCommand.Parameters.AddWithValue("@_K_145_128300_OSCILACIJA", NullSafe(data.K_145_128300_OSCILACIJA));
                        myCommand.Parameters.AddWithValue("@_K_154_128300_SUSENJE", NullSafe(data.K_154_128300_SUSENJE));
                        // The row count returned by ExecuteNonQuery is not checked; success is
                        // judged only by the absence of an exception.
                        myCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the calling method's name, the message, the stack trace and the program
                // version at Error level before the exception is passed on to the caller.
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:{ex.Message} STACK TRACE:{ex.StackTrace}", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
                throw ex;
            }

            // Reached only when the insert ran without an exception.
            return true;
        }

        /// <summary>
        /// Stores one triplet row from resultSiemens: three roofs labelled A, B and C, each with
        /// SAP id, material, weight and surface area, plus the shared K_ settings and the oven
        /// temperature. Every key read here must exist, because the dictionary indexer throws
        /// KeyNotFoundException otherwise. That failure, like any other, is logged and rethrown.
        /// The method returns true only when the insert completes.
        /// </summary>
        internal static bool InsertTripletsInfo(string trackISSQLConnectionString, Dictionary<string, string> resultSiemens, bool runInProduction)
        {
            try
            {
                using (SqlConnection myConnection = new SqlConnection(trackISSQLConnectionString))
                {
                    using (SqlCommand myCommand = new SqlCommand("", myConnection))
                    {
                        myConnection.Open();
                        // As in InsertHUMInfo, only the table name is built from literals, and the
                        // column list and the VALUES list must stay in the same order and count.
                        myCommand.CommandText = "INSERT INTO " + (runInProduction ? "KTLBreziceTriplets_P" : "KTLBreziceTriplets_Q") + @"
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
                        myCommand.Parameters.Clear();

                        // Assuming the input string uses a comma as the decimal separator
                        CultureInfo germanyCulture = CultureInfo.InvariantCulture;

                        // The B and C keys are the A keys shifted by 36 and 72. For example,
                        // A_roof reads DB12.DBD704, B_roof reads DB12.DBD740 and C_roof reads
                        // DB12.DBD776. InsertSAPBookingRequestsForTriplet reads the same three
                        // roof keys, so a change here must be mirrored there.
                        myCommand.Parameters.AddWithValue("@A_sap_id", NullSafe(resultSiemens["DB12.DBD700"]));
                        myCommand.Parameters.AddWithValue("@A_roof", NullSafe(resultSiemens["DB12.DBD704"]));
                        myCommand.Parameters.AddWithValue("@A_matNr", NullSafe(resultSiemens["DB12.DBD708"]));
                        // Weights and surface areas are parsed to float. Commas are turned into
                        // dots first, and the invariant culture reads the dot as the decimal
                        // point, so both "12,5" and "12.5" give 12.5. A value such as "1.234,5"
                        // becomes "1.234.5", and float.Parse then throws FormatException. A null
                        // string throws at Replace. Either case abandons the whole insert.
                        myCommand.Parameters.AddWithValue("@A_weight", NullSafe(float.Parse(resultSiemens["DB12.DBD712"].Replace(',', '.'), germanyCulture)));
                        // Unit fields are stored as the strings received, with no validation
                        // against a list of units.
                        myCommand.Parameters.AddWithValue("@A_weight_unit", NullSafe(resultSiemens["DB12.DBB716"]));
                        myCommand.Parameters.AddWithValue("@A_surface_area", NullSafe(float.Parse(resultSiemens["DB12.DBD724"].Replace(',', '.'), germanyCulture)));
                        myCommand.Parameters.AddWithValue("@A_surface_area_unit", NullSafe(resultSiemens["DB12.DBB728"]));
                        // Roof B mirrors roof A's seven fields, with keys 36 higher: 736 for the
                        // SAP id through 764 for the surface area unit.
                        myCommand.Parameters.AddWithValue("@B_sap_id", NullSafe(resultSiemens["DB12.DBD736"]));
                        myCommand.Parameters.AddWithValue("@B_roof", NullSafe(resultSiemens["DB12.DBD740"]));
                        myCommand.Parameters.AddWithValue("@B_matNr", NullSafe(resultSiemens["DB12.DBD744"]));
                        myCommand.Parameters.AddWithValue("@B_weight", NullSafe(float.Parse(resultSiemens["DB12.DBD748"].Replace(',', '.'), germanyCulture)));
                        myCommand.Parameters.AddWithValue("@B_weight_unit", NullSafe(resultSiemens["DB12.DBB752"]));
                        myCommand.Parameters.AddWithValue("@B_surface_area", NullSafe(float.Parse(resultSiemens["DB12.DBD760"].Replace(',', '.'), germanyCulture)));
                        myCommand.Parameters.AddWithValue("@B_surface_area_unit", NullSafe(resultSiemens["DB12.DBB764"]));
                        // Roof C mirrors roof A's seven fields, with keys 72 higher: 772 for the
                        // SAP id through 800 for the surface area unit.
                        myCommand.Parameters.AddWithValue("@C_sap_id", NullSafe(resultSiemens["DB12.DBD772"]));
                        myCommand.Parameters.AddWithValue("@C_roof", NullSafe(resultSiemens["DB12.DBD776"]));
                        myCommand.Parameters.AddWithValue("@C_matNr", NullSafe(resultSiemens["DB12.DBD780"]));
                        myCommand.Parameters.AddWithValue("@C_weight", NullSafe(float.Parse(resultSiemens["DB12.DBD784"].Replace(',', '.'), germanyCulture)));
                        myCommand.Parameters.AddWithValue("@C_weight_unit", NullSafe(resultSiemens["DB12.DBB788"]));
                        myCommand.Parameters.AddWithValue("@C_surface_area", NullSafe(float.Parse(resultSiemens["DB12.DBD796"].Replace(',', '.'), germanyCulture)));
                        myCommand.Parameters.AddWithValue("@C_surface_area_unit", NullSafe(resultSiemens["DB12.DBB800"]));
                        // The K_ flags and values are bound as the raw strings from the
                        // dictionary. This method does no conversion to the column types.
                        myCommand.Parameters.AddWithValue("@_K_001_128300_LAKIRANJE", NullSafe(resultSiemens["DB12.DBX808.0"]));
                        myCommand.Parameters.AddWithValue("@_K_010_128300_DEBELINA", NullSafe(resultSiemens["DB12.DBW810"]));
                        myCommand.Parameters.AddWithValue("@_K_037_128300_JEDKANJE", NullSafe(resultSiemens["DB12.DBX812.0"]));
                        myCommand.Parameters.AddWithValue("@_K_046_128300_RAZMASCEVANJE1", NullSafe(resultSiemens["DB12.DBX812.1"]));
                        myCommand.Parameters.AddWithValue("@_K_055_128300_RAZMASCEVANJE2", NullSafe(resultSiemens["DB12.DBX812.2"]));
                        myCommand.Parameters.AddWithValue("@_K_073_128300_ULTRAZVOK2", NullSafe(resultSiemens["DB12.DBX812.3"]));
                        myCommand.Parameters.AddWithValue("@_K_082_128300_ULTRAZVOK3", NullSafe(resultSiemens["DB12.DBX812.4"]));
                        myCommand.Parameters.AddWithValue("@_K_091_128300_ULTRAZVOK9", NullSafe(resultSiemens["DB12.DBX812.5"]));
                        myCommand.Parameters.AddWithValue("@_K_100_128300_IZPIHOVANJE", NullSafe(resultSiemens["DB12.DBX812.6"]));
                        myCommand.Parameters.AddWithValue("@_K_109_128300_SOBE", NullSafe(resultSiemens["DB12.DBX812.7"]));
                        myCommand.Parameters.AddWithValue("@_K_118_128300_SPUSCANJE", NullSafe(resultSiemens["DB12.DBX813.0"]));
                        myCommand.Parameters.AddWithValue("@_K_127_128300_ODCEJANJE", NullSafe(resultSiemens["DB12.DBX813.1"]));
                        myCommand.Parameters.AddWithValue("@_K_136_128300_UPOCASNITEV", NullSafe(resultSiemens["DB12.DBX813.2"]));
                        myCommand.Parameters.AddWithValue("@_K_145_128300_OSCILACIJA", NullSafe(resultSiemens["DB12.DBX813.3"]));
                        myCommand.Parameters.AddWithValue("@_K_154_128300_SUSENJE", NullSafe(resultSiemens["DB12.DBX813.4"]));
                        // The oven temperature and its unit come from their own keys after the K_
                        // flags, and the insert order matches their position at the end of the
                        // column list.
                        myCommand.Parameters.AddWithValue("@_K_064_128300_TEMPERATURA", NullSafe(resultSiemens["DB12.DBW814"]));
                        myCommand.Parameters.AddWithValue("@oven_temperature_unit", NullSafe(resultSiemens["DB12.DBB816"]));
                        // Every new triplet is written with repeat_drying set to the string "0".
                        myCommand.Parameters.AddWithValue("@repeat_drying", NullSafe("0"));
                        myCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:{ex.Message} STACK TRACE:{ex.StackTrace}", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
                throw ex;
            }

            return true;
        }

        /// <summary>
        /// Queues a booking request for each roof of the triplet, in the order A, B, C. The roof
        /// numbers come from the same keys that InsertTripletsInfo stores as A_roof, B_roof and
        /// C_roof. Each request gets SAPProcessMove as its process, SAPProcessKTLIN as its
        /// sub-process and SAPLocation as its microlocationTo.
        /// </summary>
        internal static bool InsertSAPBookingRequestsForTriplet(string trackISSQLConnectionString, Dictionary<string, string> resultSiemens, string SAPProcessMove, string SAPLocation, string SAPProcessKTLIN, bool runInProduction)
        {
            try
            {
                try
                {
                    // A roof is skipped when its value is null, empty or the string "0". For
                    // example, a triplet with roof C at "0" yields only two requests.
                    // IsNullOrEmpty here is the string extension from
                    // Microsoft.IdentityModel.Tokens.
                    if (!resultSiemens["DB12.DBD704"].IsNullOrEmpty() && resultSiemens["DB12.DBD704"] != "0")
                    {
                        InsertSAPBookingRequest(resultSiemens["DB12.DBD704"], trackISSQLConnectionString, SAPProcessMove, SAPLocation, SAPProcessKTLIN, runInProduction);
                    }
                }
                catch (Exception ex)
                {
                    // The failure is rewrapped with the roof letter and the target table. Because
                    // this throw leaves the outer try, a failure at A means B and C are never
                    // attempted. InsertSAPBookingRequest logs its own errors and does not rethrow,
                    // so what reaches this catch is mainly a lookup failure, such as a missing
                    // key.
                    throw new Exception(string.Format("Failed to insert ROOF A of triplet into {0} ERROR: {1} Stack trace: {2}", runInProduction ? "SAPBookingRequest_P" : "SAPBookingRequest_Q", ex.Message, ex.StackTrace));
                }

                try
                {
                    // Roof B uses the same skip rule as roof A; it is reached only when the step
                    // for roof A finished without an exception.
                    if (!resultSiemens["DB12.DBD740"].IsNullOrEmpty() && resultSiemens["DB12.DBD740"] != "0")
                    {
                        InsertSAPBookingRequest(resultSiemens["DB12.DBD740"], trackISSQLConnectionString, SAPProcessMove, SAPLocation, SAPProcessKTLIN, runInProduction);
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception(string.Format("Failed to insert ROOF B of triplet into {0} ERROR: {1} Stack trace: {2}", runInProduction ? "SAPBookingRequest_P" : "SAPBookingRequest_Q", ex.Message, ex.StackTrace));
                }

                try
                {
                    // Roof C uses the same skip rule; it is reached only when the steps for A and
                    // B both finished without an exception.
                    if (!resultSiemens["DB12.DBD776"].IsNullOrEmpty() && resultSiemens["DB12.DBD776"] != "0")
                    {

                        InsertSAPBookingRequest(resultSiemens["DB12.DBD776"], trackISSQLConnectionString, SAPProcessMove, SAPLocation, SAPProcessKTLIN, runInProduction);
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception(string.Format("Failed to insert ROOF C of triplet into {0} ERROR: {1} Stack trace: {2}", runInProduction ? "SAPBookingRequest_P" : "SAPBookingRequest_Q", ex.Message, ex.StackTrace));
                }

            }
            catch (Exception ex)
            {
                // The wrapped error is logged once more here and rethrown. The method returns true
                // only when all three steps complete without an exception.
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:{ex.Message} STACK TRACE:{ex.StackTrace}", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
                throw ex;
            }

            return true;
        }

        /// <summary>
        /// Inserts one booking request for roof, with retryCount and success both at 0, which is
        /// exactly the state getAllUnprocessedSAPRequests selects. Any failure, including failing
        /// to open the connection, is logged and swallowed, so callers never receive an exception
        /// from this method. The value returned is b as initialised.
        /// </summary>
        internal static bool InsertSAPBookingRequest(string roof, string trackISSQLConnectionString, string SAPProcess, string SAPLocation, string SAPSubProcess, bool runInProduction)
        {
            bool b = false;
            try
            {
                using (SqlConnection myConnection = new SqlConnection(trackISSQLConnectionString))
                {
                    using (SqlCommand myCommand = new SqlCommand("", myConnection))
                    {
                        myConnection.Open();
                        // The table is chosen the same way as in the other methods.
                        // insertDateTime, lastRetryDateTime and lastErrorMessage are not in the
                        // column list, so this statement does not set them.
                        myCommand.CommandText = "INSERT INTO " + (runInProduction ? "SAPBookingRequest_P" : "SAPBookingRequest_Q") + @"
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
                            myCommand.Parameters.Clear();
                            myCommand.Parameters.AddWithValue("@roof", roof);
                            myCommand.Parameters.AddWithValue("@process", SAPProcess);
                            myCommand.Parameters.AddWithValue("@sub_process", SAPSubProcess);
                            myCommand.Parameters.AddWithValue("@microlocationTo", SAPLocation);
                            // microlocationFrom is stored as an empty string rather than NULL.
                            myCommand.Parameters.AddWithValue("@microlocationFrom", "");
                            // Both counters start at 0, so the request is immediately eligible for
                            // getAllUnprocessedSAPRequests and gets its full allowance of retries.
                            myCommand.Parameters.AddWithValue("@retryCount", 0);
                            myCommand.Parameters.AddWithValue("@success", 0);
                            myCommand.ExecuteNonQuery();
                        }
                        catch (Exception ex)
                        {
                            // The inner catch adds the table name to the message. The outer catch
                            // then logs it, so the log entry names both the table and the original
                            // error.
                            throw new Exception(string.Format("Failed to insert into {0} ERROR: {1} Stack trace: {2}", runInProduction ? "SAPBookingRequest_P" : "SAPBookingRequest_Q", ex.Message, ex.StackTrace));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:{ex.Message} STACK TRACE:{ex.StackTrace}", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
            }

            return b;
        }

        /// <summary>
        /// Reads the booking requests that are still open: success is 0 and retryCount is below 3,
        /// ordered by ascending id, so requests come back in the order they were queued. On any
        /// error the failure is logged and the list is returned as filled so far. A caller may
        /// therefore get a partial or empty list without any exception.
        /// </summary>
        internal static LinkedList<SAPBookingRequest> getAllUnprocessedSAPRequests(string trackISSQLConnectionString, bool runInProduction)
        {
            var list = new LinkedList<SAPBookingRequest>();

            try
            {
                using (SqlConnection myConnection = new SqlConnection(trackISSQLConnectionString))
                {
                    using (SqlCommand myCommand = new SqlCommand("", myConnection))
                    {
                        myConnection.Open();
                        // The cap of 3 here works together with the retryCount increment in
                        // UpdateSAPBookingRequestStatus to decide when a failing request stops
                        // being picked up.
                        myCommand.CommandText = "SELECT id, roof, process, sub_process, microlocationTo, microlocationFrom, insertDateTime, retryCount, lastRetryDateTime, lastErrorMessage, success FROM " + (runInProduction ? "SAPBookingRequest_P" : "SAPBookingRequest_Q") + @"
                                             WHERE success  = 0 AND retryCount < 3
                                             ORDER BY ID ASC";
                        // The reader is disposed before the command and the connection, which
                        // closes it ahead of the connection.
                        using (SqlDataReader reader = myCommand.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // Columns are read by name through DbCommHelper. AddLast keeps the
                                // ascending id order of the query.
                                list.AddLast(new SAPBookingRequest
                                {
                                    id = DbCommHelper.GetIntFromReader(reader, "id"),
                                    roof = DbCommHelper.GetStringFromReader(reader, "roof"),
                                    process = DbCommHelper.GetStringFromReader(reader, "process"),
                                    sub_process = DbCommHelper.GetStringFromReader(reader, "sub_process"),
                                    microlocationTo = DbCommHelper.GetStringFromReader(reader, "microlocationTo"),
                                    microlocationFrom = DbCommHelper.GetStringFromReader(reader, "microlocationFrom"),
                                    insertDateTime = DbCommHelper.GetDateTimeFromReader(reader, "insertDateTime"),
                                    retryCount = DbCommHelper.GetIntFromReader(reader, "retryCount"),
                                    lastRetryDateTime = DbCommHelper.GetDateTimeFromReader(reader, "lastRetryDateTime"),
                                    lastErrorMessage = DbCommHelper.GetStringFromReader(reader, "lastErrorMessage"),
                                    success = DbCommHelper.GetBooleanFromReader(reader, "success"),
                                });
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown; whatever rows were added before the failure
                // stay in the returned list.
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:{ex.Message} STACK TRACE:{ex.StackTrace}", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
            }
            return list;
        }

        /// <summary>
        /// Records the outcome of one booking attempt from response.E_RESULT_NUM: 0 marks the row
        /// as done, and any other value counts as a failed attempt. Errors are logged and not
        /// rethrown, and the value returned is b as initialised.
        /// </summary>
        internal static bool UpdateSAPBookingRequestStatus(SAPBookingRequest sAPBookingRequest, SAPMoveResponse response, string trackISSQLConnectionString, bool runInProduction)
        {
            bool b = false;
            try
            {
                using (SqlConnection myConnection = new SqlConnection(trackISSQLConnectionString))
                {
                    using (SqlCommand myCommand = new SqlCommand("", myConnection))
                    {
                        myConnection.Open();
                        // Setting success to 1 removes the row from the selection made by
                        // getAllUnprocessedSAPRequests.
                        if (response.E_RESULT_NUM == 0)
                        {
                            myCommand.CommandText = "UPDATE " + (runInProduction ? "SAPBookingRequest_P" : "SAPBookingRequest_Q") + " SET success = @success WHERE id = @id";
                            myCommand.Parameters.Clear();
                            myCommand.Parameters.AddWithValue("@success", 1);
                            myCommand.Parameters.AddWithValue("@id", sAPBookingRequest.id);
                            myCommand.ExecuteNonQuery();
                        }
                        else
                        {
                            // The failure branch increments retryCount and stamps the server time
                            // with GetDate(). The success = 0 condition leaves a row that is
                            // already complete untouched. For example, a row at retryCount 2 that
                            // fails again moves to 3 and is no longer selected, so a request gets
                            // at most three failed attempts through this path.
                            myCommand.CommandText = "UPDATE " + (runInProduction ? "SAPBookingRequest_P" : "SAPBookingRequest_Q") + " SET retryCount = retryCount+1, lastRetryDateTime = GetDate(), lastErrorMessage = @lastErrorMessage WHERE id = @id and success = @success";
                            myCommand.Parameters.Clear();
                            // A null E_RESULT_STR goes through NullSafe and is stored as SQL NULL.
                            myCommand.Parameters.AddWithValue("@lastErrorMessage", NullSafe(response.E_RESULT_STR));
                            myCommand.Parameters.AddWithValue("@id", sAPBookingRequest.id);
                            // Binding success as 0 restricts the update to rows still open; a row
                            // already at 1 gets no retry increment and no error text.
                            myCommand.Parameters.AddWithValue("@success", 0);
                            myCommand.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:{ex.Message} STACK TRACE:{ex.StackTrace}", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
            }

            return b;
        }

        /// <summary>
        /// Finds the newest triplet row whose three roofs contain each roof given, considering only
        /// rows where identified_at_KTL_Entry is 0. Returns null when no row matches, or when any
        /// error occurs, in which case the error is logged.
        /// </summary>
        internal static Triplet GetTripletParameters(string roofA, string roofB, string roofC, string trackISSQLConnectionString, bool runInProduction)
        {
            Triplet triplet = null;

            try
            {
                using (SqlConnection myConnection = new SqlConnection(trackISSQLConnectionString))
                {
                    using (SqlCommand myCommand = new SqlCommand("", myConnection))
                    {
                        myConnection.Open();
                        // Each parameter is tested the same way: a NULL parameter adds no
                        // condition, while a non-NULL one must equal A_roof, B_roof or C_roof in
                        // any position. For example, roofA "5", roofB "7" and roofC null match a
                        // row with A_roof 7 and C_roof 5, whatever B_roof holds. TOP 1 with ORDER
                        // BY id DESC returns the most recently inserted match.
                        myCommand.CommandText = @"
                    SELECT TOP 1 *
                    FROM " + (runInProduction ? "KTLBreziceTriplets_P" : "KTLBreziceTriplets_Q") + @"
                    WHERE
                        (
                            (@param1 IS NULL OR A_roof = @param1 OR B_roof = @param1 OR C_roof = @param1)
                            AND NOT (@param1 IS NOT NULL AND (A_roof <> @param1 AND B_roof <> @param1 AND C_roof <> @param1))
                        )
                        AND (
                            (@param2 IS NULL OR A_roof = @param2 OR B_roof = @param2 OR C_roof = @param2)
                            AND NOT (@param2 IS NOT NULL AND (A_roof <> @param2 AND B_roof <> @param2 AND C_roof <> @param2))
                        )
                        AND (
                            (@param3 IS NULL OR A_roof = @param3 OR B_roof = @param3 OR C_roof = @param3)
                            AND NOT (@param3 IS NOT NULL AND (A_roof <> @param3 AND B_roof <> @param3 AND C_roof <> @param3))
                        )
	                    AND identified_at_KTL_Entry = 0
                    ORDER BY id DESC";

                        myCommand.Parameters.Clear();
                        // A null roof argument becomes DBNull through NullSafe, and that is what
                        // makes the @param IS NULL branch apply. An empty string is sent as a real
                        // value and is compared like any other roof.
                        myCommand.Parameters.AddWithValue("@param1", NullSafe(roofA));
                        myCommand.Parameters.AddWithValue("@param2", NullSafe(roofB));
                        myCommand.Parameters.AddWithValue("@param3", NullSafe(roofC));

                        using (SqlDataReader reader = myCommand.ExecuteReader())
                        {
                            // Only the first row is read; with no matching row, triplet stays
                            // null.
                            if (reader.Read())
                            {
                                // Columns are read by name, so the mapping does not depend on the
                                // column order that SELECT * returns.
                                triplet = new Triplet
                                {
                                    id = DbCommHelper.GetIntFromReader(reader, "id"),
                                    A_sap_id = DbCommHelper.GetIntFromReader(reader, "A_sap_id"),
                                    A_roof = DbCommHelper.GetIntFromReader(reader, "A_roof"),
                                    A_matNr = DbCommHelper.GetIntFromReader(reader, "A_matNr"),
                                    A_weight = DbCommHelper.GetDecimalNullableFromReader(reader, "A_weight"),
                                    A_weight_unit = DbCommHelper.GetStringFromReader(reader, "A_weight_unit"),
                                    A_surface_area = DbCommHelper.GetDecimalNullableFromReader(reader, "A_surface_area"),
                                    A_surface_area_unit = DbCommHelper.GetStringFromReader(reader, "A_surface_area_unit"),
                                    B_sap_id = DbCommHelper.GetIntFromReader(reader, "B_sap_id"),
                                    B_roof = DbCommHelper.GetIntFromReader(reader, "B_roof"),
                                    B_matNr = DbCommHelper.GetIntFromReader(reader, "B_matNr"),
                                    B_weight = DbCommHelper.GetDecimalNullableFromReader(reader, "B_weight"),
                                    B_weight_unit = DbCommHelper.GetStringFromReader(reader, "B_weight_unit"),
                                    B_surface_area = DbCommHelper.GetDecimalNullableFromReader(reader, "B_surface_area"),
                                    B_surface_area_unit = DbCommHelper.GetStringFromReader(reader, "B_surface_area_unit"),
                                    C_sap_id = DbCommHelper.GetIntFromReader(reader, "C_sap_id"),
                                    C_roof = DbCommHelper.GetIntFromReader(reader, "C_roof"),
                                    C_matNr = DbCommHelper.GetIntFromReader(reader, "C_matNr"),
                                    C_weight = DbCommHelper.GetDecimalNullableFromReader(reader, "C_weight"),
                                    C_weight_unit = DbCommHelper.GetStringFromReader(reader, "C_weight_unit"),
                                    C_surface_area = DbCommHelper.GetDecimalNullableFromReader(reader, "C_surface_area"),
                                    C_surface_area_unit = DbCommHelper.GetStringFromReader(reader, "C_surface_area_unit"),

                                    _K_001_128300_LAKIRANJE = DbCommHelper.GetBooleanFromReader(reader, "_K_001_128300_LAKIRANJE"),
                                    _K_010_128300_DEBELINA = DbCommHelper.GetIntFromReader(reader, "_K_010_128300_DEBELINA"),
                                    _K_037_128300_JEDKANJE = DbCommHelper.GetBooleanFromReader(reader, "_K_037_128300_JEDKANJE"),
                                    _K_046_128300_RAZMASCEVANJE1 = DbCommHelper.GetBooleanFromReader(reader, "_K_046_128300_RAZMASCEVANJE1"),
                                    _K_055_128300_RAZMASCEVANJE2 = DbCommHelper.GetBooleanFromReader(reader, "_K_055_128300_RAZMASCEVANJE2"),
                                    _K_073_128300_ULTRAZVOK2 = DbCommHelper.GetBooleanFromReader(reader, "_K_073_128300_ULTRAZVOK2"),
                                    _K_082_128300_ULTRAZVOK3 = DbCommHelper.GetBooleanFromReader(reader, "_K_082_128300_ULTRAZVOK3"),
                                    _K_091_128300_ULTRAZVOK9 = DbCommHelper.GetBooleanFromReader(reader, "_K_091_128300_ULTRAZVOK9"),
                                    _K_100_128300_IZPIHOVANJE = DbCommHelper.GetBooleanFromReader(reader, "_K_100_128300_IZPIHOVANJE"),
                                    _K_109_128300_SOBE = DbCommHelper.GetBooleanFromReader(reader, "_K_109_128300_SOBE"),
                                    _K_118_128300_SPUSCANJE = DbCommHelper.GetBooleanFromReader(reader, "_K_118_128300_SPUSCANJE"),
                                    _K_127_128300_ODCEJANJE = DbCommHelper.GetBooleanFromReader(reader, "_K_127_128300_ODCEJANJE"),
                                    _K_136_128300_UPOCASNITEV = DbCommHelper.GetBooleanFromReader(reader, "_K_136_128300_UPOCASNITEV"),
                                    _K_145_128300_OSCILACIJA = DbCommHelper.GetBooleanFromReader(reader, "_K_145_128300_OSCILACIJA"),
                                    _K_154_128300_SUSENJE = DbCommHelper.GetBooleanFromReader(reader, "_K_154_128300_SUSENJE"),
                                    _K_064_128300_TEMPERATURA = DbCommHelper.GetIntFromReader(reader, "_K_064_128300_TEMPERATURA"),
                                    oven_temperature_unit = DbCommHelper.GetStringFromReader(reader, "oven_temperature_unit"),
                                    identified_at_KTL_entry = DbCommHelper.GetBooleanFromReader(reader, "identified_at_KTL_entry"),
                                    identified_at_oven_entry = DbCommHelper.GetBooleanFromReader(reader, "identified_at_oven_entry"),
                                    repeat_drying = DbCommHelper.GetBooleanFromReader(reader, "repeat_drying"),
                                };
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:{ex.Message} STACK TRACE:{ex.StackTrace}", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
            }

            // A null result means either no matching row or a logged error, and the two cannot be
            // told apart from the return value.
            return triplet;

        }
    }
}
