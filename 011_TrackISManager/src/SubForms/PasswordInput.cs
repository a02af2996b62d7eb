/*
 * Asks for the administrator password in a fixed-size dialog. OK compares the typed text to the
 * AdminPassword app setting and closes the dialog only on an exact match. Cancel closes it with
 * DialogResult.Cancel.
 */
using System;
using System.Configuration;
using System.Windows.Forms;

namespace TrackIS.Manager.SubForms
{
    /// <summary>
    /// Gate of the admin screens: OK only when the typed password equals the AdminPassword
    /// setting of the manager's config. With no password configured the gate stays shut.
    /// </summary>
    public class PasswordInput : Form
    {
        public PasswordInput()
        {
            InitializeComponent();
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            string adminPassword = ConfigurationManager.AppSettings["AdminPassword"];
            if (string.IsNullOrEmpty(adminPassword))
            {
                lblMessage.Text = "Administratorsko geslo ni nastavljeno: dostop ni mogoč.";
            }
            else if (tePassword.Text != adminPassword)
            {
                // != is an ordinal, case-sensitive comparison, so "Admin" does not match "admin".
                // The dialog stays open showing this message because DialogResult is left unset.
                lblMessage.Text = "Napačno geslo.";
            }
            else
            {
                // Setting DialogResult closes the dialog and hands OK back to the caller.
                DialogResult = DialogResult.OK;
            }
        }

        private DevExpress.XtraEditors.LabelControl lblPassword;
        private DevExpress.XtraEditors.TextEdit tePassword;
        private DevExpress.XtraEditors.LabelControl lblMessage;
        private DevExpress.XtraEditors.SimpleButton btnOk;
        private DevExpress.XtraEditors.SimpleButton btnCancel;

        private void InitializeComponent()
        {
            lblPassword = new DevExpress.XtraEditors.LabelControl();
            tePassword = new DevExpress.XtraEditors.TextEdit();
            lblMessage = new DevExpress.XtraEditors.LabelControl();
            btnOk = new DevExpress.XtraEditors.SimpleButton();
            btnCancel = new DevExpress.XtraEditors.SimpleButton();
            SuspendLayout();
            lblPassword.Location = new System.Drawing.Point(12, 15);
            lblPassword.Text = "Geslo:";
            tePassword.Location = new System.Drawing.Point(70, 12);
            tePassword.Name = "tePassword";
            tePassword.Size = new System.Drawing.Size(250, 20);
            tePassword.UseSystemPasswordChar = true;
            lblMessage.ForeColor = System.Drawing.Color.Red;
            lblMessage.Location = new System.Drawing.Point(12, 45);
            lblMessage.Name = "lblMessage";
            btnOk.Location = new System.Drawing.Point(164, 75);
            btnOk.Name = "btnOk";
            btnOk.Text = "OK";
            btnOk.Click += btnOk_Click;
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new System.Drawing.Point(245, 75);
            btnCancel.Name = "btnCancel";
            btnCancel.Text = "Prekliči";
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(340, 112);
            Controls.AddRange(new Control[] { lblPassword, tePassword, lblMessage, btnOk, btnCancel });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "PasswordInput";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Administratorski dostop";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
