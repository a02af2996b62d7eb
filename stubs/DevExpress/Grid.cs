// Stand-in for the DevExpress XtraGrid: a GridControl shows its MainView, a GridView over a
// DataGridView bound through a BindingSource. Row handles are list indexes; columns come from the
// designer or, when it gives none, from the bound item type; repository editors become combo box,
// button and check box columns.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
    public delegate void ViewOperationEventHandler(object sender, ViewOperationEventArgs e);
    public class ViewOperationEventArgs : EventArgs
    {
        public ViewOperationEventArgs(BaseView view) { View = view; }
        public BaseView View { get; }
    }

    public class GridControl : UserControl, ISupportInitialize
    {
        public const int InvalidRowHandle = int.MinValue;
        public const int NewItemRowHandle = int.MinValue + 1;
        private BaseView mainView;
        private object dataSource;

        public List<BaseView> ViewCollection { get; } = new List<BaseView>();
        public List<RepositoryItem> RepositoryItems { get; } = new List<RepositoryItem>();
        public event ViewOperationEventHandler ViewRegistered;

        public BaseView MainView
        {
            get => mainView;
            set
            {
                mainView = value;
                Controls.Clear();
                if (value is ColumnView view) { view.GridControl = this; Controls.Add(view.Grid); view.Bind(dataSource); }
                ViewRegistered?.Invoke(this, new ViewOperationEventArgs(value));
            }
        }

        public object DataSource
        {
            get => dataSource;
            set { dataSource = value; (mainView as ColumnView)?.Bind(value); }
        }

        public void RefreshDataSource() => (mainView as ColumnView)?.RefreshData();
        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class OptionsColumn { public bool AllowEdit { get; set; } = true; public bool ReadOnly { get; set; } }
    public class FormatInfo { public string FormatString { get; set; } }

    public class GridColumn
    {
        internal ColumnView View;
        private bool visible;
        private int visibleIndex = -1;
        private RepositoryItem columnEdit;
        private string caption;
        public string Name { get; set; }
        public string FieldName { get; set; }
        public string Caption { get => caption; set { caption = value; View?.Layout(); } }
        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        /// <summary>
        /// Width and MinWidth are only stored, since Layout never copies them to the DataGridView
        /// column, whose width comes from its DisplayedCells auto-size mode, while DevExpress sizes
        /// the column by them.
        /// </summary>
        public int Width { get; set; }
        public int MinWidth { get; set; }
        public bool Visible { get => visible; set { visible = value; if (value && visibleIndex < 0) visibleIndex = int.MaxValue; if (!value) visibleIndex = -1; View?.Layout(); } }
        public int VisibleIndex { get => visibleIndex; set { visibleIndex = value; visible = value >= 0; View?.Layout(); } }
        public RepositoryItem ColumnEdit { get => columnEdit; set { columnEdit = value; View?.Rebuild(); } }
    }

    public class GridColumnCollection : IEnumerable<GridColumn>
    {
        private readonly List<GridColumn> columns = new List<GridColumn>();
        private readonly ColumnView view;
        internal GridColumnCollection(ColumnView view) { this.view = view; }
        public int Count => columns.Count;
        public GridColumn this[string fieldName] => columns.FirstOrDefault(c => c.FieldName == fieldName);
        public GridColumn this[int index] => columns[index];
        public void Add(GridColumn column) { Attach(column); view.Rebuild(); }
        public void AddRange(GridColumn[] items) { foreach (var c in items) Attach(c); view.Rebuild(); }
        public GridColumn AddVisible(string fieldName, string caption = null) { var c = new GridColumn { FieldName = fieldName, Caption = caption, Visible = true }; Add(c); return c; }
        internal void Clear() => columns.Clear();
        internal void Attach(GridColumn column) { column.View = view; columns.Add(column); }
        public IEnumerator<GridColumn> GetEnumerator() => columns.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => columns.GetEnumerator();
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public class BaseView : Component, ISupportInitialize
    {
        public string Name { get; set; }
        public GridControl GridControl { get; set; }
        /// <summary>Between the designer's BeginInit and EndInit: its columns are still to come.</summary>
        internal bool Initializing;
        public void BeginInit() => Initializing = true;
        public virtual void EndInit() => Initializing = false;
    }

    public delegate void RowObjectEventHandler(object sender, RowObjectEventArgs e);
    public class RowObjectEventArgs : EventArgs
    {
        public RowObjectEventArgs(int rowHandle, object row) { RowHandle = rowHandle; Row = row; }
        public int RowHandle { get; }
        public object Row { get; }
    }

    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);
    public class CellValueChangedEventArgs : EventArgs
    {
        public CellValueChangedEventArgs(int rowHandle, GridColumn column, object value) { RowHandle = rowHandle; Column = column; Value = value; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public object Value { get; }
    }

    public delegate void CustomColumnDisplayTextEventHandler(object sender, CustomColumnDisplayTextEventArgs e);
    public class CustomColumnDisplayTextEventArgs : EventArgs
    {
        public GridColumn Column { get; internal set; }
        public int ListSourceRowIndex { get; internal set; }
        public object Value { get; internal set; }
        public string DisplayText { get; set; }
    }

    /// <summary>The data and columns of a grid, shown in a DataGridView.</summary>
    public class ColumnView : BaseView
    {
        internal readonly DataGridView Grid = new DataGridView
        {
            Dock = DockStyle.Fill, AutoGenerateColumns = false, AllowUserToAddRows = false, BackgroundColor = SystemColors.Window,
            RowHeadersWidth = 24, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.DisplayedCells,
        };
        private readonly BindingSource binding = new BindingSource();
        private bool generated, building, rowDirty, focusing;
        /// <summary>Set when the items are plain values (strings): the one column shows the item itself.</summary>
        private bool itemsAreValues;

        public ColumnView()
        {
            Columns = new GridColumnCollection(this);
            Grid.DataError += (s, e) => e.ThrowException = false;
            // The selection that binding makes (while a form loads) is told once the form's
            // Load has run; the user's (the grid has focus) and FocusedRowHandle's at once.
            Grid.SelectionChanged += (s, e) =>
            {
                if (building) return;
                if (focusing || Grid.ContainsFocus || !Grid.IsHandleCreated) OnSelectionChanged();
                else Grid.BeginInvoke((Action)OnSelectionChanged);
            };
            Grid.CellFormatting += Grid_CellFormatting;
            Grid.CurrentCellDirtyStateChanged += Grid_CurrentCellDirtyStateChanged;
            Grid.CellValueChanged += (s, e) =>
            {
                if (building || e.RowIndex < 0) return;
                rowDirty = true;
                var column = (GridColumn)Grid.Columns[e.ColumnIndex].Tag;
                CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(e.RowIndex, column, GetRowCellValue(e.RowIndex, column)));
            };
            Grid.RowValidated += (s, e) =>
            {
                EndNew(e.RowIndex);
                if (rowDirty && !building) { rowDirty = false; RowUpdated?.Invoke(this, new RowObjectEventArgs(e.RowIndex, GetRow(e.RowIndex))); }
            };
            Grid.CellContentClick += Grid_CellContentClick;
            Grid.CellClick += Grid_CellClick;
        }

        public GridColumnCollection Columns { get; }
        public object DataSource => binding.DataSource;
        public int DataRowCount => binding.Count;
        public event CellValueChangedEventHandler CellValueChanged;
        public event RowObjectEventHandler RowUpdated;
        public event CustomColumnDisplayTextEventHandler CustomColumnDisplayText;
        protected virtual void OnSelectionChanged() { }
        protected virtual bool Editable => true;
        protected virtual RepositoryItem CellEditor(int rowHandle, GridColumn column) => column.ColumnEdit;

        public int FocusedRowHandle
        {
            get => Grid.CurrentCell == null ? GridControl.InvalidRowHandle : Grid.CurrentCell.RowIndex;
            set
            {
                var column = Grid.Columns.Cast<DataGridViewColumn>().FirstOrDefault(c => c.Visible);
                focusing = true;
                try { if (value >= 0 && value < Grid.Rows.Count && column != null) Grid.CurrentCell = Grid[column.Index, value]; }
                finally { focusing = false; }
            }
        }

        public int TopRowIndex
        {
            get => Math.Max(0, Grid.FirstDisplayedScrollingRowIndex);
            set { if (value >= 0 && value < Grid.Rows.Count) Grid.FirstDisplayedScrollingRowIndex = value; }
        }

        internal void Bind(object source)
        {
            building = true;
            try
            {
                Grid.DataSource = null;
                DescribeAsDeclared(source);
                binding.DataSource = source is BindingSource bs ? (object)bs : source;
                // Mono clears a relation DataMember when the parent binding source is set after it.
                if (source is BindingSource member) member.DataMemberChanged += (s, e) => { if (!string.IsNullOrEmpty(member.DataMember)) relationName = member.DataMember; };
                var itemType = ListBindingHelper.GetListItemType(source);
                itemsAreValues = itemType == typeof(string) || (itemType != null && itemType.IsPrimitive);
                if (source != null && !Initializing && (generated || !Columns.Any()))
                {
                    Columns.Clear();
                    generated = true;
                    int index = 0;
                    if (itemsAreValues) Columns.Attach(new GridColumn { FieldName = "Column", Caption = " ", VisibleIndex = index });
                    else foreach (PropertyDescriptor p in ListBindingHelper.GetListItemProperties(source))
                        Columns.Attach(new GridColumn { FieldName = p.Name, VisibleIndex = index++ });
                }
                Grid.DataSource = source is BindingSource b ? b : binding;
            }
            finally { building = false; }
            Rebuild();
        }

        private static readonly HashSet<Type> describedTypes = new HashSet<Type>();

        /// <summary>
        /// Mono describes a list by the type of its first item, and the DataGridView finds a column's property by its
        /// index there. An EF proxy orders its properties otherwise than its entity type, and a new plain entity beside
        /// proxies doesn't match theirs: the declared item type's subclasses are described as that type.
        /// </summary>
        private static void DescribeAsDeclared(object source)
        {
            var list = (source as BindingSource)?.List ?? ListBindingHelper.GetList(source);
            var type = list is ITypedList ? null : list?.GetType().GetProperty("Item", new[] { typeof(int) })?.PropertyType;
            if (type == null || type.IsSealed || type == typeof(object) || !describedTypes.Add(type)) return;
            TypeDescriptor.AddProvider(new DeclaredTypeDescriptionProvider(type), type);
        }

        private sealed class DeclaredTypeDescriptionProvider : TypeDescriptionProvider
        {
            private readonly Type declared;
            public DeclaredTypeDescriptionProvider(Type declared) : base(TypeDescriptor.GetProvider(declared)) { this.declared = declared; }
            public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance) => base.GetTypeDescriptor(declared, null);
        }

        /// <summary>Makes the DataGridView's columns anew from the grid columns.</summary>
        internal void Rebuild()
        {
            if (building) return;
            FollowRelation();
            building = true;
            try
            {
                Grid.Columns.Clear();
                var properties = binding.DataSource == null ? null : binding.GetItemProperties(null);
                foreach (var column in Columns)
                {
                    var property = properties?.Find(column.FieldName ?? "", false);
                    DataGridViewColumn dgvColumn = CreateColumn(column.ColumnEdit, property?.PropertyType);
                    dgvColumn.Tag = column;
                    dgvColumn.Name = column.FieldName;
                    if (property != null) dgvColumn.DataPropertyName = column.FieldName;
                    Grid.Columns.Add(dgvColumn);
                }
            }
            finally { building = false; }
            Layout();
        }

        private bool followsRelation;
        private string relationName;

        /// <summary>
        /// Mono's BindingSource does not follow a DataRelation of a parent binding source (its
        /// DataMember naming the relation gives the parent's rows): the child binding source is
        /// pointed at the focused parent row's child rows instead, whenever the parent moves.
        /// </summary>
        private void FollowRelation()
        {
            if (followsRelation || !(binding.DataSource is BindingSource child) || !(child.DataSource is BindingSource parent)
                || !(parent.List is DataView parentView)) return;
            string member = string.IsNullOrEmpty(child.DataMember) ? relationName : child.DataMember;
            DataRelation relation = string.IsNullOrEmpty(member) ? null : parentView.Table.ChildRelations[member];
            if (relation == null) return;
            followsRelation = true;
            EventHandler follow = (s, e) =>
            {
                child.DataMember = "";
                child.DataSource = (parent.Current as DataRowView)?.CreateChildView(relation) ?? new DataView(relation.ChildTable, "1 = 0", null, DataViewRowState.CurrentRows);
                Rebuild();
            };
            parent.CurrentChanged += follow;
            follow(null, EventArgs.Empty);
        }

        private static DataGridViewColumn CreateColumn(RepositoryItem editor, Type type)
        {
            if (editor is RepositoryItemButtonEdit && !(editor is RepositoryItemLookUpEditBase))
                return new DataGridViewButtonColumn { UseColumnTextForButtonValue = false };
            // Other repository items, a text editor's mask for instance, give a plain text column,
            // so their settings do not reach the cell as they would in DevExpress.
            if (type == typeof(bool) || type == typeof(bool?)) return new DataGridViewCheckBoxColumn();
            return new DataGridViewTextBoxColumn();
        }

        /// <summary>Shows the visibility, order, captions and read-only state of the grid columns.</summary>
        internal void Layout()
        {
            if (building) return;
            int order = 0;
            foreach (var column in Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex).Concat(Columns.Where(c => !c.Visible)))
            {
                var dgvColumn = Grid.Columns.Cast<DataGridViewColumn>().FirstOrDefault(c => c.Tag == column);
                if (dgvColumn == null) continue;
                dgvColumn.Visible = column.Visible;
                dgvColumn.DisplayIndex = Math.Min(order++, Grid.Columns.Count - 1);
                dgvColumn.HeaderText = column.Caption ?? column.FieldName;
                // Look-up columns are always read-only cells here, and their value changes only
                // through the menu or dialog that Grid_CellClick opens, where DevExpress edits it
                // in an in-place drop-down.
                dgvColumn.ReadOnly = !Editable || !column.OptionsColumn.AllowEdit || column.OptionsColumn.ReadOnly
                    || (column.ColumnEdit != null && column.ColumnEdit.ReadOnly && !(dgvColumn is DataGridViewButtonColumn))
                    || column.ColumnEdit is RepositoryItemLookUpEditBase;
                dgvColumn.DefaultCellStyle.Format = column.DisplayFormat.FormatString;
            }
        }

        /// <summary>Check boxes take effect at once, as the grid's own check editor does.</summary>
        private void Grid_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (Grid.CurrentCell is DataGridViewCheckBoxCell && Grid.IsCurrentCellDirty) Grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        /// <summary>The items of a look-up editor's list with their values and display texts.</summary>
        private static List<(object value, string text)> LookUpItems(RepositoryItemLookUpEditBase editor)
        {
            string Member(object item, string name) => TypeDescriptor.GetProperties(item)[name ?? ""]?.GetValue(item)?.ToString();
            var list = editor.DataSource == null ? new List<object>() : ListBindingHelper.GetList(editor.DataSource) is IEnumerable items ? items.Cast<object>().ToList() : new List<object>();
            return list.Select(item => ((object)TypeDescriptor.GetProperties(item)[editor.ValueMember ?? ""]?.GetValue(item), Member(item, editor.DisplayMember))).ToList();
        }

        private static string LookUpText(RepositoryItemLookUpEditBase editor, object value)
        {
            var items = LookUpItems(editor);
            var values = editor is RepositoryItemCheckedComboBoxEdit ? (value?.ToString() ?? "").Split(',').Select(v => v.Trim()).Where(v => v != "") : new[] { value?.ToString() ?? "" };
            return string.Join(", ", values.Select(v => items.FirstOrDefault(i => (i.value is DBNull ? "" : i.value?.ToString() ?? "") == v).text ?? v));
        }

        /// <summary>A click on a look-up cell opens its list; the chosen item's value goes into the row.</summary>
        private void Grid_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0 || !Editable) return;
            var column = (GridColumn)Grid.Columns[e.ColumnIndex].Tag;
            var editor = CellEditor(e.RowIndex, column);
            if (!(editor is RepositoryItemLookUpEditBase lookUp) || editor.ReadOnly || !column.OptionsColumn.AllowEdit || column.OptionsColumn.ReadOnly) return;
            if (lookUp is RepositoryItemCheckedComboBoxEdit checkedCombo) { PickChecked(e.RowIndex, column, checkedCombo); return; }
            var menu = new ContextMenuStrip();
            foreach (var item in LookUpItems(lookUp))
            {
                var value = item.value is DBNull ? null : item.value;
                menu.Items.Add(item.text ?? "").Click += (s, a) =>
                {
                    if (editor.RaiseEditValueChanging(this, GetRowCellValue(e.RowIndex, column), value)) return;
                    SetRowCellValue(e.RowIndex, column, value);
                    editor.RaiseEditValueChanged(this);
                };
            }
            var cell = Grid.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
            menu.Show(Grid, new Point(cell.Left, cell.Bottom));
        }

        private void Grid_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0) return;
            var column = (GridColumn)Grid.Columns[e.ColumnIndex].Tag;
            var editor = CellEditor(e.RowIndex, column);
            if (editor is RepositoryItemLookUpEditBase) return;
            editor?.RaiseClick(this);
            (editor as RepositoryItemButtonEdit)?.RaiseButtonClick(this);
        }

        /// <summary>Lets the user tick items of the list; the value is the ticked values joined by ", ".</summary>
        private void PickChecked(int row, GridColumn column, RepositoryItemCheckedComboBoxEdit editor)
        {
            var items = LookUpItems(editor);
            var current = (GetRowCellValue(row, column)?.ToString() ?? "").Split(',').Select(v => v.Trim()).ToList();
            using (var form = new Form { Text = column.Caption ?? column.FieldName, Size = new Size(350, 420), StartPosition = FormStartPosition.CenterParent })
            {
                var list = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };
                foreach (var item in items) list.Items.Add(item.text ?? "", current.Contains(item.value?.ToString()));
                var ok = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
                form.Controls.Add(list); form.Controls.Add(ok); form.AcceptButton = ok;
                if (form.ShowDialog(Grid) != DialogResult.OK) return;
                SetRowCellValue(row, column, string.Join(", ", list.CheckedIndices.Cast<int>().Select(i => items[i].value)));
            }
        }

        private void Grid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0) return;
            var column = (GridColumn)Grid.Columns[e.ColumnIndex].Tag;
            if (itemsAreValues) { e.Value = GetRow(e.RowIndex); e.FormattingApplied = true; }
            if (CellEditor(e.RowIndex, column) is RepositoryItemLookUpEditBase lookUp && lookUp.DataSource != null)
            {
                e.Value = LookUpText(lookUp, GetRowCellValue(e.RowIndex, column));
                e.FormattingApplied = true;
            }
            if (Grid.Columns[e.ColumnIndex] is DataGridViewButtonColumn && e.Value == null)
            {
                e.Value = (column.ColumnEdit as RepositoryItemButtonEdit)?.Buttons.FirstOrDefault()?.Caption ?? "...";
                e.FormattingApplied = true;
            }
            if (CustomColumnDisplayText == null) return;
            var args = new CustomColumnDisplayTextEventArgs { Column = column, ListSourceRowIndex = e.RowIndex, Value = GetRowCellValue(e.RowIndex, column), DisplayText = e.Value?.ToString() };
            CustomColumnDisplayText(this, args);
            if (args.DisplayText != e.Value?.ToString()) { e.Value = args.DisplayText; e.FormattingApplied = true; }
        }

        private BindingSource Source => Grid.DataSource as BindingSource ?? binding;

        public object GetRow(int rowHandle) => rowHandle == GridControl.NewItemRowHandle ? Source.Current : rowHandle >= 0 && rowHandle < Source.Count ? Source[rowHandle] : null;
        public DataRow GetDataRow(int rowHandle) => (GetRow(rowHandle) as DataRowView)?.Row;

        public object GetRowCellValue(int rowHandle, string fieldName)
        {
            var row = GetRow(rowHandle);
            if (row == null) return null;
            if (itemsAreValues) return row;
            var value = TypeDescriptor.GetProperties(row)[fieldName ?? ""]?.GetValue(row);
            return value is DBNull ? null : value;
        }
        public object GetRowCellValue(int rowHandle, GridColumn column) => GetRowCellValue(rowHandle, column?.FieldName);

        public void SetRowCellValue(int rowHandle, string fieldName, object value)
        {
            var row = GetRow(rowHandle);
            var property = row == null ? null : TypeDescriptor.GetProperties(row)[fieldName];
            if (property == null) return;
            if (value != null && !property.PropertyType.IsInstanceOfType(value))
            {
                var target = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                value = target == typeof(object) ? value : Convert.ChangeType(value, target);
            }
            property.SetValue(row, value ?? (property.PropertyType == typeof(object) ? DBNull.Value : null));
            if (rowHandle >= 0 && rowHandle < Grid.Rows.Count) Grid.InvalidateRow(rowHandle);
            CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(rowHandle, Columns[fieldName], value));
        }
        /// <summary>A column the view doesn't have (null) sets nothing, as in DevExpress.</summary>
        public void SetRowCellValue(int rowHandle, GridColumn column, object value) { if (column != null) SetRowCellValue(rowHandle, column.FieldName, value); }
        public object GetFocusedRowCellValue(string fieldName) => GetRowCellValue(FocusedRowHandle, fieldName);
        public object GetFocusedRowCellValue(GridColumn column) => GetRowCellValue(FocusedRowHandle, column);
        public void SetFocusedRowCellValue(string fieldName, object value) => SetRowCellValue(FocusedRowHandle, fieldName, value);
        public void SetFocusedRowCellValue(GridColumn column, object value) => SetRowCellValue(FocusedRowHandle, column, value);

        public int[] GetSelectedRows() =>
            Grid.SelectedCells.Cast<DataGridViewCell>().Select(c => c.RowIndex).Concat(Grid.SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index)).Distinct().OrderBy(i => i).ToArray();

        public void DeleteSelectedRows()
        {
            foreach (var row in GetSelectedRows().Select(GetRow).Where(r => r != null).ToList()) Source.Remove(row);
        }

        /// <summary>
        /// The new item goes straight into the bound list and is focused by its index, whereas
        /// DevExpress focuses it as the new item row, with NewItemRowHandle, until it is committed.
        /// </summary>
        public void AddNewRow() { Source.AddNew(); FocusedRowHandle = Source.Count - 1; }
        public void CloseEditor() => Grid.EndEdit();
        public void UpdateCurrentRow() { Grid.EndEdit(); Source.EndEdit(); EndNew(FocusedRowHandle); }
        /// <summary>A committed row that the list's AddNew made is ended there, so the list keeps it (Mono's BindingSource doesn't).</summary>
        private void EndNew(int rowHandle) { if (rowHandle >= 0) (Source.List as ICancelAddNew)?.EndNew(rowHandle); }
        public void RefreshRow(int rowHandle) { if (rowHandle >= 0 && rowHandle < Grid.Rows.Count) Grid.InvalidateRow(rowHandle); }
        public void RefreshData() { Source.ResetBindings(false); Grid.Invalidate(); }
        public void BestFitColumns() => Grid.AutoResizeColumns();
        /// <summary>The designer sets the columns' field names after adding them: the columns are made here, from the bound type when it gave none.
        /// Outside the designer's BeginInit it changes nothing.</summary>
        public override void EndInit()
        {
            if (!Initializing) return;
            base.EndInit();
            if (Columns.Any()) Rebuild();
            else Bind(GridControl?.DataSource);
        }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public enum GridMultiSelectMode { RowSelect, CellSelect }

    /// <summary>
    /// These options are only stored and nothing in this stub reads them, so the group panel,
    /// detail buttons and automatic column widths of DevExpress have no counterpart here.
    /// </summary>
    public class OptionsView { public bool ShowGroupPanel { get; set; } public bool ShowDetailButtons { get; set; } public bool ColumnAutoWidth { get; set; } }
    public class OptionsDetail { public bool ShowDetailTabs { get; set; } }

    public class OptionsBehavior
    {
        internal Action Changed;
        private bool editable = true;
        public bool Editable { get => editable; set { editable = value; Changed?.Invoke(); } }
    }

    public class OptionsSelection
    {
        internal DataGridView Grid;
        public bool MultiSelect { get => Grid.MultiSelect; set => Grid.MultiSelect = value; }
        public GridMultiSelectMode MultiSelectMode
        {
            get => Grid.SelectionMode == DataGridViewSelectionMode.CellSelect ? GridMultiSelectMode.CellSelect : GridMultiSelectMode.RowSelect;
            set => Grid.SelectionMode = value == GridMultiSelectMode.CellSelect ? DataGridViewSelectionMode.CellSelect : DataGridViewSelectionMode.FullRowSelect;
        }
    }

    public delegate void CustomRowCellEditEventHandler(object sender, CustomRowCellEditEventArgs e);
    public class CustomRowCellEditEventArgs : EventArgs
    {
        public CustomRowCellEditEventArgs(int rowHandle, GridColumn column, RepositoryItem item) { RowHandle = rowHandle; Column = column; RepositoryItem = item; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public RepositoryItem RepositoryItem { get; set; }
    }

    public class GridView : ColumnView
    {
        public GridView()
        {
            OptionsSelection = new OptionsSelection { Grid = Grid };
            Grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            Grid.MultiSelect = false;
            OptionsBehavior.Changed = Layout;
        }
        public GridView(IContainer container) : this() { container?.Add(this); }
        public OptionsView OptionsView { get; } = new OptionsView();
        public OptionsBehavior OptionsBehavior { get; } = new OptionsBehavior();
        public OptionsSelection OptionsSelection { get; }
        public OptionsDetail OptionsDetail { get; } = new OptionsDetail();
        public event Data.SelectionChangedEventHandler SelectionChanged;
        public event CustomRowCellEditEventHandler CustomRowCellEdit;
        protected override bool Editable => OptionsBehavior.Editable;
        /// <summary>
        /// Raised for every selection change of the DataGridView, focus moves included, with the
        /// focused row as ControllerRow, whereas DevExpress raises SelectionChanged in multi-select
        /// mode and also reports the action that changed the selection.
        /// </summary>
        protected override void OnSelectionChanged() => SelectionChanged?.Invoke(this, new Data.SelectionChangedEventArgs(FocusedRowHandle));

        protected override RepositoryItem CellEditor(int rowHandle, GridColumn column)
        {
            if (CustomRowCellEdit == null) return column.ColumnEdit;
            var args = new CustomRowCellEditEventArgs(rowHandle, column, column.ColumnEdit);
            CustomRowCellEdit(this, args);
            return args.RepositoryItem;
        }

        /// <summary>Master-detail views are not shown by this stand-in: no detail view is open.</summary>
        public BaseView GetDetailView(int rowHandle, int relationIndex) => null;
    }
}
