/*
 * Reads and writes the SAP booking request table that PralnaLinija uses to skip roofs already
 * requested within the last hour. Each method opens its own connection and selects the _P table
 * when runInProduction is true, otherwise the _Q table. Failures are logged rather than rethrown,
 * so callers receive false or a possibly partial list instead of an exception.
 */
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using TrackIS.SharedMethods;

namespace TrackIS.Connector.BRISALIO.PralnaLinija.Torronix
{
    internal class PralnaLinijaSQLFunctions
    {
        /// <summary>
        /// Returns true only when ExecuteNonQuery completes. On any failure the error is logged and
        /// ok is returned, which still holds its initial false.
        /// </summary>
        internal static bool InsertSAPBookingRequest(string roof, string trackISSQLConnectionString, string SAPProcess, string SAPLocation, string SAPSubProcess, int idReadPoint, bool runInProduction)
        {
            bool ok = false;

            try
            {
                using (SqlConnection conn = new SqlConnection(trackISSQLConnectionString))
                {
                    using (SqlCommand command = new SqlCommand("", conn))
                    {
                        conn.Open();

                        // Only the table name is concatenated into the SQL, and it is chosen from
                        // two fixed literals. All values go through parameters.
                        command.CommandText = @"INSERT INTO " + (runInProduction ? "SAPBookingRequest_P" : "SAPBookingRequest_Q") + @"
                        (
                            roof,
                            process,
                            sub_process,
                            microlocationTo,
                            microlocationFrom,
                            retryCount,
                            success,
                            id_read_point
                        )
                        VALUES
                        (
							@roof,
                            @process,
                            @sub_process,
                            @microlocationTo,
                            @microlocationFrom,
                            @retryCount,
                            @success,
                            @id_read_point
                        )";

                        try
                        {
                            command.Parameters.Clear();

                            command.Parameters.AddWithValue("@roof", roof);
                            command.Parameters.AddWithValue("@process", SAPProcess);
                            command.Parameters.AddWithValue("@sub_process", SAPSubProcess);
                            command.Parameters.AddWithValue("@microlocationTo", SAPLocation);
                            // A new request starts with an empty microlocationFrom, retryCount 0
                            // and success 0.
                            command.Parameters.AddWithValue("@microlocationFrom", "");
                            command.Parameters.AddWithValue("@retryCount", 0);
                            command.Parameters.AddWithValue("@success", 0);
                            command.Parameters.AddWithValue("@id_read_point", idReadPoint);

                            command.ExecuteNonQuery();
                            return true;
                        }
                        catch (Exception e)
                        {
                            // Rewraps the error with the target table name. The outer catch logs
                            // it, and the method returns false.
                            throw new Exception($"Failed to insert into {(runInProduction ? "SAPBookingRequest_P" : "SAPBookingRequest_Q")} ERROR: {e.Message} Stack trace: {e.StackTrace}");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:{ex.Message} STACK TRACE:{ex.StackTrace}", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
            }

            return ok;
        }

        /// <summary>
        /// Returns the roof value of every request inserted in the last hour, including duplicates.
        /// On failure it logs the error and returns the rows read before the error, possibly none.
        /// </summary>
        internal static List<string> GetRecentRoofs(string trackISSQLConnectionString, bool runInProduction)
        {
            var recentRoofs = new List<string>();
            try
            {
                using (SqlConnection conn = new SqlConnection(trackISSQLConnectionString))
                {
                    using (SqlCommand command = new SqlCommand("", conn))
                    {
                        conn.Open();
                        // SQL lookup -> 'roofs' inserted within the last hour
                        command.CommandText = $@"SELECT roof FROM " + (runInProduction ? "SAPBookingRequest_P" : "SAPBookingRequest_Q") + $@"
                                           WHERE insertDateTime > DATEADD(HOUR, -1, GETDATE())";

                        // The one-hour cutoff is computed by the database server's GETDATE, not
                        // the caller's clock.
                        using (SqlDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // A NULL roof becomes an empty string, because DBNull.ToString
                                // returns string.Empty.
                                string roof = reader["roof"].ToString();

                                recentRoofs.Add(roof);
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:{ex.Message} STACK TRACE:{ex.StackTrace}", CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
            }

            return recentRoofs;
        }
    }
}
