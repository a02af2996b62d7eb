/*
 * Checks what the service sends out after a read cycle on read point 1 that a PLC value starts.
 * The tests share a RunningPlc class fixture and run in the "reader simulator" collection. The
 * first test starts and ends a cycle through DBW90 and feeds tags in between. It then checks the
 * web service call, one tag_log row and a logged failure in system_log. The second test toggles a
 * reader GPI and looks for the port states in the calls recorded for managers.
 */
using System.Data.SqlClient;
using Xunit;

namespace TrackIS.Service.Tests
{
    /// <summary>
    /// What the running service sends out after a PLC-started cycle on read point 1 (see RunningPlc):
    /// database outputs next to a web service output, and GPI states to registered managers.
    /// </summary>
    [Collection("reader simulator")]
    public class OutputEventTests : IClassFixture<RunningPlc>
    {
        private readonly RunningPlc running;

        public OutputEventTests(RunningPlc running)
        {
            this.running = running;
        }

        [Fact]
        public void DatabaseOutput_WritesARowPerTag_WhileTheFailingOutputIsLoggedAndTheInactiveOneSkipped()
        {
            // The baseline count keeps outputs already recorded on the shared fixture from
            // satisfying the wait.
            int outputsBefore = running.Calls("/erp").Count;
            // Setting DBW90 to 5 starts the cycle, and setting it back to 0 ends it.
            running.Plc.Set("DB12.DBW90", "5");
            Assert.True(RunningReader.WaitFor(() => running.Calls("SourceInput trigger id: 1").Count > 0), "no start");
            for (int i = 0; i < 3; i++)
            {
                // The same tag is read three times at -45.
                running.Reader.SendTag("E2003412AAAA0001", 1, -45);
            }
            Thread.Sleep(300);
            running.Plc.Set("DB12.DBW90", "0");

            Assert.True(RunningReader.WaitFor(() => running.Calls("/erp").Count > outputsBefore), "no web service output");
            Assert.True(RunningReader.WaitFor(() => Convert.ToInt32(running.Service.Scalar("SELECT COUNT(*) FROM tag_log")) > 0), "no row");
            // Extra time for any further rows to land before asserting that there is exactly one.
            Thread.Sleep(500);
            using SqlConnection connection = new SqlConnection(running.Service.ConnectionString);
            connection.Open();
            using SqlDataReader rows = new SqlCommand("SELECT epc, rssi FROM tag_log", connection).ExecuteReader();
            Assert.True(rows.Read());
            // Three reads of one tag give a single row carrying its RSSI of -45.
            Assert.Equal(("E2003412AAAA0001", -45m), (rows.GetString(0), rows.GetDecimal(1)));
            Assert.False(rows.Read());
            // The failing database output must not stop the others: it shows up only as a
            // system_log message.
            Assert.True(RunningReader.WaitFor(() => Convert.ToInt32(running.Service.Scalar("SELECT COUNT(*) FROM system_log WHERE Message LIKE '%Broken log: database output failed%'")) > 0), "failure not logged");
        }

        [Fact]
        public void GpiChange_SendsTheReaderPortStatesToRegisteredManagers()
        {
            running.Reader.SetGpi(2, true);

            // Setting GPI 2 reports all four ports, with only port 2 at state 1.
            Assert.True(RunningReader.WaitFor(() => running.Calls("SendGPIStatusToManager").Any(call => call.Contains("[{\"PortId\":1,\"PortState\":0},{\"PortId\":2,\"PortState\":1},{\"PortId\":3,\"PortState\":0},{\"PortId\":4,\"PortState\":0}]"))), "no GPI state");
            Assert.Contains("\"ReaderIP\":\"127.0.0.1\"", running.Calls("SendGPIStatusToManager").Last());
        }
    }
}
