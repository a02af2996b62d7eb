using System;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Grid;
using TrackIS.DataModel;
using TrackIS.SharedMethods;

namespace TrackIS.Manager
{
    public partial class ReadPointConfiguration : Form
    {
        /// <summary>
        /// One context lives for the whole form. All five grids edit its tracked entities, and
        /// SaveChanges writes every pending change, not just the focused grid's.
        /// </summary>
        private TrackIS_Entities dbContext;

        public ReadPointConfiguration()
        {
            InitializeComponent();

            dbContext = new TrackIS_Entities();
            dbContext.Database.Connection.ConnectionString = CommonVariables.Instance.ConnectionString;

            // Loading every set fills the navigation collections the child grids show.
            dbContext.reader.Load();
            dbContext.read_point.Load();
            dbContext.antenna.Load();
            dbContext.reader_io.Load();
            dbContext.read_point_events.Load();
            readerBindingSource.DataSource = dbContext.reader.Local.ToBindingList();

            gcReader.DataSource = readerBindingSource;
            gcReadPoint.DataSource = read_pointBindingSource;
            gcAntenna.DataSource = antennaBindingSource;
            gcReaderIo.DataSource = reader_ioBindingSource;
            gcReadPointEvents.DataSource = read_point_eventsBindingSource;

            gvReader.Columns["id_reader_type"].ColumnEdit = LookUp(dbContext.reader_type.ToList());
            gvReaderIo.Columns["id_io_port_type"].ColumnEdit = LookUp(dbContext.io_port_type.ToList());
            gvReadPointEvents.Columns["id_event_input"].ColumnEdit = LookUp(dbContext.event_input.ToList());
            gvReadPointEvents.Columns["id_event_output"].ColumnEdit = LookUp(dbContext.event_output.ToList());

            // Keys and navigation properties are not edited in the grids.
            HideColumns(gvReader, "id", "read_point", "reader_io", "reader_type");
            HideColumns(gvReadPoint, "id", "id_reader", "antenna", "read_point_events", "reader");
            HideColumns(gvAntenna, "id", "id_read_point", "read_point");
            HideColumns(gvReaderIo, "id", "id_reader", "io_port_type", "reader");
            HideColumns(gvReadPointEvents, "id", "id_read_point", "event_input", "event_output", "read_point");

            // The navigator works on the grid that was entered last.
            gcReader.Enter += (s, e) => bindingNavigator.BindingSource = readerBindingSource;
            gcReadPoint.Enter += (s, e) => bindingNavigator.BindingSource = read_pointBindingSource;
            gcAntenna.Enter += (s, e) => bindingNavigator.BindingSource = antennaBindingSource;
            gcReaderIo.Enter += (s, e) => bindingNavigator.BindingSource = reader_ioBindingSource;
            gcReadPointEvents.Enter += (s, e) => bindingNavigator.BindingSource = read_point_eventsBindingSource;
        }

        /// <summary>
        /// The read point and IO grids show the focused reader's collections. The binding lists
        /// are backed by those collections, so rows added there belong to the reader.
        /// </summary>
        private void readerBindingSource_CurrentChanged(object sender, EventArgs e)
        {
            reader reader = readerBindingSource.Position < 0 ? null : readerBindingSource.Current as reader;
            read_pointBindingSource.DataSource = reader == null ? (object)typeof(read_point) : reader.read_point.ToBindingList();
            reader_ioBindingSource.DataSource = reader == null ? (object)typeof(reader_io) : reader.reader_io.ToBindingList();
        }

        private void read_pointBindingSource_CurrentChanged(object sender, EventArgs e)
        {
            read_point readPoint = read_pointBindingSource.Position < 0 ? null : read_pointBindingSource.Current as read_point;
            antennaBindingSource.DataSource = readPoint == null ? (object)typeof(antenna) : readPoint.antenna.ToBindingList();
            read_point_eventsBindingSource.DataSource = readPoint == null ? (object)typeof(read_point_events) : readPoint.read_point_events.ToBindingList();
        }

        private static RepositoryItemLookUpEdit LookUp(object dataSource)
        {
            return new RepositoryItemLookUpEdit { DataSource = dataSource, DisplayMember = "name", ValueMember = "id", NullText = null };
        }

        private static void HideColumns(GridView view, params string[] fieldNames)
        {
            foreach (string fieldName in fieldNames)
            {
                view.Columns[fieldName].Visible = false;
            }
        }

        /// <summary>
        /// Removing a child from its parent's collection would only clear its key, and the keys of
        /// reader IO and read point events can't be null, so the entity is removed from its set.
        /// </summary>
        private void bindingNavigatorDeleteItem_Click(object sender, EventArgs e)
        {
            BindingSource source = bindingNavigator.BindingSource;
            object current = source.Current;
            if (current != null)
            {
                dbContext.Set(ObjectContext.GetObjectType(current.GetType())).Remove(current);
                if (source.Contains(current))
                {
                    source.Remove(current);
                }
            }
        }

        private void bindingNavigatorSaveItem_Click(object sender, EventArgs e)
        {
            // Closing the editors pushes any value still open in a cell into its entity.
            foreach (GridView view in new[] { gvReader, gvReadPoint, gvAntenna, gvReaderIo, gvReadPointEvents })
            {
                view.CloseEditor();
                view.UpdateCurrentRow();
            }
            PushDataToDatabase();
        }

        private void PushDataToDatabase()
        {
            try
            {
                readerBindingSource.EndEdit();
                read_pointBindingSource.EndEdit();
                antennaBindingSource.EndEdit();
                reader_ioBindingSource.EndEdit();
                read_point_eventsBindingSource.EndEdit();
                dbContext.SaveChanges();
            }
            catch (System.Data.Entity.Validation.DbEntityValidationException ex)
            {
                string errorMessages = "";
                foreach (var entityValidationErrors in ex.EntityValidationErrors)
                {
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
    }
}
