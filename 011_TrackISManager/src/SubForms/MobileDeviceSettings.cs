using System;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;
using TrackIS.DataModel;
using TrackIS.SharedMethods;

namespace TrackIS.Manager.SubForms
{
    public partial class MobileSettings : Form
    {
        /// <summary>
        /// Mobile device settings: each mobile_setting is a named set of option values
        /// (mobile_setting_value) that the service hands to the hand-held terminals.
        /// </summary>
        private TrackIS_Entities dbContext;

        public MobileSettings()
        {
            InitializeComponent();

            dbContext = new TrackIS_Entities();
            dbContext.Database.Connection.ConnectionString = CommonVariables.Instance.ConnectionString;
            dbContext.mobile_setting.Load();
            dbContext.mobile_setting_value.Load();
            mobile_settingBindingSource.DataSource = dbContext.mobile_setting.Local.ToBindingList();
            gcMobileSetting.DataSource = mobile_settingBindingSource;
            gcMobileSettingValue.DataSource = mobile_setting_valueBindingSource;

            gvMobileSettingValue.Columns["mobile_setting_option_id"].ColumnEdit = new RepositoryItemLookUpEdit
            {
                DataSource = dbContext.mobile_setting_option.ToList(),
                DisplayMember = "setting_name",
                ValueMember = "id",
                NullText = null
            };
            gvMobileSetting.Columns["id"].Visible = false;
            gvMobileSetting.Columns["mobile_setting_value"].Visible = false;
            gvMobileSettingValue.Columns["id"].Visible = false;
            gvMobileSettingValue.Columns["mobile_setting_id"].Visible = false;
            gvMobileSettingValue.Columns["mobile_setting"].Visible = false;
            gvMobileSettingValue.Columns["mobile_setting_option"].Visible = false;

            // The navigator works on the grid that was entered last. The setting grid is entered first, as the
            // designer binds the navigator (Mono's SplitContainer would enter the value grid when the form shows).
            gcMobileSetting.Enter += (s, e) => bindingNavigator.BindingSource = mobile_settingBindingSource;
            gcMobileSettingValue.Enter += (s, e) => bindingNavigator.BindingSource = mobile_setting_valueBindingSource;
            Load += (s, e) => ActiveControl = gcMobileSetting;
        }

        /// <summary>
        /// The value grid shows the focused setting's values; rows added there belong to it.
        /// </summary>
        private void mobile_settingBindingSource_CurrentChanged(object sender, EventArgs e)
        {
            mobile_setting setting = mobile_settingBindingSource.Position < 0 ? null : mobile_settingBindingSource.Current as mobile_setting;
            mobile_setting_valueBindingSource.DataSource = setting == null ? (object)typeof(mobile_setting_value) : setting.mobile_setting_value.ToBindingList();
        }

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
            gvMobileSetting.CloseEditor();
            gvMobileSetting.UpdateCurrentRow();
            gvMobileSettingValue.CloseEditor();
            gvMobileSettingValue.UpdateCurrentRow();
            mobile_settingBindingSource.EndEdit();
            mobile_setting_valueBindingSource.EndEdit();
            dbContext.SaveChanges();
        }
    }
}
