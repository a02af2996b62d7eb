/*
 * Shows aggregator activity in one window: a rolling log, the tags found at one chosen read point,
 * a hit chart of those tags, static tags, and a grid of reader connection and GPI states. Other
 * threads push data in through the public and internal methods. Each method moves its work to the
 * UI thread through the captured SynchronizationContext, Invoke or BeginInvoke before it touches
 * controls or the BindingLists bound to the grids. The read point picked in lueReadPoint is the
 * key used to look up statistics. Reader rows are keyed by hostName, and GPI flags survive full
 * state updates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Windows.Forms;
using DevExpress.Charts.Native;
using DevExpress.Data;
using DevExpress.Data.Extensions;
using DevExpress.Utils;
using DevExpress.XtraCharts;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using Symbol.RFID3;
using TrackIS.DataModel;
using TrackIS.Manager.Domain;
using TrackIS.SharedMethods;
using TrackIS.SharedMethods.Domain.Siemens;

namespace TrackIS.Manager.SubForms;

public class AggregatorActivityControlPanel : Form
{
    /// <summary>
    /// UI-thread context captured at construction; the log methods post to it and return without
    /// waiting.
    /// </summary>
    private readonly SynchronizationContext _context;

    private HttpClient httpClient = new();

    /// <summary>
    /// One row per reader hostName; it is bound to gcReaderState, so it is changed only on the UI
    /// thread.
    /// </summary>
    private BindingList<ReaderState> _readerStateList;

    private BindingList<TAGAnalyseResult> _readTagsList;

    private BindingList<String> _readStaticTagList;

    public AggregatorActivityControlPanel()
    {
        InitializeComponent();

        // Must run on the UI thread, otherwise the captured context cannot marshal the later Post
        // calls.
        _context = SynchronizationContext.Current;

        _readerStateList = new BindingList<ReaderState>();

        _readTagsList = new BindingList<TAGAnalyseResult>();

        _readStaticTagList = new BindingList<String>();

        // BindingList sources let the Add, Clear and indexer writes below appear in the grids
        // without rebinding.
        gcReaderState.DataSource = _readerStateList;

        gcReadTags.DataSource = _readTagsList;

        gcStaticTags.DataSource = _readStaticTagList;

        // Loads the read points and selects the first one, so UpdateStatistics has a key to look
        // up.
        FillLueReadPoints();
    }

    public void ClearAggregatorMessages()
    {
        _context.Post(status => rtbAggregatorMessages.Clear(), null);
    }

    public void AppendAggregatorMessage(string message)
    {
        _context.Post(status =>
        {
            if (rtbAggregatorMessages.Lines.Length > 500)
            {
                rtbAggregatorMessages.Select(0, rtbAggregatorMessages.GetFirstCharIndexFromLine(rtbAggregatorMessages.Lines.Length - 100));
                rtbAggregatorMessages.SelectedText = "";
            }

            // Each entry is prefixed with local time and four spaces.
            rtbAggregatorMessages.AppendText(DateTime.Now.ToString() + "    " + message + Environment.NewLine);
            rtbAggregatorMessages.ScrollToCaret();
        }, null);
    }

    /// <summary>
    /// When the dictionary or the selection is null, statistic keeps the fresh instance above. When
    /// the lookup fails, TryGetValue sets it to null, and the chart block below is skipped.
    /// </summary>
    internal void UpdateStatistics(Dictionary<int, HitStatistics> hitStatistics)
    {
        var statistic = new HitStatistics();

        if (hitStatistics is not null && lueReadPoint.EditValue is not null &&
            hitStatistics.TryGetValue((int)lueReadPoint.EditValue, out statistic))
        {
            // Invoke is synchronous, so the bound lists are rebuilt on the UI thread before this
            // method goes on to the chart.
            gcReadTags.Invoke(new Action(() =>
            {
                if (statistic.ResultOfAnalysis is not null)
                {
                    _readTagsList.Clear();

                    // The grid content is replaced wholesale, in ascending EPC order.
                    statistic.ResultOfAnalysis.OrderBy(t => t.TagEPC).ToList().ForEach(t => _readTagsList.Add(t));

                    lblTagCount.Text = "Valid tags: " + statistic.ResultOfAnalysis?.Count() + " (Analysis timestamp: " + DateTime.Now.ToString() + ")";
                }

                if (statistic.StaticTags is not null)
                {
                    _readStaticTagList.Clear();

                    // Static tags are sorted with the default string comparer before they are
                    // re-added.
                    statistic.StaticTags.OrderBy(st => st).ToList().ForEach(st => _readStaticTagList.Add(st));

                    lblStaticTags.Text = "Static tags: " + statistic.StaticTags.Count() + " (Analysis timestamp: " + DateTime.Now.ToString() + ")";
                }
            }));
        }

        if (statistic is not null && statistic.TimelineData is not null)
        {
            // Rebuilds the chart with one line series per TimelineData key. Each timestamp becomes
            // a qualitative X argument, and every point gets the same Y, the entry's Count. Three
            // timestamps with Count 3 give three points at height 3.
            chartControlHitStatistics.Invoke(new Action(() =>
            {
            //Update chart
            chartControlHitStatistics.Series.Clear();

            foreach (var timelineData in statistic.TimelineData)
            {
                var lineSeriesView = new LineSeriesView();

                lineSeriesView.LineMarkerOptions.Size = 10;

                lineSeriesView.LineStyle.Thickness = 3;

                var series = new Series(timelineData.Key, ViewType.Line)
                {
                    ArgumentScaleType = ScaleType.Qualitative,
                    View = lineSeriesView
                };

                foreach (var timestamp in timelineData.Value.Timestamps)
                {
                    series.Points.Add(new SeriesPoint(timestamp, timelineData.Value.Count));
                }

                chartControlHitStatistics.Series.Add(series);
            }

            // Reports the number of series, which equals the number of TimelineData entries; it
            // runs inside Invoke, so the label is set directly.
            UpdateLabelControlTextBox(labelControlChart, "TAG #: " + chartControlHitStatistics.Series.Count().ToString());
            }));
        }
    }

    /// <summary>
    /// Sets label text from any thread; off the UI thread it uses BeginInvoke and does not wait for
    /// the update.
    /// </summary>
    public void UpdateLabelControlTextBox(LabelControl labelControl, string text)
    {
        //obrni izvajanje v glavno vrsto, če smo na stranski niti Thread
        if (labelControl.InvokeRequired)
        {
            labelControl.BeginInvoke((MethodInvoker)delegate ()
            {
                labelControl.Text = text;
            });
        }
        else
        {
            labelControl.Text = text;
        }
    }

    /// <summary>
    /// Hit-tests the mouse position on the chart and builds a tooltip only when the cursor is over
    /// a series point.
    /// </summary>
    void toolTipController_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
    {
        lock (e)
        {
            ChartControl control = e.SelectedControl as ChartControl;

            if (control != null)
            {
                ChartHitInfo hitInfo = control.CalcHitInfo(e.ControlMousePosition, true);

                if (hitInfo != null)
                {
                    if (hitInfo.InSeries && hitInfo.SeriesPoint != null)
                    {
                        // Values[0] is the Count that UpdateStatistics gave each SeriesPoint.
                        var text = string.Format("TAG: {0} hits: {1}",
                                                   hitInfo.HitObject, hitInfo.SeriesPoint.Values[0]);

                        e.Info = new ToolTipControlInfo
                        {
                            Object = hitInfo.SeriesPoint,
                            Text = text
                        };
                    }

                }
            }
        }
    }

    /// <summary>
    /// A null state is ignored; otherwise the list update runs synchronously on the UI thread.
    /// </summary>
    internal void UpdateReaderStates(ReaderState readerState)
    {
        if (readerState is not null)
        {
            if (gcReaderState.InvokeRequired)
            {
                gcReaderState.Invoke(new Action(() => UpdateReaderStateList(readerState)));
            }
            else
            {
                UpdateReaderStateList(readerState);
            }
        }
    }

    private void UpdateReaderStateList(ReaderState readerState)
    {
        // Finds the existing row by hostName; -1 means the reader has not been seen yet.
        var readerStateId = _readerStateList.FindIndex(x => x.hostName == readerState.hostName);

        if (readerStateId == -1)
        {
            _readerStateList.Add(readerState);
        }
        else
        {
            // GPI flags are set only by UpdateGPIReaderStatesList, so they are copied from the old
            // row first. Without this, every state update would overwrite them with the incoming
            // object's values.
            readerState.GPI1 = _readerStateList[readerStateId].GPI1;

            readerState.GPI2 = _readerStateList[readerStateId].GPI2;

            readerState.GPI3 = _readerStateList[readerStateId].GPI3;

            readerState.GPI4 = _readerStateList[readerStateId].GPI4;

            // Replacing through the indexer makes the BindingList report the changed row to the
            // grid.
            _readerStateList[readerStateId] = readerState;
        }

        // Set the column 'disconnectTime' format to general
        if (gvReaderState.DataSource is not null && gvReaderState.DataRowCount > 0)
        {
            // "g" shows disconnectTime as a short date and time; it is applied only once the view
            // has rows.
            gvReaderState.Columns["disconnectTime"].DisplayFormat.FormatString = "g";
        }
    }

    /// <summary>
    /// Queries read points whose reader is enabled and projects them to id and name pairs for the
    /// lookup editor. The connection string is set before the query runs.
    /// </summary>
    internal void FillLueReadPoints()
    {
        using (var ctx = new TrackIS_Entities())
        {
            ctx.Database.Connection.ConnectionString = CommonVariables.Instance.ConnectionString;

            var readpoints = (from rp in ctx.read_point
                              join r in ctx.reader on rp.id_reader equals r.id
                              where r.enabled == true
                              select new
                              {
                                  id = rp.id,
                                  name = rp.name
                              }).ToList();

            //Check if called from other thread (lueReadPoint.EditValueChanged)
            if (lueReadPoint.InvokeRequired)
            {
                //In order to modify control component properties from another thread without getting
                //cross threading exception encapsulate everything in Invoke method with Action delegate
                lueReadPoint.Invoke(new Action(() =>
                {
                    lueReadPoint.Properties.DisplayMember = "name";
                    lueReadPoint.Properties.ValueMember = "id";
                    lueReadPoint.Properties.DataSource = readpoints;
                    // With no enabled read points, EditValue is left unchanged.
                    if (readpoints.Count > 0)
                    {
                        lueReadPoint.EditValue = readpoints[0].id;
                    }
                }));
            }
            else
            {
                lueReadPoint.Properties.DisplayMember = "name";
                lueReadPoint.Properties.ValueMember = "id";
                lueReadPoint.Properties.DataSource = readpoints;
                if (readpoints.Count > 0)
                {
                    lueReadPoint.EditValue = readpoints[0].id;
                }
            }
        }
        
    }

    /// <summary>
    /// A null selection makes UpdateStatistics skip the lookup and leave the tag grids unchanged.
    /// </summary>
    internal void ResetLueReadPoints()
    {
        //Check if called from other thread (lueReadPoint.EditValueChanged)
        if (lueReadPoint.InvokeRequired)
        {
            //In order to modify control component properties from another thread without getting
            //cross threading exception encapsulate everything in Invoke method with Action delegate
            lueReadPoint.Invoke(new Action(() =>
            {
                lueReadPoint.EditValue = null;
            }));
        }
        else
        {
            lueReadPoint.EditValue = null;
        }
    }

    /// <summary>
    /// Null arguments or an empty port list are ignored.
    /// </summary>
    internal void UpdateGPIReaderStates(string readerIP, List<GPIPortState> portStates)
    {
        if (readerIP is not null && portStates is not null && portStates.Count > 0)
        {
            if (gcReaderState.InvokeRequired)
            {
                gcReaderState.Invoke(new Action(() => UpdateGPIReaderStatesList(readerIP, portStates)));
            }
            else
            {
                UpdateGPIReaderStatesList(readerIP, portStates);
            }
        }
    }

    private void UpdateGPIReaderStatesList(string readerIP, List<GPIPortState> portStates)
    {
        // The IP string is compared against hostName, so GPI updates land only on rows whose
        // hostName holds that same text.
        var readerStateId = _readerStateList.FindIndex(x => x.hostName == readerIP);

        // States for readers with no row yet are dropped, not stored for later.
        if (readerStateId != -1)
        {
            if (gvReaderState.DataSource is not null && gvReaderState.DataRowCount > 0)
            {
                // A flag is true only when the port with that id is reported LOW. A missing port
                // gives null, which is not LOW, so the flag is false.
                _readerStateList[readerStateId].GPI1 = portStates.Where(port => port.PortId == 1).FirstOrDefault()?.PortState == GPIs.GPI_PORT_STATE.GPI_PORT_STATE_LOW;

                _readerStateList[readerStateId].GPI2 = portStates.Where(port => port.PortId == 2).FirstOrDefault()?.PortState == GPIs.GPI_PORT_STATE.GPI_PORT_STATE_LOW;

                _readerStateList[readerStateId].GPI3 = portStates.Where(port => port.PortId == 3).FirstOrDefault()?.PortState == GPIs.GPI_PORT_STATE.GPI_PORT_STATE_LOW;

                _readerStateList[readerStateId].GPI4 = portStates.Where(port => port.PortId == 4).FirstOrDefault()?.PortState == GPIs.GPI_PORT_STATE.GPI_PORT_STATE_LOW;

                // Changing properties on an existing item is followed by an explicit refresh so
                // the grid repaints them.
                gcReaderState.RefreshDataSource();
            }
        }
    }

    private void lueReadPoint_EditValueChanged(object sender, EventArgs e)
    {
        chartControlHitStatistics.Series.Clear();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Lays out a 3x3 table. The log fills column 0 in all rows; the read point picker and tag grid
    /// take row 0, and the chart row 1, both across columns 1 and 2. Static tags sit at row 2
    /// column 1, and readers at row 2 column 2. The chart's tooltip controller calls
    /// toolTipController_GetActiveObjectInfo and shows tooltips for series, not points.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        DevExpress.XtraCharts.XYDiagram xyDiagram1 = new DevExpress.XtraCharts.XYDiagram();
        DevExpress.XtraCharts.Series series1 = new DevExpress.XtraCharts.Series();
        DevExpress.XtraCharts.StackedLineSeriesView stackedLineSeriesView1 = new DevExpress.XtraCharts.StackedLineSeriesView();
        this.toolTipControllerChart = new DevExpress.Utils.ToolTipController(this.components);
        this.tablePanelAllViews = new DevExpress.Utils.Layout.TablePanel();
        this.panelControlLog = new DevExpress.XtraEditors.PanelControl();
        this.rtbAggregatorMessages = new System.Windows.Forms.RichTextBox();
        this.panelControlHitInfo = new DevExpress.XtraEditors.PanelControl();
        this.gcReadTags = new DevExpress.XtraGrid.GridControl();
        this.gvReadTags = new DevExpress.XtraGrid.Views.Grid.GridView();
        this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
        this.lblTagCount = new DevExpress.XtraEditors.LabelControl();
        this.lueReadPoint = new DevExpress.XtraEditors.LookUpEdit();
        this.panelControlHitChart = new DevExpress.XtraEditors.PanelControl();
        this.chartControlHitStatistics = new DevExpress.XtraCharts.ChartControl();
        this.labelControlChart = new DevExpress.XtraEditors.LabelControl();
        this.panelControlReaders = new DevExpress.XtraEditors.PanelControl();
        this.gcReaderState = new DevExpress.XtraGrid.GridControl();
        this.gvReaderState = new DevExpress.XtraGrid.Views.Grid.GridView();
        this.panelControl3 = new DevExpress.XtraEditors.PanelControl();
        this.lblReaderState = new DevExpress.XtraEditors.LabelControl();
        this.panelControlStaticTags = new DevExpress.XtraEditors.PanelControl();
        this.gcStaticTags = new DevExpress.XtraGrid.GridControl();
        this.gvStaticTags = new DevExpress.XtraGrid.Views.Grid.GridView();
        this.lblStaticTags = new DevExpress.XtraEditors.LabelControl();
        ((System.ComponentModel.ISupportInitialize)(this.tablePanelAllViews)).BeginInit();
        this.tablePanelAllViews.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.panelControlLog)).BeginInit();
        this.panelControlLog.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.panelControlHitInfo)).BeginInit();
        this.panelControlHitInfo.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.gcReadTags)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.gvReadTags)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
        this.panelControl1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.lueReadPoint.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.panelControlHitChart)).BeginInit();
        this.panelControlHitChart.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.chartControlHitStatistics)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(xyDiagram1)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(series1)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(stackedLineSeriesView1)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.panelControlReaders)).BeginInit();
        this.panelControlReaders.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.gcReaderState)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.gvReaderState)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.panelControl3)).BeginInit();
        this.panelControl3.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.panelControlStaticTags)).BeginInit();
        this.panelControlStaticTags.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.gcStaticTags)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.gvStaticTags)).BeginInit();
        this.SuspendLayout();
        // 
        // toolTipControllerChart
        // 
        this.toolTipControllerChart.InitialDelay = 1;
        this.toolTipControllerChart.ShowBeak = true;
        this.toolTipControllerChart.ToolTipType = DevExpress.Utils.ToolTipType.Flyout;
        this.toolTipControllerChart.GetActiveObjectInfo += new DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventHandler(this.toolTipController_GetActiveObjectInfo);
        // 
        // tablePanelAllViews
        // 
        this.tablePanelAllViews.Columns.AddRange(new DevExpress.Utils.Layout.TablePanelColumn[] {
        new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 33F),
        new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 33F),
        new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 33F)});
        this.tablePanelAllViews.Controls.Add(this.panelControlLog);
        this.tablePanelAllViews.Controls.Add(this.panelControlHitInfo);
        this.tablePanelAllViews.Controls.Add(this.panelControlHitChart);
        this.tablePanelAllViews.Controls.Add(this.panelControlReaders);
        this.tablePanelAllViews.Controls.Add(this.panelControlStaticTags);
        this.tablePanelAllViews.Dock = System.Windows.Forms.DockStyle.Fill;
        this.tablePanelAllViews.Location = new System.Drawing.Point(0, 0);
        this.tablePanelAllViews.Name = "tablePanelAllViews";
        this.tablePanelAllViews.Rows.AddRange(new DevExpress.Utils.Layout.TablePanelRow[] {
        new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 33F),
        new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 33F),
        new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 33F)});
        this.tablePanelAllViews.Size = new System.Drawing.Size(1452, 793);
        this.tablePanelAllViews.TabIndex = 1;
        // 
        // panelControlLog
        // 
        this.tablePanelAllViews.SetColumn(this.panelControlLog, 0);
        this.panelControlLog.Controls.Add(this.rtbAggregatorMessages);
        this.panelControlLog.Dock = System.Windows.Forms.DockStyle.Fill;
        this.panelControlLog.Location = new System.Drawing.Point(3, 3);
        this.panelControlLog.Name = "panelControlLog";
        this.tablePanelAllViews.SetRow(this.panelControlLog, 0);
        this.tablePanelAllViews.SetRowSpan(this.panelControlLog, 3);
        this.panelControlLog.Size = new System.Drawing.Size(478, 787);
        this.panelControlLog.TabIndex = 14;
        // 
        // rtbAggregatorMessages
        // 
        this.rtbAggregatorMessages.Dock = System.Windows.Forms.DockStyle.Fill;
        this.rtbAggregatorMessages.Location = new System.Drawing.Point(2, 2);
        this.rtbAggregatorMessages.Name = "rtbAggregatorMessages";
        this.rtbAggregatorMessages.Size = new System.Drawing.Size(474, 783);
        this.rtbAggregatorMessages.TabIndex = 1;
        this.rtbAggregatorMessages.Text = "";
        // 
        // panelControlHitInfo
        // 
        this.tablePanelAllViews.SetColumn(this.panelControlHitInfo, 1);
        this.tablePanelAllViews.SetColumnSpan(this.panelControlHitInfo, 2);
        this.panelControlHitInfo.Controls.Add(this.gcReadTags);
        this.panelControlHitInfo.Controls.Add(this.panelControl1);
        this.panelControlHitInfo.Dock = System.Windows.Forms.DockStyle.Fill;
        this.panelControlHitInfo.Location = new System.Drawing.Point(487, 3);
        this.panelControlHitInfo.Name = "panelControlHitInfo";
        this.tablePanelAllViews.SetRow(this.panelControlHitInfo, 0);
        this.panelControlHitInfo.Size = new System.Drawing.Size(962, 258);
        this.panelControlHitInfo.TabIndex = 13;
        // 
        // gcReadTags
        // 
        this.gcReadTags.Dock = System.Windows.Forms.DockStyle.Fill;
        this.gcReadTags.Location = new System.Drawing.Point(2, 32);
        this.gcReadTags.MainView = this.gvReadTags;
        this.gcReadTags.Name = "gcReadTags";
        this.gcReadTags.Size = new System.Drawing.Size(958, 224);
        this.gcReadTags.TabIndex = 3;
        this.gcReadTags.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
        this.gvReadTags});
        // 
        // gvReadTags
        // 
        this.gvReadTags.GridControl = this.gcReadTags;
        this.gvReadTags.Name = "gvReadTags";
        this.gvReadTags.OptionsBehavior.Editable = false;
        this.gvReadTags.OptionsSelection.MultiSelect = true;
        this.gvReadTags.OptionsSelection.MultiSelectMode = DevExpress.XtraGrid.Views.Grid.GridMultiSelectMode.CellSelect;
        this.gvReadTags.OptionsView.ShowGroupPanel = false;
        // 
        // panelControl1
        // 
        this.panelControl1.Controls.Add(this.lblTagCount);
        this.panelControl1.Controls.Add(this.lueReadPoint);
        this.panelControl1.Dock = System.Windows.Forms.DockStyle.Top;
        this.panelControl1.Location = new System.Drawing.Point(2, 2);
        this.panelControl1.Name = "panelControl1";
        this.panelControl1.Size = new System.Drawing.Size(958, 30);
        this.panelControl1.TabIndex = 4;
        // 
        // lblTagCount
        // 
        this.lblTagCount.Location = new System.Drawing.Point(130, 10);
        this.lblTagCount.Name = "lblTagCount";
        this.lblTagCount.Size = new System.Drawing.Size(55, 13);
        this.lblTagCount.TabIndex = 1;
        this.lblTagCount.Text = "Valid Tags: ";
        // 
        // lueReadPoint
        // 
        this.lueReadPoint.Location = new System.Drawing.Point(5, 5);
        this.lueReadPoint.Name = "lueReadPoint";
        this.lueReadPoint.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
        new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
        this.lueReadPoint.Size = new System.Drawing.Size(118, 20);
        this.lueReadPoint.TabIndex = 0;
        // 
        // panelControlHitChart
        // 
        this.tablePanelAllViews.SetColumn(this.panelControlHitChart, 1);
        this.tablePanelAllViews.SetColumnSpan(this.panelControlHitChart, 2);
        this.panelControlHitChart.Controls.Add(this.chartControlHitStatistics);
        this.panelControlHitChart.Controls.Add(this.labelControlChart);
        this.panelControlHitChart.Dock = System.Windows.Forms.DockStyle.Fill;
        this.panelControlHitChart.Location = new System.Drawing.Point(487, 267);
        this.panelControlHitChart.Name = "panelControlHitChart";
        this.tablePanelAllViews.SetRow(this.panelControlHitChart, 1);
        this.panelControlHitChart.Size = new System.Drawing.Size(962, 258);
        this.panelControlHitChart.TabIndex = 12;
        // 
        // chartControlHitStatistics
        // 
        this.chartControlHitStatistics.CrosshairOptions.ContentShowMode = DevExpress.XtraCharts.CrosshairContentShowMode.Default;
        xyDiagram1.AxisX.VisibleInPanesSerializable = "-1";
        xyDiagram1.AxisY.VisibleInPanesSerializable = "-1";
        this.chartControlHitStatistics.Diagram = xyDiagram1;
        this.chartControlHitStatistics.Dock = System.Windows.Forms.DockStyle.Fill;
        this.chartControlHitStatistics.Legend.Visibility = DevExpress.Utils.DefaultBoolean.False;
        this.chartControlHitStatistics.Location = new System.Drawing.Point(2, 15);
        this.chartControlHitStatistics.Name = "chartControlHitStatistics";
        series1.Name = "Series 1";
        series1.View = stackedLineSeriesView1;
        this.chartControlHitStatistics.SeriesSerializable = new DevExpress.XtraCharts.Series[] {
        series1};
        this.chartControlHitStatistics.SeriesTemplate.CrosshairEnabled = DevExpress.Utils.DefaultBoolean.False;
        this.chartControlHitStatistics.SeriesTemplate.CrosshairHighlightPoints = DevExpress.Utils.DefaultBoolean.True;
        this.chartControlHitStatistics.SeriesTemplate.ShowInLegend = false;
        this.chartControlHitStatistics.Size = new System.Drawing.Size(958, 241);
        this.chartControlHitStatistics.TabIndex = 4;
        this.chartControlHitStatistics.ToolTipController = this.toolTipControllerChart;
        this.chartControlHitStatistics.ToolTipEnabled = DevExpress.Utils.DefaultBoolean.True;
        this.chartControlHitStatistics.ToolTipOptions.ShowForPoints = false;
        this.chartControlHitStatistics.ToolTipOptions.ShowForSeries = true;
        // 
        // labelControlChart
        // 
        this.labelControlChart.Dock = System.Windows.Forms.DockStyle.Top;
        this.labelControlChart.Location = new System.Drawing.Point(2, 2);
        this.labelControlChart.Name = "labelControlChart";
        this.labelControlChart.Size = new System.Drawing.Size(42, 13);
        this.labelControlChart.TabIndex = 5;
        this.labelControlChart.Text = "Tag #: 0";
        // 
        // panelControlReaders
        // 
        this.tablePanelAllViews.SetColumn(this.panelControlReaders, 2);
        this.panelControlReaders.Controls.Add(this.gcReaderState);
        this.panelControlReaders.Controls.Add(this.panelControl3);
        this.panelControlReaders.Dock = System.Windows.Forms.DockStyle.Fill;
        this.panelControlReaders.Location = new System.Drawing.Point(971, 531);
        this.panelControlReaders.Name = "panelControlReaders";
        this.tablePanelAllViews.SetRow(this.panelControlReaders, 2);
        this.panelControlReaders.Size = new System.Drawing.Size(478, 259);
        this.panelControlReaders.TabIndex = 11;
        // 
        // gcReaderState
        // 
        this.gcReaderState.Dock = System.Windows.Forms.DockStyle.Fill;
        this.gcReaderState.Location = new System.Drawing.Point(2, 32);
        this.gcReaderState.MainView = this.gvReaderState;
        this.gcReaderState.Name = "gcReaderState";
        this.gcReaderState.Size = new System.Drawing.Size(474, 225);
        this.gcReaderState.TabIndex = 7;
        this.gcReaderState.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
        this.gvReaderState});
        // 
        // gvReaderState
        // 
        this.gvReaderState.GridControl = this.gcReaderState;
        this.gvReaderState.Name = "gvReaderState";
        this.gvReaderState.OptionsBehavior.Editable = false;
        this.gvReaderState.OptionsSelection.MultiSelect = true;
        this.gvReaderState.OptionsSelection.MultiSelectMode = DevExpress.XtraGrid.Views.Grid.GridMultiSelectMode.CellSelect;
        this.gvReaderState.OptionsView.ShowGroupPanel = false;
        // 
        // panelControl3
        // 
        this.panelControl3.Controls.Add(this.lblReaderState);
        this.panelControl3.Dock = System.Windows.Forms.DockStyle.Top;
        this.panelControl3.Location = new System.Drawing.Point(2, 2);
        this.panelControl3.Name = "panelControl3";
        this.panelControl3.Size = new System.Drawing.Size(474, 30);
        this.panelControl3.TabIndex = 8;
        // 
        // lblReaderState
        // 
        this.lblReaderState.Location = new System.Drawing.Point(5, 10);
        this.lblReaderState.Name = "lblReaderState";
        this.lblReaderState.Size = new System.Drawing.Size(36, 13);
        this.lblReaderState.TabIndex = 2;
        this.lblReaderState.Text = "Čitalniki";
        // 
        // panelControlStaticTags
        // 
        this.tablePanelAllViews.SetColumn(this.panelControlStaticTags, 1);
        this.panelControlStaticTags.Controls.Add(this.gcStaticTags);
        this.panelControlStaticTags.Controls.Add(this.lblStaticTags);
        this.panelControlStaticTags.Dock = System.Windows.Forms.DockStyle.Fill;
        this.panelControlStaticTags.Location = new System.Drawing.Point(487, 531);
        this.panelControlStaticTags.Name = "panelControlStaticTags";
        this.tablePanelAllViews.SetRow(this.panelControlStaticTags, 2);
        this.panelControlStaticTags.Size = new System.Drawing.Size(478, 259);
        this.panelControlStaticTags.TabIndex = 10;
        // 
        // gcStaticTags
        // 
        this.gcStaticTags.Dock = System.Windows.Forms.DockStyle.Fill;
        this.gcStaticTags.Location = new System.Drawing.Point(2, 15);
        this.gcStaticTags.MainView = this.gvStaticTags;
        this.gcStaticTags.Name = "gcStaticTags";
        this.gcStaticTags.Size = new System.Drawing.Size(474, 242);
        this.gcStaticTags.TabIndex = 11;
        this.gcStaticTags.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
        this.gvStaticTags});
        // 
        // gvStaticTags
        // 
        this.gvStaticTags.GridControl = this.gcStaticTags;
        this.gvStaticTags.Name = "gvStaticTags";
        this.gvStaticTags.OptionsBehavior.Editable = false;
        this.gvStaticTags.OptionsSelection.MultiSelect = true;
        this.gvStaticTags.OptionsSelection.MultiSelectMode = DevExpress.XtraGrid.Views.Grid.GridMultiSelectMode.CellSelect;
        this.gvStaticTags.OptionsView.ShowGroupPanel = false;
        // 
        // lblStaticTags
        // 
        this.lblStaticTags.Dock = System.Windows.Forms.DockStyle.Top;
        this.lblStaticTags.Location = new System.Drawing.Point(2, 2);
        this.lblStaticTags.Name = "lblStaticTags";
        this.lblStaticTags.Size = new System.Drawing.Size(55, 13);
        this.lblStaticTags.TabIndex = 10;
        this.lblStaticTags.Text = "Static tags:";
        // 
        // AggregatorActivityControlPanel
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(1452, 793);
        this.Controls.Add(this.tablePanelAllViews);
        this.Name = "AggregatorActivityControlPanel";
        this.Text = "Aggregator activity";
        ((System.ComponentModel.ISupportInitialize)(this.tablePanelAllViews)).EndInit();
        this.tablePanelAllViews.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.panelControlLog)).EndInit();
        this.panelControlLog.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.panelControlHitInfo)).EndInit();
        this.panelControlHitInfo.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.gcReadTags)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.gvReadTags)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
        this.panelControl1.ResumeLayout(false);
        this.panelControl1.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.lueReadPoint.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.panelControlHitChart)).EndInit();
        this.panelControlHitChart.ResumeLayout(false);
        this.panelControlHitChart.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(xyDiagram1)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(stackedLineSeriesView1)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(series1)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.chartControlHitStatistics)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.panelControlReaders)).EndInit();
        this.panelControlReaders.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.gcReaderState)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.gvReaderState)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.panelControl3)).EndInit();
        this.panelControl3.ResumeLayout(false);
        this.panelControl3.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.panelControlStaticTags)).EndInit();
        this.panelControlStaticTags.ResumeLayout(false);
        this.panelControlStaticTags.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.gcStaticTags)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.gvStaticTags)).EndInit();
        this.ResumeLayout(false);
    }

    /// <summary>
    /// Holds the designer components that Dispose releases.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    private DevExpress.Utils.ToolTipController toolTipControllerChart;
    private DevExpress.Utils.Layout.TablePanel tablePanelAllViews;
    private System.Windows.Forms.RichTextBox rtbAggregatorMessages;
    private DevExpress.XtraCharts.ChartControl chartControlHitStatistics;
    private DevExpress.XtraEditors.LabelControl labelControlChart;
    private DevExpress.XtraEditors.PanelControl panelControlReaders;
    private DevExpress.XtraEditors.PanelControl panelControl3;
    private DevExpress.XtraEditors.LabelControl lblReaderState;
    private DevExpress.XtraGrid.GridControl gcReaderState;
    private DevExpress.XtraGrid.Views.Grid.GridView gvReaderState;
    private DevExpress.XtraEditors.PanelControl panelControlStaticTags;
    private DevExpress.XtraGrid.GridControl gcStaticTags;
    private DevExpress.XtraGrid.Views.Grid.GridView gvStaticTags;
    private DevExpress.XtraEditors.LabelControl lblStaticTags;
    private DevExpress.XtraEditors.PanelControl panelControlLog;
    private DevExpress.XtraEditors.PanelControl panelControlHitInfo;
    private DevExpress.XtraGrid.GridControl gcReadTags;
    private DevExpress.XtraGrid.Views.Grid.GridView gvReadTags;
    private DevExpress.XtraEditors.PanelControl panelControl1;
    private DevExpress.XtraEditors.LabelControl lblTagCount;
    /// <summary>
    /// Its EditValue is the read point id used as the dictionary key in UpdateStatistics.
    /// </summary>
    private DevExpress.XtraEditors.LookUpEdit lueReadPoint;
    private DevExpress.XtraEditors.PanelControl panelControlHitChart;
}
