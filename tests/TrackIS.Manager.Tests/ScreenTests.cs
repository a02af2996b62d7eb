/*
 * Opens each ribbon button's MDI child screen in the running manager and acts on it as a user
 * would. The tests focus a grid, press the binding navigator's +, type into cells and save, then
 * check the result with SQL or by opening the screen again. Private controls are reached by name
 * through session.Field and touched only inside OnUi. Clicks that open a modal editor are sent
 * with Post, so the test thread can then find the editor with WaitForDialog. The grids are
 * GridView wrappers around a WinForms DataGridView, which Type and ClickButtonCell drive directly.
 * Each test closes its form and deletes its rows in finally, since later tests in the collection
 * share the database.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Grid;
using TrackIS.DataModel;
using TrackIS.Manager.SubForms;
using TrackIS.SharedMethods;
using Xunit;

namespace TrackIS.Manager.Tests
{
    /// <summary>
    /// Each ribbon button's screen against the stand-in database: rows put in the database show,
    /// and an edit made on the screen is saved there.
    /// </summary>
    [Collection("manager")]
    public class ScreenTests
    {
        /// <summary>
        /// The shared session of the "manager" collection, which gives access to the form, its
        /// fields, dialogs and the database.
        /// </summary>
        private readonly ManagerSession session;

        /// <summary>
        /// xUnit passes in the collection's session; this class only keeps it.
        /// </summary>
        public ScreenTests(ManagerSession session)
        {
            this.session = session;
        }

        [Fact]
        public void ReadPointConfigurationShowsTheReadersReadPointsAndSavesOneAddedWithPlus()
        {
            // On the empty reader table, the first reader, its first read point and its antenna are added with +.
            var form = Open<ReadPointConfiguration>("barButtonItemEditReadPoints");
            try
            {
                // OnUi takes a function that returns a value, so lambdas that only act return 0.
                session.OnUi(() =>
                {
                    // Each grid shows the children of the current row of the grid before it, so
                    // the reader comes first, then its read point, then its antenna, each at row 0
                    // of its empty list.
                    AddWithPlus(form, "gcReader", "gvReader", 0, "Screen reader");
                    AddWithPlus(form, "gcReadPoint", "gvReadPoint", 0, "Dock A");
                    AddWithPlus(form, "gcAntenna", "gvAntenna", 0, "A1");
                    // One save on the form's navigator stores all three new rows.
                    Click(session.Field("bindingNavigatorSaveItem", form));
                    return 0;
                });
                // Closing and opening again makes the asserts below read what was saved, not the
                // rows still held by the bindings.
                Close(form);
                form = Open<ReadPointConfiguration>("barButtonItemEditReadPoints");
                session.OnUi(() =>
                {
                    // Kept to move back to the first reader after a second one is added.
                    var readers = (BindingSource)session.Field("readerBindingSource", form);
                    // The saved read point and antenna are current again after the reload.
                    Assert.Equal("Dock A", ((read_point)((BindingSource)session.Field("read_pointBindingSource", form)).Current).name);
                    Assert.Equal("A1", ((antenna)((BindingSource)session.Field("antennaBindingSource", form)).Current).name);

                    // A new reader's empty read point list empties the antenna grid.
                    AddWithPlus(form, "gcReader", "gvReader", 1, "Reader 2");
                    // The new reader has no read points, so the antenna list bound below it has
                    // nothing to show.
                    Assert.Equal(0, ((BindingSource)session.Field("antennaBindingSource", form)).Count);

                    // A new row is a plain read_point beside the loaded proxies.
                    readers.Position = 0;
                    // Row 1 because "Dock A" already fills row 0 of the first reader's read
                    // points.
                    AddWithPlus(form, "gcReadPoint", "gvReadPoint", 1, "Dock B");
                    Click(session.Field("bindingNavigatorSaveItem", form));
                    return 0;
                });

                // Exactly one "Dock B" under "Screen reader" means the new row was saved under the
                // reader that was current, not under "Reader 2".
                Assert.Equal(1, session.Scalar("SELECT COUNT(*) FROM read_point JOIN reader ON reader.id = read_point.id_reader WHERE read_point.name = 'Dock B' AND reader.name = 'Screen reader'"));
            }
            finally
            {
                Close(form);
                // Children are deleted before parents: antennas, then read points, then readers.
                session.Execute("DELETE FROM antenna WHERE name = 'A1'; DELETE FROM read_point WHERE name IN ('Dock A', 'Dock B'); DELETE FROM reader WHERE name IN ('Screen reader', 'Reader 2')");
            }
        }

        [Fact]
        public void MultiGpioEditorOfAnInputEventSavesItsConditions()
        {
            // Sequence does not matter yet, so the editor's checkbox has a change to save.
            session.Execute("INSERT INTO event_input (trigger_rfid_reading, name, id_input_event_type, multi_gpio_event_event_sequence_matters) VALUES (1, 'GPI3 and GPI4', 4, 0)");
            // One stored condition, port 3 with value '1', at sequence 1, tied to the new input
            // event through its id.
            session.Execute("INSERT INTO multi_gpio_event (sequence_number, port, value, condition, event_input_id) SELECT 1, 3, '1', 'AND', id FROM event_input WHERE name = 'GPI3 and GPI4'");
            var form = Open<InputEventConfiguration>("barButtonItemConfigureInputEvents");
            try
            {
                session.OnUi(() =>
                {
                    var view = (GridView)session.Field("gridViewEventInput", form);
                    // The row is found by name because other input events may exist; First throws
                    // if the row is missing.
                    view.FocusedRowHandle = Enumerable.Range(0, view.DataRowCount).First(i => ((event_input)view.GetRow(i)).name == "GPI3 and GPI4");
                    return 0;
                });
                // Posted because the button cell opens MultiInputEventEditor as a modal dialog,
                // which would block OnUi.
                session.Post(() => ClickButtonCell((GridView)session.Field("gvEvent_input_configuration", form), 0, "multi_gpio_event_event_id"));
                var editor = session.WaitForDialog(f => f is MultiInputEventEditor);
                session.OnUi(() =>
                {
                    var conditions = (BindingSource)session.Field("multiGpioBindingSource", editor);
                    // The editor opens on the stored condition, port 3.
                    Assert.Equal(3, ((multi_gpio_event)conditions.Current).port);
                    Click(((BindingNavigator)session.Field("bindingNavigator", editor)).AddNewItem);
                    // The new row comes last; the navigator leaves the position where it was.
                    ((multi_gpio_event)conditions[conditions.Count - 1]).port = 4;
                    ((CheckBox)session.Field("cbSequenceMatters", editor)).Checked = true;
                    return 0;
                });
                // OK is posted too, since it closes the modal editor; the save is then awaited
                // from the database.
                session.Post(() => ((Button)session.Field("btnOk", editor)).PerformClick());

                // The pattern "is true" matches only a boxed true, so a null or false keeps
                // WaitFor polling.
                Assert.True(ManagerSession.WaitFor(() => session.Scalar("SELECT multi_gpio_event_event_sequence_matters FROM event_input WHERE name = 'GPI3 and GPI4'") is true));
                // A new condition comes last in the sequence and needs the port HI.
                Assert.Equal(2, session.Scalar("SELECT sequence_number FROM multi_gpio_event WHERE port = 4"));
                // The new condition is stored with value "1", although the test set only its port.
                Assert.Equal("1", session.Scalar("SELECT value FROM multi_gpio_event WHERE port = 4"));
            }
            finally
            {
                Close(form);
                // All conditions go before their input event; the table holds only this test's
                // rows.
                session.Execute("DELETE FROM multi_gpio_event; DELETE FROM event_input WHERE name = 'GPI3 and GPI4'");
            }
        }

        [Fact]
        public void InputEventAddedWithPlusIsSaved()
        {
            var form = Open<InputEventConfiguration>("barButtonItemConfigureInputEvents");
            try
            {
                session.OnUi(() =>
                {
                    var view = (GridView)session.Field("gridViewEventInput", form);
                    // The + appends the new row at the end of the grid, so it is typed into at
                    // DataRowCount - 1.
                    Click(session.Field("bindingNavigatorAddNewItem", form));
                    Type(view, view.DataRowCount - 1, "name", "GPI2 on");
                    // Input events have their own save item, separate from the navigator's +
                    // above.
                    Click(session.Field("event_inputBindingNavigatorSaveItem", form));
                    return 0;
                });

                Assert.Equal(1, session.Scalar("SELECT COUNT(*) FROM event_input WHERE name = 'GPI2 on'"));
            }
            finally
            {
                Close(form);
                session.Execute("DELETE FROM event_input WHERE name = 'GPI2 on'");
            }
        }

        [Fact]
        public void OutputEventsLowerGridShowsTheStoredAddressAndSavesAnEditedOne()
        {
            // The output event carries a web service address and JSON keys, which the lower
            // configuration grid is expected to show.
            session.Execute("INSERT INTO event_output (name, id_output_event_type, active, web_service_address, web_service_JSON_Keys, id_web_event_request_type) VALUES ('To MES', 3, 1, 'http://127.0.0.1:9/mes', 'station', 1)");
            var form = Open<OutputEventConfiguration>("barButtonItemConfigureOutputEvents");
            try
            {
                // The lower grid, which lists the configuration of the selected output event.
                var configuration = (GridView)session.Field("gvEvent_output_configuration", form);
                session.OnUi(() =>
                {
                    var view = (GridView)session.Field("gridViewEventOutput", form);
                    view.FocusedRowHandle = Enumerable.Range(0, view.DataRowCount).First(i => ((event_output)view.GetRow(i)).name == "To MES");
                    return 0;
                });
                // Polled because the lower grid fills only after the selection has been handled.
                // The constant's Equals also holds up when the cell is still empty.
                Assert.True(ManagerSession.WaitFor(() => session.OnUi(() => "http://127.0.0.1:9/mes".Equals(Grid(configuration).Rows[0].Cells["web_service_address"].FormattedValue))));
                Assert.Equal("station", session.OnUi(() => Grid(configuration).Rows[0].Cells["web_service_JSON_Keys"].FormattedValue));
                session.OnUi(() =>
                {
                    // Row 0 is the only row, the one for the selected output.
                    Type(configuration, 0, "web_service_address", "http://127.0.0.1:9/mes2");
                    // Saved with the output events' own save item.
                    Click(session.Field("event_outputBindingNavigatorSaveItem", form));
                    return 0;
                });

                Assert.Equal("http://127.0.0.1:9/mes2", session.Scalar("SELECT web_service_address FROM event_output WHERE name = 'To MES'"));
            }
            finally
            {
                Close(form);
                session.Execute("DELETE FROM event_output WHERE name = 'To MES'");
            }
        }

        [Fact]
        public void WebEventEditorOfAnOutputEventSavesItsPairs()
        {
            // The headers are stored with more values than keys.
            session.Execute("INSERT INTO event_output (name, id_output_event_type, active, web_event_endpoint, id_web_event_request_type, web_event_JSON_keys, web_event_JSON_values, web_event_headers_keys, web_event_headers_values) VALUES ('To ERP', 3, 1, 'http://127.0.0.1:9/erp', 1, 'station', '{Dock}', 'line,shift', 'L1,A,L2')");
            var form = Open<OutputEventConfiguration>("barButtonItemConfigureOutputEvents");
            try
            {
                session.OnUi(() =>
                {
                    var view = (GridView)session.Field("gridViewEventOutput", form);
                    view.FocusedRowHandle = Enumerable.Range(0, view.DataRowCount).First(i => ((event_output)view.GetRow(i)).name == "To ERP");
                    return 0;
                });
                // The lower grid holds that output alone, once the selection has been told.
                Assert.True(ManagerSession.WaitFor(() => session.OnUi(() => ((GridView)session.Field("gvEvent_output_configuration", form)).DataRowCount == 1)));
                // The web_service_btn cell opens WebEventConfigurationForm modally, so the click
                // is posted.
                session.Post(() => ClickButtonCell((GridView)session.Field("gvEvent_output_configuration", form), 0, "web_service_btn"));
                var editor = session.WaitForDialog(f => f is WebEventConfigurationForm);
                session.OnUi(() =>
                {
                    var json = (DataGridView)session.Field("jsonItems", editor);
                    // The braces are stripped for display: the stored "{Dock}" shows as Dock.
                    Assert.Equal("Dock", json.Rows[0].Cells["Value"].Value);
                    var headers = (DataGridView)session.Field("headerItems", editor);
                    // The first two header values follow the first two keys.
                    Assert.Equal(("L1", "A"), (headers.Rows[0].Cells["Value"].Value, headers.Rows[1].Cells["Value"].Value));
                    ((DataTable)((DataGridView)session.Field("queryItems", editor)).DataSource).Rows.Add("gate", "7");
                    return 0;
                });
                // OK saves the editor's pairs to the output event row and closes the editor.
                session.Post(() => ((Button)session.Field("btnOk", editor)).PerformClick());

                // Polled because the save runs after the posted click.
                Assert.True(ManagerSession.WaitFor(() => "gate".Equals(session.Scalar("SELECT web_event_query_keys FROM event_output WHERE name = 'To ERP'"))));
                // The value typed as "7" is stored wrapped in braces, like the JSON value.
                Assert.Equal("{7}", session.Scalar("SELECT web_event_query_values FROM event_output WHERE name = 'To ERP'"));
                // Saving again keeps the JSON value as it was stored, braces included.
                Assert.Equal("{Dock}", session.Scalar("SELECT web_event_JSON_values FROM event_output WHERE name = 'To ERP'"));
            }
            finally
            {
                Close(form);
                session.Execute("DELETE FROM event_output WHERE name = 'To ERP'");
            }
        }

        [Fact]
        public void RfidImportAddsNewTagsAndRenamesKnownOnes()
        {
            // A known tag whose name the import should replace.
            session.Execute("INSERT INTO rfid (tag_id, name) VALUES ('E2000000A1', 'Old name')");
            string file = Path.GetTempFileName();
            // One tag per line, with ';' or ',' between EPC and name; the empty line is not
            // counted.
            File.WriteAllLines(file, new[] { "E2000000A1;Pallet 1", "", "E2000000A2,Pallet 2" });
            var form = Open<RfidConfiguration>("btnRFIDSettings");
            try
            {
                // The private ImportTags reads the file and returns how many tags it took: 2, one
                // renamed and one new.
                Assert.Equal(2, session.OnUi(() => (int)form.GetType().GetMethod("ImportTags", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { file })));

                // The screen's list shows both tags after the import, the renamed one included,
                // since the table held only the known tag before.
                Assert.Equal(2, session.OnUi(() => ((BindingSource)session.Field("rfidBindingSource", form)).Count));
                // A set change_date shows that the import wrote the row.
                Assert.Equal("Pallet 1", session.Scalar("SELECT name FROM rfid WHERE tag_id = 'E2000000A1' AND change_date IS NOT NULL"));
                Assert.Equal("Pallet 2", session.Scalar("SELECT name FROM rfid WHERE tag_id = 'E2000000A2' AND change_date IS NOT NULL"));
            }
            finally
            {
                Close(form);
                File.Delete(file);
                // The whole rfid table is cleared because this test inserted every row it holds.
                session.Execute("DELETE FROM rfid");
            }
        }

        [Fact]
        public void MobileMenuGivesAWorkerAnAction()
        {
            // The worker is found in the grid by name and checked in SQL by pin.
            session.Execute("INSERT INTO worker (pin, full_name) VALUES ('9001', 'Ana Novak')");
            var form = Open<MobileMenuSettings>("btnMobileMenuSettings");
            try
            {
                session.OnUi(() =>
                {
                    FocusRow((GridView)session.Field("gridViewWorkers", form), r => (string)r["full_name"] == "Ana Novak");
                    // The source grid lists action types; 10002 is the id_menu_action_type checked
                    // below.
                    FocusRow((GridView)session.Field("gridViewSource", form), r => (int)r["id"] == 10002);
                    ((Button)session.Field("btnMoveToTerminal", form)).PerformClick();
                    return 0;
                });

                // The stored title comes from the chosen source row, tied to the worker through
                // id_worker.
                Assert.Equal("Uparjanje RFID", session.Scalar("SELECT action_title FROM menu_action JOIN worker ON worker.id = menu_action.id_worker WHERE pin = '9001' AND id_menu_action_type = 10002"));
            }
            finally
            {
                Close(form);
                // Menu actions refer to workers, so they are deleted first.
                session.Execute("DELETE FROM menu_action; DELETE FROM worker");
            }
        }

        [Fact]
        public void MobileSettingsOnAnEmptyTableSaveASettingAndItsValueAddedWithPlus()
        {
            var form = Open<MobileSettings>("btnMobileDeviceSettings");
            try
            {
                session.OnUi(() =>
                {
                    // The first + goes to the setting grid, before any grid is clicked.
                    Click(((BindingNavigator)session.Field("bindingNavigator", form)).AddNewItem);
                    // Row 0 because the setting table is empty.
                    Type((GridView)session.Field("gvMobileSetting", form), 0, "name", "Term A");
                    // The setting is saved before the value grid is used; the value refers to it
                    // through mobile_setting_id.
                    Click(session.Field("bindingNavigatorSaveItem", form));
                    ((Control)session.Field("gcMobileSettingValue", form)).Focus();
                    // The value grid has focus now, so this + adds to it.
                    Click(((BindingNavigator)session.Field("bindingNavigator", form)).AddNewItem);
                    var view = (GridView)session.Field("gvMobileSettingValue", form);
                    // The option is set straight on the GridView, not typed into a cell.
                    view.SetRowCellValue(0, "mobile_setting_option_id", 1002);
                    Type(view, 0, "setting_value", "0.9");
                    Click(session.Field("bindingNavigatorSaveItem", form));
                    return 0;
                });

                // The join checks that the value was saved under the setting named "Term A".
                Assert.Equal("0.9", session.Scalar("SELECT setting_value FROM mobile_setting_value JOIN mobile_setting ON mobile_setting.id = mobile_setting_id WHERE mobile_setting_option_id = 1002 AND name = 'Term A'"));

                // Opened again, the stored setting shows with its value.
                Close(form);
                form = Open<MobileSettings>("btnMobileDeviceSettings");
                // On reopening, the current value row is the one saved above.
                Assert.Equal("0.9", session.OnUi(() => ((mobile_setting_value)((BindingSource)session.Field("mobile_setting_valueBindingSource", form)).Current).setting_value));
            }
            finally
            {
                Close(form);
                // Values are deleted before the settings they refer to.
                session.Execute("DELETE FROM mobile_setting_value; DELETE FROM mobile_setting");
            }
        }

        [Fact]
        public void DirectConnectShowsTheTagsTypedIntoTheReaderSimulator()
        {
            // A free port, so the simulator does not collide with another listener on the default
            // 5084.
            int port = ManagerSession.FreePort();
            // Any build output folder under Debug will do; First throws when the simulator has not
            // been built.
            string simulator = Directory.GetFiles(Path.Combine(ManagerSession.RepoRoot, "stubs", "Symbol.RFID3", "Simulator", "bin", "Debug"), "ReaderSimulator.dll", SearchOption.AllDirectories).First();
            // Only the port is passed, so antennas, GPIs and GPOs keep the simulator's defaults.
            // Standard input and output are redirected so the test can type tag reads and read the
            // help.
            var reader = Process.Start(new ProcessStartInfo("dotnet", $"\"{simulator}\" {port}") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false });
            // The static port is what the direct connect screen dials; finally puts back 5084 for
            // other tests.
            RFIDFunctions.motorolaPort = (uint)port;
            var form = Open<DirectConnectToReaderForm>("btnConnectReader");
            try
            {
                // The simulator listens before it prints its help.
                Assert.NotNull(reader.StandardOutput.ReadLine());
                // Connect and start read run in one UI call, after the simulator is known to be
                // listening.
                session.OnUi(() =>
                {
                    ((Control)session.Field("teReaderIP", form)).Text = "127.0.0.1";
                    ((Button)session.Field("btnConnect", form)).PerformClick();
                    ((Button)session.Field("btnStartRead", form)).PerformClick();
                    return 0;
                });
                // Three reads of two distinct EPCs; the first EPC is read twice.
                foreach (string line in new[] { "E28011700000020A1B2C3D01 1 -48", "E28011700000020A1B2C3D02 2 -61", "E28011700000020A1B2C3D01 1 -50" })
                {
                    // Each line is one read typed into the simulator's console.
                    reader.StandardInput.WriteLine(line);
                }

                // Waits until both distinct EPCs are listed; the repeated read adds no third
                // entry.
                Assert.True(ManagerSession.WaitFor(() => session.OnUi(() => ((IList)session.Field("_tagAnalyseResultList", form)).Count) == 2));
                session.OnUi(() => { ((Button)session.Field("btnStopRead", form)).PerformClick(); return 0; });
                // Sorted by EPC so the comparison does not depend on the order of arrival.
                var results = session.OnUi(() => ((IList)session.Field("_tagAnalyseResultList", form)).Cast<TAGAnalyseResult>().OrderBy(t => t.TagEPC).ToList());
                Assert.Equal(new[] { "E28011700000020A1B2C3D01", "E28011700000020A1B2C3D02" }, results.Select(t => t.TagEPC));
                // The reader's stats count every read, duplicates included: 3.
                Assert.Equal(3, session.OnUi(() => ((IList)session.Field("_readerStatsList", form)).Cast<Domain.ReaderDirectConnectStats>().Single().Reads));
            }
            finally
            {
                Close(form);
                RFIDFunctions.motorolaPort = 5084;
                // The simulator would go on reading standard input, so it is killed.
                reader.Kill();
            }
        }

        [Fact]
        public void DiagnosticsShowTheStateTheServicePostsForEachEnabledReader()
        {
            session.Execute("INSERT INTO reader (name, enabled, id_reader_type, reader_IPv4, antenna_dwell_time) VALUES ('Ping reader', 1, 1, '127.0.0.1', 0)");
            // The service posts to the manager's callback host, which the start leaves off when
            // the stored licence count doesn't decrypt; Start process would start it.
            if (!session.Http.GetAsync(session.ManagerUrl + "TrackIS_Manager/CheckServiceAvailability").ContinueWith(t => !t.IsFaulted && t.Result.IsSuccessStatusCode).Result)
            {
                // StartRESTWebApi is private and hosts the callbacks on the UI thread without
                // starting a process.
                session.OnUi(() => typeof(MainForm).GetMethod("StartRESTWebApi", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(session.Form, null));
            }
            var form = Open<DiagnosticWindow>("btnPingReaders");
            try
            {
                session.OnUi(() => { ((Button)session.Field("btnStartDiagnostics", form)).PerformClick(); return 0; });

                // Waits until the state the service posts reaches the diagnostics list and shows
                // the reader as Connected.
                Assert.True(ManagerSession.WaitFor(() => session.OnUi(() => ((BindingList<ReaderState>)session.Field("_readerStateList", form))
                    .Any(r => r.name == "Ping reader" && r.status == ReaderStateStatus.Connected))));
                session.OnUi(() => { ((Button)session.Field("btnStopDiagnostics", form)).PerformClick(); return 0; });
                // After stopping, the start button comes back on; polled since the stop completes
                // asynchronously.
                Assert.True(ManagerSession.WaitFor(() => session.OnUi(() => ((Button)session.Field("btnStartDiagnostics", form)).Enabled)));
            }
            finally
            {
                Close(form);
                session.Execute("DELETE FROM reader WHERE name = 'Ping reader'");
            }
        }

        [Fact]
        public void AdminAccessRefusesWithNoPasswordConfiguredAndTheLicenceManagerStaysShut()
        {
            // Admin access opens the PasswordInput gate first.
            session.Click("btnAdminAccess");
            var gate = session.WaitForDialog(f => f is PasswordInput);
            // The click and the reading of the message run in one UI call, so the message is the
            // one left by this click.
            string message = session.OnUi(() =>
            {
                ((Control)session.Field("tePassword", gate)).Text = "admin";
                ((Button)session.Field("btnOk", gate)).PerformClick();
                return ((Control)session.Field("lblMessage", gate)).Text;
            });

            // The refusal message says no password is configured.
            Assert.Contains("ni nastavljeno", message);
            // The gate stays open after the refusal instead of closing.
            Assert.True(session.OnUi(() => gate.Visible));
            session.Close(gate);
            // No LicenceManager was opened as an MDI child, since the gate was never passed.
            Assert.False(session.OnUi(() => session.Form.MdiChildren.OfType<LicenceManager>().Any()));
        }

        /// <summary>
        /// Clicks a ribbon button and waits for its screen to be listed among the main form's MDI
        /// children.
        /// </summary>
        private T Open<T>(string button) where T : Form
        {
            session.Click(button);
            T form = null;
            // The lambda assigns form on each poll, so the value returned is the one found when
            // WaitFor ended.
            Assert.True(ManagerSession.WaitFor(() => (form = session.OnUi(() => session.Form.MdiChildren.OfType<T>().FirstOrDefault())) != null));
            return form;
        }

        /// <summary>
        /// Closed on the UI thread, as the form belongs to it.
        /// </summary>
        private void Close(Form form) => session.OnUi(() => { form.Close(); return 0; });

        /// <summary>
        /// Navigator buttons and save items are all ToolStripItems, so one cast serves every
        /// caller.
        /// </summary>
        private static void Click(object toolStripButton) => ((ToolStripItem)toolStripButton).PerformClick();

        /// <summary>Enters a grid, clicks the navigator's + and types the new row's name, as a user does.</summary>
        private void AddWithPlus(Form form, string grid, string view, int row, string name)
        {
            ((Control)session.Field(grid, form)).Focus();
            // The form has a single navigator, and its + acts on the grid that has focus, which is
            // why the grid is focused first.
            Click(((BindingNavigator)session.Field("bindingNavigator", form)).AddNewItem);
            // The new row is typed into at the given row, so callers pass the row count of the
            // grid before the +.
            Type((GridView)session.Field(view, form), row, "name", name);
        }

        /// <summary>
        /// The GridView wraps a WinForms DataGridView, held as the first child control of its
        /// GridControl.
        /// </summary>
        private static DataGridView Grid(GridView view) => (DataGridView)view.GridControl.Controls[0];

        /// <summary>Types into a cell as a user does: the grid's own editor, committed when the edit ends.</summary>
        private static void Type(GridView view, int row, string fieldName, string text)
        {
            var grid = Grid(view);
            // Making the cell current lets BeginEdit open the grid's own editor on it.
            grid.CurrentCell = grid.Rows[row].Cells[fieldName];
            // BeginEdit(true) selects all of the editor's text, so the new text replaces the old.
            grid.BeginEdit(true);
            grid.EditingControl.Text = text;
            // EndEdit commits the text into the bound row, as leaving the cell does for a user.
            grid.EndEdit();
        }

        /// <summary>Clicks a cell's button as a user does, in the order Mono handles it: down, click, up.</summary>
        private static void ClickButtonCell(GridView view, int row, string fieldName)
        {
            var grid = Grid(view);
            // Fails the test at once when the column is not a button cell.
            var cell = Assert.IsType<DataGridViewButtonCell>(grid.Rows[row].Cells[fieldName]);
            var bounds = grid.GetCellDisplayRectangle(cell.ColumnIndex, row, false);
            // The click lands in the middle of the cell as it is displayed, so the grid maps it
            // back to this cell and column.
            var mouse = new MouseEventArgs(MouseButtons.Left, 1, bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2, 0);
            foreach (string handler in new[] { "OnMouseDown", "OnMouseClick", "OnMouseUp" })
            {
                // The protected mouse handlers are reached by reflection and called in the order
                // down, click, up.
                typeof(DataGridView).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(grid, new object[] { mouse });
            }
        }

        private static void FocusRow(GridView view, Func<DataRow, bool> match)
        {
            // For grids bound to DataRows; First throws when no row matches.
            view.FocusedRowHandle = Enumerable.Range(0, view.DataRowCount).First(i => match(view.GetDataRow(i)));
        }
    }
}
