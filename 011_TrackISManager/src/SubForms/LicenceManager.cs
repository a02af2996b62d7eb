/*
 * Shows and edits the read-point licence count kept in the first database_version row. On open,
 * the form decrypts the stored value and shows the count in the spin editor. On save, it encrypts
 * the aggregator host name and the count as a pair, writes the result back through the same
 * context and reports the outcome.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Windows.Forms;
using TrackIS.DataModel;
using TrackIS.SharedMethods;

namespace TrackIS.Manager.SubForms
{
    public partial class LicenceManager : Form
    {
        private TrackIS_Entities dbContext;
        public LicenceManager()
        {
            InitializeComponent();
            dbContext = new TrackIS_Entities();
            dbContext.Database.Connection.ConnectionString = CommonVariables.Instance.ConnectionString;

            dbContext.database_version.Load();
            var licenceCount = dbContext.database_version.FirstOrDefault().read_point_count;
            if (licenceCount != null)
            {
                // The save handler stores the value as host name, ';' and count, so after
                // decrypting, element 1 of the split is the count.
                spinCount.Text = licenceCount.DecryptNumber().Split(';')[1];
            }
            else
            {
                spinCount.Text = "0";
            }
        }

        private void spinCount_EditValueChanged(object sender, EventArgs e)
        {
            // Setting Value raises this handler again, which then finds 0 and stops.
            if (spinCount.Value < 0)
            {
                spinCount.Value = 0;
            }
        }

        private void btnSaveLicenceCount_Click(object sender, EventArgs e)
        {
            var licenceString = CommonVariables.Instance.AggregatorHostName + ";" + spinCount.Value.ToString();
            string encrypted = licenceString.EncryptNumber();
            dbContext.database_version.FirstOrDefault().read_point_count = encrypted;
            // Success is taken as exactly one entry written by SaveChanges.
            if (dbContext.SaveChanges() == 1)
            {
                MessageBox.Show("Število licenc uspešno shranjeno!", "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                // MainForm.SetLicenceCount listeners get the new count only after a successful
                // save.
                MainForm.SetLicenceCount?.Invoke(this, Convert.ToInt32(spinCount.Value));
            }
            else
            {
                MessageBox.Show("Shranjevanje ni uspelo!!", "", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
