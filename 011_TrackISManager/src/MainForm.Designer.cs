namespace TrackIS.Manager
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }

            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.TrackISRibbonControl = new DevExpress.XtraBars.Ribbon.RibbonControl();
            this.barButtonItemEditReadPoints = new DevExpress.XtraBars.BarButtonItem();
            this.btnStartProcess = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemConfigureInputEvents = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemConfigureOutputEvents = new DevExpress.XtraBars.BarButtonItem();
            this.btnAggregatorSettings = new DevExpress.XtraBars.BarButtonItem();
            this.barStaticItemAggregatorIPAndPort = new DevExpress.XtraBars.BarStaticItem();
            this.barStaticItemManagerIPAndPort = new DevExpress.XtraBars.BarStaticItem();
            this.btnStopProcess = new DevExpress.XtraBars.BarButtonItem();
            this.cbPulse = new DevExpress.XtraBars.BarCheckItem();
            this.btnRFIDSettings = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemCheckLicence = new DevExpress.XtraBars.BarButtonItem();
            this.btnAdminAccess = new DevExpress.XtraBars.BarButtonItem();
            this.barLicenceCount = new DevExpress.XtraBars.BarStaticItem();
            this.btnDiagnostics = new DevExpress.XtraBars.BarButtonItem();
            this.btnMobileMenuSettings = new DevExpress.XtraBars.BarButtonItem();
            this.btnConnectReader = new DevExpress.XtraBars.BarButtonItem();
            this.btnPingReaders = new DevExpress.XtraBars.BarButtonItem();
            this.ribbonPageProcessControl = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.ribbonPageGroupProcessControl = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.ribbonPageSettings = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.ribbonPageGroupKonfiguracija = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.ribbonPageGroupEventInput = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.ribbonPageGroupAggregator = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.ribbonPageGroupRFID = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.ribbonPageGroupMobileTerminals = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.ribbonPageDiagnostics = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.ribbonPageGroupNoService = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.ribbonPageDiagnostika = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.ribbonStatusBar = new DevExpress.XtraBars.Ribbon.RibbonStatusBar();
            this.ribbonPageGroupSettings = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.barButtonItemSetting = new DevExpress.XtraBars.BarButtonItem();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.documentManager1 = new DevExpress.XtraBars.Docking2010.DocumentManager(this.components);
            this.tabbedView1 = new DevExpress.XtraBars.Docking2010.Views.Tabbed.TabbedView(this.components);
            this.btnMobileDeviceSettings = new DevExpress.XtraBars.BarButtonItem();
            ((System.ComponentModel.ISupportInitialize)(this.TrackISRibbonControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.documentManager1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tabbedView1)).BeginInit();
            this.SuspendLayout();
            // 
            // TrackISRibbonControl
            // 
            this.TrackISRibbonControl.AllowMinimizeRibbon = false;
            this.TrackISRibbonControl.ExpandCollapseItem.Id = 0;
            this.TrackISRibbonControl.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.TrackISRibbonControl.ExpandCollapseItem,
            this.TrackISRibbonControl.SearchEditItem,
            this.barButtonItemEditReadPoints,
            this.btnStartProcess,
            this.barButtonItemConfigureInputEvents,
            this.barButtonItemConfigureOutputEvents,
            this.btnAggregatorSettings,
            this.barStaticItemAggregatorIPAndPort,
            this.barStaticItemManagerIPAndPort,
            this.btnStopProcess,
            this.cbPulse,
            this.btnRFIDSettings,
            this.barButtonItemCheckLicence,
            this.btnAdminAccess,
            this.barLicenceCount,
            this.btnDiagnostics,
            this.btnMobileMenuSettings,
            this.btnConnectReader,
            this.btnPingReaders,
            this.btnMobileDeviceSettings});
            this.TrackISRibbonControl.Location = new System.Drawing.Point(0, 0);
            this.TrackISRibbonControl.MaxItemId = 19;
            this.TrackISRibbonControl.Name = "TrackISRibbonControl";
            this.TrackISRibbonControl.PageHeaderItemLinks.Add(this.btnAdminAccess);
            this.TrackISRibbonControl.Pages.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPage[] {
            this.ribbonPageProcessControl,
            this.ribbonPageSettings,
            this.ribbonPageDiagnostics});
            this.TrackISRibbonControl.Size = new System.Drawing.Size(1462, 158);
            this.TrackISRibbonControl.StatusBar = this.ribbonStatusBar;
            this.TrackISRibbonControl.SelectedPageChanged += new System.EventHandler(this.TrackISRibbonControl_SelectedPageChanged);
            // 
            // barButtonItemEditReadPoints
            // 
            this.barButtonItemEditReadPoints.Caption = "Uredi bralne točke";
            this.barButtonItemEditReadPoints.Id = 2;
            this.barButtonItemEditReadPoints.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("barButtonItemEditReadPoints.ImageOptions.Image")));
            this.barButtonItemEditReadPoints.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("barButtonItemEditReadPoints.ImageOptions.LargeImage")));
            this.barButtonItemEditReadPoints.Name = "barButtonItemEditReadPoints";
            this.barButtonItemEditReadPoints.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemEditReadPoints_ItemClick);
            // 
            // btnStartProcess
            // 
            this.btnStartProcess.Caption = "Start process";
            this.btnStartProcess.Id = 3;
            this.btnStartProcess.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("btnStartProcess.ImageOptions.Image")));
            this.btnStartProcess.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("btnStartProcess.ImageOptions.LargeImage")));
            this.btnStartProcess.Name = "btnStartProcess";
            this.btnStartProcess.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnStartProcess_ItemClick);
            // 
            // barButtonItemConfigureInputEvents
            // 
            this.barButtonItemConfigureInputEvents.Caption = "Konfiguracija vhodnih dogodkov";
            this.barButtonItemConfigureInputEvents.Id = 3;
            this.barButtonItemConfigureInputEvents.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("barButtonItemConfigureInputEvents.ImageOptions.Image")));
            this.barButtonItemConfigureInputEvents.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("barButtonItemConfigureInputEvents.ImageOptions.LargeImage")));
            this.barButtonItemConfigureInputEvents.Name = "barButtonItemConfigureInputEvents";
            this.barButtonItemConfigureInputEvents.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemConfigureInputEvents_ItemClick);
            // 
            // barButtonItemConfigureOutputEvents
            // 
            this.barButtonItemConfigureOutputEvents.Caption = "Konfiguracija izhodnih dogodkov";
            this.barButtonItemConfigureOutputEvents.Id = 4;
            this.barButtonItemConfigureOutputEvents.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("barButtonItemConfigureOutputEvents.ImageOptions.Image")));
            this.barButtonItemConfigureOutputEvents.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("barButtonItemConfigureOutputEvents.ImageOptions.LargeImage")));
            this.barButtonItemConfigureOutputEvents.Name = "barButtonItemConfigureOutputEvents";
            this.barButtonItemConfigureOutputEvents.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemConfigureOutputEvents_ItemClick);
            // 
            // btnAggregatorSettings
            // 
            this.btnAggregatorSettings.Caption = "Nastavitve servisa agregatorja podatkov";
            this.btnAggregatorSettings.Id = 5;
            this.btnAggregatorSettings.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("btnAggregatorSettings.ImageOptions.Image")));
            this.btnAggregatorSettings.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("btnAggregatorSettings.ImageOptions.LargeImage")));
            this.btnAggregatorSettings.Name = "btnAggregatorSettings";
            this.btnAggregatorSettings.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnAggregatorSettings_ItemClick);
            // 
            // barStaticItemAggregatorIPAndPort
            // 
            this.barStaticItemAggregatorIPAndPort.Caption = "Aggregator IP and Port";
            this.barStaticItemAggregatorIPAndPort.Id = 6;
            this.barStaticItemAggregatorIPAndPort.Name = "barStaticItemAggregatorIPAndPort";
            // 
            // barStaticItemManagerIPAndPort
            // 
            this.barStaticItemManagerIPAndPort.Caption = "Manager IP and Port";
            this.barStaticItemManagerIPAndPort.Id = 7;
            this.barStaticItemManagerIPAndPort.Name = "barStaticItemManagerIPAndPort";
            // 
            // btnStopProcess
            // 
            this.btnStopProcess.Caption = "Stop process";
            this.btnStopProcess.Enabled = false;
            this.btnStopProcess.Id = 8;
            this.btnStopProcess.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("btnStopProcess.ImageOptions.Image")));
            this.btnStopProcess.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("btnStopProcess.ImageOptions.LargeImage")));
            this.btnStopProcess.Name = "btnStopProcess";
            this.btnStopProcess.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnStopProcess_ItemClick);
            // 
            // cbPulse
            // 
            this.cbPulse.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
            this.cbPulse.Caption = "Aggregator pulse";
            this.cbPulse.CheckBoxVisibility = DevExpress.XtraBars.CheckBoxVisibility.BeforeText;
            this.cbPulse.Enabled = false;
            this.cbPulse.Id = 10;
            this.cbPulse.Name = "cbPulse";
            // 
            // btnRFIDSettings
            // 
            this.btnRFIDSettings.Caption = "Uvoz RFID oznak";
            this.btnRFIDSettings.Id = 11;
            this.btnRFIDSettings.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("btnRFIDSettings.ImageOptions.Image")));
            this.btnRFIDSettings.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("btnRFIDSettings.ImageOptions.LargeImage")));
            this.btnRFIDSettings.Name = "btnRFIDSettings";
            this.btnRFIDSettings.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnRFIDSettings_ItemClick);
            // 
            // barButtonItemCheckLicence
            // 
            this.barButtonItemCheckLicence.Caption = "Licence info";
            this.barButtonItemCheckLicence.Id = 12;
            this.barButtonItemCheckLicence.Name = "barButtonItemCheckLicence";
            // 
            // btnAdminAccess
            // 
            this.btnAdminAccess.Caption = "Admin Access";
            this.btnAdminAccess.Id = 13;
            this.btnAdminAccess.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("btnAdminAccess.ImageOptions.Image")));
            this.btnAdminAccess.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("btnAdminAccess.ImageOptions.LargeImage")));
            this.btnAdminAccess.Name = "btnAdminAccess";
            this.btnAdminAccess.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnAdminAccess_ItemClick);
            // 
            // barLicenceCount
            // 
            this.barLicenceCount.Caption = "Active Licences:";
            this.barLicenceCount.Id = 14;
            this.barLicenceCount.Name = "barLicenceCount";
            // 
            // btnDiagnostics
            // 
            this.btnDiagnostics.Caption = "Diagnostika";
            this.btnDiagnostics.Id = 15;
            this.btnDiagnostics.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("btnDiagnostics.ImageOptions.Image")));
            this.btnDiagnostics.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("btnDiagnostics.ImageOptions.LargeImage")));
            this.btnDiagnostics.Name = "btnDiagnostics";
            // 
            // btnMobileMenuSettings
            // 
            this.btnMobileMenuSettings.Caption = "Akcije ročnih terminalov";
            this.btnMobileMenuSettings.Id = 16;
            this.btnMobileMenuSettings.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("btnMobileMenuSettings.ImageOptions.Image")));
            this.btnMobileMenuSettings.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("btnMobileMenuSettings.ImageOptions.LargeImage")));
            this.btnMobileMenuSettings.Name = "btnMobileMenuSettings";
            this.btnMobileMenuSettings.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnMobileMenuSettings_ItemClick);
            // 
            // btnConnectReader
            // 
            this.btnConnectReader.Caption = "Povazava na čitalec";
            this.btnConnectReader.Id = 16;
            this.btnConnectReader.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("btnConnectReader.ImageOptions.Image")));
            this.btnConnectReader.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("btnConnectReader.ImageOptions.LargeImage")));
            this.btnConnectReader.Name = "btnConnectReader";
            this.btnConnectReader.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnConnectReader_ItemClick);
            // 
            // btnPingReaders
            // 
            this.btnPingReaders.Caption = "Ping readers";
            this.btnPingReaders.Id = 17;
            this.btnPingReaders.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("btnPingReaders.ImageOptions.Image")));
            this.btnPingReaders.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("btnPingReaders.ImageOptions.LargeImage")));
            this.btnPingReaders.Name = "btnPingReaders";
            this.btnPingReaders.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnPingReaders_ItemClick);
            // 
            // ribbonPageProcessControl
            // 
            this.ribbonPageProcessControl.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.ribbonPageGroupProcessControl});
            this.ribbonPageProcessControl.Name = "ribbonPageProcessControl";
            this.ribbonPageProcessControl.Text = "Process";
            // 
            // ribbonPageGroupProcessControl
            // 
            this.ribbonPageGroupProcessControl.ItemLinks.Add(this.btnStartProcess);
            this.ribbonPageGroupProcessControl.ItemLinks.Add(this.btnStopProcess);
            this.ribbonPageGroupProcessControl.Name = "ribbonPageGroupProcessControl";
            this.ribbonPageGroupProcessControl.Text = "Kontrola procesa";
            // 
            // ribbonPageSettings
            // 
            this.ribbonPageSettings.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.ribbonPageGroupKonfiguracija,
            this.ribbonPageGroupEventInput,
            this.ribbonPageGroupAggregator,
            this.ribbonPageGroupRFID,
            this.ribbonPageGroupMobileTerminals});
            this.ribbonPageSettings.Name = "ribbonPageSettings";
            this.ribbonPageSettings.Text = "Nastavitve";
            // 
            // ribbonPageGroupKonfiguracija
            // 
            this.ribbonPageGroupKonfiguracija.ItemLinks.Add(this.barButtonItemEditReadPoints);
            this.ribbonPageGroupKonfiguracija.Name = "ribbonPageGroupKonfiguracija";
            this.ribbonPageGroupKonfiguracija.Text = "Konfiguracija";
            // 
            // ribbonPageGroupEventInput
            // 
            this.ribbonPageGroupEventInput.ItemLinks.Add(this.barButtonItemConfigureInputEvents);
            this.ribbonPageGroupEventInput.ItemLinks.Add(this.barButtonItemConfigureOutputEvents);
            this.ribbonPageGroupEventInput.Name = "ribbonPageGroupEventInput";
            this.ribbonPageGroupEventInput.Text = "Konfiguracija dogodkov";
            // 
            // ribbonPageGroupAggregator
            // 
            this.ribbonPageGroupAggregator.ItemLinks.Add(this.btnAggregatorSettings);
            this.ribbonPageGroupAggregator.Name = "ribbonPageGroupAggregator";
            this.ribbonPageGroupAggregator.Text = "Aggregator";
            // 
            // ribbonPageGroupRFID
            // 
            this.ribbonPageGroupRFID.ItemLinks.Add(this.btnRFIDSettings);
            this.ribbonPageGroupRFID.Name = "ribbonPageGroupRFID";
            this.ribbonPageGroupRFID.Text = "RFID";
            // 
            // ribbonPageGroupMobileTerminals
            // 
            this.ribbonPageGroupMobileTerminals.ItemLinks.Add(this.btnMobileMenuSettings);
            this.ribbonPageGroupMobileTerminals.ItemLinks.Add(this.btnMobileDeviceSettings);
            this.ribbonPageGroupMobileTerminals.Name = "ribbonPageGroupMobileTerminals";
            this.ribbonPageGroupMobileTerminals.Text = "Nastavitve ročnih terminalov";
            // 
            // ribbonPageDiagnostics
            // 
            this.ribbonPageDiagnostics.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.ribbonPageGroupNoService,
            this.ribbonPageDiagnostika});
            this.ribbonPageDiagnostics.Name = "ribbonPageDiagnostics";
            this.ribbonPageDiagnostics.Text = "Diagnostics";
            // 
            // ribbonPageGroupNoService
            // 
            this.ribbonPageGroupNoService.ItemLinks.Add(this.btnConnectReader);
            this.ribbonPageGroupNoService.Name = "ribbonPageGroupNoService";
            this.ribbonPageGroupNoService.Text = "Brez servisa";
            // 
            // ribbonPageDiagnostika
            // 
            this.ribbonPageDiagnostika.ItemLinks.Add(this.btnPingReaders);
            this.ribbonPageDiagnostika.Name = "ribbonPageDiagnostika";
            this.ribbonPageDiagnostika.Text = "Diagnostika";
            // 
            // ribbonStatusBar
            // 
            this.ribbonStatusBar.ItemLinks.Add(this.barStaticItemAggregatorIPAndPort);
            this.ribbonStatusBar.ItemLinks.Add(this.barStaticItemManagerIPAndPort);
            this.ribbonStatusBar.ItemLinks.Add(this.cbPulse);
            this.ribbonStatusBar.ItemLinks.Add(this.barLicenceCount);
            this.ribbonStatusBar.Location = new System.Drawing.Point(0, 702);
            this.ribbonStatusBar.Name = "ribbonStatusBar";
            this.ribbonStatusBar.Ribbon = this.TrackISRibbonControl;
            this.ribbonStatusBar.Size = new System.Drawing.Size(1462, 24);
            // 
            // ribbonPageGroupSettings
            // 
            this.ribbonPageGroupSettings.Name = "ribbonPageGroupSettings";
            this.ribbonPageGroupSettings.Text = "Nastavitve aplikacije";
            // 
            // barButtonItemSetting
            // 
            this.barButtonItemSetting.Caption = "Nastavitev aplikacije";
            this.barButtonItemSetting.Id = 1;
            this.barButtonItemSetting.Name = "barButtonItemSetting";
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // documentManager1
            // 
            this.documentManager1.MdiParent = this;
            this.documentManager1.MenuManager = this.TrackISRibbonControl;
            this.documentManager1.View = this.tabbedView1;
            this.documentManager1.ViewCollection.AddRange(new DevExpress.XtraBars.Docking2010.Views.BaseView[] {
            this.tabbedView1});
            // 
            // btnMobileDeviceSettings
            // 
            this.btnMobileDeviceSettings.Caption = "Nastavitve ročnih terminalov";
            this.btnMobileDeviceSettings.Id = 18;
            this.btnMobileDeviceSettings.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("barButtonItem1.ImageOptions.Image")));
            this.btnMobileDeviceSettings.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("barButtonItem1.ImageOptions.LargeImage")));
            this.btnMobileDeviceSettings.Name = "btnMobileDeviceSettings";
            this.btnMobileDeviceSettings.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btnMobileDeviceSettings_ItemClick);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1462, 726);
            this.Controls.Add(this.ribbonStatusBar);
            this.Controls.Add(this.TrackISRibbonControl);
            this.IconOptions.Icon = ((System.Drawing.Icon)(resources.GetObject("MainForm.IconOptions.Icon")));
            this.IsMdiContainer = true;
            this.Name = "MainForm";
            this.Ribbon = this.TrackISRibbonControl;
            this.StatusBar = this.ribbonStatusBar;
            this.Text = "QUANEVEL TrackIS";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.TrackISRibbonControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.documentManager1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tabbedView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private DevExpress.XtraBars.Ribbon.RibbonControl TrackISRibbonControl;
        private DevExpress.XtraBars.Ribbon.RibbonPage ribbonPageProcessControl;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroupProcessControl;
        private DevExpress.XtraBars.Ribbon.RibbonPage ribbonPageSettings;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroupSettings;
        private DevExpress.XtraBars.BarButtonItem barButtonItemSetting;
        private DevExpress.XtraBars.BarButtonItem barButtonItemEditReadPoints;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroupKonfiguracija;
        private DevExpress.XtraBars.BarButtonItem btnStartProcess;
        private DevExpress.XtraBars.BarButtonItem barButtonItemConfigureInputEvents;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroupEventInput;
        private DevExpress.XtraBars.BarButtonItem barButtonItemConfigureOutputEvents;
        private DevExpress.XtraBars.BarButtonItem btnAggregatorSettings;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroupAggregator;
        private DevExpress.XtraBars.BarStaticItem barStaticItemAggregatorIPAndPort;
        private DevExpress.XtraBars.BarStaticItem barStaticItemManagerIPAndPort;
        private DevExpress.XtraBars.Ribbon.RibbonStatusBar ribbonStatusBar;
        private DevExpress.XtraBars.BarButtonItem btnStopProcess;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private DevExpress.XtraBars.BarCheckItem cbPulse;
        private DevExpress.XtraBars.Docking2010.DocumentManager documentManager1;
        private DevExpress.XtraBars.Docking2010.Views.Tabbed.TabbedView tabbedView1;
        private DevExpress.XtraBars.BarButtonItem btnRFIDSettings;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroupRFID;
        private DevExpress.XtraBars.BarButtonItem barButtonItemCheckLicence;
        private DevExpress.XtraBars.BarButtonItem btnAdminAccess;
        private DevExpress.XtraBars.BarStaticItem barLicenceCount;
        private DevExpress.XtraBars.BarButtonItem btnDiagnostics;
        private DevExpress.XtraBars.BarButtonItem btnMobileMenuSettings;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroupMobileTerminals;
        private DevExpress.XtraBars.BarButtonItem btnConnectReader;
        private DevExpress.XtraBars.Ribbon.RibbonPage ribbonPageDiagnostics;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroupNoService;
        private DevExpress.XtraBars.BarButtonItem btnPingReaders;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageDiagnostika;
        private DevExpress.XtraBars.BarButtonItem btnMobileDeviceSettings;
    }
}
