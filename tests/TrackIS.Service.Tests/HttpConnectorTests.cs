using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.RegularExpressions;
using QualenixMonitor;
using RaltavanMES;
using Symbol.RFID3.Simulator;
using Xunit;

namespace TrackIS.Service.Tests
{
    /// <summary>
    /// The Qualenix gate connector on read point 1 of the running reader: handling units stored through
    /// the service, the semaphore on the reader's GPOs (1 green, 2 yellow, 3 red) and the gate monitor
    /// stand-in on the port the connector posts to.
    /// </summary>
    [Collection("reader simulator")]
    public class QualenixGateTests : IClassFixture<RunningReader>
    {
        private readonly RunningService service;
        private readonly ReaderSimulator reader;

        public QualenixGateTests(RunningReader running)
        {
            service = running.Service;
            reader = running.Reader;
            // xUnit builds a new instance for every test while the database persists, so the count
            // check stores HU-500 with its two item EPCs only once.
            if (Convert.ToInt32(service.Scalar("SELECT COUNT(*) FROM QUALENIX_gate_hu WHERE hu = 'HU-500'")) == 0)
            {
                // A constructor cannot await, so the call blocks on Result, and
                // EnsureSuccessStatusCode fails the test at once if the insert is refused.
                service.Http.PostAsJsonAsync("TrackIS_Service/QualenixGate/InsertHUData", new { HU = "HU-500", Items = new[] { "E2801170000A0001", "E2801170000A0002" } }).Result.EnsureSuccessStatusCode();
            }
        }

        /// <summary>
        /// Counts every "GPO n 1" command the simulator has received for the port. This works on
        /// the command history, not the current pin state, so callers compare a count taken before
        /// an action with one taken after it.
        /// </summary>
        private int GpoOn(int port) => reader.ReceivedCommands.Count(command => command == $"GPO {port} 1");

        /// <summary>
        /// Posts each EPC as an object with a TagEPC property to the check endpoint for read point
        /// 1. Called with no arguments, it posts an empty array.
        /// </summary>
        private Task<HttpResponseMessage> Check(params string[] epcs)
            => service.Http.PostAsJsonAsync("TrackIS_Service/QualenixGate/CheckHUContents?timeInms=50&readPointId=1", epcs.Select(epc => new { TagEPC = epc }));

        [Fact]
        public async Task TestSemaphore_LightsGreenYellowRedInTurn()
        {
            // Green, yellow and red on-counts taken before the call, since earlier tests leave
            // their commands in the shared history.
            int[] before = { GpoOn(1), GpoOn(2), GpoOn(3) };

            await service.Get("TrackIS_Service/QualenixGate/TestSemaphore?readPointId=1&timeInms=50");

            // Waits until red has been switched on again and its latest command is the off
            // command, so the red step has finished before the earlier lights are checked.
            Assert.True(RunningReader.WaitFor(() => GpoOn(3) > before[2] && reader.ReceivedCommands.Last(command => command.StartsWith("GPO 3")) == "GPO 3 0"));
            Assert.True(GpoOn(1) > before[0] && GpoOn(2) > before[1]);
            // A pin the reader doesn't have fails the call, and the service keeps answering.
            Assert.False((await service.Http.GetAsync("TrackIS_Service/QualenixGate/TestSemaphore?readPointId=1&greenPin=9")).IsSuccessStatusCode);
            Assert.Contains("isRunning", await service.Get("TrackIS_Service/GetAggregatorState"));
        }

        [Fact]
        public async Task CheckHUContents_AllItemsReadLightsGreenAndPostsToTheRegisteredMonitorUntilItDeregisters()
        {
            using GateMonitor monitor = new GateMonitor(8080);
            // The GateMonitor above listens on 8080, and the registration points the connector at
            // loopback.
            await service.Get("TrackIS_Service/QualenixGate/RegisterMonitor?readPointId=1&IP=127.0.0.1");
            int greenBefore = GpoOn(1);

            // Both items of HU-500 are read, so this check expects state 0 and one green light.
            HttpResponseMessage response = await Check("E2801170000A0001", "E2801170000A0002");
            // The monitor must receive the post before the registration is removed, otherwise the
            // post could be lost and the test would not show delivery.
            Assert.True(RunningReader.WaitFor(() => monitor.Received.Count == 1));
            await service.Get("TrackIS_Service/QualenixGate/RegisterMonitor?readPointId=1&IP=127.0.0.1&removeRegistration=true");
            await Check("E2801170000A0001");
            // After deregistration a further check must not reach the monitor; the half second
            // lets any stray post arrive before Assert.Single counts.
            Thread.Sleep(500);

            using JsonDocument check = JsonDocument.Parse(await response.Content.ReadAsStringAsync());
            Assert.Equal(0, check.RootElement.GetProperty("items")[0].GetProperty("state").GetInt32());
            // Exactly one more green: the second check reads only one item, so it must not light
            // green.
            Assert.Equal(greenBefore + 1, GpoOn(1));
            Assert.Contains("\"HU\":\"HU-500\"", monitor.Received[0]);
            Assert.Single(monitor.Received);
            // A host name in place of an IP address is refused with 406 Not Acceptable.
            Assert.Equal(HttpStatusCode.NotAcceptable, (await service.Http.GetAsync("TrackIS_Service/QualenixGate/RegisterMonitor?readPointId=1&IP=gate-7")).StatusCode);
        }

        [Fact]
        public async Task CheckHUContents_MissingItemsOrStrayTagsGiveYellow_UnknownTagsOrNoneGiveRed()
        {
            int yellowBefore = GpoOn(2), redBefore = GpoOn(3);

            // Four checks follow: one item missing, both items plus a tag outside the HU, only an
            // unknown tag, and an empty list.
            string partial = await (await Check("E2801170000A0001")).Content.ReadAsStringAsync();
            string withStray = await (await Check("E2801170000A0001", "E2801170000A0002", "E2801170000AFFFF")).Content.ReadAsStringAsync();
            HttpResponseMessage unknown = await Check("E2801170000BFFFF");
            HttpResponseMessage none = await Check();

            Assert.Contains("\"state\":1", partial);
            // The partial answer lists the missing item with isRead false.
            Assert.Contains("{\"name\":\"E2801170000A0002\",\"isRead\":false}", partial);
            // The EPC that belongs to no item of the HU is reported in singleTagList.
            Assert.Contains("\"singleTagList\":[\"E2801170000AFFFF\"]", withStray);
            Assert.Equal("ERROR: there are no HUs detected", await unknown.Content.ReadAsStringAsync());
            Assert.Equal(HttpStatusCode.BadRequest, none.StatusCode);
            // Partial and stray each add one yellow, unknown and empty each add one red, so each
            // count ends 2 above its snapshot. The test waits for this because the lights may
            // follow the answers.
            Assert.True(RunningReader.WaitFor(() => GpoOn(2) == yellowBefore + 2 && GpoOn(3) == redBefore + 2));
            // An unknown HU is answered with an empty items array.
            Assert.Contains("\"items\":[]", await service.Get("TrackIS_Service/QualenixGate/GetHUData?hu=HU-UNKNOWN"));
        }

        [Fact]
        public async Task MonitorThatCannotBeReached_IsDroppedAfterThreeTries()
        {
            await service.Get("TrackIS_Service/QualenixGate/RegisterMonitor?readPointId=1&IP=127.0.0.2");

            await Check("E2801170000A0001", "E2801170000A0002");

            // Polls system_log for up to 20000 ms until exactly one entry records the drop after
            // three attempts.
            Assert.True(RunningReader.WaitFor(() => Convert.ToInt32(service.Scalar("SELECT COUNT(*) FROM system_log WHERE Message LIKE '%IP 127.0.0.2 after 3 attempts. IP has been removed%'")) == 1, 20000));
        }
    }

    /// <summary>
    /// The Raltavan SELVIREN connector against the MES stand-in, which the service's config keys point at.
    /// </summary>
    [Collection("running service")]
    public class RaltavanSelvirenTests : IClassFixture<RaltavanSelvirenTests.Mes>
    {
        public sealed class Mes : IDisposable
        {
            public readonly string DataFile = Path.GetTempFileName();
            public readonly int Port = RunningService.FreePort();
            private readonly MesServer server;

            public Mes()
            {
                File.WriteAllText(DataFile, "[{\"Workplace\":\"PRESS-3\",\"WorkOrderCode\":\"WO-3301\",\"Pallets\":[{\"Rfid\":\"E28011700000020F00000777\",\"Quantity\":\"12\"}]}]");
                server = new MesServer(Port, DataFile);
            }

            public void Dispose()
            {
                server.Dispose();
                File.Delete(DataFile);
            }
        }

        private readonly RunningService service;
        private readonly Mes mes;

        public RaltavanSelvirenTests(RunningService service, Mes mes)
        {
            this.service = service;
            this.mes = mes;
            PointMesAt(mes.Port);
        }

        private void PointMesAt(int port)
        {
            string config = Path.Combine(service.Folder, "service", "TrackIS.Service.dll.config");
            File.WriteAllText(config, Regex.Replace(File.ReadAllText(config), @"http://127\.0\.0\.1:\d+/", $"http://127.0.0.1:{port}/"));
        }

        private async Task<string> Post(string action, object body)
            => await (await service.Http.PostAsJsonAsync("TrackIS_Service/RaltavanSELVIREN/" + action, body)).Content.ReadAsStringAsync();

        [Fact]
        public async Task PairRfidWithWorkOrder_PairsWithTheWorkplacesOrderAndStoresTheLink()
        {
            string answer = await Post("PairRfidWithWorkOrder", new { rfid = "E28011700000020F00000101", workplace = "PRESS-3", quantity = "40" });

            Assert.Equal("{\"workOrderCode\":\"WO-3301\",\"resultMessage\":\"OK\"}", answer);
            Assert.Contains("E28011700000020F00000101", File.ReadAllText(mes.DataFile));
            // The stored link keeps the workplace in product_code and the order returned by the
            // MES in work_order.
            Assert.Equal("WO-3301", service.Scalar("SELECT work_order FROM rfid_to_data WHERE tag_id = 'E28011700000020F00000101' AND product_code = 'PRESS-3'"));
        }

        [Fact]
        public async Task NotifyPalletePresentAtGate_AnswersOkForAPalletOnAWorkOrder()
        {
            // Pallet ...0777 is in the fixture's data file under WO-3301.
            Assert.Equal("{\"resultMessage\":\"OK\"}", await Post("NotifyPalletePresentAtGate", new { rfid = "E28011700000020F00000777" }));
        }

        [Fact]
        public async Task MesErrorAnswers_ComeBackAsTheResultMessage()
        {
            string unknown = await Post("NotifyPalletePresentAtGate", new { rfid = "E28011700000020F0000FFFF" });
            // PRESS-9 is not in the data file, so there is no order to pair with.
            string noOrder = await Post("PairRfidWithWorkOrder", new { rfid = "E28011700000020F00000202", workplace = "PRESS-9", quantity = "5" });
            // Points the config at a free port with nothing listening, which makes the next call
            // fail to connect.
            PointMesAt(RunningService.FreePort());
            string unreachable = await Post("NotifyPalletePresentAtGate", new { rfid = "E28011700000020F00000777" });

            Assert.Equal("{\"resultMessage\":\"RfidNotLinked\"}", unknown);
            Assert.Equal("{\"workOrderCode\":null,\"resultMessage\":\"NoWorkOrderOnWorkplace\"}", noOrder);
            Assert.Contains("Klic web service-a ni uspel", unreachable);
        }

        [Fact]
        public async Task GetRFIDLinkData_PagesTheLinksNewestFirst()
        {
            service.Execute("INSERT INTO rfid_to_data (tag_id, product_code, work_order, json_data, insert_date) VALUES ('L1', 'P', 'WO-1', '', GETDATE()), ('L2', 'P', 'WO-2', '', GETDATE()), ('L3', 'P', 'WO-3', '', GETDATE())");

            using JsonDocument page = JsonDocument.Parse(await service.Get("TrackIS_Service/RaltavanSELVIREN/GetRFIDLinkData?page=0&numberOfRecords=2"));

            int totalItems = page.RootElement.GetProperty("totalItems").GetInt32();
            // At least 3, because other tests store links in the same database.
            Assert.True(totalItems >= 3);
            // totalPages is totalItems divided by 2 records per page, rounded up; for example 5
            // items give (5 + 1) / 2 = 3 pages.
            Assert.Equal((totalItems + 1) / 2, page.RootElement.GetProperty("totalPages").GetInt32());
            // Page 0 holds the two newest of the three inserted links, newest first.
            Assert.Equal(new[] { "L3", "L2" }, page.RootElement.GetProperty("items").EnumerateArray().Select(link => link.GetProperty("tag_id").GetString()));
        }
    }

    /// <summary>PralnaLinija Torronix: a wash-line read queues one wash-out booking request.</summary>
    [Collection("running service")]
    public class PralnaLinijaTorronixTests
    {
        private readonly RunningService service;

        public PralnaLinijaTorronixTests(RunningService service)
        {
            this.service = service;
        }

        private async Task<string> WashOut(params (string name, decimal score)[] roofs)
        {
            // Each roof is posted as a tag with EPC "E200" plus its name, the name as TagName and
            // the given score, on read point 7. The response body is returned as text.
            HttpResponseMessage response = await service.Http.PostAsJsonAsync("TrackIS_Service/BRISALIOPralnaLinijaTorronix/WashOut?readPointId=7", roofs.Select(roof => new { TagEPC = "E200" + roof.name, TagName = roof.name, TagReadScore = roof.score }));
            return await response.Content.ReadAsStringAsync();
        }

        /// <summary>
        /// Counts the unsucceeded wash-out requests queued for the roof on read point 7, passing
        /// the values as named parameters.
        /// </summary>
        private int Queued(string roof) => Convert.ToInt32(service.Scalar("SELECT COUNT(*) FROM SAPBookingRequest_Q WHERE roof = @roof AND process = @process AND id_read_point = @readPoint AND success = 0", ("@roof", roof), ("@process", "1210_121615_WASHOUT"), ("@readPoint", 7)));

        [Fact]
        public async Task WashOut_QueuesTheBestScoringRoof()
        {
            // A2 and A3 tie on 8.25 and only A2, listed first, is queued. The empty body is the
            // successful answer.
            Assert.Equal("", await WashOut(("WASH-A1", 4.5m), ("WASH-A2", 8.25m), ("WASH-A3", 8.25m)));

            Assert.Equal(1, Queued("WASH-A2"));
            Assert.Equal(0, Queued("WASH-A1") + Queued("WASH-A3"));
        }

        [Fact]
        public async Task WashOut_SkipsRoofsQueuedWithinTheHour()
        {
            // B1 is seeded as queued just now, and B2 as queued two hours ago.
            service.Execute("INSERT INTO SAPBookingRequest_Q (roof, process, retryCount, success, id_read_point, insertDateTime) VALUES ('WASH-B1', '1210_121615_WASHOUT', 0, 0, 7, GETDATE()), ('WASH-B2', '1210_121615_WASHOUT', 0, 0, 7, DATEADD(HOUR, -2, GETDATE()))");

            // B1 was queued within the hour, so it gets no new entry.
            await WashOut(("WASH-B1", 9m), ("WASH-B3", 3m));
            // B2's entry is two hours old, so a second one is added.
            await WashOut(("WASH-B2", 5m));
            // Both roofs were queued within the hour, so nothing new is queued, and the counts end
            // at B1 1, B2 2, B3 1.
            Assert.Equal("", await WashOut(("WASH-B1", 9m), ("WASH-B3", 9m)));

            Assert.Equal(1, Queued("WASH-B1"));
            Assert.Equal(2, Queued("WASH-B2"));
            Assert.Equal(1, Queued("WASH-B3"));
        }
    }
}
