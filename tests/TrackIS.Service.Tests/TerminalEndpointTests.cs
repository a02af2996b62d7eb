/*
 * Integration tests that drive a running service over HTTP and check its answers against rows
 * seeded straight into its database with Execute and read back with Scalar. Some tests also start
 * MOXA ioLogik and Zebra camera simulators in process, so the service talks to real sockets.
 * TerminalEndpointTests share one started RunningService through the xunit collection, and each
 * test seeds rows under its own pins, barcodes and names and looks them up by those keys.
 * CameraReadPointTests and LogCleanupTests build their own service unstarted, so they can pick
 * start options or seed rows first. Checks on background work poll with RunningReader.WaitFor
 * instead of reading once.
 */
using System.IO.Compression;
using System.Net;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using MOXA_CSharp_MXIO.Simulator;
using TrackIS.SharedMethods;
using Xunit;
using ZebraFSCamera.Simulator;

namespace TrackIS.Service.Tests
{
    /// <summary>
    /// The endpoints that handheld terminals and stations call: the mobile API, work places, RFID pairing,
    /// the inventory upload, MOXA outputs, the Zebra FS camera trigger and the APK download.
    /// </summary>
    [Collection("running service")]
    public class TerminalEndpointTests
    {
        /// <summary>
        /// Supplied by the "running service" collection fixture, so every test in this class sees
        /// the same service and database.
        /// </summary>
        private readonly RunningService service;

        public TerminalEndpointTests(RunningService service)
        {
            this.service = service;
        }

        /// <summary>
        /// Posts the body as JSON under the TrackIS_Service/ prefix and returns the response text
        /// whatever the status code, so callers assert on error payloads as well as successes.
        /// </summary>
        private async Task<string> Post(string path, object body)
        {
            return await (await service.Http.PostAsJsonAsync("TrackIS_Service/" + path, body)).Content.ReadAsStringAsync();
        }

        [Fact]
        public async Task MobileApi_AnswersFromTheWorkerMenuAndSettingTables()
        {
            // Orders belongs to worker 4711, Other to 4712, and Pairing has no worker, so the menu
            // for 4711 should hold its own and the shared action but not the other worker's.
            service.Execute(@"INSERT INTO worker (pin, full_name) VALUES ('4711', 'Ana Novak'), ('4712', 'Bor Kos');
                INSERT INTO menu_action (action_title, id_menu_action_type, id_worker) SELECT 'Orders', 10001, id FROM worker WHERE pin = '4711';
                INSERT INTO menu_action (action_title, id_menu_action_type, id_worker) SELECT 'Other', 10003, id FROM worker WHERE pin = '4712';
                INSERT INTO menu_action (action_title, id_menu_action_type, id_worker) VALUES ('Pairing', 10002, NULL);
                INSERT INTO mobile_setting (name) VALUES ('Hall B');
                INSERT INTO mobile_setting_value (mobile_setting_id, mobile_setting_option_id, setting_value) SELECT id, 1002, '0.8' FROM mobile_setting WHERE name = 'Hall B';");
            // Scalar returns an object; ToString gives the text that GetUserForPin is compared
            // against below.
            string workerId = service.Scalar("SELECT id FROM worker WHERE pin = '4711'").ToString();

            string menu = await Post("GetMenu", new { worker_id = int.Parse(workerId) });
            string settings = await service.Get("TrackIS_Service/GetMobileSettings?mobile_setting_id=" + service.Scalar("SELECT id FROM mobile_setting WHERE name = 'Hall B'"));

            // The fragment fixes both the key names and their order in the serialized menu item.
            Assert.Contains("\"title\":\"Orders\",\"action_type\":10001", menu);
            Assert.Contains("\"title\":\"Pairing\"", menu);
            Assert.DoesNotContain("Other", menu);
            Assert.Equal("[{\"mobile_setting_option_id\":1002,\"setting_value\":\"0.8\"}]", settings);
            // GetUserForPin answers with the bare worker id as its body.
            Assert.Equal(workerId, await service.Get("TrackIS_Service/GetUserForPin?pin=4711"));
            // The stored html is read back from mobile_query_store to show the call wrote it.
            Assert.Equal("true", await Post("StoreWebQueryAndResponse", new { url = "http://wms.test/orders", html = "<p>orders</p>" }));
            Assert.Equal("<p>orders</p>", service.Scalar("SELECT html FROM mobile_query_store WHERE url = 'http://wms.test/orders'"));
        }

        [Fact]
        public async Task MobileApi_UnknownPinGivesNoUser_AndAnUnknownSettingIdTheLowestSet()
        {
            // Seeds at least one setting value so MIN(mobile_setting_id) below is never NULL.
            service.Execute("INSERT INTO mobile_setting (name) VALUES ('Hall C'); INSERT INTO mobile_setting_value (mobile_setting_id, mobile_setting_option_id, setting_value) SELECT id, 1003, 'true' FROM mobile_setting WHERE name = 'Hall C'");

            HttpResponseMessage user = await service.Http.GetAsync("TrackIS_Service/GetUserForPin?pin=0000");

            Assert.Equal(HttpStatusCode.NoContent, user.StatusCode);
            // An id with no values (999) must give the same answer as the lowest id that has
            // values, that is, the service falls back to that set.
            Assert.Equal(await service.Get("TrackIS_Service/GetMobileSettings?mobile_setting_id=" + service.Scalar("SELECT MIN(mobile_setting_id) FROM mobile_setting_value")),
                await service.Get("TrackIS_Service/GetMobileSettings?mobile_setting_id=999"));
        }

        [Fact]
        public async Task WorkPlaceSettings_ByBarcodeOrBinBarcode_ReturnTheWorkPlaceWithItsDevicesAndBins()
        {
            // One device of type 1 and two bins, 7 and 8, on a single work place.
            service.Execute(@"INSERT INTO work_place (description, barcode, optional_data) VALUES ('Press 1', 'WP-PRESS-1', 'line 3');
                INSERT INTO work_place_devices (id_work_place, device_ip, output_pins_csv, id_device_type) SELECT id, '127.0.0.1', '0,1,2', 1 FROM work_place WHERE barcode = 'WP-PRESS-1';
                INSERT INTO work_place_bin (id_work_place, barcode, bin_number) SELECT id, 'BIN-7', 7 FROM work_place WHERE barcode = 'WP-PRESS-1';
                INSERT INTO work_place_bin (id_work_place, barcode, bin_number) SELECT id, 'BIN-8', 8 FROM work_place WHERE barcode = 'WP-PRESS-1';");

            string byBarcode = await service.Get("TrackIS_Service/WorkPlaceSettings/GetWorkPlaceSettingsForBarcode?barcode=WP-PRESS-1");
            using JsonDocument workPlace = JsonDocument.Parse(byBarcode);

            // id_device_type 1 comes back named as this device type text.
            Assert.Equal("MOXA E1212 I/O", workPlace.RootElement[0].GetProperty("devices")[0].GetProperty("deviceType").GetString());
            // Order() makes the check independent of the order the bins are returned in.
            Assert.Equal(new[] { 7, 8 }, workPlace.RootElement[0].GetProperty("workPlaceBins").EnumerateArray().Select(bin => bin.GetProperty("binNumber").GetInt32()).Order());
            // Looking up by a bin's barcode must yield exactly the same JSON as looking up by the
            // work place's own barcode.
            Assert.Equal(byBarcode, await service.Get("TrackIS_Service/WorkPlaceSettings/GetWorkPlaceSettingsForBinBarcode?binBarcode=BIN-8"));
            // An unknown barcode gives an empty array rather than an error status.
            Assert.Equal("[]", await service.Get("TrackIS_Service/WorkPlaceSettings/GetWorkPlaceSettingsForBarcode?barcode=WP-NONE"));
        }

        [Fact]
        public async Task RfidPairing_RefusesASecondLabelAndAnUnknownTag_AndListsTheLabelPerTag()
        {
            // First pairing of the tag; its result is not checked, only its effect on the calls
            // below.
            await Post("RFIDPairing/PairRfidWithRfidLabel", new { rfid = "E2801160600077", tagLabel = "Crate 7" });

            // A second label for an already paired tag is refused, and the details name the label
            // it already has.
            string again = await Post("RFIDPairing/PairRfidWithRfidLabel", new { rfid = "E2801160600077", tagLabel = "Crate 8" });
            string update = await Post("RFIDPairing/UpdateRfidPairing", new { rfid = "E28011606000FF", tagLabel = "Crate 9" });
            string labels = await Post("RFIDPairing/GetPairedValuesForRfidTags", new[] { "E2801160600077", "E28011606000FF" });

            // Existing error texts come from ErrorMessages, so the test follows any change to
            // them.
            Assert.Contains($"\"resultMessage\":\"{ErrorMessages.RFID_TAG_ALREADY_PAIRED_WITH_LABEL}\",\"resultMessageDetails\":\"Crate 7\"", again);
            Assert.Contains($"\"resultMessage\":\"{ErrorMessages.RFID_TAG_UPDATE_FAILED_NO_TID_FOUND}\"", update);
            Assert.Equal(ErrorMessages.NO_VALUE_FOR_RFID_TAG_ID, await service.Get("TrackIS_Service/RFIDPairing/GetPairedValueForRfidTag?rfid=E28011606000FF"));
            // Tags come back in request order, and a tag that was never paired is listed with a
            // null productName.
            Assert.Equal("[{\"epc\":\"E2801160600077\",\"productName\":\"Crate 7\"},{\"epc\":\"E28011606000FF\",\"productName\":null}]", labels);
        }

        [Fact]
        public async Task GalbevexInventory_UnpacksAnUploadedGzAndAnswersWorkerAndCabinetFromTheTables()
        {
            // Cabinet 5 holds one item and cabinet 6 another, whose due_date_dt is NULL.
            service.Execute(@"INSERT INTO worker (pin, full_name, NFC) VALUES ('7001', 'Cene Vrh', '04A1B2C3');
                INSERT INTO galbevex_rfid_inventory (barcode, lot, due_date, rfid, product_code, product_name, id_product, due_date_dt, id_cabinet) VALUES ('3830001', 'L42', '2027-03-01', 'E200AA01', 'P-100', 'Gauze', 100, '2027-03-01', 5), ('3830002', 'L43', '2027-04-01', 'E200AA02', 'P-200', 'Bandage', 200, NULL, 6);");
            byte[] content = Encoding.UTF8.GetBytes("E200AA01;3830001;L42\n");
            using MemoryStream packed = new MemoryStream();
            // leaveOpen is true so packed stays readable after the gzip stream is disposed;
            // disposing it flushes the gzip trailer before ToArray reads the bytes.
            using (GZipStream gzip = new GZipStream(packed, CompressionMode.Compress, true)) gzip.Write(content);
            using MultipartFormDataContent form = new MultipartFormDataContent { { new ByteArrayContent(packed.ToArray()), "file", "count-1.txt.gz" } };

            HttpResponseMessage upload = await service.Http.PostAsync("TrackIS_Service/GalbevexRFIDInventory/UploadFile", form);
            using JsonDocument cabinet = JsonDocument.Parse(await service.Get("TrackIS_Service/GalbevexRFIDInventory/GetByCabinet?id_cabinet=5"));
            string uploads = Path.Combine(service.Folder, "service", "uploads");

            // The answer names the unpacked file, the upload name without its .gz ending.
            Assert.Equal("{\"fileName\":\"count-1.txt\"}", await upload.Content.ReadAsStringAsync());
            Assert.Equal(content, File.ReadAllBytes(Path.Combine(uploads, "count-1.txt")));
            // Only the unpacked file is kept in uploads.
            Assert.False(File.Exists(Path.Combine(uploads, "count-1.txt.gz")));
            Assert.Contains("\"fullName\":\"Cene Vrh\"", await service.Get("TrackIS_Service/GalbevexRFIDInventory/GetWorkerByNFC?nfc=04A1B2C3"));
            // Single fails if the cabinet filter also returned the cabinet 6 row.
            Assert.Equal("E200AA01", cabinet.RootElement.EnumerateArray().Single().GetProperty("rfid").GetString());
            Assert.Equal(new DateTime(2027, 3, 1), cabinet.RootElement[0].GetProperty("dueDateDt").GetDateTime());
        }

        [Fact]
        public async Task GalbevexInventory_RefusesAMissingFileAndABrokenGz_AndAnUnknownNfc()
        {
            using MultipartFormDataContent broken = new MultipartFormDataContent { { new ByteArrayContent(Encoding.UTF8.GetBytes("not packed")), "file", "broken.gz" } };

            // A form with no file is a 400, plain bytes under a .gz name fail unpacking with a
            // 500, and an unknown NFC is a 404.
            HttpResponseMessage missing = await service.Http.PostAsync("TrackIS_Service/GalbevexRFIDInventory/UploadFile", new MultipartFormDataContent());
            HttpResponseMessage unpacking = await service.Http.PostAsync("TrackIS_Service/GalbevexRFIDInventory/UploadFile", broken);
            HttpResponseMessage worker = await service.Http.GetAsync("TrackIS_Service/GalbevexRFIDInventory/GetWorkerByNFC?nfc=FFFFFFFF");

            Assert.Equal(HttpStatusCode.BadRequest, missing.StatusCode);
            Assert.Equal(HttpStatusCode.InternalServerError, unpacking.StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, worker.StatusCode);
        }

        [Fact]
        public async Task SetMOXAOutput_SetsTheListedCoilsAndKeepsTheOthers()
        {
            using IoLogikSimulator moxa = IoLogikSimulator.Start(0);
            // Coils 1 and 5 start on so the test can show coil 1 being cleared and coil 5, not
            // listed, left alone.
            moxa.SetCoil(1, true);
            moxa.SetCoil(5, true);

            // ports and values pair up by position: 0 gets 1, 1 gets 0, 2 gets 1; the call answers
            // with an empty body.
            Assert.Equal("", await service.Get($"TrackIS_Service/MOXA/SetMOXAOutput?moxaIP=127.0.0.1:{moxa.Port}&ports=0,1,2&values=1,0,1"));

            // Coils are polled because the write is not checked to have landed by the time the
            // response arrives.
            Assert.True(RunningReader.WaitFor(() => moxa.GetCoil(0) && !moxa.GetCoil(1)), "coils not written");
            Assert.True(moxa.GetCoil(2) && moxa.GetCoil(5));
        }

        [Fact]
        public async Task SetMOXAOutput_LogsAnUnreachableModule_AndRefusesPortsWithoutValues()
        {
            // A freshly free port has no listener, so the connection fails, yet the call still
            // answers with an empty body.
            Assert.Equal("", await service.Get($"TrackIS_Service/MOXA/SetMOXAOutput?moxaIP=127.0.0.1:{RunningService.FreePort()}&ports=0&values=1"));
            // Two ports with one value is a 400.
            HttpResponseMessage mismatched = await service.Http.GetAsync("TrackIS_Service/MOXA/SetMOXAOutput?moxaIP=127.0.0.1&ports=0,1&values=1");

            Assert.Equal(HttpStatusCode.BadRequest, mismatched.StatusCode);
            // The failed connection is expected as a row in system_log with exactly this message,
            // polled because it is written in the background.
            Assert.True(RunningReader.WaitFor(() => Convert.ToInt32(service.Scalar("SELECT COUNT(*) FROM system_log WHERE Message = 'Connection failed. Error code: 2003'")) > 0), "no warning logged");
        }

        [Fact]
        public async Task ZebraTriggerRead_ReturnsTheCodeInFrontOfTheCamera_AndAnErrorWhenNoCameraAnswers()
        {
            using CameraSimulator camera = CameraSimulator.Start(0);
            // The simulator offers ROOF-4711 as the code the next trigger reads.
            camera.Read("ROOF-4711");

            using JsonDocument read = JsonDocument.Parse(await service.Get($"TrackIS_Service/ZebraFSTCPIP/TriggerRead?ipAddress=127.0.0.1&port={camera.Port}"));
            using JsonDocument none = JsonDocument.Parse(await service.Get($"TrackIS_Service/ZebraFSTCPIP/TriggerRead?ipAddress=127.0.0.1&port={RunningService.FreePort()}"));

            Assert.Equal(0, read.RootElement.GetProperty("error").GetInt32());
            Assert.Equal("ROOF-4711", read.RootElement.GetProperty("readResult").GetString());
            // With no camera listening, error is nonzero and readResult is an empty string rather
            // than absent.
            Assert.NotEqual(0, none.RootElement.GetProperty("error").GetInt32());
            Assert.Equal("", none.RootElement.GetProperty("readResult").GetString());
        }

        [Fact]
        public async Task DownloadAPK_ServesTheFileOfTheApkFolderAsWmsApk()
        {
            // Removing the APK folder first makes the first request see no folder, which must give
            // 409 Conflict.
            string folder = Path.Combine(service.Folder, "service", "APK");
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
            HttpResponseMessage noFolder = await service.Http.GetAsync("TrackIS_Service/DownloadAPK");
            byte[] apk = RandomNumberGenerator.GetBytes(4096);
            Directory.CreateDirectory(folder);
            // The file is stored under a versioned name but must be served as WMS.apk, with its
            // random bytes unchanged.
            File.WriteAllBytes(Path.Combine(folder, "wms-2.4.apk"), apk);

            HttpResponseMessage download = await service.Http.GetAsync("TrackIS_Service/DownloadAPK");

            Assert.Equal(HttpStatusCode.Conflict, noFolder.StatusCode);
            Assert.Equal(apk, await download.Content.ReadAsByteArrayAsync());
            Assert.Equal("WMS.apk", download.Content.Headers.ContentDisposition.FileName);
        }
    }

    /// <summary>
    /// A camera read point (reader type 20) on the camera simulator, with client messages kept in
    /// client_message_history.
    /// </summary>
    public sealed class CameraReadPointTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own simulator and an unstarted service, so StartService can
        /// switch client message logging on.
        /// </summary>
        private readonly CameraSimulator camera = CameraSimulator.Start(0);
        private readonly RunningService service = new RunningService(startService: false);

        [Fact]
        public async Task CameraReadPoint_RunsACycleWithTheReadCode_WhichTheClientMessageHistoryKeeps()
        {
            service.StartService(logClientMessages: true);
            // Reader type 20 at the simulator's port; @port is passed as a query parameter, not
            // spliced into the text.
            service.Execute(@"INSERT INTO reader (name, enabled, id_reader_type, reader_IPv4, antenna_dwell_time, port) VALUES ('Press camera', 1, 20, '127.0.0.1', 0, @port);
                INSERT INTO read_point (id_reader, name, continuous, trigger_autostop_in_ms, output_on_every_analyse_interval, output_on_trigger_stop, output_only_best_tag, validated_tags_only) SELECT id, 'Press roof', 0, 0, 0, 1, 0, 0 FROM reader WHERE name = 'Press camera';", ("@port", camera.Port));

            // Read points only run after StartProcess, which answers "true".
            Assert.Equal("true", await service.Get("TrackIS_Service/StartProcess"));
            Assert.True(service.WaitForOutput($"Connected to camera at 127.0.0.1:{camera.Port}"), "camera not connected");
            camera.Read("ROOF-9");

            // The LIKE pattern matches a message ending in the read result, and exactly one row
            // means exactly one cycle for one read.
            Assert.True(RunningReader.WaitFor(() => Convert.ToInt32(service.Scalar("SELECT COUNT(*) FROM client_message_history WHERE message LIKE '%(Zebra Camera) -> Rezultat:ROOF-9'")) == 1), "no cycle");
            // While the camera is gone its reconnect attempts still let Stop process through.
            camera.Dispose();
            Assert.True(service.WaitForOutput("Connection error"), "no reconnect attempt");
            // StopProcess answers "false" here, and the reader then logs its disconnect.
            Assert.Equal("false", await service.Get("TrackIS_Service/StopProcess"));
            Assert.True(service.WaitForOutput("Disconnected from camera."));
        }

        public void Dispose()
        {
            // The service is stopped before the camera it is connected to.
            service.Dispose();
            camera.Dispose();
        }
    }

    /// <summary>
    /// Uses its own service because the seeded system_log rows must exist before the service starts
    /// and runs its cleanup.
    /// </summary>
    public class LogCleanupTests
    {
        [Fact]
        public void LogCleanup_AMinuteAfterStart_KeepsTheNewest15000ClientMessagesAndDropsOldSystemLogRows()
        {
            using RunningService service = new RunningService(startService: false);
            // Rows 11, 10 and 9 months old; only january and february are asserted gone below.
            service.Execute("INSERT INTO system_log (Message, Level, TimeStamp) VALUES ('january', 'Information', DATEADD(MONTH, -11, GETDATE())), ('february', 'Information', DATEADD(MONTH, -10, GETDATE())), ('march', 'Information', DATEADD(MONTH, -9, GETDATE()))");
            service.StartService();
            // Inserts messages 0 to 20000, 20001 rows, in batches of 1000; the last batch, first =
            // 20000, takes Math.Min(1000, 20001 - 20000) = 1 row.
            for (int first = 0; first <= 20000; first += 1000)
            {
                service.Execute("INSERT INTO client_message_history (message) VALUES " + string.Join(", ", Enumerable.Range(first, Math.Min(1000, 20001 - first)).Select(i => $"('message {i}')")));
            }

            // Waits up to 90 seconds, since the trim runs about a minute after start.
            Assert.True(RunningReader.WaitFor(() => Convert.ToInt32(service.Scalar("SELECT COUNT(*) FROM client_message_history")) == 15000, 90000), "client history not trimmed");
            Assert.Equal("message 20000", service.Scalar("SELECT TOP 1 message FROM client_message_history ORDER BY id DESC"));
            // Keeping the newest 15000 of 20001 drops messages 0 to 5000, so the oldest left is
            // 20001 - 15000 = 5001.
            Assert.Equal("message 5001", service.Scalar("SELECT TOP 1 message FROM client_message_history ORDER BY id"));
            Assert.True(RunningReader.WaitFor(() => Convert.ToInt32(service.Scalar("SELECT COUNT(*) FROM system_log WHERE Message IN ('january', 'february')")) == 0));
            // The service's own start message must still be in system_log after the cleanup.
            Assert.Equal(1, Convert.ToInt32(service.Scalar("SELECT COUNT(*) FROM system_log WHERE Message LIKE '%started on%'")));
        }
    }
}
