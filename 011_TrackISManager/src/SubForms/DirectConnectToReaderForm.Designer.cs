namespace TrackIS.Manager.SubForms
{
    partial class DirectConnectToReaderForm
    {
        private System.ComponentModel.IContainer components = null;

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
            this.gcConnectReader = new DevExpress.XtraEditors.GroupControl();
            this.btnConnect = new DevExpress.XtraEditors.SimpleButton();
            this.btnPing = new DevExpress.XtraEditors.SimpleButton();
            this.teReaderIP = new DevExpress.XtraEditors.TextEdit();
            this.lblUniqueTagCount = new DevExpress.XtraEditors.LabelControl();
            this.lblTimeTest = new DevExpress.XtraEditors.LabelControl();
            this.btnStopRead = new DevExpress.XtraEditors.SimpleButton();
            this.btnClear = new DevExpress.XtraEditors.SimpleButton();
            this.btnStartRead = new DevExpress.XtraEditors.SimpleButton();
            this.gcReadTags = new DevExpress.XtraGrid.GridControl();
            this.gvReadTags = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.splitContainer3 = new System.Windows.Forms.SplitContainer();
            this.gcReader = new DevExpress.XtraGrid.GridControl();
            this.gvReader = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.vgcReadPoint = new DevExpress.XtraVerticalGrid.VGridControl();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.splitContainer4 = new System.Windows.Forms.SplitContainer();
            this.gcStaticTags = new DevExpress.XtraGrid.GridControl();
            this.gvStaticTags = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.groupcStartReadTags = new DevExpress.XtraEditors.GroupControl();
            this.gcReaderStats = new DevExpress.XtraGrid.GridControl();
            this.gvReaderStats = new DevExpress.XtraGrid.Views.Grid.GridView();
            ((System.ComponentModel.ISupportInitialize)(this.gcConnectReader)).BeginInit();
            this.gcConnectReader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.teReaderIP.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gcReadTags)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvReadTags)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).BeginInit();
            this.splitContainer3.Panel1.SuspendLayout();
            this.splitContainer3.Panel2.SuspendLayout();
            this.splitContainer3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gcReader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvReader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.vgcReadPoint)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer4)).BeginInit();
            this.splitContainer4.Panel1.SuspendLayout();
            this.splitContainer4.Panel2.SuspendLayout();
            this.splitContainer4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gcStaticTags)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvStaticTags)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupcStartReadTags)).BeginInit();
            this.groupcStartReadTags.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gcReaderStats)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvReaderStats)).BeginInit();
            this.SuspendLayout();
            // 
            // gcConnectReader
            // 
            this.gcConnectReader.Controls.Add(this.btnConnect);
            this.gcConnectReader.Controls.Add(this.btnPing);
            this.gcConnectReader.Controls.Add(this.teReaderIP);
            this.gcConnectReader.Dock = System.Windows.Forms.DockStyle.Top;
            this.gcConnectReader.Location = new System.Drawing.Point(0, 0);
            this.gcConnectReader.Name = "gcConnectReader";
            this.gcConnectReader.Size = new System.Drawing.Size(300, 63);
            this.gcConnectReader.TabIndex = 1;
            this.gcConnectReader.Text = "Povezava na čitalec";
            // 
            // btnConnect
            // 
            this.btnConnect.Location = new System.Drawing.Point(261, 30);
            this.btnConnect.Name = "btnConnect";
            this.btnConnect.Size = new System.Drawing.Size(75, 23);
            this.btnConnect.TabIndex = 2;
            this.btnConnect.Text = "CONNECT";
            this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
            // 
            // btnPing
            // 
            this.btnPing.Location = new System.Drawing.Point(180, 30);
            this.btnPing.Name = "btnPing";
            this.btnPing.Size = new System.Drawing.Size(75, 23);
            this.btnPing.TabIndex = 1;
            this.btnPing.Text = "PING";
            this.btnPing.Click += new System.EventHandler(this.btnPing_Click);
            // 
            // teReaderIP
            // 
            this.teReaderIP.EditValue = "10.103.174.13";
            this.teReaderIP.Location = new System.Drawing.Point(12, 32);
            this.teReaderIP.Name = "teReaderIP";
            this.teReaderIP.Size = new System.Drawing.Size(162, 20);
            this.teReaderIP.TabIndex = 0;
            this.teReaderIP.EditValueChanged += new System.EventHandler(this.teReaderIP_EditValueChanged);
            // 
            // lblUniqueTagCount
            // 
            this.lblUniqueTagCount.Location = new System.Drawing.Point(12, 59);
            this.lblUniqueTagCount.Name = "lblUniqueTagCount";
            this.lblUniqueTagCount.Size = new System.Drawing.Size(64, 13);
            this.lblUniqueTagCount.TabIndex = 8;
            this.lblUniqueTagCount.Text = "Unique tags: ";
            // 
            // lblTimeTest
            // 
            this.lblTimeTest.Location = new System.Drawing.Point(174, 59);
            this.lblTimeTest.Name = "lblTimeTest";
            this.lblTimeTest.Size = new System.Drawing.Size(20, 13);
            this.lblTimeTest.TabIndex = 7;
            this.lblTimeTest.Text = "time";
            // 
            // btnStopRead
            // 
            this.btnStopRead.Location = new System.Drawing.Point(93, 30);
            this.btnStopRead.Name = "btnStopRead";
            this.btnStopRead.Size = new System.Drawing.Size(75, 23);
            this.btnStopRead.TabIndex = 6;
            this.btnStopRead.Text = "STOP";
            this.btnStopRead.Click += new System.EventHandler(this.btnStopRead_Click);
            // 
            // btnClear
            // 
            this.btnClear.Location = new System.Drawing.Point(174, 30);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new System.Drawing.Size(75, 23);
            this.btnClear.TabIndex = 5;
            this.btnClear.Text = "CLEAR";
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
            // 
            // btnStartRead
            // 
            this.btnStartRead.Location = new System.Drawing.Point(12, 30);
            this.btnStartRead.Name = "btnStartRead";
            this.btnStartRead.Size = new System.Drawing.Size(75, 23);
            this.btnStartRead.TabIndex = 3;
            this.btnStartRead.Text = "START";
            this.btnStartRead.Click += new System.EventHandler(this.btnStartRead_Click);
            // 
            // gcReadTags
            // 
            this.gcReadTags.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gcReadTags.Location = new System.Drawing.Point(0, 0);
            this.gcReadTags.MainView = this.gvReadTags;
            this.gcReadTags.Name = "gcReadTags";
            this.gcReadTags.Size = new System.Drawing.Size(700, 418);
            this.gcReadTags.TabIndex = 2;
            this.gcReadTags.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvReadTags});
            // 
            // gvReadTags
            // 
            this.gvReadTags.GridControl = this.gcReadTags;
            this.gvReadTags.Name = "gvReadTags";
            this.gvReadTags.OptionsSelection.MultiSelect = true;
            this.gvReadTags.OptionsSelection.MultiSelectMode = DevExpress.XtraGrid.Views.Grid.GridMultiSelectMode.CellSelect;
            this.gvReadTags.OptionsView.ShowGroupPanel = false;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.splitContainer3);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
            this.splitContainer1.Size = new System.Drawing.Size(1281, 651);
            this.splitContainer1.SplitterDistance = 300;
            this.splitContainer1.TabIndex = 3;
            // 
            // splitContainer3
            // 
            this.splitContainer3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer3.Location = new System.Drawing.Point(0, 0);
            this.splitContainer3.Name = "splitContainer3";
            this.splitContainer3.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer3.Panel1
            // 
            this.splitContainer3.Panel1.Controls.Add(this.gcReader);
            this.splitContainer3.Panel1.Controls.Add(this.gcConnectReader);
            // 
            // splitContainer3.Panel2
            // 
            this.splitContainer3.Panel2.Controls.Add(this.vgcReadPoint);
            this.splitContainer3.Size = new System.Drawing.Size(300, 651);
            this.splitContainer3.SplitterDistance = 434;
            this.splitContainer3.TabIndex = 3;
            // 
            // gcReader
            // 
            this.gcReader.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gcReader.Location = new System.Drawing.Point(0, 63);
            this.gcReader.MainView = this.gvReader;
            this.gcReader.Name = "gcReader";
            this.gcReader.Size = new System.Drawing.Size(300, 371);
            this.gcReader.TabIndex = 2;
            this.gcReader.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvReader});
            this.gcReader.ViewRegistered += new DevExpress.XtraGrid.ViewOperationEventHandler(this.gcReader_ViewRegistered);
            // 
            // gvReader
            // 
            this.gvReader.GridControl = this.gcReader;
            this.gvReader.Name = "gvReader";
            this.gvReader.OptionsView.ShowGroupPanel = false;
            // 
            // vgcReadPoint
            // 
            this.vgcReadPoint.Dock = System.Windows.Forms.DockStyle.Fill;
            this.vgcReadPoint.Location = new System.Drawing.Point(0, 0);
            this.vgcReadPoint.Name = "vgcReadPoint";
            this.vgcReadPoint.Size = new System.Drawing.Size(300, 213);
            this.vgcReadPoint.TabIndex = 0;
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.Location = new System.Drawing.Point(0, 0);
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.splitContainer4);
            this.splitContainer2.Panel1.Controls.Add(this.groupcStartReadTags);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.gcReaderStats);
            this.splitContainer2.Size = new System.Drawing.Size(977, 651);
            this.splitContainer2.SplitterDistance = 500;
            this.splitContainer2.TabIndex = 4;
            // 
            // splitContainer4
            // 
            this.splitContainer4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer4.Location = new System.Drawing.Point(0, 82);
            this.splitContainer4.Name = "splitContainer4";
            // 
            // splitContainer4.Panel1
            // 
            this.splitContainer4.Panel1.Controls.Add(this.gcReadTags);
            // 
            // splitContainer4.Panel2
            // 
            this.splitContainer4.Panel2.Controls.Add(this.gcStaticTags);
            this.splitContainer4.Size = new System.Drawing.Size(977, 418);
            this.splitContainer4.SplitterDistance = 700;
            this.splitContainer4.TabIndex = 4;
            // 
            // gcStaticTags
            // 
            this.gcStaticTags.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gcStaticTags.Location = new System.Drawing.Point(0, 0);
            this.gcStaticTags.MainView = this.gvStaticTags;
            this.gcStaticTags.Name = "gcStaticTags";
            this.gcStaticTags.Size = new System.Drawing.Size(273, 418);
            this.gcStaticTags.TabIndex = 0;
            this.gcStaticTags.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvStaticTags});
            // 
            // gvStaticTags
            // 
            this.gvStaticTags.GridControl = this.gcStaticTags;
            this.gvStaticTags.Name = "gvStaticTags";
            this.gvStaticTags.OptionsView.ShowGroupPanel = false;
            // 
            // groupcStartReadTags
            // 
            this.groupcStartReadTags.Controls.Add(this.btnStartRead);
            this.groupcStartReadTags.Controls.Add(this.lblTimeTest);
            this.groupcStartReadTags.Controls.Add(this.lblUniqueTagCount);
            this.groupcStartReadTags.Controls.Add(this.btnStopRead);
            this.groupcStartReadTags.Controls.Add(this.btnClear);
            this.groupcStartReadTags.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupcStartReadTags.Location = new System.Drawing.Point(0, 0);
            this.groupcStartReadTags.Name = "groupcStartReadTags";
            this.groupcStartReadTags.Size = new System.Drawing.Size(977, 82);
            this.groupcStartReadTags.TabIndex = 3;
            this.groupcStartReadTags.Text = "Branje";
            // 
            // gcReaderStats
            // 
            this.gcReaderStats.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gcReaderStats.Location = new System.Drawing.Point(0, 0);
            this.gcReaderStats.MainView = this.gvReaderStats;
            this.gcReaderStats.Name = "gcReaderStats";
            this.gcReaderStats.Size = new System.Drawing.Size(977, 147);
            this.gcReaderStats.TabIndex = 3;
            this.gcReaderStats.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvReaderStats});
            // 
            // gvReaderStats
            // 
            this.gvReaderStats.GridControl = this.gcReaderStats;
            this.gvReaderStats.Name = "gvReaderStats";
            this.gvReaderStats.OptionsSelection.MultiSelect = true;
            this.gvReaderStats.OptionsSelection.MultiSelectMode = DevExpress.XtraGrid.Views.Grid.GridMultiSelectMode.CellSelect;
            this.gvReaderStats.OptionsView.ShowGroupPanel = false;
            // 
            // DirectConnectToReaderForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1281, 651);
            this.Controls.Add(this.splitContainer1);
            this.Name = "DirectConnectToReaderForm";
            this.Text = "DirectConnectToReader";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DirectConnectToReaderForm_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.gcConnectReader)).EndInit();
            this.gcConnectReader.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.teReaderIP.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gcReadTags)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvReadTags)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer3.Panel1.ResumeLayout(false);
            this.splitContainer3.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).EndInit();
            this.splitContainer3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gcReader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvReader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.vgcReadPoint)).EndInit();
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            this.splitContainer4.Panel1.ResumeLayout(false);
            this.splitContainer4.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer4)).EndInit();
            this.splitContainer4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gcStaticTags)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvStaticTags)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupcStartReadTags)).EndInit();
            this.groupcStartReadTags.ResumeLayout(false);
            this.groupcStartReadTags.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gcReaderStats)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvReaderStats)).EndInit();
            this.ResumeLayout(false);

        }

        private DevExpress.XtraEditors.GroupControl gcConnectReader;
        private DevExpress.XtraGrid.GridControl gcReadTags;
        private DevExpress.XtraGrid.Views.Grid.GridView gvReadTags;
        private DevExpress.XtraEditors.SimpleButton btnConnect;
        private DevExpress.XtraEditors.SimpleButton btnPing;
        private DevExpress.XtraEditors.TextEdit teReaderIP;
        private DevExpress.XtraEditors.SimpleButton btnStopRead;
        private DevExpress.XtraEditors.SimpleButton btnClear;
        private DevExpress.XtraEditors.SimpleButton btnStartRead;
        private DevExpress.XtraEditors.LabelControl lblTimeTest;
        private DevExpress.XtraEditors.LabelControl lblUniqueTagCount;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private DevExpress.XtraEditors.GroupControl groupcStartReadTags;
        private DevExpress.XtraGrid.GridControl gcReader;
        private DevExpress.XtraGrid.Views.Grid.GridView gvReader;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private DevExpress.XtraGrid.GridControl gcReaderStats;
        private DevExpress.XtraGrid.Views.Grid.GridView gvReaderStats;
        private System.Windows.Forms.SplitContainer splitContainer3;
        private DevExpress.XtraVerticalGrid.VGridControl vgcReadPoint;
        private System.Windows.Forms.SplitContainer splitContainer4;
        private DevExpress.XtraGrid.GridControl gcStaticTags;
        private DevExpress.XtraGrid.Views.Grid.GridView gvStaticTags;
    }
}
