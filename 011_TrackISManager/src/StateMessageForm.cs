/*
 * Builds a read-only report of an AggregatorState. The report is four lines in a scrolling text
 * box, with an OK button that closes the form with DialogResult.OK.
 */
using System.Windows.Forms;
using TrackIS.SharedMethods;

namespace TrackIS.Manager
{
    /// <summary>
    /// Shows the aggregator's state: running or not, the prestart check and the reader connection
    /// errors.
    /// </summary>
    public class StateMessageForm : Form
    {
        public StateMessageForm(AggregatorState state)
        {
            Text = "Stanje aggregatorja";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(500, 300);
            var text = new TextBox { Name = "txtState", Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill };
            // The lines are the running state, the prestart result, the prestart status text and
            // the reader connect errors. A null text shows as an empty line.
            text.Text = string.Join("\r\n",
                (state.isRunning ? "Proces teče" : "Proces ustavljen"),
                (state.prestartCheckSuccessul ? "Pre-start preverjanje uspelo" : "Pre-start preverjanje spodletelo"),
                state.prestartCheckStatusString ?? "",
                state.RFIDReadersConnectErrorsString ?? "");
            var btnOK = new Button { Name = "btnOK", Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            Controls.Add(text);
            Controls.Add(btnOK);
            // Pressing Enter triggers btnOK, whose DialogResult closes the form as OK.
            AcceptButton = btnOK;
        }
    }
}
