/*
 * Writes rows to, and reads rows from, the PostgreSQL table products_brezina through Npgsql.
 * InsertTripletToMiroNor maps one Triplet's three item slots and its process settings onto a
 * parameterized INSERT. CompileSql and GetParameterValueSql turn that same command into literal
 * SQL text, and that text is used only in the error log. The connection test, latest-rows query
 * and test insert report failures as returned strings instead of throwing; the insert returns a
 * bool and logs instead. Each method opens and disposes its own connection from the string it is
 * given, and no state is shared between calls.
 */
using Npgsql;
using System;
using System.Data;
using System.Text;
using TrackIS.Connector.BRISALIO.KTL.Alnoro.Domain;
using TrackIS.SharedMethods;
using static TrackIS.SharedMethods.SharedFunctions;
using Newtonsoft.Json;

namespace TrackIS.Connector.BRISALIO.KTL.Alnoro
{
    public  class KTLPostGreSQLFunctions
    {
        /// <summary>
        /// Turns a C# null into DBNull.Value, the ADO.NET marker for a database NULL. Unset
        /// nullable Triplet fields are therefore stored as NULL columns.
        /// </summary>
        private static object NullSafe(object? variable)
        {
            return variable ?? DBNull.Value;
        }

        /// <summary>
        /// Checks only that a connection can be opened with the given string; no query is run.
        /// Every exception is caught, so the caller always gets a string back: either the fixed
        /// success text, or the failure text followed by the exception message.
        /// </summary>
        public static string TestPostGreSQLConnection(string miroNorDBConnectionString)
        {
            try
            {


                string connectionString = miroNorDBConnectionString;
                using (var connection = new NpgsqlConnection(connectionString))
                using (var cmd = new NpgsqlCommand())
                {
                    cmd.Connection = connection;

                    // The connection is closed right after it opens, because a successful Open is
                    // the whole test.
                    connection.Open();
                    connection.Close();

                    return "Povezava uspešna";
                }
            }
            catch (Exception ex)
            {
                return "Povezava ni uspela: " + ex.Message;
            }
        }

        /// <summary>
        /// Inserts one row per Triplet and returns true on success. On any exception it returns
        /// false after logging; nothing is rethrown. Slot A fills the _1 columns, B the _2 columns
        /// and C the _3 columns, followed by the process settings and four fixed values.
        /// </summary>
        internal static bool InsertTripletToMiroNor(Triplet tripletInfo, int rfid_reader_nr, string miroNorDBConnectionString, bool runInProduction)
        {
            bool flag = true;
            // Stays empty unless CompileSql has run. If Open or parameter setup fails, the log
            // shows an empty SQL text.
            string text = "";
            try
            {
                using (NpgsqlConnection npgsqlConnection = new NpgsqlConnection(miroNorDBConnectionString))
                {
                    using (NpgsqlCommand npgsqlCommand = new NpgsqlCommand("", npgsqlConnection))
                    {
                        npgsqlConnection.Open();
                        // The @name placeholders are bound by the AddWithValue calls below. Every
                        // placeholder needs a matching parameter, or the command fails when it
                        // runs.
                        npgsqlCommand.CommandText = @"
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
                        robot,
                        rfid_reader_nr,
                        tip_roofa                    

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
                        @robot,
                        @rfid_reader_nr,
                        @tip_roofa                    
                    )";

                        npgsqlCommand.Parameters.AddWithValue("@sap_id_1", NullSafe(tripletInfo.A_sap_id));
                        npgsqlCommand.Parameters.AddWithValue("@koda_1", NullSafe(tripletInfo.A_roof));
                        npgsqlCommand.Parameters.AddWithValue("@material_1", NullSafe(tripletInfo.A_matNr));
                        npgsqlCommand.Parameters.AddWithValue("@kolicina_1", NullSafe(tripletInfo.A_weight));
                        npgsqlCommand.Parameters.AddWithValue("@enota_teze_1", NullSafe(tripletInfo.A_weight_unit));
                        npgsqlCommand.Parameters.AddWithValue("@povrsina_1", NullSafe(tripletInfo.A_surface_area));
                        npgsqlCommand.Parameters.AddWithValue("@enota_povrsine_1", NullSafe(tripletInfo.A_surface_area_unit));

                        npgsqlCommand.Parameters.AddWithValue("@sap_id_2", NullSafe(tripletInfo.B_sap_id));
                        npgsqlCommand.Parameters.AddWithValue("@koda_2", NullSafe(tripletInfo.B_roof));
                        npgsqlCommand.Parameters.AddWithValue("@material_2", NullSafe(tripletInfo.B_matNr));
                        npgsqlCommand.Parameters.AddWithValue("@kolicina_2", NullSafe(tripletInfo.B_weight));
                        npgsqlCommand.Parameters.AddWithValue("@enota_teze_2", NullSafe(tripletInfo.B_weight_unit));
                        npgsqlCommand.Parameters.AddWithValue("@povrsina_2", NullSafe(tripletInfo.B_surface_area));
                        npgsqlCommand.Parameters.AddWithValue("@enota_povrsine_2", NullSafe(tripletInfo.B_surface_area_unit));

                        npgsqlCommand.Parameters.AddWithValue("@sap_id_3", NullSafe(tripletInfo.C_sap_id));
                        npgsqlCommand.Parameters.AddWithValue("@koda_3", NullSafe(tripletInfo.C_roof));
                        npgsqlCommand.Parameters.AddWithValue("@material_3", NullSafe(tripletInfo.C_matNr));
                        npgsqlCommand.Parameters.AddWithValue("@kolicina_3", NullSafe(tripletInfo.C_weight));
                        npgsqlCommand.Parameters.AddWithValue("@enota_teze_3", NullSafe(tripletInfo.C_weight_unit));
                        npgsqlCommand.Parameters.AddWithValue("@povrsina_3", NullSafe(tripletInfo.C_surface_area));
                        npgsqlCommand.Parameters.AddWithValue("@enota_povrsine_3", NullSafe(tripletInfo.C_surface_area_unit));

                        // Settings map by position, not by similar names. For example,
                        // _K_010_128300_DEBELINA goes to program, _K_136 goes to
                        // hitrost_horiz_pomika, _K_154 goes to susenje_bypass and _K_064 goes to
                        // susenje.
                        npgsqlCommand.Parameters.AddWithValue("@ktl_lakiranje", NullSafe(tripletInfo._K_001_128300_LAKIRANJE));
                        npgsqlCommand.Parameters.AddWithValue("@program", NullSafe(tripletInfo._K_010_128300_DEBELINA));
                        npgsqlCommand.Parameters.AddWithValue("@jedkanje", NullSafe(tripletInfo._K_037_128300_JEDKANJE));
                        npgsqlCommand.Parameters.AddWithValue("@razmascevanje_1", NullSafe(tripletInfo._K_046_128300_RAZMASCEVANJE1));
                        npgsqlCommand.Parameters.AddWithValue("@razmascevanje_2", NullSafe(tripletInfo._K_055_128300_RAZMASCEVANJE2));
                        npgsqlCommand.Parameters.AddWithValue("@ultrazvok_2", NullSafe(tripletInfo._K_073_128300_ULTRAZVOK2));
                        npgsqlCommand.Parameters.AddWithValue("@ultrazvok_3", NullSafe(tripletInfo._K_082_128300_ULTRAZVOK3));
                        npgsqlCommand.Parameters.AddWithValue("@ultrazvok_9", NullSafe(tripletInfo._K_091_128300_ULTRAZVOK9));
                        npgsqlCommand.Parameters.AddWithValue("@izpihovanje", NullSafe(tripletInfo._K_100_128300_IZPIHOVANJE));
                        npgsqlCommand.Parameters.AddWithValue("@ktl_sobe", NullSafe(tripletInfo._K_109_128300_SOBE));
                        npgsqlCommand.Parameters.AddWithValue("@ktl_pocasen_spust", NullSafe(tripletInfo._K_118_128300_SPUSCANJE));
                        npgsqlCommand.Parameters.AddWithValue("@cas_odcejanja", NullSafe(tripletInfo._K_127_128300_ODCEJANJE));
                        npgsqlCommand.Parameters.AddWithValue("@hitrost_horiz_pomika", NullSafe(tripletInfo._K_136_128300_UPOCASNITEV));
                        npgsqlCommand.Parameters.AddWithValue("@ktl_oscilacija", NullSafe(tripletInfo._K_145_128300_OSCILACIJA));
                        // @susenje_bypass must be added before @susenje. CompileSql replaces names
                        // in the order they were added, and the shorter name is a prefix of the
                        // longer one. Swapping these two lines would leave the rendered text as
                        // "<susenje value>_bypass".
                        npgsqlCommand.Parameters.AddWithValue("@susenje_bypass", NullSafe(tripletInfo._K_154_128300_SUSENJE));
                        npgsqlCommand.Parameters.AddWithValue("@susenje", NullSafe(tripletInfo._K_064_128300_TEMPERATURA));
                        // These four values are constant for every row: unit "C", robot true,
                        // reader number as chosen below, and tip_roofa 1.
                        npgsqlCommand.Parameters.AddWithValue("@enota_susenja", "C");
                        npgsqlCommand.Parameters.AddWithValue("@robot", true);
                        // Outside production, every row gets reader number 10, whatever the caller
                        // passed. For example, a call with rfid_reader_nr 3 and runInProduction
                        // false stores 10.
                        npgsqlCommand.Parameters.AddWithValue("@rfid_reader_nr", runInProduction ? rfid_reader_nr : 10);
                        npgsqlCommand.Parameters.AddWithValue("@tip_roofa", 1);
                        // The SQL text is rendered before execution, so that a failing
                        // ExecuteNonQuery is logged together with the statement it tried.
                        text = CompileSql(npgsqlCommand);
                        npgsqlCommand.ExecuteNonQuery();
                        npgsqlConnection.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                flag = false;
                // The log line carries the method name, exception message, stack trace and
                // rendered SQL at Error level. The method then falls through and returns false.
                LogEvent(GetCurrentMethod(), $"ERROR:{ex.Message} STACK TRACE:{ex.StackTrace} SQL THAT CAUSED ERROR:{text}", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
            }

            return flag;
        }

      /// <summary>
      /// Returns the newest topNRows rows, ordered by ID descending, as one JSON string. On failure
      /// it returns text starting with "ERROR:", so callers must check that prefix to tell the two
      /// apart.
      /// </summary>
      public static string GetLatestPostGreSQLInserts(string miroNorConnectionString, int topNRows)
        {
            string res = "";
            try
            {
                string connectionString = miroNorConnectionString;
                using (var connection = new NpgsqlConnection(connectionString))
                using (var cmd = new NpgsqlCommand())
                {
                    cmd.Connection = connection;

                    connection.Open();

                    // Build the SQL query to get the latest topNRows rows in descending order
                    string sqlQuery = $"SELECT  * FROM products_brezina ORDER BY ID DESC LIMIT {topNRows}";

                    // topNRows is an int, so only digits and an optional minus sign reach the SQL
                    // text. PostgreSQL rejects a negative LIMIT, and that error comes back through
                    // the ERROR: string.
                    cmd.CommandText = sqlQuery;

                    using (var reader = cmd.ExecuteReader())
                    {
                        var dataTable = new DataTable();
                        // The reader's rows are buffered into a DataTable. Newtonsoft.Json then
                        // serializes it as an array with one object per row, keyed by column name;
                        // an empty result gives "[]".
                        dataTable.Load(reader);
                        res = JsonConvert.SerializeObject(dataTable, Formatting.None);
       
                    }

                    connection.Close();
                 
                    return res;
                }

            }
            catch (Exception ex)
            {
                // Message and stack trace are returned instead of logged, which is unlike
                // InsertTripletToMiroNor.
                res = $"ERROR:{ex.Message} STACK TRACE:{ex.StackTrace}";
            }
            return res;
        }


        /// <summary>
        /// Inserts one fixed sample row and returns the insert result as "True" or "False". Slots
        /// A, B and C get the values 100, 200 and 300 in their id and material fields, so each slot
        /// can be told apart in the table.
        /// </summary>
        public static string InsertTestRecordToPostGreSQL(string miroNorConnectionString)
        {

            Triplet triplet = new Triplet();

            triplet.A_sap_id = 100;
            triplet.A_roof = 20100;
            triplet.A_matNr = 100;
            triplet.A_weight = 100.123M;
            triplet.A_weight_unit = "KG";
            triplet.A_surface_area = 100.321M;
            triplet.A_surface_area_unit = "C";

            triplet.B_sap_id = 200;
            triplet.B_roof = 20200;
            triplet.B_matNr = 200;
            triplet.B_weight = 200.123M;
            triplet.B_weight_unit = "KG";
            triplet.B_surface_area = 200.321M;
            triplet.B_surface_area_unit = "C";

            triplet.C_sap_id = 300;
            triplet.C_roof = 20300;
            triplet.C_matNr = 300;
            triplet.C_weight = 300.123M;
            triplet.C_weight_unit = "KG";
            triplet.C_surface_area = 300.321M;
            triplet.C_surface_area_unit = "C";

            triplet._K_001_128300_LAKIRANJE = true;
            triplet._K_010_128300_DEBELINA = 3;
            triplet._K_037_128300_JEDKANJE = true;
            triplet._K_046_128300_RAZMASCEVANJE1 = false;
            triplet._K_055_128300_RAZMASCEVANJE2 = true;
            triplet._K_073_128300_ULTRAZVOK2 = false;
            triplet._K_082_128300_ULTRAZVOK3 = true;
            triplet._K_091_128300_ULTRAZVOK9 = false;
            triplet._K_100_128300_IZPIHOVANJE = true;
            triplet._K_109_128300_SOBE = false;
            triplet._K_118_128300_SPUSCANJE = true;
            triplet._K_127_128300_ODCEJANJE = false;
            triplet._K_136_128300_UPOCASNITEV = true;
            triplet._K_145_128300_OSCILACIJA = false;
            triplet._K_154_128300_SUSENJE = true;
            triplet._K_064_128300_TEMPERATURA = 230;

            // runInProduction is false, so the row's rfid_reader_nr is 10 regardless of
            // locationBeforeOven.
            return InsertTripletToMiroNor(triplet, MiroNorConstants.locationBeforeOven, miroNorConnectionString, false).ToString();
        }

        /// <summary>
        /// Produces readable SQL by textual substitution, for logging only; the database receives
        /// the parameterized command, not this string.
        /// </summary>
        public static string CompileSql(NpgsqlCommand command)
        {

            // Replace parameters in the query with their values
            string commandText = command.CommandText;
            StringBuilder resultQueryBuilder = new StringBuilder(commandText);


            foreach (NpgsqlParameter parameter in command.Parameters)
            {
                string parameterValue = GetParameterValueSql(parameter);
                // StringBuilder.Replace changes every occurrence, including inside longer names
                // that start with this one. This is why the order in which parameters are added
                // matters.
                resultQueryBuilder.Replace(parameter.ParameterName, parameterValue);
            }

            return resultQueryBuilder.ToString();
        }


        /// <summary>
        /// AddWithValue infers DbType from the value's runtime type, which decides whether the
        /// value gets quoted.
        /// </summary>
        static string GetParameterValueSql(NpgsqlParameter parameter)
        {
            if (parameter.Value == null)
            {
                return "NULL";
            }
            else if (parameter.DbType == DbType.String || parameter.DbType == DbType.DateTime)
            {
                // Strings and DateTimes are wrapped in single quotes as-is. For example, "KG"
                // renders as 'KG'.
                return $"'{parameter.Value}'";
            }
            else
            {
                // Numbers and booleans use ToString in the current culture. For example, 100.123M
                // renders as 100.123 and true renders as True.
                return parameter.Value.ToString();
            }
        }


    }
}
