/*
 * Stores and tracks SAP booking requests in a SQL Server table, and looks up bin and work-centre
 * data by bin barcode. Each method opens its own connection from the given connection string, so
 * no connection or state is shared between calls. The runInProduction flag picks the table:
 * SAPBookingRequest_P when true, SAPBookingRequest_Q when false. Requests are inserted with
 * retryCount 0 and success 0. They appear in the unprocessed list until
 * UpdateSAPBookingRequestStatus marks them successful or their retryCount reaches 3, after which
 * they show up only in the failed history. Every method catches its own exceptions, logs them and
 * returns a default value instead of throwing.
 */
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;

using TrackIS.SharedMethods;
using TrackIS.Connector.Jalrofen.BRISALIO.Net;
using System.Data.Common;

namespace TrackIS.Connector.BRISALIO.Pralnica.In.Prese.Net
{
    /// <summary>
    /// Static helpers only; each call is self-contained, so callers may use them in any order as
    /// long as both sides pass the same runInProduction value for the same request.
    /// </summary>
    public class PralnicaInPreseSQLFunctions
    {
        /// <summary>
        /// Insert new SAP booking request
        /// </summary>
        internal static int InsertSAPBookingRequest(string roof, string trackISSQLConnectionString, string SAPProcess, string SAPLocation, string SAPSubProcess, int idReadPoint, decimal? amount, string ident, string workcenter, string humnumberin, bool runInProduction, int? dependentId = null)
        {
            // Stays -1 when the insert fails or the OUTPUT clause yields no value, so callers can
            // tell that no row was created.
            int retVal = -1;
            try
            {
                // The connection and command are disposed when the using blocks end, even on the
                // rethrow inside, so no open connection outlives the call.
                using (SqlConnection connection = new SqlConnection(trackISSQLConnectionString))
                {
                    using (SqlCommand cmd = new SqlCommand("", connection))
                    {
                        connection.Open();
                        // The table name is joined into the text rather than passed as a parameter
                        // because SQL identifiers cannot be parameters; it is always one of two
                        // string literals. OUTPUT INSERTED.id makes ExecuteScalar return the new
                        // row's id in the same round trip.
                        cmd.CommandText = @"
                        INSERT INTO " + (runInProduction ? "SAPBookingRequest_P" : "SAPBookingRequest_Q") + @"
                        (
                            roof,
                            process,
                            sub_process,
                            microlocationTo,
                            microlocationFrom,
                            workcenter,
                            ident,                            
                            amount,
                            retryCount,
                            success,
                            id_read_point,
                            humnumberin,
                            dependentId
                        )
                        OUTPUT INSERTED.id
                        VALUES
                        (
                            @roof,
                            @process,
                            @sub_process,
                            @microlocationTo,
                            @microlocationFrom,
                            @workcenter,                            
                            @ident,
                            @amount,
                            @retryCount,
                            @success,
                            @id_read_point,
                            @humnumberin,
                            @dependentId
                        );";

                        try
                        {
                            cmd.Parameters.Clear();
                            cmd.Parameters.AddWithValue("@roof", roof);
                            cmd.Parameters.AddWithValue("@process", SAPProcess);
                            cmd.Parameters.AddWithValue("@sub_process", SAPSubProcess);
                            // The SAPLocation argument goes into microlocationTo, while
                            // microlocationFrom is always written as an empty string, not NULL.
                            cmd.Parameters.AddWithValue("@microlocationTo", SAPLocation);
                            cmd.Parameters.AddWithValue("@microlocationFrom", "");
                            // Both null and empty strings become NULL for workcenter and ident, so
                            // a later read can't tell which one the caller passed.
                            cmd.Parameters.AddWithValue("@workcenter", !string.IsNullOrEmpty(workcenter) ? (object)workcenter : DBNull.Value);
                            cmd.Parameters.AddWithValue("@ident", !string.IsNullOrEmpty(ident) ? (object)ident : DBNull.Value);
                            cmd.Parameters.AddWithValue("@amount", amount.HasValue ? (object)amount.Value : DBNull.Value);
                            // retryCount 0 and success 0 are what place the new row in the set
                            // read by getAllUnprocessedSAPRequests (success = 0 AND retryCount <
                            // 3).
                            cmd.Parameters.AddWithValue("@retryCount", 0);
                            cmd.Parameters.AddWithValue("@success", 0);
                            cmd.Parameters.AddWithValue("@id_read_point", idReadPoint);
                            // humnumberin is passed as given; a null value is stored as NULL.
                            cmd.Parameters.AddWithValue("@humnumberin", (object)humnumberin ?? DBNull.Value);
                            // dependentId is optional; without it the column is NULL.
                            cmd.Parameters.AddWithValue("@dependentId", dependentId.HasValue ? (object)dependentId.Value : DBNull.Value);

                            // ExecuteScalar returns the first column of the first row, which here
                            // is the single OUTPUT INSERTED.id value.
                            object result = cmd.ExecuteScalar();
                            if (result != null && result != DBNull.Value)
                            {
                                // An unboxing cast needs the boxed value to be exactly an int, so
                                // this only works when the id column comes back as a 32-bit
                                // integer.
                                retVal = (int)result;
                            }
                        }
                        catch (Exception e)
                        {
                            // The new exception adds the table name to the message. It is caught
                            // by the outer catch below, which logs it, so callers get -1 and no
                            // exception.
                            throw new System.Exception($"Failed to insert into {(runInProduction ? "SAPBookingRequest_P" : "SAPBookingRequest_Q")} " +
                               $"ERROR: {e.Message} Stack trace: {e.StackTrace}");
                        }
                    }
                }
                return retVal;
            }
            catch (Exception ex)
            {
                // Logs the failure at Error level with the calling method's name and the program
                // version.
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "ERROR:" + ex.Message + " STACK TRACE:" + ex.StackTrace,
                        CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
            }
            // Reached only through the catch, so retVal is still -1 here unless ExecuteScalar had
            // already set it.
            return retVal;
        }

        /// <summary>
        /// Returns pending requests: not yet successful and tried fewer than three times. A request
        /// whose retryCount is 2 is still returned; after one more failed update it is at 3 and
        /// drops out.
        /// </summary>
        internal static LinkedList<SAPBookingRequest> getAllUnprocessedSAPRequests(string trackISSQLConnectionString, bool runInProduction)
        {
            // Created before the try so an empty list comes back on error. If reading fails
            // partway, the rows read so far are kept.
            LinkedList<SAPBookingRequest> foundRequests = new LinkedList<SAPBookingRequest>();

            try
            {
                using (SqlConnection connection = new SqlConnection(trackISSQLConnectionString))
                {
                    using (SqlCommand cmd = new SqlCommand("", connection))
                    {
                        connection.Open();
                        string tableName = runInProduction ? "SAPBookingRequest_P" : "SAPBookingRequest_Q";
                        // ORDER BY ID ASC returns requests oldest first, in insertion order, so
                        // earlier bookings come before later ones.
                        cmd.CommandText = "SELECT id, roof, process, sub_process, microlocationTo, microlocationFrom, insertDateTime, retryCount, lastRetryDateTime, lastErrorMessage, success, amount, ident, workcenter, humnumberin, dependentId, processType FROM " + tableName + @"
                                             WHERE success  = 0 AND retryCount < 3
                                             ORDER BY ID ASC;";

                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // dependentId uses the nullable reader, so requests with no
                                // dependency keep a null instead of a number.
                                SAPBookingRequest oneRequest = new SAPBookingRequest
                                {
                                    id = DbCommHelper.GetIntFromReader(reader, "id"),
                                    roof = DbCommHelper.GetStringFromReader(reader, "roof"),
                                    process = DbCommHelper.GetStringFromReader(reader, "process"),
                                    sub_process = DbCommHelper.GetStringFromReader(reader, "sub_process"),
                                    microlocationTo = DbCommHelper.GetStringFromReader(reader, "microlocationTo"),
                                    microlocationFrom = DbCommHelper.GetStringFromReader(reader, "microlocationFrom"),
                                    ident = DbCommHelper.GetStringFromReader(reader, "ident"),
                                    workcenter = DbCommHelper.GetStringFromReader(reader, "workcenter"),
                                    processType = DbCommHelper.GetStringFromReader(reader, "processType"),
                                    humnumberin = DbCommHelper.GetStringFromReader(reader, "humnumberin"),
                                    amount = DbCommHelper.GetDecimalFromReader(reader, "amount"),
                                    insertDateTime = DbCommHelper.GetDateTimeFromReader(reader, "insertDateTime"),
                                    retryCount = DbCommHelper.GetIntFromReader(reader, "retryCount"),
                                    lastRetryDateTime = DbCommHelper.GetDateTimeFromReader(reader, "lastRetryDateTime"),
                                    lastErrorMessage = DbCommHelper.GetStringFromReader(reader, "lastErrorMessage"),
                                    success = DbCommHelper.GetBooleanFromReader(reader, "success"),
                                    dependentId = DbCommHelper.GetIntNullableFromReader(reader, "dependentId")
                                };

                                // AddLast keeps the list in the SQL order.
                                foundRequests.AddLast(oneRequest);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), "ERROR:" + ex.Message + " STACK TRACE:" + ex.StackTrace,
                        CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
            }

            return foundRequests;
        }
        /// <summary>
        /// Returns requests that have failed for good (success = 0 and retryCount &gt;= 3), newest
        /// first. Two marker rows with negative ids stand in for error and empty results, so
        /// callers must check the id before treating an entry as a real request.
        /// </summary>
        public static LinkedList<SAPBookingRequest> getFailedSAPRequestHistory(string trackISSQLConnectionString, bool runInProduction, int hoursBack = 0)
        {
            LinkedList<SAPBookingRequest> foundRequests = new LinkedList<SAPBookingRequest>();

            try
            {
                using (SqlConnection connection = new SqlConnection(trackISSQLConnectionString))
                {
                    using (SqlCommand cmd = new SqlCommand("", connection))
                    {
                        connection.Open();

                        // Build the WHERE clause dynamically
                        string whereClause = "success = 0 AND retryCount >= 3";

                        // Only a positive hoursBack limits the time window; 0 or a negative value
                        // returns the whole failed history.
                        if (hoursBack > 0)
                        {
                            // DATEADD uses the database server's clock. With hoursBack = 24 only
                            // rows inserted in the last 24 hours by that clock match.
                            whereClause += " AND insertDateTime >= DATEADD(HOUR, -@hoursBack, GETDATE())";
                        }

                        // This query doesn't select dependentId, so history entries keep that
                        // property at its default value.
                        cmd.CommandText = $@"
                        SELECT id, roof, process, sub_process, microlocationTo, microlocationFrom, 
                               insertDateTime, retryCount, lastRetryDateTime, lastErrorMessage, 
                               success, amount, ident, workcenter, processType, humnumberin
                        FROM {(runInProduction ? "SAPBookingRequest_P" : "SAPBookingRequest_Q")}
                        WHERE {whereClause}
                        ORDER BY ID DESC";

                        // Add the hours parameter if needed
                        if (hoursBack > 0)
                        {
                            // Added under the same condition as the clause text, so the @hoursBack
                            // placeholder and its value are always both present or both absent.
                            cmd.Parameters.AddWithValue("@hoursBack", hoursBack);
                        }

                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                SAPBookingRequest oneRequest = new SAPBookingRequest
                                {
                                    id = DbCommHelper.GetIntFromReader(reader, "id"),
                                    roof = DbCommHelper.GetStringFromReader(reader, "roof"),
                                    process = DbCommHelper.GetStringFromReader(reader, "process"),
                                    sub_process = DbCommHelper.GetStringFromReader(reader, "sub_process"),
                                    microlocationTo = DbCommHelper.GetStringFromReader(reader, "microlocationTo"),
                                    microlocationFrom = DbCommHelper.GetStringFromReader(reader, "microlocationFrom"),
                                    ident = DbCommHelper.GetStringFromReader(reader, "ident"),
                                    workcenter = DbCommHelper.GetStringFromReader(reader, "workcenter"),
                                    processType = DbCommHelper.GetStringFromReader(reader, "processType"),
                                    humnumberin = DbCommHelper.GetStringFromReader(reader, "humnumberin"),
                                    amount = DbCommHelper.GetDecimalFromReader(reader, "amount"),
                                    insertDateTime = DbCommHelper.GetDateTimeFromReader(reader, "insertDateTime"),
                                    retryCount = DbCommHelper.GetIntFromReader(reader, "retryCount"),
                                    lastRetryDateTime = DbCommHelper.GetDateTimeFromReader(reader, "lastRetryDateTime"),
                                    lastErrorMessage = DbCommHelper.GetStringFromReader(reader, "lastErrorMessage"),
                                    success = DbCommHelper.GetBooleanFromReader(reader, "success")
                                };

                                foundRequests.AddLast(oneRequest);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(),
                    $"ERROR:{ex.Message} STACK TRACE:{ex.StackTrace}",
                    CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);

                // Marker id -1 carries the error text for callers. It is appended after any rows
                // already read, so a partial list can end with this marker.
                foundRequests.AddLast(new SAPBookingRequest
                {
                    id = -1,
                    lastErrorMessage = ErrorMessages.ERROR_RETRIEVING_BOOKING_DATA
                });
            }

            // Because the -1 marker already makes the count nonzero, the -2 marker appears only
            // when the query ran and matched no rows.
            if (foundRequests.Count == 0)
            {
                foundRequests.AddLast(new SAPBookingRequest
                {
                    id = -2,
                    lastErrorMessage = ErrorMessages.NO_BOOKING_DATA_IN_LIMITED_HISTORY
                });
            }

            return foundRequests;
        }

        /// <summary>
        /// Records the result of one SAP booking attempt. EResultNum 0 means success and any other
        /// value means failure. Returns true once the UPDATE has run, even if it matched no row;
        /// returns false only if an exception was caught.
        /// </summary>
        internal static bool UpdateSAPBookingRequestStatus(SAPBookingRequest sAPBookingRequest, int EResultNum, string EResultStr, string trackISSQLConnectionString, bool runInProduction)
        {
            bool retVal = false;

            try
            {
                using (SqlConnection connection = new SqlConnection(trackISSQLConnectionString))
                {
                    using (SqlCommand cmd = new SqlCommand("", connection))
                    {
                        connection.Open();

                        // Success sets success = 1, which removes the row from both the
                        // unprocessed list and the failed history.
                        if (EResultNum == 0)
                        {
                            string currentMethodName = SharedFunctions.GetCurrentMethod();
                            // The log message is in the program's own language and includes the
                            // table and the request id.
                            SharedFunctions.LogEvent(currentMethodName,
                                $"SAP Knjižba uspela - update tabele {(runInProduction ? "SAPBookingRequest_P" : "SAPBookingRequest_Q")} s statusom 1 id {sAPBookingRequest.id} ",
                                CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Information);

                            cmd.CommandText = "UPDATE " + (runInProduction ? "SAPBookingRequest_P" : "SAPBookingRequest_Q") + " SET success = @success WHERE id = @id";
                            cmd.Parameters.Clear();
                            cmd.Parameters.AddWithValue("@success", 1);
                            cmd.Parameters.AddWithValue("@id", sAPBookingRequest.id);
                            cmd.ExecuteNonQuery();

                        }
                        else
                        {
                            string currentMethodName = SharedFunctions.GetCurrentMethod();
                            // Failures are logged at Information level with the error text and
                            // number; only exceptions are logged as Error.
                            SharedFunctions.LogEvent(currentMethodName,
                                $"SAP Knjižba NI uspela - update tabele {(runInProduction ? "SAPBookingRequest_P" : "SAPBookingRequest_Q")} s statusom 0 za id {sAPBookingRequest.id} (Napaka: {EResultStr} (Num: {EResultNum}))",
                                CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Information);

                            // success = 0 in the WHERE clause means an already-successful row is
                            // never counted as another retry. The retry count goes up by one on
                            // each failure, and lastRetryDateTime takes the server time.
                            cmd.CommandText = "UPDATE " + (runInProduction ? "SAPBookingRequest_P" : "SAPBookingRequest_Q") + " SET retryCount = retryCount+1, lastRetryDateTime = GetDate(), lastErrorMessage = @lastErrorMessage WHERE id = @id and success = @success";
                            cmd.Parameters.Clear();
                            // A null EResultStr is stored as NULL, replacing any earlier error
                            // message.
                            cmd.Parameters.AddWithValue("@lastErrorMessage", (object)EResultStr ?? DBNull.Value);
                            cmd.Parameters.AddWithValue("@id", sAPBookingRequest.id);
                            cmd.Parameters.AddWithValue("@success", 0);
                            cmd.ExecuteNonQuery();
                        }
                        retVal = true;
                    }
                }
            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"ERROR:{ex.Message} STACK TRACE:{ex.StackTrace}",
                    CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
            }

            return retVal;
        }

        /// <summary>
        /// Returns the bin number for a barcode, or null when no row matches, the value is NULL, it
        /// does not parse as an int, or an error occurs.
        /// </summary>
        internal static int? getBinForBarcode(string binBarcode, string connectionString)
        {
            int? retVal = null;
            try
            {
                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    using (SqlCommand cmd = new SqlCommand("", connection))
                    {
                        connection.Open();                      

                        cmd.CommandText = "SELECT work_place_bin.bin_number FROM work_place_bin WHERE work_place_bin.barcode = @barcode";
                        cmd.Parameters.Clear();
                        cmd.Parameters.AddWithValue("@barcode", binBarcode);
                        // If several bins share the barcode, ExecuteScalar returns whichever row
                        // comes first; the query has no ORDER BY, so that row is not fixed.
                        object result = cmd.ExecuteScalar();
                        if (result != null && !(result is DBNull))
                        {
                            // Going through ToString and TryParse accepts both numeric and text
                            // column types; a non-numeric value gives null and no exception.
                            if (int.TryParse(result.ToString(), out int parsedBinNumber))
                            {
                                retVal = parsedBinNumber;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"(getBinForBarcode) ERROR:{ex.Message} STACK TRACE:{ex.StackTrace}",
                    CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
            }
            return retVal;
        }
        /// <summary>
        /// Finds the barcode of the work place that owns the bin with the given barcode. Returns
        /// null when the bin is missing, has no matching work place, or the query fails.
        /// </summary>
        public static string getWorkCenterFromBinBarcode(string binBarcode, string connectionString)
        {
            string retVal = null;
            try
            {
                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    using (SqlCommand cmd = new SqlCommand("", connection))
                    {
                        connection.Open();

                        // Simplified SQL query to get the work_place barcode directly using bin barcode
                        cmd.CommandText = @"SELECT work_place.barcode as workcenter FROM work_place_bin
                                            JOIN work_place on work_place_bin.id_work_place = work_place.id
                                            WHERE work_place_bin.barcode = @barcode";

                        cmd.Parameters.Clear();
                        cmd.Parameters.AddWithValue("@barcode", binBarcode);

                        object result = cmd.ExecuteScalar();
                        if (result != null && !(result is DBNull))
                        {
                            // ToString returns the value as text whatever the column's SQL type
                            // is.
                            retVal = result.ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The log prefix names the method differently from its declaration, so search logs
                // by that prefix text.
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"(getWorkPlaceFromBinBarcode) ERROR:{ex.Message} STACK TRACE:{ex.StackTrace}",
                    CommonVariables.Instance.ProgramVersion, Serilog.Events.LogEventLevel.Error);
            }
            return retVal;
        }
    }


}
