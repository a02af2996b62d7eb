// Stand-in for DevExpress XtraBars (bar items, ribbon, status bar) and Docking2010 (tabbed MDI):
// the ribbon is a strip of page buttons over a ToolStrip of the selected page's groups, the status
// bar a StatusStrip, and the tabbed view a strip of the MDI children's captions.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace DevExpress.XtraBars
{
    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item) { Item = item; }
        public BarItem Item { get; }
    }

    public enum CheckBoxVisibility { None, BeforeText, AfterText }
    public enum BarItemLinkAlignment { Default, Left, Right }

    public class BarItemImageOptions
    {
        public Image Image { get; set; }
        public Image LargeImage { get; set; }
    }

    /// <summary>A bar item; each place it is shown gets its own ToolStripItem, kept in step here.</summary>
    public class BarItem : Component
    {
        private readonly List<ToolStripItem> views = new List<ToolStripItem>();
        private string caption;
        private bool enabled = true;
        public int Id { get; set; }
        public string Name { get; set; }
        public BarItemImageOptions ImageOptions { get; } = new BarItemImageOptions();
        public BarItemLinkAlignment Alignment { get; set; }
        public event ItemClickEventHandler ItemClick;

        public string Caption { get => caption; set { caption = value; Update(v => v.Text = value); } }
        public bool Enabled { get => enabled; set { enabled = value; Update(v => v.Enabled = value); } }

        public void PerformClick() => ItemClick?.Invoke(this, new ItemClickEventArgs(this));

        protected void Update(Action<ToolStripItem> change)
        {
            foreach (var view in views.ToList())
            {
                var owner = view.Owner;
                if (owner != null && owner.IsHandleCreated && owner.InvokeRequired) owner.BeginInvoke(new Action(() => change(view)));
                else change(view);
            }
        }

        internal ToolStripItem CreateView(bool statusBar)
        {
            ToolStripItem view = CreateToolItem(statusBar);
            view.Text = caption;
            view.Name = Name;
            view.Enabled = enabled;
            // Only ImageOptions.Image is used, and only outside the status bar, with LargeImage
            // ignored; DevExpress also shows item glyphs in the status bar and can show the large
            // image in the ribbon.
            if (!statusBar && ImageOptions.Image != null) { view.Image = ImageOptions.Image; view.TextImageRelation = TextImageRelation.ImageAboveText; }
            if (Alignment == BarItemLinkAlignment.Right) view.Alignment = ToolStripItemAlignment.Right;
            view.Click += (s, e) => PerformClick();
            views.Add(view);
            return view;
        }

        protected virtual ToolStripItem CreateToolItem(bool statusBar) => new ToolStripButton();
    }

    public class BarButtonItem : BarItem { }

    public class BarStaticItem : BarItem
    {
        protected override ToolStripItem CreateToolItem(bool statusBar) => new ToolStripStatusLabel();
    }

    public class BarCheckItem : BarItem
    {
        private bool isChecked;
        /// <summary>
        /// CheckBoxVisibility is only stored and no check box is drawn, unlike DevExpress, which
        /// shows one before or after the caption as set.
        /// </summary>
        public CheckBoxVisibility CheckBoxVisibility { get; set; }
        public bool Checked { get => isChecked; set { isChecked = value; Update(v => ((ToolStripButton)v).Checked = value); } }
        /// <summary>
        /// With CheckOnClick false, a click only raises ItemClick and leaves Checked as it was,
        /// whereas a DevExpress BarCheckItem toggles Checked when clicked.
        /// </summary>
        protected override ToolStripItem CreateToolItem(bool statusBar) => new ToolStripButton { CheckOnClick = false, Checked = isChecked };
    }
}

namespace DevExpress.XtraBars.Ribbon
{
    public class RibbonForm : XtraForm
    {
        public RibbonControl Ribbon { get; set; }
        public RibbonStatusBar StatusBar { get; set; }
    }

    public class BarItemLinkCollection : List<BarItem>
    {
        internal Action<BarItem> Added;
        public new void Add(BarItem item) { base.Add(item); Added?.Invoke(item); }
    }

    public class RibbonPageGroup : Component
    {
        public string Name { get; set; }
        public string Text { get; set; }
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
    }

    public class RibbonPage : Component
    {
        private bool visible = true;
        internal RibbonControl Owner;
        public string Name { get; set; }
        public string Text { get; set; }
        public List<RibbonPageGroup> Groups { get; } = new List<RibbonPageGroup>();
        public bool Visible { get => visible; set { visible = value; Owner?.RebuildPages(); } }
    }

    public class RibbonPageCollection : List<RibbonPage>
    {
        internal Action Changed;
        public new void AddRange(IEnumerable<RibbonPage> pages) { base.AddRange(pages); Changed?.Invoke(); }
    }

    /// <summary>Page buttons on top, the selected page's groups and buttons below.</summary>
    public class RibbonControl : UserControl, ISupportInitialize
    {
        private readonly ToolStrip pageStrip = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden, Dock = DockStyle.Top };
        private readonly ToolStrip itemStrip = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden, Dock = DockStyle.Top, ImageScalingSize = new Size(32, 32) };
        private RibbonPage selectedPage;

        public RibbonControl()
        {
            Dock = DockStyle.Top;
            Controls.Add(itemStrip);
            Controls.Add(pageStrip);
            Pages.Changed = RebuildPages;
            PageHeaderItemLinks.Added = item => { item.Alignment = BarItemLinkAlignment.Right; RebuildPages(); };
        }

        /// <summary>
        /// AllowMinimizeRibbon, ExpandCollapseItem and SearchEditItem are never shown or used, so
        /// this ribbon cannot be minimized and has no search box, unlike a DevExpress ribbon.
        /// </summary>
        public bool AllowMinimizeRibbon { get; set; }
        public BarButtonItem ExpandCollapseItem { get; } = new BarButtonItem();
        public BarItem SearchEditItem { get; } = new BarItem();
        public List<BarItem> Items { get; } = new List<BarItem>();
        public int MaxItemId { get; set; }
        public BarItemLinkCollection PageHeaderItemLinks { get; } = new BarItemLinkCollection();
        public RibbonPageCollection Pages { get; } = new RibbonPageCollection();
        public RibbonStatusBar StatusBar { get; set; }
        public event EventHandler SelectedPageChanged;

        public RibbonPage SelectedPage
        {
            get => selectedPage;
            set
            {
                if (selectedPage == value) return;
                selectedPage = value;
                RebuildItems();
                SelectedPageChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        internal void RebuildPages()
        {
            pageStrip.Items.Clear();
            foreach (var page in Pages)
            {
                page.Owner = this;
                if (!page.Visible) continue;
                var p = page;
                var button = new ToolStripButton(page.Text) { Name = page.Name, Checked = page == selectedPage, Tag = page };
                button.Click += (s, e) => SelectedPage = p;
                pageStrip.Items.Add(button);
            }
            foreach (var item in PageHeaderItemLinks) pageStrip.Items.Add(item.CreateView(false));
            if (selectedPage == null || !selectedPage.Visible) SelectedPage = Pages.FirstOrDefault(p => p.Visible);
            else RebuildItems();
        }

        private void RebuildItems()
        {
            foreach (ToolStripItem b in pageStrip.Items) if (b.Tag is RibbonPage) ((ToolStripButton)b).Checked = b.Tag == selectedPage;
            itemStrip.Items.Clear();
            if (selectedPage == null) return;
            foreach (var group in selectedPage.Groups)
            {
                if (itemStrip.Items.Count > 0) itemStrip.Items.Add(new ToolStripSeparator());
                itemStrip.Items.Add(new ToolStripLabel(group.Text + ":") { ForeColor = SystemColors.GrayText });
                foreach (var item in group.ItemLinks) itemStrip.Items.Add(item.CreateView(false));
            }
        }

        /// <summary>The ribbon is as high as its two strips, whatever size the designer gives.</summary>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
            => base.SetBoundsCore(x, y, width, pageStrip.Height + itemStrip.Height, specified);

        public void BeginInit() { }
        public void EndInit() => RebuildPages();
    }

    public class RibbonStatusBar : StatusStrip
    {
        public RibbonStatusBar()
        {
            Dock = DockStyle.Bottom;
            ItemLinks.Added = item => Items.Add(item.CreateView(true));
        }
        public RibbonControl Ribbon { get; set; }
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
    }
}

namespace DevExpress.XtraBars.Docking2010.Views
{
    public class BaseView : Component, ISupportInitialize
    {
        public BaseView() { }
        public BaseView(IContainer container) { container?.Add(this); }
        internal virtual void Attach(Form parent) { }
        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraBars.Docking2010.Views.Tabbed
{
    /// <summary>Shows a tab strip of the MDI children; a click activates the child.</summary>
    public class TabbedView : BaseView
    {
        public TabbedView() { }
        public TabbedView(IContainer container) : base(container) { }

        internal override void Attach(Form parent)
        {
            var strip = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden, Dock = DockStyle.Top };
            parent.Controls.Add(strip);
            // Docked right after the ribbon, so the tabs sit between it and the MDI area.
            parent.Load += (s, e) => parent.Controls.SetChildIndex(strip, parent.Controls.IndexOf(parent.Controls.OfType<Ribbon.RibbonControl>().FirstOrDefault()));
            EventHandler showTabs = (s, e) =>
            {
                strip.Items.Clear();
                foreach (var child in parent.MdiChildren.Where(c => c.Visible))
                {
                    var c = child;
                    var tab = new ToolStripButton(child.Text) { Checked = child == parent.ActiveMdiChild };
                    tab.Click += (s2, e2) => c.Activate();
                    strip.Items.Add(tab);
                }
            };
            parent.MdiChildActivate += showTabs;
            // A closing child is still among the MDI children when the activation moves off it; its removal shows the tabs anew.
            parent.Controls.OfType<MdiClient>().First().ControlRemoved += (s, e) => showTabs(s, e);
        }
    }
}

namespace DevExpress.XtraBars.Docking2010
{
    public class DocumentManager : Component, ISupportInitialize
    {
        private Form mdiParent;
        public DocumentManager() { }
        public DocumentManager(IContainer container) { container?.Add(this); }
        public object MenuManager { get; set; }
        public Views.BaseView View { get; set; }
        public List<Views.BaseView> ViewCollection { get; } = new List<Views.BaseView>();
        public Form MdiParent { get => mdiParent; set { mdiParent = value; mdiParent.IsMdiContainer = true; } }
        public void BeginInit() { }
        public void EndInit() => View?.Attach(mdiParent);
    }
}
