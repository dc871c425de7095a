/*
 * Shows the given text in a resizable, scrollable multiline box.
 */
using System.Windows.Forms;

namespace ServiceTool
{
    public partial class frmLogFile : Form
    {
        public frmLogFile(string text)
        {
            InitializeComponent();
            textBox1.Text = text;
        }
    }
}
