/*
 * Turns events from the main form's controls into saved application settings, screen updates and
 * outgoing modem messages. The selection, check-box and text handlers work out which control fired
 * by comparing `sender`, and write the new value to `Properties.Settings.Default` right away.
 * Callbacks from production tests, signal-strength checks, log reading and LTE tests update
 * panels, progress bars and the tables in display slots 4 and 5. They marshal work onto the UI
 * thread where needed. Requests for the modem or its loggers go into `TxMessageQueue`, but only
 * while `ModemConnectionStatus` is true. `ClearMessageQueue` empties that queue and restarts the
 * transmit background worker.
 */
using Newtonsoft.Json;
using ServiceTool.ATControl;
using ServiceTool.Ralrarex_Communication;
using ServiceTool.ModemLog;
using ServiceTool.ProductionTest;
using ServiceTool.ProductionTestNS;
using ServiceTool.stickerPrint;
using ServiceTool.Support;
using ServiceTool.xmlSettings;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;

namespace ServiceTool
{
    public partial class BaseForm : Form
    {
        #region GUI Handlers
        /// <summary>
        /// Shared `SelectedIndexChanged` handler. It finds the source control by reference
        /// comparison, and any exception is logged instead of being passed on to WinForms.
        /// </summary>
        private void onSelectedIndexChanged_event(object sender, EventArgs e)
        {
            try
            {
                if (sender == cmbMessageSelect)
                {
                    byte[] tempFrame = new byte[0];
                    tempFrame = new Ralrarex().command((Ralrarex.GetCommands)Enum.Parse(typeof(Ralrarex.GetCommands), gui.getText(cmbMessageSelect)));
                    // Shows the command frame without its checksum as text. The enum value is
                    // parsed from the combo box text, so the items must match
                    // `Ralrarex.GetCommands` names exactly.
                    string converted = new support().ByteArrayToString(new Ralrarex().commandNoCrc((Ralrarex.GetCommands)Enum.Parse(typeof(Ralrarex.GetCommands), gui.getText(cmbMessageSelect))));
                    gui.setText(txtDataOut, converted);
                }
                else if (sender == cbBaroRefComPorts)
                {
                    // The chosen port name is saved as soon as it changes, so the next start of
                    // the tool restores it through `getComPorts`.
                    Properties.Settings.Default.BaroRefComPort = cbBaroRefComPorts.Items[cbBaroRefComPorts.SelectedIndex].ToString();
                    Properties.Settings.Default.Save();
                }
                else if (sender == cbPowersupplyCom)
                {
                    Properties.Settings.Default.PowersupplyComPort = cbPowersupplyCom.Items[cbPowersupplyCom.SelectedIndex].ToString();
                    Properties.Settings.Default.Save();
                    // A new power-supply object is built on the port just chosen and configured at
                    // once, so the device is set up as soon as the operator picks its port.
                    ProductionTest.PowerSupply powerSupply = new ProductionTest.PowerSupply(ServiceTool.Properties.Settings.Default.PowersupplyComPort);
                    powerSupply.set_settings();
                }
                else if (sender == cbPrinterSelect)
                {
                    Properties.Settings.Default.printingSelectedPrinterIndex = cbPrinterSelect.SelectedIndex;
                    Properties.Settings.Default.Save();
                }
                else if (sender == cmbLogfile)
                {
                    // Reading the log file can take a while, so it runs on a long-running task.
                    // `getLogFile` then marshals its table updates back to the display's thread.
                    var gl = new Task(() => getLogFile(), TaskCreationOptions.LongRunning);
                    gl.Start();
                }
                else if (sender == cbCurrentConfig)
                {
                    frmProdTest_Server frm = new frmProdTest_Server();
                    frm.set_config(cbCurrentConfig.Text);
                }
                else if (sender == cbArtnumberPrinting || sender == cbArtnumberProdTest)
                {
                    // Both article-number combo boxes share this branch and are kept at the same
                    // index, so choosing on either tab updates the other.
                    ComboBox cb = (ComboBox)sender;
                    int index = cb.SelectedIndex;
                    string artNumber = cb.Text;
                    Properties.Settings.Default.printingArtNumberIndex = index;
                    cbArtnumberPrinting.SelectedIndex = index;
                    cbArtnumberProdTest.SelectedIndex = index;
                    int x = 0;
                    // `x` counts the position in the article-name list. The saved name index and
                    // the subtype lookup key (`"index" + x`) both use that position.
                    foreach (object item in cbArtnamePrinting.Items)
                    {
                        // Matches an article name when its first `Length - 2` characters equal the
                        // article number without its last two characters. All items are checked
                        // with no break, so if several match, the values from the last match
                        // remain.
                        if (artNumber.Substring(0, artNumber.Length - 2).Equals(item.ToString().Substring(0, artNumber.Length - 2)))
                        {
                            Properties.Settings.Default.printingArtNameIndex = x;
                            cbArtnamePrinting.Text = item.ToString();
                            cbArtnameProdTest.Text = item.ToString();

                            // If the stored attribute does not parse as an integer, `TryParse`
                            // leaves `i` at 0, so the first subtype is selected.
                            int.TryParse(new XmlSettings("labelprinter.xml", "Art_Names_Subtypes").getAttribute("index" + x.ToString(), "0"), out int i);
                            // One value goes to both the saved `SubtypeIndex` setting and the
                            // subtype combo box.
                            cbModemSubtype.SelectedIndex = Properties.Settings.Default.SubtypeIndex = i;
                        }
                        x += 1;
                    }
                    // One save after the loop persists the article-number index and any name and
                    // subtype indices set above.
                    Properties.Settings.Default.Save();
                }
                else
                {
                    MessageBox.Show(sender.ToString() + " unimplemented!");
                }
            }
            catch (Exception ex)
            {
                LOG.Error(string.Format("Exception: {0}\r\nStack: {1}", ex.Message, ex.StackTrace));
            }
        }
        /// <summary>
        /// Shared `CheckedChanged` handler. It persists check-box states and logs exceptions
        /// instead of passing them on.
        /// </summary>
        private void onCheckChanged_event(object sender, EventArgs e)
        {
            try
            {
                if (sender == cbMinMaxAsBaroToleranceWithBaroRef)
                {
                    CheckBox cb = sender as CheckBox;
                    // When the external barometric reference sensor is used, the manual
                    // reference-value field is greyed out, because its value is then not entered
                    // by hand.
                    gui.enable(txtProductionTestBaroRefValue, !(cb.Checked));
                    // Settings are only saved when the value really changes, which avoids a save
                    // when the box is set to the value it already holds.
                    if (Properties.Settings.Default.UseExternalBaroRefSensor != cb.Checked)
                    {
                        Properties.Settings.Default.UseExternalBaroRefSensor = cb.Checked;
                        Properties.Settings.Default.Save();
                    }
                }
                else if (sender == cbProdTestLoggerEnabled[0] ||
                    sender == cbProdTestLoggerEnabled[1] ||
                    sender == cbProdTestLoggerEnabled[2] ||
                    sender == cbProdTestLoggerEnabled[3] ||
                    sender == cbProdTestLoggerEnabled[4] ||
                    sender == cbProdTestLoggerEnabled[5])
                {
                    // Packs the six logger check boxes into one byte: box n sets bit n. For
                    // example, boxes 0 and 2 checked give 0x01 | 0x04 = 0x05. Bits 6 and 7 always
                    // stay clear.
                    byte enabledLoggers = 0x00;
                    if (cbProdTestLoggerEnabled[0].Checked) enabledLoggers |= 0x01;
                    if (cbProdTestLoggerEnabled[1].Checked) enabledLoggers |= 0x02;
                    if (cbProdTestLoggerEnabled[2].Checked) enabledLoggers |= 0x04;
                    if (cbProdTestLoggerEnabled[3].Checked) enabledLoggers |= 0x08;
                    if (cbProdTestLoggerEnabled[4].Checked) enabledLoggers |= 0x10;
                    if (cbProdTestLoggerEnabled[5].Checked) enabledLoggers |= 0x20;
                    Properties.Settings.Default.ProductionTestActiveLoggers = enabledLoggers;
                    Properties.Settings.Default.Save();
                }
                else
                {
                    MessageBox.Show(sender.ToString() + " unimplemented!");
                }
            }
            catch (Exception ex)
            {
                LOG.Error(string.Format("Exception: {0}\r\nStack: {1}", ex.Message, ex.StackTrace));
            }
        }
        /// <summary>
        /// Shared `TextChanged` handler for the production-test limits. Each branch turns both '.'
        /// and ',' into the current culture's decimal separator, parses the text and saves it only
        /// when it parses. Text that does not parse is left alone and not saved.
        /// </summary>
        private void onTextChanged_event(object sender, EventArgs e)
        {
            try
            {
                if (sender == txtProductionTestBaroRefValue)
                {
                    // With a German culture the separator is ',', so typing "1.5" becomes "1,5",
                    // which `double.TryParse` then reads as 1.5 under that culture.
                    char[] seps = System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator.ToCharArray();
                    // Setting `Text` to a different value raises `TextChanged` again. On that
                    // second pass the text already uses the separator, so nothing is replaced and
                    // the value is saved.
                    txtProductionTestBaroRefValue.Text = txtProductionTestBaroRefValue.Text.Replace('.', seps[0]);
                    txtProductionTestBaroRefValue.Text = txtProductionTestBaroRefValue.Text.Replace(',', seps[0]);
                    if (double.TryParse(((TextBox)sender).Text, out double pres))
                    {
                        Properties.Settings.Default.ProductionTestPressureRef = pres;
                        Properties.Settings.Default.Save();
                    }
                }
                else if (sender == txtMinPressure)
                {
                    char[] seps = System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator.ToCharArray();
                    txtMinPressure.Text = txtMinPressure.Text.Replace('.', seps[0]);
                    txtMinPressure.Text = txtMinPressure.Text.Replace(',', seps[0]);
                    if (double.TryParse(((TextBox)sender).Text, out double pres))
                    {
                        // The minimum pressure is kept at or below zero: typing 20 is stored and
                        // shown as -20. Zero and negative values are kept as they are.
                        if (pres > 0)
                        {
                            pres *= -1;
                            txtMinPressure.Text = pres.ToString();
                        }
                        Properties.Settings.Default.ProductionTestMinPressure = pres;
                        Properties.Settings.Default.Save();
                    }
                }
                else if (sender == txtMaxPressure)
                {
                    char[] seps = System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator.ToCharArray();
                    txtMaxPressure.Text = txtMaxPressure.Text.Replace('.', seps[0]);
                    txtMaxPressure.Text = txtMaxPressure.Text.Replace(',', seps[0]);
                    if (double.TryParse(((TextBox)sender).Text, out double pres))
                    {
                        // The maximum pressure is kept at or above zero: typing -20 is stored and
                        // shown as 20.
                        if (pres < 0)
                        {
                            pres *= -1;
                            txtMaxPressure.Text = pres.ToString();
                        }
                        Properties.Settings.Default.ProductionTestMaxPressure = pres;
                        Properties.Settings.Default.Save();
                    }
                }
                else if (sender == txtActualTemperature)
                {
                    char[] seps = System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator.ToCharArray();
                    txtActualTemperature.Text = txtActualTemperature.Text.Replace('.', seps[0]);
                    txtActualTemperature.Text = txtActualTemperature.Text.Replace(',', seps[0]);
                    // The actual temperature is saved as entered, with no sign rule, unlike the
                    // minimum and maximum fields.
                    if (double.TryParse(((TextBox)sender).Text, out double pres))
                    {
                        Properties.Settings.Default.ProductionTestActualTemperature = pres;
                        Properties.Settings.Default.Save();
                    }
                }
                else if (sender == txtMinTemperature)
                {
                    char[] seps = System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator.ToCharArray();
                    txtMinTemperature.Text = txtMinTemperature.Text.Replace('.', seps[0]);
                    txtMinTemperature.Text = txtMinTemperature.Text.Replace(',', seps[0]);
                    if (double.TryParse(((TextBox)sender).Text, out double pres))
                    {
                        // Same sign rule as the minimum pressure: a positive minimum temperature
                        // such as 5 becomes -5.
                        if (pres > 0)
                        {
                            pres *= -1;
                            txtMinTemperature.Text = pres.ToString();
                        }
                        Properties.Settings.Default.ProductionTestMinTemperature = pres;
                        Properties.Settings.Default.Save();
                    }
                }
                else if (sender == txtMaxTemperature)
                {
                    char[] seps = System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator.ToCharArray();
                    txtMaxTemperature.Text = txtMaxTemperature.Text.Replace('.', seps[0]);
                    txtMaxTemperature.Text = txtMaxTemperature.Text.Replace(',', seps[0]);
                    if (double.TryParse(((TextBox)sender).Text, out double pres))
                    {
                        // Same sign rule as the maximum pressure: a negative maximum temperature
                        // such as -5 becomes 5.
                        if (pres < 0)
                        {
                            pres *= -1;
                            txtMaxTemperature.Text = pres.ToString();
                        }
                        Properties.Settings.Default.ProductionTestMaxTemperature = pres;
                        Properties.Settings.Default.Save();
                    }
                }
                else
                {
                    MessageBox.Show(sender.ToString() + " unimplemented!");
                }

            }
            catch (Exception ex)
            {
                LOG.Error(string.Format("Exception: {0}\r\nStack: {1}", ex.Message, ex.StackTrace));
            }

        }
        /// <summary>
        /// Reports one production-test step on screen. `panel` == -1 skips the panel colour and
        /// text and only moves the progress bar.
        /// </summary>
        private void productionTestWriteResultGUI(int panel, ProductionTestNS.ProductionTest.ProductionTestResult succeed, string message, string message_log, int progress_value)
        {
            if (panel != -1)
            {
                // Colour code for results: skipped is dark khaki, success green, waiting orange,
                // fail red. Any other result value leaves the colour unchanged.
                if (succeed == ProductionTestNS.ProductionTest.ProductionTestResult.skipped)
                {
                    ProductionTesten.ChangeColor(panel, Color.DarkKhaki);
                }
                else if (succeed == ProductionTestNS.ProductionTest.ProductionTestResult.success)
                {
                    ProductionTesten.ChangeColor(panel, Color.Green);
                }
                else if (succeed == ProductionTestNS.ProductionTest.ProductionTestResult.waiting)
                {
                    ProductionTesten.ChangeColor(panel, Color.Orange);
                }
                else if (succeed == ProductionTestNS.ProductionTest.ProductionTestResult.fail)
                {
                    ProductionTesten.ChangeColor(panel, Color.Red);
                }


                // if the result text is given, save it into the corresponding panel
                if (!string.IsNullOrEmpty(message))
                {
                    ProductionTesten.SetResult(panel, message);
                }
            }
            // update the progress bar for the tests
            if (progress_value == 1)
            {
                gui.addValue(TestProgressBar, 1);
            }
            else
            {
                gui.setValue(TestProgressBar, progress_value);
            }
        }
        /// <summary>
        /// Progress callback for reading the modem log: shows or hides the bar and maps the current
        /// address onto a range whose maximum is the highest address.
        /// </summary>
        private void ReadLogProgess(int maxAddress, int currentAddress, bool visible)
        {
            gui.setVisible(pbReadLogProgress, visible);
            gui.setMaximum(pbReadLogProgress, maxAddress);
            gui.setValue(pbReadLogProgress, currentAddress);
        }
        /// <summary>
        /// Every entry is stored with a millisecond timestamp, such as "05-03-2024 14:07:09.123 ;
        /// text". The status text box only shows the raw string while the modem is connected.
        /// </summary>
        private void addCommunicationLog(string s)
        {
            commLog.add(DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss.fff") + " ; " + s);
            if (ModemConnectionStatus) gui.setText(txtCommunicationString, s);
            else gui.setText(txtCommunicationString, "Modem not connected");
        }
        /// <summary>
        /// Enables or disables every modem-dependent control, for example while a command is
        /// running or after the connection is lost.
        /// </summary>
        public void enableGui(bool status)
        {
            // The grid views inside the displays are set directly, so that loop must run on the UI
            // thread. Views that are null are skipped. The other controls go through the `gui`
            // helper.
            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)delegate
                {
                    for (int i = 0; i < dspDisplays.Length; i++)
                    {
                        if (dspDisplays[i].SettingsView != null) dspDisplays[i].SettingsView.Enabled = status;
                        if (dspDisplays[i].BaroLogView != null) dspDisplays[i].BaroLogView.Enabled = status;
                        if (dspDisplays[i].AlarmSettingsView != null) dspDisplays[i].AlarmSettingsView.Enabled = status;
                    }
                });
            }
            else
            {
                for (int i = 0; i < dspDisplays.Length; i++)
                {
                    if (dspDisplays[i].SettingsView != null) dspDisplays[i].SettingsView.Enabled = status;
                    if (dspDisplays[i].BaroLogView != null) dspDisplays[i].BaroLogView.Enabled = status;
                    if (dspDisplays[i].AlarmSettingsView != null) dspDisplays[i].AlarmSettingsView.Enabled = status;

                }
            }
            //Tab Information
            gui.enable(btnNewBattery, status);
            gui.enable(btnFieldStrength, status);
            gui.enable(btnReadTime, status);
            gui.enable(btnSetSystemTime, status);
            gui.enable(btnReadStatus, status);
            gui.enable(btnClearStatus, status);
            gui.enable(btModemInterchange, status);
            gui.enable(btnReset, status);
            gui.enable(btnPowerOff, status);
            gui.enable(btnStandby, status);
            // One control per logger channel. The fixed count of six matches the six logger check
            // boxes used for `ProductionTestActiveLoggers`.
            for (int i = 0; i < 6; i++)
            {
                gui.enable(Logger_info[i], status);
            }

            //Tab GPS
            gui.enable(btnGoogleMaps, status);
            gui.enable(txtGpsTimeout, status);
            gui.enable(cbGpsControl, status);
            gui.enable(btnReadGps, status);
            gui.enable(btnWriteGps, status);

            //Tab External
            gui.enable(btnReadExtType, status);
            gui.enable(btnWriteExtType, status);
            gui.enable(cmbExtInterfaceType, status);
            gui.enable(cmbExtInterfaceVoltage, status);

            //Tab Modem
            gui.enable(btnReadSettingsModem, status);
            gui.enable(btnWriteSettingsModem, status);

            gui.enable(btnGotoQR, status);

            //Tab connection
            gui.enable(btnReadSettingsLogger, status);
            gui.enable(btnReadSettingsConnection, status);
            gui.enable(btnWriteSettingsConnection, status);
            gui.enable(btTestSettingsConnection, status);
            gui.enable(btConnectionSettingsDefault, status);

            //Tab Alarm Configuration
            gui.enable(btnReadSettingsAlarmConfig, status);
            gui.enable(btnWriteSettingsAlarmConfig, status);

            //Tab Log messages
            gui.enable(cmbLogBoardSelection, status);
            gui.enable(btnEraseLogMessages, status);
            gui.enable(btnReadLogMessages, status);
            // Puts back the normal caption of the read-log button, which may have been changed
            // while a read was running.
            gui.setText(btnReadLogMessages, "Read log");

            //Tab Baro Data
            gui.enable(btnReadBaroLog, status);

            //Tab Service
            gui.enable(btnDefaultEncryptionKey, status);
            gui.enable(btnFirmwareUpdate, status);
            gui.enable(btnWirelessModemDirectAccessOn, status);
            gui.enable(btnWirelessModemDirectAccessOff, status);
            gui.enable(btnAtInput, status);
            gui.enable(btnAtOutput, status);
            gui.enable(btnCustomGetParam, status);
            gui.enable(btnCustomSetParam, status);

            gui.enable(btnSendDataOutLoggerMessage, status);

            //Tab 7
            gui.enable(btnStartStopLoggerTest, status);
            gui.enable(btnReadRxGain, status);
            gui.enable(btnWriteRxGain, status);

            //Tab 8
            gui.enable(btnStartStopProductionTest, status);

            //Tab Read/write GSM base station
            gui.enable(btnReadConfig1, status);
            gui.enable(btnReadConfig2, status);
            gui.enable(btnReadConfig3, status);

        }
        /// <summary>
        /// Starts a signal-strength and network-registration check only while connected. The saved
        /// registration timeout is passed on. Results come back through
        /// `checkFieldStrengthMessages`.
        /// </summary>
        private void checkFieldStrength()
        {
            if (ModemConnectionStatus)
            {
                at.getSignalStrength(Properties.Settings.Default.ProductionTestNetworkRegisterTimeout);
            }
        }
        /// <summary>
        /// Callback for the signal-strength check. It first forwards the event to the running
        /// production test and to a running connection-test form. Then it updates the signal text
        /// and hides the progress indicator once the check ends or fails.
        /// </summary>
        public void checkFieldStrengthMessages(AT_Control.signalstrength_messages msg, AT_Control.network_registration_messages submessage = AT_Control.network_registration_messages.NONE, string message_string = "")
        {
            if (ptest != null)
            {
                // Registration events pass the sub-status as an integer, signal strength passes
                // the value with a minus sign, and a module failure passes null text. The message
                // kind goes in as a `uint`, and the last argument is always -1.
                if (msg == AT_Control.signalstrength_messages.NETWORK_REGISTRATION)
                    ptest.ProductionTestMessage((int)submessage, (uint)msg, -1);
                else if (msg == AT_Control.signalstrength_messages.SIGNAL_STRENGTH)
                    ptest.ProductionTestMessage("-" + message_string, (uint)msg, -1);
                else if (msg == AT_Control.signalstrength_messages.DONE)
                    ptest.ProductionTestMessage(message_string, (uint)msg, -1);
                else if (msg == AT_Control.signalstrength_messages.MODULE_FAIL)
                    ptest.ProductionTestMessage(null, (uint)msg, -1);
            }

            // The connection-test form only gets events while its `testRun` flag is set, so
            // results from checks started elsewhere do not reach a finished test.
            if (frmTestConnection != null)
            {
                if (frmTestConnection.testRun)
                {
                    if (msg == AT_Control.signalstrength_messages.NETWORK_REGISTRATION)
                        frmTestConnection.ptest.ProductionTestMessage((int)submessage, (uint)msg, -1);
                    else if (msg == AT_Control.signalstrength_messages.SIGNAL_STRENGTH)
                        frmTestConnection.ptest.ProductionTestMessage("-" + message_string, (uint)msg, -1);
                    else if (msg == AT_Control.signalstrength_messages.DONE)
                        frmTestConnection.ptest.ProductionTestMessage(message_string, (uint)msg, -1);
                    else if (msg == AT_Control.signalstrength_messages.MODULE_FAIL)
                        frmTestConnection.ptest.ProductionTestMessage(null, (uint)msg, -1);
                }
            }


            if (msg == AT_Control.signalstrength_messages.MODULE_ON)
            {
                gui.setText(txtSignalStrength, "module on");
            }
            else if (msg == AT_Control.signalstrength_messages.MODULE_FAIL)
            {
                gui.setText(txtSignalStrength, "module FAIL");
                gui.setVisible(pbReadSignal, false);
            }
            else if (msg == AT_Control.signalstrength_messages.NETWORK_REGISTRATION)
            {
                if (submessage == AT_Control.network_registration_messages.SEARCHING)
                {
                    gui.setText(txtSignalStrength, "registering..");
                }
                else if (submessage == AT_Control.network_registration_messages.FAILED)
                {
                    gui.setText(txtSignalStrength, "FAIL");
                    gui.setVisible(pbReadSignal, false);
                }
                else if (submessage == AT_Control.network_registration_messages.REGISTERED_HOME)
                {
                    gui.setText(txtSignalStrength, "registered..");
                }
                else if (submessage == AT_Control.network_registration_messages.REGISTERED_ROAMING)
                {
                    gui.setText(txtSignalStrength, "roaming..");
                }
            }
            else if (msg == AT_Control.signalstrength_messages.SIGNAL_STRENGTH)
            {
                // A signal-strength event can still carry a FAILED sub-status, which is shown like
                // a registration failure.
                if (submessage == AT_Control.network_registration_messages.FAILED)
                {
                    gui.setText(txtSignalStrength, "FAIL");
                    gui.setVisible(pbReadSignal, false);
                }
                else
                {
                    // The value arrives as a positive magnitude. For example, "85" is shown as
                    // "-85dBm".
                    gui.setText(txtSignalStrength, "-" + message_string + "dBm");
                }
            }
            else if (msg == AT_Control.signalstrength_messages.DONE)
            {
                // DONE only hides the progress indicator. The last text shown stays in place.
                gui.setVisible(pbReadSignal, false);
            }


        }
        /// <summary>
        /// Called when an LTE configuration test ends. It asks where to save the collected text,
        /// with "LTE test &lt;testno&gt;.txt" on the desktop as the default.
        /// </summary>
        public void LTE_test_done(string testno, string theConfig)
        {
            try
            {
                SaveFileDialog saveFileDialog1 = new SaveFileDialog();
                saveFileDialog1.FileName = "LTE test " + testno;
                saveFileDialog1.Filter = "Text Files(*txt)|*.txt";
                saveFileDialog1.DefaultExt = "txt";
                saveFileDialog1.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                // The save dialog and message boxes must run on the UI thread, so when called from
                // a worker thread they are sent there with `Invoke`.
                if (this.InvokeRequired)
                {
                    this.Invoke((MethodInvoker)delegate
                    {
                        if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                        {
                            string filename = saveFileDialog1.FileName;
                            System.IO.File.WriteAllText(filename, theConfig);
                            MessageBox.Show("Textfile saved, please send this file to support@vendor.example", "Textfile saved", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }
                    });
                }
                else
                {
                    if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                    {
                        string filename = saveFileDialog1.FileName;
                        System.IO.File.WriteAllText(filename, theConfig);
                        MessageBox.Show("Textfile saved, please send this file to support@vendor.example", "Textfile saved", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                }
            }
            catch (Exception e)
            {
                // Failures here are written to the console and shown to the user.
                Console.WriteLine(string.Format("Exception: {0}\r\nStack: {1}", e.Message, e.StackTrace));
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Runs whether the user saved, cancelled or an exception occurred, so the LTE
                // progress bar is always hidden and all three read-config buttons come back.
                gui.setVisible(pbTestLTE, false);
                gui.enable(btnReadConfig1, true);
                gui.enable(btnReadConfig2, true);
                gui.enable(btnReadConfig3, true);
            }
        }
        /// <summary>
        /// Loads the modem log file chosen in `cmbLogfile` into display slot 4 and filters the rows
        /// by index. It runs on the task started by the selection handler.
        /// </summary>
        private void getLogFile()
        {
            string fileSelected = gui.getText(cmbLogfile);
            // If a filter field does not parse, its bound is 0. With both fields empty or invalid,
            // no row can satisfy `Index > 0 && Index < 0`, so the grid stays empty.
            int.TryParse(gui.getText(txtFilterMin), out int filterMin);
            int.TryParse(gui.getText(txtFilterMax), out int filterMax);
            if (!string.IsNullOrEmpty(fileSelected))
            {
                // open the file with the modemstatus class
                List<LogMessagesTableRow> rows =
                    new ModemStatusLog(this, "").getModemLog(fileSelected).ToList();

                // The display's controls can only be changed on their own thread, so the update is
                // marshalled there when this runs on the background task.
                if (dspDisplays[4].InvokeRequired)
                {
                    dspDisplays[4].Invoke((MethodInvoker)delegate
                    {
                        // Clear old displayed data
                        dspDisplays[4].LogMessagesTable.Clear();
                        refreshDisplay(4);
                        // add the new readed data
                        foreach (LogMessagesTableRow row in rows) dspDisplays[4].LogMessagesTable.Add(row);
                        // Both bounds are exclusive: with min 10 and max 20, rows with index 11 to
                        // 19 are shown. The full list stays in `LogMessagesTable`, and only the
                        // filtered copy is bound to the grid.
                        dspDisplays[4].SettingsView.DataSource = dspDisplays[4].LogMessagesTable.Where(x => x.Index > filterMin && x.Index < filterMax)
                            .ToList();
                        dspDisplays[4].SettingsView.Enabled = true;
                    });
                }
                else
                {
                    // Clear old displayed data
                    dspDisplays[4].LogMessagesTable.Clear();
                    refreshDisplay(4);
                    // add the new readed data
                    foreach (LogMessagesTableRow row in rows) dspDisplays[4].LogMessagesTable.Add(row);
                    dspDisplays[4].SettingsView.DataSource = dspDisplays[4].LogMessagesTable.Where(x => x.Index > filterMin && x.Index < filterMax).ToList();
                    dspDisplays[4].SettingsView.Enabled = true;
                }
                // A final refresh after the new data is bound, in addition to the one right after
                // clearing.
                refreshDisplay(4);
            }
        }
        /// <summary>
        /// Replaces the barometric log table in display slot 5 with the given rows and rebinds the
        /// view, on the UI thread.
        /// </summary>
        public void fillBaroLog(BaroLogTableRow[] tempBaroLogTableRow)
        {
            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)delegate
                {
                    // Clear old displayed data
                    dspDisplays[5].ClearBaroLogTable();
                    //Add rows
                    foreach (BaroLogTableRow row in tempBaroLogTableRow)
                    {
                        // Rows go through `AddBaroLogTableRow` instead of the table directly, and
                        // the table is only bound after all rows are added.
                        dspDisplays[5].AddBaroLogTableRow(row);
                    }
                    //Data source
                    dspDisplays[5].BaroLogView.DataSource = dspDisplays[5].BaroLogTable;

                });
            }
            else
            {
                // Clear old displayed data
                dspDisplays[5].ClearBaroLogTable();
                //Add rows
                foreach (BaroLogTableRow row in tempBaroLogTableRow) dspDisplays[5].AddBaroLogTableRow(row);
                //Data source
                dspDisplays[5].BaroLogView.DataSource = dspDisplays[5].BaroLogTable;

            }
        }
        #endregion

        #region sticker print
        /// <summary>
        /// Callback from the sticker preview generator. It invalidates the preview panel, which
        /// runs `StickerPreview_Paint`.
        /// </summary>
        private void onPreview(Bitmap preview)
        {
            pnPrintPreview.Invalidate();
            GC.Collect();
        }
        /// <summary>
        /// Draws the current sticker preview with the four sticker-type check boxes as filters. The
        /// panel is cleared to white first, so an unfinished preview shows as a blank panel.
        /// </summary>
        private void StickerPreview_Paint(object sender, PaintEventArgs e)
        {
            if (print != null)
            {
                e.Graphics.Clear(Color.White);
                GC.Collect();
                // Paint draws nothing more until the preview generator reports done.
                if (!print.done())
                    return;
                // The image is drawn 5 pixels from the top and left of the panel.
                e.Graphics.DrawImage(print.getPreview(cbBoxSticker.Checked, cbPcbSticker.Checked, cbProductSticker.Checked, cbPulseSticker.Checked), new PointF(5, 5));
            }
        }
        /// <summary>
        /// Checks the article and printer choices, then prints the selected sticker types for one
        /// serial number. The checks are exclusive `else if`s, so only the first failing one
        /// applies.
        /// </summary>
        public void printSticker(string _serialNumber, string _artNumber, string _artName, string _printerName, bool _boxSticker = true, bool _pcbSticker = true, bool _productSticker = true, bool _pulseSticker = true)
        {
            string errmsg = "";
            bool _print = true;
            // The placeholder strings are the combo boxes' "nothing chosen" entries. A missing
            // article number or name only asks for confirmation, while a missing printer cancels
            // printing without asking.
            if (_artNumber.Equals("please make your choice"))
            {
                errmsg = "Please select an Art. Number";
            }
            else if (_artName.Equals("please make your choice"))
            {
                errmsg = "Please select an Art. Name";
            }
            else if (_printerName.Equals("Please select a printer"))
            {
                MessageBox.Show("Printing skipped\r\nNo printer selected!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (!errmsg.Equals(""))
            {
                errmsg += "\r\nYou realy want to print?";
                if (MessageBox.Show(errmsg, "Selection error", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                {
                    _print = false;
                }
            }
            if (_print)
            {
                // Any existing preview generator is disposed and cleared before printing, so the
                // preview panel does not keep using the old object.
                if (print != null) { print.Dispose(); print = null; }

                // The modem type from `_modemInfo` is passed along with the article data to build
                // the stickers.
                stickerPrinter printer = new stickerPrinter(_serialNumber, _artNumber, _artName, _modemInfo.Type);

                printer.print(_printerName, _boxSticker, _pcbSticker, _productSticker, _pulseSticker);
            }
        }
        #endregion

        #region interface functions
        /*-->Detect extension board -> interface or not*/
        /**
    * Check if the extension board is present
    * A BRC extension board has specific EEPROM and the board can be detected by reading the EEPROM.
    * If a regular interface board or input board is used then the EEPROM is not present.
    */
        private void checkExtensionBoardPresent()
        {
            // Queues request 0xB000 and polls `ExtensionBoardCheckDone` every 100 ms, blocking the
            // calling thread. After 31 polls (about 3.1 s) without the flag set, it gives up and
            // records that no extension board is present.
            int timeout_result = 0;
            ExtensionBoardCheckDone = false;
            AddMessageToQueue(0xB000);
            // The wait ends as soon as something else sets `ExtensionBoardCheckDone` to true. If
            // the modem is not connected, `AddMessageToQueue` drops the request, so this always
            // ends by timeout.
            while (!ExtensionBoardCheckDone)
            {
                Thread.Sleep(100);
                timeout_result++;
                if (timeout_result > 30)
                {
                    ExtensionBoardCheckDone = true;
                    _modemInfo.ExtensionBoardPresent = false;
                }
            }
        }
        #endregion

        #region communication functions
        /// <summary>
        /// Fills a port combo box with "none" at index 0 followed by the system's serial ports, and
        /// reselects the port saved for that box.
        /// </summary>
        private void getComPorts(ComboBox cbPort)
        {
            string[] ports = SerialPort.GetPortNames();
            string selectedPort = "";
            // `i` starts at 1 because "none" takes index 0. With saved port COM3 and ports [COM1,
            // COM3], COM3 is at index 2 and gets selected.
            int i = 1;
            if (cbPort == cbBaroRefComPorts)
            {
                selectedPort = Properties.Settings.Default.BaroRefComPort;
            }
            else if (cbPort == cbPowersupplyCom)
            {
                selectedPort = Properties.Settings.Default.PowersupplyComPort;
            }
            cbPort.Items.Clear();
            cbPort.Items.Add("none");
            foreach (var port in ports)
            {
                cbPort.Items.Add(port);
                if (port == selectedPort) cbPort.SelectedIndex = i;
                i++;
            }
            // If the saved port is gone or not set, "none" is selected, so the box never has an
            // empty selection.
            if (cbPort.SelectedIndex == -1 && cbPort.Items.Count > 0) cbPort.SelectedIndex = 0;
        }
        /// <summary>
        /// Builds a logger command frame with or without payload and queues it for the given logger
        /// port.
        /// </summary>
        public void LoggerRequest(int port, Ralrarex.GetCommands cmd, byte[] data = null)
        {
            byte[] usrFrame = new byte[0];

            if (data == null)
                usrFrame = new Ralrarex().command(cmd);
            else
                usrFrame = new Ralrarex().command(cmd, data);


            AddLoggerMessageToQueue(port, usrFrame);

        }
        /// <summary>
        /// Queues a frame that is already built. Arrays with fewer than three bytes, or null, are
        /// dropped without any log entry.
        /// </summary>
        public void LoggerRequest(int port, byte[] cmdAndData)
        {
            if ((cmdAndData != null) && (cmdAndData.Length > 2))
            {
                AddLoggerMessageToQueue(port, cmdAndData);
            }
        }
        /// <summary>
        /// Handles a text request of the form "port,symbol,optionalData". Only the port and symbol
        /// are used.
        /// </summary>
        public void LoggerRequest(string getCommand)
        {
            //input getCommand: "port,symbol,optionalData"
            //symbols:
            //F = SerialInstrument
            //L = Location
            //S = SampleRate
            //any other symbol = Status
            if (getCommand != "" && getCommand != null)
            {
                string[] getCommandString = getCommand.Split(',');

                // Exactly four comma-separated fields are required. For example, "2,L,," splits
                // into ["2","L","",""] and requests Location from port 2. Input with any other
                // field count is ignored.
                if (getCommandString.Length == 4)
                {
                    Ralrarex.GetCommands cmd;

                    if (getCommandString[1].Equals("F"))
                        cmd = Ralrarex.GetCommands.SerialInstrument;
                    else if (getCommandString[1].Equals("L"))
                        cmd = Ralrarex.GetCommands.Location;
                    else if (getCommandString[1].Equals("S"))
                        cmd = Ralrarex.GetCommands.SampleRate;
                    else
                        cmd = Ralrarex.GetCommands.Status;

                    // `int.Parse` throws on a non-numeric port field, and this method does not
                    // catch it.
                    LoggerRequest(int.Parse(getCommandString[0]), cmd);
                }
            }


        }
        /**
     * Clears the list of to be send messages
     */
        private void ClearMessageQueue()
        {
            // Cancels the transmit worker and waits up to 15 × 100 ms (about 1.5 s), pumping UI
            // messages so the worker's completion can be processed and `IsBusy` can clear.
            int timeout = 0;
            addCommunicationLog("ClearMessageQueue() -> Cancel");
            if (bgWorkerTransmit.IsBusy)
            {
                // Cancel the async tasks                
                bgWorkerTransmit.CancelAsync();
                // Wait for closure of dispatcher thread
                do
                {
                    Application.DoEvents();
                    Thread.Sleep(100);
                    timeout++;
                }
                while (bgWorkerTransmit.IsBusy && timeout < 15);
                if (bgWorkerTransmit.IsBusy)
                {
                    // can't stop the background worker: dispose it and create a new one
                    bgWorkerTransmit.Dispose();
                    // The new worker must be wired to the same handler and allow cancellation, so
                    // later calls to this method can stop it again.
                    bgWorkerTransmit = new BackgroundWorker();
                    bgWorkerTransmit.DoWork +=
                    new DoWorkEventHandler(bgWorker_TransmitQueue);
                    bgWorkerTransmit.WorkerSupportsCancellation = true;
                }
                addCommunicationLog("ClearMessageQueue() -> Cancelled");
            }
            // Sequence-number history is cleared together with the queue, so later messages are
            // not checked against numbers from cancelled exchanges.
            EMP_ApplicationLayer.EMP_SecureLayer.EMP_TransportLayer.ClearSeqNrHistory();
            // Clear the queue
            TxMessageQueue.Clear();
            // Unmark the queue (needed for counting the remaining time in the load bar)
            IsTxMessageQueueSending = false;
            // Both flags go back to their idle state, so the next queued message starts a new send
            // cycle and a new remaining-time count.
            TxMessageQueueStarted = false;
            // restart the transmit worker
            addCommunicationLog("ClearMessageQueue() -> Start");
            // At this point the worker is either stopped or newly created, so `RunWorkerAsync` can
            // start it without an "already busy" error.
            bgWorkerTransmit.RunWorkerAsync();
            addCommunicationLog("ClearMessageQueue() -> Started");
        }
        /**
     * Adds a new message to the FiFo of messages that need to be sent
     * Parameter: paramID = EMP_ApplicationLayer.EMP_Messages.ModemParam
     */
        public void AddMessageToQueue(uint paramID)
        {
            // Requests are only queued while connected. Otherwise they are dropped and only a log
            // entry is written.
            if (ModemConnectionStatus)
            {
                // Filter all Prime/GDTS alarm messages
                if (!((_modemInfo.Type == ModemTypes.GDTS || _modemInfo.Type == ModemTypes.Prime) && (paramID >= 290 && paramID <= 294)))
                {
                    // A message with null data is a request for the parameter without payload.
                    ModemMessage message = new ModemMessage(paramID, null);
                    TxMessageQueue.Add(message);
                }
            }
            else
            {
                addCommunicationLog("Modem not connected");
            }
        }
        /**
     * Adds a new message to the FiFo of messages that need to be sent
     * Parameter: paramID = EMP_ApplicationLayer.EMP_Messages.ModemParam
     * data: data that needs to be sent
     */
        public void AddMessageToQueue(uint paramID, byte[] data)
        {
            if (ModemConnectionStatus)
            {
                // Unlike the overload without data, this one does not filter parameter IDs by
                // modem type.
                ModemMessage message = new ModemMessage(paramID, data);
                TxMessageQueue.Add(message);
            }
            else
            {
                addCommunicationLog("Modem not connected");
            }
        }
        /**
     * Adds a new message to the FiFo of messages that need to be sent
     * Parameter: port: port number of the logger
     * data: CMD messagesize, CMD, data
     */
        public void AddLoggerMessageToQueue(int port, byte[] data)
        {
            if (ModemConnectionStatus)
            {
                // Port limits depend on the modem type: GDTS accepts ports up to 1 and Prime up to
                // 15. For example, port 2 on a GDTS is dropped without any log entry. Other types
                // have no port limit here.
                if (((_modemInfo.Type == ModemTypes.GDTS) && (port > 1)) || ((_modemInfo.Type == ModemTypes.Prime) && (port > 15)))
                {
                    // port not available on this modem type
                }
                else
                {
                    // This constructor takes the frame and the port, which creates a logger
                    // message instead of a parameter message.
                    ModemMessage message = new ModemMessage(data, port);
                    TxMessageQueue.Add(message);
                }
            }
            else
            {
                addCommunicationLog("Modem not connected");
            }
        }
        #endregion
    }
}
