using System;
using System.Windows.Forms;
using TrackIS.Manager.Domain;

namespace TrackIS.Manager
{
    /// <summary>
    /// Asks for the aggregator service's address and saves it in the manager's settings.
    /// </summary>
    public class InitialConfiguration : Form
    {
        private readonly TextBox txtIP = new TextBox { Name = "txtIP", Left = 130, Top = 15, Width = 150 };
        private readonly NumericUpDown numPort = new NumericUpDown { Name = "numPort", Left = 130, Top = 45, Width = 150, Minimum = 0, Maximum = 65535 };

        public InitialConfiguration(string ip, int port)
        {
            Text = "Nastavitve aggregatorja";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new System.Drawing.Size(300, 120);
            txtIP.Text = ip ?? "";
            // The port must lie within 0 to 65535, or NumericUpDown throws when Value is set.
            numPort.Value = port;
            var btnOK = new Button { Name = "btnOK", Text = "OK", Left = 130, Top = 80, Width = 70 };
            var btnCancel = new Button { Name = "btnCancel", Text = "Prekliči", Left = 210, Top = 80, Width = 70, DialogResult = DialogResult.Cancel };
            btnOK.Click += btnOK_Click;
            Controls.AddRange(new Control[] {
                new Label { Text = "IP aggregatorja:", Left = 10, Top = 18, AutoSize = true }, txtIP,
                new Label { Text = "Port:", Left = 10, Top = 48, AutoSize = true }, numPort, btnOK, btnCancel });
            // Enter runs the check in btnOK_Click, and Escape closes the form without saving.
            AcceptButton = btnOK;
            CancelButton = btnCancel;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // The field accepts 0, but port 0 is refused here. Returning without setting
            // DialogResult keeps the dialog open so the values can be corrected.
            if (!txtIP.Text.ValidateIPv4() || numPort.Value <= 0)
            {
                MessageBox.Show("Vnesite veljaven IPv4 naslov in port.");
                return;
            }
            // The settings are saved before DialogResult is set, so a caller that sees OK can
            // reload them from the file.
            new ManagerSettings().SaveSettings(new ManagerSettings.Settings { IP = txtIP.Text, port = (int)numPort.Value });
            DialogResult = DialogResult.OK;
        }
    }
}
