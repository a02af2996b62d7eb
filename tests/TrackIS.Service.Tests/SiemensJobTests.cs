/*
 * These tests drive the service's Siemens PLC triggers and its SiemensS7 HTTP API against a reader
 * simulator and a PLC simulator. The RunningPlc fixture seeds all rows in one SQL batch and starts
 * processing through StartProcess. It then waits until inventory runs and the service reports the
 * simulator PLC as connected. Tests change simulator values and wait for the service's calls to
 * show up in the CallRecorder. The fixture and recorder are shared across tests, so each test
 * counts calls before and after acting. The API test also covers a PLC address where nothing
 * answers.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using S7.Net.Simulator;
using Symbol.RFID3.Simulator;
using Xunit;

namespace TrackIS.Service.Tests
{
    /// <summary>
    /// The running service with one reader (the reader simulator on 127.0.0.1:5084) and the PLC
    /// simulator on a free port. Read point 1 is started by DB12.DBW90 = 5 and stopped when it leaves
    /// 5 (a SIEMENS input linked as positive and negative event); read point 2 likewise by a
    /// MULTI_SIEMENS input (DB20.DBX0.0 true AND DB20.DBW2 = 7), and read point 2 also by an input on
    /// a PLC that isn't there (127.0.0.1:1). Read point 1 has database outputs
    /// (one working, one failing, one inactive) and a web service output; this test is registered as
    /// a manager and records what the service sends it.
    /// </summary>
    public sealed class RunningPlc : IDisposable
    {
        /// <summary>
        /// The reader simulator uses fixed port 5084, which is why classes that use it share the
        /// "reader simulator" collection.
        /// </summary>
        public readonly ReaderSimulator Reader = ReaderSimulator.Start(5084);
        /// <summary>
        /// The PLC simulator is started with 0, and the port it actually listens on is read back
        /// from Plc.Port.
        /// </summary>
        public readonly PlcSimulator Plc = PlcSimulator.Start(0);
        public readonly RunningService Service = new RunningService();
        private readonly CallRecorder recorder;

        public RunningPlc()
        {
            // The web service output posts to this port, where the CallRecorder listens.
            int outputPort = RunningService.FreePort();
            // The ids depend on identity values starting at 1 in the fresh database. Read points
            // are 1 Press and 2 Gate, inputs are 1 Press closed, 2 Gate closed and locked, and 3
            // Dead PLC, and output 1 is Tag log. Each read_point_events pair with negative_event 0
            // and 1 links one input as both start and stop.
            Service.Execute(@"CREATE TABLE tag_log (id INT IDENTITY(1,1) PRIMARY KEY, epc NVARCHAR(100), rssi DECIMAL(9,2));
                INSERT INTO reader (name, enabled, id_reader_type, reader_IPv4, antenna_dwell_time) VALUES ('Press reader', 1, 1, '127.0.0.1', 0);
                INSERT INTO read_point (id_reader, name, continuous, trigger_autostop_in_ms, min_acceptable_RSSI, analyse_time_scope_in_ms, output_on_every_analyse_interval, output_on_trigger_stop, output_only_best_tag, validated_tags_only) VALUES (1, 'Press', 0, 0, -70, 3000, 0, 1, 0, 0), (1, 'Gate', 0, 0, -70, 3000, 0, 1, 0, 0);
                INSERT INTO antenna (id_read_point, power_level, name, physical_port_number, discrimination) VALUES (1, 300, 'A1', 1, 0), (2, 300, 'B2', 2, 0);
                INSERT INTO event_input (trigger_rfid_reading, name, siemens_IPv4, siemens_field_definition, siemens_vartype, siemens_data_trigger_value, id_input_event_type) VALUES (1, 'Press closed', @plc, 'DB12.DBW90', 'Word', '5', 2);
                INSERT INTO event_input (trigger_rfid_reading, name, id_input_event_type, multi_siemens_event_event_sequence_matters) VALUES (1, 'Gate closed and locked', 5, 0);
                INSERT INTO multi_siemens_event (event_input_id, sequence_number, siemens_IPv4, siemens_field_definition, siemens_vartype, siemens_data_trigger_value, condition) VALUES (2, 1, @plc, 'DB20.DBX0.0', 'Bit', 'True', 'AND'), (2, 2, @plc, 'DB20.DBW2', 'Word', '7', NULL);
                INSERT INTO event_output (name, db_connection_string, db_query, db_values, id_output_event_type, active, id_read_point_event) VALUES
                    ('Tag log', @connection, 'INSERT INTO tag_log (epc, rssi) VALUES (@epc, @rssi)', '2,4', 1, 1, 1),
                    ('Broken log', @connection, 'INSERT INTO no_such_table (epc) VALUES (@epc)', '2', 1, 1, 1),
                    ('Old log', @connection, 'INSERT INTO tag_log (epc, rssi) VALUES (@epc, @rssi)', '2,4', 1, 0, 1);
                INSERT INTO event_output (name, web_service_address, web_service_JSON_Keys, web_service_JSON_values, id_output_event_type, active, id_read_point_event) VALUES ('To ERP', @address, 'station', 'Press', 3, 1, 1);
                INSERT INTO event_input (trigger_rfid_reading, name, siemens_IPv4, siemens_field_definition, siemens_vartype, siemens_data_trigger_value, id_input_event_type) VALUES (1, 'Dead PLC', '127.0.0.1:1', 'DB1.DBW0', 'Word', '1', 2);
                INSERT INTO read_point_events (id_read_point, id_event_input, id_event_output, output_event_execution_order, negative_event) VALUES (1, 1, 1, 0, 0), (1, 1, 1, 0, 1), (2, 2, 1, 0, 0), (2, 2, 1, 0, 1), (2, 3, 1, 0, 0);",
                ("@plc", $"127.0.0.1:{Plc.Port}"), ("@connection", Service.ConnectionString), ("@address", $"http://127.0.0.1:{outputPort}/erp"));

            // The recorder is created before StartProcess, so the service's first calls are
            // already captured.
            recorder = new CallRecorder(Service, outputPort);

            // .Result blocks here because a constructor cannot await.
            Assert.Equal("true", Service.Get("TrackIS_Service/StartProcess").Result);
            Assert.True(RunningReader.WaitFor(() => Reader.InventoryRunning), "inventory did not start");
            // The polling thread's first read of each address is its baseline; changes count from then.
            Assert.True(RunningReader.WaitFor(() => Service.Get("TrackIS_Service/SiemensS7/ShowAllPLCsStatus").Result.Contains($"{Plc.Port} : Connected")), "PLC not read");
            // This fixed 1.5 s pause keeps a test's first Set from landing in the poller's
            // baseline read, where it would not count as a change.
            Thread.Sleep(1500);
        }

        public List<string> Calls(string path) => recorder.Calls(path);

        public void Dispose()
        {
            // The service is disposed before the simulators it polls, and the recorder is disposed
            // last.
            Service.Dispose();
            Plc.Dispose();
            Reader.Dispose();
            recorder.Dispose();
        }
    }

    /// <summary>
    /// Test classes in the same xunit collection do not run in parallel, so only one fixture at a
    /// time uses port 5084.
    /// </summary>
    [Collection("reader simulator")]
    public class SiemensJobTests : IClassFixture<RunningPlc>
    {
        /// <summary>
        /// These texts must match what the service sends character for character. The Stop text
        /// differs from Start, including the missing space after "RFID:".
        /// </summary>
        private const string Start = "POSITIVE PLC TRIGGER RFID: DATA ALL GOOD (START)";
        private const string Stop = "NEGATIVE PLC TRIGGER RFID:DATA ALL GOOD (STOP)";
        private readonly RunningPlc running;

        public SiemensJobTests(RunningPlc running)
        {
            this.running = running;
        }

        private string Url(string action, string plc) => $"TrackIS_Service/SiemensS7/{action}?cpuType=S71500&siemensIP={plc}&siemensRack=0&siemensSlot=1";

        [Fact]
        public void PlcValue_StartsCollectionOnItsReadPoint_AndLeavingItStopsIt()
        {
            // Counts are taken first because the shared recorder still holds calls from earlier
            // tests.
            int startsBefore = running.Calls(Start).Count;
            int stopsBefore = running.Calls(Stop).Count;

            running.Plc.Set("DB12.DBW90", "5");
            Assert.True(RunningReader.WaitFor(() => running.Calls(Start).Count > startsBefore), "no start");
            // Held for a polling pass, so that the negative group, read after the positive one, sees the value too.
            Thread.Sleep(1000);
            // Moving the word away from 5 is what fires the negative link and produces the stop.
            running.Plc.Set("DB12.DBW90", "0");

            Assert.True(RunningReader.WaitFor(() => running.Calls(Stop).Count > stopsBefore), "no stop");
            // At least one call recorded for input 1 must mention TriggerDataCollection.
            Assert.Contains(running.Calls("SourceInput trigger id: 1"), call => call.Contains("TriggerDataCollection"));
        }

        [Fact]
        public void MultiSiemensInput_StartsOnlyWhenAllItsConditionsHold()
        {
            // This one filter counts both starts and stops for input 2. That is why a start needs
            // more than startsBefore and a stop more than startsBefore + 1.
            int startsBefore = running.Calls("SourceInput trigger id: 2").Count;

            running.Plc.Set("DB20.DBX0.0", "1");
            // With only the bit set, the AND condition is still false. The count taken after 1.5 s
            // must therefore equal startsBefore, which the last assert checks.
            Thread.Sleep(1500);
            int startsWithOneCondition = running.Calls("SourceInput trigger id: 2").Count;
            running.Plc.Set("DB20.DBW2", "7");
            Assert.True(RunningReader.WaitFor(() => running.Calls("SourceInput trigger id: 2").Count > startsBefore), "no start");
            Thread.Sleep(1000);
            // Clearing the bit breaks the AND again, which should produce the stop.
            running.Plc.Set("DB20.DBX0.0", "0");

            Assert.True(RunningReader.WaitFor(() => running.Calls("SourceInput trigger id: 2").Count > startsBefore + 1), "no stop");
            Assert.Equal(startsBefore, startsWithOneCondition);
        }

        [Fact]
        public async Task SiemensApi_ReadsAndWritesThePlc_AndAnswersForAPlcThatIsNotThere()
        {
            // The address is "IP:port" and points at the simulator.
            string plc = $"127.0.0.1:{running.Plc.Port}";
            running.Plc.Set("DB5.DBD10", "12.5");
            running.Plc.SetString("DB5.DBB20", "HELLO");
            running.Plc.Set("DB5.DBW30", "-12");
            running.Plc.Set("DB5.DBD32", "-5");

            // The varType numbers follow the order of the names that GetAddressVariableTypes
            // returns: Bit=0, Byte=1, Word=2, DWord=3, Int=4, DInt=5, Real=6, String=7. So this
            // writes a Word and a Bit.
            HttpResponseMessage written = await running.Service.Http.PostAsJsonAsync(Url("WriteToPLC", plc), new[] { new { address = "DB7.DBW4", varType = 2, value = "42" }, new { address = "DB7.DBX0.3", varType = 0, value = "true" } });
            HttpResponseMessage read = await running.Service.Http.PostAsJsonAsync(Url("ReadFromPLC", plc), new[] { new { address = "DB5.DBD10", varType = 6 }, new { address = "DB5.DBB20", varType = 7 }, new { address = "DB5.DBW30", varType = 4 }, new { address = "DB5.DBD32", varType = 5 } });
            // Port 1 on loopback has no PLC, the same address that the fixture's Dead PLC input
            // uses.
            HttpResponseMessage readMissing = await running.Service.Http.PostAsJsonAsync(Url("ReadFromPLC", "127.0.0.1:1"), new[] { new { address = "DB5.DBW0", varType = 2 } });
            HttpResponseMessage writtenMissing = await running.Service.Http.PostAsJsonAsync(Url("WriteToPLC", "127.0.0.1:1"), new[] { new { address = "DB5.DBW0", varType = 2, value = "1" } });

            // A successful write answers with an empty body.
            Assert.Equal("", await written.Content.ReadAsStringAsync());
            Assert.Equal(("42", "True"), (running.Plc.Get("DB7.DBW4"), running.Plc.Get("DB7.DBX0.3")));
            // The read answers with one JSON object keyed by address, in request order, with every
            // value as a string. Signed values such as -12 as Int and -5 as DInt keep their sign.
            Assert.Equal("{\"DB5.DBD10\":\"12.5\",\"DB5.DBB20\":\"HELLO\",\"DB5.DBW30\":\"-12\",\"DB5.DBD32\":\"-5\"}", await read.Content.ReadAsStringAsync());
            // The two failures are reported differently: a failed read gives status 500, while a
            // failed write gives a message in the body.
            Assert.Equal(HttpStatusCode.InternalServerError, readMissing.StatusCode);
            Assert.Equal("PLC 127.0.0.1:1 failed to open - see log", await writtenMissing.Content.ReadAsStringAsync());
            string status = await running.Service.Get("TrackIS_Service/SiemensS7/ShowAllPLCsStatus");
            Assert.Contains($"PLC: {plc} : Connected", status);
            // The failed address stays in the status list and is shown as Disconnected next to the
            // working one.
            Assert.Contains("PLC: 127.0.0.1:1 : Disconnected", status);
            Assert.Contains(running.Calls("Generalna napaka pri branju PLC (C)"), call => call.Contains("PLC 127.0.0.1:1 failed to open"));
            Assert.Contains("\"Bit\",\"Byte\",\"Word\",\"DWord\",\"Int\",\"DInt\",\"Real\",\"String\"", await running.Service.Get("TrackIS_Service/SiemensS7/GetAddressVariableTypes"));
            // For example, 12.5 = 1.5625 × 2^3, so the exponent is 127+3 = 130 = 0x82 and the
            // mantissa is 0x480000. Together these give 0x41480000 = 1095237632.
            Assert.Contains("Int32 predstava: 1095237632", await running.Service.Get("TrackIS_Service/SiemensS7/ConvertRealToIEEE754?realNumber=12.5"));
        }
    }

    [CollectionDefinition("reader simulator")]
    public class ReaderSimulatorCollection
    {
    }
}
