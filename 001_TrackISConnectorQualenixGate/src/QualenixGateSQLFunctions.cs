/*
 * Stores HUs and their item EPCs in two tables, a header table and a contents table keyed by the
 * header id, and reads them back. The insert writes the header first so its generated id can key
 * each contents row. The list lookup goes the other way, finding HUs from tag EPCs and then
 * loading each HU's full item list. The single lookup fetches the newest HU header matching a
 * pattern, together with its items. Only the insert catches errors; the read methods let SQL
 * exceptions reach the caller.
 */
using System.Data.SqlClient;
using TrackIS.SharedMethods;

namespace TrackIS.Connector.Qualenix.Gate
{
    public class QualenixGateSQLFunctions
    {
        /// <summary>
        /// ADO.NET treats a parameter whose value is null as not supplied, so null is sent as
        /// DBNull.Value to store or compare a SQL NULL.
        /// </summary>
        private static object NullSafe(object variable)
        {
            return variable is null ? DBNull.Value : variable;
        }

        /// <summary>
        /// Returns -1 if the header insert fails. If a later item insert throws, or Items is null,
        /// the header row stays and its id is still returned, because the exception is only logged
        /// at Information level.
        /// </summary>
        public static int InsertQUALENIXGateHUData(QualenixGateHU qualenixGateHU, string trackISSQLConnectionString)
        {
            int hu_id = -1;
            try
            {
                using (SqlConnection conn = new SqlConnection(trackISSQLConnectionString))
                {
                    using (SqlCommand cmd = new SqlCommand("", conn))
                    {
                        conn.Open();

                        // OUTPUT INSERTED.id returns the new identity as a scalar, which is why
                        // ExecuteScalar can be cast straight to int.
                        cmd.CommandText = @"INSERT INTO QUALENIX_gate_hu (hu) OUTPUT INSERTED.id VALUES (@hu)";
                        cmd.Parameters.AddWithValue("@hu", NullSafe(qualenixGateHU.HU));
                        hu_id = (int)cmd.ExecuteScalar();

                        cmd.CommandText = @"INSERT INTO QUALENIX_gate_hu_contents (id_hu, item) VALUES (@huid, @item)";
                        foreach (var item in qualenixGateHU.Items)
                        {
                            // The command is reused, so earlier parameters must be cleared;
                            // otherwise AddWithValue would add a second parameter with the same
                            // name.
                            cmd.Parameters.Clear();

                            cmd.Parameters.AddWithValue("@huid", NullSafe(hu_id));
                            cmd.Parameters.AddWithValue("@item", NullSafe(item));
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Error when inserting  HU: Exception: {ex.Message}", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Information, null);
            }
            return hu_id;
        }

        /// <summary>
        /// Runs one query per tag, then one per distinct HU. An empty tag list gives an empty
        /// result. The HUs come back in the order their first matching tag appeared.
        /// </summary>
        public static List<QualenixGateHU> GetQUALENIXGateHUDataList(List<TAGAnalyseResult> tags, string trackISSQLConnectionString)
        {

            List<(int id_hu, string hu)> HUIdList = new List<(int, string)>();
            List<QualenixGateHU> result = new List<QualenixGateHU>();
            List<string> singleTagList = new List<string>();

            using (SqlConnection conn = new SqlConnection(trackISSQLConnectionString))
            {
                using (SqlCommand cmd = new SqlCommand("", conn))
                {
                    conn.Open();

                    foreach (var tag in tags)
                    {
                        bool isTagOnHu = false;
                        // The LEFT JOIN keeps content rows whose header is missing; hu is then
                        // DBNull, which ToString turns into an empty string.
                        cmd.CommandText = @"
                        SELECT id_hu, hu 
                        FROM QUALENIX_gate_hu_contents 
                        LEFT JOIN QUALENIX_gate_hu 
                            ON QUALENIX_gate_hu.id = QUALENIX_gate_hu_contents.id_hu
                        WHERE item = @tag
                    ";
                        cmd.Parameters.Clear();
                        cmd.Parameters.AddWithValue("@tag", NullSafe(tag.TagEPC));
                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                var id_hu = (int)reader["id_hu"];
                                var hu = reader["hu"].ToString();
                                hu = hu is null ? "" : hu;
                                // One HU can contain several read tags, so ids are deduplicated.
                                // That way each HU is loaded only once.
                                if (!HUIdList.Exists(x => x.id_hu == id_hu))
                                { HUIdList.Add((id_hu, hu)); }
                                isTagOnHu = true;
                            }
                        }
                        
                        if (!isTagOnHu) singleTagList.Add(tag.TagEPC);
                    }

                    if (HUIdList.Count > 0)
                    {
                        // Each HU's full contents are loaded, not only the tags that were read, so
                        // the check can tell which expected items were missed.
                        foreach (var (id_hu, hu) in HUIdList)
                        {
                            QualenixGateHU oghu = new QualenixGateHU();
                            oghu.HU = hu;
                            oghu.Items = new List<string>();

                            cmd.CommandText = @"SELECT item FROM QUALENIX_gate_hu_contents WHERE id_hu = @id_hu";
                            cmd.Parameters.Clear();
                            cmd.Parameters.AddWithValue("@id_hu", NullSafe(id_hu));
                            using (SqlDataReader reader = cmd.ExecuteReader())
                            {
                                while (reader.Read()) { oghu.Items.Add(reader["item"].ToString()); }
                            }

                            result.Add(oghu);
                        }

                    }

                    conn.Close();
                }
            }
            return result;
        }


        /// <summary>
        /// LIKE treats % and _ in the argument as wildcards. Exact text matches only when the
        /// argument contains neither.
        /// </summary>
        public static QualenixGateHUInternal GetQUALENIXGateHUData(string hu, string trackISSQLConnectionString)
        {
            QualenixGateHUInternal result = new QualenixGateHUInternal();

            using (SqlConnection conn = new SqlConnection(trackISSQLConnectionString))
            {
                using (SqlCommand cmd = new SqlCommand("", conn))
                {
                    conn.Open();

                    cmd.CommandText = @"
                    SELECT TOP 1 id, hu, insert_datetime
                    FROM QUALENIX_gate_hu
                    WHERE hu LIKE @hu 
                    ORDER BY insert_datetime DESC
                ";
                    cmd.Parameters.AddWithValue("@hu", NullSafe(hu));
                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        // When nothing matches, the caller gets an object with ID 0, HU null,
                        // default InsertDateTime and an empty item list, not null.
                        if (!reader.Read())
                        {
                            result.Items = new List<string>();
                            return result;
                        }
                        result.ID = (int)reader["id"];
                        result.HU = reader["hu"].ToString();
                        result.InsertDateTime = (DateTime)reader["insert_datetime"];
                    }

                    // The header reader is disposed by this point, so the same connection and
                    // command can run the second query.
                    cmd.CommandText = @"SELECT item FROM QUALENIX_gate_hu_contents WHERE id_hu = @id_hu";
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@id_hu", NullSafe(result.ID));
                    result.Items = new List<string>();
                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read()) { result.Items.Add(reader["item"].ToString()); }
                    }

                    return result;
                }
            }
        }

   

        
    }
}
