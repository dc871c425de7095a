// Stand-in for the outside DevExpress library (DevExpress.XtraEditors), which cannot be had here.
// Each editor is the plain Windows Forms control it stands for, with only the members that 005
// calls (EditValue is set from the resources).
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraEditors
{
    public class LabelControl : Label
    {
        public LabelControl()
        {
            Appearance = new AppearanceObject(this);
        }

        public AppearanceObject Appearance { get; }
    }

    public class CheckEdit : CheckBox
    {
        public CheckEdit()
        {
            Properties = new RepositoryItemCheckEdit(this);
        }

        public RepositoryItemCheckEdit Properties { get; }

        public object EditValue
        {
            get { return Checked; }
            set { Checked = Convert.ToBoolean(value); }
        }
    }

    public class RepositoryItemCheckEdit : ISupportInitialize
    {
        private readonly CheckBox m_owner;

        internal RepositoryItemCheckEdit(CheckBox owner)
        {
            m_owner = owner;
        }

        public string Caption
        {
            get { return m_owner.Text; }
            set { m_owner.Text = value; }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    /// <summary>A spin editor has no bounds of its own.</summary>
    public class SpinEdit : NumericUpDown
    {
        public SpinEdit()
        {
            Minimum = decimal.MinValue;
            Maximum = decimal.MaxValue;
        }
    }

    public class XtraInputBoxArgs
    {
        public string Prompt { get; set; }

        public SpinEdit Editor { get; set; }

        public object DefaultResponse { get; set; }
    }

    public static class XtraInputBox
    {
        /// <summary>
        /// Asks for a value in a modal box: the prompt, the editor (holding DefaultResponse) and
        /// OK/Cancel. Returns the editor's value as a boxed decimal, or null on Cancel.
        /// </summary>
        public static object Show(XtraInputBoxArgs args)
        {
            using (Form form = new Form())
            {
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterScreen;
                form.MinimizeBox = form.MaximizeBox = form.ShowInTaskbar = false;
                form.ClientSize = new System.Drawing.Size(320, 110);

                Label prompt = new Label { Text = args.Prompt, AutoSize = true, Location = new System.Drawing.Point(12, 12) };
                SpinEdit editor = args.Editor;
                editor.SetBounds(12, 36, 296, editor.Height);
                if (args.DefaultResponse != null)
                    editor.Value = Convert.ToDecimal(args.DefaultResponse);

                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new System.Drawing.Point(152, 74) };
                Button cancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(233, 74) };
                form.Controls.AddRange(new Control[] { prompt, editor, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;

                if (form.ShowDialog() != DialogResult.OK)
                    return null;
                return editor.Value;
            }
        }
    }
}
