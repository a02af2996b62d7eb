/*
 * Runs reader diagnostics from a child window of MainForm. START and STOP send GET requests to the
 * service's StartDiagnostics and StopDiagnostics actions and read back a boolean. Reader states
 * posted to the Web API come in through UpdateReaderStates and fill a grid with one row per host.
 * The _diagnosticsRunning flag, set from the service's answer, decides which button is enabled and
 * whether closing the window first sends a stop request. The grid is bound to a BindingList, so
 * each add or replace appears without an explicit refresh.
 */
using System;
using System.ComponentModel;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.Data.Extensions;
using TrackIS.SharedMethods;

namespace TrackIS.Manager.SubForms
{
    /// <summary>
    /// Reader diagnostics: asks the service to ping the enabled readers (StartDiagnostics); the
    /// service posts each reader's state every 5 s to DiagnosticsSetReaderState, which lands in
    /// <see cref="UpdateReaderStates"/>. Closing the window stops the diagnostics.
    /// </summary>
    public class DiagnosticWindow : Form
    {
        /// <summary>
        /// Bound to the grid in the constructor, so it may only change on the UI thread, which
        /// UpdateReaderStates makes sure of.
        /// </summary>
        private readonly BindingList<ReaderState> _readerStateList = new BindingList<ReaderState>();
        private readonly HttpClient httpClient = new HttpClient();
        /// <summary>
        /// True only after the service answered true to StartDiagnostics; FormClosing reads it to
        /// decide whether a stop request is needed.
        /// </summary>
        private bool _diagnosticsRunning;

        public DiagnosticWindow()
        {
            InitializeComponent();
            gcReaderState.DataSource = _readerStateList;
        }

        /// <summary>
        /// Called on the Web API request thread; the list is changed on the UI thread. A reader
        /// is one row, keyed by host name.
        /// </summary>
        internal void UpdateReaderStates(ReaderState readerState)
        {
            if (InvokeRequired)
            {
                // BeginInvoke queues the call and returns at once, so the Web API request does not
                // wait for the UI to process it.
                BeginInvoke((MethodInvoker)(() => UpdateReaderStates(readerState)));
                return;
            }
            // Example: states for hosts A, then B, then A again give two rows, and the second A
            // state replaces the first in place.
            int index = _readerStateList.FindIndex(r => r.hostName == readerState.hostName);
            if (index == -1)
            {
                _readerStateList.Add(readerState);
            }
            else
            {
                _readerStateList[index] = readerState;
            }
        }

        private async Task<bool> ServiceRequest(string name)
        {
            var managerSettings = ((MainForm)MdiParent).managerSettings;
            // Not continued on the UI thread, so closing the window can wait for the stop.
            HttpResponseMessage response = await httpClient.GetAsync("http://" + managerSettings.IP + ":" + managerSettings.port.ToString() + "/TrackIS_Service/" + name).ConfigureAwait(false);
            // A non-success status returns false without reading the body; otherwise the body is
            // read as a JSON boolean.
            return response.IsSuccessStatusCode && await response.Content.ReadAsAsync<bool>().ConfigureAwait(false);
        }

        private async void btnStartDiagnostics_Click(object sender, EventArgs e)
        {
            // Clears old rows first, so the grid shows only states reported during this run.
            _readerStateList.Clear();
            _diagnosticsRunning = await ServiceRequest("StartDiagnostics");
            lblState.Text = _diagnosticsRunning ? "Diagnostika teče (ping vsakih 5 s)." : "Diagnostika ni zagnana: ni omogočenih readerjev.";
            // Start stays enabled when the service reports no enabled readers, so the user can try
            // again.
            btnStartDiagnostics.Enabled = !_diagnosticsRunning;
            btnStopDiagnostics.Enabled = _diagnosticsRunning;
        }

        private async void btnStopDiagnostics_Click(object sender, EventArgs e)
        {
            _diagnosticsRunning = await ServiceRequest("StopDiagnostics");
            lblState.Text = "Diagnostika ustavljena.";
            btnStartDiagnostics.Enabled = true;
            btnStopDiagnostics.Enabled = false;
        }

        private void DiagnosticWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a successful start leads to a stop here, so closing an idle window sends no
            // request.
            if (_diagnosticsRunning)
            {
                ServiceRequest("StopDiagnostics").Wait();
            }
        }

        private System.ComponentModel.IContainer components = null;
        private FlowLayoutPanel panelButtons;
        private DevExpress.XtraEditors.SimpleButton btnStartDiagnostics;
        private DevExpress.XtraEditors.SimpleButton btnStopDiagnostics;
        private DevExpress.XtraEditors.LabelControl lblState;
        private DevExpress.XtraGrid.GridControl gcReaderState;
        private DevExpress.XtraGrid.Views.Grid.GridView gvReaderState;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            panelButtons = new FlowLayoutPanel();
            btnStartDiagnostics = new DevExpress.XtraEditors.SimpleButton();
            btnStopDiagnostics = new DevExpress.XtraEditors.SimpleButton();
            lblState = new DevExpress.XtraEditors.LabelControl();
            gcReaderState = new DevExpress.XtraGrid.GridControl();
            gvReaderState = new DevExpress.XtraGrid.Views.Grid.GridView();
            SuspendLayout();
            panelButtons.Dock = DockStyle.Top;
            panelButtons.Height = 34;
            panelButtons.Controls.Add(btnStartDiagnostics);
            panelButtons.Controls.Add(btnStopDiagnostics);
            panelButtons.Controls.Add(lblState);
            btnStartDiagnostics.Name = "btnStartDiagnostics";
            btnStartDiagnostics.Text = "START";
            btnStartDiagnostics.Click += btnStartDiagnostics_Click;
            btnStopDiagnostics.Enabled = false;
            btnStopDiagnostics.Name = "btnStopDiagnostics";
            btnStopDiagnostics.Text = "STOP";
            btnStopDiagnostics.Click += btnStopDiagnostics_Click;
            lblState.Name = "lblState";
            lblState.Padding = new Padding(0, 6, 0, 0);
            gcReaderState.Dock = DockStyle.Fill;
            gcReaderState.MainView = gvReaderState;
            gcReaderState.Name = "gcReaderState";
            gcReaderState.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { gvReaderState });
            gvReaderState.GridControl = gcReaderState;
            gvReaderState.OptionsBehavior.Editable = false;
            gvReaderState.OptionsView.ShowGroupPanel = false;
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(900, 500);
            Controls.Add(gcReaderState);
            Controls.Add(panelButtons);
            Name = "DiagnosticWindow";
            Text = "Diagnostika readerjev";
            FormClosing += DiagnosticWindow_FormClosing;
            ResumeLayout(false);
        }
    }
}
