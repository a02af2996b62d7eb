/*
 * Edits event_input records through two grids that share one Entity Framework context. The upper
 * grid lists every input from the context's local cache, and the lower grid is bound to a one-item
 * list holding only the focused input, so selecting a row or changing its input type reloads that
 * list and shows just the configuration columns that belong to the type. The constructor builds
 * lookup editors that translate port numbers, edge triggers, input types, Siemens variable types
 * and boolean trigger values. Saving first commits open grid edits, then calls SaveChanges on the
 * shared context and gathers validation failures into one message box.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using TrackIS.DataModel;
using TrackIS.Manager.SubForms;
using TrackIS.SharedMethods;
using TrackIS.SharedMethods.Domain.Siemens;

namespace TrackIS.Manager
{
    public partial class InputEventConfiguration : Form
    {
        /// <summary>
        /// Created once in the constructor and kept for the form's lifetime; both grids edit
        /// entities tracked by this context, so a single SaveChanges persists changes made in
        /// either grid.
        /// </summary>
        private TrackIS_Entities dbContext;
        /// <summary>
        /// Lookup for the lower grid's reader_io_port_number column, built in the constructor from
        /// a fixed table of ports.
        /// </summary>
        RepositoryItemLookUpEdit ports;
        /// <summary>
        /// Lookup for the lower grid's reader_io_trigger_value column, mapping edge descriptions to
        /// stored values.
        /// </summary>
        RepositoryItemLookUpEdit portStates;
        /// <summary>
        /// Lookup for the upper grid's id_input_event_type column; its change events drive the
        /// confirmation prompt and the refresh of the lower grid.
        /// </summary>
        RepositoryItemLookUpEdit inputTypes;
        /// <summary>
        /// Editor swapped into siemens_data_trigger_value cells by
        /// GvEvent_input_configuration_CustomRowCellEdit when the row's variable type is "Bit".
        /// </summary>
        RepositoryItemLookUpEdit valBitLookup = new RepositoryItemLookUpEdit();
        
        /// <summary>
        /// Holds the focused upper-grid row; updateInputEventRowConfiguration clears it before
        /// adding, so it never holds more than one entity, and the lower grid binds to it to show
        /// only that row.
        /// </summary>
        private System.ComponentModel.BindingList<event_input> eventInputList = new System.ComponentModel.BindingList<event_input>();

        public InputEventConfiguration()
        {
            // Must run first, because the rest of the constructor looks up grid columns by field
            // name and replaces data sources the designer assigned.
            this.InitializeComponent();

            this.dbContext = new TrackIS_Entities();
            // The connection string is replaced before the first query below, so the Load calls
            // read from the configured database.
            this.dbContext.Database.Connection.ConnectionString = CommonVariables.Instance.ConnectionString;

            // Load pulls every event_input into Local; ToBindingList returns a list kept in sync
            // with the context, so rows added or deleted in the upper grid become tracked inserts
            // and deletes.
            this.dbContext.event_input.Load();
            event_inputBindingSource.DataSource = this.dbContext.event_input.Local.ToBindingList();
            // Replaces the designer's binding of the lower grid to the shared binding source with
            // the one-item list.
            this.gcEvent_input_configuration.DataSource = eventInputList;

            ports = new RepositoryItemLookUpEdit();
            ports.DisplayMember = "PortName";
            ports.ValueMember = "PortNumber";
            ports.NullText = null;

            //addding ports for port selector in grid
            DataTable portsTable = new DataTable();
            portsTable.Columns.Add("PortNumber");
            portsTable.Columns.Add("PortName");

            // Four rows for ports 1 to 4; the columns are untyped and so hold strings, e.g. i = 3
            // gives PortNumber "3" and PortName "Port 3".
            for (int i = 1; i <= 4; i++)
            {
                DataRow row = portsTable.NewRow();
                row["PortNumber"] = i;
                row["PortName"] = "Port " + i;
                portsTable.Rows.Add(row);
            }
            // Extra entry whose value is DBNull, so picking "NO PORT" stores no port number.
            DataRow rowNull = portsTable.NewRow();
            rowNull["PortNumber"] = DBNull.Value;
            rowNull["PortName"] = "NO PORT";
            portsTable.Rows.Add(rowNull);

            ports.DataSource = portsTable;
            gvEvent_input_configuration.Columns["reader_io_port_number"].ColumnEdit = ports;

            portStates = new RepositoryItemLookUpEdit();
            portStates.DisplayMember = "PortState";
            portStates.ValueMember = "StateValue";
            portStates.NullText = null;

            // addind ports states for rising or dropping edge in event input configuration grid
            DataTable statesTable = new DataTable();
            statesTable.Columns.Add("PortState");
            statesTable.Columns.Add("StateValue");

            // Stored values are the strings "1" for a rising edge and "0" for a falling edge; the
            // third entry stores DBNull for an undefined edge.
            DataRow r1 = statesTable.NewRow();
            r1["PortState"] = "LO to HI";
            r1["StateValue"] = "1"; // onRisingEdge
            statesTable.Rows.Add(r1);

            DataRow r2 = statesTable.NewRow();
            r2["PortState"] = "HI to LO";
            r2["StateValue"] = "0"; // onFallingEdge
            statesTable.Rows.Add(r2);

            DataRow r3 = statesTable.NewRow();
            r3["PortState"] = "NOT DEFINED";
            r3["StateValue"] = DBNull.Value; // notDefined
            statesTable.Rows.Add(r3);

            portStates.DataSource = statesTable;
            gvEvent_input_configuration.Columns["reader_io_trigger_value"].ColumnEdit = portStates;

            inputTypes = new RepositoryItemLookUpEdit();
            // EditValueChanging runs before the new type is accepted and can cancel it;
            // EditValueChanged runs after and refreshes the lower grid.
            inputTypes.EditValueChanging += InputTypes_EditValueChanging;
           
            inputTypes.EditValueChanged += inputTypes_EditValueChanged;
          
            inputTypes.DisplayMember = "name";
            inputTypes.ValueMember = "id";
            this.dbContext.input_event_type.Load();
            // ToList copies the input types loaded at this moment, so the lookup's choices are
            // fixed for the form's lifetime.
            inputTypes.DataSource = this.dbContext.input_event_type.Local.ToList();
            gridViewEventInput.Columns["id_input_event_type"].ColumnEdit = inputTypes;

            // input editor for the Siemens variable type
            RepositoryItemLookUpEdit siemens_varTypeEditor = new RepositoryItemLookUpEdit();
            siemens_varTypeEditor.DisplayMember = "Display";
            siemens_varTypeEditor.ValueMember = "Value type";
            siemens_varTypeEditor.NullText = null;

            // adding variable types to the Siemens variable type picker
            DataTable siemens_varType = new DataTable();
            siemens_varType.Columns.Add("Display",typeof(string));
            siemens_varType.Columns.Add("Value type",typeof(string));

            // One row per variable type name from the wrapper, with the same string used for
            // display and for the stored value.
            foreach (string varType in SiemensWrapperVarType.GetAllVarTypes())
            {
                DataRow row = siemens_varType.NewRow();
                row["Display"] = varType.ToString();
                row["Value type"] = varType;
                siemens_varType.Rows.Add(row);
            }

            siemens_varTypeEditor.DataSource = siemens_varType;
            gvEvent_input_configuration.Columns["siemens_vartype"].ColumnEdit = siemens_varTypeEditor;
            // PopulateColumns creates the popup columns from the data table, and only then can the
            // duplicate "Value type" column be hidden.
            siemens_varTypeEditor.PopulateColumns();
            siemens_varTypeEditor.Columns["Value type"].Visible = false;

            valBitLookup = new RepositoryItemLookUpEdit();

            valBitLookup.DisplayMember = "Display";
            valBitLookup.ValueMember = "Value type";
            valBitLookup.NullText = null;

            // Trigger values for bit variables are stored as the strings "True" and "False".
            DataTable boolTable = new DataTable();
            boolTable.Columns.Add("Display", typeof(string));
            boolTable.Columns.Add("Value type", typeof(string));

            DataRow rowT = boolTable.NewRow();
            rowT["Display"] = "True";
            rowT["Value type"] = "True";
            boolTable.Rows.Add(rowT);

            DataRow rowF = boolTable.NewRow();
            rowF["Display"] = "False";
            rowF["Value type"] = "False";
            boolTable.Rows.Add(rowF);

            valBitLookup.DataSource = boolTable;

            // set lookup only when variable is bit type
            gvEvent_input_configuration.CustomRowCellEdit += GvEvent_input_configuration_CustomRowCellEdit;

            // Type-specific fields are hidden in the upper grid, which keeps the type, name and
            // trigger_rfid_reading columns; the lower grid shows the type-specific fields instead.
            gridViewEventInput.Columns["reader_io_port_number"].Visible = false;
            gridViewEventInput.Columns["reader_io_trigger_value"].Visible = false;
            gridViewEventInput.Columns["db_connection_string"].Visible = false;
            gridViewEventInput.Columns["db_trigger_query"].Visible = false;
            gridViewEventInput.Columns["db_trigger_value"].Visible = false;
            gridViewEventInput.Columns["siemens_IPv4"].Visible = false;
            gridViewEventInput.Columns["siemens_vartype"].Visible = false;
            gridViewEventInput.Columns["siemens_data_trigger_value"].Visible = false;
            gridViewEventInput.Columns["siemens_field_definition"].Visible = false;
            gridViewEventInput.Columns["WCF_service_trigger_value"].Visible = false;
            gridViewEventInput.Columns["multi_gpio_event_event_id"].Visible = false;
            gridViewEventInput.Columns["multi_gpio_event_event_sequence_matters"].Visible = false;
        }
        private void GvEvent_input_configuration_CustomRowCellEdit(object sender, DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventArgs e)
        {
            // Only the Siemens trigger value cell is customised; every other column keeps its own
            // editor.
            if (e.Column.FieldName == "siemens_data_trigger_value")
            {
                var view = sender as DevExpress.XtraGrid.Views.Grid.GridView;
                if (view == null) return;

                // Reads the vartype of the same row, so changing that row's type changes which
                // editor its trigger value cell gets; a null vartype gives a null string.
                var dataType = view.GetRowCellValue(e.RowHandle, view.Columns["siemens_vartype"])?.ToString();

                // Exact, case-sensitive match: a row typed "Bit" edits its trigger value through
                // the True/False lookup, and every other or empty type sets the item to null.
                if (dataType == "Bit")
                {
                    e.RepositoryItem = valBitLookup;
                }
                else
                {
                    e.RepositoryItem = null;
                }
            }
        }

        private void event_inputBindingNavigatorSaveItem_Click(object sender, EventArgs e)
        {
            // CloseEditor posts the value of an in-place editor still open, and UpdateCurrentRow
            // ends the row edit; without these a cell still being typed in would not reach the
            // entity before saving, and both grids need it.
            this.gridViewEventInput.CloseEditor();
            this.gridViewEventInput.UpdateCurrentRow();

            this.gvEvent_input_configuration.CloseEditor();
            this.gvEvent_input_configuration.UpdateCurrentRow();

            this.PushDataToDatabase();
        }

        private void PushDataToDatabase()
        {
            try
            {
                // EndEdit commits the binding source's pending item, such as a row just added with
                // the navigator, so SaveChanges sees it.
                this.event_inputBindingSource.EndEdit();
                this.dbContext.SaveChanges();
            }
            catch (System.Data.Entity.Validation.DbEntityValidationException ex)
            {
                // Only entity validation failures are handled; any other exception from
                // SaveChanges leaves this method.
                string errorMessages = "";
                foreach (var entityValidationErrors in ex.EntityValidationErrors)
                {
                    // Per failing entity, a header naming its type and state is followed by one
                    // part per property error; e.g. an added event_input with two errors yields a
                    // header and two "- Property" parts.
                    errorMessages += string.Format("Entity of type \"{0}\" in state \"{1}\" has the following validation errors:",
                        entityValidationErrors.Entry.Entity.GetType().Name,
                        entityValidationErrors.Entry.State);

                    foreach (var validationError in entityValidationErrors.ValidationErrors)
                    {
                        errorMessages += string.Format("- Property: \"{0}\", Error: \"{1}\"",
                            validationError.PropertyName,
                            validationError.ErrorMessage);
                    }
                }
                MessageBox.Show(errorMessages, "Errors in row", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void gridViewEventInput_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
        {
            // Commits the open editor so the row read next carries its latest values, including a
            // just-chosen type.
            this.gridViewEventInput.CloseEditor();
            updateInputEventRowConfiguration();
        }

        private void updateInputEventRowConfiguration()
        {
            // Nothing is refreshed when no row is focused or the focused handle does not map to an
            // event_input, so the lower grid keeps showing its previous row.
            var rowIndex = this.gridViewEventInput.FocusedRowHandle;
            if (rowIndex != GridControl.InvalidRowHandle)
            {
                var row = gridViewEventInput.GetRow(rowIndex) as event_input;
                if (row != null)
                {
                    // Clear the list and set the new row as the bound object
                    this.eventInputList.Clear();
                    this.eventInputList.Add(row);

                    // Update the configuration columns visibility 

                    foreach (DevExpress.XtraGrid.Columns.GridColumn column in gvEvent_input_configuration.Columns)
                    {
                        // Every column is hidden first and the switch reveals only the current
                        // type's set; NONE, API and unlisted values therefore leave the lower grid
                        // with no visible columns.
                        column.Visible = false; // Hide all columns initially
                    }

                    // The stored type id is read as an InputEventType, so the ids in
                    // input_event_type have to match the enum's values.
                    var inputEventType = (InputEventType)row.id_input_event_type;

                    switch (inputEventType)
                    {
                        case InputEventType.NONE:
                            break;

                        case InputEventType.LOCAL_READER:
                            this.gvEvent_input_configuration.Columns["reader_io_port_number"].Visible = true;
                            this.gvEvent_input_configuration.Columns["reader_io_trigger_value"].Visible = true;

                            // VisibleIndex values order the shown columns from left to right.
                            this.gvEvent_input_configuration.Columns["reader_io_port_number"].VisibleIndex = 1;
                            this.gvEvent_input_configuration.Columns["reader_io_trigger_value"].VisibleIndex = 2;

                            break;
                        case InputEventType.DATABASE:
                            this.gvEvent_input_configuration.Columns["db_connection_string"].Visible = true;
                            this.gvEvent_input_configuration.Columns["db_trigger_query"].Visible = true;
                            this.gvEvent_input_configuration.Columns["db_trigger_value"].Visible = true;

                            this.gvEvent_input_configuration.Columns["db_connection_string"].VisibleIndex = 1;
                            this.gvEvent_input_configuration.Columns["db_trigger_query"].VisibleIndex = 2;
                            this.gvEvent_input_configuration.Columns["db_trigger_value"].VisibleIndex = 3;

                            break;
                        // A Siemens input shows its address, field definition, variable type and
                        // trigger value; the trigger value editor then depends on the variable
                        // type through CustomRowCellEdit.
                        case InputEventType.SIEMENS:
                            this.gvEvent_input_configuration.Columns["siemens_IPv4"].Visible = true;
                            this.gvEvent_input_configuration.Columns["siemens_field_definition"].Visible = true;
                            this.gvEvent_input_configuration.Columns["siemens_vartype"].Visible = true;
                            this.gvEvent_input_configuration.Columns["siemens_data_trigger_value"].Visible = true;

                            this.gvEvent_input_configuration.Columns["siemens_IPv4"].VisibleIndex = 0;
                            this.gvEvent_input_configuration.Columns["siemens_field_definition"].VisibleIndex = 1;
                            this.gvEvent_input_configuration.Columns["siemens_vartype"].VisibleIndex = 2;
                            this.gvEvent_input_configuration.Columns["siemens_data_trigger_value"].VisibleIndex = 3;
                            break;
                        case InputEventType.WEBSERVICE:
                            this.gvEvent_input_configuration.Columns["WCF_service_trigger_value"].Visible = true;

                            this.gvEvent_input_configuration.Columns["WCF_service_trigger_value"].VisibleIndex = 1;
                            break;
                        case InputEventType.API:
                            break;
                        // The GPIO event id column uses the read-only button editor, whose click
                        // opens the sub-editor; the sequence flag column is read-only and changes
                        // only through that dialog.
                        case InputEventType.MULTI_GPIO_EVENT:
                            this.gvEvent_input_configuration.Columns["multi_gpio_event_event_id"].Visible = true;
                            this.gvEvent_input_configuration.Columns["multi_gpio_event_event_id"].VisibleIndex = 1;

                            this.gvEvent_input_configuration.Columns["multi_gpio_event_event_sequence_matters"].Visible = true;
                            this.gvEvent_input_configuration.Columns["multi_gpio_event_event_sequence_matters"].VisibleIndex = 2;
                            break;
                        default:
                            break;
                    }
                }
            }

        }

        private void InputTypes_EditValueChanging(object sender, DevExpress.XtraEditors.Controls.ChangingEventArgs e)
        {
            // Asks for yes/no confirmation before switching the type; Yes clears the focused row's
            // reader, database, Siemens and web service fields so settings of the old type are
            // dropped, and No sets Cancel so the editor keeps the previous type.
            if (DevExpress.XtraEditors.XtraMessageBox.Show("Želite zamenjati tip vhodnega dogodka", "", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                this.gridViewEventInput.SetFocusedRowCellValue("reader_io_port_number", null);
                this.gridViewEventInput.SetFocusedRowCellValue("reader_io_trigger_value", null);
                this.gridViewEventInput.SetFocusedRowCellValue("db_connection_string", null);
                this.gridViewEventInput.SetFocusedRowCellValue("db_trigger_query", null);
                this.gridViewEventInput.SetFocusedRowCellValue("db_trigger_value", null);
                this.gridViewEventInput.SetFocusedRowCellValue("siemens_IPv4", null);
                this.gridViewEventInput.SetFocusedRowCellValue("siemens_field_definition", null);
                this.gridViewEventInput.SetFocusedRowCellValue("siemens_data_trigger_value", null);
                this.gridViewEventInput.SetFocusedRowCellValue("WCF_service_trigger_value", null);
            } else
            {
                // Cancel event if NO is selected
                e.Cancel = true;
            }
        }

        private void inputTypes_EditValueChanged(object sender, EventArgs e)
        {   
            // The type is committed to the row before updateInputEventRowConfiguration reads it,
            // so the lower grid shows the columns of the new type.
            this.gridViewEventInput.CloseEditor();
            updateInputEventRowConfiguration();
           
        }

        private void repositoryItemButtonEditGPI_Click(object sender, EventArgs e)
        {
            // The button sits in the lower grid, whose only row is the entity held in
            // eventInputList, i.e. the one focused in the upper grid.
            int rowIndex = gvEvent_input_configuration.FocusedRowHandle;
            object row = gvEvent_input_configuration.GetRow(rowIndex);

            // Passes the entity's id, name and sequence flag, with a null flag passed as false.
            var subForm = new MultiInputEventEditor(((event_input)row).id, ((event_input)row).name, ((event_input)row).multi_gpio_event_event_sequence_matters.GetValueOrDefault());

            var ret = subForm.ShowDialog(this);
            // Only on OK is the dialog's sequence flag copied back and saved at once through the
            // shared context, which also writes any other pending edits; RefreshData then redraws
            // the grid with the new value.
            if (ret == DialogResult.OK)
            {
                ((event_input)row).multi_gpio_event_event_sequence_matters = subForm._sequenceMatters;

                gvEvent_input_configuration.EndInit();
                dbContext.SaveChanges();
                gvEvent_input_configuration.RefreshData();
            }
        }
    }
}
