/*
 * Edits a WebEvent in a dialog. Each of its four key/value lists is split into a two-column
 * DataTable shown in its own grid, placed in a 2×2 layout. On OK, EditedWebEvent reads the
 * endpoint, the request type and each grid back into comma-joined strings and returns a new
 * WebEvent. Cancel returns the event that was passed in, unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using TrackIS.Manager.Domain;
using TrackIS.SharedMethods;

namespace TrackIS.Manager
{
    /// <summary>
    /// Edits a web service output: endpoint, GET or POST, and the key/value pairs of the URL,
    /// query, JSON body and headers. Each pair list is stored as keys "a,b" and values
    /// "{v1},{v2}", the layout WebEventFunctions.WebEventSQLToRestItemList reads.
    /// </summary>
    public class WebEventConfigurationForm : Form
    {
        private readonly WebEvent webEvent;
        private readonly DataGridView urlItems;
        private readonly DataGridView queryItems;
        private readonly DataGridView jsonItems;
        private readonly DataGridView headerItems;

        public WebEventConfigurationForm(WebEvent webEvent)
        {
            InitializeComponent();
            this.webEvent = webEvent;
            teEndpoint.Text = webEvent.Endpoint;
            // The combo box lists every RequestType value; SelectedItem then picks the event's
            // current type.
            cbRequestType.DataSource = Enum.GetValues(typeof(RequestType));
            cbRequestType.SelectedItem = webEvent.RequestType;
            // The grids go in this order: URL at top left, Query at top right, JSON at bottom
            // left, Headers at bottom right.
            urlItems = AddItemsGrid(0, 0, "URL ({key} v naslovu)", webEvent.UrlKeys, webEvent.UrlValues);
            queryItems = AddItemsGrid(1, 0, "Query", webEvent.QueryKeys, webEvent.QueryValues);
            jsonItems = AddItemsGrid(0, 1, "JSON", webEvent.JsonKeys, webEvent.JsonValues);
            headerItems = AddItemsGrid(1, 1, "Headers", webEvent.HeadersKeys, webEvent.HeadersValues);
        }

        /// <summary>
        /// Shows the form; OK returns the edited event, Cancel the one it was given.
        /// </summary>
        public WebEvent ShowDialogForm()
        {
            // The edited event is a new object; the instance that was passed in is never modified.
            return ShowDialog() == DialogResult.OK ? EditedWebEvent() : webEvent;
        }

        internal WebEvent EditedWebEvent()
        {
            // Validate commits the value of the focused control, such as a half-typed endpoint,
            // before it is read.
            Validate();
            return new WebEvent(teEndpoint.Text, (RequestType)cbRequestType.SelectedItem,
                Keys(urlItems), Values(urlItems), Keys(queryItems), Values(queryItems),
                Keys(jsonItems), Values(jsonItems), Keys(headerItems), Values(headerItems));
        }

        /// <summary>The grid's rows that have a key, the one still being typed in too.</summary>
        private static IEnumerable<DataRow> Pairs(DataGridView items)
        {
            // EndEdit and EndCurrentEdit push the current cell and row into the DataTable, so a
            // pair still being typed is counted.
            items.EndEdit();
            ((CurrencyManager)items.BindingContext[items.DataSource]).EndCurrentEdit();
            // Deleted rows are skipped because their fields cannot be read. Rows with a blank key
            // are dropped, and their values go with them.
            return ((DataTable)items.DataSource).Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted && !string.IsNullOrWhiteSpace(r["Key"] as string));
        }

        private static string Keys(DataGridView items)
        {
            // Keys and Values each call Pairs with the same filter, so the n-th key stays paired
            // with the n-th value.
            return string.Join(",", Pairs(items).Select(r => ((string)r["Key"]).Trim()));
        }

        private static string Values(DataGridView items)
        {
            // For example, rows (id, 5) and (name, Ana) give keys "id,name" and values
            // "{5},{Ana}". An empty value gives "{}".
            return string.Join(",", Pairs(items).Select(r => "{" + r["Value"] + "}"));
        }

        private DataGridView AddItemsGrid(int column, int row, string caption, string keys, string values)
        {
            DataTable items = new DataTable();
            items.Columns.Add("Key", typeof(string));
            items.Columns.Add("Value", typeof(string));
            WebEventFunctions.WebEventSQLToRestItemList(keys, values).ForEach(item => items.Rows.Add(item.Key, item.Value));

            // The name comes from the caption's first word, giving gridURL, gridQuery, gridJSON
            // and gridHeaders.
            var grid = new DataGridView { Dock = DockStyle.Fill, DataSource = items, Name = "grid" + caption.Split(' ')[0] };
            var group = new DevExpress.XtraEditors.GroupControl { Dock = DockStyle.Fill, Text = caption };
            group.Controls.Add(grid);
            tpItems.Controls.Add(group, column, row);
            return grid;
        }

        private System.ComponentModel.IContainer components = null;
        private TableLayoutPanel tpHeader;
        private TableLayoutPanel tpItems;
        private DevExpress.XtraEditors.TextEdit teEndpoint;
        private ComboBox cbRequestType;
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
            tpHeader = new TableLayoutPanel();
            tpItems = new TableLayoutPanel();
            teEndpoint = new DevExpress.XtraEditors.TextEdit();
            cbRequestType = new ComboBox();
            panelButtons = new FlowLayoutPanel();
            btnOk = new DevExpress.XtraEditors.SimpleButton();
            btnCancel = new DevExpress.XtraEditors.SimpleButton();
            SuspendLayout();
            tpHeader.Dock = DockStyle.Top;
            tpHeader.Height = 60;
            tpHeader.ColumnCount = 2;
            tpHeader.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 110F));
            tpHeader.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tpHeader.Controls.Add(new Label { Text = "Endpoint:", AutoSize = true }, 0, 0);
            tpHeader.Controls.Add(teEndpoint, 1, 0);
            tpHeader.Controls.Add(new Label { Text = "Request type:", AutoSize = true }, 0, 1);
            tpHeader.Controls.Add(cbRequestType, 1, 1);
            teEndpoint.Dock = DockStyle.Fill;
            teEndpoint.Name = "teEndpoint";
            cbRequestType.DropDownStyle = ComboBoxStyle.DropDownList;
            cbRequestType.Name = "cbRequestType";
            tpItems.Dock = DockStyle.Fill;
            tpItems.ColumnCount = 2;
            tpItems.RowCount = 2;
            tpItems.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tpItems.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tpItems.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            tpItems.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            panelButtons.Dock = DockStyle.Bottom;
            panelButtons.FlowDirection = FlowDirection.RightToLeft;
            panelButtons.Height = 34;
            panelButtons.Controls.Add(btnCancel);
            panelButtons.Controls.Add(btnOk);
            btnOk.Name = "btnOk";
            btnOk.Text = "OK";
            btnOk.DialogResult = DialogResult.OK;
            btnCancel.Name = "btnCancel";
            btnCancel.Text = "Prekliči";
            btnCancel.DialogResult = DialogResult.Cancel;
            AcceptButton = btnOk;
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(800, 500);
            Controls.Add(tpItems);
            Controls.Add(tpHeader);
            Controls.Add(panelButtons);
            Name = "WebEventConfigurationForm";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Web dogodek";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
