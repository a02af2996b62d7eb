namespace TrackIS.Manager.SubForms
{
    partial class MobileSettings
    {
        private System.ComponentModel.IContainer components = null;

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
            this.components = new System.ComponentModel.Container();
            this.mobile_settingBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.mobile_setting_valueBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.bindingNavigator = new System.Windows.Forms.BindingNavigator(true);
            this.bindingNavigatorSaveItem = new System.Windows.Forms.ToolStripButton();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.gcMobileSetting = new DevExpress.XtraGrid.GridControl();
            this.gvMobileSetting = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gcMobileSettingValue = new DevExpress.XtraGrid.GridControl();
            this.gvMobileSettingValue = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // mobile_setting_valueBindingSource follows the focused setting (Mono tells a list that becomes
            // empty or gets its first row by PositionChanged alone, at times before a row is current)
            // 
            this.mobile_settingBindingSource.DataSource = typeof(TrackIS.DataModel.mobile_setting);
            this.mobile_settingBindingSource.CurrentChanged += new System.EventHandler(this.mobile_settingBindingSource_CurrentChanged);
            this.mobile_settingBindingSource.PositionChanged += new System.EventHandler(this.mobile_settingBindingSource_CurrentChanged);
            this.mobile_setting_valueBindingSource.DataSource = typeof(TrackIS.DataModel.mobile_setting_value);
            // 
            // bindingNavigator
            // 
            this.bindingNavigator.BindingSource = this.mobile_settingBindingSource;
            this.bindingNavigator.DeleteItem.Click += new System.EventHandler(this.bindingNavigatorDeleteItem_Click);
            this.bindingNavigator.DeleteItem = null;
            this.bindingNavigator.Items.Add(this.bindingNavigatorSaveItem);
            this.bindingNavigator.Name = "bindingNavigator";
            this.bindingNavigatorSaveItem.Image = global::TrackIS.Manager.Properties.Resources.save_32x32;
            this.bindingNavigatorSaveItem.Name = "bindingNavigatorSaveItem";
            this.bindingNavigatorSaveItem.Text = "Save Data";
            this.bindingNavigatorSaveItem.Click += new System.EventHandler(this.bindingNavigatorSaveItem_Click);
            // 
            // grids
            // 
            this.gcMobileSetting.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gcMobileSetting.MainView = this.gvMobileSetting;
            this.gcMobileSetting.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { this.gvMobileSetting });
            this.gvMobileSetting.GridControl = this.gcMobileSetting;
            this.gvMobileSetting.OptionsView.ShowGroupPanel = false;
            this.gcMobileSettingValue.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gcMobileSettingValue.MainView = this.gvMobileSettingValue;
            this.gcMobileSettingValue.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { this.gvMobileSettingValue });
            this.gvMobileSettingValue.GridControl = this.gcMobileSettingValue;
            this.gvMobileSettingValue.OptionsView.ShowGroupPanel = false;
            // 
            // splitContainer
            // 
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.Panel1.Controls.Add(this.gcMobileSetting);
            this.splitContainer.Panel2.Controls.Add(this.gcMobileSettingValue);
            this.splitContainer.Size = new System.Drawing.Size(1000, 575);
            this.splitContainer.SplitterDistance = 400;
            // 
            // MobileSettings
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1000, 600);
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.bindingNavigator);
            this.Name = "MobileSettings";
            this.Text = "Nastavitve mobilnih naprav";
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.BindingSource mobile_settingBindingSource;
        private System.Windows.Forms.BindingSource mobile_setting_valueBindingSource;
        private System.Windows.Forms.BindingNavigator bindingNavigator;
        private System.Windows.Forms.ToolStripButton bindingNavigatorSaveItem;
        private System.Windows.Forms.SplitContainer splitContainer;
        private DevExpress.XtraGrid.GridControl gcMobileSetting;
        private DevExpress.XtraGrid.Views.Grid.GridView gvMobileSetting;
        private DevExpress.XtraGrid.GridControl gcMobileSettingValue;
        private DevExpress.XtraGrid.Views.Grid.GridView gvMobileSettingValue;
    }
}
