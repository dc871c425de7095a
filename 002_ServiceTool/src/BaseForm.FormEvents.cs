using System;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using ServiceTool.GUI_interactions;

namespace ServiceTool
{
    public partial class BaseForm : Form
    {
        /// <summary>
        /// Only a change to the login or password setting refreshes the user label; with an empty
        /// login it shows "&lt;not set&gt;" in black, otherwise it shows the login and turns it red
        /// when the server's authorisation check rejects the stored login and password pair.
        /// </summary>
        private void Default_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("GDTserverLogin") || e.PropertyName.Equals("GDTserverPwd"))
            {
                string userName = "<not set>";
                // The colour is reset to black first, so a red left from an earlier failed check
                // is cleared whenever the login is empty or the check passes.
                gui.setColor(txtUserName, Color.Black);

                if (!String.IsNullOrEmpty(Properties.Settings.Default.GDTserverLogin))
                {
                    userName = Properties.Settings.Default.GDTserverLogin;

                    BRIDAVANServer.BRIDAVANServerAPI API = new BRIDAVANServer.BRIDAVANServerAPI();
                    if (!API.AuthorisationCheck(Properties.Settings.Default.GDTserverLogin, Properties.Settings.Default.GDTserverPwd))
                    {
                        gui.setColor(txtUserName, Color.Red);
                    }
                }
                gui.setText(txtUserName, "user: " + userName);
            }
        }
        #region Event handling
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Called if "X" is pressed
            base.OnFormClosing(e);

            // The selected tab index is written into the settings, and Save then stores all
            // settings, this index included.
            Properties.Settings.Default.DisplayIndex = tabControlDisplay.SelectedIndex;
            Properties.Settings.Default.Save();
        }
        #endregion

        private void tabControlDisplay_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Draws the tab icons

            Graphics g = e.Graphics;
            Brush _textBrush;
            TabPage _tabPage = tabControlDisplay.TabPages[e.Index];
            Rectangle _tabBounds = tabControlDisplay.GetTabRect(e.Index);

            // A selected tab is drawn as white text on dark blue; the others get the default
            // background and the event's fore colour.
            if (e.State == DrawItemState.Selected)
            {
                _textBrush = new SolidBrush(Color.White);
                g.FillRectangle(Brushes.DarkBlue, e.Bounds);
            }
            else
            {
                _textBrush = new System.Drawing.SolidBrush(e.ForeColor);
                e.DrawBackground();
            }
            Font _tabFont = new Font("Calibri", 14, FontStyle.Bold, GraphicsUnit.Pixel);

            // if tab text is a composite with a space, style them across two lines
            string[] words = _tabPage.Text.ToUpper().Split(' ');
            string studiedText = "";
            foreach (string word in words)
                studiedText += word + "\r\n";


            StringFormat _stringFlags = new StringFormat();
            _stringFlags.Alignment = StringAlignment.Center;
            _stringFlags.LineAlignment = StringAlignment.Center;
            g.DrawString(studiedText, _tabFont, _textBrush, _tabBounds, new StringFormat(_stringFlags));
        }

        private void BaseForm_Load(object sender, EventArgs e)
        {
            StartConnectionThread();

            // Tab control display, adjust tab size
            Size _size = new Size((int)((tabControlDisplay.Size.Height / tabControlDisplay.TabPages.Count) * .98), tabControlDisplay.ItemSize.Height);
            if (_size.Width > 75)
                _size.Width = 75;
            tabControlDisplay.ItemSize = _size;
        }
    }
}
