using System.Windows.Forms;

namespace TrackIS.Manager.SubForms
{
    public partial class MobileDeviceSettings : Form
    {
        /// <summary>
        /// Shows an empty window; no settings are read or saved here.
        /// </summary>
        public MobileDeviceSettings()
        {
            InitializeComponent();
        }
    }
}
