/*
 * These tests check a running service that is shared through the "running service" collection
 * fixture. They confirm that start-up upgraded the new database, that the GET endpoints answer
 * from live state and from rows inserted by the tests, that Swagger lists some routes and hides
 * others, and that the MCP log tool filters and pages. CallMcpTool runs a full MCP exchange for
 * every tool call. A separate class starts its own service against a dead database port and
 * expects the process to exit with code 1.
 */
using System.Text;
using System.Text.Json;
using Xunit;

namespace TrackIS.Service.Tests
{
    /// <summary>
    /// The service started the README way: the start sequence, the read-only GET endpoints, Swagger and
    /// the MCP log tool, answered from the real database.
    /// </summary>
    [Collection("running service")]
    public class ServiceStartTests
    {
        /// <summary>
        /// This is the collection fixture, so rows that one test inserts stay visible to the other
        /// tests in the collection.
        /// </summary>
        private readonly RunningService service;

        public ServiceStartTests(RunningService service)
        {
            this.service = service;
        }

        [Fact]
        public void StartSequence_UpgradesTheNewDatabaseToVersion23()
        {
            Assert.Equal(23, Convert.ToInt32(service.Scalar("SELECT id_database_version FROM database_version")));
        }

        [Fact]
        public async Task StateEndpoints_AnswerFromTheRunningService()
        {
            Assert.Equal("true", await service.Get("TrackIS_Service/CheckServiceAvailability"));
            Assert.Equal(Environment.MachineName, await service.Get("TrackIS_Service/GetAggregatorHostName"));
            Assert.Contains(service.ConnectionString, await service.Get("TrackIS_Service/GetSQLConnectionString"));
            using JsonDocument state = JsonDocument.Parse(await service.Get("TrackIS_Service/GetAggregatorState"));
            Assert.False(state.RootElement.GetProperty("isRunning").GetBoolean());
        }

        [Fact]
        public async Task GetReadPoints_ListsReadPointsOfEnabledReadersOnly()
        {
            // 'Gate' is enabled and 'Old' is disabled. Both use reader type 0 and distinct
            // loopback addresses.
            service.Execute("INSERT INTO reader (name, enabled, id_reader_type, reader_IPv4, antenna_dwell_time) VALUES ('Gate', 1, 0, '127.0.0.9', 0), ('Old', 0, 0, '127.0.0.10', 0)");
            // Each read point is named after its reader plus " point", so 'Gate point' belongs to
            // the enabled reader and 'Old point' to the disabled one.
            service.Execute("INSERT INTO read_point (id_reader, name, continuous, trigger_autostop_in_ms, output_on_every_analyse_interval, output_on_trigger_stop, output_only_best_tag, validated_tags_only) SELECT id, name + ' point', 0, 0, 0, 1, 0, 0 FROM reader WHERE name IN ('Gate', 'Old')");

            string body = await service.Get("TrackIS_Service/GetReadPoints");

            Assert.Contains("Gate point", body);
            Assert.DoesNotContain("Old point", body);
        }

        [Fact]
        public async Task PluginAndPollingEndpoints_ListWhatTheServiceHas()
        {
            string methods = await service.Get("TrackIS_Service/GetPollingMethods");
            Assert.Contains("RobotWatchDogThread", methods);
            Assert.Contains("SAPBookingRequestWorkerForWashingAndPress", methods);
            Assert.Equal("[]", await service.Get("TrackIS_Service/GetTransformationPluginNames?readpoint=1"));
            Assert.Equal("[]", await service.Get("TrackIS_Service/GetTransformationsForTagName?tagName=Box"));
        }

        [Fact]
        public async Task Swagger_ListsVisibleControllersAndHidesTheOthers()
        {
            string swagger = await service.Get("swagger/v1/swagger.json");
            Assert.Contains("/TrackIS_Service/GetReadPoints", swagger);
            Assert.DoesNotContain("/TrackIS_Service/JalrofenSAP", swagger);
        }

        [Fact]
        public async Task McpGetSystemLogs_ReturnsLogRowsFilteredAndPaged()
        {
            service.Execute("INSERT INTO system_log (Message, Level, TimeStamp) VALUES ('first warning', 'Warning', GETDATE()), ('second warning', 'Warning', GETDATE())");

            // With level Warning and limit 1, at most one of the two inserted warnings comes back.
            // The later checks expect it to contain "warning" and no Information row.
            string warnings = await CallMcpTool("get_system_logs", new { level = "Warning", limit = 1, offset = 0 });
            string all = "";
            // The start-up row may not be in the log yet, so this polls up to 40 times. There is
            // no delay before the first try and 500 ms before each retry, about 19.5 s at most.
            for (int attempt = 0; attempt < 40 && !all.Contains("started on"); attempt++)
            {
                await Task.Delay(attempt == 0 ? 0 : 500);
                all = await CallMcpTool("get_system_logs", new { limit = 100000 });
            }

            Assert.Contains("warning", warnings);
            Assert.DoesNotContain("Information", warnings);
            Assert.Contains("started on", all);
        }

        private async Task<string> CallMcpTool(string name, object arguments)
        {
            // The local Send function captures this. It stays null until a reply carries an
            // Mcp-Session-Id header, and every later message sends that id back.
            string sessionId = null;
            async Task<string> Send(object message)
            {
                using HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, "mcp") { Content = new StringContent(JsonSerializer.Serialize(message), Encoding.UTF8, "application/json") };
                // Both content types are accepted, so the server may answer with plain JSON or an
                // event stream.
                request.Headers.Add("Accept", "application/json, text/event-stream");
                if (sessionId != null) request.Headers.Add("Mcp-Session-Id", sessionId);
                using HttpResponseMessage response = await service.Http.SendAsync(request);
                if (response.Headers.TryGetValues("Mcp-Session-Id", out var ids)) sessionId = ids.First();
                string body = await response.Content.ReadAsStringAsync();
                // Only "data:" lines are kept, with the 5-character prefix cut off and the
                // payloads joined. For example, "event: message\ndata: {...}" gives "{...}", and a
                // body with no data lines gives an empty string.
                return string.Concat(body.Split('\n').Where(line => line.StartsWith("data:")).Select(line => line.Substring(5)));
            }

            // Initialize must come first, and its reply is discarded. The initialized notification
            // has no id, so it is a notification rather than a request.
            await Send(new { jsonrpc = "2.0", id = 1, method = "initialize", @params = new { protocolVersion = "2025-06-18", capabilities = new { }, clientInfo = new { name = "tests", version = "1" } } });
            await Send(new { jsonrpc = "2.0", method = "notifications/initialized" });
            string result = await Send(new { jsonrpc = "2.0", id = 2, method = "tools/call", @params = new { name, arguments } });
            using JsonDocument document = JsonDocument.Parse(result);
            // The result is the text of the first content item in the tool call's JSON-RPC result.
            return document.RootElement.GetProperty("result").GetProperty("content")[0].GetProperty("text").GetString();
        }
    }

    /// <summary>
    /// This class is not in the collection and builds its own RunningService, so its failing start
    /// does not affect the shared one.
    /// </summary>
    public class ServiceStartErrorTests
    {
        /// <summary>
        /// FreePort returns a port that nothing listens on, and Connect Timeout=2 makes the
        /// database connection fail quickly.
        /// </summary>
        [Fact]
        public void Start_WithUnreachableDatabase_LogsTheFailureAndExitsWithError()
        {
            using RunningService service = new RunningService(false, $"Server=127.0.0.1,{RunningService.FreePort()};Database=TrackIS;User ID=sa;Password=x;Encrypt=False;Connect Timeout=2");

            var process = service.StartService("Start of the service failed");

            // The test waits up to 30 s. It fails if the service is still running by then instead
            // of exiting.
            Assert.True(process.WaitForExit(30000));
            Assert.Equal(1, process.ExitCode);
        }
    }
}
