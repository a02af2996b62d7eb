using System.Text.Json;
using MOXA_CSharp_MXIO.Simulator;
using S7.Net.Simulator;
using Xunit;
using ZebraFSCamera.Simulator;

namespace TrackIS.Service.Tests
{
    /// <summary>
    /// The JalrofenSAP routes through the SAP client against the SAP stand-in and its units file.
    /// </summary>
    [Collection("running service")]
    public class JalrofenSapTests : IDisposable
    {
        /// <summary>
        /// Roof 300100 holds one content line of material 4711 with quantity 10; the bookings and
        /// quantities asserted below are traced from this starting state.
        /// </summary>
        private const string Units = """
            { "300100": { "Humnumberin": "700001", "Location": "128100_IN", "Weightbr": 52.5, "Weightnt": 50,
                "Contents": [ { "Humnumberin": "700001", "Matnr": "4711", "Quantity": 10, "Characteristics": { "K_001_128300_LAKIRANJE": "1", "K_019_128300_POVRSINA": "3.25" } } ] } }
            """;
        private const string Route = "TrackIS_Service/JalrofenSAP/";
        /// <summary>
        /// Credentials passed as query parameters; the noUser call in SapErrors leaves them out to
        /// provoke the missing-username result.
        /// </summary>
        private const string User = "SAPUser=trackis&SAPPass=secret";
        private readonly RunningService service;
        private readonly SapStandIn sap;

        public JalrofenSapTests(RunningService service)
        {
            this.service = service;
            sap = new SapStandIn(service.Folder, Units);
            sap.PointServiceAt(service);
        }

        private async Task<JsonElement> Call(string action)
        {
            // service.Get already fails the test on a non-success status, so only successful
            // bodies reach the JSON parser.
            return JsonDocument.Parse(await service.Get(Route + action)).RootElement;
        }

        [Fact]
        public async Task Routes_AnswerWithTheUnitsSapData_AndBookIntoIt()
        {
            // The calls run in this order, and the Bookings array asserted below follows the same
            // order.
            JsonElement single = await Call($"GetHUMContainer?roof=300100&runInProduction=false&{User}");
            JsonElement multi = await Call($"GetHUMMultiContainer?roof=300100&runInProduction=false&{User}");
            JsonElement move = await Call($"GetHUMMove?roof=300100&process=HUMMOVE_01&moveToLoc=128150_IN&runInProduction=false&{User}");
            JsonElement wash = await Call($"GetHUMWash?roof=300100&process=1280_128150_PRANJEIN_01&runInProduction=false&{User}");
            JsonElement output = await Call($"GetHUMOut?roof=300100&ident=4800&bin=B7&quantity=4&workcenter=1280&processType=1280_128100_HUMOUT_01&runInProduction=false&{User}");
            JsonElement stackerIn = await Call($"GetStackerInProcess?roof=300100&workcenter=128100&processType=1280_128100_STACKERIN_01&runInProduction=false&{User}");
            JsonElement consumed = await Call($"GetStackerConsProcess?roof=300100&ident=4711&amount=3&humnumberin=700001&processType=1280_128100_STACKERCONS_01&runInProduction=false&{User}");

            Assert.Equal("OK", single.GetProperty("e_RESULT_STR").GetString());
            Assert.Equal(4711, single.GetProperty("matnr").GetInt32());
            Assert.Equal(700001, single.GetProperty("humnumberin").GetInt32());
            Assert.Equal(3.25, single.GetProperty("k_019_128300_POVRSINA").GetDouble());
            JsonElement hu = multi.GetProperty("eOut").GetProperty("eHuDetails")[0];
            Assert.Equal(10, hu.GetProperty("quantity").GetDecimal());
            Assert.Equal("4711", hu.GetProperty("material")[0].GetProperty("matnr").GetString());
            // The routes report their result number under different property names (e_RESULT_NUM,
            // eResultNum, response.resultNum), and these five are summed so that one assertion
            // expects 0 from all.
            Assert.Equal(0, move.GetProperty("e_RESULT_NUM").GetInt32() + wash.GetProperty("e_RESULT_NUM").GetInt32() + output.GetProperty("eResultNum").GetInt32()
                + stackerIn.GetProperty("response").GetProperty("resultNum").GetInt32() + consumed.GetProperty("response").GetProperty("resultNum").GetInt32());
            JsonElement unit = sap.Unit("300100");
            // The location read back is the one left after all bookings above, not the 128150_IN
            // that the move asked for.
            Assert.Equal("128100", unit.GetProperty("Location").GetString());
            // Only the move, wash, stacker-in and consumption processes appear as bookings; the
            // HUMOut call shows up in Contents instead.
            Assert.Equal(new[] { "HUMMOVE_01", "1280_128150_PRANJEIN_01", "1280_128100_STACKERIN_01", "1280_128100_STACKERCONS_01" }, unit.GetProperty("Bookings").EnumerateArray().Select(b => b.GetString()));
            // Consuming 3 of the 10 pieces of 4711 leaves 7 with an empty Bin, hence the trailing
            // space; the HUMOut call adds 4 of 4800 in bin B7.
            Assert.Equal(new[] { "4711 7 ", "4800 4 B7" }, unit.GetProperty("Contents").EnumerateArray().Select(c => $"{c.GetProperty("Matnr")} {c.GetProperty("Quantity")} {c.GetProperty("Bin")}"));
        }

        [Fact]
        public async Task SapErrors_ComeBackAsTheRoutesResult_AndBookNothing()
        {
            JsonElement unknown = await Call($"GetHUMContainer?roof=999999&runInProduction=false&{User}");
            JsonElement unknownMulti = await Call($"GetHUMMultiContainer?roof=999999&runInProduction=false&{User}");
            // Asks to consume 11 while the unit holds only 10.
            JsonElement tooMuch = await Call($"GetStackerConsProcess?roof=300100&ident=4711&amount=11&humnumberin=700001&processType=1280_128100_STACKERCONS_01&runInProduction=false&{User}");
            JsonElement noUser = await Call("GetHUMMove?roof=300100&process=HUMMOVE_01&runInProduction=false");

            Assert.Equal(2, unknown.GetProperty("e_RESULT_NUM").GetInt32());
            Assert.Equal("HU 999999 does not exist", unknown.GetProperty("e_RESULT_STR").GetString());
            Assert.Equal(2, unknownMulti.GetProperty("eOut").GetProperty("eResultNum").GetInt32());
            Assert.Equal(1, tooMuch.GetProperty("response").GetProperty("resultNum").GetInt32());
            Assert.Equal(-1, noUser.GetProperty("e_RESULT_NUM").GetInt32());
            Assert.Contains("username is not provided", noUser.GetProperty("e_RESULT_STR").GetString());
            // The quantity stays at the seeded 10, showing that the rejected consumption booked
            // nothing.
            Assert.Equal(10, sap.Unit("300100").GetProperty("Contents")[0].GetProperty("Quantity").GetDecimal());
        }

        [Fact]
        public async Task RunInProduction_ChoosesTheProductionOrTheTestEndpoint()
        {
            await Call($"GetHUMMove?roof=300100&process=HUMMOVE_01&runInProduction=true&{User}");
            // runInProduction=true has to reach the /sapp/ path, and no /sapq/ line may have
            // appeared yet.
            Assert.True(sap.Printed("/sapp/MOVE_PRCSSSFMODEL _-PRCSS_-SF_PROCESS_01 300100 user=trackis"));
            Assert.False(sap.Printed("/sapq/"));

            await Call($"GetHUMMove?roof=300100&process=HUMMOVE_01&runInProduction=false&{User}");
            Assert.True(sap.Printed("/sapq/MOVE_PRCSSSFMODEL"));
        }

        public void Dispose()
        {
            sap.Dispose();
        }
    }

    /// <summary>
    /// The BRISALIOPralnicaInPrese routes against the SAP stand-in, a PLC simulator and an ioLogik
    /// simulator configured as the devices of a work place (camera at 127.0.0.1, on the port 107 the code calls).
    /// </summary>
    [Collection("running service")]
    public class PralnicaInPreseTests : IDisposable
    {
        /// <summary>
        /// Roof 410100 holds two content lines. Roof 410200 already carries the PRANJEOUT booking,
        /// which the wash test expects to keep it from getting a move booking.
        /// </summary>
        private const string Units = """
            { "410100": { "Humnumberin": "810001", "Contents": [ { "Humnumberin": "810001", "Matnr": "5100", "Quantity": 12 }, { "Humnumberin": "810002", "Matnr": "5200", "Quantity": 6 } ] },
              "410200": { "Humnumberin": "810003", "Contents": [ { "Humnumberin": "810003", "Matnr": "5100", "Quantity": 1 } ], "Bookings": [ "1280_128150_PRANJEOUT_01" ] } }
            """;
        private const string Route = "TrackIS_Service/BRISALIOPralnicaInPrese/";
        private readonly RunningService service;
        private readonly SapStandIn sap;
        private readonly PlcSimulator plc = PlcSimulator.Start(0);
        private readonly IoLogikSimulator moxa = IoLogikSimulator.Start(0);
        private readonly string workPlace;

        public PralnicaInPreseTests(RunningService service)
        {
            this.service = service;
            sap = new SapStandIn(service.Folder, Units);
            sap.PointServiceAt(service);
            // The PLC port makes the barcode differ between test instances, which all write into
            // the same database.
            workPlace = $"PRESS-{plc.Port}";
            service.Execute("INSERT INTO work_place (description, barcode) VALUES ('Press', @b)", ("@b", workPlace));
            // Adds three devices to the new work place: the PLC with type 0, the ioLogik with type
            // 1 and output pins 0,1,2, and the camera, by address only, with type 2.
            service.Execute(@"INSERT INTO work_place_devices (id_work_place, device_ip, output_pins_csv, id_device_type)
                SELECT id, @plc, NULL, 0 FROM work_place WHERE barcode = @b UNION ALL SELECT id, @moxa, '0,1,2', 1 FROM work_place WHERE barcode = @b
                UNION ALL SELECT id, @camera, NULL, 2 FROM work_place WHERE barcode = @b", ("@b", workPlace), ("@plc", $"127.0.0.1:{plc.Port}"), ("@moxa", $"127.0.0.1:{moxa.Port}"), ("@camera", "127.0.0.1"));
            // Gives the work place a bin with barcode workPlace-B1, which the handheld output test
            // scans.
            service.Execute("INSERT INTO work_place_bin (id_work_place, barcode, bin_number) SELECT id, @bin, 1 FROM work_place WHERE barcode = @b", ("@b", workPlace), ("@bin", workPlace + "-B1"));
        }

        private async Task<HttpResponseMessage> Call(string action)
        {
            // Returns the raw response without asserting, so that tests can check error status
            // codes.
            return await service.Http.GetAsync(Route + action);
        }

        /// <summary>
        /// The value once it equals the expected one or 5 s have passed: the service sends the
        /// traffic light (coils 0-2) and the HMI error reports without waiting for them.
        /// </summary>
        private static string Settled(Func<string> read, string expected)
        {
            string value = read();
            // At most 50 rereads 100 ms apart, about 5 s.
            for (int i = 0; i < 50 && value != expected; i++)
            {
                Thread.Sleep(100);
                value = read();
            }
            // Returns the last value read even when it never matched, so the failing assertion
            // shows what was actually there.
            return value;
        }

        private string Light(string expected)
        {
            // Reads coils 0 to 2 as a string such as 1,0,0 for only coil 0 on.
            return Settled(() => string.Join(",", Enumerable.Range(0, 3).Select(coil => moxa.GetCoil(coil) ? 1 : 0)), expected);
        }

        private int Queued(string roof, string process, params (string column, object value)[] where)
        {
            // For example, where ("ident", "5100"), ("amount", 9) gives " AND ident = @v0 AND
            // amount = @v1", with parameters @v0, @v1, @roof and @process.
            string condition = string.Concat(where.Select((w, i) => $" AND {w.column} = @v{i}"));
            return Convert.ToInt32(service.Scalar("SELECT COUNT(*) FROM SAPBookingRequest_Q WHERE roof = @roof AND process = @process" + condition,
                where.Select((w, i) => ($"@v{i}", w.value)).Append(("@roof", roof)).Append(("@process", process)).ToArray()));
        }

        [Fact]
        public async Task PressInput_WritesTheRoofsSapContentsIntoTheBin_AndLightsGreenWhenThePressAccepts()
        {
            // This bit is set before the call, and the assertions below expect the accepted path
            // with a green light.
            plc.Set("DB991.DBX122.4", "1");

            HttpResponseMessage response = await Call($"PressInput?workPlaceBarcode={workPlace}&binNumber=0&externalRoof=410100");

            Assert.True(response.IsSuccessStatusCode);
            Assert.Equal("410100", plc.Get("DB991.DBD128"));
            // The two SAP content lines of roof 410100 land in blocks starting at DBB200 and
            // DBB250: material, quantity, then the unit number.
            Assert.Equal("5100 12 810001 5200 6 810002", $"{plc.GetString("DB991.DBB200")} {plc.Get("DB991.DBD224")} {plc.Get("DB991.DBD228")} {plc.GetString("DB991.DBB250")} {plc.Get("DB991.DBD274")} {plc.Get("DB991.DBD278")}");
            Assert.Equal("True", plc.Get("DB991.DBX122.1"));
            Assert.Equal("1,0,0", Light("1,0,0"));
        }

        [Fact]
        public async Task PressInput_UnknownRoof_ReportsTheSapErrorToThePress_AndWritesNoBin()
        {
            HttpResponseMessage response = await Call($"PressInput?workPlaceBarcode={workPlace}&binNumber=0&externalRoof=499999");

            Assert.Equal(501, (int)response.StatusCode);
            Assert.Equal("True 10", Settled(() => $"{plc.Get("DB991.DBX0.2")} {plc.Get("DB991.DBW2")}", "True 10"));
            // The roof field keeps its initial 0, showing that no bin contents were written.
            Assert.Equal("0", plc.Get("DB991.DBD128"));
            Assert.Equal("0,1,1", Light("0,1,1"));
        }

        [Fact]
        public async Task StackerAndHandheldOutput_QueueTheBookingsOfWhatThePlcBinsHold()
        {
            // Seeds the PLC bin data that the stacker and handheld routes read back.
            plc.Set("DB991.DBD128", "410100");
            plc.SetString("DB991.DBB200", "5100");
            plc.Set("DB991.DBD220", "9");
            plc.Set("DB991.DBD224", "12");
            plc.Set("DB991.DBD228", "810001");
            plc.Set("DB995.DBX522.0", "1");
            plc.SetString("DB995.DBB500", "B1");
            plc.SetString("DB995.DBB600", "5300");
            plc.Set("DB995.DBD620", "4");
            // Clearing the roof field makes the first deactivate fail and leave its bit false; the
            // roof is restored before the calls that should succeed.
            plc.Set("DB991.DBD128", "0");
            Assert.False((await Call($"PressStackerOnInputDeactivate?workPlaceBarcode={workPlace}&binNumber=0&workcenter=128100")).IsSuccessStatusCode);
            Assert.Equal("False", plc.Get("DB991.DBX122.1"));
            plc.Set("DB991.DBD128", "410100");

            Assert.True((await Call($"PressStackerOnInputActivate?workPlaceBarcode={workPlace}&binNumber=0&workcenter=128100")).IsSuccessStatusCode);
            Assert.True((await Call($"PressStackerOnInputDeactivate?workPlaceBarcode={workPlace}&binNumber=0&workcenter=128100")).IsSuccessStatusCode);
            Assert.True((await Call($"PressOutputHandheld?roof=410100&binBarcode={workPlace}-B1")).IsSuccessStatusCode);

            Assert.Equal(1, Queued("410100", "1280_128100_STACKERIN_01", ("workcenter", "128100")));
            // The queued amount is 9, taken from DBD220, not the 12 held in DBD224.
            Assert.Equal(1, Queued("410100", "1280_128100_STACKERCONS_01", ("ident", "5100"), ("amount", 9), ("humnumberin", "810001")));
            // The handheld booking carries material 5300 and quantity 4 seeded into DB995, with B1
            // as the target microlocation.
            Assert.Equal(1, Queued("410100", "1280_128100_HUMOUT_01", ("ident", "5300"), ("amount", 4), ("workcenter", "1280"), ("microlocationTo", "B1")));
            Assert.Equal("True True", $"{plc.Get("DB991.DBX122.1")} {plc.Get("DB995.DBX522.1")}");
        }

        [Fact]
        public async Task WashInAndOut_QueueTheMoveAndWashBookings_ButNothingForAWashedOrUnknownRoof()
        {
            Assert.True((await Call($"ProcessWashIn?roof=410100&workPlaceBarcode={workPlace}")).IsSuccessStatusCode);
            Assert.True((await Call($"ProcessWashOut?roof=410100&workPlaceBarcode={workPlace}")).IsSuccessStatusCode);
            Assert.True((await Call($"ProcessWashIn?roof=410200&workPlaceBarcode={workPlace}")).IsSuccessStatusCode);
            HttpResponseMessage unknown = await Call($"ProcessWashIn?roof=499999&workPlaceBarcode={workPlace}");

            Assert.Equal(1, Queued("410100", "HUMMOVE_01", ("microlocationTo", "128150_IN")));
            // The wash-in row has to point at the id of the move row queued for the same roof.
            Assert.Equal(1, Queued("410100", "1280_128150_PRANJEIN_01", ("dependentId", service.Scalar("SELECT id FROM SAPBookingRequest_Q WHERE roof = @roof AND process = @process", ("@roof", "410100"), ("@process", "HUMMOVE_01")))));
            Assert.Equal(1, Queued("410100", "1280_128150_PRANJEOUT_01"));
            // Neither roof 410200, already washed, nor the unknown 499999 gets a move booking.
            Assert.Equal(0, Queued("410200", "HUMMOVE_01") + Queued("499999", "HUMMOVE_01"));
            Assert.Equal(400, (int)unknown.StatusCode);
            // The light read here is the state left after the last call, the unknown roof.
            Assert.Equal("0,0,1", Light("0,0,1"));
        }

        [Fact]
        public async Task AutomaticOutput_ReportsACameraNotAnswering_AndQueuesTheBinUnderTheRoofTheCameraReads()
        {
            // Seeds bin 2's data: bin B3, material 5300, quantity 4.
            plc.SetString("DB995.DBB900", "B3");
            plc.SetString("DB995.DBB1000", "5300");
            plc.Set("DB995.DBD1020", "4");

            HttpResponseMessage response = await Call($"PressOutputAutomaticProcessBinRequest?workPlaceBarcode={workPlace}&binNumber=2&workcenter=1280");

            // No camera simulator is listening yet, so the route reports a camera error.
            Assert.Equal(400, (int)response.StatusCode);
            Assert.Contains("Camera error", await response.Content.ReadAsStringAsync());
            Assert.Equal("1", Settled(() => plc.Get("DB995.DBW2"), "1"));
            Assert.Equal("0,0,1", Light("0,0,1"));

            using CameraSimulator camera = CameraSimulator.Start(107);
            camera.Read("410100");
            Assert.True((await Call($"PressOutputAutomaticProcessBinRequest?workPlaceBarcode={workPlace}&binNumber=2&workcenter=1280")).IsSuccessStatusCode);
            Assert.Equal(1, Queued("410100", "1280_128100_HUMOUT_01", ("ident", "5300"), ("amount", 4), ("workcenter", "1280"), ("microlocationTo", "B3")));
            Assert.Equal("True", plc.Get("DB995.DBX922.1"));
            Assert.Equal("1,0,0", Light("1,0,0"));
        }

        public void Dispose()
        {
            sap.Dispose();
            plc.Dispose();
            moxa.Dispose();
        }
    }

    /// <summary>
    /// The Pralnica SAP booking worker, started by the service for its enabled polling_service row.
    /// </summary>
    public class PralnicaBookingWorkerTests
    {
        [Fact]
        public async Task EnabledWorker_BooksQueuedRows_RetriesFailuresThreeTimesIntoTheFailedList_AndLeavesUnknownProcesses()
        {
            using RunningService service = new RunningService(startService: false);
            // The first start runs without the polling_service row; the row is inserted only after
            // it.
            System.Diagnostics.Process first = service.StartService();
            service.Execute("INSERT INTO polling_service (enabled, description, name) VALUES (1, 'Pralnica', 'SAPBookingRequestWorkerForWashingAndPress')");
            first.Kill(true);
            first.WaitForExit();
            // Clearing Output keeps the second start from matching the first run's "started on"
            // line.
            lock (service.Output) service.Output.Clear();
            // This second start is the one that runs with the enabled row present.
            service.StartService();
            using SapStandIn sap = new SapStandIn(service.Folder, """{ "510100": { "Humnumberin": "910001", "Location": "128100_IN" } }""");
            sap.PointServiceAt(service);

            // Queues the move and wash-in rows for 510100 through the route, which the worker is
            // expected to book.
            await service.Get("TrackIS_Service/BRISALIOPralnicaInPrese/ProcessWashIn?roof=510100&workPlaceBarcode=NONE");
            service.Execute("INSERT INTO SAPBookingRequest_Q (roof, process, microlocationTo, microlocationFrom, retryCount, success) VALUES ('599999', 'HUMMOVE_01', '128150_IN', '', 0, 0), ('510100', 'UNKNOWN_01', '', '', 0, 0)");
            // Waits up to 60 × 500 ms = 30 s until three rows have either succeeded or reached
            // retryCount 3.
            for (int i = 0; i < 60 && Convert.ToInt32(service.Scalar("SELECT COUNT(*) FROM SAPBookingRequest_Q WHERE success = 1 OR retryCount >= 3")) < 3; i++)
            {
                await Task.Delay(500);
            }

            // Both 510100 rows succeeded; the UNKNOWN_01 row for the same roof is not counted,
            // since it never succeeded.
            Assert.Equal(2, Convert.ToInt32(service.Scalar("SELECT COUNT(*) FROM SAPBookingRequest_Q WHERE roof = '510100' AND success = 1")));
            Assert.Equal("128150_IN", sap.Unit("510100").GetProperty("Location").GetString());
            Assert.Equal(new[] { "HUMMOVE_01", "1280_128150_PRANJEIN_01" }, sap.Unit("510100").GetProperty("Bookings").EnumerateArray().Select(b => b.GetString()));
            string failed = await service.Get("TrackIS_Service/BRISALIOPralnicaInPrese/GetFailedSAPRequests?hoursBack=1");
            Assert.Contains("\"roof\":\"599999\"", failed);
            Assert.Contains("HU 599999 does not exist", failed);
            // retryCount + success of 0 shows that the worker neither tried nor marked the unknown
            // process.
            Assert.Equal(0, Convert.ToInt32(service.Scalar("SELECT retryCount + success FROM SAPBookingRequest_Q WHERE process = 'UNKNOWN_01'")));
        }
    }
}
