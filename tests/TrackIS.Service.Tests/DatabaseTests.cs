/*
 * Tests the service's database-backed behaviour by calling its HTTP routes and reading or writing
 * its tables with SQL. DatabaseTests receives its RunningService through the constructor under the
 * "running service" collection. Each of its tests calls routes and then checks the answers against
 * values read from the tables. DatabaseUpgradeTests builds its own database without starting the
 * service and points the process-wide CommonVariables connection string at it. It then calls the
 * private upgrade method twice through reflection to show that the second run leaves the schema
 * and seed rows unchanged.
 */
using System.Data.SqlClient;
using System.Net.Http.Json;
using System.Reflection;
using System.Text.Json;
using TrackIS.Service.Net;
using TrackIS.SharedMethods;
using Xunit;

namespace TrackIS.Service.Tests
{
    /// <summary>
    /// The database jobs on the SQL Server stand-in: the service's own schema upgrade, Entity Framework
    /// reads and writes, and the raw T-SQL the connectors send.
    /// </summary>
    [Collection("running service")]
    public class DatabaseTests
    {
        /// <summary>
        /// Gives the tests both the service's HTTP client and direct SQL access to the same
        /// database, so a route's effect can be checked in the tables.
        /// </summary>
        private readonly RunningService service;

        public DatabaseTests(RunningService service)
        {
            this.service = service;
        }

        [Fact]
        public async Task RfidPairing_WritesAndReadsThroughEntityFramework()
        {
            // Pairs a tag and then re-pairs the same RFID with a new label. Both calls must answer
            // with an empty resultMessage, which these assertions treat as success.
            HttpResponseMessage paired = await service.Http.PostAsJsonAsync("TrackIS_Service/RFIDPairing/PairRfidWithRfidLabel", new { rfid = "E2801160600002", tagLabel = "Box 1" });
            HttpResponseMessage updated = await service.Http.PostAsJsonAsync("TrackIS_Service/RFIDPairing/UpdateRfidPairing", new { rfid = "E2801160600002", tagLabel = "Box 2" });

            Assert.Contains("\"resultMessage\":\"\"", await paired.Content.ReadAsStringAsync());
            Assert.Contains("\"resultMessage\":\"\"", await updated.Content.ReadAsStringAsync());
            // Reading back "Box 2" rather than "Box 1" shows that the update replaced the stored
            // pairing.
            Assert.Equal("Box 2", await service.Get("TrackIS_Service/RFIDPairing/GetPairedValueForRfidTag?rfid=E2801160600002"));
            // A pair followed by an update must leave exactly one rfid_history row.
            Assert.Equal(1, Convert.ToInt32(service.Scalar("SELECT COUNT(*) FROM rfid_history")));
        }

        [Fact]
        public async Task QualenixGate_StoresHandlingUnitsAndReturnsTheNewestWithItsItems()
        {
            await service.Http.PostAsJsonAsync("TrackIS_Service/QualenixGate/InsertHUData", new { HU = "HU-17", Items = new[] { "E1", "E2" } });
            // Inserts HU-17 a second time with a different item list. The read must return only
            // the items of this newest insert, ["E3"], not a merge that also holds E1 and E2.
            HttpResponseMessage second = await service.Http.PostAsJsonAsync("TrackIS_Service/QualenixGate/InsertHUData", new { HU = "HU-17", Items = new[] { "E3" } });

            using JsonDocument hu = JsonDocument.Parse(await service.Get("TrackIS_Service/QualenixGate/GetHUData?hu=HU-17"));

            Assert.True(second.IsSuccessStatusCode);
            Assert.Equal(new[] { "E3" }, hu.RootElement.GetProperty("items").EnumerateArray().Select(item => item.GetString()));
        }

        [Fact]
        public async Task FailedSapRequests_AreLimitedToTheLastHoursByTheDatabaseClock()
        {
            // All timestamps come from GETDATE on the server, so the window is measured by the
            // database clock. ROOF-OLD is 48 hours back with retryCount 3. ROOF-NEW is current
            // with retryCount 3. ROOF-RETRYING is current but has retryCount 1.
            service.Execute("INSERT INTO SAPBookingRequest_Q (roof, process, retryCount, success, insertDateTime) VALUES ('ROOF-OLD', 'HUMMOVE_01', 3, 0, DATEADD(DAY, -2, GETDATE())), ('ROOF-NEW', 'HUMMOVE_01', 3, 0, GETDATE()), ('ROOF-RETRYING', 'HUMMOVE_01', 1, 0, GETDATE())");

            // With hoursBack=8, only ROOF-NEW is expected. ROOF-OLD falls outside the 8-hour
            // window, and ROOF-RETRYING is inside it but differs only by its lower retryCount.
            string failed = await service.Get("TrackIS_Service/BRISALIOPralnicaInPrese/GetFailedSAPRequests?hoursBack=8");

            Assert.Contains("ROOF-NEW", failed);
            Assert.DoesNotContain("ROOF-OLD", failed);
            Assert.DoesNotContain("ROOF-RETRYING", failed);
        }
    }

    /// <summary>
    /// The test writes process-wide static state (CommonVariables.Instance), so it runs in its own
    /// named collection rather than alongside the service-based tests.
    /// </summary>
    [Collection("service statics")]
    public class DatabaseUpgradeTests
    {
        [Fact]
        public void CheckDatabaseAndUpgrade_TakesTheBaseSchemaToVersion23_AndASecondRunChangesNothing()
        {
            using RunningService database = new RunningService(startService: false);
            // The upgrade method takes no arguments, so the database it works on is chosen only
            // through this shared setting. It must be set before the first Invoke.
            CommonVariables.Instance.ConnectionString = database.ConnectionString;
            // Looked up by name as a non-public instance method. If the method is renamed or made
            // public, this returns null and the Invoke below throws.
            MethodInfo upgrade = typeof(TrackISWindowsService).GetMethod("CheckDatabaseAndUpgrade", BindingFlags.NonPublic | BindingFlags.Instance);
            // The total column count across the whole database serves as a cheap fingerprint of
            // the schema.
            string schema = "SELECT COUNT(*) FROM INFORMATION_SCHEMA.COLUMNS";

            upgrade.Invoke(new TrackISWindowsService(), null);
            // Snapshots the schema fingerprint and the menu_action_type row count after the first
            // upgrade, to compare after the second.
            object columnsAfterFirstRun = database.Scalar(schema);
            object rowsAfterFirstRun = database.Scalar("SELECT COUNT(*) FROM menu_action_type");
            // A fresh service instance runs the upgrade again on the already upgraded database.
            upgrade.Invoke(new TrackISWindowsService(), null);

            Assert.Equal(23, Convert.ToInt32(database.Scalar("SELECT id_database_version FROM database_version")));
            // Equal column counts and seed-row counts show that the second run added neither
            // columns nor duplicate rows.
            Assert.Equal(columnsAfterFirstRun, database.Scalar(schema));
            Assert.Equal(rowsAfterFirstRun, database.Scalar("SELECT COUNT(*) FROM menu_action_type"));
        }
    }
}
