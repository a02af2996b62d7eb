using System;
using System.ComponentModel;
using System.Data.Entity;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;
using TrackIS.DataModel;
using TrackIS.SharedMethods;

namespace TrackIS.Manager
{
    /// <summary>
    /// Edits the GPI port conditions (multi_gpio_event rows) of one multi-GPIO input event: each
    /// condition is a port, the state it needs (1 = HI, 0 = LO), its place in the sequence and the
    /// logical condition joining it to the next one. OK saves the rows; the caller stores the
    /// sequence flag from <see cref="_sequenceMatters"/>.
    /// </summary>
    public class MultiInputEventEditor : Form
    {
        public bool _sequenceMatters;

        private readonly int eventInputId;
        private TrackIS_Entities dbContext;

        public MultiInputEventEditor(int eventInputId, string name, bool seqMatters)
        {
            InitializeComponent();
            this.eventInputId = eventInputId;
            _sequenceMatters = seqMatters;
            cbSequenceMatters.Checked = seqMatters;
            Text = "Multi GPIO: " + name;

            dbContext = new TrackIS_Entities();
            // The context opens its connection lazily, so the connection string must be set before
            // the first query below.
            dbContext.Database.Connection.ConnectionString = CommonVariables.Instance.ConnectionString;
            // Load brings only this event's conditions into Local, in sequence order. The grid
            // binds to Local, so the grid and the context share the same objects.
            dbContext.multi_gpio_event.Where(m => m.event_input_id == eventInputId).OrderBy(m => m.sequence_number).Load();
            multiGpioBindingSource.DataSource = dbContext.multi_gpio_event.Local.ToBindingList();
            gcConditions.DataSource = multiGpioBindingSource;

            // Ports 1 to 4 are stored as numbers. The state is stored as the text "1" or "0", and
            // the condition as the enum name.
            gvConditions.Columns["port"].ColumnEdit = LookUp(Enumerable.Range(1, 4).Select(p => new { Name = "Port " + p, Value = p }).ToList());
            gvConditions.Columns["value"].ColumnEdit = LookUp(new[] { new { Name = "HI", Value = "1" }, new { Name = "LO", Value = "0" } });
            gvConditions.Columns["condition"].ColumnEdit = LookUp(Enum.GetNames(typeof(LogicalCondition)).Select(c => new { Name = c, Value = c }).ToList());
            foreach (string fieldName in new[] { "id", "event_input_id", "event_output_id", "ended", "event_input", "event_output" })
            {
                gvConditions.Columns[fieldName].Visible = false;
            }
        }

        /// <summary>The condition names the service parses (a null condition means None).</summary>
        private enum LogicalCondition { None, AND, OR }

        private static RepositoryItemLookUpEdit LookUp(object dataSource)
        {
            return new RepositoryItemLookUpEdit { DataSource = dataSource, DisplayMember = "Name", ValueMember = "Value", NullText = null };
        }

        private void multiGpioBindingSource_AddingNew(object sender, AddingNewEventArgs e)
        {
            // A new condition belongs to this input event and comes last in the sequence. It is
            // made by the context, so it is of the loaded conditions' (proxy) type.
            multi_gpio_event condition = dbContext.multi_gpio_event.Create();
            condition.event_input_id = eventInputId;
            // The new number is one past the highest loaded number, for example 1, 2, 5 gives 6,
            // and no rows gives 1. Removed rows are no longer in Local, so they do not count.
            condition.sequence_number = dbContext.multi_gpio_event.Local.Select(m => m.sequence_number).DefaultIfEmpty(0).Max() + 1;
            condition.port = 1;
            condition.value = "1";
            e.NewObject = condition;
        }

        /// <summary>
        /// The navigator's own delete handling is detached in InitializeComponent, so removal goes
        /// through the context. This marks the row for deletion, and it also leaves Local and so
        /// the grid.
        /// </summary>
        private void bindingNavigatorDeleteItem_Click(object sender, EventArgs e)
        {
            if (multiGpioBindingSource.Current is multi_gpio_event condition)
            {
                dbContext.multi_gpio_event.Remove(condition);
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // These steps push the cell being edited into the entity. Without them the last edit
            // would be missing from SaveChanges.
            gvConditions.CloseEditor();
            gvConditions.UpdateCurrentRow();
            multiGpioBindingSource.EndEdit();
            dbContext.SaveChanges();
            // This is set only after SaveChanges returns. If saving throws, the dialog stays open
            // and the flag is unchanged.
            _sequenceMatters = cbSequenceMatters.Checked;
            DialogResult = DialogResult.OK;
        }

        private System.ComponentModel.IContainer components = null;
        private BindingSource multiGpioBindingSource;
        private BindingNavigator bindingNavigator;
        private DevExpress.XtraGrid.GridControl gcConditions;
        private DevExpress.XtraGrid.Views.Grid.GridView gvConditions;
        private CheckBox cbSequenceMatters;
        private FlowLayoutPanel panelButtons;
        private DevExpress.XtraEditors.SimpleButton btnOk;
        private DevExpress.XtraEditors.SimpleButton btnCancel;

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
            multiGpioBindingSource = new BindingSource(components);
            bindingNavigator = new BindingNavigator(true);
            gcConditions = new DevExpress.XtraGrid.GridControl();
            gvConditions = new DevExpress.XtraGrid.Views.Grid.GridView();
            cbSequenceMatters = new CheckBox();
            panelButtons = new FlowLayoutPanel();
            btnOk = new DevExpress.XtraEditors.SimpleButton();
            btnCancel = new DevExpress.XtraEditors.SimpleButton();
            SuspendLayout();
            multiGpioBindingSource.AddingNew += multiGpioBindingSource_AddingNew;
            bindingNavigator.BindingSource = multiGpioBindingSource;
            bindingNavigator.DeleteItem.Click += bindingNavigatorDeleteItem_Click;
            bindingNavigator.DeleteItem = null;
            gcConditions.Dock = DockStyle.Fill;
            gcConditions.MainView = gvConditions;
            gcConditions.Name = "gcConditions";
            gcConditions.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { gvConditions });
            gvConditions.GridControl = gcConditions;
            gvConditions.Name = "gvConditions";
            gvConditions.OptionsView.ShowGroupPanel = false;
            cbSequenceMatters.Dock = DockStyle.Bottom;
            cbSequenceMatters.Name = "cbSequenceMatters";
            cbSequenceMatters.Text = "Zaporedje pogojev je pomembno";
            panelButtons.Dock = DockStyle.Bottom;
            panelButtons.FlowDirection = FlowDirection.RightToLeft;
            panelButtons.Height = 34;
            panelButtons.Controls.Add(btnCancel);
            panelButtons.Controls.Add(btnOk);
            btnOk.Name = "btnOk";
            btnOk.Text = "OK";
            btnOk.Click += btnOk_Click;
            btnCancel.Name = "btnCancel";
            btnCancel.Text = "Prekliči";
            btnCancel.DialogResult = DialogResult.Cancel;
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(640, 360);
            Controls.Add(gcConditions);
            Controls.Add(bindingNavigator);
            Controls.Add(cbSequenceMatters);
            Controls.Add(panelButtons);
            Name = "MultiInputEventEditor";
            StartPosition = FormStartPosition.CenterParent;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
