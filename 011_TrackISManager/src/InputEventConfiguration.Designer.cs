namespace TrackIS.Manager
{
    partial class InputEventConfiguration
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InputEventConfiguration));
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions1 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject3 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject4 = new DevExpress.Utils.SerializableAppearanceObject();
            this.event_inputBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.event_inputBindingNavigator = new System.Windows.Forms.BindingNavigator(this.components);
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
            this.event_inputBindingNavigatorSaveItem = new System.Windows.Forms.ToolStripButton();
            this.event_inputGridControl = new DevExpress.XtraGrid.GridControl();
            this.gridViewEventInput = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colid_input_event_type = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colname = new DevExpress.XtraGrid.Columns.GridColumn();
            this.coldb_connection_string = new DevExpress.XtraGrid.Columns.GridColumn();
            this.coldb_trigger_query = new DevExpress.XtraGrid.Columns.GridColumn();
            this.coldb_trigger_value = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colsiemens_IPv4 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colsiemens_field_definition = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colsiemens_data_trigger_value = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colreader_io_port_number = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colreader_io_trigger_value = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colWCF_service_trigger_value = new DevExpress.XtraGrid.Columns.GridColumn();
            this.coltrigger_rfid_reading = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colmulti_gpio_event_event_id1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colmulti_gpio_event_event_sequence_matters1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcEvent_input_configuration = new DevExpress.XtraGrid.GridControl();
            this.gvEvent_input_configuration = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gridColumn1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn2 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn3 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn4 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn6 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn5 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn10 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn11 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn12 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn13 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn14 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn15 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colmulti_gpio_event_event_id = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemButtonEditGPI = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
            this.colmulti_gpio_event_event_sequence_matters = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colsiemens_vartype = new DevExpress.XtraGrid.Columns.GridColumn();
            this.groupControlEventInputs = new DevExpress.XtraEditors.GroupControl();
            this.tpSplitPanel = new DevExpress.Utils.Layout.TablePanel();
            this.groupControlEventConfiguration = new DevExpress.XtraEditors.GroupControl();
            this.colsiemens_vartype1 = new DevExpress.XtraGrid.Columns.GridColumn();
            ((System.ComponentModel.ISupportInitialize)(this.event_inputBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.event_inputBindingNavigator)).BeginInit();
            this.event_inputBindingNavigator.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.event_inputGridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewEventInput)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gcEvent_input_configuration)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvEvent_input_configuration)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemButtonEditGPI)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupControlEventInputs)).BeginInit();
            this.groupControlEventInputs.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tpSplitPanel)).BeginInit();
            this.tpSplitPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupControlEventConfiguration)).BeginInit();
            this.groupControlEventConfiguration.SuspendLayout();
            this.SuspendLayout();
            // 
            // event_inputBindingSource
            // 
            this.event_inputBindingSource.DataSource = typeof(TrackIS.DataModel.event_input);
            // 
            // event_inputBindingNavigator
            // 
            this.event_inputBindingNavigator.AddNewItem = this.bindingNavigatorAddNewItem;
            this.event_inputBindingNavigator.BindingSource = this.event_inputBindingSource;
            this.event_inputBindingNavigator.CountItem = this.bindingNavigatorCountItem;
            this.event_inputBindingNavigator.DeleteItem = this.bindingNavigatorDeleteItem;
            this.event_inputBindingNavigator.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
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
            this.event_inputBindingNavigatorSaveItem});
            this.event_inputBindingNavigator.Location = new System.Drawing.Point(2, 23);
            this.event_inputBindingNavigator.MoveFirstItem = this.bindingNavigatorMoveFirstItem;
            this.event_inputBindingNavigator.MoveLastItem = this.bindingNavigatorMoveLastItem;
            this.event_inputBindingNavigator.MoveNextItem = this.bindingNavigatorMoveNextItem;
            this.event_inputBindingNavigator.MovePreviousItem = this.bindingNavigatorMovePreviousItem;
            this.event_inputBindingNavigator.Name = "event_inputBindingNavigator";
            this.event_inputBindingNavigator.PositionItem = this.bindingNavigatorPositionItem;
            this.event_inputBindingNavigator.Size = new System.Drawing.Size(1476, 25);
            this.event_inputBindingNavigator.TabIndex = 0;
            this.event_inputBindingNavigator.Text = "bindingNavigator1";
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
            // event_inputBindingNavigatorSaveItem
            // 
            this.event_inputBindingNavigatorSaveItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.event_inputBindingNavigatorSaveItem.Image = ((System.Drawing.Image)(resources.GetObject("event_inputBindingNavigatorSaveItem.Image")));
            this.event_inputBindingNavigatorSaveItem.Name = "event_inputBindingNavigatorSaveItem";
            this.event_inputBindingNavigatorSaveItem.Size = new System.Drawing.Size(23, 22);
            this.event_inputBindingNavigatorSaveItem.Text = "Save Data";
            this.event_inputBindingNavigatorSaveItem.Click += new System.EventHandler(this.event_inputBindingNavigatorSaveItem_Click);
            // 
            // event_inputGridControl
            // 
            this.event_inputGridControl.DataSource = this.event_inputBindingSource;
            this.event_inputGridControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.event_inputGridControl.Location = new System.Drawing.Point(2, 48);
            this.event_inputGridControl.MainView = this.gridViewEventInput;
            this.event_inputGridControl.Name = "event_inputGridControl";
            this.event_inputGridControl.Size = new System.Drawing.Size(1476, 328);
            this.event_inputGridControl.TabIndex = 1;
            this.event_inputGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridViewEventInput});
            // 
            // gridViewEventInput
            // 
            this.gridViewEventInput.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colid_input_event_type,
            this.colname,
            this.coldb_connection_string,
            this.coldb_trigger_query,
            this.coldb_trigger_value,
            this.colsiemens_IPv4,
            this.colsiemens_field_definition,
            this.colsiemens_data_trigger_value,
            this.colreader_io_port_number,
            this.colreader_io_trigger_value,
            this.colWCF_service_trigger_value,
            this.coltrigger_rfid_reading,
            this.colmulti_gpio_event_event_id1,
            this.colmulti_gpio_event_event_sequence_matters1,
            this.colsiemens_vartype1});
            this.gridViewEventInput.GridControl = this.event_inputGridControl;
            this.gridViewEventInput.Name = "gridViewEventInput";
            this.gridViewEventInput.OptionsDetail.ShowDetailTabs = false;
            this.gridViewEventInput.OptionsView.ShowDetailButtons = false;
            this.gridViewEventInput.OptionsView.ShowGroupPanel = false;
            this.gridViewEventInput.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(this.gridViewEventInput_SelectionChanged);
            // 
            // colid_input_event_type
            // 
            this.colid_input_event_type.FieldName = "id_input_event_type";
            this.colid_input_event_type.Name = "colid_input_event_type";
            this.colid_input_event_type.Visible = true;
            this.colid_input_event_type.VisibleIndex = 0;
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
            this.coldb_connection_string.VisibleIndex = 3;
            // 
            // coldb_trigger_query
            // 
            this.coldb_trigger_query.FieldName = "db_trigger_query";
            this.coldb_trigger_query.Name = "coldb_trigger_query";
            this.coldb_trigger_query.Visible = true;
            this.coldb_trigger_query.VisibleIndex = 4;
            // 
            // coldb_trigger_value
            // 
            this.coldb_trigger_value.FieldName = "db_trigger_value";
            this.coldb_trigger_value.Name = "coldb_trigger_value";
            this.coldb_trigger_value.Visible = true;
            this.coldb_trigger_value.VisibleIndex = 5;
            // 
            // colsiemens_IPv4
            // 
            this.colsiemens_IPv4.FieldName = "siemens_IPv4";
            this.colsiemens_IPv4.Name = "colsiemens_IPv4";
            this.colsiemens_IPv4.Visible = true;
            this.colsiemens_IPv4.VisibleIndex = 6;
            // 
            // colsiemens_field_definition
            // 
            this.colsiemens_field_definition.FieldName = "siemens_field_definition";
            this.colsiemens_field_definition.Name = "colsiemens_field_definition";
            this.colsiemens_field_definition.Visible = true;
            this.colsiemens_field_definition.VisibleIndex = 11;
            // 
            // colsiemens_data_trigger_value
            // 
            this.colsiemens_data_trigger_value.FieldName = "siemens_data_trigger_value";
            this.colsiemens_data_trigger_value.Name = "colsiemens_data_trigger_value";
            this.colsiemens_data_trigger_value.Visible = true;
            this.colsiemens_data_trigger_value.VisibleIndex = 7;
            // 
            // colreader_io_port_number
            // 
            this.colreader_io_port_number.FieldName = "reader_io_port_number";
            this.colreader_io_port_number.Name = "colreader_io_port_number";
            this.colreader_io_port_number.Visible = true;
            this.colreader_io_port_number.VisibleIndex = 8;
            // 
            // colreader_io_trigger_value
            // 
            this.colreader_io_trigger_value.FieldName = "reader_io_trigger_value";
            this.colreader_io_trigger_value.Name = "colreader_io_trigger_value";
            this.colreader_io_trigger_value.Visible = true;
            this.colreader_io_trigger_value.VisibleIndex = 9;
            // 
            // colWCF_service_trigger_value
            // 
            this.colWCF_service_trigger_value.FieldName = "WCF_service_trigger_value";
            this.colWCF_service_trigger_value.Name = "colWCF_service_trigger_value";
            this.colWCF_service_trigger_value.Visible = true;
            this.colWCF_service_trigger_value.VisibleIndex = 10;
            // 
            // coltrigger_rfid_reading
            // 
            this.coltrigger_rfid_reading.FieldName = "trigger_rfid_reading";
            this.coltrigger_rfid_reading.Name = "coltrigger_rfid_reading";
            this.coltrigger_rfid_reading.Visible = true;
            this.coltrigger_rfid_reading.VisibleIndex = 2;
            // 
            // colmulti_gpio_event_event_id1
            // 
            this.colmulti_gpio_event_event_id1.FieldName = "multi_gpio_event_event_id";
            this.colmulti_gpio_event_event_id1.Name = "colmulti_gpio_event_event_id1";
            this.colmulti_gpio_event_event_id1.Visible = true;
            this.colmulti_gpio_event_event_id1.VisibleIndex = 12;
            // 
            // colmulti_gpio_event_event_sequence_matters1
            // 
            this.colmulti_gpio_event_event_sequence_matters1.FieldName = "multi_gpio_event_event_sequence_matters";
            this.colmulti_gpio_event_event_sequence_matters1.Name = "colmulti_gpio_event_event_sequence_matters1";
            this.colmulti_gpio_event_event_sequence_matters1.Visible = true;
            this.colmulti_gpio_event_event_sequence_matters1.VisibleIndex = 13;
            // 
            // gcEvent_input_configuration
            // 
            this.gcEvent_input_configuration.DataSource = this.event_inputBindingSource;
            this.gcEvent_input_configuration.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gcEvent_input_configuration.Location = new System.Drawing.Point(2, 23);
            this.gcEvent_input_configuration.MainView = this.gvEvent_input_configuration;
            this.gcEvent_input_configuration.Name = "gcEvent_input_configuration";
            this.gcEvent_input_configuration.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemButtonEditGPI});
            this.gcEvent_input_configuration.Size = new System.Drawing.Size(1476, 352);
            this.gcEvent_input_configuration.TabIndex = 2;
            this.gcEvent_input_configuration.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvEvent_input_configuration});
            // 
            // gvEvent_input_configuration
            // 
            this.gvEvent_input_configuration.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gridColumn1,
            this.gridColumn2,
            this.gridColumn3,
            this.gridColumn4,
            this.gridColumn6,
            this.gridColumn5,
            this.gridColumn10,
            this.gridColumn11,
            this.gridColumn12,
            this.gridColumn13,
            this.gridColumn14,
            this.gridColumn15,
            this.colmulti_gpio_event_event_id,
            this.colmulti_gpio_event_event_sequence_matters,
            this.colsiemens_vartype});
            this.gvEvent_input_configuration.GridControl = this.gcEvent_input_configuration;
            this.gvEvent_input_configuration.Name = "gvEvent_input_configuration";
            this.gvEvent_input_configuration.OptionsDetail.ShowDetailTabs = false;
            this.gvEvent_input_configuration.OptionsView.ShowDetailButtons = false;
            this.gvEvent_input_configuration.OptionsView.ShowGroupPanel = false;
            // 
            // gridColumn1
            // 
            this.gridColumn1.FieldName = "name";
            this.gridColumn1.Name = "gridColumn1";
            this.gridColumn1.Visible = true;
            this.gridColumn1.VisibleIndex = 0;
            // 
            // gridColumn2
            // 
            this.gridColumn2.FieldName = "db_connection_string";
            this.gridColumn2.Name = "gridColumn2";
            this.gridColumn2.Visible = true;
            this.gridColumn2.VisibleIndex = 1;
            // 
            // gridColumn3
            // 
            this.gridColumn3.FieldName = "db_trigger_query";
            this.gridColumn3.Name = "gridColumn3";
            this.gridColumn3.Visible = true;
            this.gridColumn3.VisibleIndex = 2;
            // 
            // gridColumn4
            // 
            this.gridColumn4.FieldName = "db_trigger_value";
            this.gridColumn4.Name = "gridColumn4";
            this.gridColumn4.Visible = true;
            this.gridColumn4.VisibleIndex = 3;
            // 
            // gridColumn6
            // 
            this.gridColumn6.FieldName = "siemens_IPv4";
            this.gridColumn6.Name = "gridColumn6";
            this.gridColumn6.Visible = true;
            this.gridColumn6.VisibleIndex = 4;
            // 
            // gridColumn5
            // 
            this.gridColumn5.FieldName = "siemens_field_definition";
            this.gridColumn5.Name = "gridColumn5";
            this.gridColumn5.Visible = true;
            this.gridColumn5.VisibleIndex = 5;
            // 
            // gridColumn10
            // 
            this.gridColumn10.FieldName = "siemens_data_trigger_value";
            this.gridColumn10.Name = "gridColumn10";
            this.gridColumn10.Visible = true;
            this.gridColumn10.VisibleIndex = 6;
            // 
            // gridColumn11
            // 
            this.gridColumn11.FieldName = "reader_io_port_number";
            this.gridColumn11.Name = "gridColumn11";
            this.gridColumn11.Visible = true;
            this.gridColumn11.VisibleIndex = 7;
            // 
            // gridColumn12
            // 
            this.gridColumn12.FieldName = "reader_io_trigger_value";
            this.gridColumn12.Name = "gridColumn12";
            this.gridColumn12.Visible = true;
            this.gridColumn12.VisibleIndex = 8;
            // 
            // gridColumn13
            // 
            this.gridColumn13.FieldName = "WCF_service_trigger_value";
            this.gridColumn13.Name = "gridColumn13";
            this.gridColumn13.Visible = true;
            this.gridColumn13.VisibleIndex = 9;
            // 
            // gridColumn14
            // 
            this.gridColumn14.FieldName = "trigger_rfid_reading";
            this.gridColumn14.Name = "gridColumn14";
            this.gridColumn14.Visible = true;
            this.gridColumn14.VisibleIndex = 10;
            // 
            // gridColumn15
            // 
            this.gridColumn15.FieldName = "id_input_event_type";
            this.gridColumn15.Name = "gridColumn15";
            this.gridColumn15.Visible = true;
            this.gridColumn15.VisibleIndex = 11;
            // 
            // colmulti_gpio_event_event_id
            // 
            this.colmulti_gpio_event_event_id.ColumnEdit = this.repositoryItemButtonEditGPI;
            this.colmulti_gpio_event_event_id.FieldName = "multi_gpio_event_event_id";
            this.colmulti_gpio_event_event_id.Name = "colmulti_gpio_event_event_id";
            this.colmulti_gpio_event_event_id.Visible = true;
            this.colmulti_gpio_event_event_id.VisibleIndex = 12;
            // 
            // repositoryItemButtonEditGPI
            // 
            this.repositoryItemButtonEditGPI.AutoHeight = false;
            editorButtonImageOptions1.Image = ((System.Drawing.Image)(resources.GetObject("editorButtonImageOptions1.Image")));
            serializableAppearanceObject1.Options.UseImage = true;
            this.repositoryItemButtonEditGPI.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "", -1, true, true, false, editorButtonImageOptions1, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, serializableAppearanceObject2, serializableAppearanceObject3, serializableAppearanceObject4, "", null, null, DevExpress.Utils.ToolTipAnchor.Default)});
            this.repositoryItemButtonEditGPI.Name = "repositoryItemButtonEditGPI";
            this.repositoryItemButtonEditGPI.ReadOnly = true;
            this.repositoryItemButtonEditGPI.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.repositoryItemButtonEditGPI.Click += new System.EventHandler(this.repositoryItemButtonEditGPI_Click);
            // 
            // colmulti_gpio_event_event_sequence_matters
            // 
            this.colmulti_gpio_event_event_sequence_matters.FieldName = "multi_gpio_event_event_sequence_matters";
            this.colmulti_gpio_event_event_sequence_matters.Name = "colmulti_gpio_event_event_sequence_matters";
            this.colmulti_gpio_event_event_sequence_matters.OptionsColumn.ReadOnly = true;
            this.colmulti_gpio_event_event_sequence_matters.Visible = true;
            this.colmulti_gpio_event_event_sequence_matters.VisibleIndex = 13;
            // 
            // colsiemens_vartype
            // 
            this.colsiemens_vartype.FieldName = "siemens_vartype";
            this.colsiemens_vartype.Name = "colsiemens_vartype";
            this.colsiemens_vartype.Visible = true;
            this.colsiemens_vartype.VisibleIndex = 14;
            // 
            // groupControlEventInputs
            // 
            this.tpSplitPanel.SetColumn(this.groupControlEventInputs, 0);
            this.groupControlEventInputs.Controls.Add(this.event_inputGridControl);
            this.groupControlEventInputs.Controls.Add(this.event_inputBindingNavigator);
            this.groupControlEventInputs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupControlEventInputs.Location = new System.Drawing.Point(3, 3);
            this.groupControlEventInputs.Name = "groupControlEventInputs";
            this.tpSplitPanel.SetRow(this.groupControlEventInputs, 0);
            this.groupControlEventInputs.Size = new System.Drawing.Size(1480, 378);
            this.groupControlEventInputs.TabIndex = 3;
            this.groupControlEventInputs.Text = "Vhodni dogodki";
            // 
            // tpSplitPanel
            // 
            this.tpSplitPanel.Columns.AddRange(new DevExpress.Utils.Layout.TablePanelColumn[] {
            new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 5F)});
            this.tpSplitPanel.Controls.Add(this.groupControlEventInputs);
            this.tpSplitPanel.Controls.Add(this.groupControlEventConfiguration);
            this.tpSplitPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tpSplitPanel.Location = new System.Drawing.Point(0, 0);
            this.tpSplitPanel.Name = "tpSplitPanel";
            this.tpSplitPanel.Rows.AddRange(new DevExpress.Utils.Layout.TablePanelRow[] {
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 50F),
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 50F)});
            this.tpSplitPanel.Size = new System.Drawing.Size(1486, 767);
            this.tpSplitPanel.TabIndex = 5;
            // 
            // groupControlEventConfiguration
            // 
            this.tpSplitPanel.SetColumn(this.groupControlEventConfiguration, 0);
            this.groupControlEventConfiguration.Controls.Add(this.gcEvent_input_configuration);
            this.groupControlEventConfiguration.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupControlEventConfiguration.Location = new System.Drawing.Point(3, 387);
            this.groupControlEventConfiguration.Name = "groupControlEventConfiguration";
            this.tpSplitPanel.SetRow(this.groupControlEventConfiguration, 1);
            this.groupControlEventConfiguration.Size = new System.Drawing.Size(1480, 377);
            this.groupControlEventConfiguration.TabIndex = 4;
            this.groupControlEventConfiguration.Text = "Konfiguracija izbranega dogodka";
            // 
            // colsiemens_vartype1
            // 
            this.colsiemens_vartype1.FieldName = "siemens_vartype";
            this.colsiemens_vartype1.Name = "colsiemens_vartype1";
            this.colsiemens_vartype1.Visible = true;
            this.colsiemens_vartype1.VisibleIndex = 14;
            // 
            // InputEventConfiguration
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1486, 767);
            this.Controls.Add(this.tpSplitPanel);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "InputEventConfiguration";
            this.Text = "TrackIS Nastavitve";
            ((System.ComponentModel.ISupportInitialize)(this.event_inputBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.event_inputBindingNavigator)).EndInit();
            this.event_inputBindingNavigator.ResumeLayout(false);
            this.event_inputBindingNavigator.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.event_inputGridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewEventInput)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gcEvent_input_configuration)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvEvent_input_configuration)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemButtonEditGPI)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupControlEventInputs)).EndInit();
            this.groupControlEventInputs.ResumeLayout(false);
            this.groupControlEventInputs.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tpSplitPanel)).EndInit();
            this.tpSplitPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.groupControlEventConfiguration)).EndInit();
            this.groupControlEventConfiguration.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.BindingSource event_inputBindingSource;
        private System.Windows.Forms.BindingNavigator event_inputBindingNavigator;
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
        private System.Windows.Forms.ToolStripButton event_inputBindingNavigatorSaveItem;
        private DevExpress.XtraGrid.GridControl event_inputGridControl;
        private DevExpress.XtraGrid.Views.Grid.GridView gridViewEventInput;
        private DevExpress.XtraGrid.Columns.GridColumn colname;
        private DevExpress.XtraGrid.Columns.GridColumn coldb_connection_string;
        private DevExpress.XtraGrid.Columns.GridColumn coldb_trigger_query;
        private DevExpress.XtraGrid.Columns.GridColumn coldb_trigger_value;
        private DevExpress.XtraGrid.Columns.GridColumn colsiemens_IPv4;
        private DevExpress.XtraGrid.Columns.GridColumn colsiemens_data_trigger_value;
        private DevExpress.XtraGrid.Columns.GridColumn colreader_io_port_number;
        private DevExpress.XtraGrid.Columns.GridColumn colreader_io_trigger_value;
        private DevExpress.XtraGrid.Columns.GridColumn colWCF_service_trigger_value;
        private DevExpress.XtraGrid.Columns.GridColumn coltrigger_rfid_reading;
        private DevExpress.XtraGrid.Columns.GridColumn colid_input_event_type;
        private DevExpress.XtraGrid.GridControl gcEvent_input_configuration;
        private DevExpress.XtraGrid.Views.Grid.GridView gvEvent_input_configuration;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn1;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn2;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn3;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn4;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn6;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn10;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn11;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn12;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn13;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn14;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn15;
        private DevExpress.XtraEditors.GroupControl groupControlEventInputs;
        private DevExpress.XtraEditors.GroupControl groupControlEventConfiguration;
        private DevExpress.Utils.Layout.TablePanel tpSplitPanel;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn5;
        private DevExpress.XtraGrid.Columns.GridColumn colsiemens_field_definition;
        private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit repositoryItemButtonEditGPI;
        private DevExpress.XtraGrid.Columns.GridColumn colmulti_gpio_event_event_id1;
        private DevExpress.XtraGrid.Columns.GridColumn colmulti_gpio_event_event_sequence_matters1;
        private DevExpress.XtraGrid.Columns.GridColumn colmulti_gpio_event_event_id;
        private DevExpress.XtraGrid.Columns.GridColumn colmulti_gpio_event_event_sequence_matters;
        private DevExpress.XtraGrid.Columns.GridColumn colsiemens_vartype;
        private DevExpress.XtraGrid.Columns.GridColumn colsiemens_vartype1;
    }
}
