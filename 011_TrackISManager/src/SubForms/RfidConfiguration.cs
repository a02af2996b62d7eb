/*
 * Edits the rfid table in a grid. All rows are loaded into one Entity Framework context, and the
 * grid is bound to that context's local view, so grid edits and file imports both change tracked
 * entities. The save button and an import both end in PushDataToDatabase. That method stamps
 * change_date on added and modified tags, saves, and shows validation errors instead of throwing
 * them.
 */
using System;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TrackIS.DataModel;
using TrackIS.SharedMethods;

namespace TrackIS.Manager.SubForms
{
    /// <summary>
    /// The rfid table: the valid tags (tag_id and its name) the service loads at start. Tags are
    /// edited in the grid or imported from a text file with one "tag_id;name" line per tag.
    /// </summary>
    public class RfidConfiguration : Form
    {
        /// <summary>
        /// Lives as long as the form and tracks every change until it is saved.
        /// </summary>
        private TrackIS_Entities dbContext;

        public RfidConfiguration()
        {
            InitializeComponent();

            dbContext = new TrackIS_Entities();
            // The connection string is replaced before any query, so the load in the next line
            // uses the shared setting.
            dbContext.Database.Connection.ConnectionString = CommonVariables.Instance.ConnectionString;
            dbContext.rfid.Load();
            // The binding list wraps Local, so rows added or deleted in the grid become Added or
            // Deleted entities in the context.
            rfidBindingSource.DataSource = dbContext.rfid.Local.ToBindingList();
            gcRfid.DataSource = rfidBindingSource;
            gvRfid.Columns["Id"].Visible = false;
            // change_date is only set by PushDataToDatabase, so it is read-only in the grid.
            gvRfid.Columns["change_date"].OptionsColumn.AllowEdit = false;
        }

        /// <summary>
        /// Lines are "tag_id;name" (a comma or tab also separates). A tag already in the table
        /// gets the new name; an empty line or one without a tag is skipped. Returns the number of
        /// tags taken.
        /// </summary>
        internal int ImportTags(string fileName)
        {
            int count = 0;
            foreach (string line in File.ReadAllLines(fileName))
            {
                // The count of 2 keeps any further separators in the name. For example, "A1;Gate
                // 1;x" gives tag "A1" and name "Gate 1;x".
                string[] fields = line.Split(new[] { ';', ',', '\t' }, 2);
                string tagId = fields[0].Trim();
                if (tagId.Length == 0)
                {
                    continue;
                }
                // A line with only a tag gives a null name, which clears the name of a tag already
                // in the table.
                string name = fields.Length > 1 ? fields[1].Trim() : null;
                // Local also holds tags added earlier in this import, so a tag repeated in the
                // file is updated rather than added twice. Both lines still add to the count.
                rfid tag = dbContext.rfid.Local.FirstOrDefault(r => r.tag_id == tagId);
                if (tag == null)
                {
                    dbContext.rfid.Add(new rfid { tag_id = tagId, name = name });
                }
                else
                {
                    tag.name = name;
                }
                count++;
            }
            // A single save writes the whole import.
            PushDataToDatabase();
            return count;
        }

        private void btnImport_Click(object sender, EventArgs e)
        {
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                int count = ImportTags(openFileDialog.FileName);
                lblStatus.Text = string.Format("Uvoženih oznak: {0}", count);
            }
        }

        private void bindingNavigatorSaveItem_Click(object sender, EventArgs e)
        {
            // Commits the cell being edited and the current row to the entity, so an unfinished
            // edit is saved too.
            gvRfid.CloseEditor();
            gvRfid.UpdateCurrentRow();
            PushDataToDatabase();
        }

        private void PushDataToDatabase()
        {
            rfidBindingSource.EndEdit();
            // change_date tells when a tag was added or renamed.
            dbContext.ChangeTracker.DetectChanges();
            // DetectChanges runs first, so edits made through the bindings already show as
            // Modified when the date is stamped.
            foreach (var entry in dbContext.ChangeTracker.Entries<rfid>().Where(r => r.State == EntityState.Added || r.State == EntityState.Modified))
            {
                entry.Entity.change_date = DateTime.Now;
            }
            try
            {
                dbContext.SaveChanges();
                gvRfid.RefreshData();
            }
            catch (System.Data.Entity.Validation.DbEntityValidationException ex)
            {
                // Example of a line in the message: "tag_id: <validation message>". Unsaved
                // changes stay in the context, so a later save tries them again.
                string errorMessages = string.Join("\r\n", ex.EntityValidationErrors.SelectMany(v => v.ValidationErrors).Select(v => v.PropertyName + ": " + v.ErrorMessage));
                MessageBox.Show(errorMessages, "Errors in row", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private System.ComponentModel.IContainer components = null;
        private BindingSource rfidBindingSource;
        private BindingNavigator bindingNavigator;
        private ToolStripButton bindingNavigatorSaveItem;
        private ToolStripButton btnImport;
        private ToolStripLabel lblStatus;
        private OpenFileDialog openFileDialog;
        private DevExpress.XtraGrid.GridControl gcRfid;
        private DevExpress.XtraGrid.Views.Grid.GridView gvRfid;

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
            rfidBindingSource = new BindingSource(components);
            bindingNavigator = new BindingNavigator(true);
            bindingNavigatorSaveItem = new ToolStripButton();
            btnImport = new ToolStripButton();
            lblStatus = new ToolStripLabel();
            openFileDialog = new OpenFileDialog();
            gcRfid = new DevExpress.XtraGrid.GridControl();
            gvRfid = new DevExpress.XtraGrid.Views.Grid.GridView();
            SuspendLayout();
            // 
            // bindingNavigator
            // 
            bindingNavigator.BindingSource = rfidBindingSource;
            bindingNavigator.Items.AddRange(new ToolStripItem[] { bindingNavigatorSaveItem, new ToolStripSeparator(), btnImport, lblStatus });
            bindingNavigator.Name = "bindingNavigator";
            bindingNavigatorSaveItem.Image = Properties.Resources.save_32x32;
            bindingNavigatorSaveItem.Name = "bindingNavigatorSaveItem";
            bindingNavigatorSaveItem.Text = "Save Data";
            bindingNavigatorSaveItem.Click += bindingNavigatorSaveItem_Click;
            btnImport.DisplayStyle = ToolStripItemDisplayStyle.Text;
            btnImport.Name = "btnImport";
            btnImport.Text = "Uvoz RFID oznak...";
            btnImport.Click += btnImport_Click;
            lblStatus.Name = "lblStatus";
            openFileDialog.Filter = "Text (*.txt;*.csv)|*.txt;*.csv|All files (*.*)|*.*";
            // 
            // gcRfid
            // 
            gcRfid.Dock = DockStyle.Fill;
            gcRfid.MainView = gvRfid;
            gcRfid.Name = "gcRfid";
            gcRfid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { gvRfid });
            gvRfid.GridControl = gcRfid;
            gvRfid.Name = "gvRfid";
            gvRfid.OptionsView.ShowGroupPanel = false;
            // 
            // RfidConfiguration
            // 
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(900, 600);
            Controls.Add(gcRfid);
            Controls.Add(bindingNavigator);
            Name = "RfidConfiguration";
            Text = "RFID oznake";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
