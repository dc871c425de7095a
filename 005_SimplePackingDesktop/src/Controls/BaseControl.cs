using System.Windows.Forms;

namespace SimplePackingDesktop.Controls
{
    /// <summary>
    /// A screen of the main window's right pane. MainForm calls Initialize once the screen is
    /// shown, and Deinitialize before it is taken away (another screen chosen, or the window
    /// closing), so a screen opens and releases its ports, files and threads there.
    /// </summary>
    public abstract class BaseControl : UserControl
    {
        public abstract void Initialize();

        public abstract void Deinitialize();
    }
}
