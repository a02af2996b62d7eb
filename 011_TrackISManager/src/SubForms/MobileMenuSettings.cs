/*
 * Edits which menu actions each worker has on the mobile terminal, using one typed dataset shared
 * by three grids: workers, available action types, and the action rows of the worker who is
 * current in the worker binding source. Load fills the three tables. Adding, removing and
 * retitling an action each write the menu_action table to the database straight away. Worker edits
 * are saved when the worker grid loses focus or when the save button is pressed. A worker is
 * deleted after confirmation, through a direct delete query.
 */
namespace TrackIS.Manager.SubForms
{
    using DevExpress.Utils.Layout;
    using DevExpress.XtraEditors;
    using DevExpress.XtraGrid;
    using DevExpress.XtraGrid.Views.Grid;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Windows.Forms;

    public class MobileMenuSettings : Form
    { 
        private TablePanel layoutMenuSettingsCentering;
        private TablePanel tablePanelView;
        private LabelControl labelDestination;
        private GridControl gridControlSource;
        private GridView gridViewSource;
        private GridControl gridControlDestination;
        private GridView gridViewDestination;
        private LabelControl lblSource;
        private DevExpress.XtraEditors.PanelControl panelControlNavigator;
        private DevExpress.XtraEditors.SimpleButton btnRemoveFromTerminal;
        private DevExpress.XtraEditors.SimpleButton btnMoveToTerminal;

        int previousFocusedRowHandle = -1;

        public MobileMenuSettings()
        {
            InitializeComponent();
        }

        private void MobileMenuSettings_Load(object sender, EventArgs e)
        {
            // Each Fill replaces the table's rows rather than appending to them, since every
            // adapter has ClearBeforeFill set.
            this.workerTableAdapter.Fill(this.menu.worker);
            this.menu_actionTableAdapter.Fill(this.menu.menu_action);
            this.menu_action_typeTableAdapter.Fill(this.menu.menu_action_type);
        }

        private void btnRemoveFromTerminal_Click(object sender, EventArgs e)
        {
            // Remove the selected rows from the destination grid
            gridViewDestination.DeleteSelectedRows();

            // DeleteSelectedRows only marks the rows as deleted in the dataset; this Update sends
            // those deletions to the database. With nothing selected, nothing is marked and there
            // is nothing to send.
            this.menu_actionTableAdapter.Update(this.menu);
        }

        private void btnMoveToTerminal_Click(object sender, EventArgs e)
        {
            // Check if any rows are selected in the source grid
            int[] selectedRowHandlesGrid1 = gridViewSource.GetSelectedRows();

            // Only the first selected row of each grid is used; if either grid has no selection,
            // the click does nothing.
            int[] selectedRowHandlesGrid2 = gridViewWorkers.GetSelectedRows();
            // Add the first selected action to the selected worker's terminal list
            if (selectedRowHandlesGrid1.Length > 0 && selectedRowHandlesGrid2.Length > 0)
            {
                DataRow sourceRow = gridViewSource.GetDataRow(selectedRowHandlesGrid1[0]);
                int id = (int)sourceRow["id"];
                string text = sourceRow["action_description"].ToString();

                DataRow sourceWorker = gridViewWorkers.GetDataRow(selectedRowHandlesGrid2[0]);
                int id_worker = (int)sourceWorker["id"];


                // The duplicate check scans every menu_action row, not only the rows shown, for
                // the same action type and worker. For example, with type 3 already given to
                // worker 7, adding type 3 for worker 7 again shows the message instead.
                var match = from t in menu.Tables["menu_action"].AsEnumerable() where ((int)t["id_menu_action_type"] == id && (int)t["id_worker"] == id_worker) select t;
                if (match.FirstOrDefault() == null)
                {
                    
                    // The row is added through the destination view, so it joins the action rows
                    // of the worker current in the binding source. All three cells are set
                    // explicitly, id_worker included, and UpdateCurrentRow commits the row before
                    // Update inserts it.
                    gridViewDestination.AddNewRow();
                    gridViewDestination.SetRowCellValue(GridControl.NewItemRowHandle, gridViewDestination.Columns["id_menu_action_type"], id);
                    gridViewDestination.SetRowCellValue(GridControl.NewItemRowHandle, gridViewDestination.Columns["action_title"], text);
                    gridViewDestination.SetRowCellValue(GridControl.NewItemRowHandle, gridViewDestination.Columns["id_worker"], id_worker);
                    gridViewDestination.UpdateCurrentRow();

                    this.menu_actionTableAdapter.Update(this.menu);
                }                
                else
                {
                    // Shown when the pair already exists; nothing is changed.
                    MessageBox.Show("Opcija že obstaja v ciljnem seznamu!");
                }                
            }
        }
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Saves immediately, but only when the edited column is the action title. UpdateCurrentRow
        /// ends the row edit first, so the new value is in the row before Update reads it.
        /// </summary>
        private void gridViewDestination_CellValueChanged(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
        {
            if (e.Column.FieldName == "action_title")
            {             
                gridViewDestination.UpdateCurrentRow();
                this.menu_actionTableAdapter.Update(this.menu);
            }
        }

        private DevExpress.XtraGrid.Columns.GridColumn colaction_description;
        /// <summary>
        /// Typed dataset holding the worker, menu_action and menu_action_type tables that all the
        /// grids bind to.
        /// </summary>
        private menu menu;
        private System.Windows.Forms.BindingSource menu_action_typeBindingSource;
        private TrackIS.Manager.menuTableAdapters.menu_action_typeTableAdapter menu_action_typeTableAdapter;
        private TrackIS.Manager.menuTableAdapters.TableAdapterManager tableAdapterManager;
        private DevExpress.XtraGrid.Columns.GridColumn colaction_title;
        private TrackIS.Manager.menuTableAdapters.menu_actionTableAdapter menu_actionTableAdapter;
        /// <summary>
        /// Bound to the worker binding source through a relation, so the destination grid lists
        /// only the action rows of the current worker.
        /// </summary>
        private System.Windows.Forms.BindingSource menu_actionBindingSource;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryActionTitleTextEdit;
        private DevExpress.XtraGrid.Columns.GridColumn colid;
        private DevExpress.XtraGrid.Columns.GridColumn colid_menu_action_type;
        private DevExpress.XtraEditors.LabelControl lblWorkers;
        private GridControl gridControlWorkers;
        private GridView gridViewWorkers;
        private System.Windows.Forms.BindingSource workerBindingSource;
        private TrackIS.Manager.menuTableAdapters.workerTableAdapter workerTableAdapter;
        private DevExpress.XtraGrid.Columns.GridColumn colid1;
        private DevExpress.XtraGrid.Columns.GridColumn colpin;
        private DevExpress.XtraGrid.Columns.GridColumn colfull_name;
        private DevExpress.XtraEditors.PanelControl panelControl1;
        /// <summary>
        /// Its DeleteItem is left unset, so the delete button runs only
        /// bindingNavigatorDeleteItem_Click, with its confirmation.
        /// </summary>
        private System.Windows.Forms.BindingNavigator bindingNavigatorWorker;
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
        private System.Windows.Forms.ToolStripButton btnSave;

        /// <summary>
        /// Builds a five-column table (relative 30, absolute 70, relative 30, absolute 70, relative
        /// 30). Workers go in column 0, available actions in 2, the add and remove buttons in 3,
        /// and terminal actions in 4. It then binds each grid and wires the event handlers.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TrackIS.Manager.SubForms.MobileMenuSettings));
            layoutMenuSettingsCentering = new DevExpress.Utils.Layout.TablePanel();
            tablePanelView = new DevExpress.Utils.Layout.TablePanel();
            panelControl1 = new DevExpress.XtraEditors.PanelControl();
            gridControlWorkers = new DevExpress.XtraGrid.GridControl();
            workerBindingSource = new System.Windows.Forms.BindingSource(components);
            menu = new TrackIS.Manager.menu();
            gridViewWorkers = new DevExpress.XtraGrid.Views.Grid.GridView();
            colid1 = new DevExpress.XtraGrid.Columns.GridColumn();
            colpin = new DevExpress.XtraGrid.Columns.GridColumn();
            colfull_name = new DevExpress.XtraGrid.Columns.GridColumn();
            bindingNavigatorWorker = new System.Windows.Forms.BindingNavigator(components);
            bindingNavigatorAddNewItem = new System.Windows.Forms.ToolStripButton();
            bindingNavigatorCountItem = new System.Windows.Forms.ToolStripLabel();
            bindingNavigatorMoveFirstItem = new System.Windows.Forms.ToolStripButton();
            bindingNavigatorMovePreviousItem = new System.Windows.Forms.ToolStripButton();
            bindingNavigatorSeparator = new System.Windows.Forms.ToolStripSeparator();
            bindingNavigatorPositionItem = new System.Windows.Forms.ToolStripTextBox();
            bindingNavigatorSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            bindingNavigatorMoveNextItem = new System.Windows.Forms.ToolStripButton();
            bindingNavigatorMoveLastItem = new System.Windows.Forms.ToolStripButton();
            bindingNavigatorSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            bindingNavigatorDeleteItem = new System.Windows.Forms.ToolStripButton();
            btnSave = new System.Windows.Forms.ToolStripButton();
            lblWorkers = new DevExpress.XtraEditors.LabelControl();
            panelControlNavigator = new DevExpress.XtraEditors.PanelControl();
            btnRemoveFromTerminal = new DevExpress.XtraEditors.SimpleButton();
            btnMoveToTerminal = new DevExpress.XtraEditors.SimpleButton();
            labelDestination = new DevExpress.XtraEditors.LabelControl();
            lblSource = new DevExpress.XtraEditors.LabelControl();
            gridControlSource = new DevExpress.XtraGrid.GridControl();
            menu_action_typeBindingSource = new System.Windows.Forms.BindingSource(components);
            gridViewSource = new DevExpress.XtraGrid.Views.Grid.GridView();
            colaction_description = new DevExpress.XtraGrid.Columns.GridColumn();
            colid = new DevExpress.XtraGrid.Columns.GridColumn();
            gridControlDestination = new DevExpress.XtraGrid.GridControl();
            menu_actionBindingSource = new System.Windows.Forms.BindingSource(components);
            gridViewDestination = new DevExpress.XtraGrid.Views.Grid.GridView();
            colaction_title = new DevExpress.XtraGrid.Columns.GridColumn();
            repositoryActionTitleTextEdit = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            colid_menu_action_type = new DevExpress.XtraGrid.Columns.GridColumn();
            menu_action_typeTableAdapter = new TrackIS.Manager.menuTableAdapters.menu_action_typeTableAdapter();
            tableAdapterManager = new TrackIS.Manager.menuTableAdapters.TableAdapterManager();
            menu_actionTableAdapter = new TrackIS.Manager.menuTableAdapters.menu_actionTableAdapter();
            workerTableAdapter = new TrackIS.Manager.menuTableAdapters.workerTableAdapter();
            ((System.ComponentModel.ISupportInitialize)layoutMenuSettingsCentering).BeginInit();
            layoutMenuSettingsCentering.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)tablePanelView).BeginInit();
            tablePanelView.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)panelControl1).BeginInit();
            panelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)gridControlWorkers).BeginInit();
            ((System.ComponentModel.ISupportInitialize)workerBindingSource).BeginInit();
            ((System.ComponentModel.ISupportInitialize)menu).BeginInit();
            ((System.ComponentModel.ISupportInitialize)gridViewWorkers).BeginInit();
            ((System.ComponentModel.ISupportInitialize)bindingNavigatorWorker).BeginInit();
            bindingNavigatorWorker.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)panelControlNavigator).BeginInit();
            panelControlNavigator.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)gridControlSource).BeginInit();
            ((System.ComponentModel.ISupportInitialize)menu_action_typeBindingSource).BeginInit();
            ((System.ComponentModel.ISupportInitialize)gridViewSource).BeginInit();
            ((System.ComponentModel.ISupportInitialize)gridControlDestination).BeginInit();
            ((System.ComponentModel.ISupportInitialize)menu_actionBindingSource).BeginInit();
            ((System.ComponentModel.ISupportInitialize)gridViewDestination).BeginInit();
            ((System.ComponentModel.ISupportInitialize)repositoryActionTitleTextEdit).BeginInit();
            SuspendLayout();
            // 
            // layoutMenuSettingsCentering
            // 
            layoutMenuSettingsCentering.Columns.AddRange(new DevExpress.Utils.Layout.TablePanelColumn[] { new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 50F) });
            layoutMenuSettingsCentering.Controls.Add(tablePanelView);
            layoutMenuSettingsCentering.Dock = DockStyle.Fill;
            layoutMenuSettingsCentering.Location = new System.Drawing.Point(0, 0);
            layoutMenuSettingsCentering.Name = "layoutMenuSettingsCentering";
            layoutMenuSettingsCentering.Rows.AddRange(new DevExpress.Utils.Layout.TablePanelRow[] { new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 70F) });
            layoutMenuSettingsCentering.Size = new System.Drawing.Size(1419, 795);
            layoutMenuSettingsCentering.TabIndex = 0;
            layoutMenuSettingsCentering.SetColumn(tablePanelView, 0);
            // 
            // tablePanelView
            // 
            tablePanelView.Columns.AddRange(new DevExpress.Utils.Layout.TablePanelColumn[] { new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 30F), new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 70F), new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 30F), new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 70F), new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 30F) });
            tablePanelView.Controls.Add(panelControl1);
            tablePanelView.Controls.Add(lblWorkers);
            tablePanelView.Controls.Add(panelControlNavigator);
            tablePanelView.Controls.Add(labelDestination);
            tablePanelView.Controls.Add(lblSource);
            tablePanelView.Controls.Add(gridControlSource);
            tablePanelView.Controls.Add(gridControlDestination);
            tablePanelView.Dock = DockStyle.Fill;
            tablePanelView.Location = new System.Drawing.Point(3, 3);
            tablePanelView.Name = "tablePanelView";
            layoutMenuSettingsCentering.SetRow(tablePanelView, 0);
            tablePanelView.Rows.AddRange(new DevExpress.Utils.Layout.TablePanelRow[] { new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 26F), new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 26F) });
            tablePanelView.Size = new System.Drawing.Size(1413, 789);
            tablePanelView.TabIndex = 0;
            // 
            // panelControl1
            // 
            tablePanelView.SetColumn(panelControl1, 0);
            panelControl1.Controls.Add(gridControlWorkers);
            panelControl1.Controls.Add(bindingNavigatorWorker);
            panelControl1.Dock = DockStyle.Fill;
            panelControl1.Location = new System.Drawing.Point(3, 29);
            panelControl1.Name = "panelControl1";
            tablePanelView.SetRow(panelControl1, 1);
            panelControl1.Size = new System.Drawing.Size(418, 757);
            panelControl1.TabIndex = 11;
            // 
            // gridControlWorkers
            // 
            gridControlWorkers.DataSource = workerBindingSource;
            gridControlWorkers.Dock = DockStyle.Fill;
            gridControlWorkers.Location = new System.Drawing.Point(2, 27);
            gridControlWorkers.MainView = gridViewWorkers;
            gridControlWorkers.Name = "gridControlWorkers";
            gridControlWorkers.Size = new System.Drawing.Size(414, 728);
            gridControlWorkers.TabIndex = 9;
            gridControlWorkers.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { gridViewWorkers });
            gridControlWorkers.Leave += gridControlWorkers_Leave;
            // 
            // workerBindingSource
            // 
            workerBindingSource.DataMember = "worker";
            workerBindingSource.DataSource = menu;
            // 
            // menu
            // 
            menu.DataSetName = "menu";
            menu.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
            // 
            // gridViewWorkers
            // 
            gridViewWorkers.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] { colid1, colpin, colfull_name });
            gridViewWorkers.GridControl = gridControlWorkers;
            gridViewWorkers.Name = "gridViewWorkers";
            // 
            // colid1
            // 
            colid1.FieldName = "id";
            colid1.Name = "colid1";
            // 
            // colpin
            // 
            colpin.FieldName = "pin";
            colpin.Name = "colpin";
            colpin.Visible = true;
            colpin.VisibleIndex = 1;
            // 
            // colfull_name
            // 
            colfull_name.FieldName = "full_name";
            colfull_name.Name = "colfull_name";
            colfull_name.Visible = true;
            colfull_name.VisibleIndex = 0;
            // 
            // bindingNavigatorWorker
            // 
            bindingNavigatorWorker.AddNewItem = bindingNavigatorAddNewItem;
            bindingNavigatorWorker.BindingSource = workerBindingSource;
            bindingNavigatorWorker.CountItem = bindingNavigatorCountItem;
            bindingNavigatorWorker.DeleteItem = null;
            bindingNavigatorWorker.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { bindingNavigatorMoveFirstItem, bindingNavigatorMovePreviousItem, bindingNavigatorSeparator, bindingNavigatorPositionItem, bindingNavigatorCountItem, bindingNavigatorSeparator1, bindingNavigatorMoveNextItem, bindingNavigatorMoveLastItem, bindingNavigatorSeparator2, bindingNavigatorAddNewItem, bindingNavigatorDeleteItem, btnSave });
            bindingNavigatorWorker.Location = new System.Drawing.Point(2, 2);
            bindingNavigatorWorker.MoveFirstItem = bindingNavigatorMoveFirstItem;
            bindingNavigatorWorker.MoveLastItem = bindingNavigatorMoveLastItem;
            bindingNavigatorWorker.MoveNextItem = bindingNavigatorMoveNextItem;
            bindingNavigatorWorker.MovePreviousItem = bindingNavigatorMovePreviousItem;
            bindingNavigatorWorker.Name = "bindingNavigatorWorker";
            bindingNavigatorWorker.PositionItem = bindingNavigatorPositionItem;
            bindingNavigatorWorker.Size = new System.Drawing.Size(414, 25);
            bindingNavigatorWorker.TabIndex = 10;
            bindingNavigatorWorker.Text = "bindingNavigator1";
            // 
            // bindingNavigatorAddNewItem
            // 
            bindingNavigatorAddNewItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            bindingNavigatorAddNewItem.Image = (System.Drawing.Image)resources.GetObject("bindingNavigatorAddNewItem.Image");
            bindingNavigatorAddNewItem.Name = "bindingNavigatorAddNewItem";
            bindingNavigatorAddNewItem.RightToLeftAutoMirrorImage = true;
            bindingNavigatorAddNewItem.Size = new System.Drawing.Size(23, 22);
            bindingNavigatorAddNewItem.Text = "Add new";
            // 
            // bindingNavigatorCountItem
            // 
            bindingNavigatorCountItem.Name = "bindingNavigatorCountItem";
            bindingNavigatorCountItem.Size = new System.Drawing.Size(35, 22);
            bindingNavigatorCountItem.Text = "of {0}";
            bindingNavigatorCountItem.ToolTipText = "Total number of items";
            // 
            // bindingNavigatorMoveFirstItem
            // 
            bindingNavigatorMoveFirstItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            bindingNavigatorMoveFirstItem.Image = (System.Drawing.Image)resources.GetObject("bindingNavigatorMoveFirstItem.Image");
            bindingNavigatorMoveFirstItem.Name = "bindingNavigatorMoveFirstItem";
            bindingNavigatorMoveFirstItem.RightToLeftAutoMirrorImage = true;
            bindingNavigatorMoveFirstItem.Size = new System.Drawing.Size(23, 22);
            bindingNavigatorMoveFirstItem.Text = "Move first";
            // 
            // bindingNavigatorMovePreviousItem
            // 
            bindingNavigatorMovePreviousItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            bindingNavigatorMovePreviousItem.Image = (System.Drawing.Image)resources.GetObject("bindingNavigatorMovePreviousItem.Image");
            bindingNavigatorMovePreviousItem.Name = "bindingNavigatorMovePreviousItem";
            bindingNavigatorMovePreviousItem.RightToLeftAutoMirrorImage = true;
            bindingNavigatorMovePreviousItem.Size = new System.Drawing.Size(23, 22);
            bindingNavigatorMovePreviousItem.Text = "Move previous";
            // 
            // bindingNavigatorSeparator
            // 
            bindingNavigatorSeparator.Name = "bindingNavigatorSeparator";
            bindingNavigatorSeparator.Size = new System.Drawing.Size(6, 25);
            // 
            // bindingNavigatorPositionItem
            // 
            bindingNavigatorPositionItem.AccessibleName = "Position";
            bindingNavigatorPositionItem.AutoSize = false;
            bindingNavigatorPositionItem.Font = new System.Drawing.Font("Segoe UI", 9F);
            bindingNavigatorPositionItem.Name = "bindingNavigatorPositionItem";
            bindingNavigatorPositionItem.Size = new System.Drawing.Size(50, 23);
            bindingNavigatorPositionItem.Text = "0";
            bindingNavigatorPositionItem.ToolTipText = "Current position";
            // 
            // bindingNavigatorSeparator1
            // 
            bindingNavigatorSeparator1.Name = "bindingNavigatorSeparator1";
            bindingNavigatorSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // bindingNavigatorMoveNextItem
            // 
            bindingNavigatorMoveNextItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            bindingNavigatorMoveNextItem.Image = (System.Drawing.Image)resources.GetObject("bindingNavigatorMoveNextItem.Image");
            bindingNavigatorMoveNextItem.Name = "bindingNavigatorMoveNextItem";
            bindingNavigatorMoveNextItem.RightToLeftAutoMirrorImage = true;
            bindingNavigatorMoveNextItem.Size = new System.Drawing.Size(23, 22);
            bindingNavigatorMoveNextItem.Text = "Move next";
            // 
            // bindingNavigatorMoveLastItem
            // 
            bindingNavigatorMoveLastItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            bindingNavigatorMoveLastItem.Image = (System.Drawing.Image)resources.GetObject("bindingNavigatorMoveLastItem.Image");
            bindingNavigatorMoveLastItem.Name = "bindingNavigatorMoveLastItem";
            bindingNavigatorMoveLastItem.RightToLeftAutoMirrorImage = true;
            bindingNavigatorMoveLastItem.Size = new System.Drawing.Size(23, 22);
            bindingNavigatorMoveLastItem.Text = "Move last";
            // 
            // bindingNavigatorSeparator2
            // 
            bindingNavigatorSeparator2.Name = "bindingNavigatorSeparator2";
            bindingNavigatorSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // bindingNavigatorDeleteItem
            // 
            bindingNavigatorDeleteItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            bindingNavigatorDeleteItem.Image = (System.Drawing.Image)resources.GetObject("bindingNavigatorDeleteItem.Image");
            bindingNavigatorDeleteItem.Name = "bindingNavigatorDeleteItem";
            bindingNavigatorDeleteItem.RightToLeftAutoMirrorImage = true;
            bindingNavigatorDeleteItem.Size = new System.Drawing.Size(23, 22);
            bindingNavigatorDeleteItem.Text = "Delete";
            bindingNavigatorDeleteItem.Click += bindingNavigatorDeleteItem_Click;
            // 
            // btnSave
            // 
            btnSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            btnSave.Image = Properties.Resources.save_32x32;
            btnSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            btnSave.Name = "btnSave";
            btnSave.Size = new System.Drawing.Size(23, 22);
            btnSave.Text = "toolStripButton1";
            btnSave.Click += btnSave_Click;
            // 
            // lblWorkers
            // 
            tablePanelView.SetColumn(lblWorkers, 0);
            lblWorkers.Location = new System.Drawing.Point(3, 6);
            lblWorkers.Name = "lblWorkers";
            tablePanelView.SetRow(lblWorkers, 0);
            lblWorkers.Size = new System.Drawing.Size(54, 13);
            lblWorkers.TabIndex = 10;
            lblWorkers.Text = "Uporabniki:";
            // 
            // panelControlNavigator
            // 
            panelControlNavigator.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            tablePanelView.SetColumn(panelControlNavigator, 3);
            panelControlNavigator.Controls.Add(btnRemoveFromTerminal);
            panelControlNavigator.Controls.Add(btnMoveToTerminal);
            panelControlNavigator.Location = new System.Drawing.Point(922, 357);
            panelControlNavigator.Name = "panelControlNavigator";
            tablePanelView.SetRow(panelControlNavigator, 1);
            panelControlNavigator.Size = new System.Drawing.Size(64, 100);
            panelControlNavigator.TabIndex = 8;
            // 
            // btnRemoveFromTerminal
            // 
            btnRemoveFromTerminal.Dock = DockStyle.Bottom;
            btnRemoveFromTerminal.ImageOptions.Image = ((System.Drawing.Image)resources.GetObject("btnRemoveFromTerminal.ImageOptions.Image"));
            btnRemoveFromTerminal.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleLeft;
            btnRemoveFromTerminal.Location = new System.Drawing.Point(0, 77);
            btnRemoveFromTerminal.Name = "btnRemoveFromTerminal";
            btnRemoveFromTerminal.Size = new System.Drawing.Size(64, 23);
            btnRemoveFromTerminal.TabIndex = 9;
            btnRemoveFromTerminal.Click += btnRemoveFromTerminal_Click;
            // 
            // btnMoveToTerminal
            // 
            btnMoveToTerminal.Dock = DockStyle.Top;
            btnMoveToTerminal.ImageOptions.Image = ((System.Drawing.Image)resources.GetObject("btnMoveToTerminal.ImageOptions.Image"));
            btnMoveToTerminal.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleLeft;
            btnMoveToTerminal.Location = new System.Drawing.Point(0, 0);
            btnMoveToTerminal.Name = "btnMoveToTerminal";
            btnMoveToTerminal.Size = new System.Drawing.Size(64, 23);
            btnMoveToTerminal.TabIndex = 8;
            btnMoveToTerminal.Click += btnMoveToTerminal_Click;
            // 
            // labelDestination
            // 
            tablePanelView.SetColumn(labelDestination, 4);
            labelDestination.Location = new System.Drawing.Point(992, 6);
            labelDestination.Name = "labelDestination";
            tablePanelView.SetRow(labelDestination, 0);
            labelDestination.Size = new System.Drawing.Size(94, 13);
            labelDestination.TabIndex = 6;
            labelDestination.Text = "Akcije na terminalu:";
            // 
            // lblSource
            // 
            tablePanelView.SetColumn(lblSource, 2);
            lblSource.Location = new System.Drawing.Point(497, 6);
            lblSource.Name = "lblSource";
            tablePanelView.SetRow(lblSource, 0);
            lblSource.Size = new System.Drawing.Size(101, 13);
            lblSource.TabIndex = 1;
            lblSource.Text = "Akcije, ki so na voljo:";
            // 
            // gridControlSource
            // 
            tablePanelView.SetColumn(gridControlSource, 2);
            gridControlSource.DataSource = menu_action_typeBindingSource;
            gridControlSource.Dock = DockStyle.Fill;
            gridControlSource.Location = new System.Drawing.Point(497, 29);
            gridControlSource.MainView = gridViewSource;
            gridControlSource.Name = "gridControlSource";
            tablePanelView.SetRow(gridControlSource, 1);
            gridControlSource.Size = new System.Drawing.Size(418, 757);
            gridControlSource.TabIndex = 5;
            gridControlSource.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { gridViewSource });
            // 
            // menu_action_typeBindingSource
            // 
            menu_action_typeBindingSource.DataMember = "menu_action_type";
            menu_action_typeBindingSource.DataSource = menu;
            // 
            // gridViewSource
            // 
            gridViewSource.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] { colaction_description, colid });
            gridViewSource.GridControl = gridControlSource;
            gridViewSource.Name = "gridViewSource";
            gridViewSource.OptionsBehavior.Editable = false;
            gridViewSource.OptionsView.ShowDetailButtons = false;
            // 
            // colaction_description
            // 
            colaction_description.FieldName = "action_description";
            colaction_description.Name = "colaction_description";
            colaction_description.Visible = true;
            colaction_description.VisibleIndex = 0;
            // 
            // colid
            // 
            colid.FieldName = "id";
            colid.Name = "colid";
            // 
            // gridControlDestination
            // 
            tablePanelView.SetColumn(gridControlDestination, 4);
            gridControlDestination.DataSource = menu_actionBindingSource;
            gridControlDestination.Dock = DockStyle.Fill;
            gridControlDestination.Location = new System.Drawing.Point(992, 29);
            gridControlDestination.MainView = gridViewDestination;
            gridControlDestination.Name = "gridControlDestination";
            gridControlDestination.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] { repositoryActionTitleTextEdit });
            tablePanelView.SetRow(gridControlDestination, 1);
            gridControlDestination.Size = new System.Drawing.Size(418, 757);
            gridControlDestination.TabIndex = 4;
            gridControlDestination.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { gridViewDestination });
            // 
            // menu_actionBindingSource
            // 
            menu_actionBindingSource.DataMember = "FK__menu_acti__id_wo__3552E9B6";
            menu_actionBindingSource.DataSource = workerBindingSource;
            // 
            // gridViewDestination
            // 
            gridViewDestination.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] { colaction_title, colid_menu_action_type });
            gridViewDestination.GridControl = gridControlDestination;
            gridViewDestination.Name = "gridViewDestination";
            gridViewDestination.CellValueChanged += gridViewDestination_CellValueChanged;
            // 
            // colaction_title
            // 
            colaction_title.ColumnEdit = repositoryActionTitleTextEdit;
            colaction_title.FieldName = "action_title";
            colaction_title.Name = "colaction_title";
            colaction_title.Visible = true;
            colaction_title.VisibleIndex = 0;
            // 
            // repositoryActionTitleTextEdit
            // 
            repositoryActionTitleTextEdit.AutoHeight = false;
            repositoryActionTitleTextEdit.Name = "repositoryActionTitleTextEdit";
            // 
            // colid_menu_action_type
            // 
            colid_menu_action_type.FieldName = "id_menu_action_type";
            colid_menu_action_type.Name = "colid_menu_action_type";
            // 
            // menu_action_typeTableAdapter
            // 
            menu_action_typeTableAdapter.ClearBeforeFill = true;
            // 
            // tableAdapterManager
            // 
            tableAdapterManager.BackupDataSetBeforeUpdate = false;
            tableAdapterManager.menu_action_typeTableAdapter = menu_action_typeTableAdapter;
            tableAdapterManager.menu_actionTableAdapter = menu_actionTableAdapter;
            tableAdapterManager.UpdateOrder = TrackIS.Manager.menuTableAdapters.TableAdapterManager.UpdateOrderOption.InsertUpdateDelete;
            tableAdapterManager.workerTableAdapter = null;
            // 
            // menu_actionTableAdapter
            // 
            menu_actionTableAdapter.ClearBeforeFill = true;
            // 
            // workerTableAdapter
            // 
            workerTableAdapter.ClearBeforeFill = true;
            // 
            // MobileMenuSettings
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(1419, 795);
            Controls.Add(layoutMenuSettingsCentering);
            Name = "MobileMenuSettings";
            Text = "Nastavitev akcij mobilnih točk";
            Load += MobileMenuSettings_Load;
            ((System.ComponentModel.ISupportInitialize)layoutMenuSettingsCentering).EndInit();
            layoutMenuSettingsCentering.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)tablePanelView).EndInit();
            tablePanelView.ResumeLayout(false);
            tablePanelView.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)panelControl1).EndInit();
            panelControl1.ResumeLayout(false);
            panelControl1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)gridControlWorkers).EndInit();
            ((System.ComponentModel.ISupportInitialize)workerBindingSource).EndInit();
            ((System.ComponentModel.ISupportInitialize)menu).EndInit();
            ((System.ComponentModel.ISupportInitialize)gridViewWorkers).EndInit();
            ((System.ComponentModel.ISupportInitialize)bindingNavigatorWorker).EndInit();
            bindingNavigatorWorker.ResumeLayout(false);
            bindingNavigatorWorker.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)panelControlNavigator).EndInit();
            panelControlNavigator.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)gridControlSource).EndInit();
            ((System.ComponentModel.ISupportInitialize)menu_action_typeBindingSource).EndInit();
            ((System.ComponentModel.ISupportInitialize)gridViewSource).EndInit();
            ((System.ComponentModel.ISupportInitialize)gridControlDestination).EndInit();
            ((System.ComponentModel.ISupportInitialize)menu_actionBindingSource).EndInit();
            ((System.ComponentModel.ISupportInitialize)gridViewDestination).EndInit();
            ((System.ComponentModel.ISupportInitialize)repositoryActionTitleTextEdit).EndInit();
            ResumeLayout(false);
        }

        /// <summary>
        /// CloseEditor pushes an open cell editor's text into the row, UpdateCurrentRow commits the
        /// row, and Update writes the worker table. Without the first two steps, a value still
        /// being typed would not be saved.
        /// </summary>
        private void gridControlWorkers_Leave(object sender, EventArgs e)
        {
            gridViewWorkers.CloseEditor();
            gridViewWorkers.UpdateCurrentRow();
            this.workerTableAdapter.Update(this.menu);
        }

        /// <summary>
        /// Runs the same three steps as leaving the worker grid, as an explicit save.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            gridViewWorkers.CloseEditor();
            gridViewWorkers.UpdateCurrentRow();
            this.workerTableAdapter.Update(this.menu);
        }

        private void bindingNavigatorDeleteItem_Click(object sender, EventArgs e)
        {
            if (workerBindingSource.Current != null)
            {
                // The id is read as a nullable int, so a row whose id is DBNull or not an int is
                // left alone without prompting.
                int? id = ((System.Data.DataRowView)workerBindingSource.Current).Row
                ["id"] as int?;
                if (id.HasValue)
                {
                    DialogResult result = MessageBox.Show("Zares želite odstraniti izbranega uporabnika?", "Potrditev", MessageBoxButtons.YesNo);
                    if (result == DialogResult.Yes)
                    {
                        DataRow deletedRow = ((System.Data.DataRowView)workerBindingSource.Current).Row;
                        // The row is deleted in the database by id first; RemoveCurrent then marks
                        // it Deleted in the dataset. An Added row that was never saved becomes
                        // Detached instead, which the check below skips.
                        this.workerTableAdapter.DeleteQuery(id);
                        this.workerBindingSource.RemoveCurrent();                        
                        // The row is already gone from the database, so its deletion is accepted
                        // locally and Update does not send it again.
                        if (deletedRow.RowState == DataRowState.Deleted)
                        {
                            deletedRow.AcceptChanges();
                        }
                    }

                }
            }
        }
    }
}
