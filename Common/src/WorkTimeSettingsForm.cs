/*
 * Shows the project's four counters in numeric editors and writes them back on OK. Nothing reaches
 * the project until OK: "Новая смена" only zeroes the editors, and Cancel discards all edits. OK
 * does nothing when all four values are unchanged. Otherwise it copies them into the project,
 * clears the project's History, saves state through the optional StateSaver and sets IsUpdated,
 * which the caller reads after the dialog closes.
 */
using System;
using System.Windows.Forms;

namespace Common
{
    /// <summary>
    /// Shift settings: the counters the shift starts from. "Новая смена" sets them all to zero. OK
    /// stores changed values in the project, saves the state when a saver is given, and sets
    /// IsUpdated.
    /// </summary>
    public class WorkTimeSettingsForm : Form
    {
        private readonly Project m_project;
        private readonly StateSaver m_stateSaver;
        private readonly NumericUpDown m_portionCount;
        private readonly NumericUpDown m_boxWeight;
        private readonly NumericUpDown m_boxCount;
        private readonly NumericUpDown m_palletCount;

        /// <summary>
        /// Stays false after Cancel, or after OK with nothing changed; true only when the project's
        /// counters were replaced.
        /// </summary>
        public bool IsUpdated { get; private set; }

        public WorkTimeSettingsForm(Project project, StateSaver stateSaver)
        {
            m_project = project;
            m_stateSaver = stateSaver;

            Text = "Настройки смены";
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
            // Counts show no decimals, and the box weight shows three.
            m_portionCount = AddRow(table, "Порций в ящике:", project.PortionCount, 0);
            m_boxWeight = AddRow(table, "Вес ящика:", project.BoxWeight, 3);
            m_boxCount = AddRow(table, "Ящиков на палете:", project.BoxCount, 0);
            m_palletCount = AddRow(table, "Закрыто палет:", project.PalletCount, 0);

            Button newShift = new Button { Text = "Новая смена", AutoSize = true };
            // The chained assignment zeroes all four editors; the project is untouched until OK.
            newShift.Click += (sender, e) => m_portionCount.Value = m_boxWeight.Value = m_boxCount.Value = m_palletCount.Value = 0;
            table.Controls.Add(newShift);
            table.SetColumnSpan(newShift, 2);

            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel };
            ok.Click += Ok_Click;
            table.Controls.Add(ok);
            table.Controls.Add(cancel);
            Controls.Add(table);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        private static NumericUpDown AddRow(TableLayoutPanel table, string caption, decimal value, int decimalPlaces)
        {
            // The minimum stays at the default 0, so values are limited to 0..1000000.
            NumericUpDown editor = new NumericUpDown
            {
                Maximum = 1000000,
                DecimalPlaces = decimalPlaces,
                Width = 150,
            };
            // Set after Maximum so values above the default maximum of 100 are accepted. A project
            // counter outside 0..1000000 throws here and the form cannot be built.
            editor.Value = value;
            table.Controls.Add(new System.Windows.Forms.Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left });
            table.Controls.Add(editor);
            return editor;
        }

        private void Ok_Click(object sender, EventArgs e)
        {
            // With nothing changed, the method returns with IsUpdated false and History kept, yet
            // the dialog still closes with OK through the button's DialogResult.
            if (m_portionCount.Value == m_project.PortionCount && m_boxWeight.Value == m_project.BoxWeight
                && m_boxCount.Value == m_project.BoxCount && m_palletCount.Value == m_project.PalletCount)
                return;

            m_project.PortionCount = m_portionCount.Value;
            m_project.BoxWeight = m_boxWeight.Value;
            m_project.BoxCount = m_boxCount.Value;
            m_project.PalletCount = m_palletCount.Value;
            // Registrations made before cannot be cancelled against counters set by hand.
            m_project.History.Clear();
            // With no saver, the new counters live only in memory until something else saves them.
            m_stateSaver?.SaveState();
            IsUpdated = true;
        }
    }
}
