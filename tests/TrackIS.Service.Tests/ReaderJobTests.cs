/*
 * Runs the service against a reader simulator with read points, GPI, multi-GPIO and database
 * inputs, and one web service output configured by SQL. The setup then starts the process and
 * waits for inventory. CallRecorder listens on both the service's designated manager port and the
 * output's address, and records each request as its decoded URL plus body. The tests drive the
 * reader (GPIs, tags, dropped connections) or call the service routes, then poll the recorded
 * calls, the routes or the simulator's state. The fixture is shared across the tests, so they
 * compare counts against a baseline taken first.
 */
using System.Net;
using System.Text.Json;
using Symbol.RFID3.Simulator;
using Xunit;

namespace TrackIS.Service.Tests
{
    /// <summary>
    /// The running service with one reader (the reader simulator on 127.0.0.1:5084, the port the
    /// service connects to), two read points, a GPI trigger pair, a web service output and this test
    /// registered as a manager that records what the service sends it.
    /// </summary>
    public sealed class RunningReader : IDisposable
    {
        /// <summary>
        /// The port is fixed at 5084 rather than free, because it is the port the service connects
        /// to.
        /// </summary>
        public readonly ReaderSimulator Reader = ReaderSimulator.Start(5084);
        public readonly RunningService Service = new RunningService();
        private readonly CallRecorder recorder;

        public RunningReader()
        {
            // A free port for the web service output's address, on which the recorder also
            // listens.
            int outputPort = RunningService.FreePort();
            // Builds the configuration. Read points 1 and 2 (antennas on ports 1 and 2) have GPI1
            // on/off inputs on read point 1 and a GPI3 AND GPI4 input on read point 2. Read point
            // 3 has a "Dock gate" database trigger and a "Dock bell" database input. All events
            // use output 1, which posts station=Dock to @address. Later rows refer to ids 1 to 5
            // and assume the rows get ids in insertion order. min_acceptable_RSSI -70 is the cut
            // that drops the -80 tag.
            Service.Execute(@"INSERT INTO reader (name, enabled, id_reader_type, reader_IPv4, antenna_dwell_time) VALUES ('Dock reader', 1, 1, '127.0.0.1', 0);
                INSERT INTO read_point (id_reader, name, continuous, trigger_autostop_in_ms, min_acceptable_RSSI, analyse_time_scope_in_ms, output_on_every_analyse_interval, output_on_trigger_stop, output_only_best_tag, validated_tags_only) VALUES (1, 'Dock A', 0, 0, -70, 3000, 0, 1, 0, 0), (1, 'Dock B', 0, 0, -70, 3000, 0, 1, 0, 0);
                INSERT INTO antenna (id_read_point, power_level, name, physical_port_number, discrimination) VALUES (1, 300, 'A1', 1, 0), (2, 300, 'B2', 2, 0);
                INSERT INTO event_input (trigger_rfid_reading, name, reader_io_port_number, reader_io_trigger_value, WCF_service_trigger_value, id_input_event_type) VALUES (1, 'GPI1 on', 1, 1, 'ON', 0), (0, 'GPI1 off', 1, 0, 'OFF', 0);
                INSERT INTO event_output (name, web_service_address, web_service_JSON_Keys, web_service_JSON_values, id_output_event_type, active, id_read_point_event) VALUES ('To ERP', @address, 'station', 'Dock', 3, 1, 2);
                INSERT INTO read_point_events (id_read_point, id_event_input, id_event_output, output_event_execution_order) VALUES (1, 1, 1, 0), (1, 2, 1, 0);
                INSERT INTO event_input (trigger_rfid_reading, name, id_input_event_type, multi_gpio_event_event_sequence_matters) VALUES (1, 'GPI3 and GPI4', 4, 0);
                INSERT INTO multi_gpio_event (sequence_number, port, value, condition, event_input_id) VALUES (1, 3, '1', 'AND', 3), (2, 4, '1', NULL, 3);
                INSERT INTO read_point_events (id_read_point, id_event_input, id_event_output, output_event_execution_order) VALUES (2, 3, 1, 0);
                INSERT INTO read_point (id_reader, name, continuous, trigger_autostop_in_ms, min_acceptable_RSSI, analyse_time_scope_in_ms, output_on_every_analyse_interval, output_on_trigger_stop, output_only_best_tag, validated_tags_only) VALUES (1, 'Dock C', 0, 0, -70, 3000, 0, 1, 0, 0);
                INSERT INTO antenna (id_read_point, power_level, name, physical_port_number, discrimination) VALUES (3, 300, 'C3', 3, 0);
                INSERT INTO event_input (trigger_rfid_reading, name, db_connection_string, db_trigger_query, db_trigger_value, id_input_event_type) VALUES (1, 'Dock gate', @connection, 'SELECT string_value FROM setting WHERE name = ''dock gate''', 'open', 1);
                INSERT INTO read_point_events (id_read_point, id_event_input, id_event_output, output_event_execution_order) VALUES (3, 4, 1, 0);
                INSERT INTO event_input (trigger_rfid_reading, name, db_connection_string, db_trigger_query, db_trigger_value, id_input_event_type) VALUES (0, 'Dock bell', @connection, 'SELECT string_value FROM setting WHERE name = ''dock bell''', 'ring', 1);
                INSERT INTO read_point_events (id_read_point, id_event_input, id_event_output, output_event_execution_order) VALUES (3, 5, 1, 0);",
                ("@address", $"http://127.0.0.1:{outputPort}/erp"), ("@connection", Service.ConnectionString));

            // Created after the configuration but before StartProcess, so the listener is up
            // before the service starts sending.
            recorder = new CallRecorder(Service, outputPort);

            // Constructors cannot await, so the call blocks on .Result.
            Assert.Equal("true", Service.Get("TrackIS_Service/StartProcess").Result);
            Assert.True(WaitFor(() => Reader.InventoryRunning), "inventory did not start");
        }

        public List<string> Calls(string path) => recorder.Calls(path);

        /// <summary>
        /// Polls every 100 ms up to the timeout. The condition is checked once more at the end, so
        /// its final state decides the result.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int timeoutMs = 15000)
        {
            for (int waited = 0; waited < timeoutMs && !condition(); waited += 100)
            {
                Thread.Sleep(100);
            }
            return condition();
        }

        public void Dispose()
        {
            // The service is stopped before the reader it is connected to and before the recorder
            // it calls.
            Service.Dispose();
            Reader.Dispose();
            recorder.Dispose();
        }
    }

    /// <summary>
    /// This test as a manager registered with the service (on the port the service designates) and as the
    /// web service outputs' address: it records every call it receives.
    /// </summary>
    public sealed class CallRecorder : IDisposable
    {
        /// <summary>
        /// One listener serves both the manager port and the output address.
        /// </summary>
        private readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Appended from request tasks and read by tests on other threads, so every access locks
        /// it.
        /// </summary>
        private readonly List<string> calls = new List<string>();

        public CallRecorder(RunningService service, int outputPort)
        {
            using JsonDocument designated = JsonDocument.Parse(service.Get("TrackIS_Service/GetDesignatedWCFPort").Result);
            listener.Prefixes.Add($"http://127.0.0.1:{designated.RootElement.GetProperty("port").GetInt32()}/");
            listener.Prefixes.Add($"http://127.0.0.1:{outputPort}/");
            listener.Start();
            // Runs in the background for the fixture's lifetime.
            _ = Task.Run(Record);
        }

        private async Task Record()
        {
            while (listener.IsListening)
            {
                // Each request gets its own task, so a slow body read does not hold up the next
                // request.
                HttpListenerContext context = await listener.GetContextAsync();
                _ = Task.Run(() =>
                {
                    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    // The recorded entry is the decoded URL, a space, then the body. The text is
                    // stored only after the full body has been read.
                    lock (calls) calls.Add(WebUtility.UrlDecode(context.Request.RawUrl) + " " + body);
                    // Closing the response sends an empty reply, so the service's call completes.
                    context.Response.Close();
                });
            }
        }

        public List<string> Calls(string path)
        {
            // Returns a copy taken under the lock. Matching is by substring over the URL and body,
            // so both paths and message texts can be searched.
            lock (calls) return calls.Where(call => call.Contains(path)).ToList();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }

    [Collection("reader simulator")]
    public class ReaderJobTests : IClassFixture<RunningReader>
    {
        private readonly RunningReader running;
        private readonly RunningService service;
        private readonly ReaderSimulator reader;

        public ReaderJobTests(RunningReader running)
        {
            this.running = running;
            service = running.Service;
            reader = running.Reader;
        }

        [Fact]
        public async Task GpiCycle_ReportsTheStrongestTypedTagAndSendsTheOutputEvent()
        {
            // Baselines, because the shared recorder keeps calls from earlier tests.
            int outputsBefore = running.Calls("/erp").Count;
            int startsBefore = running.Calls("Znotraj TriggerDataCollection").Count;
            // GPI1 on is input 1, which triggers collection on read point 1.
            reader.SetGpi(1, true);
            Assert.True(RunningReader.WaitFor(() => running.Calls("Znotraj TriggerDataCollection").Count > startsBefore), "GPI did not start the collection");
            for (int i = 0; i < 3; i++)
            {
                // Each round sends A at -45, B at -60 and C at -80 on antenna 1, and D at -40 on
                // antenna 2. Best is A, the strongest on read point 1. B is kept, C is below -70
                // and dropped, and D is stronger but belongs to read point 2.
                reader.SendTag("E2003412AAAA0001", 1, -45);
                reader.SendTag("E2003412BBBB0002", 1, -60);
                reader.SendTag("E2003412CCCC0003", 1, -80);
                reader.SendTag("E2003412DDDD0004", 2, -40);
            }
            Thread.Sleep(300);
            // GPI1 off is input 2, which ends the cycle and sends the output.
            reader.SetGpi(1, false);

            Assert.True(RunningReader.WaitFor(() => running.Calls("/erp").Count > outputsBefore), "no output event");
            string output = running.Calls("/erp").Last();
            // analyseTime=0 answers from the tags already collected.
            string all = await service.Get("TrackIS_Service/GetAllTagsOfReadpoint?readpoint=1&analyseTime=0");
            using JsonDocument best = JsonDocument.Parse(await service.Get("TrackIS_Service/GetBestTagOfReadpoint?readpoint=1&analyseTime=0"));

            Assert.Equal("E2003412AAAA0001", best.RootElement.GetProperty("tagEPC").GetString());
            Assert.Contains("E2003412BBBB0002", all);
            Assert.DoesNotContain("E2003412CCCC0003", all);
            Assert.DoesNotContain("E2003412DDDD0004", all);
            Assert.Contains("\"station\":\"Dock\"", output);
            Assert.Contains("E2003412AAAA0001", output);
            Assert.True(RunningReader.WaitFor(() => running.Calls("SendHitStatisticToManager").Count > 0));
            Assert.True(RunningReader.WaitFor(() => running.Calls("Prejet rezultat na bralni točki 1 -> Rezultat:").Any(message => message.Contains("E2003412AAAA0001"))));
        }

        [Fact]
        public async Task ManualTriggers_CollectByApiCall_AndScanOnlyReportsWithoutOutput()
        {
            // The ON and OFF values match the inputs' WCF_service_trigger_value, so API calls
            // start and end collection just as the GPI does.
            Assert.Equal("true", await service.Get("TrackIS_Service/TriggerReading?readpoint=1&value=ON"));
            reader.SendTag("E2003412EEEE0005", 1, -42);
            Thread.Sleep(300);
            Assert.Equal("true", await service.Get("TrackIS_Service/TriggerReading?readpoint=1&value=OFF"));
            Assert.True(RunningReader.WaitFor(() => service.Get("TrackIS_Service/GetTriggerDiagnostics?readpoint=1").Result.Contains("E2003412EEEE0005")));

            int outputsBefore = running.Calls("/erp").Count;
            // Scan-only reads tags on the next trigger without generating an output. The output
            // count is checked to be unchanged once "[SCAN ONLY]" has been seen.
            Assert.Equal("", await service.Get("TrackIS_Service/TriggerScanOnly?readpoint=1"));
            Assert.Equal("3", await service.Get("TrackIS_Service/TriggerReadingDirect?readpoint=1"));
            reader.SendTag("E2003412FFFF0006", 1, -42);
            Thread.Sleep(300);
            await service.Get("TrackIS_Service/TriggerReading?readpoint=1&value=OFF");

            Assert.True(RunningReader.WaitFor(() => running.Calls("[SCAN ONLY]").Count > 0));
            Thread.Sleep(500);
            Assert.Equal(outputsBefore, running.Calls("/erp").Count);
            // The answer for read point 99, which is not configured, differs from the "3" given
            // for read point 1.
            Assert.Equal("2", await service.Get("TrackIS_Service/TriggerReadingDirect?readpoint=99"));
        }

        [Fact]
        public async Task BestTagWithAnalyseTime_CollectsForThatTimeThenAnswers()
        {
            // The call is started before the tags are sent. The 300 ms pause puts the tags inside
            // its 1000 ms collection window on read point 2.
            Task<string> answer = service.Get("TrackIS_Service/GetBestTagOfReadpoint?readpoint=2&analyseTime=1000");
            Thread.Sleep(300);
            for (int i = 0; i < 3; i++)
            {
                reader.SendTag("E2003412BBBB1111", 2, -41);
            }

            using JsonDocument best = JsonDocument.Parse(await answer);

            Assert.Equal("E2003412BBBB1111", best.RootElement.GetProperty("tagEPC").GetString());
        }

        [Fact]
        public void MultiGpioInput_StartsCollectionOnlyWhenAllItsConditionsHold()
        {
            // Start and stop are counted by the service's messages, matched exactly as written.
            int startsBefore = running.Calls("GPI3 and GPI4: DATA ALL GOOD (START)").Count;
            int stopsBefore = running.Calls("GPI3 and GPI4 :DATA ALL GOOD (STOP)").Count;

            reader.SetGpi(3, true);
            Thread.Sleep(500);
            // Count taken after only GPI3 is high. It must equal the baseline, because the AND
            // needs GPI4 too.
            int startsWithOneCondition = running.Calls("GPI3 and GPI4: DATA ALL GOOD (START)").Count;
            reader.SetGpi(4, true);
            Assert.True(RunningReader.WaitFor(() => running.Calls("GPI3 and GPI4: DATA ALL GOOD (START)").Count > startsBefore), "no start");
            // Dropping GPI4 breaks the AND and stops the collection.
            reader.SetGpi(4, false);
            Assert.True(RunningReader.WaitFor(() => running.Calls("GPI3 and GPI4 :DATA ALL GOOD (STOP)").Count > stopsBefore), "no stop");
            reader.SetGpi(3, false);

            Assert.Equal(startsBefore, startsWithOneCondition);
        }

        [Fact]
        public void DatabaseInput_StartsCollectionWhileItsQueryReturnsTheTriggerValue()
        {
            int stopsBefore = running.Calls("DATABASE TRIGGER:DATA ALL GOOD (STOP)").Count;
            // The Dock gate query now returns 'open', its trigger value, which starts collection
            // on read point 3. Changing the value to 'closed' stops it.
            service.Execute("INSERT INTO setting (name, string_value) VALUES ('dock gate', 'open')");
            Assert.True(RunningReader.WaitFor(() => running.Calls("DATABASE TRIGGER: DATA ALL GOOD (START)").Count > 0), "no start");

            service.Execute("UPDATE setting SET string_value = 'closed' WHERE name = 'dock gate'");

            Assert.True(RunningReader.WaitFor(() => running.Calls("DATABASE TRIGGER:DATA ALL GOOD (STOP)").Count > stopsBefore), "no stop");

            // Dock bell does not trigger reading, but its value 'ring' generates output events.
            service.Execute("INSERT INTO setting (name, string_value) VALUES ('dock bell', 'ring')");
            Assert.True(RunningReader.WaitFor(() => running.Calls("Dock bell: GENERATING OUTPUT EVENTS").Count > 0), "no output events");
            Thread.Sleep(1000);
            // The count must not grow over the next 1.5 s while the value stays 'ring', so output
            // events are generated once per change, not on every poll.
            int generated = running.Calls("Dock bell: GENERATING OUTPUT EVENTS").Count;
            Thread.Sleep(1500);
            Assert.Equal(generated, running.Calls("Dock bell: GENERATING OUTPUT EVENTS").Count);
        }

        [Fact]
        public async Task WriteRFIDTagMemory_WritesToATagInTheField()
        {
            // The tag is read first so that it is in the field when the write is requested.
            reader.SendTag("E2003412ABCD0007", 1, -50);
            // Writes the two bytes BEEF to user memory at offset 0. The second request targets an
            // EPC that was never sent.
            string written = await service.Get("TrackIS_Service/WriteRFIDTagMemory?readpointID=1&TagIDInHex=E2003412ABCD0007&MemoryBank=MEMORY_BANK_USER&password=0&offset=0&LengthInBytes=2&EPCValueInHex=BEEF");
            string missing = await service.Get("TrackIS_Service/WriteRFIDTagMemory?readpointID=1&TagIDInHex=E200FFFF0000&MemoryBank=MEMORY_BANK_USER&password=0&offset=0&LengthInBytes=2&EPCValueInHex=BEEF");

            Assert.Contains("RFID_API_SUCCESS", written);
            Assert.Equal(new byte[] { 0xBE, 0xEF }, reader.GetTagMemory("E2003412ABCD0007", "MEMORY_BANK_USER").Take(2));
            Assert.DoesNotContain("RFID_API_SUCCESS", missing);
            // Inventory must be running again after the write.
            Assert.True(RunningReader.WaitFor(() => reader.InventoryRunning));
        }

        [Fact]
        public async Task RegisteredManager_GetsTheAggregatorStateAndMessagesUntilItDisconnects()
        {
            // The recorder, registered as a manager, must be told the aggregator is running.
            Assert.True(RunningReader.WaitFor(() => running.Calls("SetAggregatorServiceState").Any(call => call.Contains("\"isRunning\":true"))));

            // After the disconnect, a read cycle must produce no SendMessageToManager calls.
            await service.Get("TrackIS_Service/DisconenctClient?clientIP=127.0.0.1");
            int messagesBefore = running.Calls("SendMessageToManager").Count;
            await service.Get("TrackIS_Service/TriggerReading?readpoint=1&value=ON");
            await service.Get("TrackIS_Service/TriggerReading?readpoint=1&value=OFF");
            Thread.Sleep(1000);
            int messagesWhileDisconnected = running.Calls("SendMessageToManager").Count;
            // Calling this again registers the recorder anew, so the next cycle sends messages
            // once more.
            await service.Get("TrackIS_Service/GetDesignatedWCFPort");
            await service.Get("TrackIS_Service/TriggerReading?readpoint=1&value=ON");
            await service.Get("TrackIS_Service/TriggerReading?readpoint=1&value=OFF");

            Assert.Equal(messagesBefore, messagesWhileDisconnected);
            Assert.True(RunningReader.WaitFor(() => running.Calls("SendMessageToManager").Count > messagesWhileDisconnected));
        }

        [Fact]
        public async Task Diagnostics_PingsTheReaderAndReportsItsStateToManagers()
        {
            Assert.Equal("true", await service.Get("TrackIS_Service/StartDiagnostics"));
            // Allows up to 12 s for the first reader state report.
            Assert.True(RunningReader.WaitFor(() => running.Calls("DiagnosticsSetReaderState").Count > 0, 12000));
            // Stopping diagnostics answers "false", just as StartDiagnostics answered "true".
            Assert.Equal("false", await service.Get("TrackIS_Service/StopDiagnostics"));
            Assert.Contains("\"hostName\":\"127.0.0.1\"", running.Calls("DiagnosticsSetReaderState").First(), StringComparison.OrdinalIgnoreCase);
        }

        [Fact]
        public async Task StopProcess_DisconnectsTheReader_AndReconnectReaderStartsItAgain()
        {
            // StopProcess answers "false". The simulator must then show no connections and the
            // aggregator must report that it is not running.
            Assert.Equal("false", await service.Get("TrackIS_Service/StopProcess"));
            Assert.True(RunningReader.WaitFor(() => reader.ConnectionCount == 0), "reader still connected");
            Assert.Contains("\"isRunning\":false", await service.Get("TrackIS_Service/GetAggregatorState"));

            // ReconnectReader must restore exactly one connection with inventory running.
            Assert.Equal("true", await service.Get("TrackIS_Service/ReconnectReader"));
            Assert.True(RunningReader.WaitFor(() => reader.ConnectionCount == 1 && reader.InventoryRunning), "reader not reconnected");
        }

        [Fact]
        public void LostReaderConnection_IsRevivedAndReadingGoesOn()
        {
            // Drops the connection from the simulator's side. The service must reconnect within 20
            // s and report the reader state to managers.
            reader.DropConnections();

            Assert.True(RunningReader.WaitFor(() => reader.ConnectionCount == 1 && reader.InventoryRunning, 20000), "reader not revived");
            Assert.True(RunningReader.WaitFor(() => running.Calls("SetReaderState").Count > 0, 12000));
        }
    }
}
