/*
 * Builds a dialog with one label and one text box per variable, in list order, so editor i always
 * belongs to variable i. On OK every decimal field is parsed before any variable is touched, so
 * one bad number leaves all values unchanged and keeps the dialog open. Variables that do not hold
 * a decimal receive the raw text as a string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

namespace Common
{
    /// <summary>
    /// Asks the operator for the values of the given variables and writes them back into the same
    /// Variable objects on OK. A decimal variable takes a number in the current culture.
    /// </summary>
    public class VariablesEditForm : Form
    {
        private readonly List<Variable> m_variables;
        /// <summary>
        /// Parallel to m_variables by index; both the constructor and Ok_Click rely on this.
        /// </summary>
        private readonly List<TextBox> m_editors = new List<TextBox>();

        public VariablesEditForm(List<Variable> variables)
        {
            m_variables = variables;

            Text = "Переменные";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            TableLayoutPanel table = new TableLayoutPanel
            {
                ColumnCount = 2,
                AutoSize = true,
                Dock = DockStyle.Fill,
                Padding = new Padding(10),
            };
            foreach (Variable variable in variables)
            {
                TextBox editor = new TextBox
                {
                    Width = 250,
                    Text = Convert.ToString(variable.Value, CultureInfo.CurrentCulture),
                };
                m_editors.Add(editor);
                table.Controls.Add(new System.Windows.Forms.Label { Text = variable.Name, AutoSize = true, Anchor = AnchorStyles.Left });
                table.Controls.Add(editor);
            }

            // This DialogResult closes the form with OK after Ok_Click runs, unless Ok_Click sets
            // the form's result back to None.
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel };
            ok.Click += Ok_Click;
            table.Controls.Add(ok);
            table.Controls.Add(cancel);
            Controls.Add(table);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        private void Ok_Click(object sender, EventArgs e)
        {
            // Values are collected first and assigned in a second loop, so a parse failure on any
            // field leaves every variable as it was.
            object[] values = new object[m_variables.Count];
            for (int i = 0; i < m_variables.Count; i++)
            {
                if (m_variables[i].Value is decimal)
                {
                    // NumberStyles.Number accepts a sign, group separators and a decimal point,
                    // but not a currency symbol or an exponent.
                    if (!decimal.TryParse(m_editors[i].Text, NumberStyles.Number, CultureInfo.CurrentCulture, out decimal number))
                    {
                        MessageBox.Show(this, $"Неверное число в поле «{m_variables[i].Name}»!", Text,
                            MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        // None overrides the button's OK, so the dialog stays open for correction.
                        DialogResult = DialogResult.None;
                        return;
                    }
                    values[i] = number;
                }
                else
                {
                    // Any non-decimal value becomes a string here. For example, an int 5 becomes
                    // "5", and StateSaver will later load it back as a string.
                    values[i] = m_editors[i].Text;
                }
            }

            for (int i = 0; i < m_variables.Count; i++)
            {
                m_variables[i].Value = values[i];
            }
        }
    }
}
