/*
 * A white control that shows the words Session Viewer in 24-point type, centred across its whole
 * area.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SimViewerBrowser
{
    public class Splash : UserControl
    {
        public Splash()
        {
            BackColor = Color.White;
            // The font keeps the control's own family and changes only the size.
            Controls.Add(new Label { Text = "Session Viewer", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Font = new Font(Font.FontFamily, 24F) });
        }
    }
}
