namespace TrackIS.Manager
{
    partial class ReadPointConfiguration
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.readerBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.read_pointBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.antennaBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.reader_ioBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.read_point_eventsBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.bindingNavigator = new System.Windows.Forms.BindingNavigator(true);
            this.bindingNavigatorSaveItem = new System.Windows.Forms.ToolStripButton();
            this.tpLayout = new DevExpress.Utils.Layout.TablePanel();
            this.groupControlReader = new DevExpress.XtraEditors.GroupControl();
            this.groupControlReaderIo = new DevExpress.XtraEditors.GroupControl();
            this.groupControlReadPoint = new DevExpress.XtraEditors.GroupControl();
            this.groupControlAntenna = new DevExpress.XtraEditors.GroupControl();
            this.groupControlReadPointEvents = new DevExpress.XtraEditors.GroupControl();
            this.gcReader = new DevExpress.XtraGrid.GridControl();
            this.gvReader = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gcReaderIo = new DevExpress.XtraGrid.GridControl();
            this.gvReaderIo = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gcReadPoint = new DevExpress.XtraGrid.GridControl();
            this.gvReadPoint = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gcAntenna = new DevExpress.XtraGrid.GridControl();
            this.gvAntenna = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gcReadPointEvents = new DevExpress.XtraGrid.GridControl();
            this.gvReadPointEvents = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.tpLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // binding sources: the child lists are set when the focused parent row changes (Mono tells a list
            // that becomes empty or gets its first row by PositionChanged alone, at times before a row is current)
            // 
            this.readerBindingSource.DataSource = typeof(TrackIS.DataModel.reader);
            this.readerBindingSource.CurrentChanged += new System.EventHandler(this.readerBindingSource_CurrentChanged);
            this.readerBindingSource.PositionChanged += new System.EventHandler(this.readerBindingSource_CurrentChanged);
            this.read_pointBindingSource.DataSource = typeof(TrackIS.DataModel.read_point);
            this.read_pointBindingSource.CurrentChanged += new System.EventHandler(this.read_pointBindingSource_CurrentChanged);
            this.read_pointBindingSource.PositionChanged += new System.EventHandler(this.read_pointBindingSource_CurrentChanged);
            this.reader_ioBindingSource.DataSource = typeof(TrackIS.DataModel.reader_io);
            this.antennaBindingSource.DataSource = typeof(TrackIS.DataModel.antenna);
            this.read_point_eventsBindingSource.DataSource = typeof(TrackIS.DataModel.read_point_events);
            // 
            // bindingNavigator
            // 
            this.bindingNavigator.BindingSource = this.readerBindingSource;
            this.bindingNavigator.DeleteItem.Click += new System.EventHandler(this.bindingNavigatorDeleteItem_Click);
            this.bindingNavigator.DeleteItem = null;
            this.bindingNavigator.Items.Add(this.bindingNavigatorSaveItem);
            this.bindingNavigator.Name = "bindingNavigator";
            // 
            // bindingNavigatorSaveItem
            // 
            this.bindingNavigatorSaveItem.Image = global::TrackIS.Manager.Properties.Resources.save_32x32;
            this.bindingNavigatorSaveItem.Name = "bindingNavigatorSaveItem";
            this.bindingNavigatorSaveItem.Text = "Save Data";
            this.bindingNavigatorSaveItem.Click += new System.EventHandler(this.bindingNavigatorSaveItem_Click);
            // 
            // grids
            // 
            this.gcReader.MainView = this.gvReader;
            this.gcReader.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gcReader.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { this.gvReader });
            this.gvReader.GridControl = this.gcReader;
            this.gvReader.OptionsView.ShowGroupPanel = false;
            this.gcReaderIo.MainView = this.gvReaderIo;
            this.gcReaderIo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gcReaderIo.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { this.gvReaderIo });
            this.gvReaderIo.GridControl = this.gcReaderIo;
            this.gvReaderIo.OptionsView.ShowGroupPanel = false;
            this.gcReadPoint.MainView = this.gvReadPoint;
            this.gcReadPoint.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gcReadPoint.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { this.gvReadPoint });
            this.gvReadPoint.GridControl = this.gcReadPoint;
            this.gvReadPoint.OptionsView.ShowGroupPanel = false;
            this.gcAntenna.MainView = this.gvAntenna;
            this.gcAntenna.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gcAntenna.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { this.gvAntenna });
            this.gvAntenna.GridControl = this.gcAntenna;
            this.gvAntenna.OptionsView.ShowGroupPanel = false;
            this.gcReadPointEvents.MainView = this.gvReadPointEvents;
            this.gcReadPointEvents.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gcReadPointEvents.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { this.gvReadPointEvents });
            this.gvReadPointEvents.GridControl = this.gcReadPointEvents;
            this.gvReadPointEvents.OptionsView.ShowGroupPanel = false;
            // 
            // group controls
            // 
            this.groupControlReader.Controls.Add(this.gcReader);
            this.groupControlReader.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupControlReader.Text = "Readerji";
            this.groupControlReaderIo.Controls.Add(this.gcReaderIo);
            this.groupControlReaderIo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupControlReaderIo.Text = "IO porti readerja";
            this.groupControlReadPoint.Controls.Add(this.gcReadPoint);
            this.groupControlReadPoint.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupControlReadPoint.Text = "Bralne točke readerja";
            this.groupControlAntenna.Controls.Add(this.gcAntenna);
            this.groupControlAntenna.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupControlAntenna.Text = "Antene bralne točke";
            this.groupControlReadPointEvents.Controls.Add(this.gcReadPointEvents);
            this.groupControlReadPointEvents.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupControlReadPointEvents.Text = "Dogodki bralne točke";
            // 
            // tpLayout
            // 
            this.tpLayout.Columns.AddRange(new DevExpress.Utils.Layout.TablePanelColumn[] {
            new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 60F),
            new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 40F)});
            this.tpLayout.Rows.AddRange(new DevExpress.Utils.Layout.TablePanelRow[] {
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 30F),
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 35F),
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 35F)});
            this.tpLayout.Controls.Add(this.groupControlReader);
            this.tpLayout.Controls.Add(this.groupControlReaderIo);
            this.tpLayout.Controls.Add(this.groupControlReadPoint);
            this.tpLayout.Controls.Add(this.groupControlAntenna);
            this.tpLayout.Controls.Add(this.groupControlReadPointEvents);
            this.tpLayout.SetColumn(this.groupControlReader, 0);
            this.tpLayout.SetRow(this.groupControlReader, 0);
            this.tpLayout.SetColumn(this.groupControlReaderIo, 1);
            this.tpLayout.SetRow(this.groupControlReaderIo, 0);
            this.tpLayout.SetColumn(this.groupControlReadPoint, 0);
            this.tpLayout.SetRow(this.groupControlReadPoint, 1);
            this.tpLayout.SetColumnSpan(this.groupControlReadPoint, 2);
            this.tpLayout.SetColumn(this.groupControlAntenna, 0);
            this.tpLayout.SetRow(this.groupControlAntenna, 2);
            this.tpLayout.SetColumn(this.groupControlReadPointEvents, 1);
            this.tpLayout.SetRow(this.groupControlReadPointEvents, 2);
            this.tpLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tpLayout.Name = "tpLayout";
            // 
            // ReadPointConfiguration
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1480, 800);
            this.Controls.Add(this.tpLayout);
            this.Controls.Add(this.bindingNavigator);
            this.Name = "ReadPointConfiguration";
            this.Text = "Bralne točke";
            this.tpLayout.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.BindingSource readerBindingSource;
        private System.Windows.Forms.BindingSource read_pointBindingSource;
        private System.Windows.Forms.BindingSource antennaBindingSource;
        private System.Windows.Forms.BindingSource reader_ioBindingSource;
        private System.Windows.Forms.BindingSource read_point_eventsBindingSource;
        private System.Windows.Forms.BindingNavigator bindingNavigator;
        private System.Windows.Forms.ToolStripButton bindingNavigatorSaveItem;
        private DevExpress.Utils.Layout.TablePanel tpLayout;
        private DevExpress.XtraEditors.GroupControl groupControlReader;
        private DevExpress.XtraEditors.GroupControl groupControlReaderIo;
        private DevExpress.XtraEditors.GroupControl groupControlReadPoint;
        private DevExpress.XtraEditors.GroupControl groupControlAntenna;
        private DevExpress.XtraEditors.GroupControl groupControlReadPointEvents;
        private DevExpress.XtraGrid.GridControl gcReader;
        private DevExpress.XtraGrid.Views.Grid.GridView gvReader;
        private DevExpress.XtraGrid.GridControl gcReaderIo;
        private DevExpress.XtraGrid.Views.Grid.GridView gvReaderIo;
        private DevExpress.XtraGrid.GridControl gcReadPoint;
        private DevExpress.XtraGrid.Views.Grid.GridView gvReadPoint;
        private DevExpress.XtraGrid.GridControl gcAntenna;
        private DevExpress.XtraGrid.Views.Grid.GridView gvAntenna;
        private DevExpress.XtraGrid.GridControl gcReadPointEvents;
        private DevExpress.XtraGrid.Views.Grid.GridView gvReadPointEvents;
    }
}
