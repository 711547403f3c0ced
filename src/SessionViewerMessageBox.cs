/*
 * A fixed-size OK/Cancel dialog titled Session Viewer that shows one centred message. Callers set
 * MessageText, show the form, then read Ok, which is true only when the dialog result is OK.
 */
using System.Windows.Forms;

namespace SimViewerBrowser
{
    public class SessionViewerMessageBox : Form
    {
        private readonly Label message = new Label { Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleCenter };

        public SessionViewerMessageBox()
        {
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            // The panel flows right to left, so Cancel, added first, sits at the far right with OK
            // to its left.
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            // Fill docking gives the message whatever space the bottom button row leaves.
            Controls.AddRange(new Control[] { message, buttons });
            // Enter picks OK and Escape picks Cancel. OK has focus when the dialog opens.
            AcceptButton = ok;
            ActiveControl = ok;
            CancelButton = cancel;
            Text = "Session Viewer";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new System.Drawing.Size(360, 140);
        }

        public string MessageText
        {
            get { return message.Text; }
            set { message.Text = value; }
        }

        public bool Ok
        {
            // Closing with the title-bar button gives Cancel, so Ok is false then too.
            get { return DialogResult == DialogResult.OK; }
        }
    }
}
