/*
 * Connects directly to RFID readers by network address, runs inventory on them, and shows the
 * analysed tag results, the static tags and per-reader read statistics in grids. Connect pings the
 * address first, then opens the connection through RFIDFunctions, sets singulation and dwell time,
 * and adds a row to both the reader list and the stats list. Each read event updates the stats on
 * a worker task and stores the tag in the static RFIDReadDataStorageObject under a lock. Start
 * rebuilds the storage entry for read point 0 from the vertical-grid settings before inventory
 * begins, so read events always find that entry. Start also subscribes a handler on the static
 * AnalyseResultEvent that refills the result grids on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using Symbol.RFID3;
using DevExpress.XtraEditors;
using Serilog.Events;
using TrackIS.Manager.Domain;
using TrackIS.SharedMethods;
using System.Windows.Forms;
using TrackIS.DataModel;
using DevExpress.Data.Extensions;
using System.Threading.Tasks;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraEditors.Repository;
using Antenna = TrackIS.Manager.Domain.Antenna;
using NetworkInformation = System.Net.NetworkInformation;
using DevExpress.Utils.Extensions;

namespace TrackIS.Manager.SubForms
{
    public partial class DirectConnectToReaderForm : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// Static events are shared by every instance of this form; the form only subscribes to
        /// AnalyseResultEvent and HitCountEvent, and removes its handlers on closing.
        /// </summary>
        public static EventHandler<TagAnalysisEventArgs> AnalyseResultEvent;
        public static EventHandler<TagHitCountEventArgs> HitCountEvent;
        public static EventHandler<ReaderGPIStateEventArgs> GPIPortStateStatusEvent;

        /// <summary>
        /// Static, so every open instance of this form shares one list; each analysis result
        /// replaces its whole contents.
        /// </summary>
        private static BindingList<string> _staticTagList = new BindingList<string>();
        /// <summary>
        /// Only btnClear empties this list, and the unique-tag label shows its count.
        /// </summary>
        private BindingList<TagInfo> _tagDataList = new BindingList<TagInfo>();
        /// <summary>
        /// Bound to gcReadTags and refilled from scratch by every analysis result.
        /// </summary>
        private BindingList<TAGAnalyseResult> _tagAnalyseResultList = new BindingList<TAGAnalyseResult>();
        /// <summary>
        /// One row per connected reader, keyed by Hostname; btnConnect refuses a second connection
        /// to a host already in the list.
        /// </summary>
        private BindingList<ReaderDirectConnect> _readerList = new BindingList<ReaderDirectConnect>();
        /// <summary>
        /// Kept parallel to _readerList by host name: rows are added on connect and removed on
        /// disconnect together, and read events find their row by Hostname.
        /// </summary>
        private BindingList<ReaderDirectConnectStats> _readerStatsList = new BindingList<ReaderDirectConnectStats>();
        /// <summary>
        /// Holds a single read-point configuration edited in vgcReadPoint; Start reads only element
        /// 0.
        /// </summary>
        private BindingList<read_point> _readPoint = new BindingList<read_point>();
        /// <summary>
        /// Storage keyed by read point id; Start clears it and creates only the entry for
        /// _readPoint[0].id.
        /// </summary>
        public static RFIDReadDataStorage RFIDReadDataStorageObject = new RFIDReadDataStorage();

        /// <summary>
        /// Reads since the last Start or Clear, divided by stopwatch seconds for the rate label;
        /// for example, 500 reads after 2.5 s shows 200 reads/seconds.
        /// </summary>
        private long _tagsRead = 0;
        /// <summary>
        /// Guards disconnect and drives the enabled state of buttons and reader columns.
        /// </summary>
        private bool _inventoryRunning = false;
        /// <summary>
        /// Static lock object that serialises writes to RFIDReadDataStorageObject with any other
        /// code taking the same lock.
        /// </summary>
        public static readonly object _synchronization_locker = new object();
        private Stopwatch _stopwatch = new Stopwatch();
        /// <summary>
        /// The handler delegates are kept so the same instance can be unsubscribed before
        /// re-subscribing and on closing; without them each Start would add another handler to the
        /// static events.
        /// </summary>
        private EventHandler<TagAnalysisEventArgs> _analyseResultHandler;
        private EventHandler<TagHitCountEventArgs> _hitCountHandler;

        /// <summary>
        /// Maps a tag ID to its display name for GetValidTagsNames; any tag not present is reported
        /// as invalid.
        /// </summary>
        public static Dictionary<string, string> validTAGS = new Dictionary<string, string>();

        public DirectConnectToReaderForm()
        {
            InitializeComponent();

            // The grids are bound to the lists here, so later list changes show up once the grid
            // is refreshed.
            gcReadTags.DataSource = _tagAnalyseResultList;
            gcStaticTags.DataSource = _staticTagList;
            gcReader.DataSource = _readerList;
            gcReaderStats.DataSource = _readerStatsList;

            // These default read-point values are only copied into storage when Start is pressed;
            // edits made in vgcReadPoint before Start take effect then.
            _readPoint.Add(new read_point() { id = 0, name = "Test", 
                continuous = true, trigger_autostop_in_ms = 0, 
                min_acceptable_RSSI = -100, analyse_interval_in_ms = 2000, 
                analyse_time_scope_in_ms = 5000, output_on_every_analyse_interval = true, 
                output_on_trigger_stop = true, output_only_best_tag = false, 
                validated_tags_only = false, exclude_static_tags = false, static_tag_treshold_in_ms = 10000  });
            vgcReadPoint.DataSource = _readPoint;

            // The column holding the reader object is hidden, and Hostname is made read-only
            // because stats rows and read events are matched by it.
            gvReader.Columns["RFIDReader"].Visible = false;          
            gvReader.Columns["Hostname"].OptionsColumn.AllowEdit = false;

            // Adds an unbound column whose editor is a single button; DisableTextEditor means the
            // cell accepts only button clicks.
            GridColumn disconnectButton = gvReader.Columns.AddVisible("Disconnect", String.Empty);
            RepositoryItemButtonEdit addButton = new RepositoryItemButtonEdit() { TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor };
            addButton.Buttons[0].Kind = DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph;
            addButton.Buttons[0].Caption = "DISCONNECT";
            addButton.ButtonClick += btnDisconnect_Click;
            disconnectButton.ColumnEdit = addButton;

            lblTimeTest.Text = "";
            // Stop stays disabled until an inventory has started.
            btnStopRead.Enabled = false;
        }

        private void btnPing_Click(object sender, EventArgs e)
        {
            if(teReaderIP.Text != null)
            {
                using (var ping = new System.Net.NetworkInformation.Ping())
                {
                    // SendPing returns null on failure, which takes the red FAIL branch just like
                    // a failed status.
                    var reply = SendPing(ping, teReaderIP.Text);
                    if(reply != null && reply.Status == System.Net.NetworkInformation.IPStatus.Success)
                    {
                        btnPing.Appearance.BackColor = System.Drawing.Color.Green;
                        btnPing.Text = "SUCCESS";
                    }
                    else
                    {
                        btnPing.Appearance.BackColor = System.Drawing.Color.Red;
                        btnPing.Text = "FAIL";
                    }
                }
            }
        }

        /// <summary>
        /// An empty or unresolvable address gives no reply instead of an exception (Mono throws
        /// SocketException where .NET Framework throws PingException).
        /// </summary>
        private static NetworkInformation.PingReply SendPing(NetworkInformation.Ping ping, string address)
        {
            // The three caught exception types all collapse to a null reply.
            try
            {
                return ping.Send(address);
            }
            catch (NetworkInformation.PingException) { }
            catch (System.Net.Sockets.SocketException) { }
            catch (ArgumentException) { }
            return null;
        }

        private void teReaderIP_EditValueChanged(object sender, EventArgs e)
        {
            // Resets the ping and connect colours whenever the address changes, so an earlier
            // result is not shown for a new address.
            btnPing.Appearance.Reset();
            btnPing.Text = "PING";
            btnConnect.Appearance.Reset();
        }

        private void Events_ReadNotify(object sender, Events.ReadEventArgs e)
        {
            // Invoke blocks until the UI thread runs the delegate, so running the stats update on
            // a task keeps this reader event callback from waiting on the UI; the storage write
            // below still runs on the event thread.
            Task.Run(() => ReadTagWithAnalasys((Events)sender, e.ReadEventData.TagData));
            StoreTagData(((Events)sender).HostName, e.ReadEventData.TagData.AntennaID, e.ReadEventData.TagData.TagID, e.ReadEventData.TagData.PeakRSSI);
        }

        private void StoreTagData(string hostName, UInt16 antennaPhysicalPort, string tagID, sbyte peakRSSI)
        {
            // The reader row is found by host name to look up the Discriminate value of the
            // antenna whose Id equals the reported port.
            var reader = _readerList.FirstOrDefault(item => item.Hostname == hostName);

            // readPointId is fixed at 0, which matches the only storage entry that Start creates.
            ReadPointIdAndDiscrimination readpointidanddiscrimiation = new ReadPointIdAndDiscrimination()
            {
                readPointId = 0,
                hostName = hostName,
                antennaPhysicalPort = antennaPhysicalPort,
                discrimanate = reader.AntennaList.FirstOrDefault(item=>item.Id == antennaPhysicalPort).Discriminate
            };

            
            // Both the data write and the hit count happen under one lock, so the two updates are
            // applied together with respect to other holders of the lock.
            lock (_synchronization_locker)
            {
                // The current trigger state of the same storage entry is passed in with the tag,
                // RSSI and discriminate value.
                RFIDReadDataStorageObject.storage[readpointidanddiscrimiation.readPointId].StoreData(
                    tagID,
                    peakRSSI,
                    readpointidanddiscrimiation.discrimanate,
                    RFIDReadDataStorageObject.storage[readpointidanddiscrimiation.readPointId].IsDataCollectionTriggered());

                RFIDReadDataStorageObject.storage[readpointidanddiscrimiation.readPointId].ReadPointHitCount(readpointidanddiscrimiation.discrimanate);
            }
            


        }

        private void ReadTag(Events readerEvent, TagData tagData)
        {

            double t = _stopwatch.Elapsed.TotalSeconds;
            _tagsRead++;

            gcReadTags.Invoke((MethodInvoker)(
                () =>
                {
                    int index = _tagDataList.FindIndex(tag => tag.TagEPC == tagData.TagID);

                    if ( index == -1)
                    {
                        _tagDataList.Add(new TagInfo(tagData));
                    }
                    else
                    {
                        _tagDataList[index].UpdateTagInfo(tagData);
                        gvReadTags.RefreshRow(index);
                    }

                    if (gvReadTags.DataSource != null && gvReadTags.DataRowCount > 0)
                    {
                        gvReadTags.Columns["FirstSeen"].DisplayFormat.FormatString = "T";
                        gvReadTags.Columns["LastSeen"].DisplayFormat.FormatString = "T";
                    }

                    lblUniqueTagCount.Text = "Unique tags: " + _tagDataList.Count.ToString();
                }));

            lblTimeTest.Invoke((MethodInvoker)
                (() =>
                {
                    if(t != 0)
                    {
                        var r_s = (long)(_tagsRead / t);
                        lblTimeTest.Text = String.Format("{0} reads/seconds, {1} seconds", r_s, (long)t);
                    }
                }));

            gcReaderStats.Invoke((MethodInvoker)
                (() =>
                {
                    var index = _readerStatsList.FindIndex(rs => rs.Hostname == readerEvent.HostName);
                    _readerStatsList[index].ReadEventUpdate(tagData.AntennaID, t);
                    gvReaderStats.RefreshRow(index);
                }));
        }

        private void ReadTagWithAnalasys(Events readerEvent, TagData tagData)
        {
            // t is seconds since the last Start or Clear; it is taken once so the label and the
            // stats row use the same time.
            double t = _stopwatch.Elapsed.TotalSeconds;
            _tagsRead++;

            lblTimeTest.Invoke((MethodInvoker)
                (() =>
                {
                    // When t is still 0 no rate is computed, which avoids dividing the read count
                    // by zero.
                    if (t != 0)
                    {
                        var r_s = (long)(_tagsRead / t);
                        lblTimeTest.Text = String.Format("{0} reads/seconds, {1} seconds", r_s, (long)t);
                    }
                }));

            gcReaderStats.Invoke((MethodInvoker)
                (() =>
                {
                    // The stats row is found by host name; ReadEventUpdate records the antenna and
                    // time, and RefreshRow redraws just that row.
                    var index = _readerStatsList.FindIndex(rs => rs.Hostname == readerEvent.HostName);
                    _readerStatsList[index].ReadEventUpdate(tagData.AntennaID, t);
                    gvReaderStats.RefreshRow(index);
                }));
        }

        private void btnConnect_Click(object sender, EventArgs e)
        {
            string readerIP = teReaderIP.Text.ToString();

            // The duplicate check compares against the text as typed, so the same reader entered
            // in another form of its address is not caught here.
            if(_readerList.Where(reader => reader.Hostname == teReaderIP.Text).Count() != 0)
            {
                XtraMessageBox.Show("Reader je že povezan", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            else
            {
                // The reader object is created before the ping and is only kept if the connection
                // succeeds.
                RFIDReader reader = new RFIDReader();
                
                using (var ping = new NetworkInformation.Ping())
                {
                    var reply = SendPing(ping, readerIP);
                    if (reply != null && reply.Status == NetworkInformation.IPStatus.Success)
                    {
                        var connected = false;
                        try
                        {
                            // connectReader reports success as a bool; any exception is shown to
                            // the user and leaves connected false, so nothing is added.
                            connected = RFIDFunctions.connectReader(reader, readerIP);
                        }
                        catch (Exception ex)
                        {
                            // The exception message text is used to tell an existing connection
                            // apart from other connection errors.
                            if (ex.Message.Contains("Connection Already exist"))
                            {
                                XtraMessageBox.Show("Povezava že obstaja", "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }
                            else
                            {
                                XtraMessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }

                        }
                        if (connected)
                        {
                            // AttachTagDataWithReadEvent makes each read event carry its TagData,
                            // which Events_ReadNotify reads directly.
                            reader.Events.ReadNotify += Events_ReadNotify;
                            reader.Events.AttachTagDataWithReadEvent = true;

                            Antennas antennas = reader.Config.Antennas;
                            // Session S0 with a tag population of 50 is applied to every available
                            // antenna of the reader.
                            Antennas.SingulationControl singulationControl = new Antennas.SingulationControl
                            {
                                Session = SESSION.SESSION_S0,
                                TagPopulation = 50
                            };

                            // Loop through antennas and set singulation control
                            foreach (ushort antenna in antennas.AvailableAntennas)
                            {
                                antennas[antenna].SetSingulationControl(singulationControl);
                            }

                            // Antenna dwell time is set to 100 for this reader.
                            RFIDFunctions.setAntennaDwellTime(reader, 100);
                           
                            btnConnect.Appearance.BackColor = System.Drawing.Color.Green;
                            // The reader row and its stats row are added together, keeping the two
                            // lists parallel.
                            _readerList.Add(new ReaderDirectConnect(reader));
                            _readerStatsList.Add(new ReaderDirectConnectStats(reader.HostName));
                        }
                    }
                }
            }
        }

        private void btnDisconnect_Click(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            // Disconnect is ignored while inventory runs; the button editor is also disabled then
            // by EnableDisableReaderSettings.
            if(_inventoryRunning)
            {
                return;
            }
            else
            {
                var editor = (ButtonEdit)sender;
                var button = e.Button;
                // The reader is read from the focused row's hidden RFIDReader column.
                var reader = (RFIDReader)gvReader.GetRowCellValue(gvReader.FocusedRowHandle, "RFIDReader");

                if(reader != null)
                {
                    try
                    {
                        // The rows are removed only after Disconnect returns; if it throws, both
                        // rows remain and the error is logged with the host name.
                        reader.Disconnect();
                        _readerList.Remove(r => r.Hostname == reader.HostName);
                        _readerStatsList.Remove(r => r.Hostname == reader.HostName);
                    }
                    catch (Exception ex)
                    {
                        var log = string.Format("TrackIS.Manager:  {0} v metodi {1}; ENDPOINT:{2}", ex.Message, SharedFunctions.GetCurrentMethod(), reader.HostName);
                        SharedFunctions.LogEvent(log, ex, CommonVariables.Instance.ProgramVersion, LogEventLevel.Error);
                    }
                }
            }
        }

        private void btnStartRead_Click(object sender, EventArgs e)
        {
            // Start needs at least one connected reader, because storage setup below reads
            // _readerList[0].
            if(_readerList.Count() == 0)
            {
                XtraMessageBox.Show("Ni povezanih readerjev", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            else
            {
                // Removing the previous handler first keeps exactly one handler from this form on
                // the static event across repeated Starts.
                AnalyseResultEvent -= _analyseResultHandler;
                _analyseResultHandler = (sender1, e1) =>
                {
                    double t = _stopwatch.Elapsed.TotalSeconds;
                    _tagsRead++;

                    // The event can be raised from another thread, so each grid and label update
                    // is marshalled to the UI thread with Invoke.
                    gcReadTags.Invoke((MethodInvoker)(
                    () =>
                    {
                        // Scroll position and focused row are saved before the list is cleared and
                        // restored after the refill, so the view does not jump on every result.
                        var topRowIndex = gvReadTags.TopRowIndex;
                        var focusedRowHandle = gvReadTags.FocusedRowHandle;
                        _tagAnalyseResultList.Clear();
                        // The result list is replaced wholesale with the rows carried by the
                        // event, not merged.
                        e1.Results.ForEach(r => _tagAnalyseResultList.Add(r));
                        gcReadTags.RefreshDataSource();
                        lblUniqueTagCount.Text = "Unique tags: " + _tagDataList.Count.ToString();
                        gvReadTags.TopRowIndex = topRowIndex;
                        gvReadTags.FocusedRowHandle = focusedRowHandle;
                    }));

                    gcStaticTags.Invoke((MethodInvoker)
                    (() =>
                    {
                        var topRowIndex = gvStaticTags.TopRowIndex;
                        var focusedRowHandle = gvStaticTags.FocusedRowHandle;
                        _staticTagList.Clear();
                        // The static-tag list is likewise replaced with the event's StaticList.
                        e1.StaticList.ForEach(s => _staticTagList.Add(s));
                        gcStaticTags.RefreshDataSource();
                        gvStaticTags.TopRowIndex = topRowIndex;
                        gvStaticTags.FocusedRowHandle = focusedRowHandle;
                    }));


                    lblTimeTest.Invoke((MethodInvoker)
                    (() =>
                    {
                        if (t != 0)
                        {
                            var r_s = (long)(_tagsRead / t);
                            lblTimeTest.Text = String.Format("{0} reads/seconds, {1} seconds", r_s, (long)t);
                        }
                    }));

                };
                AnalyseResultEvent += _analyseResultHandler;

                HitCountEvent -= _hitCountHandler;
                // The hit-count handler does nothing; subscribing it follows the same
                // remove-then-add pattern as the analysis handler.
                _hitCountHandler = (x, y) =>
                {
                };
                HitCountEvent += _hitCountHandler;

                // Stopwatch and read counter restart together, so the rate label counts from this
                // Start.
                _stopwatch.Reset();
                _stopwatch.Start();
                _tagsRead = 0;


                // Storage is rebuilt with one entry for read point 0 before inventory begins, so
                // read events find it.
                RFIDReadDataStorageObject.storage.Clear();
                RFIDReadDataStorageObject.storage.Add(_readPoint[0].id, new RFIDReadDataStorage.RFIDData());
                // Null settings fall back to -100 for minimum RSSI and -1 for interval and scope.
                RFIDReadDataStorageObject.storage[_readPoint[0].id].MinAcceptableRSSI = _readPoint[0].min_acceptable_RSSI.HasValue ? (int)_readPoint[0].min_acceptable_RSSI : -100;
                RFIDReadDataStorageObject.storage[_readPoint[0].id].AnalyseIntervalInms = _readPoint[0].analyse_interval_in_ms.HasValue ? (int)_readPoint[0].analyse_interval_in_ms : -1;
                RFIDReadDataStorageObject.storage[_readPoint[0].id].AnalyseTimeScopeInms = _readPoint[0].analyse_time_scope_in_ms.HasValue ? (int)_readPoint[0].analyse_time_scope_in_ms : -1;
                RFIDReadDataStorageObject.storage[_readPoint[0].id].MaximumScopeOfAllReadPoints = _readPoint[0].analyse_time_scope_in_ms.HasValue ? (int)_readPoint[0].analyse_time_scope_in_ms : -1;
                // A continuous read point gets auto-stop 0; otherwise the configured auto-stop
                // value is used as is.
                RFIDReadDataStorageObject.storage[_readPoint[0].id].TriggerAutoStopInms = _readPoint[0].continuous ? 0 : _readPoint[0].trigger_autostop_in_ms;
                RFIDReadDataStorageObject.storage[_readPoint[0].id].Continuous = _readPoint[0].continuous;
                RFIDReadDataStorageObject.storage[_readPoint[0].id].ReadPointId = _readPoint[0].id;
                RFIDReadDataStorageObject.storage[_readPoint[0].id].ReadPointName = _readPoint[0].name;
                RFIDReadDataStorageObject.storage[_readPoint[0].id].Output_on_every_analyse_interval = _readPoint[0].output_on_every_analyse_interval;
                RFIDReadDataStorageObject.storage[_readPoint[0].id].Output_only_best_tag = _readPoint[0].output_only_best_tag;
                RFIDReadDataStorageObject.storage[_readPoint[0].id].Output_on_trigger_stop = _readPoint[0].output_on_trigger_stop;
                // Data collection is triggered here, before any reads arrive, passing the
                // continuous flag and -1.
                RFIDReadDataStorageObject.storage[_readPoint[0].id].TriggerDataCollection(_readPoint[0].continuous, -1);
                RFIDReadDataStorageObject.storage[_readPoint[0].id].ValidatedTagsOnly = _readPoint[0].validated_tags_only;
                // The parent reader and its GPIs always come from the first reader in the list,
                // whether or not it is enabled.
                RFIDReadDataStorageObject.storage[_readPoint[0].id].ParentRFIDReader = _readerList[0].RFIDReader;
                RFIDReadDataStorageObject.storage[_readPoint[0].id].Gpis = _readerList[0].RFIDReader.Config.GPI;
                RFIDReadDataStorageObject.storage[_readPoint[0].id].ExcludeStaticTags = _readPoint[0].exclude_static_tags;
                RFIDReadDataStorageObject.storage[_readPoint[0].id].StaticTagTresholdInms = _readPoint[0].static_tag_treshold_in_ms;

                // Only enabled readers are started; each connected antenna gets the supported
                // power index closest to its configured Powerlevel.
                _readerList.Where(reader => reader.Enabled).ForEach(reader =>
                {
                    try
                    {
                        reader.AntennaList.Where(antenna => antenna.IsConnected).ForEach(antenna =>
                        {
                            var result = RFIDFunctions.setAntenaPowerLevel(reader.RFIDReader, antenna.Id, SharedFunctions.FindClosestPowerIndex(RFIDFunctions.requestTransmitPowerValues(reader.RFIDReader), (ushort)antenna.Powerlevel));
                        });

                        // Perform starts inventory, after which read events reach
                        // Events_ReadNotify.
                        reader.RFIDReader.Actions.Inventory.Perform();
                    }
                    catch (Exception ex)
                    {
                        SharedFunctions.LogEvent("Reader " + reader.Hostname + " ni dosegljiv!", ex, CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);
                        XtraMessageBox.Show("Reader " + reader.Hostname + " ni dosegljiv!", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        // return leaves only this reader's lambda, so the loop goes on to the next
                        // reader and the inventory is still marked running below.
                        return;
                    }
                });
                // The running flag locks reader settings and swaps the Start and Stop buttons.
                _inventoryRunning = true;
                EnableDisableReaderSettings(_inventoryRunning);
            }

           
        }

        private void Event_AnalyseResultReceived(object sender, TagAnalysisEventArgs e)
        {
            int readpointid = ((RFIDReadDataStorage.RFIDData)sender).ReadPointId;
            int antennaid = ((RFIDReadDataStorage.RFIDData)sender).SourceInputTriggerId;
            var x = e != null ? e.Results : null;
        }

        private void btnStopRead_Click(object sender, EventArgs e)
        {
            // Only enabled readers are stopped; the Enabled column is locked during inventory, so
            // this is the same set that Start started.
            _readerList.Where(reader => reader.Enabled).ForEach(reader =>
            {
                try
                {
                    reader.RFIDReader.Actions.Inventory.Stop();
                }
                catch (Exception ex)
                {
                    SharedFunctions.LogEvent("Reader " + reader.Hostname + " ni dosegljiv!", ex, CommonVariables.Instance.ProgramVersion, LogEventLevel.Information);
                    XtraMessageBox.Show("Reader " + reader.Hostname + " ni dosegljiv!", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    // As in Start, return only skips to the next reader; the flag is still cleared
                    // below.
                    return;
                }    
            });
           

            // Stopping the stopwatch freezes elapsed time until the next Start or Clear.
            _stopwatch.Stop();
            var t = _stopwatch.Elapsed.TotalSeconds;
            _inventoryRunning = false;
            EnableDisableReaderSettings(_inventoryRunning);
        }

        private void EnableDisableReaderSettings(bool inventoryRunning)
        {
            if(inventoryRunning)
            {
                btnStartRead.Appearance.BackColor = System.Drawing.Color.Green;
            }
            else
            {
                btnStartRead.Appearance.Reset();
            }

            // Start and Stop are never enabled at the same time.
            btnStartRead.Enabled = !inventoryRunning;
            btnStopRead.Enabled = inventoryRunning;
            // Locking Enabled during inventory keeps the set of readers Stop will stop equal to
            // the set Start started.
            gvReader.Columns["Enabled"].OptionsColumn.AllowEdit = !inventoryRunning;
            gvReader.Columns["Disconnect"].ColumnEdit.Enabled = !inventoryRunning;

            // Only detail views that already exist are found here; views created later get the
            // same setting through gcReader_ViewRegistered.
            for(int rowHandle = 0; rowHandle < gvReader.DataRowCount; rowHandle++)
            {
                if(gvReader.GetDetailView(rowHandle, 0) is GridView detailView)
                {
                    detailView.OptionsBehavior.Editable = !inventoryRunning;
                }
            }
        }

        private void btnClear_Click(object sender, EventArgs e)
        {
            _tagDataList.Clear();
            _tagAnalyseResultList.Clear();
            _staticTagList.Clear();
            _stopwatch.Reset();
            // The stopwatch restarts only if inventory is running, so after Clear the rate is
            // counted from the moment of clearing.
            if(_inventoryRunning) _stopwatch.Start();
            _tagsRead = 0;

            lblTimeTest.Text = String.Format("{0} reads/seconds, {1} seconds", 0, 0);
            lblUniqueTagCount.Text = "Unique tags: " + _tagDataList.Count().ToString();

            // Each stats row is cleared in place, then the grid is refreshed to show it.
            _readerStatsList.ForEach(rs => rs.Clear());
            gvReaderStats.RefreshData();
        }

        private void DirectConnectToReaderForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Unsubscribing matters because the events are static: otherwise they would keep this
            // form reachable and its handler would keep invoking on its controls.
            AnalyseResultEvent -= _analyseResultHandler;
            HitCountEvent -= _hitCountHandler;
            _readerList.ForEach(reader =>
            {
                // Every reader in the list is disconnected, enabled or not.
                reader.RFIDReader.Disconnect();
            });
        }

        private void gcReader_ViewRegistered(object sender, DevExpress.XtraGrid.ViewOperationEventArgs e)
        {
            // Fires when a reader row's antenna detail view is created; Id and IsConnected are
            // made read-only there.
            var antennaView = e.View as GridView;
            antennaView.Columns["Id"].OptionsColumn.AllowEdit = false;
            antennaView.Columns["IsConnected"].OptionsColumn.AllowEdit = false;
            // A text editor replaces the default check box so the bool can be shown as Yes or No
            // by gvAntenna_CustomColumnDisplayText.
            antennaView.Columns["IsConnected"].ColumnEdit = new RepositoryItemTextEdit();
            antennaView.CustomColumnDisplayText += gvAntenna_CustomColumnDisplayText;
            // Applies the current inventory lock state to the newly created view.
            EnableDisableReaderSettings(_inventoryRunning);
        }

        private void gvAntenna_CustomColumnDisplayText(object sender, DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventArgs e)
        {
            if(e.Column.FieldName == "IsConnected")
            {
                // Negative ListSourceRowIndex values do not point to a data row, so they are left
                // with the default text.
                if (e.ListSourceRowIndex >= 0)
                {
                    var value = (bool)e.Value;
                    if (value == true) e.DisplayText = "Yes";
                    else e.DisplayText = "No";
                }
                
            }
        }

        internal static List<string> GetValidTagsNames(List<string> staticTags)
        {
            var result = new List<string>();

            // Each tag becomes its name from validTAGS if present, otherwise "Invalid:" followed
            // by the tag.
            foreach(string s in staticTags)
            {
                if (validTAGS != null && validTAGS.ContainsKey(s)) result.Add(validTAGS[s]);
                else result.Add("Invalid:" + s);
            }

            // Ordering by the bool puts false (names without "Invalid") first, then sorts
            // alphabetically; for tags T1 to Beta, T2 unknown and T3 to Alpha the result is Alpha,
            // Beta, Invalid:T2. A valid name that itself contains "Invalid" sorts with the invalid
            // entries.
            return result.OrderBy(i => i.Contains("Invalid")).ThenBy(i => i).ToList();
        }

    }

        
}
