/*
 * Exposes an MCP tool that queries the system_log table on SQL Server and returns the matching
 * entries as plain text: one line per entry, plus an indented line when an exception is recorded.
 * Optional level and time filters become parameterised WHERE conditions, and paging uses
 * OFFSET/FETCH after sorting by TimeStamp. Failures are returned as text in the result rather than
 * thrown to the MCP caller.
 */
using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Threading.Tasks;
using ModelContextProtocol.Server;

namespace TrackIS.Service.Net.Communication.McpTools
{
    /// <summary>
    /// Marks the class so the MCP server discovers its static tool methods.
    /// </summary>
    [McpServerToolType]
    public class SystemLogTool
    {
        [McpServerTool(Name = "get_system_logs"), Description("Query the TrackIS system_log table. Returns log entries with Id, TimeStamp, Level, Message, and Exception. Logs are retained for 3 months. Default order is TimeStamp descending (newest first).")]
        public static async Task<string> GetSystemLogs(
            [Description("Filter by log level. Valid values: Verbose, Debug, Information, Warning, Error, Fatal. Leave empty for all levels.")]
            string level = null,
            [Description("Return only logs newer than this timestamp (ISO 8601, e.g. 2024-01-15T10:00:00). Leave empty for no lower bound.")]
            string since = null,
            [Description("Maximum number of records to return. Default 100, max 500.")]
            int limit = 100,
            [Description("Sort order. Set to true to return oldest records first (ascending), false for newest first (descending). Default is false.")]
            bool ascending = false,
            [Description("Number of records to skip before returning results. Use with limit to paginate through all records. Default is 0.")]
            int offset = 0)
        {
            // Clamps limit to the range 1 to 500 and offset to at least 0; for example, limit 0
            // becomes 1, 900 becomes 500, and offset -5 becomes 0.
            limit = Math.Max(1, Math.Min(limit, 500));
            offset = Math.Max(0, offset);

            var conditions = new System.Collections.Generic.List<string>();
            if (!string.IsNullOrWhiteSpace(level))
                conditions.Add("Level = @level");
            if (!string.IsNullOrWhiteSpace(since))
                conditions.Add("TimeStamp >= @since");

            // Only fixed fragments are spliced into the SQL text, while caller values travel as
            // parameters; with both filters set the clause reads WHERE Level = @level AND
            // TimeStamp >= @since.
            string where = conditions.Count > 0 ? "WHERE " + string.Join(" AND ", conditions) : "";
            string order = ascending ? "ASC" : "DESC";

            // SQL Server accepts OFFSET/FETCH only after an ORDER BY clause, so the sort must stay
            // in place for paging to work.
            string sql = $@"
                SELECT Id, TimeStamp, Level, Message, Exception
                FROM system_log
                {where}
                ORDER BY TimeStamp {order}
                OFFSET @offset ROWS
                FETCH NEXT @limit ROWS ONLY";

            var sb = new System.Text.StringBuilder();

            try
            {
                using (SqlConnection connection = new SqlConnection(SharedMethods.CommonVariables.Instance.ConnectionString))
                {
                    await connection.OpenAsync();
                    using (SqlCommand command = new SqlCommand(sql, connection))
                    {
                        command.Parameters.AddWithValue("@limit", limit);
                        command.Parameters.AddWithValue("@offset", offset);
                        if (!string.IsNullOrWhiteSpace(level))
                            command.Parameters.AddWithValue("@level", level);
                        // DateTime.TryParse reads the text using the current culture.
                        if (!string.IsNullOrWhiteSpace(since) && DateTime.TryParse(since, out DateTime sinceDate))
                            command.Parameters.AddWithValue("@since", sinceDate);

                        using (SqlDataReader reader = await command.ExecuteReaderAsync())
                        {
                            int count = 0;
                            while (await reader.ReadAsync())
                            {
                                count++;
                                // Columns are read by ordinal: 1 is TimeStamp, 2 is Level, 3 is
                                // Message, and 4 is Exception. A null timestamp prints as "no
                                // time", and a null level or message prints as empty text.
                                sb.AppendLine($"[{(reader.IsDBNull(1) ? "no time" : reader.GetDateTime(1).ToString("yyyy-MM-dd HH:mm:ss"))}] {(reader.IsDBNull(2) ? "" : reader.GetString(2))}: {(reader.IsDBNull(3) ? "" : reader.GetString(3))}");
                                if (!reader.IsDBNull(4))
                                    sb.AppendLine($"  Exception: {reader.GetString(4)}");
                            }
                            // An empty result set gets an explicit message instead of an empty
                            // string.
                            if (count == 0)
                                return "No log entries found matching the given criteria.";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Connection and query errors are reported through the returned text only, so the
                // tool call itself completes normally.
                return "Error querying system_log: " + ex.Message;
            }

            return sb.ToString();
        }
    }
}
