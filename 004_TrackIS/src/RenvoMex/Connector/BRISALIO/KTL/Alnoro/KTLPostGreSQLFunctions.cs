/*
 * Writes one production-line record to the PostgreSQL table products_brezina, reads recent rows
 * back as JSON, and checks whether a connection string can open a connection.
 * InsertTripletToMiroNor copies the three item slots (A, B, C) and the process settings of a
 * Triplet into named parameters, passing each value through NullSafe. Before running the insert it
 * rebuilds the SQL text with the values filled in through CompileSql and GetParameterValueSql.
 * That text is used only in the error log. Each public method opens and disposes its own
 * connection, so calls share no state and can be made in any order.
 */
using Serilog.Events;
using System;
using System.Data;
using System.Text;
using RenvoMex.Connector.BRISALIO.KTL.Alnoro;
using RenvoMex.Connector.BRISALIO.KTL.Alnoro.Domain;
using RenvoMex.SharedMethods;
using Newtonsoft.Json;
using Devart.Data.PostgreSql;

namespace RenvoMex.Connector.BRISALIO.KTL.Alnoro
{
    /// <summary>
    /// Stateless helper class: every member is static and takes its connection string as an
    /// argument, so nothing is cached between calls.
    /// </summary>
    public class KTLPostGreSQLFunctions
    {
        /// <summary>
        /// Turns a C# null into DBNull.Value, which the data provider sends as SQL NULL; any
        /// non-null value is passed on unchanged.
        /// </summary>
        static object NullSafe(object variable)
        {
            return variable == null ? DBNull.Value : variable;
        }

        /// <summary>
        /// Returns a fixed success text when the connection opens, or a fixed prefix followed by
        /// the exception message when it fails, so no exception reaches the caller.
        /// </summary>
        public static string TestPostGreSQLConnection(string miroNorDBConnectionString)
        {
            try
            {
                using (var connection = new PgSqlConnection(miroNorDBConnectionString))
                using (var command = new PgSqlCommand("", connection))
                {
                    // Opening the connection is the whole test; no command is executed.
                    connection.Open();
                    connection.Close();

                    return "Povezava uspešna";
                }
            }
            catch(Exception ex)
            {
                return "Povezava ni uspela: " + ex.Message;
            }
        }

        /// <summary>
        /// Returns true when the insert completes and false when any step throws, after logging the
        /// error; callers get no exception. Outside production the reader number is always stored
        /// as 10 instead of rfid_reader_nr.
        /// </summary>
        internal static bool InsertTripletToMiroNor(Triplet tripletInfo, int rfid_reader_nr, string miroNorDBConnectionString, bool runInProduction)
        {
            // Stays true unless the catch block runs.
            var success = true;
            // Starts empty so that a failure before CompileSql, such as a failed Open, logs an
            // empty SQL string.
            string complete_sql = "";

            try
            {
                using (var connection = new PgSqlConnection(miroNorDBConnectionString))
                using (var command = new PgSqlCommand("", connection))
                {
                    connection.Open();
                    command.CommandText = @"
                    INSERT INTO products_brezina
                    (
                        sap_id_1,
                        koda_1,
                        material_1,
                        kolicina_1,
                        enota_teze_1,
                        povrsina_1,
                        enota_povrsine_1,
                        sap_id_2,
                        koda_2,
                        material_2,
                        kolicina_2,
                        enota_teze_2,
                        povrsina_2,
                        enota_povrsine_2,
                        sap_id_3,
                        koda_3,
                        material_3,
                        kolicina_3,
                        enota_teze_3,
                        povrsina_3,
                        enota_povrsine_3,
                        ktl_lakiranje,
                        program,
                        jedkanje,
                        razmascevanje_1,
                        razmascevanje_2,
                        ultrazvok_2,
                        ultrazvok_3,
                        ultrazvok_9,
                        izpihovanje,
                        ktl_sobe,
                        ktl_pocasen_spust,
                        cas_odcejanja,
                        hitrost_horiz_pomika,
                        ktl_oscilacija,
                        susenje_bypass,
                        susenje,
                        enota_susenja,
                        rfid_reader_nr
                    ) 
                    VALUES
                    (
                        @sap_id_1, 
                        @koda_1,
                        @material_1,
                        @kolicina_1,
                        @enota_teze_1,
                        @povrsina_1,
                        @enota_povrsine_1,
                        @sap_id_2, 
                        @koda_2,
                        @material_2,
                        @kolicina_2,
                        @enota_teze_2,
                        @povrsina_2,
                        @enota_povrsine_2,
                        @sap_id_3,
                        @koda_3,
                        @material_3,
                        @kolicina_3,
                        @enota_teze_3,
                        @povrsina_3,
                        @enota_povrsine_3,
                        @ktl_lakiranje,
                        @program,
                        @jedkanje,
                        @razmascevanje_1,
                        @razmascevanje_2,
                        @ultrazvok_2,
                        @ultrazvok_3,
                        @ultrazvok_9,
                        @izpihovanje,
                        @ktl_sobe,
                        @ktl_pocasen_spust,
                        @cas_odcejanja,
                        @hitrost_horiz_pomika,
                        @ktl_oscilacija,
                        @susenje_bypass,
                        @susenje,
                        @enota_susenja,
                        @rfid_reader_nr
                    )";

                    // Slot A fills the columns ending in _1; slots B and C below fill _2 and _3 in
                    // the same pattern.
                    command.Parameters.AddWithValue("@sap_id_1", NullSafe(tripletInfo.A_sap_id));
                    command.Parameters.AddWithValue("@koda_1", NullSafe(tripletInfo.A_roof));
                    command.Parameters.AddWithValue("@material_1", NullSafe(tripletInfo.A_matNr));
                    // The number is turned into text and any comma is changed to a point, so a
                    // value that formats as "12,5" under a comma-decimal culture is sent as
                    // "12.5".
                    command.Parameters.AddWithValue("@kolicina_1", NullSafe(tripletInfo.A_weight.ToString().Replace(',', '.')));
                    command.Parameters.AddWithValue("@enota_teze_1", NullSafe(tripletInfo.A_weight_unit));
                    command.Parameters.AddWithValue("@povrsina_1", NullSafe(tripletInfo.A_surface_area.ToString().Replace(',', '.')));
                    command.Parameters.AddWithValue("@enota_povrsine_1", NullSafe(tripletInfo.A_surface_area_unit));

                    command.Parameters.AddWithValue("@sap_id_2", NullSafe(tripletInfo.B_sap_id));
                    command.Parameters.AddWithValue("@koda_2", NullSafe(tripletInfo.B_roof));
                    command.Parameters.AddWithValue("@material_2", NullSafe(tripletInfo.B_matNr));
                    command.Parameters.AddWithValue("@kolicina_2", NullSafe(tripletInfo.B_weight.ToString().Replace(',', '.')));
                    command.Parameters.AddWithValue("@enota_teze_2", NullSafe(tripletInfo.B_weight_unit));
                    command.Parameters.AddWithValue("@povrsina_2", NullSafe(tripletInfo.B_surface_area.ToString().Replace(',', '.')));
                    command.Parameters.AddWithValue("@enota_povrsine_2", NullSafe(tripletInfo.B_surface_area_unit));

                    command.Parameters.AddWithValue("@sap_id_3", NullSafe(tripletInfo.C_sap_id));
                    command.Parameters.AddWithValue("@koda_3", NullSafe(tripletInfo.C_roof));
                    command.Parameters.AddWithValue("@material_3", NullSafe(tripletInfo.C_matNr));
                    command.Parameters.AddWithValue("@kolicina_3", NullSafe(tripletInfo.C_weight.ToString().Replace(',', '.')));
                    command.Parameters.AddWithValue("@enota_teze_3", NullSafe(tripletInfo.C_weight_unit));
                    command.Parameters.AddWithValue("@povrsina_3", NullSafe(tripletInfo.C_surface_area.ToString().Replace(',', '.')));
                    command.Parameters.AddWithValue("@enota_povrsine_3", NullSafe(tripletInfo.C_surface_area_unit));


                    // Process settings map one to one from Triplet fields to columns whose names
                    // differ from the field names, for example _K_010_128300_DEBELINA goes to the
                    // program column and _K_064_128300_TEMPERATURA goes to susenje.
                    command.Parameters.AddWithValue("@ktl_lakiranje", NullSafe(tripletInfo._K_001_128300_LAKIRANJE));
                    command.Parameters.AddWithValue("@program", NullSafe(tripletInfo._K_010_128300_DEBELINA));
                    command.Parameters.AddWithValue("@jedkanje", NullSafe(tripletInfo._K_037_128300_JEDKANJE));
                    command.Parameters.AddWithValue("@razmascevanje_1", NullSafe(tripletInfo._K_046_128300_RAZMASCEVANJE1));
                    command.Parameters.AddWithValue("@razmascevanje_2", NullSafe(tripletInfo._K_055_128300_RAZMASCEVANJE2));
                    command.Parameters.AddWithValue("@ultrazvok_2", NullSafe(tripletInfo._K_073_128300_ULTRAZVOK2));
                    command.Parameters.AddWithValue("@ultrazvok_3", NullSafe(tripletInfo._K_082_128300_ULTRAZVOK3));
                    command.Parameters.AddWithValue("@ultrazvok_9", NullSafe(tripletInfo._K_091_128300_ULTRAZVOK9));
                    command.Parameters.AddWithValue("@izpihovanje", NullSafe(tripletInfo._K_100_128300_IZPIHOVANJE));
                    command.Parameters.AddWithValue("@ktl_sobe", NullSafe(tripletInfo._K_109_128300_SOBE));
                    command.Parameters.AddWithValue("@ktl_pocasen_spust", NullSafe(tripletInfo._K_118_128300_SPUSCANJE));
                    command.Parameters.AddWithValue("@cas_odcejanja", NullSafe(tripletInfo._K_127_128300_ODCEJANJE));
                    command.Parameters.AddWithValue("@hitrost_horiz_pomika", NullSafe(tripletInfo._K_136_128300_UPOCASNITEV));
                    command.Parameters.AddWithValue("@ktl_oscilacija", NullSafe(tripletInfo._K_145_128300_OSCILACIJA));
                    command.Parameters.AddWithValue("@susenje_bypass", NullSafe(tripletInfo._K_154_128300_SUSENJE));
                    command.Parameters.AddWithValue("@susenje", NullSafe(tripletInfo._K_064_128300_TEMPERATURA));
                    // A null unit skips Trim and is stored as SQL NULL through NullSafe.
                    command.Parameters.AddWithValue("@enota_susenja", NullSafe(tripletInfo.oven_temperature_unit?.Trim()));
                    // Passed without NullSafe because an int is never null.
                    command.Parameters.AddWithValue("@rfid_reader_nr", runInProduction ? rfid_reader_nr : 10);

                    // Built before execution so that, if ExecuteNonQuery throws, the catch block
                    // can log the statement with its values. The parameter order matters here:
                    // @susenje_bypass is added before @susenje, so its placeholder is already
                    // replaced when the shorter name is substituted.
                    complete_sql = CompileSql(command);

                    // The returned row count is not checked; only an exception counts as failure.
                    command.ExecuteNonQuery();
                    connection.Close();
               }

            }
            catch (Exception ex)
            {
                // The error is logged at Error level with the message, the stack trace and the
                // compiled SQL, which may still be empty.
                success = false;
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), string.Format("ERROR:{0} STACK TRACE:{1} SQL THAT CAUSED ERROR:{2}", ex.Message, ex.StackTrace, complete_sql), CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
            }

            return success;
        }


        /// <summary>
        /// Returns the topNRows rows with the highest ID as a JSON array of row objects, or an
        /// error text if anything fails, so callers must tell the two apart by content.
        /// </summary>
        public static string GetLatestPostGreSQLInserts(string miroNorConnectionString, int topNRows)
        {
            var resalt = "";
            try
            {
                using (var connection = new PgSqlConnection(miroNorConnectionString))
                using (var command = new PgSqlCommand("", connection))
                {
                    connection.Open();

                    // topNRows is an int and is placed into the text directly rather than bound as
                    // a parameter.
                    command.CommandText = string.Format("SELECT  * FROM products_brezina ORDER BY ID DESC LIMIT {0}", topNRows);

                    using (PgSqlDataReader reader = command.ExecuteReader())
                    {
                        DataTable dataTable = new DataTable();
                        // DataTable.Load reads the whole result set, so the reader can be disposed
                        // before serialization. Newtonsoft writes a DataTable as an array with one
                        // object per row, keyed by column name.
                        dataTable.Load(reader); // Load data into DataTable
                                                // Convert DataTable to JSON

                        resalt = JsonConvert.SerializeObject(dataTable, Formatting.None);
                    }

                    connection.Close();

                    // This return runs after Close, and the using blocks then dispose the command
                    // and the connection.
                    return resalt;
                }
            }
            catch (Exception ex)
            {
                // Error result uses the same "ERROR:… STACK TRACE:…" shape as the insert log, but
                // without SQL.
                resalt = string.Format("ERROR:{0} STACK TRACE:{1}", ex.Message, ex.StackTrace);
            }

            return resalt;
        }

        /// <summary>
        /// Produces a readable form of the command by substituting every parameter name in the text
        /// with a literal value. The result is meant for logging and is not executed.
        /// </summary>
        public static string CompileSql(PgSqlCommand command)
        {
            var sqlCommand = command.CommandText;
            var builder = new StringBuilder(sqlCommand);

            // Parameters are processed in the order they were added. StringBuilder.Replace changes
            // every occurrence, including a name that appears as the start of a longer name, so a
            // longer name must be added before any shorter name that is its prefix.
            foreach(PgSqlParameter parameter in command.Parameters)
            {
                var valueSql = GetParameterValueSql(parameter);
                builder.Replace(parameter.ParameterName, valueSql);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Formats one parameter value as SQL literal text for CompileSql.
        /// </summary>
        private static string GetParameterValueSql(PgSqlParameter parameter)
        {
            // Only a true null gives NULL. A DBNull.Value set by NullSafe is not null and goes on
            // to the branches below.
            if (parameter.Value == null)
            {
                return "NULL";
            }
            else if (parameter.DbType == DbType.String || parameter.DbType == DbType.DateTime)
            {
                // String and DateTime values are put in single quotes as they are, so a value
                // holding a quote comes out unescaped in the logged text, for example O'Brien
                // becomes 'O'Brien'.
                return string.Format("'{0}'", parameter.Value);
            }
            else
            {
                // Other types use their own ToString, which follows the current culture for
                // numbers.
                return parameter.Value.ToString();
            }
        }
    }
}
