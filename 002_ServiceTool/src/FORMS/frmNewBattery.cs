/*
 * Dialog for recording a battery change through BaseForm. The presets it offers depend on the
 * modem type, and choosing one fills the capacity field in µAh. Apply queues the writes with
 * BaseForm.AddMessageToQueue and closes the dialog.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace ServiceTool.FORMS
{
    public partial class frmNewBattery : Form
    {
        /// <summary>
        /// Identifiers passed as the first argument of AddMessageToQueue; Apply always queues
        /// CURRENT_OFFSET before TOTAL_CAPACITY.
        /// </summary>
        private const uint CURRENT_OFFSET = 35;
        private const uint TOTAL_CAPACITY = 34;

        private BaseForm _baseForm;

        public frmNewBattery(BaseForm frmbase, BaseForm.ModemTypes type)
        {
            StartPosition = FormStartPosition.CenterParent;
            InitializeComponent();
            _baseForm = frmbase;
            // The list always starts with "not changed" and ends with "custom"; a modem type with
            // no case below gets only these two entries.
            cbBatteryType.Items.Add("not changed");
            switch (type)
            {
                case BaseForm.ModemTypes.GDTS:
                    cbBatteryType.Items.Add("Lithium Battery Pack (13 Ah)");
                    break;
                case BaseForm.ModemTypes.Prime:
                    cbBatteryType.Items.Add("Alkaline D Cells (10.4 Ah)");
                    cbBatteryType.Items.Add("Lithium DD Cells (28 Ah)");
                    break;
                case BaseForm.ModemTypes.GDTM:
                    cbBatteryType.Items.Add("Lithium Battery Pack (26 Ah)");
                    break;
            }
            cbBatteryType.Items.Add("custom");
            cbBatteryType.SelectedIndex = 0;
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void btApply_Click(object sender, EventArgs e)
        {
            // Zero is queued for CURRENT_OFFSET on every Apply, even when "not changed" is
            // selected and no capacity is sent.
            _baseForm.AddMessageToQueue(CURRENT_OFFSET, new byte[] { 0x00, 0x00, 0x00, 0x00 });

            if (!string.IsNullOrEmpty(txtMaxCapacity.Text))
            {
                // Converts the capacity to 4 big-endian bytes: on a little-endian machine GetBytes
                // puts the low byte first, so reversing turns 13,000,000 (0x00C65D40) into 00 C6
                // 5D 40.
                var convertedMax = BitConverter.GetBytes((uint)txtMaxCapacity.Value).Reverse().ToArray();

                _baseForm.AddMessageToQueue(TOTAL_CAPACITY, convertedMax);
            }

            Close();
        }

        private void cbBatteryType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cbBatteryType.Text.Equals("not changed"))
            {
                txtMaxCapacity.Text = "";
                txtMaxCapacity.Enabled = false;
            }
            else if (cbBatteryType.Text.Equals("custom"))
            {
                txtMaxCapacity.Text = "";
                txtMaxCapacity.Enabled = true;
            }
            else
            {
                double value = 0;
                // Takes the Ah figure between "(" and " Ah)", e.g. "Alkaline D Cells (10.4 Ah)"
                // gives 10.4, then switches its separator to the current culture's so that
                // TryParse accepts it.
                string capStr = cbBatteryType.Text.Split('(')[1].Replace(" Ah)", "");
                if (NumberFormatInfo.CurrentInfo.NumberDecimalSeparator.Equals(".")) capStr = capStr.Replace(",", ".");
                else capStr = capStr.Replace(".", ",");

                double.TryParse(capStr, out value);
                // Converts Ah to µAh: 10.4 becomes 10,400,000, within the control's 100,000,000
                // maximum; a failed parse leaves 0.
                int capacity = (int)(value * 1000 * 1000);
                txtMaxCapacity.Value = capacity;
                txtMaxCapacity.Enabled = false;
            }
        }
    }
}
