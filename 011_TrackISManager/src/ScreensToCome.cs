using System.Windows.Forms;
using TrackIS.Manager.Domain;
using TrackIS.SharedMethods;

namespace TrackIS.Manager
{
    /// <summary>
    /// Screens the first commit calls but does not hold, in their smallest compiling form: each
    /// opens as an empty window saying so, until the screen itself is written.
    /// </summary>
    public class ScreenToCome : Form
    {
        public ScreenToCome()
        {
            Text = GetType().Name;
            Controls.Add(new Label { Text = Text + ": this screen is not in this build yet.", Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleCenter });
        }
    }

    public class ReadPointConfiguration : ScreenToCome { }

    public class RfidConfiguration : ScreenToCome { }

    public class MobileSettings : ScreenToCome { }

    /// <summary>With no password configured, the admin gate never opens.</summary>
    public class PasswordInput : ScreenToCome { }

    public class DiagnosticWindow : ScreenToCome
    {
        internal void UpdateReaderStates(ReaderState readerState) { }
    }

    public class MultiInputEventEditor : ScreenToCome
    {
        public bool _sequenceMatters;

        public MultiInputEventEditor(int eventInputId, string name, bool sequenceMatters)
        {
            _sequenceMatters = sequenceMatters;
        }
    }

    public class WebEventConfigurationForm : ScreenToCome
    {
        private readonly WebEvent webEvent;

        public WebEventConfigurationForm(WebEvent webEvent)
        {
            this.webEvent = webEvent;
        }

        public WebEvent ShowDialogForm()
        {
            ShowDialog();
            return webEvent;
        }
    }
}
