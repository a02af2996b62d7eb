using System.Data.SqlClient;
using System.Reflection;
using System.Text;
using System.Text.Json;
using Serilog.Events;
using TrackIS.DataModel;
using TrackIS.SharedMethods;

namespace TrackIS.Service.Net
{
    /// <summary>
    /// The kinds of output event, as the output_event_type rows number them.
    /// </summary>
    public enum OutputEventTypeEnum
    {
        IO_PORT = 0,
        DATABASE = 1,
        SIEMENS = 2,
        WEB_API = 3,
        WEB_DASHBOARD = 4,
        MQTT = 5,
        Plugin = 6
    }

    public enum AvailabilityStatusEnum
    {
        NA
    }

    /// <summary>
    /// Sends the analysed tags of a read point to the web service of an output event: a JSON
    /// object of the configured keys and values, paired by position, plus the tags.
    /// </summary>
    public static class WebServiceMessageSender
    {
        private static readonly HttpClient httpClient = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };

        public static void SendWebServiceMessage(event_output outputEvent, List<TAGAnalyseResult> results, AvailabilityStatusEnum availability, object context)
        {
            Dictionary<string, object> body = new Dictionary<string, object>();
            string[] keys = (outputEvent.web_service_JSON_Keys ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
            string[] values = (outputEvent.web_service_JSON_values ?? "").Split(',');
            for (int i = 0; i < keys.Length; i++)
            {
                body[keys[i].Trim()] = i < values.Length ? values[i].Trim() : null;
            }
            body["tags"] = results?.Select(tag => new { tag.TagEPC, tag.TagName, tag.TagReadScore, tag.AverageRSSI }).ToList();

            _ = Task.Run(async () =>
            {
                try
                {
                    using StringContent content = new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json");
                    HttpResponseMessage response = await httpClient.PostAsync(outputEvent.web_service_address, content);
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Output event {outputEvent.name} -> {outputEvent.web_service_address}: {(int)response.StatusCode}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);
                }
                catch (Exception ex)
                {
                    SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Output event {outputEvent.name} -> {outputEvent.web_service_address} failed", CommonVariables.Instance.ProgramVersion, LogEventLevel.Warning, ex);
                }
            });
        }
    }

    /// <summary>
    /// Runs a DATABASE output: its query on its connection once per result, each @parameter bound,
    /// in the order of the query, to the TAGAnalyseResult property whose id db_values holds at that
    /// position. A failure is logged; the other outputs still run.
    /// </summary>
    public static class TCPUDPPortMessageSender
    {
        public static void SendTCPUDPPortMessage(event_output outputEvent, List<TAGAnalyseResult> results, List<AnaylseResultProperties> properties)
        {
            try
            {
                List<string> parameters = outputEvent.db_query.Split(' ').Select(p => p.Trim(',', '(', ')', ';', ':')).Where(word => word.StartsWith("@")).ToList();
                string[] propertyIds = (outputEvent.db_values ?? "").Split(',');
                using SqlConnection connection = new SqlConnection(outputEvent.db_connection_string);
                using SqlCommand command = new SqlCommand(outputEvent.db_query, connection);
                connection.Open();
                foreach (TAGAnalyseResult result in results ?? new List<TAGAnalyseResult>())
                {
                    command.Parameters.Clear();
                    for (int i = 0; i < parameters.Count; i++)
                    {
                        int propertyId = Convert.ToInt32(propertyIds[i]);
                        PropertyInfo property = typeof(TAGAnalyseResult).GetProperty(properties.First(p => p.PropertyId == propertyId).PropertyName);
                        object value = property.GetValue(result);
                        // A list (the JSON transformations) is stored as JSON.
                        command.Parameters.AddWithValue(parameters[i], property.PropertyType.IsGenericType && property.PropertyType.GetGenericTypeDefinition() == typeof(List<>) ? JsonSerializer.Serialize(value) : value ?? DBNull.Value);
                    }
                    command.ExecuteNonQuery();
                }
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Output event {outputEvent.name}: query run for {results?.Count ?? 0} result(s)", CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);
            }
            catch (Exception ex)
            {
                SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"Output event {outputEvent.name}: database output failed: {ex.Message}", CommonVariables.Instance.ProgramVersion, LogEventLevel.Error, ex);
            }
        }
    }

    /// <summary>
    /// Output kinds whose senders this build does not have: each logs the event it could not send.
    /// </summary>
    public static class MqttMessageSender
    {
        public static void SendMqttMessage(event_output outputEvent, List<TAGAnalyseResult> results) => OutputNotAvailable.Log("MQTT", outputEvent);
    }

    public static class PluginExecutor
    {
        public static void ExecutePlugin(event_output outputEvent, List<TAGAnalyseResult> results) => OutputNotAvailable.Log("Plugin", outputEvent);
    }

    public static class TAGAnalysisRoutine
    {
        public static void HandleMovementOutputEvent(TAGAnalyseResult result)
        {
        }
    }

    internal static class OutputNotAvailable
    {
        internal static void Log(string kind, event_output outputEvent)
        {
            SharedFunctions.LogEvent(SharedFunctions.GetCurrentMethod(), $"{kind} output of event {outputEvent.name} is not available in this build", CommonVariables.Instance.ProgramVersion, LogEventLevel.Warning);
        }
    }
}
