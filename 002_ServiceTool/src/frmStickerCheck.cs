/*
 * Checks a printed sticker by having the operator scan its article number, the serial number two
 * or three times and the URL code, then compares every scan with the values passed to the
 * constructor. Each Enter key press disables the current box and enables the next one, so the
 * fields can only be filled in a fixed order, and for GDTM modems the third serial scan is
 * skipped. endCheck decides the outcome: on success it closes the form, and on failure it offers
 * rescan, reprint and abort. The callback receives the result when the form closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ServiceTool.UrlGenerator;
using ServiceTool.stickerPrint;
using ServiceTool.print;
using ServiceTool.Properties;

namespace ServiceTool
{
    public partial class frmStickerCheck : Form
    {
        /// <summary>
        /// Starts true and is cleared only by a mismatch in endCheck; the rescan button sets it
        /// back to true before the next round, and its value at closing is what the callback
        /// receives.
        /// </summary>
        private bool succeed = true;
        /// <summary>
        /// Called once from FormClosing with the final result; when it is null, nothing is
        /// reported.
        /// </summary>
        private Action<bool> callback = null;
		// args
		string serialNumber = "";
		string artNumber = "";
		string artName = "";
        /// <summary>
        /// Sets the length of the scan chain: GDTM ends after the URL, and every other type needs a
        /// third serial scan.
        /// </summary>
        BaseForm.ModemTypes modem_type;

        public frmStickerCheck(string _serial, string _artNo, string _artName, BaseForm.ModemTypes type, Action<bool> callbackFunction)
        {
            this.InitializeComponent();
            this.callback = callbackFunction;
			this.serialNumber = _serial;
			this.artNumber = _artNo;
			this.artName = _artName;
            this.modem_type = type;
		}

		private void txtArtNo_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyValue 13 is the Enter key; any other key just types into the box and leaves the
            // chain where it is.
            if (e.KeyValue == 13)
            {
                this.txtArtNo.Enabled = false;
                this.txtSerialNo1.Enabled = true;
                this.txtSerialNo1.Focus();
            }
        }

		private void txtSerialNo1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyValue == 13)
            {
                this.txtSerialNo1.Enabled = false;
                this.txtSerialNo2.Enabled = true;
                this.txtSerialNo2.Focus();
            }
        }

		private void txtSerialNo2_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyValue == 13)
            {
                this.txtSerialNo2.Enabled = false;
                this.txtURL.Enabled = true;
                this.txtURL.Focus();
            }
        }

		private void txtURL_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyValue == 13)
            {
                this.txtURL.Enabled = false;
                // For GDTM the check runs straight after the URL, so txtSerialNo3 stays empty, and
                // endCheck excludes it again.
                if (modem_type == BaseForm.ModemTypes.GDTM)
                    this.endCheck();
                else
                {
                    this.txtSerialNo3.Enabled = true;
                    this.txtSerialNo3.Focus();
                }
            }
        }

		private void txtSerialNo3_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyValue == 13)
            {
                this.txtSerialNo3.Enabled = false;
                this.endCheck();
            }
        }

        private void endCheck()
        {
            // All boxes are disabled so nothing can be edited after the verdict; only the rescan
            // button enables input again.
            this.txtArtNo.Enabled = false;
            this.txtSerialNo1.Enabled = false;
            this.txtSerialNo2.Enabled = false;
            this.txtSerialNo3.Enabled = false;
            this.txtURL.Enabled = false;

            // Comparisons are exact, case-sensitive string matches. A failed field is shown with
            // red text on a red background, and every field is checked, so all mismatches are
            // marked rather than only the first.
            if (!this.txtArtNo.Text.Equals(this.artNumber))
            {
                this.succeed = false;
                this.txtArtNo.ForeColor = System.Drawing.Color.Red;
                this.txtArtNo.BackColor = System.Drawing.Color.Red;
            }

            if (!this.txtSerialNo1.Text.Equals(this.serialNumber))
            {
                this.succeed = false;
                this.txtSerialNo1.ForeColor = System.Drawing.Color.Red;
                this.txtSerialNo1.BackColor = System.Drawing.Color.Red;
            }

            if (!this.txtSerialNo2.Text.Equals(this.serialNumber))
            {
                this.succeed = false;
                this.txtSerialNo2.ForeColor = System.Drawing.Color.Red;
                this.txtSerialNo2.BackColor = System.Drawing.Color.Red;
            }

            // For GDTM the third box is never filled, so the modem type condition keeps its empty
            // text from failing the check.
            if (!this.txtSerialNo3.Text.Equals(this.serialNumber)
                    && this.modem_type != BaseForm.ModemTypes.GDTM)
            {
                this.succeed = false;
                this.txtSerialNo3.ForeColor = System.Drawing.Color.Red;
                this.txtSerialNo3.BackColor = System.Drawing.Color.Red;
            }

            urlGenerator generator = new urlGenerator();

            // The URL is decoded back to a serial: getSerialFromUrl takes the text after the last
            // '=', XORs each byte with the seed stored at its end and removes all spaces, so the
            // padding added when the URL was built does not spoil the comparison.
            if (!generator.getSerialFromUrl(this.txtURL.Text).Equals(serialNumber))
            {
                this.succeed = false;
                this.txtURL.ForeColor = System.Drawing.Color.Red;
                this.txtURL.BackColor = System.Drawing.Color.Red;
            }

            if (this.succeed)
            {
                // Closing raises FormClosing, which hands succeed = true to the callback.
                this.Close();
            } else
            {
                // The list gets a placeholder at position 0, so printer i from getPrinters() sits
                // at index i+1. For example, with printers A, B and C, a stored index of 2 selects
                // B.
                cbPrinter.Visible = true;
                cbPrinter.Items.Clear();
                cbPrinter.Items.Add("Please select a printer");
                cbPrinter.Items.AddRange(new printer().getPrinters().Cast<object>().ToArray());
                // Setting SelectedIndex raises SelectedIndexChanged, which writes the index back
                // to the settings; a stored index beyond the list falls back to the placeholder
                // and saves 0.
                if (cbPrinter.Items.Count > 0) cbPrinter.SelectedIndex = Settings.Default.printingSelectedPrinterIndex < cbPrinter.Items.Count ? Settings.Default.printingSelectedPrinterIndex : 0;
                btOK.Visible = false;
                btFailedRescan.Visible = true;
                btFailedPrint.Visible = true;
                btAbort.Visible = true;
            }
        }

		private void StickerCheck_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.callback != null)
                this.callback(this.succeed);
        }

		private void btFailedPrint_Click(object sender, EventArgs e)
        {
            // The saved combo index is shifted back by one to reach getPrinters(), so index 2
            // gives getPrinters()[1]. With the placeholder at 0 selected, the placeholder text
            // itself is passed as the printer name.
            int selected_id = Settings.Default.printingSelectedPrinterIndex;
            string printerName = "";
            if (selected_id <= 0)
                printerName = "Please select a printer";
            else
                printerName = new printer().getPrinters()[selected_id - 1];
            // Reprints the sticker from the constructor values, not from the scanned text.
            new stickerPrinter(this.serialNumber, this.artNumber, this.artName, this.modem_type).print(printerName, true, true, true, false);
		}

		private void btAbort_Click(object sender, EventArgs e)
        {
            // Closes with succeed still false from endCheck, so the callback reports failure.
            this.Close();
        }

		private void btFailedRescan_Click(object sender, EventArgs e)
        {
            // Resets the result and returns the form to its starting state: only the article box
            // is enabled, and all texts and colours are cleared, so the full scan chain must be
            // repeated.
            this.succeed = true;
            cbPrinter.Visible = false;

            this.btOK.Visible = false;
            this.btFailedRescan.Visible = false;
            this.btFailedPrint.Visible = false;
            this.btAbort.Visible = false;

            this.txtArtNo.Enabled = true;
            this.txtSerialNo1.Enabled = false;
            this.txtSerialNo2.Enabled = false;
            this.txtSerialNo3.Enabled = false;
            this.txtURL.Enabled = false;
            this.txtArtNo.Focus();

            this.txtArtNo.Text = "";
            this.txtArtNo.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txtArtNo.BackColor = System.Drawing.SystemColors.Window;

            this.txtSerialNo1.Text = "";
            this.txtSerialNo1.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txtSerialNo1.BackColor = System.Drawing.SystemColors.Window;

            this.txtSerialNo2.Text = "";
            this.txtSerialNo2.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txtSerialNo2.BackColor = System.Drawing.SystemColors.Window;

            this.txtSerialNo3.Text = "";
            this.txtSerialNo3.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txtSerialNo3.BackColor = System.Drawing.SystemColors.Window;

            this.txtURL.Text = "";
            this.txtURL.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txtURL.BackColor = System.Drawing.SystemColors.Window;
		}

        private void cbPrinter_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Saves the choice at once so that btFailedPrint and later forms use it; index 0
            // stands for the placeholder.
            Settings.Default.printingSelectedPrinterIndex = cbPrinter.SelectedIndex;
            Settings.Default.Save();
        }
    }
}
