/*
 * Assembles the line around the service: a PLC simulator, the SapSoap stub process, the MiroNor
 * stub server and the service itself. The service's settings point it at the PLC port, the SAP
 * port and the MiroNor connection string. The route tests drive the TPVKTLBrezice routes through
 * Post and Get, then check PLC addresses, the _Q tables and the newest MiroNor row. KtlRouteTests
 * share one test-mode KtlLine through the "ktl line" collection. KtlProductionTests get a
 * KtlLineInProduction, which restarts the service with rows in polling_service and RunInProduction
 * true. Dispose stops the service, the PLC, then MiroNor, and deletes the MiroNor folder.
 */
using System.Diagnostics;
using System.Net.Http.Json;
using System.Text.Json;
using S7.Net.Simulator;
using Xunit;

namespace TrackIS.Service.Tests
{
    /// <summary>
    /// The KTL paint line around the service: the robot's PLC (PLC simulator), SAP (stubs/SapSoap on a copy of its
    /// example unit file) and the MiroNor PostgreSQL server (stubs/MiroNor), each on a free loopback port.
    /// </summary>
    public class KtlLine : IDisposable
    {
        public const string Roof = "100200300"; // the unit in stubs/SapSoap/units.json
        /// <summary>
        /// Started with port argument 0. The port actually used is read back from Plc.Port when the
        /// service settings are built.
        /// </summary>
        public readonly PlcSimulator Plc = PlcSimulator.Start(0);
        /// <summary>
        /// The service is not launched here, because its settings need sapPort and the MiroNor
        /// connection string, which the constructor only has later.
        /// </summary>
        public readonly RunningService Service = new RunningService(startService: false);
        /// <summary>
        /// Path of the per-run copy of the unit file given to the SapSoap stub. The production test
        /// reads it to check the booked location and process.
        /// </summary>
        public readonly string SapData;
        /// <summary>
        /// Field initialisers run before the constructor body, so this folder already exists when
        /// MiroNor("start") is called.
        /// </summary>
        private readonly string mironorFolder = Directory.CreateTempSubdirectory("mironor-").FullName;
        /// <summary>
        /// The connection string, taken from the trimmed standard output of the MiroNor start
        /// script.
        /// </summary>
        private readonly string mironor;
        private readonly int sapPort = RunningService.FreePort();

        /// <summary>
        /// Parameterless constructor for the collection fixture; it gives the test-mode line.
        /// </summary>
        public KtlLine() : this(false)
        {
        }

        /// <summary>In production the line also runs the KTL polling services (enabled, then the service restarted).</summary>
        protected KtlLine(bool production)
        {
            // Starts the MiroNor server on a fresh free port. Whatever the script prints becomes
            // the connection string placed in the service settings.
            mironor = MiroNor("start", RunningService.FreePort().ToString());
            SapData = Path.Combine(Service.Folder, "units.json");
            // Each run works on its own copy in the service folder, and the copy is what the stub
            // is given.
            File.Copy(Path.Combine(RunningService.RepoRoot, "stubs", "SapSoap", "units.json"), SapData);
            // Finds the build configuration as the folder above the target-framework folder. For
            // example, ".../bin/Debug/<framework>/" gives "Debug", so the stub DLL is taken from
            // the same configuration as these tests.
            string configuration = new DirectoryInfo(Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory)).Parent.Name;
            // Launches the SapSoap stub on sapPort with the unit-file copy, using the service
            // folder as its working folder.
            Service.Start("dotnet", $"\"{RunningService.RepoRoot}/stubs/SapSoap/bin/{configuration}/net10.0/SapSoap.dll\" {sapPort} \"{SapData}\"", Service.Folder, "listening");
            // The first start is always in test mode. In production the service's database is then
            // in place for the polling rows inserted below.
            Process service = StartService(false);
            if (production)
            {
                // Enables two KTL polling methods and one that does not exist. The missing one is
                // the case that the production test expects to be logged as "NOT FOUND".
                Service.Execute("INSERT INTO polling_service (enabled, description, name) VALUES (1, 'KTL', 'RobotWatchDogThread'), (1, 'KTL', 'SAPBookingRequestWorkerThreadFunction'), (1, 'KTL', 'NoSuchPollingMethod')");
                // Kills the whole process tree and waits for it to exit before the restart.
                service.Kill(true);
                service.WaitForExit();
                // Output is locked because other threads append to it. Clearing it makes
                // WaitForOutput in the production tests match only text from the restarted
                // service.
                lock (Service.Output) Service.Output.Clear();
                // The restart runs with RunInProduction true, so the service comes up with the
                // enabled polling rows.
                StartService(true);
            }
        }

        /// <summary>
        /// bool.ToString gives "True" or "False", so the value is lowercased to "true" or "false"
        /// for the settings fragment. The robot PLC address is given as host:port so that the
        /// simulator's port is reached.
        /// </summary>
        private Process StartService(bool production) => Service.StartService(sapPort: sapPort, settings:
            $"<RunInProduction>{production.ToString().ToLowerInvariant()}</RunInProduction><TPVKTLSettings><miroNorConnectionString>{mironor}</miroNorConnectionString>" +
            $"<RobotPLCIP>127.0.0.1:{Plc.Port}</RobotPLCIP></TPVKTLSettings><SAPSettings><sapUsername>KTLROBOT</sapUsername><sapPassword>TrackIS</sapPassword></SAPSettings>");

        /// <summary>Posts the roofs as read tags, the first with the best score.</summary>
        public async Task<string> Post(string action, params string[] roofs)
        {
            // Scores count down from the number of roofs, so the first roof is the best. With
            // three roofs the scores are 3, 2 and 1. Each EPC is the prefix plus the roof, so Roof
            // becomes "E2801160100200300".
            var tags = roofs.Select((roof, i) => new { TagEPC = "E2801160" + roof, TagName = roof, TagReadScore = roofs.Length - i });
            // With no roofs the body is an empty JSON array. Several tests post that to trigger a
            // route without any read tag.
            HttpResponseMessage response = await Service.Http.PostAsJsonAsync("TrackIS_Service/TPVKTLBrezice/" + action, tags);
            return await response.Content.ReadAsStringAsync();
        }

        public Task<string> Get(string action) => Service.Get("TrackIS_Service/TPVKTLBrezice/" + action);

        /// <summary>
        /// Asks for the top 1 row. Single throws unless exactly one row comes back.
        /// </summary>
        public async Task<JsonElement> LatestMiroNorRow() => JsonDocument.Parse(await Get("GetLatestPostGreSQLInserts?topN=1")).RootElement.EnumerateArray().Single();

        /// <summary>What the robot's PLC holds after loading a caldan: roof A with its SAP data, B empty unless given, C empty (no units).</summary>
        public void LoadCaldan(string roofA, string roofB = "0")
        {
            // Each entry is "address value", split on the space. Roof A's values are what the
            // paint-entry test later expects in MiroNor: 130.5 at DBD712 and 20 at DBW810. Roof B
            // goes to DBD740 and stays "0" when not given.
            foreach (string line in new[] { "DB12.DBD700 500100", $"DB12.DBD704 {roofA}", "DB12.DBD708 4711", "DB12.DBD712 130.5", "DB12.DBD724 12.5", "DB12.DBD736 0",
                $"DB12.DBD740 {roofB}", "DB12.DBD744 0", "DB12.DBD772 0", "DB12.DBD776 0", "DB12.DBD780 0", "DB12.DBX808.0 1", "DB12.DBW810 20", "DB12.DBX812.4 1", "DB12.DBW814 180" })
            {
                Plc.Set(line.Split(' ')[0], line.Split(' ')[1]);
            }
            // Writes the two unit strings for each roof slot at fixed offsets. For slot 700 they
            // land at DBB716 and DBB728; for slot 736 at DBB752 and DBB764.
            foreach (int slot in new[] { 700, 736 })
            {
                Plc.SetString($"DB12.DBB{slot + 16}", "kg");
                Plc.SetString($"DB12.DBB{slot + 28}", "m2");
            }
            Plc.SetString("DB12.DBB816", "C");
        }

        /// <summary>
        /// Runs mironor.sh through bash with the command, the data folder and the optional port.
        /// </summary>
        private string MiroNor(string command, string port = "")
        {
            using Process process = Process.Start(new ProcessStartInfo("bash", $"\"{RunningService.RepoRoot}/stubs/MiroNor/mironor.sh\" {command} \"{mironorFolder}\" {port}") { RedirectStandardOutput = true });
            // Reads standard output to the end before WaitForExit, so a full pipe cannot block the
            // script while this side waits for it. The trimmed text is the value returned.
            string output = process.StandardOutput.ReadToEnd().Trim();
            process.WaitForExit();
            return output;
        }

        public void Dispose()
        {
            // The service goes first, while the PLC and MiroNor it talks to are still up. MiroNor
            // is stopped before its folder is deleted.
            Service.Dispose();
            Plc.Dispose();
            MiroNor("stop");
            Directory.Delete(mironorFolder, true);
        }
    }

    /// <summary>
    /// A separate type so that IClassFixture can request a production line distinct from the
    /// collection's test-mode KtlLine.
    /// </summary>
    public class KtlLineInProduction : KtlLine
    {
        public KtlLineInProduction() : base(true)
        {
        }
    }

    /// <summary>
    /// Every class in the "ktl line" collection shares one KtlLine instance. Its PLC and tables
    /// therefore carry state from test to test, which is why several tests reset addresses first.
    /// </summary>
    [CollectionDefinition("ktl line")]
    public class KtlLineCollection : ICollectionFixture<KtlLine>
    {
    }

    /// <summary>The TPVKTLBrezice routes in test mode (RunInProduction false: _Q tables, sapq endpoints).</summary>
    [Collection("ktl line")]
    public class KtlRouteTests
    {
        private const string Roof = KtlLine.Roof;
        private readonly KtlLine line;

        public KtlRouteTests(KtlLine line)
        {
            this.line = line;
        }

        [Fact]
        public async Task MiroNorRoutes_TestTheConnection_InsertTheTestRecord_AndReadTheLatestRow()
        {
            // The route's message is compared verbatim.
            Assert.Equal("Povezava uspešna", await line.Get("TestPostGreSQLConnection"));
            // The test record's fixed values (koda_3 20300, kolicina_2 200.123) are then found in
            // the newest MiroNor row.
            Assert.Equal("True", await line.Get("InsertTestRecordToPostGreSQL"));
            JsonElement row = await line.LatestMiroNorRow();
            Assert.Equal(20300, row.GetProperty("koda_3").GetInt32());
            Assert.Equal(200.123m, row.GetProperty("kolicina_2").GetDecimal());
        }

        [Fact]
        public async Task RobotEntry_WritesTheSapRecipeToThePlc_AndCaldanLoadingAndPaintEntryPutTheCarrierIntoMiroNor()
        {
            // Puts the same roof in the PLC's read-roof slot as the tag posted next, so that the
            // two agree.
            line.Plc.Set("DB12.DBD316", Roof);

            // An empty answer is success on these routes. Failures return a message, as in the 999
            // test.
            Assert.Equal("", await line.Post("KTLRobotEntryAction?readPointId=7", Roof));
            // The recipe from the SAP unit must be written to the PLC, with status 1 in DBW54.
            Assert.Equal(new[] { "500100", Roof, "4711", "True", "20", "180", "1" }, new[] { "DB12.DBD400", "DB12.DBD404", "DB12.DBD408", "DB12.DBX508.0", "DB12.DBW510", "DB12.DBW514", "DB12.DBW54" }.Select(line.Plc.Get));
            // In test mode the result row goes to the _Q table and is found by the readPointId
            // from the query string.
            Assert.Equal("OK", line.Service.Scalar("SELECT _E_RESULT_STR FROM KTL_roof_info_Q WHERE id_read_point = 7"));
            // Resets the status and posts with no tags. DBW54 must be set back to 1.
            line.Plc.Set("DB12.DBW54", "0");
            Assert.Equal("", await line.Post("KTLRobotEntryAction?readPointId=7"));
            Assert.Equal("1", line.Plc.Get("DB12.DBW54"));

            // Loads roof A = Roof and roof B = 100200301. DBW58 must be acknowledged with 1, and a
            // HUMMOVE_01 booking to 128200_IN must be queued with the shown sub_process.
            line.LoadCaldan(Roof, "100200301");
            Assert.Equal("", await line.Post("KTLRobotFinishedCaldanLoadingAction"));
            Assert.Equal("1", line.Plc.Get("DB12.DBW58"));
            Assert.Equal("1280_128300_KTLIN_01", line.Service.Scalar("SELECT sub_process FROM SAPBookingRequest_Q WHERE roof = @roof AND process = @process AND microlocationTo = @to", ("@roof", Roof), ("@process", "HUMMOVE_01"), ("@to", "128200_IN")));

            Assert.Equal("", await line.Post("KTLPaintProcessEntryAction", Roof));
            JsonElement row = await line.LatestMiroNorRow();
            // The MiroNor row is traced from LoadCaldan: koda_1 is the roof, kolicina_1 130.5 came
            // from DBD712 and program 20 from DBW810. rfid_reader_nr is 10 for paint entry, while
            // the production oven test expects 3.
            Assert.Equal((int.Parse(Roof), 130.5m, 20, true, 10), (row.GetProperty("koda_1").GetInt32(), row.GetProperty("kolicina_1").GetDecimal(), row.GetProperty("program").GetInt32(), row.GetProperty("ultrazvok_3").GetBoolean(), row.GetProperty("rfid_reader_nr").GetInt32()));
        }

        [Fact]
        public async Task OvenEntry_SendsAStoredTripletToMiroNorOnce()
        {
            // Caldan loading stores the triplet for 100200301 (roof A here), which the oven entry
            // then looks up.
            line.LoadCaldan("100200301");
            await line.Post("KTLRobotFinishedCaldanLoadingAction");

            Assert.Equal("", await line.Post("KTLOvenProcessEntryAction", "100200301"));
            Assert.Equal(100200301, (await line.LatestMiroNorRow()).GetProperty("koda_1").GetInt32());
            // The second oven entry finds no triplet, so the first send used it up.
            Assert.StartsWith("No triplet information found", await line.Post("KTLOvenProcessEntryAction", "100200301"));
        }

        [Fact]
        public async Task RobotEntry_RoofUnknownToSap_WritesStatus11Then10_AndReturnsTheSapMessage()
        {
            // An unknown roof in both the PLC slot and the posted tag. The SAP stub's "does not
            // exist" text is passed back to the caller.
            line.Plc.Set("DB12.DBD316", "999");

            Assert.Contains("HU 999 does not exist", await line.Post("KTLRobotEntryAction?readPointId=7", "999"));
            // The write log keeps the intermediate 000B write even though DBW54 ends at 10.
            Assert.Contains("DB12.DBW54 000B", line.Plc.Writes);
            Assert.Equal("10", line.Plc.Get("DB12.DBW54"));
        }

        [Fact]
        public async Task BufferEntry_AnswersTheRequestTypeInDBW0_WithStatusInDBW50()
        {
            // Clears the read-roof slots DBD300 to DBD316, because the shared line keeps values
            // left by other tests. DBW0 carries the request type, here 1.
            foreach (string slot in new[] { "DB12.DBD300", "DB12.DBD304", "DB12.DBD308", "DB12.DBD312", "DB12.DBD316" }) line.Plc.Set(slot, "0");
            line.Plc.Set("DB12.DBW0", "1");

            Assert.Equal("", await line.Post("KTLRobotBufferEntryAction?readPointId=5", Roof));
            // A known roof is answered with the roof in DBD104, its value 500100 in DBD100 and
            // status 1 in DBW50.
            Assert.Equal((Roof, "500100", "1"), (line.Plc.Get("DB12.DBD104"), line.Plc.Get("DB12.DBD100"), line.Plc.Get("DB12.DBW50")));

            // An unknown roof gives a "(GetHUM)" message and status 13.
            Assert.Contains("(GetHUM)", await line.Post("KTLRobotBufferEntryAction?readPointId=5", "999"));
            Assert.Equal("13", line.Plc.Get("DB12.DBW50"));

            // With DBD300 set to Roof, the route reports "(Roof not read)" and sets status 10.
            line.Plc.Set("DB12.DBD300", Roof);
            Assert.Contains("(Roof not read)", await line.Post("KTLRobotBufferEntryAction?readPointId=5", Roof));
            Assert.Equal("10", line.Plc.Get("DB12.DBW50"));

            // Request type 4 with no posted tags still ends with status 1.
            line.Plc.Set("DB12.DBW0", "4");
            Assert.Equal("", await line.Post("KTLRobotBufferEntryAction?readPointId=5"));
            Assert.Equal("1", line.Plc.Get("DB12.DBW50"));
        }

        [Fact]
        public async Task CaldanUnloading_AcknowledgesAndQueuesTheKTLOUTBooking_ButNotAgainForARecentRoof()
        {
            // The first unloading of 100200302 is acknowledged with 1 in DBW62. A second one right
            // after is refused with status 10, and the count stays at one KTLOUT booking for that
            // roof.
            line.Plc.Set("DB12.DBD1004", "100200302");

            Assert.Equal("", await line.Post("KTLRobotFinishedCaldanUnloadingAction", "100200302"));
            Assert.Equal("1", line.Plc.Get("DB12.DBW62"));
            Assert.Contains("None of the ROOF numbers", await line.Post("KTLRobotFinishedCaldanUnloadingAction", "100200302"));
            Assert.Equal("10", line.Plc.Get("DB12.DBW62"));
            Assert.Equal(1, Convert.ToInt32(line.Service.Scalar("SELECT COUNT(*) FROM SAPBookingRequest_Q WHERE roof = '100200302' AND process = '1280_128300_KTLOUT_01'")));
        }

        [Fact]
        public async Task TestWriteStatusFromEnumerator_WritesDBW62()
        {
            line.Plc.Set("DB12.DBW62", "0");

            // The route names the address it wrote and the result, and DBW62 goes from the reset 0
            // to 1.
            Assert.Equal("DB12.DBW62 -> OK", await line.Get("TestWriteStatusFromEnumerator"));
            Assert.Equal("1", line.Plc.Get("DB12.DBW62"));
        }

        [Fact]
        public async Task PresaInPralnicaBookingRequest_QueuesTheGivenProcessAndLocation_AndRefusesAnEmptyRoof()
        {
            // The booking row takes its process, location and read point straight from the query
            // string.
            Assert.Equal("", await line.Get("PresaInPralnicaSAPBookingRequestAction?roof=100200303&SAPProcess=HUMMOVE_01&SAPLocation=121000_IN&readPointId=4"));
            Assert.Equal("121000_IN", line.Service.Scalar("SELECT microlocationTo FROM SAPBookingRequest_Q WHERE roof = '100200303' AND process = 'HUMMOVE_01' AND id_read_point = 4"));
            // Without a roof parameter nothing is queued and the answer starts with "ERROR:No
            // ROOF".
            Assert.StartsWith("ERROR:No ROOF", await line.Get("PresaInPralnicaSAPBookingRequestAction?SAPProcess=HUMMOVE_01&SAPLocation=121000_IN&readPointId=4"));
        }
    }

    /// <summary>The KTL polling services and the production set (RunInProduction true: _P tables, sapp endpoints).</summary>
    public class KtlProductionTests : IClassFixture<KtlLineInProduction>
    {
        /// <summary>
        /// Typed as the base class because the tests use only KtlLine members.
        /// </summary>
        private readonly KtlLine line;

        public KtlProductionTests(KtlLineInProduction line)
        {
            this.line = line;
        }

        [Fact]
        public async Task PollingServices_WatchdogWritesDBW90_BookingWorkerBooksTheMove_AndGivesUpAnUnknownRoofAfterThreeTries()
        {
            // Roof B is 999, which the SAP stub does not know. Its booking is the one expected to
            // stop at three tries.
            line.LoadCaldan(KtlLine.Roof, "999");
            Assert.Equal("", await line.Post("KTLRobotFinishedCaldanLoadingAction"));

            // The booking worker runs in the background, so the test polls until 999 reaches
            // retryCount 3.
            Assert.True(Wait(() => Convert.ToInt32(line.Service.Scalar("SELECT COUNT(*) FROM SAPBookingRequest_P WHERE roof = '999' AND retryCount = 3")) == 1));
            // The known roof's booking is marked successful. The SAP data file holds its location
            // and process.
            Assert.Equal(1, Convert.ToInt32(line.Service.Scalar("SELECT success FROM SAPBookingRequest_P WHERE roof = @roof", ("@roof", KtlLine.Roof))));
            Assert.Contains("\"Location\": \"128200_IN\"", File.ReadAllText(line.SapData));
            Assert.Contains("\"1280_128300_KTLIN_01\"", File.ReadAllText(line.SapData));
            // Without hoursBack, the failed-request list still includes 999 with the SAP message.
            Assert.Contains("HU 999 does not exist", await line.Service.Get("TrackIS_Service/BRISALIOPralnicaInPrese/GetFailedSAPRequests"));
            // The lines from here check the polling services: production SAP calls go to the sapp
            // path, the watchdog writes 1 to DBW90, and the missing method is logged.
            Assert.True(line.Service.WaitForOutput("/sapp/prcss_sf_process_01"));
            Assert.True(Wait(() => line.Plc.Writes.Contains("DB12.DBW90 0001")));
            Assert.True(line.Service.WaitForOutput("Method 'NoSuchPollingMethod' NOT FOUND."));
        }

        [Fact]
        public async Task OvenEntry_InProduction_TakesTheTripletFromTheProductionTable_WithTheOvenReaderNumber()
        {
            line.LoadCaldan("100200304");
            await line.Post("KTLRobotFinishedCaldanLoadingAction");

            // In production the triplet is stored in the _P table, not _Q.
            Assert.Equal(1, Convert.ToInt32(line.Service.Scalar("SELECT COUNT(*) FROM KTLBreziceTriplets_P WHERE A_roof = 100200304")));
            Assert.Equal("", await line.Post("KTLOvenProcessEntryAction", "100200304"));
            // Oven entry reports reader number 3, while paint entry reports 10.
            Assert.Equal(3, (await line.LatestMiroNorRow()).GetProperty("rfid_reader_nr").GetInt32());
        }

        /// <summary>
        /// Polls every 200 ms for up to 40 s. The condition is checked once more at the end, so one
        /// that turns true just at the deadline still passes.
        /// </summary>
        private static bool Wait(Func<bool> condition)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            while (!condition() && stopwatch.ElapsedMilliseconds < 40000) Thread.Sleep(200);
            return condition();
        }
    }
}
