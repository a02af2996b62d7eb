namespace TrackIS.Manager
{
    partial class OutputEventConfiguration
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OutputEventConfiguration));
            this.colid2 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colid_read_point = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colpower_level = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colname1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.coldiscrimination = new DevExpress.XtraGrid.Columns.GridColumn();
            this.event_outputBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.event_outputBindingNavigator = new System.Windows.Forms.BindingNavigator(this.components);
            this.bindingNavigatorAddNewItem = new System.Windows.Forms.ToolStripButton();
            this.bindingNavigatorCountItem = new System.Windows.Forms.ToolStripLabel();
            this.bindingNavigatorDeleteItem = new System.Windows.Forms.ToolStripButton();
            this.bindingNavigatorMoveFirstItem = new System.Windows.Forms.ToolStripButton();
            this.bindingNavigatorMovePreviousItem = new System.Windows.Forms.ToolStripButton();
            this.bindingNavigatorSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.bindingNavigatorPositionItem = new System.Windows.Forms.ToolStripTextBox();
            this.bindingNavigatorSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.bindingNavigatorMoveNextItem = new System.Windows.Forms.ToolStripButton();
            this.bindingNavigatorMoveLastItem = new System.Windows.Forms.ToolStripButton();
            this.bindingNavigatorSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.event_outputBindingNavigatorSaveItem = new System.Windows.Forms.ToolStripButton();
            this.event_outputGridControl = new DevExpress.XtraGrid.GridControl();
            this.gridViewEventOutput = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colid1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colname = new DevExpress.XtraGrid.Columns.GridColumn();
            this.coldb_connection_string = new DevExpress.XtraGrid.Columns.GridColumn();
            this.coldb_query = new DevExpress.XtraGrid.Columns.GridColumn();
            this.coldb_values = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colsiemens_IPv4 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colsiemens_data_value = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colreader_io_state = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colweb_service_address = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colweb_service_JSON_Keys = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colweb_service_JSON_values = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colid_output_event_type = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colweb_event_endpoint1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colweb_event_url_keys1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colweb_event_url_values1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colweb_event_query_keys1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colweb_event_query_values1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colweb_event_JSON_keys1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colweb_event_JSON_values1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colid_web_event_request_type1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.coloutput_event_type1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemTextEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.groupControlEventOutput = new DevExpress.XtraEditors.GroupControl();
            this.tpSplitPanel = new DevExpress.Utils.Layout.TablePanel();
            this.groupControlEventConfiguration = new DevExpress.XtraEditors.GroupControl();
            this.gcEvent_output_configuration = new DevExpress.XtraGrid.GridControl();
            this.eventoutputBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.gvEvent_output_configuration = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colid = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colname2 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.coldb_connection_string1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.coldb_query1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.coldb_values1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colsiemens_IPv41 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colsiemens_data_value1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colreader_io_state1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colweb_service_address1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colweb_service_JSON_Keys1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colweb_service_JSON_values1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colid_output_event_type1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colweb_event_endpoint = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colweb_event_url_keys = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colweb_event_url_values = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colweb_event_query_keys = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colweb_event_query_values = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colweb_event_JSON_keys = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colweb_event_JSON_values = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colid_web_event_request_type = new DevExpress.XtraGrid.Columns.GridColumn();
            this.coloutput_event_type = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colweb_event_headers_keys = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colweb_event_headers_values = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colweb_event_headers_keys1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colweb_event_headers_values1 = new DevExpress.XtraGrid.Columns.GridColumn();
            ((System.ComponentModel.ISupportInitialize)(this.event_outputBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.event_outputBindingNavigator)).BeginInit();
            this.event_outputBindingNavigator.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.event_outputGridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewEventOutput)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupControlEventOutput)).BeginInit();
            this.groupControlEventOutput.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tpSplitPanel)).BeginInit();
            this.tpSplitPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupControlEventConfiguration)).BeginInit();
            this.groupControlEventConfiguration.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gcEvent_output_configuration)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.eventoutputBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvEvent_output_configuration)).BeginInit();
            this.SuspendLayout();
            // 
            // colid2
            // 
            this.colid2.FieldName = "id";
            this.colid2.Name = "colid2";
            this.colid2.Visible = true;
            this.colid2.VisibleIndex = 0;
            // 
            // colid_read_point
            // 
            this.colid_read_point.FieldName = "id_read_point";
            this.colid_read_point.Name = "colid_read_point";
            this.colid_read_point.Visible = true;
            this.colid_read_point.VisibleIndex = 1;
            // 
            // colpower_level
            // 
            this.colpower_level.FieldName = "power_level";
            this.colpower_level.Name = "colpower_level";
            this.colpower_level.Visible = true;
            this.colpower_level.VisibleIndex = 2;
            // 
            // colname1
            // 
            this.colname1.FieldName = "name";
            this.colname1.Name = "colname1";
            this.colname1.Visible = true;
            this.colname1.VisibleIndex = 3;
            // 
            // coldiscrimination
            // 
            this.coldiscrimination.FieldName = "discrimination";
            this.coldiscrimination.Name = "coldiscrimination";
            this.coldiscrimination.Visible = true;
            this.coldiscrimination.VisibleIndex = 4;
            // 
            // event_outputBindingSource
            // 
            this.event_outputBindingSource.DataSource = typeof(TrackIS.DataModel.event_output);
            // 
            // event_outputBindingNavigator
            // 
            this.event_outputBindingNavigator.AddNewItem = this.bindingNavigatorAddNewItem;
            this.event_outputBindingNavigator.BindingSource = this.event_outputBindingSource;
            this.event_outputBindingNavigator.CountItem = this.bindingNavigatorCountItem;
            this.event_outputBindingNavigator.DeleteItem = this.bindingNavigatorDeleteItem;
            this.event_outputBindingNavigator.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.bindingNavigatorMoveFirstItem,
            this.bindingNavigatorMovePreviousItem,
            this.bindingNavigatorSeparator,
            this.bindingNavigatorPositionItem,
            this.bindingNavigatorCountItem,
            this.bindingNavigatorSeparator1,
            this.bindingNavigatorMoveNextItem,
            this.bindingNavigatorMoveLastItem,
            this.bindingNavigatorSeparator2,
            this.bindingNavigatorAddNewItem,
            this.bindingNavigatorDeleteItem,
            this.event_outputBindingNavigatorSaveItem});
            this.event_outputBindingNavigator.Location = new System.Drawing.Point(2, 23);
            this.event_outputBindingNavigator.MoveFirstItem = this.bindingNavigatorMoveFirstItem;
            this.event_outputBindingNavigator.MoveLastItem = this.bindingNavigatorMoveLastItem;
            this.event_outputBindingNavigator.MoveNextItem = this.bindingNavigatorMoveNextItem;
            this.event_outputBindingNavigator.MovePreviousItem = this.bindingNavigatorMovePreviousItem;
            this.event_outputBindingNavigator.Name = "event_outputBindingNavigator";
            this.event_outputBindingNavigator.PositionItem = this.bindingNavigatorPositionItem;
            this.event_outputBindingNavigator.Size = new System.Drawing.Size(852, 25);
            this.event_outputBindingNavigator.TabIndex = 0;
            this.event_outputBindingNavigator.Text = "bindingNavigator1";
            // 
            // bindingNavigatorAddNewItem
            // 
            this.bindingNavigatorAddNewItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.bindingNavigatorAddNewItem.Image = ((System.Drawing.Image)(resources.GetObject("bindingNavigatorAddNewItem.Image")));
            this.bindingNavigatorAddNewItem.Name = "bindingNavigatorAddNewItem";
            this.bindingNavigatorAddNewItem.RightToLeftAutoMirrorImage = true;
            this.bindingNavigatorAddNewItem.Size = new System.Drawing.Size(23, 22);
            this.bindingNavigatorAddNewItem.Text = "Add new";
            // 
            // bindingNavigatorCountItem
            // 
            this.bindingNavigatorCountItem.Name = "bindingNavigatorCountItem";
            this.bindingNavigatorCountItem.Size = new System.Drawing.Size(35, 22);
            this.bindingNavigatorCountItem.Text = "of {0}";
            this.bindingNavigatorCountItem.ToolTipText = "Total number of items";
            // 
            // bindingNavigatorDeleteItem
            // 
            this.bindingNavigatorDeleteItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.bindingNavigatorDeleteItem.Image = ((System.Drawing.Image)(resources.GetObject("bindingNavigatorDeleteItem.Image")));
            this.bindingNavigatorDeleteItem.Name = "bindingNavigatorDeleteItem";
            this.bindingNavigatorDeleteItem.RightToLeftAutoMirrorImage = true;
            this.bindingNavigatorDeleteItem.Size = new System.Drawing.Size(23, 22);
            this.bindingNavigatorDeleteItem.Text = "Delete";
            // 
            // bindingNavigatorMoveFirstItem
            // 
            this.bindingNavigatorMoveFirstItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.bindingNavigatorMoveFirstItem.Image = ((System.Drawing.Image)(resources.GetObject("bindingNavigatorMoveFirstItem.Image")));
            this.bindingNavigatorMoveFirstItem.Name = "bindingNavigatorMoveFirstItem";
            this.bindingNavigatorMoveFirstItem.RightToLeftAutoMirrorImage = true;
            this.bindingNavigatorMoveFirstItem.Size = new System.Drawing.Size(23, 22);
            this.bindingNavigatorMoveFirstItem.Text = "Move first";
            // 
            // bindingNavigatorMovePreviousItem
            // 
            this.bindingNavigatorMovePreviousItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.bindingNavigatorMovePreviousItem.Image = ((System.Drawing.Image)(resources.GetObject("bindingNavigatorMovePreviousItem.Image")));
            this.bindingNavigatorMovePreviousItem.Name = "bindingNavigatorMovePreviousItem";
            this.bindingNavigatorMovePreviousItem.RightToLeftAutoMirrorImage = true;
            this.bindingNavigatorMovePreviousItem.Size = new System.Drawing.Size(23, 22);
            this.bindingNavigatorMovePreviousItem.Text = "Move previous";
            // 
            // bindingNavigatorSeparator
            // 
            this.bindingNavigatorSeparator.Name = "bindingNavigatorSeparator";
            this.bindingNavigatorSeparator.Size = new System.Drawing.Size(6, 25);
            // 
            // bindingNavigatorPositionItem
            // 
            this.bindingNavigatorPositionItem.AccessibleName = "Position";
            this.bindingNavigatorPositionItem.AutoSize = false;
            this.bindingNavigatorPositionItem.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.bindingNavigatorPositionItem.Name = "bindingNavigatorPositionItem";
            this.bindingNavigatorPositionItem.Size = new System.Drawing.Size(50, 23);
            this.bindingNavigatorPositionItem.Text = "0";
            this.bindingNavigatorPositionItem.ToolTipText = "Current position";
            // 
            // bindingNavigatorSeparator1
            // 
            this.bindingNavigatorSeparator1.Name = "bindingNavigatorSeparator1";
            this.bindingNavigatorSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // bindingNavigatorMoveNextItem
            // 
            this.bindingNavigatorMoveNextItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.bindingNavigatorMoveNextItem.Image = ((System.Drawing.Image)(resources.GetObject("bindingNavigatorMoveNextItem.Image")));
            this.bindingNavigatorMoveNextItem.Name = "bindingNavigatorMoveNextItem";
            this.bindingNavigatorMoveNextItem.RightToLeftAutoMirrorImage = true;
            this.bindingNavigatorMoveNextItem.Size = new System.Drawing.Size(23, 22);
            this.bindingNavigatorMoveNextItem.Text = "Move next";
            // 
            // bindingNavigatorMoveLastItem
            // 
            this.bindingNavigatorMoveLastItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.bindingNavigatorMoveLastItem.Image = ((System.Drawing.Image)(resources.GetObject("bindingNavigatorMoveLastItem.Image")));
            this.bindingNavigatorMoveLastItem.Name = "bindingNavigatorMoveLastItem";
            this.bindingNavigatorMoveLastItem.RightToLeftAutoMirrorImage = true;
            this.bindingNavigatorMoveLastItem.Size = new System.Drawing.Size(23, 22);
            this.bindingNavigatorMoveLastItem.Text = "Move last";
            // 
            // bindingNavigatorSeparator2
            // 
            this.bindingNavigatorSeparator2.Name = "bindingNavigatorSeparator2";
            this.bindingNavigatorSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // event_outputBindingNavigatorSaveItem
            // 
            this.event_outputBindingNavigatorSaveItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.event_outputBindingNavigatorSaveItem.Image = ((System.Drawing.Image)(resources.GetObject("event_outputBindingNavigatorSaveItem.Image")));
            this.event_outputBindingNavigatorSaveItem.Name = "event_outputBindingNavigatorSaveItem";
            this.event_outputBindingNavigatorSaveItem.Size = new System.Drawing.Size(23, 22);
            this.event_outputBindingNavigatorSaveItem.Text = "Save Data";
            this.event_outputBindingNavigatorSaveItem.Click += new System.EventHandler(this.event_outputBindingNavigatorSaveItem_Click);
            // 
            // event_outputGridControl
            // 
            this.event_outputGridControl.DataSource = this.event_outputBindingSource;
            this.event_outputGridControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.event_outputGridControl.Location = new System.Drawing.Point(2, 48);
            this.event_outputGridControl.MainView = this.gridViewEventOutput;
            this.event_outputGridControl.Name = "event_outputGridControl";
            this.event_outputGridControl.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemTextEdit1});
            this.event_outputGridControl.Size = new System.Drawing.Size(852, 186);
            this.event_outputGridControl.TabIndex = 1;
            this.event_outputGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridViewEventOutput});
            // 
            // gridViewEventOutput
            // 
            this.gridViewEventOutput.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colid1,
            this.colname,
            this.coldb_connection_string,
            this.coldb_query,
            this.coldb_values,
            this.colsiemens_IPv4,
            this.colsiemens_data_value,
            this.colreader_io_state,
            this.colweb_service_address,
            this.colweb_service_JSON_Keys,
            this.colweb_service_JSON_values,
            this.colid_output_event_type,
            this.colweb_event_endpoint1,
            this.colweb_event_url_keys1,
            this.colweb_event_url_values1,
            this.colweb_event_query_keys1,
            this.colweb_event_query_values1,
            this.colweb_event_JSON_keys1,
            this.colweb_event_JSON_values1,
            this.colid_web_event_request_type1,
            this.coloutput_event_type1,
            this.colweb_event_headers_values,
            this.colweb_event_headers_keys});
            this.gridViewEventOutput.GridControl = this.event_outputGridControl;
            this.gridViewEventOutput.Name = "gridViewEventOutput";
            this.gridViewEventOutput.OptionsView.ShowGroupPanel = false;
            this.gridViewEventOutput.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(this.gridViewEventOutput_SelectionChanged);
            this.gridViewEventOutput.RowUpdated += new DevExpress.XtraGrid.Views.Base.RowObjectEventHandler(this.gridViewEventOutput_RowUpdated);
            // 
            // colid1
            // 
            this.colid1.FieldName = "id";
            this.colid1.Name = "colid1";
            this.colid1.Visible = true;
            this.colid1.VisibleIndex = 0;
            // 
            // colname
            // 
            this.colname.FieldName = "name";
            this.colname.Name = "colname";
            this.colname.Visible = true;
            this.colname.VisibleIndex = 1;
            // 
            // coldb_connection_string
            // 
            this.coldb_connection_string.FieldName = "db_connection_string";
            this.coldb_connection_string.Name = "coldb_connection_string";
            this.coldb_connection_string.Visible = true;
            this.coldb_connection_string.VisibleIndex = 2;
            // 
            // coldb_query
            // 
            this.coldb_query.FieldName = "db_query";
            this.coldb_query.Name = "coldb_query";
            this.coldb_query.Visible = true;
            this.coldb_query.VisibleIndex = 3;
            // 
            // coldb_values
            // 
            this.coldb_values.FieldName = "db_values";
            this.coldb_values.Name = "coldb_values";
            this.coldb_values.Visible = true;
            this.coldb_values.VisibleIndex = 4;
            // 
            // colsiemens_IPv4
            // 
            this.colsiemens_IPv4.FieldName = "siemens_IPv4";
            this.colsiemens_IPv4.Name = "colsiemens_IPv4";
            this.colsiemens_IPv4.Visible = true;
            this.colsiemens_IPv4.VisibleIndex = 5;
            // 
            // colsiemens_data_value
            // 
            this.colsiemens_data_value.FieldName = "siemens_data_value";
            this.colsiemens_data_value.Name = "colsiemens_data_value";
            this.colsiemens_data_value.Visible = true;
            this.colsiemens_data_value.VisibleIndex = 6;
            // 
            // colreader_io_state
            // 
            this.colreader_io_state.FieldName = "reader_io_state";
            this.colreader_io_state.Name = "colreader_io_state";
            this.colreader_io_state.Visible = true;
            this.colreader_io_state.VisibleIndex = 7;
            // 
            // colweb_service_address
            // 
            this.colweb_service_address.FieldName = "web_service_address";
            this.colweb_service_address.Name = "colweb_service_address";
            this.colweb_service_address.Visible = true;
            this.colweb_service_address.VisibleIndex = 8;
            // 
            // colweb_service_JSON_Keys
            // 
            this.colweb_service_JSON_Keys.FieldName = "web_service_JSON_Keys";
            this.colweb_service_JSON_Keys.Name = "colweb_service_JSON_Keys";
            this.colweb_service_JSON_Keys.Visible = true;
            this.colweb_service_JSON_Keys.VisibleIndex = 9;
            // 
            // colweb_service_JSON_values
            // 
            this.colweb_service_JSON_values.FieldName = "web_service_JSON_values";
            this.colweb_service_JSON_values.Name = "colweb_service_JSON_values";
            this.colweb_service_JSON_values.Visible = true;
            this.colweb_service_JSON_values.VisibleIndex = 10;
            // 
            // colid_output_event_type
            // 
            this.colid_output_event_type.FieldName = "id_output_event_type";
            this.colid_output_event_type.Name = "colid_output_event_type";
            this.colid_output_event_type.Visible = true;
            this.colid_output_event_type.VisibleIndex = 11;
            // 
            // colweb_event_endpoint1
            // 
            this.colweb_event_endpoint1.FieldName = "web_event_endpoint";
            this.colweb_event_endpoint1.Name = "colweb_event_endpoint1";
            this.colweb_event_endpoint1.Visible = true;
            this.colweb_event_endpoint1.VisibleIndex = 12;
            // 
            // colweb_event_url_keys1
            // 
            this.colweb_event_url_keys1.FieldName = "web_event_url_keys";
            this.colweb_event_url_keys1.Name = "colweb_event_url_keys1";
            this.colweb_event_url_keys1.Visible = true;
            this.colweb_event_url_keys1.VisibleIndex = 13;
            // 
            // colweb_event_url_values1
            // 
            this.colweb_event_url_values1.FieldName = "web_event_url_values";
            this.colweb_event_url_values1.Name = "colweb_event_url_values1";
            this.colweb_event_url_values1.Visible = true;
            this.colweb_event_url_values1.VisibleIndex = 14;
            // 
            // colweb_event_query_keys1
            // 
            this.colweb_event_query_keys1.FieldName = "web_event_query_keys";
            this.colweb_event_query_keys1.Name = "colweb_event_query_keys1";
            this.colweb_event_query_keys1.Visible = true;
            this.colweb_event_query_keys1.VisibleIndex = 15;
            // 
            // colweb_event_query_values1
            // 
            this.colweb_event_query_values1.FieldName = "web_event_query_values";
            this.colweb_event_query_values1.Name = "colweb_event_query_values1";
            this.colweb_event_query_values1.Visible = true;
            this.colweb_event_query_values1.VisibleIndex = 16;
            // 
            // colweb_event_JSON_keys1
            // 
            this.colweb_event_JSON_keys1.FieldName = "web_event_JSON_keys";
            this.colweb_event_JSON_keys1.Name = "colweb_event_JSON_keys1";
            this.colweb_event_JSON_keys1.Visible = true;
            this.colweb_event_JSON_keys1.VisibleIndex = 17;
            // 
            // colweb_event_JSON_values1
            // 
            this.colweb_event_JSON_values1.FieldName = "web_event_JSON_values";
            this.colweb_event_JSON_values1.Name = "colweb_event_JSON_values1";
            this.colweb_event_JSON_values1.Visible = true;
            this.colweb_event_JSON_values1.VisibleIndex = 18;
            // 
            // colid_web_event_request_type1
            // 
            this.colid_web_event_request_type1.FieldName = "id_web_event_request_type";
            this.colid_web_event_request_type1.Name = "colid_web_event_request_type1";
            this.colid_web_event_request_type1.Visible = true;
            this.colid_web_event_request_type1.VisibleIndex = 19;
            // 
            // coloutput_event_type1
            // 
            this.coloutput_event_type1.FieldName = "output_event_type";
            this.coloutput_event_type1.Name = "coloutput_event_type1";
            this.coloutput_event_type1.Visible = true;
            this.coloutput_event_type1.VisibleIndex = 20;
            // 
            // repositoryItemTextEdit1
            // 
            this.repositoryItemTextEdit1.AutoHeight = false;
            this.repositoryItemTextEdit1.Name = "repositoryItemTextEdit1";
            // 
            // groupControlEventOutput
            // 
            this.tpSplitPanel.SetColumn(this.groupControlEventOutput, 0);
            this.groupControlEventOutput.Controls.Add(this.event_outputGridControl);
            this.groupControlEventOutput.Controls.Add(this.event_outputBindingNavigator);
            this.groupControlEventOutput.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupControlEventOutput.Location = new System.Drawing.Point(3, 3);
            this.groupControlEventOutput.Name = "groupControlEventOutput";
            this.tpSplitPanel.SetRow(this.groupControlEventOutput, 0);
            this.groupControlEventOutput.Size = new System.Drawing.Size(856, 236);
            this.groupControlEventOutput.TabIndex = 2;
            this.groupControlEventOutput.Text = "Izhodni dogodki";
            // 
            // tpSplitPanel
            // 
            this.tpSplitPanel.Columns.AddRange(new DevExpress.Utils.Layout.TablePanelColumn[] {
            new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 5F)});
            this.tpSplitPanel.Controls.Add(this.groupControlEventOutput);
            this.tpSplitPanel.Controls.Add(this.groupControlEventConfiguration);
            this.tpSplitPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tpSplitPanel.Location = new System.Drawing.Point(0, 0);
            this.tpSplitPanel.Name = "tpSplitPanel";
            this.tpSplitPanel.Rows.AddRange(new DevExpress.Utils.Layout.TablePanelRow[] {
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 50F),
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 50F)});
            this.tpSplitPanel.Size = new System.Drawing.Size(862, 484);
            this.tpSplitPanel.TabIndex = 6;
            // 
            // groupControlEventConfiguration
            // 
            this.tpSplitPanel.SetColumn(this.groupControlEventConfiguration, 0);
            this.groupControlEventConfiguration.Controls.Add(this.gcEvent_output_configuration);
            this.groupControlEventConfiguration.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupControlEventConfiguration.Location = new System.Drawing.Point(3, 245);
            this.groupControlEventConfiguration.Name = "groupControlEventConfiguration";
            this.tpSplitPanel.SetRow(this.groupControlEventConfiguration, 1);
            this.groupControlEventConfiguration.Size = new System.Drawing.Size(856, 236);
            this.groupControlEventConfiguration.TabIndex = 4;
            this.groupControlEventConfiguration.Text = "Konfiguracija izbranega dogodka";
            // 
            // gcEvent_output_configuration
            // 
            this.gcEvent_output_configuration.DataSource = this.eventoutputBindingSource;
            this.gcEvent_output_configuration.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gcEvent_output_configuration.Location = new System.Drawing.Point(2, 23);
            this.gcEvent_output_configuration.MainView = this.gvEvent_output_configuration;
            this.gcEvent_output_configuration.Name = "gcEvent_output_configuration";
            this.gcEvent_output_configuration.Size = new System.Drawing.Size(852, 211);
            this.gcEvent_output_configuration.TabIndex = 2;
            this.gcEvent_output_configuration.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvEvent_output_configuration});
            // 
            // eventoutputBindingSource
            // 
            this.eventoutputBindingSource.DataSource = typeof(TrackIS.DataModel.event_output);
            // 
            // gvEvent_output_configuration
            // 
            this.gvEvent_output_configuration.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colid,
            this.colname2,
            this.coldb_connection_string1,
            this.coldb_query1,
            this.coldb_values1,
            this.colsiemens_IPv41,
            this.colsiemens_data_value1,
            this.colreader_io_state1,
            this.colweb_service_address1,
            this.colweb_service_JSON_Keys1,
            this.colweb_service_JSON_values1,
            this.colid_output_event_type1,
            this.colweb_event_endpoint,
            this.colweb_event_url_keys,
            this.colweb_event_url_values,
            this.colweb_event_query_keys,
            this.colweb_event_query_values,
            this.colweb_event_headers_keys1,
            this.colweb_event_headers_values1,
            this.colweb_event_JSON_keys,
            this.colweb_event_JSON_values,
            this.colid_web_event_request_type,
            this.coloutput_event_type});
            this.gvEvent_output_configuration.GridControl = this.gcEvent_output_configuration;
            this.gvEvent_output_configuration.Name = "gvEvent_output_configuration";
            this.gvEvent_output_configuration.OptionsView.ShowGroupPanel = false;
            // 
            // colid
            // 
            this.colid.FieldName = "id";
            this.colid.Name = "colid";
            this.colid.Visible = true;
            this.colid.VisibleIndex = 0;
            // 
            // colname2
            // 
            this.colname2.FieldName = "name";
            this.colname2.Name = "colname2";
            this.colname2.Visible = true;
            this.colname2.VisibleIndex = 1;
            // 
            // coldb_connection_string1
            // 
            this.coldb_connection_string1.FieldName = "db_connection_string";
            this.coldb_connection_string1.Name = "coldb_connection_string1";
            this.coldb_connection_string1.Visible = true;
            this.coldb_connection_string1.VisibleIndex = 2;
            // 
            // coldb_query1
            // 
            this.coldb_query1.FieldName = "db_query";
            this.coldb_query1.Name = "coldb_query1";
            this.coldb_query1.Visible = true;
            this.coldb_query1.VisibleIndex = 3;
            // 
            // coldb_values1
            // 
            this.coldb_values1.FieldName = "db_values";
            this.coldb_values1.Name = "coldb_values1";
            this.coldb_values1.Visible = true;
            this.coldb_values1.VisibleIndex = 4;
            // 
            // colsiemens_IPv41
            // 
            this.colsiemens_IPv41.FieldName = "siemens_IPv4";
            this.colsiemens_IPv41.Name = "colsiemens_IPv41";
            this.colsiemens_IPv41.Visible = true;
            this.colsiemens_IPv41.VisibleIndex = 5;
            // 
            // colsiemens_data_value1
            // 
            this.colsiemens_data_value1.FieldName = "siemens_data_value";
            this.colsiemens_data_value1.Name = "colsiemens_data_value1";
            this.colsiemens_data_value1.Visible = true;
            this.colsiemens_data_value1.VisibleIndex = 6;
            // 
            // colreader_io_state1
            // 
            this.colreader_io_state1.FieldName = "reader_io_state";
            this.colreader_io_state1.Name = "colreader_io_state1";
            this.colreader_io_state1.Visible = true;
            this.colreader_io_state1.VisibleIndex = 7;
            // 
            // colweb_service_address1
            // 
            this.colweb_service_address1.FieldName = "web_service_address";
            this.colweb_service_address1.Name = "colweb_service_address1";
            this.colweb_service_address1.Visible = true;
            this.colweb_service_address1.VisibleIndex = 8;
            // 
            // colweb_service_JSON_Keys1
            // 
            this.colweb_service_JSON_Keys1.FieldName = "web_service_JSON_Keys";
            this.colweb_service_JSON_Keys1.Name = "colweb_service_JSON_Keys1";
            this.colweb_service_JSON_Keys1.Visible = true;
            this.colweb_service_JSON_Keys1.VisibleIndex = 9;
            // 
            // colweb_service_JSON_values1
            // 
            this.colweb_service_JSON_values1.FieldName = "web_service_JSON_values";
            this.colweb_service_JSON_values1.Name = "colweb_service_JSON_values1";
            this.colweb_service_JSON_values1.Visible = true;
            this.colweb_service_JSON_values1.VisibleIndex = 10;
            // 
            // colid_output_event_type1
            // 
            this.colid_output_event_type1.FieldName = "id_output_event_type";
            this.colid_output_event_type1.Name = "colid_output_event_type1";
            this.colid_output_event_type1.Visible = true;
            this.colid_output_event_type1.VisibleIndex = 11;
            // 
            // colweb_event_endpoint
            // 
            this.colweb_event_endpoint.FieldName = "web_event_endpoint";
            this.colweb_event_endpoint.Name = "colweb_event_endpoint";
            this.colweb_event_endpoint.Visible = true;
            this.colweb_event_endpoint.VisibleIndex = 12;
            // 
            // colweb_event_url_keys
            // 
            this.colweb_event_url_keys.FieldName = "web_event_url_keys";
            this.colweb_event_url_keys.Name = "colweb_event_url_keys";
            this.colweb_event_url_keys.Visible = true;
            this.colweb_event_url_keys.VisibleIndex = 13;
            // 
            // colweb_event_url_values
            // 
            this.colweb_event_url_values.FieldName = "web_event_url_values";
            this.colweb_event_url_values.Name = "colweb_event_url_values";
            this.colweb_event_url_values.Visible = true;
            this.colweb_event_url_values.VisibleIndex = 14;
            // 
            // colweb_event_query_keys
            // 
            this.colweb_event_query_keys.FieldName = "web_event_query_keys";
            this.colweb_event_query_keys.Name = "colweb_event_query_keys";
            this.colweb_event_query_keys.Visible = true;
            this.colweb_event_query_keys.VisibleIndex = 15;
            // 
            // colweb_event_query_values
            // 
            this.colweb_event_query_values.FieldName = "web_event_query_values";
            this.colweb_event_query_values.Name = "colweb_event_query_values";
            this.colweb_event_query_values.Visible = true;
            this.colweb_event_query_values.VisibleIndex = 18;
            // 
            // colweb_event_JSON_keys
            // 
            this.colweb_event_JSON_keys.FieldName = "web_event_JSON_keys";
            this.colweb_event_JSON_keys.Name = "colweb_event_JSON_keys";
            this.colweb_event_JSON_keys.Visible = true;
            this.colweb_event_JSON_keys.VisibleIndex = 19;
            // 
            // colweb_event_JSON_values
            // 
            this.colweb_event_JSON_values.FieldName = "web_event_JSON_values";
            this.colweb_event_JSON_values.Name = "colweb_event_JSON_values";
            this.colweb_event_JSON_values.Visible = true;
            this.colweb_event_JSON_values.VisibleIndex = 20;
            // 
            // colid_web_event_request_type
            // 
            this.colid_web_event_request_type.FieldName = "id_web_event_request_type";
            this.colid_web_event_request_type.Name = "colid_web_event_request_type";
            this.colid_web_event_request_type.Visible = true;
            this.colid_web_event_request_type.VisibleIndex = 21;
            // 
            // coloutput_event_type
            // 
            this.coloutput_event_type.FieldName = "output_event_type";
            this.coloutput_event_type.Name = "coloutput_event_type";
            this.coloutput_event_type.Visible = true;
            this.coloutput_event_type.VisibleIndex = 22;
            // 
            // colweb_event_headers_keys
            // 
            this.colweb_event_headers_keys.FieldName = "web_event_headers_keys";
            this.colweb_event_headers_keys.Name = "colweb_event_headers_keys";
            this.colweb_event_headers_keys.Visible = true;
            this.colweb_event_headers_keys.VisibleIndex = 22;
            // 
            // colweb_event_headers_values
            // 
            this.colweb_event_headers_values.FieldName = "web_event_headers_values";
            this.colweb_event_headers_values.Name = "colweb_event_headers_values";
            this.colweb_event_headers_values.Visible = true;
            this.colweb_event_headers_values.VisibleIndex = 21;
            // 
            // colweb_event_headers_keys1
            // 
            this.colweb_event_headers_keys1.FieldName = "web_event_headers_keys";
            this.colweb_event_headers_keys1.Name = "colweb_event_headers_keys1";
            this.colweb_event_headers_keys1.Visible = true;
            this.colweb_event_headers_keys1.VisibleIndex = 16;
            // 
            // colweb_event_headers_values1
            // 
            this.colweb_event_headers_values1.FieldName = "web_event_headers_values";
            this.colweb_event_headers_values1.Name = "colweb_event_headers_values1";
            this.colweb_event_headers_values1.Visible = true;
            this.colweb_event_headers_values1.VisibleIndex = 17;
            // 
            // OutputEventConfiguration
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(862, 484);
            this.Controls.Add(this.tpSplitPanel);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "OutputEventConfiguration";
            this.Text = "TrackIS Nastavitve";
            this.Load += new System.EventHandler(this.Settings_Load);
            ((System.ComponentModel.ISupportInitialize)(this.event_outputBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.event_outputBindingNavigator)).EndInit();
            this.event_outputBindingNavigator.ResumeLayout(false);
            this.event_outputBindingNavigator.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.event_outputGridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewEventOutput)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupControlEventOutput)).EndInit();
            this.groupControlEventOutput.ResumeLayout(false);
            this.groupControlEventOutput.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tpSplitPanel)).EndInit();
            this.tpSplitPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.groupControlEventConfiguration)).EndInit();
            this.groupControlEventConfiguration.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gcEvent_output_configuration)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.eventoutputBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvEvent_output_configuration)).EndInit();
            this.ResumeLayout(false);

        }

        private DevExpress.XtraGrid.Columns.GridColumn colid2;
        private DevExpress.XtraGrid.Columns.GridColumn colid_read_point;
        private DevExpress.XtraGrid.Columns.GridColumn colpower_level;
        private DevExpress.XtraGrid.Columns.GridColumn colname1;
        private DevExpress.XtraGrid.Columns.GridColumn coldiscrimination;
        private System.Windows.Forms.BindingSource event_outputBindingSource;
        private System.Windows.Forms.BindingNavigator event_outputBindingNavigator;
        private System.Windows.Forms.ToolStripButton bindingNavigatorAddNewItem;
        private System.Windows.Forms.ToolStripLabel bindingNavigatorCountItem;
        private System.Windows.Forms.ToolStripButton bindingNavigatorDeleteItem;
        private System.Windows.Forms.ToolStripButton bindingNavigatorMoveFirstItem;
        private System.Windows.Forms.ToolStripButton bindingNavigatorMovePreviousItem;
        private System.Windows.Forms.ToolStripSeparator bindingNavigatorSeparator;
        private System.Windows.Forms.ToolStripTextBox bindingNavigatorPositionItem;
        private System.Windows.Forms.ToolStripSeparator bindingNavigatorSeparator1;
        private System.Windows.Forms.ToolStripButton bindingNavigatorMoveNextItem;
        private System.Windows.Forms.ToolStripButton bindingNavigatorMoveLastItem;
        private System.Windows.Forms.ToolStripSeparator bindingNavigatorSeparator2;
        private System.Windows.Forms.ToolStripButton event_outputBindingNavigatorSaveItem;
        private DevExpress.XtraGrid.GridControl event_outputGridControl;
        private DevExpress.XtraGrid.Views.Grid.GridView gridViewEventOutput;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit1;
        private DevExpress.XtraEditors.GroupControl groupControlEventOutput;
        private DevExpress.Utils.Layout.TablePanel tpSplitPanel;
        private DevExpress.XtraEditors.GroupControl groupControlEventConfiguration;
        private DevExpress.XtraGrid.GridControl gcEvent_output_configuration;
        private DevExpress.XtraGrid.Views.Grid.GridView gvEvent_output_configuration;
        private System.Windows.Forms.BindingSource eventoutputBindingSource;
        private DevExpress.XtraGrid.Columns.GridColumn colid1;
        private DevExpress.XtraGrid.Columns.GridColumn colname;
        private DevExpress.XtraGrid.Columns.GridColumn coldb_connection_string;
        private DevExpress.XtraGrid.Columns.GridColumn coldb_query;
        private DevExpress.XtraGrid.Columns.GridColumn coldb_values;
        private DevExpress.XtraGrid.Columns.GridColumn colsiemens_IPv4;
        private DevExpress.XtraGrid.Columns.GridColumn colsiemens_data_value;
        private DevExpress.XtraGrid.Columns.GridColumn colreader_io_state;
        private DevExpress.XtraGrid.Columns.GridColumn colweb_service_address;
        private DevExpress.XtraGrid.Columns.GridColumn colweb_service_JSON_Keys;
        private DevExpress.XtraGrid.Columns.GridColumn colweb_service_JSON_values;
        private DevExpress.XtraGrid.Columns.GridColumn colid_output_event_type;
        private DevExpress.XtraGrid.Columns.GridColumn colweb_event_endpoint1;
        private DevExpress.XtraGrid.Columns.GridColumn colweb_event_url_keys1;
        private DevExpress.XtraGrid.Columns.GridColumn colweb_event_url_values1;
        private DevExpress.XtraGrid.Columns.GridColumn colweb_event_query_keys1;
        private DevExpress.XtraGrid.Columns.GridColumn colweb_event_query_values1;
        private DevExpress.XtraGrid.Columns.GridColumn colweb_event_JSON_keys1;
        private DevExpress.XtraGrid.Columns.GridColumn colweb_event_JSON_values1;
        private DevExpress.XtraGrid.Columns.GridColumn colid_web_event_request_type1;
        private DevExpress.XtraGrid.Columns.GridColumn coloutput_event_type1;
        private DevExpress.XtraGrid.Columns.GridColumn colid;
        private DevExpress.XtraGrid.Columns.GridColumn colname2;
        private DevExpress.XtraGrid.Columns.GridColumn coldb_connection_string1;
        private DevExpress.XtraGrid.Columns.GridColumn coldb_query1;
        private DevExpress.XtraGrid.Columns.GridColumn coldb_values1;
        private DevExpress.XtraGrid.Columns.GridColumn colsiemens_IPv41;
        private DevExpress.XtraGrid.Columns.GridColumn colsiemens_data_value1;
        private DevExpress.XtraGrid.Columns.GridColumn colreader_io_state1;
        private DevExpress.XtraGrid.Columns.GridColumn colweb_service_address1;
        private DevExpress.XtraGrid.Columns.GridColumn colweb_service_JSON_Keys1;
        private DevExpress.XtraGrid.Columns.GridColumn colweb_service_JSON_values1;
        private DevExpress.XtraGrid.Columns.GridColumn colid_output_event_type1;
        private DevExpress.XtraGrid.Columns.GridColumn colweb_event_endpoint;
        private DevExpress.XtraGrid.Columns.GridColumn colweb_event_url_keys;
        private DevExpress.XtraGrid.Columns.GridColumn colweb_event_url_values;
        private DevExpress.XtraGrid.Columns.GridColumn colweb_event_query_keys;
        private DevExpress.XtraGrid.Columns.GridColumn colweb_event_query_values;
        private DevExpress.XtraGrid.Columns.GridColumn colweb_event_JSON_keys;
        private DevExpress.XtraGrid.Columns.GridColumn colweb_event_JSON_values;
        private DevExpress.XtraGrid.Columns.GridColumn colid_web_event_request_type;
        private DevExpress.XtraGrid.Columns.GridColumn coloutput_event_type;
        private DevExpress.XtraGrid.Columns.GridColumn colweb_event_headers_values;
        private DevExpress.XtraGrid.Columns.GridColumn colweb_event_headers_keys;
        private DevExpress.XtraGrid.Columns.GridColumn colweb_event_headers_keys1;
        private DevExpress.XtraGrid.Columns.GridColumn colweb_event_headers_values1;
    }
}
