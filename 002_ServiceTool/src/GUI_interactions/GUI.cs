/*
 * Reads and writes Windows Forms control properties (text, enabled state, visibility, check state,
 * progress values and ranges, combo items, selection, colour) so they can be called from any
 * thread. Most methods check InvokeRequired on the owning form and, when needed, run the work on
 * the UI thread through a synchronous Invoke; otherwise they run inline. Each method picks its
 * action from the runtime type of the sender argument and does nothing for types it does not list.
 * Caught exceptions are logged through LOG and not rethrown, and getters then return their default
 * value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ServiceTool.Logging;
using System.Text.RegularExpressions;

namespace ServiceTool.GUI_interactions 
{
    /// <summary>
    /// One instance serves one form. The shared form field is what most methods use to decide
    /// whether the call has to be marshalled onto the UI thread.
    /// </summary>
    public class GUI
    {
        /// <summary>
        /// The form whose thread owns the controls. It is the target of every Invoke that is not
        /// made on the control itself.
        /// </summary>
        private Form form;
        public GUI(object gui)
        {
            // The argument is converted with as, so anything that is not a Form leaves form null.
            // Methods that read form.InvokeRequired then throw inside their try blocks and only
            // log. enable and the Panel, PictureBox and ProgressBar branches of setVisible still
            // work, because they check the control itself.
            form = gui as Form;
        }

        /// <summary>
        /// Every catch block below writes the exception message followed by its stack trace here.
        /// </summary>
        log LOG = new log("ErrorLog");

        #region Label

        /// <summary>
        /// Sets Text on the first matching type in the chain. TextBox, RichTextBox, ComboBox and
        /// CheckBox all derive from Control, so the Control branch covers any other control.
        /// ToolStripLabel needs its own branch because it is a ToolStripItem, not a Control.
        /// </summary>
        public void setText(object sender, string text)
        {
            try
            {
                // ToolStripLabel has no InvokeRequired of its own, so the form's thread is the
                // reference for every sender here.
                if (form.InvokeRequired)
                {
                    // Invoke blocks the calling thread until the delegate has run on the UI
                    // thread, so setText returns only after the text is set.
                    form.Invoke(new MethodInvoker(delegate ()
                    {
                        if (sender is TextBox) ((TextBox)sender).Text = text;
                        else if (sender is RichTextBox) ((RichTextBox)sender).Text = text;
                        else if (sender is ComboBox) ((ComboBox)sender).Text = text;
                        else if (sender is CheckBox) ((CheckBox)sender).Text = text;
                        else if (sender is Control) ((Control)sender).Text = text;
                        else if (sender is Button) ((Button)sender).Text = text;
                        else if (sender is ToolStripLabel) ((ToolStripLabel)sender).Text = text;
                    }));
                }
                else
                {
                    if (sender is TextBox) ((TextBox)sender).Text = text;
                    else if (sender is RichTextBox) ((RichTextBox)sender).Text = text;
                    else if (sender is ComboBox) ((ComboBox)sender).Text = text;
                    else if (sender is CheckBox) ((CheckBox)sender).Text = text;
                    else if (sender is Control) ((Control)sender).Text = text;
                    else if (sender is Button) ((Button)sender).Text = text;
                    else if (sender is ToolStripLabel) ((ToolStripLabel)sender).Text = text;
                }
            }
            catch (Exception ce)
            {
                // Exceptions thrown inside the delegate are rethrown by Invoke on the calling
                // thread, so they land here too and are not propagated to the caller.
                LOG.Error(String.Format("Exception: {0}\r\nStack: {1}", ce.Message, ce.StackTrace));
            }
        }
        /// <summary>
        /// The new text is placed in front of the existing content, so the newest line appears at
        /// the top. Only TextBox and RichTextBox are read and written; for any other sender the
        /// computed text is discarded. A maxNmbrOfChars of -1, the default, means no length limit.
        /// </summary>
        public void appendText(object sender, string text, int maxNmbrOfChars = (-1))
        {
            try
            {
                // This is filled inside the delegate. Because Invoke runs synchronously, tmpText
                // already holds the control's text when the string is rebuilt below.
                string tmpText = "";
                if (form.InvokeRequired)
                {
                    form.Invoke(new MethodInvoker(delegate ()
                    {
                        if (sender is TextBox) tmpText = ((TextBox)sender).Text;
                        else if (sender is RichTextBox) tmpText = ((RichTextBox)sender).Text;
                    }));
                }
                else
                {
                    if (sender is TextBox) tmpText = ((TextBox)sender).Text;
                    else if (sender is RichTextBox) tmpText = ((RichTextBox)sender).Text;
                }
                // Example: existing text "A" and new text "B" give "B" + NewLine + "A", which is
                // "B\r\nA" on Windows.
                tmpText = text + Environment.NewLine + tmpText;
                // In multiline mode this removes lines that are empty or contain only whitespace,
                // along with the line breaks after them. Repeated prepends therefore do not pile
                // up blank lines, for example when the control starts empty or text ends with a
                // newline.
                tmpText = Regex.Replace(tmpText, @"^\s*$[\r\n]*", string.Empty, RegexOptions.Multiline);
                if (maxNmbrOfChars != -1)
                {
                    // Substring(0, n) keeps the start of the string, so when the limit applies it
                    // is the oldest text at the end that is cut off. Example: "B\r\nA" with a
                    // limit of 3 becomes "B\r\n".
                    if (tmpText.Length > maxNmbrOfChars) tmpText = tmpText.Substring(0,maxNmbrOfChars);
                }
                // The string work above runs on the calling thread. Only the write-back is
                // marshalled, as a second, separate Invoke.
                if (form.InvokeRequired)
                {
                    form.Invoke(new MethodInvoker(delegate ()
                    {
                        if (sender is TextBox) ((TextBox)sender).Text = tmpText;
                        else if (sender is RichTextBox) ((RichTextBox)sender).Text = tmpText;
                    }));
                }
                else
                {
                    if (sender is TextBox) ((TextBox)sender).Text = tmpText;
                    else if (sender is RichTextBox) ((RichTextBox)sender).Text = tmpText;
                }
            }
            catch (Exception ce)
            {
                LOG.Error(String.Format("Exception: {0}\r\nStack: {1}", ce.Message, ce.StackTrace));
            }
        }
        public string getText(object sender)
        {
            // This placeholder is returned when sender is not a listed type or when an exception
            // is caught.
            string returnText = "error get";
            try
            {
                if (form.InvokeRequired)
                {
                    // The closure assigns returnText on the UI thread. Invoke waits for it to
                    // finish, so the value is ready by the time the method returns.
                    form.Invoke(new MethodInvoker(delegate ()
                    {
                        if (sender is TextBox) returnText = ((TextBox)sender).Text;
                        else if (sender is RichTextBox) returnText = ((RichTextBox)sender).Text;
                        else if (sender is ComboBox) returnText = ((ComboBox)sender).Text;
                        else if (sender is Button) returnText = ((Button)sender).Text;
                        else if (sender is Control) returnText = ((Control)sender).Text;
                    }));
                }
                else
                {
                    if (sender is TextBox) returnText = ((TextBox)sender).Text;
                    else if (sender is RichTextBox) returnText = ((RichTextBox)sender).Text;
                    else if (sender is ComboBox) returnText = ((ComboBox)sender).Text;
                    else if (sender is Button) returnText = ((Button)sender).Text;
                    else if (sender is Control) returnText = ((Control)sender).Text;
                }
            }
            catch (Exception ce)
            {
                LOG.Error(String.Format("Exception: {0}\r\nStack: {1}", ce.Message, ce.StackTrace));
            }
            return returnText;
        }

        #endregion

        #region Enabled

        /// <summary>
        /// Shorthand for enable(sender, true).
        /// </summary>
        public void enable(object sender) { enable(sender,true); }
        /// <summary>
        /// Shorthand for enable(sender, false).
        /// </summary>
        public void disable(object sender) { enable(sender,false); }

        /// <summary>
        /// Each branch checks InvokeRequired on the control itself rather than on form, so this
        /// method does not depend on the form field. Senders other than the six listed types are
        /// ignored without logging.
        /// </summary>
        public void enable(object sender, bool value)
        {
            try
            {
                if (sender is TextBox)
                {
                    var s = ((TextBox)sender);
                    if (s.InvokeRequired) s.Invoke(new MethodInvoker(delegate () { s.Enabled = value; })); else s.Enabled = value;
                }
                else if (sender is RichTextBox)
                {
                    var s = ((RichTextBox)sender);
                    if (s.InvokeRequired) s.Invoke(new MethodInvoker(delegate () { s.Enabled = value; })); else s.Enabled = value;
                }
                else if (sender is ComboBox)
                {
                    var s = ((ComboBox)sender);
                    if (s.InvokeRequired) s.Invoke(new MethodInvoker(delegate () { s.Enabled = value; })); else s.Enabled = value;
                }
                else if (sender is Button)
                {
                    var s = ((Button)sender);
                    if (s.InvokeRequired) s.Invoke(new MethodInvoker(delegate () { s.Enabled = value; })); else s.Enabled = value;
                }
                else if (sender is CheckBox)
                {
                    var s = ((CheckBox)sender);
                    if (s.InvokeRequired) s.Invoke(new MethodInvoker(delegate () { s.Enabled = value; })); else s.Enabled = value;
                }
                else if (sender is PictureBox)
                {
                    var s = ((PictureBox)sender);
                    if (s.InvokeRequired) s.Invoke(new MethodInvoker(delegate () { s.Enabled = value; })); else s.Enabled = value;
                }
            }
            catch (Exception ce)
            {
                LOG.Error(String.Format("Exception: {0}\r\nStack: {1}", ce.Message, ce.StackTrace));
            }
        }
        /// <summary>
        /// Only four types are handled; any other sender is ignored without logging.
        /// </summary>
        public void setVisible(object sender, bool value)
        {
            try
            {
                if (sender is ToolStripProgressBar)
                {
                    var s = ((ToolStripProgressBar)sender);
                    // ToolStripProgressBar is a ToolStripItem and has no InvokeRequired, so this
                    // branch uses the form's thread. The other branches are Controls and check
                    // themselves.
                    if (form.InvokeRequired) form.Invoke(new MethodInvoker(delegate () { s.Visible = value; })); else s.Visible = value;
                }
                else if (sender is Panel)
                {
                    var s = ((Panel)sender);
                    if (s.InvokeRequired) s.Invoke(new MethodInvoker(delegate () { s.Visible = value; })); else s.Visible = value;
                }
                else if (sender is PictureBox)
                {
                    var s = ((PictureBox)sender);
                    if (s.InvokeRequired) s.Invoke(new MethodInvoker(delegate () { s.Visible = value; })); else s.Visible = value;
                }
                else if (sender is ProgressBar)
                {
                    var s = ((ProgressBar)sender);
                    if (s.InvokeRequired) s.Invoke(new MethodInvoker(delegate () { s.Visible = value; })); else s.Visible = value;
                }
            }
            catch (Exception ce)
            {
                LOG.Error(String.Format("Exception: {0}\r\nStack: {1}", ce.Message, ce.StackTrace));
            }
        }

        #endregion

        #region Check
 
        /// <summary>
        /// Only CheckBox is handled; any other sender is ignored without logging.
        /// </summary>
        public void setChecked(object sender, bool value)
        {
            try
            {
                if (form.InvokeRequired)
                {
                    form.Invoke(new MethodInvoker(delegate ()
                    {
                        if (sender is CheckBox) ((CheckBox)sender).Checked = value;
                    }));
                }
                else
                {
                    if (sender is CheckBox) ((CheckBox)sender).Checked = value;
                }
            }
            catch (Exception ce)
            {
                LOG.Error(String.Format("Exception: {0}\r\nStack: {1}", ce.Message, ce.StackTrace));
            }
        }
        /// <summary>
        /// Returns false for an unchecked box, and also for a sender that is not a CheckBox and
        /// when the read throws.
        /// </summary>
        public bool getChecked(object sender) {
            bool returnvalue = false;
            try
            {
                if (form.InvokeRequired)
                {
                    form.Invoke(new MethodInvoker(delegate ()
                    {
                        if (sender is CheckBox) returnvalue = ((CheckBox)sender).Checked;
                    }));
                }
                else
                {
                    if (sender is CheckBox) returnvalue = ((CheckBox)sender).Checked;
                }
            }
            catch (Exception ce)
            {
                LOG.Error(String.Format("Exception: {0}\r\nStack: {1}", ce.Message, ce.StackTrace));
            }
            return returnvalue;
        }

        #endregion

        #region Value

        /// <summary>
        /// The value is applied only when it does not exceed the control's Maximum. Example: with
        /// Maximum 100, setValue(bar, 150) leaves the bar unchanged, while setValue(bar, 100) fills
        /// it.
        /// </summary>
        public void setValue(object sender, int value)
        {
            try
            {
                if (form.InvokeRequired)
                {
                    form.Invoke(new MethodInvoker(delegate ()
                    {
                        if (sender is ToolStripProgressBar){ if(((ToolStripProgressBar)sender).Maximum >= value) ((ToolStripProgressBar)sender).Value = value;}
                        else if (sender is TrackBar) { if (((TrackBar)sender).Maximum >= value) ((TrackBar)sender).Value = value; }
                        else if (sender is ProgressBar) { if (((ProgressBar)sender).Maximum >= value) ((ProgressBar)sender).Value = value; }
                    }));
                }
                else
                {
                    if (sender is ToolStripProgressBar) { if (((ToolStripProgressBar)sender).Maximum >= value) ((ToolStripProgressBar)sender).Value = value; }
                    else if (sender is TrackBar) { if (((TrackBar)sender).Maximum >= value) ((TrackBar)sender).Value = value; }
                    else if (sender is ProgressBar) { if (((ProgressBar)sender).Maximum >= value) ((ProgressBar)sender).Value = value; }
                }
            }
            catch (Exception ce)
            {
                LOG.Error(String.Format("Exception: {0}\r\nStack: {1}", ce.Message, ce.StackTrace));
            }
        }
        /// <summary>
        /// Adds only while the current Value is below Maximum, so once the bar is full further
        /// calls change nothing. Example: Value 90, Maximum 100 and value 5 give 95. TrackBar is
        /// not handled here, unlike in setValue.
        /// </summary>
        public void addValue(object sender, int value)
        {
            try
            {
                if (form.InvokeRequired)
                {
                    form.Invoke(new MethodInvoker(delegate ()
                    {
                        if (sender is ToolStripProgressBar) { if (((ToolStripProgressBar)sender).Value < ((ToolStripProgressBar)sender).Maximum) ((ToolStripProgressBar)sender).Value += value; } 
                        else if (sender is ProgressBar) { if (((ProgressBar)sender).Value < ((ProgressBar)sender).Maximum) ((ProgressBar)sender).Value += value; }
                    }));
                }
                else
                {
                    if (sender is ToolStripProgressBar) { if (((ToolStripProgressBar)sender).Value < ((ToolStripProgressBar)sender).Maximum) ((ToolStripProgressBar)sender).Value += value; }
                    else if (sender is ProgressBar) { if (((ProgressBar)sender).Value < ((ProgressBar)sender).Maximum) ((ProgressBar)sender).Value += value; }
                }
            }
            catch (Exception ce)
            {
                LOG.Error(String.Format("Exception: {0}\r\nStack: {1}", ce.Message, ce.StackTrace));
            }
        }
        public int getValue(object sender)
        {
            // Returned when sender is not a listed type or when the read throws.
            int returnvalue = -1;
            try
            {
                if (form.InvokeRequired)
                {
                    form.Invoke(new MethodInvoker(delegate ()
                    {
                        if (sender is ToolStripProgressBar) returnvalue = ((ToolStripProgressBar)sender).Value;
                        else if (sender is ProgressBar) returnvalue = ((ProgressBar)sender).Value;
                        else if (sender is NumericUpDown) returnvalue = (int)((NumericUpDown)sender).Value;
                    }));
                }
                else
                {
                    if (sender is ToolStripProgressBar) returnvalue = ((ToolStripProgressBar)sender).Value;
                    else if (sender is ProgressBar) returnvalue = ((ProgressBar)sender).Value;
                    else if (sender is NumericUpDown) returnvalue = (int)((NumericUpDown)sender).Value;
                }
            }
            catch (Exception ce)
            {
                LOG.Error(String.Format("Exception: {0}\r\nStack: {1}", ce.Message, ce.StackTrace));
            }
            return returnvalue;
        }

        #endregion

        #region Minimum
        /// <summary>
        /// Only ToolStripProgressBar and ProgressBar are handled; any other sender is ignored.
        /// </summary>
        public void setMinimum(object sender, int value)
        {
            try
            {
                if (form.InvokeRequired)
                {
                    form.Invoke(new MethodInvoker(delegate ()
                    {
                        if (sender is ToolStripProgressBar) ((ToolStripProgressBar)sender).Minimum = value;
                        else if (sender is ProgressBar) ((ProgressBar)sender).Minimum = value;
                    }));
                }
                else
                {
                    if (sender is ToolStripProgressBar) ((ToolStripProgressBar)sender).Minimum = value;
                    else if (sender is ProgressBar) ((ProgressBar)sender).Minimum = value;
                }
            }
            catch (Exception ce)
            {
                LOG.Error(String.Format("Exception: {0}\r\nStack: {1}", ce.Message, ce.StackTrace));
            }
        }
        public int getMinimum(object sender)
        {
            // Returned when sender is neither progress-bar type or when the read throws.
            int returnvalue = -1;
            try
            {
                if (form.InvokeRequired)
                {
                    form.Invoke(new MethodInvoker(delegate ()
                    {
                        if (sender is ToolStripProgressBar) returnvalue = ((ToolStripProgressBar)sender).Minimum;
                        // This is a separate if rather than an else-if. ToolStripProgressBar does
                        // not derive from ProgressBar, so at most one of the two assignments ever
                        // runs.
                        if (sender is ProgressBar) returnvalue = ((ProgressBar)sender).Minimum;
                    }));
                }
                else
                {
                    if (sender is ToolStripProgressBar) returnvalue = ((ToolStripProgressBar)sender).Minimum;
                    if (sender is ProgressBar) returnvalue = ((ProgressBar)sender).Minimum;
                }
            }
            catch (Exception ce)
            {
                LOG.Error(String.Format("Exception: {0}\r\nStack: {1}", ce.Message, ce.StackTrace));
            }
            return returnvalue;
        }

        #endregion

        #region Maximum

        /// <summary>
        /// Only ToolStripProgressBar and ProgressBar are handled; any other sender is ignored.
        /// </summary>
        public void setMaximum(object sender, int value)
        {
            try
            {
                if (form.InvokeRequired)
                {
                    form.Invoke(new MethodInvoker(delegate ()
                    {
                        if (sender is ToolStripProgressBar) ((ToolStripProgressBar)sender).Maximum = value;
                        else if (sender is ProgressBar) ((ProgressBar)sender).Maximum = value;
                    }));
                }
                else
                {
                    if (sender is ToolStripProgressBar) ((ToolStripProgressBar)sender).Maximum = value;
                    else if (sender is ProgressBar) ((ProgressBar)sender).Maximum = value;
                }
            }
            catch (Exception ce)
            {
                LOG.Error(String.Format("Exception: {0}\r\nStack: {1}", ce.Message, ce.StackTrace));
            }
        }
        public int getMaximum(object sender)
        {
            // Returned when sender is neither progress-bar type or when the read throws.
            int returnvalue = -1;
            try
            {
                if (form.InvokeRequired)
                {
                    form.Invoke(new MethodInvoker(delegate ()
                    {
                        if (sender is ToolStripProgressBar) returnvalue = ((ToolStripProgressBar)sender).Maximum;
                        // As in getMinimum, the two types do not overlap, so at most one of these
                        // assignments runs.
                        if (sender is ProgressBar) returnvalue = ((ProgressBar)sender).Maximum;
                    }));
                }
                else
                {
                    if (sender is ToolStripProgressBar) returnvalue = ((ToolStripProgressBar)sender).Maximum;
                    if (sender is ProgressBar) returnvalue = ((ProgressBar)sender).Maximum;
                }
            }
            catch (Exception ce)
            {
                LOG.Error(String.Format("Exception: {0}\r\nStack: {1}", ce.Message, ce.StackTrace));
            }
            return returnvalue;
        }
        /// <summary>
        /// Grows or, with a negative value, shrinks the Maximum of a ToolStripProgressBar by value.
        /// Example: Maximum 100 and addMaximum(bar, 20) give 120. No other type is handled.
        /// </summary>
        public void addMaximum(object sender, int value)
        {
            try
            {
                if (form.InvokeRequired)
                {
                    form.Invoke(new MethodInvoker(delegate ()
                    {
                        if (sender is ToolStripProgressBar) ((ToolStripProgressBar)sender).Maximum += value;
                    }));
                }
                else
                {
                    if (sender is ToolStripProgressBar) ((ToolStripProgressBar)sender).Maximum += value;
                }
            }
            catch (Exception ce)
            {
                LOG.Error(String.Format("Exception: {0}\r\nStack: {1}", ce.Message, ce.StackTrace));
            }
        }

        #endregion

        #region Selected

        /// <summary>
        /// The items are cleared before the new ones are added, so afterwards the ComboBox lists
        /// exactly newList in its order. If AddRange throws, for example on a null array, the box
        /// is left with no items and the exception is logged. Senders other than ComboBox are
        /// ignored.
        /// </summary>
        public void setNewRange(object sender, string[] newList)
        {
            try
            {
                if (form.InvokeRequired)
                {
                    form.Invoke(new MethodInvoker(delegate ()
                    {
                        if (sender is ComboBox)
                        {
                            ((ComboBox)sender).Items.Clear();
                            ((ComboBox)sender).Items.AddRange(newList);
                        }
                    }));
                }
                else
                {
                    if (sender is ComboBox)
                    {
                        ((ComboBox)sender).Items.Clear();
                        ((ComboBox)sender).Items.AddRange(newList);
                    }
                }
            }
            catch (Exception ce)
            {
                LOG.Error(String.Format("Exception: {0}\r\nStack: {1}", ce.Message, ce.StackTrace));
            }
        }
        /// <summary>
        /// For ComboBox, -1 clears the selection. An index outside the item or tab range makes the
        /// setter throw, and the exception is caught and logged.
        /// </summary>
        public void setSelectedIndex(object sender, int value)
        {
            try
            {
                if (form.InvokeRequired)
                {
                    form.Invoke(new MethodInvoker(delegate ()
                    {
                        if (sender is TabControl) ((TabControl)sender).SelectedIndex = value;
                        else if (sender is ToolStripProgressBar) (sender as TabControl).SelectedIndex = value;
                        else if (sender is ComboBox) ((ComboBox)sender).SelectedIndex = value;
                    }));
                }
                else
                {
                    if (sender is TabControl) ((TabControl)sender).SelectedIndex = value;
                    else if (sender is ToolStripProgressBar) (sender as TabControl).SelectedIndex = value;
                    else if (sender is ComboBox) ((ComboBox)sender).SelectedIndex = value;
                }
            }
            catch (Exception ce)
            {
                LOG.Error(String.Format("Exception: {0}\r\nStack: {1}", ce.Message, ce.StackTrace));
            }
        }
        /// <summary>
        /// Returns -1 for unhandled types and on errors. A ComboBox with no selection also reports
        /// -1.
        /// </summary>
        public int getSelectedIndex(object sender)
        {
            int returnvalue = -1;
            try
            {
                if (form.InvokeRequired)
                {
                    form.Invoke(new MethodInvoker(delegate ()
                    {
                        if (sender is TabControl) returnvalue = ((TabControl)sender).SelectedIndex;
                        else if (sender is ToolStripProgressBar) returnvalue = (sender as TabControl).SelectedIndex;
                        else if (sender is ComboBox) returnvalue = ((ComboBox)sender).SelectedIndex;
                    }));
                }
                else
                {
                    if (sender is TabControl) returnvalue = ((TabControl)sender).SelectedIndex;
                    else if (sender is ToolStripProgressBar) returnvalue = (sender as TabControl).SelectedIndex;
                    else if (sender is ComboBox) returnvalue = ((ComboBox)sender).SelectedIndex;
                }
            }
            catch (Exception ce)
            {
                LOG.Error(String.Format("Exception: {0}\r\nStack: {1}", ce.Message, ce.StackTrace));
            }
            return returnvalue;
        }
        /// <summary>
        /// MessageBox.Show is modal. When called from a worker thread, the synchronous Invoke makes
        /// that thread wait until the user closes the box. The owner argument parents the box; form
        /// is used only to decide which thread shows it.
        /// </summary>
        public void ShowModalDialog(IWin32Window owner, string text)
        {
            try
            {
                if (form.InvokeRequired)
                {
                    form.Invoke(new MethodInvoker(delegate ()
                    {
                        MessageBox.Show(owner, text);
                    }));
                }
                else
                {
                    MessageBox.Show(owner, text);
                }
            }
            catch (Exception ce)
            {
                LOG.Error(String.Format("Exception: {0}\r\nStack: {1}", ce.Message, ce.StackTrace));
            }
        }

        #endregion

        #region Color

        /// <summary>
        /// Only ToolStripLabel is handled, and only its ForeColor is set. Because ToolStripLabel
        /// has no InvokeRequired, the form's thread decides whether to marshal.
        /// </summary>
        public void setColor(object sender, Color color)
        {
            try
            {
                if (form.InvokeRequired)
                {
                    form.Invoke(new MethodInvoker(delegate ()
                    {
                        if (sender is ToolStripLabel) ((ToolStripLabel)sender).ForeColor = color;
                    }));
                }
                else
                {
                    if (sender is ToolStripLabel) ((ToolStripLabel)sender).ForeColor = color;
                }
            }
            catch (Exception ce)
            {
                LOG.Error(String.Format("Exception: {0}\r\nStack: {1}", ce.Message, ce.StackTrace));
            }
        }
        #endregion
    }
}
