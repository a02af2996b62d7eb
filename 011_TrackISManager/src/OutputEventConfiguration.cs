/*
 * Two grids edit the output event rows kept in one shared database context. Settings_Load loads
 * every event_output row into the upper grid and hooks up the editors. Whenever the focused upper
 * row or its event type changes, updateOutputEventRowConfiguration copies that row into a one-item
 * list shown in the lower grid and shows only the columns used by its type. Edits in either grid
 * change the same tracked entity objects. The save button, or the web event dialog, commits
 * pending cell edits and calls SaveChanges on the context.
 */
using DevExpress.Utils;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TrackIS.DataModel;
using TrackIS.SharedMethods;
using System.Data.Entity;
using System.ComponentModel;
using System.Reflection;
using DevExpress.XtraGrid.Columns;
using TrackIS.Manager.Domain;
using TrackIS.Manager.SubForms;

namespace TrackIS.Manager
{
    public partial class OutputEventConfiguration : Form
    {

        /// <summary>
        /// Created in Settings_Load and used by every handler afterwards, so it tracks all loaded
        /// event_output and output_event_type rows. Any handler that runs before Load would find it
        /// null.
        /// </summary>
        private TrackIS_Entities dbContext;


        /// <summary>
        /// Filled once in Settings_Load from the public properties of TAGAnalyseResult. Each
        /// PropertyId is that property's position in the list, starting at 0, and the checked combo
        /// editors store these ids.
        /// </summary>
        public List<AnaylseResultProperties> ListOFTagAnalyseResultClassProperties = new List<AnaylseResultProperties>();


        /// <summary>
        /// Holds at most the one focused upper-grid entity. Because it holds that same object,
        /// edits made in the lower grid change the entity the context tracks, and SaveChanges
        /// stores them.
        /// </summary>
        BindingList<event_output> eventOutputList = new BindingList<event_output>();

        public OutputEventConfiguration()
        {
            InitializeComponent();
        }

        /// <summary>
        /// All setup runs on Load and not in the constructor, because the context and the added
        /// editors must exist before any selection event tries to rebuild the lower grid.
        /// </summary>
        private void Settings_Load(object sender, EventArgs e)
        {
            dbContext = new TrackIS_Entities();
            dbContext.Database.Connection.ConnectionString = CommonVariables.Instance.ConnectionString;

            // Binding to Local.ToBindingList keeps the grid and the context in step, so rows added
            // or deleted through the navigator become inserts or deletes on the next SaveChanges.
            dbContext.event_output.Load();
            event_outputBindingSource.DataSource = dbContext.event_output.Local.ToBindingList();
            gcEvent_output_configuration.DataSource = eventOutputList;

            // The counter is captured by the lambda below. For example, the first property, of
            // type Int32, gets id 0, the second gets id 1, and so on.
            int id = 0;

            (new TAGAnalyseResult()).GetType().GetProperties().Select(item => item).ToList().ForEach(item =>
            {
                // The display text joins the property name with its CLR type name, such as a
                // property X of type Int32 giving "X(Int32)".
                ListOFTagAnalyseResultClassProperties.Add(new AnaylseResultProperties
                {
                    PropertyName = item.Name + "(" + item.PropertyType.Name + ")",
                    PropertyId = id
                });
                id++;
            });

            // The type lookup shows the type name but stores its id in id_output_event_type. Its
            // changing and changed handlers ask for confirmation and then rebuild the lower grid.
            RepositoryItemLookUpEdit cbOutputEventType = new RepositoryItemLookUpEdit();
            cbOutputEventType.EditValueChanging += outputTypes_EditValueChanging;
            cbOutputEventType.EditValueChanged += outputTypes_EditValueChanged;
            cbOutputEventType.DisplayMember = "name";
            cbOutputEventType.ValueMember = "id";
            dbContext.output_event_type.Load();
            cbOutputEventType.DataSource = dbContext.output_event_type.Local.ToList();
            gridViewEventOutput.Columns["id_output_event_type"].ColumnEdit = cbOutputEventType;

            // Both checked combos list every analysed property, with a drop-down tall enough to
            // show all of them without scrolling.
            RepositoryItemCheckedComboBoxEdit checkedProperityNames = new RepositoryItemCheckedComboBoxEdit();
            checkedProperityNames.DataSource = ListOFTagAnalyseResultClassProperties;
            checkedProperityNames.ValueMember = "PropertyId";
            checkedProperityNames.DisplayMember = "PropertyName";
            checkedProperityNames.DropDownRows = ListOFTagAnalyseResultClassProperties.Count;
            event_outputGridControl.RepositoryItems.Add(checkedProperityNames);
            gvEvent_output_configuration.Columns["db_values"].ColumnEdit = checkedProperityNames;
            gvEvent_output_configuration.BestFitColumns();

            RepositoryItemCheckedComboBoxEdit webServiceJsonValues = new RepositoryItemCheckedComboBoxEdit();
            webServiceJsonValues.DataSource = ListOFTagAnalyseResultClassProperties;
            webServiceJsonValues.ValueMember = "PropertyId";
            webServiceJsonValues.DisplayMember = "PropertyName";
            webServiceJsonValues.DropDownRows = ListOFTagAnalyseResultClassProperties.Count;
            event_outputGridControl.RepositoryItems.Add(webServiceJsonValues);
            gvEvent_output_configuration.Columns["web_service_JSON_values"].ColumnEdit = webServiceJsonValues;
            gvEvent_output_configuration.BestFitColumns();

            // Adds the button column at runtime so that the WebService case can find it by the
            // field name "web_service_btn".
            RepositoryItemButtonEdit webServiceBtn = new RepositoryItemButtonEdit();

            gvEvent_output_configuration.Columns.Add(new GridColumn
            {
                Caption = "web_service_button",
                FieldName = "web_service_btn",
                Visible = true,
                VisibleIndex = 4,
                ColumnEdit = webServiceBtn
            });
            // Uses button index 0, which is the default button of a new button editor. Turning off
            // the text editor means a click can only open the dialog.
            webServiceBtn.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            webServiceBtn.Buttons[0].Kind = DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph;
            webServiceBtn.Buttons[0].Caption = "EDIT WEB EVENT";
            webServiceBtn.ButtonClick += webServiceButton_Click;

            // The upper grid keeps only the type and name columns, with the type first. All other
            // fields are edited in the lower grid.
            gridViewEventOutput.Columns.ToList().ForEach(item => item.Visible = false);
            gridViewEventOutput.Columns["id_output_event_type"].Visible = true;
            gridViewEventOutput.Columns["name"].Visible = true;
            gridViewEventOutput.Columns["id_output_event_type"].VisibleIndex = 0;
            gridViewEventOutput.Columns["name"].VisibleIndex = 1;
        }

        /// <summary>
        /// Each grid's active editor is closed and its row committed first. Without this, a value
        /// still being typed would not be in the entity when SaveChanges runs.
        /// </summary>
        private void event_outputBindingNavigatorSaveItem_Click(object sender, EventArgs e)
        {
            gvEvent_output_configuration.CloseEditor();
            gvEvent_output_configuration.UpdateCurrentRow();
            gridViewEventOutput.CloseEditor();
            gridViewEventOutput.UpdateCurrentRow();
            PushDataToDatabase();
        }

        private void gridViewEventOutput_RowUpdated(object sender, DevExpress.XtraGrid.Views.Base.RowObjectEventArgs e)
        {
        }

        /// <summary>
        /// Only validation failures are caught and shown. Any other exception from SaveChanges
        /// leaves this method unhandled.
        /// </summary>
        private void PushDataToDatabase()
        {
            try
            {
                // EndEdit commits the navigator's pending row, for example one just added, before
                // the context is saved.
                event_outputBindingSource.EndEdit();
                dbContext.SaveChanges();
            }
            catch (System.Data.Entity.Validation.DbEntityValidationException e)
            {
                string err = "";
                foreach (var eve in e.EntityValidationErrors)
                {
                    // The messages for each entity and each property are joined with no line
                    // breaks, so several errors show as one long line.
                    err += string.Format("Entity of type \"{0}\" in state \"{1}\" has the following validation errors:",
                    eve.Entry.Entity.GetType().Name, eve.Entry.State);
                    foreach (var ve in eve.ValidationErrors)
                        err += string.Format("- Property: \"{0}\", Error: \"{1}\"",
                            ve.PropertyName, ve.ErrorMessage);
                }
                MessageBox.Show(err, "Errors in row",
                     MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Closing the editor first commits any half-finished edit to the row that is losing focus,
        /// before the lower grid switches to the newly focused row.
        /// </summary>
        private void gridViewEventOutput_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
        {
            gridViewEventOutput.CloseEditor();
            updateOutputEventRowConfiguration();
        }

        /// <summary>
        /// Works from the focused row, not the selection set. The handle is InvalidRowHandle when
        /// no row has focus, and in that case or when GetRow returns null, the lower grid is left
        /// as it was.
        /// </summary>
        private void updateOutputEventRowConfiguration()
        {
            var selected = gridViewEventOutput.FocusedRowHandle;
            if (selected != GridControl.InvalidRowHandle)
            {
                event_output eventOutput = (event_output)gridViewEventOutput.GetRow(selected);

                if (eventOutput != null)
                {
                    // The list is cleared before the row is added so the lower grid never shows
                    // more than one event.
                    eventOutputList.Clear();
                    eventOutputList.Add(eventOutput);

                    // Every column is hidden first. A type id that matches none of the cases below
                    // therefore leaves the lower grid with no visible columns.
                    foreach (GridColumn gridCol in gvEvent_output_configuration.Columns)
                    {
                        gridCol.Visible = false;
                    }

                    // The stored integer id is cast straight to OutputEventType, so the ids in
                    // output_event_type must match the enum's values.
                    switch ((OutputEventType)eventOutput.id_output_event_type)
                    {
                        case OutputEventType.ReaderIO:
                            gvEvent_output_configuration.Columns["reader_io_state"].Visible = true;
                            gvEvent_output_configuration.Columns["reader_io_state"].VisibleIndex = 1;
                            break;

                        case OutputEventType.Database:
                            gvEvent_output_configuration.Columns["db_connection_string"].Visible = true;
                            gvEvent_output_configuration.Columns["db_query"].Visible = true;
                            gvEvent_output_configuration.Columns["db_values"].Visible = true;

                            gvEvent_output_configuration.Columns["db_connection_string"].VisibleIndex = 1;
                            gvEvent_output_configuration.Columns["db_query"].VisibleIndex = 2;
                            gvEvent_output_configuration.Columns["db_values"].VisibleIndex = 3;
                            break;
                        case OutputEventType.SiemensPLC:
                            gvEvent_output_configuration.Columns["siemens_IPv4"].Visible = true;
                            gvEvent_output_configuration.Columns["siemens_data_value"].Visible = true;

                            gvEvent_output_configuration.Columns["siemens_IPv4"].VisibleIndex = 0;
                            gvEvent_output_configuration.Columns["siemens_data_value"].VisibleIndex = 1;
                            break;

                        case OutputEventType.WebService:
                            gvEvent_output_configuration.Columns["web_service_address"].Visible = true;
                            gvEvent_output_configuration.Columns["web_service_JSON_Keys"].Visible = true;
                            gvEvent_output_configuration.Columns["web_service_JSON_values"].Visible = true;
                            gvEvent_output_configuration.Columns["web_service_btn"].Visible = true;

                            gvEvent_output_configuration.Columns["web_service_address"].VisibleIndex = 1;
                            gvEvent_output_configuration.Columns["web_service_JSON_Keys"].VisibleIndex = 2;
                            gvEvent_output_configuration.Columns["web_service_JSON_values"].VisibleIndex = 3;
                            gvEvent_output_configuration.Columns["web_service_btn"].VisibleIndex = 4;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Runs before the new type is accepted. Answering No sets Cancel so the old type stays.
        /// Answering Yes clears the type-specific fields of the focused upper row, so settings from
        /// the old type are not saved with the new one.
        /// </summary>
        private void outputTypes_EditValueChanging(object sender, DevExpress.XtraEditors.Controls.ChangingEventArgs e)
        {
            if (XtraMessageBox.Show("Želite zamenjati tip vhodnega dogodka", "", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                gridViewEventOutput.SetFocusedRowCellValue("reader_io_state", null);
                gridViewEventOutput.SetFocusedRowCellValue("db_connection_string", null);
                gridViewEventOutput.SetFocusedRowCellValue("db_query", null);
                gridViewEventOutput.SetFocusedRowCellValue("db_values", null);
                gridViewEventOutput.SetFocusedRowCellValue("siemens_IPv4", null);
                gridViewEventOutput.SetFocusedRowCellValue("siemens_data_value", null);
                gridViewEventOutput.SetFocusedRowCellValue("web_service_address", null);
                gridViewEventOutput.SetFocusedRowCellValue("web_service_JSON_Keys", null);
                gridViewEventOutput.SetFocusedRowCellValue("web_service_JSON_values", null);
                // The request type is set to 0 and not null, unlike the other cleared fields.
                gridViewEventOutput.SetFocusedRowCellValue("id_web_event_request_type", 0);
                gridViewEventOutput.SetFocusedRowCellValue("web_event_endpoint", null);
                gridViewEventOutput.SetFocusedRowCellValue("web_event_url_keys", null);
                gridViewEventOutput.SetFocusedRowCellValue("web_event_url_values", null);
                gridViewEventOutput.SetFocusedRowCellValue("web_event_query_keys", null);
                gridViewEventOutput.SetFocusedRowCellValue("web_event_query_values", null);
                gridViewEventOutput.SetFocusedRowCellValue("web_event_JSON_keys", null);
                gridViewEventOutput.SetFocusedRowCellValue("web_event_JSON_values", null);
            }
            else
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Closing the editor writes the newly chosen id into the row, so the rebuild reads the new
        /// type and not the old one.
        /// </summary>
        private void outputTypes_EditValueChanged(object sender, EventArgs e)
        {
            gridViewEventOutput.CloseEditor();
            updateOutputEventRowConfiguration();
        }

        /// <summary>
        /// The values come from the single row in the lower grid. The request type is stored as an
        /// integer in the row and cast to RequestType for the dialog, then back to int when it is
        /// written.
        /// </summary>
        private void webServiceButton_Click(object sender, EventArgs e)
        {

            WebEvent data = new WebEvent();
            data.Endpoint = (string)gvEvent_output_configuration.GetFocusedRowCellValue("web_event_endpoint");
            data.RequestType = (RequestType)gvEvent_output_configuration.GetFocusedRowCellValue("id_web_event_request_type");
            data.UrlKeys = (string)gvEvent_output_configuration.GetFocusedRowCellValue("web_event_url_keys");
            data.UrlValues = (string)gvEvent_output_configuration.GetFocusedRowCellValue("web_event_url_values");
            data.QueryKeys = (string)gvEvent_output_configuration.GetFocusedRowCellValue("web_event_query_keys");
            data.QueryValues = (string)gvEvent_output_configuration.GetFocusedRowCellValue("web_event_query_values");
            data.JsonKeys = (string)gvEvent_output_configuration.GetFocusedRowCellValue("web_event_JSON_keys");
            data.JsonValues = (string)gvEvent_output_configuration.GetFocusedRowCellValue("web_event_JSON_values");
            data.HeadersKeys = (string)gvEvent_output_configuration.GetFocusedRowCellValue("web_event_headers_keys");
            data.HeadersValues = (string)gvEvent_output_configuration.GetFocusedRowCellValue("web_event_headers_values");

            WebEventConfigurationForm form = new WebEventConfigurationForm(data);
            // Whatever ShowDialogForm returns is written back to all ten web event fields of the
            // focused row.
            data = form.ShowDialogForm();

            gvEvent_output_configuration.SetFocusedRowCellValue("web_event_endpoint", data.Endpoint);
            gvEvent_output_configuration.SetFocusedRowCellValue("id_web_event_request_type", (int)data.RequestType);
            gvEvent_output_configuration.SetFocusedRowCellValue("web_event_url_keys", data.UrlKeys);
            gvEvent_output_configuration.SetFocusedRowCellValue("web_event_url_values", data.UrlValues);
            gvEvent_output_configuration.SetFocusedRowCellValue("web_event_query_keys", data.QueryKeys);
            gvEvent_output_configuration.SetFocusedRowCellValue("web_event_query_values", data.QueryValues);
            gvEvent_output_configuration.SetFocusedRowCellValue("web_event_JSON_keys", data.JsonKeys);
            gvEvent_output_configuration.SetFocusedRowCellValue("web_event_JSON_values", data.JsonValues);
            gvEvent_output_configuration.SetFocusedRowCellValue("web_event_headers_keys", data.HeadersKeys);
            gvEvent_output_configuration.SetFocusedRowCellValue("web_event_headers_values", data.HeadersValues);

            // Clicking the save button in code runs the same commit-and-save path, so each edit
            // made in the dialog is stored at once.
            event_outputBindingNavigatorSaveItem.PerformClick();
        }
    }
}
