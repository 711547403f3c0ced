/*
 * An empty UserControl that adds no members, layout or behaviour of its own.
 */
using System.Windows.Forms;

namespace SimViewerBrowser
{
    public class BrowserBar : UserControl
    {
    }
}
