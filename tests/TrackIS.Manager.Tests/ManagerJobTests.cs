/*
 * Drives the running manager form through the shared ManagerSession to check how it reaches the
 * service and what the service sends back. The tests click ribbon buttons, answer the dialogs that
 * appear and poll the service's state JSON. They cover the aggregator address on the status bar
 * and in InitialConfiguration, the licence count that refuses a start, and starting and stopping
 * the process. They also post to the callbacks the manager hosts while a process runs.
 * StartProcess is the common start step, and each test that uses it stops the process in finally
 * so the next test finds the service stopped.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using TrackIS.Manager;
using TrackIS.SharedMethods;
using Xunit;

namespace TrackIS.Manager.Tests
{
    /// <summary>
    /// xUnit does not run tests of one collection in parallel, so these tests share the form,
    /// service and database one at a time and must leave them as they found them.
    /// </summary>
    [Collection("manager")]
    public class ManagerJobTests
    {
        private readonly ManagerSession session;

        /// <summary>
        /// xUnit supplies the session object of the "manager" collection; nothing here creates or
        /// disposes it.
        /// </summary>
        public ManagerJobTests(ManagerSession session)
        {
            this.session = session;
        }

        [Fact]
        public void StartConnectsToTheServiceAndHostsTheCallbacks()
        {
            // The status bar names the service's address (until Aggregator settings words it anew).
            Assert.Contains($"IP: 127.0.0.1, port", session.Caption("barStaticItemAggregatorIPAndPort"));
            // The caption ends with the port and a closing parenthesis, as the full wording
            // checked in AggregatorSettingsSavesTheAddressAndShowsIt shows.
            Assert.EndsWith($" {session.ServicePort})", session.Caption("barStaticItemAggregatorIPAndPort"));
            // The start leaves the callbacks unhosted when the licence count doesn't decrypt; Start process hosts them.
            StartProcess();
            // The stop sits in finally so that a failed callback check still leaves the service
            // stopped for the tests that follow.
            try
            {
                // The service's callback URLs carry a double slash.
                Assert.Equal("true", session.Http.GetStringAsync(session.ManagerUrl + "/TrackIS_Manager/CheckServiceAvailability").Result);
            }
            finally
            {
                session.Click("btnStopProcess");
                // WaitFor's result is asserted, so a stop that never reaches the service fails the
                // test instead of passing silently.
                Assert.True(ManagerSession.WaitFor(() => session.ServiceState().Contains("\"isRunning\":false")));
            }
        }

        [Fact]
        public void UnreachableServiceOpensTheAddressDialogUntilAnAddressAnswers()
        {
            // With these saved settings the service does not answer, which is what brings up the
            // warning and then the address dialog below.
            session.SaveSettings(1);
            Task<bool> connecting = null;
            // The private InitAggregatorConnection runs through reflection and is posted to the UI
            // thread, so this thread stays free to answer the modal dialogs it opens; its
            // Task<bool> is kept to check the outcome.
            session.Post(() => connecting = (Task<bool>)typeof(MainForm).GetMethod("InitAggregatorConnection", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(session.Form, null));

            // The warning comes first and must be closed before the address dialog appears.
            var warning = session.WaitForDialog(f => session.DialogText(f).Contains("Aggregator ni na voljo"));
            session.Close(warning);
            var dialog = session.WaitForDialog(f => f is InitialConfiguration);
            session.OnUi(() =>
            {
                Assert.Equal("127.0.0.1", dialog.Controls["txtIP"].Text);
                ((NumericUpDown)dialog.Controls["numPort"]).Value = session.ServicePort;
                return 0;
            });
            // Posted, not run with OnUi, because OK ends the dialog and lets the pending
            // connection attempt go on.
            session.Post(() => ((Button)dialog.Controls["btnOK"]).PerformClick());

            // The connection succeeds only after OK, and the port typed in the dialog is the one
            // saved to the settings.
            Assert.True(ManagerSession.WaitFor(() => connecting != null && connecting.IsCompleted) && connecting.Result);
            Assert.Equal(session.ServicePort, new Domain.ManagerSettings().LoadSettings().port);
        }

        [Fact]
        public void AggregatorSettingsSavesTheAddressAndShowsIt()
        {
            // Opens the same InitialConfiguration dialog that an unreachable service brings up.
            session.Click("btnAggregatorSettings");
            var dialog = session.WaitForDialog(f => f is InitialConfiguration);
            session.Post(() =>
            {
                // 300 is above 255, so this is not a valid IPv4 address.
                dialog.Controls["txtIP"].Text = "127.0.0.300";
                ((Button)dialog.Controls["btnOK"]).PerformClick();
            });
            // An address that is no IPv4 address is refused and the dialog stays open.
            var refusal = session.WaitForDialog(f => f != dialog && !(f is InitialConfiguration));
            // Closing the refusal returns to the still open dialog, which then gets a valid
            // address.
            session.Close(refusal);
            session.Post(() =>
            {
                dialog.Controls["txtIP"].Text = "127.0.0.1";
                ((Button)dialog.Controls["btnOK"]).PerformClick();
            });

            // Polled because the caption changes only after the dialog's OK has been handled on
            // the UI thread.
            Assert.True(ManagerSession.WaitFor(() => session.Caption("barStaticItemAggregatorIPAndPort") == $"WCF Kontrola aggregator service-a na IP: 127.0.0.1, port {session.ServicePort})"));
            Assert.Equal("127.0.0.1", new Domain.ManagerSettings().LoadSettings().IP);
        }

        [Fact]
        public void LicenceCountDoesNotDecryptWithThePlaceholderKey()
        {
            // The licence count is stored encrypted in database_version.read_point_count.
            string stored = (string)session.Scalar("SELECT read_point_count FROM database_version");

            Assert.NotNull(stored);
            // DecryptNumber throws on the stored value, so ActiveLicences stays 0. The start
            // refusal below relies on that 0.
            Assert.ThrowsAny<CryptographicException>(() => stored.DecryptNumber());
            Assert.Equal(0, CommonVariables.Instance.ActiveLicences);
        }

        [Fact]
        public void StartProcessIsRefusedWhenEnabledReadPointsExceedTheLicences_AndAFailedPrestartCheckIsShown()
        {
            // One enabled reader on 127.0.0.1. Nothing answers there, which the second start
            // attempt depends on.
            session.Execute("INSERT INTO reader (name, enabled, id_reader_type, reader_IPv4, antenna_dwell_time) VALUES ('Gate', 1, 0, '127.0.0.1', 0)");
            // The read point takes the reader's id through the SELECT, so it belongs to the reader
            // inserted just above.
            session.Execute("INSERT INTO read_point (id_reader, name, continuous, trigger_autostop_in_ms, output_on_every_analyse_interval, output_on_trigger_stop, output_only_best_tag, validated_tags_only) SELECT id, 'Gate point', 0, 0, 0, 1, 0, 0 FROM reader WHERE name = 'Gate'");
            try
            {
                // One active read point against 0 licences, so the start is refused.
                session.Click("btnStartProcess");

                var refusal = session.WaitForDialog(f => session.DialogText(f).Contains("licenciranih"));
                // The 1 is the read point inserted above, and the 0 is ActiveLicences.
                Assert.Contains("Aktivnih je 1, licenciranih pa 0", session.DialogText(refusal));
                session.Close(refusal);
                // A refused start never reaches the service, so the service is still stopped.
                Assert.Contains("\"isRunning\":false", session.ServiceState());

                // Without read points the start goes on; the reader doesn't answer, so the state dialog names it.
                session.Execute("DELETE FROM read_point");
                // With no read point the licence check passes, and the start fails later at the
                // reader.
                session.Click("btnStartProcess");
                var state = session.WaitForDialog(f => f is StateMessageForm);
                // The state dialog names the reader and its IP from the reader row.
                Assert.Contains("RFID Reader Gate na IP 127.0.0.1 NI DOSEGLJIV!", session.DialogText(state));
                session.Close(state);
                Assert.True(ManagerSession.WaitFor(() => session.ServiceState().Contains("\"isRunning\":false")));
            }
            finally
            {
                // Read points are deleted before readers because they refer to them through
                // id_reader.
                session.Execute("DELETE FROM read_point; DELETE FROM reader");
            }
        }

        [Fact]
        public void StartAndStopProcessThroughTheServiceWhoseStateReachesThePanel()
        {
            // StartProcess asserts that the service is running and that the panel logged the
            // start.
            StartProcess();

            // Stopping goes through the service; the form waits for the service's state to come
            // back.
            session.Click("btnStopProcess");

            Assert.True(ManagerSession.WaitFor(() => session.ServiceState().Contains("\"isRunning\":false")));
            // The service posts its stopped state back; the manager's controller hands it to the panel.
            Assert.True(ManagerSession.WaitFor(() => session.PanelLog().Contains("Proces ustavljen.")));
            // Read on the UI thread; the start button is enabled again once the stopped state has
            // been handled.
            Assert.True(session.OnUi(() => ((DevExpress.XtraBars.BarItem)session.Field("btnStartProcess")).Enabled));
        }

        [Fact]
        public void CallbacksBindTheServiceBodiesAndFeedThePanel()
        {
            // Starting the process is what hosts the callbacks, so the posts below have a
            // listener.
            StartProcess();
            try
            {
                string url = session.ManagerUrl + "/TrackIS_Manager/";
                // Posts a JSON body to one callback controller and blocks for the response.
                HttpResponseMessage Post(string controller, string json) => session.Http.PostAsync(url + controller, new StringContent(json, Encoding.UTF8, "application/json")).Result;

                // The message travels in the query string and is expected again in the panel log
                // below.
                Assert.True(session.Http.GetAsync(url + "SendMessageToManager?message=Reader 10.0.0.5 connected").Result.IsSuccessStatusCode);
                // Status 1 is expected back as ReaderStateStatus.Connected, with readsPerSecond 3.
                Assert.True(Post("SetReaderState", "{\"hostName\":\"10.0.0.5\",\"name\":\"Gate\",\"status\":1,\"disconnectTime\":\"2026-01-01T00:00:00\",\"gpI1\":false,\"gpI2\":false,\"gpI3\":false,\"gpI4\":false,\"readsPerSecond\":3}").IsSuccessStatusCode);
                // After this post the reader shows GPI1 true and GPI2 false, although
                // SetReaderState sent both as false. The per-port states take over, with PortState
                // 0 showing as true and 1 as false.
                Assert.True(Post("SendGPIStatusToManager", "{\"ReaderIP\":\"10.0.0.5\",\"PortStates\":[{\"PortId\":1,\"PortState\":0},{\"PortId\":2,\"PortState\":1}]}").IsSuccessStatusCode);
                // The statistics are keyed by ReadPointId, 7 here, in the form's hitStatistics
                // dictionary.
                string hits = "{\"ReadPointName\":\"Gate point\",\"ReadPointId\":7,\"Count\":2,\"ResultOfAnalysis\":[{\"TagEPC\":\"E200\"}],\"StaticTagsCount\":1,\"StaticTags\":[\"E201\"],\"IsTriggerSet\":\"True\",\"TimelineData\":{\"E200\":{\"Timestamps\":[\"10:00:01\"],\"Count\":2}}}";
                // A read point's first statistics add its entry without the static tags; the next ones copy them too.
                Assert.True(Post("SendHitStatisticToManager", hits).IsSuccessStatusCode && Post("SendHitStatisticToManager", hits).IsSuccessStatusCode);

                Assert.True(ManagerSession.WaitFor(() => session.PanelLog().Contains("Reader 10.0.0.5 connected")));
                // The reader list lives in the activity panel's private _readerStateList and is
                // read on the UI thread.
                var readers = session.OnUi(() => ((IEnumerable)session.Field("_readerStateList", session.Field("aggregatorActivityControlPanel"))).Cast<ReaderState>().ToList());
                var reader = Assert.Single(readers);
                // A single entry means the GPI post updated the reader from SetReaderState rather
                // than adding a second one.
                Assert.Equal(("Gate", ReaderStateStatus.Connected, 3, true, false), (reader.name, reader.status, reader.readsPerSecond, reader.GPI1, reader.GPI2));
                // Looked up by read point id 7. The StaticTags assert below holds only because the
                // same statistics were posted twice.
                var statistics = session.OnUi(() => ((IDictionary)session.Field("hitStatistics"))[7] as Domain.HitStatistics);
                Assert.Equal(("Gate point", 2, "E200", "E201"), (statistics.ReadPointName, statistics.Count, statistics.ResultOfAnalysis.Single().TagEPC, statistics.StaticTags.Single()));
            }
            finally
            {
                session.Click("btnStopProcess");
                Assert.True(ManagerSession.WaitFor(() => session.ServiceState().Contains("\"isRunning\":false")));
            }
        }

        /// <summary>
        /// Shared start step. It waits on the stop button rather than the service because the
        /// button is enabled only after the form has handled the start.
        /// </summary>
        private void StartProcess()
        {
            session.Click("btnStartProcess");
            // The outer WaitFor polls, and each poll reads the button on the UI thread.
            Assert.True(ManagerSession.WaitFor(() => session.OnUi(() => ((DevExpress.XtraBars.BarItem)session.Field("btnStopProcess")).Enabled)));
            Assert.Contains("\"isRunning\":true", session.ServiceState());
            // The panel log must already hold the start message when the stop button becomes
            // enabled.
            Assert.Contains("Zagon procesa uspel", session.PanelLog());
        }
    }
}
