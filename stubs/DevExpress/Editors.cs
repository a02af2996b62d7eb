// Stand-in for DevExpress XtraEditors, their repository items and DevExpress.Utils/Data helpers:
// each editor is the matching standard WinForms control (Label, Panel, Button, TextBox,
// NumericUpDown, ComboBox, TableLayoutPanel, PropertyGrid).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.Charts.Native { internal static class Unused { } }

namespace DevExpress.Data
{
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(int controllerRow) { ControllerRow = controllerRow; }
        public int ControllerRow { get; }
    }
}

namespace DevExpress.Data.Extensions
{
    public static class ListExtensions
    {
        public static int FindIndex<T>(this IList<T> list, Predicate<T> match)
        {
            for (int i = 0; i < list.Count; i++) if (match(list[i])) return i;
            return -1;
        }
    }
}

namespace DevExpress.Utils.Extensions
{
    public static class CollectionExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action) { foreach (var item in items.ToList()) action(item); }
        public static void Remove<T>(this IList<T> list, Func<T, bool> match) { foreach (var item in list.Where(match).ToList()) list.Remove(item); }
    }
}

namespace DevExpress.Utils
{
    public enum DefaultBoolean { True, False, Default }
    public enum ToolTipType { Default, Standard, SuperTip, Flyout }
    public enum ToolTipAnchor { Default, Object, Cursor }
    public enum HorzAlignment { Default, Near, Center, Far }

    public class KeyShortcut
    {
        public KeyShortcut(Keys key) { Key = key; }
        public Keys Key { get; }
        public static readonly KeyShortcut Empty = new KeyShortcut(Keys.None);
    }

    public class AppearanceOptions { public bool UseImage { get; set; } public bool UseBackColor { get; set; } }

    public class AppearanceObject
    {
        internal Action<Color> BackColorChanged;
        private Color backColor = Color.Empty;
        public AppearanceOptions Options { get; } = new AppearanceOptions();
        public Color BackColor { get => backColor; set { backColor = value; Options.UseBackColor = true; BackColorChanged?.Invoke(value); } }
        public void Reset() { backColor = Color.Empty; Options.UseBackColor = false; BackColorChanged?.Invoke(Color.Empty); }
    }

    public class SerializableAppearanceObject : AppearanceObject { }

    public class ToolTipControlInfo
    {
        public object Object { get; set; }
        public string Text { get; set; }
    }

    public delegate void ToolTipControllerGetActiveObjectInfoEventHandler(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e);

    public class ToolTipControllerGetActiveObjectInfoEventArgs : EventArgs
    {
        public ToolTipControllerGetActiveObjectInfoEventArgs(Control control, Point position) { SelectedControl = control; ControlMousePosition = position; }
        public Control SelectedControl { get; }
        public Point ControlMousePosition { get; }
        public ToolTipControlInfo Info { get; set; }
    }

    /// <summary>Asks its handlers for a text at the mouse position of an attached control and shows it in a ToolTip.</summary>
    public class ToolTipController : Component
    {
        private readonly ToolTip toolTip = new ToolTip();
        public ToolTipController() { }
        public ToolTipController(IContainer container) { container?.Add(this); }
        public int InitialDelay { get => toolTip.InitialDelay; set => toolTip.InitialDelay = value; }
        /// <summary>
        /// ShowBeak and ToolTipType are only stored here, since every text is shown in a plain
        /// WinForms ToolTip 12 pixels right of and below the mouse, whereas DevExpress draws the
        /// tooltip in the chosen style.
        /// </summary>
        public bool ShowBeak { get; set; }
        public ToolTipType ToolTipType { get; set; }
        public event ToolTipControllerGetActiveObjectInfoEventHandler GetActiveObjectInfo;

        internal void Attach(Control control)
        {
            string shown = null;
            control.MouseMove += (s, e) =>
            {
                var args = new ToolTipControllerGetActiveObjectInfoEventArgs(control, e.Location);
                GetActiveObjectInfo?.Invoke(this, args);
                string text = args.Info?.Text;
                if (text == shown) return;
                shown = text;
                if (text == null) toolTip.Hide(control); else toolTip.Show(text, control, e.X + 12, e.Y + 12);
            };
        }
    }
}

namespace DevExpress.Utils.Layout
{
    public enum TablePanelEntityStyle { Absolute, Relative, AutoSize }

    public class TablePanelColumn
    {
        public TablePanelColumn(TablePanelEntityStyle style, float width) { Style = style; Width = width; }
        public TablePanelEntityStyle Style { get; }
        public float Width { get; }
    }

    public class TablePanelRow
    {
        public TablePanelRow(TablePanelEntityStyle style, float height) { Style = style; Height = height; }
        public TablePanelEntityStyle Style { get; }
        public float Height { get; }
    }

    public class TablePanelEntityCollection<T>
    {
        private readonly Action<T> add;
        internal TablePanelEntityCollection(Action<T> add) { this.add = add; }
        public void AddRange(T[] items) { foreach (var item in items) add(item); }
    }

    public class TablePanel : TableLayoutPanel, ISupportInitialize
    {
        public TablePanel()
        {
            Columns = new TablePanelEntityCollection<TablePanelColumn>(c => { ColumnStyles.Add(new ColumnStyle(Map(c.Style), c.Width)); ColumnCount = ColumnStyles.Count; });
            Rows = new TablePanelEntityCollection<TablePanelRow>(r => { RowStyles.Add(new RowStyle(Map(r.Style), r.Height)); RowCount = RowStyles.Count; });
        }
        private static SizeType Map(TablePanelEntityStyle style) => style == TablePanelEntityStyle.Absolute ? SizeType.Absolute : style == TablePanelEntityStyle.Relative ? SizeType.Percent : SizeType.AutoSize;
        public TablePanelEntityCollection<TablePanelColumn> Columns { get; }
        public TablePanelEntityCollection<TablePanelRow> Rows { get; }
        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum ButtonPredefines { Glyph, Ellipsis, Combo, Close, Delete, OK, Plus, Minus, Redo, Undo, Down, Up, Left, Right, Search, Clear }
    public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }
    public enum BorderStyles { Default, NoBorder, Simple, Flat, HotFlat, UltraFlat, Style3D, Office2003 }

    public class EditorButtonImageOptions { public Image Image { get; set; } }

    public class EditorButton
    {
        public EditorButton() { }
        public EditorButton(ButtonPredefines kind) { Kind = kind; }
        /// <summary>
        /// Only kind, caption, enabled and visible are kept here, and width, side, image, shortcut,
        /// appearances, tooltip and tag are dropped, unlike DevExpress, where the button keeps them
        /// all.
        /// </summary>
        public EditorButton(ButtonPredefines kind, string caption, int width, bool enabled, bool visible, bool isLeft, EditorButtonImageOptions imageOptions,
            KeyShortcut shortcut, AppearanceObject appearance, AppearanceObject appearanceHovered, AppearanceObject appearancePressed, AppearanceObject appearanceDisabled,
            string toolTip, object tag, object superTip, ToolTipAnchor toolTipAnchor)
        { Kind = kind; Caption = caption; Enabled = enabled; Visible = visible; }
        public ButtonPredefines Kind { get; set; }
        public string Caption { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
    }

    public class EditorButtonCollection : List<EditorButton> { }

    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);
    public class ButtonPressedEventArgs : EventArgs
    {
        public ButtonPressedEventArgs(EditorButton button) { Button = button; }
        public EditorButton Button { get; }
    }

    public delegate void ChangingEventHandler(object sender, ChangingEventArgs e);
    public class ChangingEventArgs : CancelEventArgs
    {
        public ChangingEventArgs(object oldValue, object newValue) { OldValue = oldValue; NewValue = newValue; }
        public object OldValue { get; }
        public object NewValue { get; set; }
    }

    public class LookUpColumnInfo
    {
        public string FieldName { get; set; }
        public bool Visible { get; set; } = true;
    }

    public class LookUpColumnInfoCollection : List<LookUpColumnInfo>
    {
        public LookUpColumnInfo this[string fieldName] => this.FirstOrDefault(c => c.FieldName == fieldName) ?? new LookUpColumnInfo { FieldName = fieldName };
    }
}

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>Editor settings; a grid column or an editor control turns them into its own WinForms control.</summary>
    public class RepositoryItem : Component, ISupportInitialize
    {
        internal event Action Changed;
        protected void OnChanged() => Changed?.Invoke();
        public string Name { get; set; }
        public bool AutoHeight { get; set; } = true;
        public bool ReadOnly { get; set; }
        public bool Enabled { get; set; } = true;
        public event EventHandler Click;
        public event EventHandler EditValueChanged;
        public event ChangingEventHandler EditValueChanging;
        internal void RaiseClick(object sender) => Click?.Invoke(sender, EventArgs.Empty);
        internal void RaiseEditValueChanged(object sender) => EditValueChanged?.Invoke(sender, EventArgs.Empty);
        /// <summary>True when a handler cancelled the change.</summary>
        internal bool RaiseEditValueChanging(object sender, object oldValue, object newValue)
        {
            var args = new ChangingEventArgs(oldValue, newValue);
            EditValueChanging?.Invoke(sender, args);
            return args.Cancel;
        }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class MaskProperties { public string EditMask { get; set; } }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        public MaskProperties Mask { get; } = new MaskProperties();
    }

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        public RepositoryItemButtonEdit() { Buttons.Add(new EditorButton(ButtonPredefines.Ellipsis)); }
        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
        public TextEditStyles TextEditStyle { get; set; }
        public event ButtonPressedEventHandler ButtonClick;
        /// <summary>
        /// The first button of Buttons is always passed as the pressed one, while DevExpress passes
        /// the button that was actually clicked.
        /// </summary>
        internal void RaiseButtonClick(object sender) => ButtonClick?.Invoke(sender, new ButtonPressedEventArgs(Buttons.FirstOrDefault()));
    }

    public class RepositoryItemSpinEdit : RepositoryItemButtonEdit
    {
        public bool IsFloatValue { get; set; } = true;
    }

    /// <summary>A list to pick from: the items of DataSource, shown by DisplayMember, valued by ValueMember.</summary>
    public class RepositoryItemLookUpEditBase : RepositoryItemButtonEdit
    {
        private object dataSource;
        private string displayMember, valueMember;
        public object DataSource { get => dataSource; set { dataSource = value; OnChanged(); } }
        public string DisplayMember { get => displayMember; set { displayMember = value; OnChanged(); } }
        public string ValueMember { get => valueMember; set { valueMember = value; OnChanged(); } }
        /// <summary>
        /// NullText and DropDownRows are stored, but no control in this stub reads them, whereas
        /// DevExpress shows NullText for an empty value and sizes the drop-down by DropDownRows.
        /// </summary>
        public string NullText { get; set; }
        public int DropDownRows { get; set; }
    }

    public class RepositoryItemLookUpEdit : RepositoryItemLookUpEditBase
    {
        public LookUpColumnInfoCollection Columns { get; } = new LookUpColumnInfoCollection();
        public void PopulateColumns()
        {
            Columns.Clear();
            var items = (DataSource as IEnumerable)?.Cast<object>().ToList();
            if (items != null && items.Count > 0)
                foreach (PropertyDescriptor p in TypeDescriptor.GetProperties(items[0])) Columns.Add(new LookUpColumnInfo { FieldName = p.Name });
        }
    }

    /// <summary>Several values of the list, kept as one comma-separated text.</summary>
    public class RepositoryItemCheckedComboBoxEdit : RepositoryItemLookUpEditBase { }
}

namespace DevExpress.XtraEditors
{
    public enum ImageLocation { Default, MiddleLeft, MiddleCenter, MiddleRight, TopCenter, BottomCenter }

    public class XtraForm : Form
    {
        public FormIconOptions IconOptions { get; }
        public XtraForm() { IconOptions = new FormIconOptions(this); }
    }

    public class FormIconOptions
    {
        private readonly Form form;
        internal FormIconOptions(Form form) { this.form = form; }
        public Icon Icon { get => form.Icon; set { if (value != null) form.Icon = value; } }
    }

    public static class XtraMessageBox
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) => MessageBox.Show(text, caption, buttons, icon);
        public static DialogResult Show(string text) => MessageBox.Show(text);
    }

    public class LabelControl : Label
    {
        public LabelControl() { AutoSize = true; }
    }

    public class PanelControl : Panel, ISupportInitialize
    {
        /// <summary>
        /// Stored only, so the panel keeps the WinForms Panel border, unlike DevExpress, which
        /// draws the chosen border style.
        /// </summary>
        public new BorderStyles BorderStyle { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class GroupControl : GroupBox, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class SimpleButtonImageOptions
    {
        private readonly Button button;
        internal SimpleButtonImageOptions(Button button) { this.button = button; }
        public Image Image { get => button.Image; set => button.Image = value; }
        public ImageLocation Location
        {
            // The getter always answers Default and the setter acts only on MiddleLeft, ignoring
            // other locations, whereas DevExpress keeps and applies any location set.
            get => ImageLocation.Default;
            set { if (value == ImageLocation.MiddleLeft) { button.ImageAlign = ContentAlignment.MiddleLeft; button.TextImageRelation = TextImageRelation.ImageBeforeText; } }
        }
    }

    public class SimpleButton : Button
    {
        public SimpleButton()
        {
            ImageOptions = new SimpleButtonImageOptions(this);
            Appearance.BackColorChanged = c => { BackColor = c.IsEmpty ? SystemColors.Control : c; UseVisualStyleBackColor = c.IsEmpty; };
        }
        public SimpleButtonImageOptions ImageOptions { get; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }

    /// <summary>Text editor; EditValue is its text.</summary>
    public class TextEdit : TextBox, ISupportInitialize
    {
        public TextEdit() { TextChanged += (s, e) => EditValueChanged?.Invoke(this, EventArgs.Empty); }
        /// <summary>
        /// EditValue is always the text as a string here and null becomes an empty string, whereas
        /// a DevExpress TextEdit keeps the object assigned, null included; Properties such as Mask
        /// and ReadOnly are not applied to the box.
        /// </summary>
        public virtual object EditValue { get => Text; set => Text = value?.ToString() ?? ""; }
        public event EventHandler EditValueChanged;
        public RepositoryItemTextEdit Properties { get; } = new RepositoryItemTextEdit();
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class ButtonEdit : TextEdit { }

    public class SpinEdit : NumericUpDown, ISupportInitialize
    {
        /// <summary>
        /// Properties is not read by this control, so its ReadOnly and IsFloatValue settings have
        /// no effect, and a null EditValue becomes 0 here, where DevExpress leaves the editor
        /// empty.
        /// </summary>
        public SpinEdit() { Maximum = int.MaxValue; Minimum = int.MinValue; ValueChanged += (s, e) => EditValueChanged?.Invoke(this, EventArgs.Empty); }
        public RepositoryItemSpinEdit Properties { get; } = new RepositoryItemSpinEdit();
        public object EditValue { get => Value; set => Value = Convert.ToDecimal(value ?? 0); }
        public event EventHandler EditValueChanged;
    }

    /// <summary>Drop-down list over Properties.DataSource; EditValue is the ValueMember of the chosen item.</summary>
    public class LookUpEdit : ComboBox, ISupportInitialize
    {
        private bool binding;
        public LookUpEdit()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            Properties.Changed += Bind;
            SelectedIndexChanged += (s, e) => { if (!binding) EditValueChanged?.Invoke(this, EventArgs.Empty); };
        }
        public RepositoryItemLookUpEdit Properties { get; } = new RepositoryItemLookUpEdit();
        public event EventHandler EditValueChanged;
        public void BeginInit() { }
        public void EndInit() { }

        public object EditValue
        {
            get => SelectedIndex < 0 ? null : SelectedValue;
            set
            {
                // Before Bind has given the combo box its list, a non-null value is dropped rather
                // than kept; each Bind also clears the selection without raising EditValueChanged,
                // unlike DevExpress, which holds EditValue across changes of its list.
                if (value == null) SelectedIndex = -1;
                else if (DataSource != null) SelectedValue = value;
            }
        }

        private void Bind()
        {
            if (Properties.DataSource == null || Properties.ValueMember == null || Properties.DisplayMember == null) return;
            binding = true;
            try
            {
                DataSource = null;
                DisplayMember = Properties.DisplayMember;
                ValueMember = Properties.ValueMember;
                DataSource = Properties.DataSource as IList ?? (Properties.DataSource as IEnumerable)?.Cast<object>().ToList();
                SelectedIndex = -1;
            }
            finally { binding = false; }
        }
    }
}

namespace DevExpress.XtraVerticalGrid
{
    /// <summary>Edits the properties of one object (DataSource, or the first item of a list).</summary>
    public class VGridControl : PropertyGrid, ISupportInitialize
    {
        private object dataSource;
        public object DataSource
        {
            get => dataSource;
            // Only the first item of a list is shown and edited, while a DevExpress vertical grid
            // shows every record of its data source.
            set { dataSource = value; SelectedObject = value is IList list ? (list.Count > 0 ? list[0] : null) : value; }
        }
        public void BeginInit() { }
        public void EndInit() { }
    }
}
