/*
 * Handles clicks and a few other events from many controls of the main form in one method that
 * compares sender against known controls, in order, and runs the first matching action. Most modem
 * actions do not transmit anything themselves: reads queue an address with AddMessageToQueue,
 * writes queue an address plus a payload that is mostly big-endian, logger commands go through
 * AddLoggerMessageToQueue, and whole displays go out row by row through BaseForm_SendSettings. The
 * file actions copy the editable rows of dspDisplays 0 to 4 to and from an XML table keyed by the
 * Parameters enum name. Slower work runs on tasks or in modal dialogs, and some actions call the
 * server API before or after changing the modem. An exception from any action is written to the
 * error log by the catch at the end, so the form keeps running.
 */
using System;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using ServiceTool.Ralrarex_Communication;
using ServiceTool.ModemLog;
using ServiceTool.Properties;
using ServiceTool.Support;
using ServiceTool.UrlGenerator;
using ServiceTool.stickerPrint;

namespace ServiceTool
{
    public partial class BaseForm : Form
    {
        #region EventHandlers Push Buttons/Tabs

        #region onClick_event
        /// <summary>
        /// Event handler for the onclick 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void onClick_event(object sender, EventArgs e)
        {
            // The whole dispatch is inside this try, so a bad Tag, an unparsable number or a
            // failing dialog skips the rest of that action and ends in the catch-all log instead
            // of reaching the message loop.
            try
            {
                // Senders are compared by reference in the order written; the first match wins,
                // and a sender that matches nothing falls through to the final message box.
                if (sender == this.txtComStatus)                                            //selecting serial port connection
                {
                    //serial port gui opened because clicked on port status
                    if (!frmSerial.IsDisposed)
                    {
                        // The port dialog opens only while the current frmSerial instance is not
                        // disposed. The connection thread is stopped and the GUI disabled first,
                        // so no traffic runs while the port may change; nothing in this action
                        // enables the GUI again.
                        StopConnectionThread();
                        enableGui(false);
                        // A new dialog replaces the field each time, and ShowDialog blocks this
                        // handler until the user closes it.
                        frmSerial = new frmSerialPort(this);
                        frmSerial.ShowDialog();
                    }                    
                }
                else if (sender == this.txtUserName)
                {
                    //login event because clicked on user name
                    frmBRIDAVAN_login log_in_event = new frmBRIDAVAN_login();
                    // The modal login dialog's result is not read here.
                    log_in_event.ShowDialog();                    
                }
                else if (sender == this.btnReadSettingsModem || sender == this.btnReadSettingsConnection)
                {
                    // The read runs on a thread-pool task so the UI thread stays free. sender is
                    // passed through, so BaseForm_readSettings gets whichever of the two read
                    // buttons was clicked.
                    var request_settings_task = new Task(() => BaseForm_readSettings(sender));
                    request_settings_task.Start();
                }
                else if (sender == this.btnWriteSettingsModem || sender == this.btnWriteSettingsConnection)
                {
                    // The button's Tag holds the index into dspDisplays whose rows it writes; a
                    // missing or non-numeric Tag throws in int.Parse and ends in the log.
                    Button btn = sender as Button;
                    int displ = int.Parse(btn.Tag.ToString());
                    // Send all settings
                    for (int jj = 0; jj < dspDisplays[displ].SettingsTable.Count; jj++)
                    {
                        // Only editable rows are sent, one BaseForm_SendSettings call per
                        // Parameters ID, in table order; read-only rows are never written.
                        if (dspDisplays[displ].SettingsTable[jj].ReadOnly == false)
                        {
                            Parameters pId = dspDisplays[displ].SettingsTable[jj].ID;
                            BaseForm_SendSettings(dspDisplays[displ], pId);
                        }
                    }
                }
                else if (sender == this.btnFileExit)                                // EXIT APPLICATION
                {
                    // Application.Exit closes every open form and ends the message loop once this
                    // handler returns.
                    Application.Exit();
                }
                // ********************************************* FILE BUTTONS ****************************************
                else if (sender == this.btnFileSettingsSave)                            // SAVE SETTINGS
                {
                    // Save dashboard to xml
                    DataTable Settings = new DataTable("Settings");
                    // These column names must match the ones the load action reads back, the
                    // "Setting = '...'" filter and the "Value" indexer.
                    Settings.Columns.Add("Setting");
                    Settings.Columns.Add("Value");
                    // Only dspDisplays 0 to 4 are visited; higher indexes such as 5 (baro log) and
                    // 7 (custom message panel) are never saved.
                    for (int dspCnt = 0; dspCnt < 5; dspCnt++)
                    {
                        // A display with no SettingsTable is skipped instead of failing the save.
                        if (dspDisplays[dspCnt].SettingsTable != null)
                        {
                            for (int cnt = 0; cnt < dspDisplays[dspCnt].SettingsTable.Count; cnt++)
                            {
                                if (dspDisplays[dspCnt].SettingsTable[cnt].ReadOnly == false)
                                {
                                    // Rows are keyed by the enum name, not by position, so loading
                                    // matches each setting by name whatever order the file's rows
                                    // are in.
                                    string settingKey = Enum.GetName(typeof(Parameters), dspDisplays[dspCnt].SettingsTable[cnt].ID);
                                    string settingValue = dspDisplays[dspCnt].SettingsTable[cnt].Value;
                                    Settings.Rows.Add(settingKey, settingValue);
                                }
                            }
                        }
                    }
                    // Read-only rows never reach the file, so loading it can never overwrite them.
                    xmlFile.SaveFile(Settings);
                }
                else if (sender == this.btnFileSettingsLoad)                        // LOAD SETTINGS
                {
                    // Load xml to dashboard
                    DataTable Settings;
                    // OpenFile hands back the table through the out parameter; when it is null,
                    // checked next, no display changes and none is refreshed.
                    xmlFile.OpenFile(out Settings);
                    if (Settings != null)
                    {
                        // The same five displays are walked as in the save action, so only
                        // editable rows of dspDisplays 0 to 4 can receive values.
                        for (int dspCnt = 0; dspCnt < 5; dspCnt++)
                        {
                            if (dspDisplays[dspCnt].SettingsTable != null)
                            {
                                for (int cnt = 0; cnt < dspDisplays[dspCnt].SettingsTable.Count; cnt++)
                                {
                                    if (dspDisplays[dspCnt].SettingsTable[cnt].ReadOnly == false)
                                    {
                                        string settingKey = Enum.GetName(typeof(Parameters), dspDisplays[dspCnt].SettingsTable[cnt].ID);
                                        // FirstOrDefault takes the first row if the file holds the
                                        // same key twice and gives null if the key is absent; an
                                        // absent key leaves that setting as it was.
                                        DataRow settingRow = Settings.Select("Setting = '" + settingKey + "'").FirstOrDefault();
                                        if (settingRow != null)
                                        {
                                            // The per-row try logs a value that fails to read or
                                            // assign and carries on with the next row, so one bad
                                            // entry does not stop the rest of the load.
                                            try
                                            {
                                                string value = settingRow["Value"].ToString();
                                                // Values are assigned as stored strings; no type
                                                // conversion happens in this handler.
                                                dspDisplays[dspCnt].SettingsTable[cnt].Value = value;
                                            }
                                            catch (Exception ex)
                                            { LOG.Error(string.Format("Exception: {0}\r\nStack: {1}", ex.Message, ex.StackTrace)); }
                                        }
                                    }
                                }
                            }
                            // refreshDisplay runs for every index 0 to 4, also when that display
                            // has no SettingsTable.
                            refreshDisplay(dspCnt);
                        }
                    }
                }
                else if (sender == this.btnFileSettingsClear)                       // CLEAR SETTINGS
                {
                    // ClearDashboard runs first; then the backing values of dspDisplays 0 to 4 are
                    // reset, the logger fields emptied and the remembered file names dropped.
                    ClearDashboard();
                    // Clear local variables
                    for (int dspCnt = 0; dspCnt < 5; dspCnt++)
                    {
                        if (dspDisplays[dspCnt].SettingsTable != null)
                        {
                            for (int cnt = 0; cnt < dspDisplays[dspCnt].SettingsTable.Count; cnt++)
                            {
                                // String and the three numeric cell types all get the empty
                                // string, not "0"; Boolean gets "true"; Enum gets Values[0], so
                                // its list needs at least one entry. Any other cell type keeps its
                                // value.
                                if (dspDisplays[dspCnt].SettingsTable[cnt].CellType == ColumnTypes.String)
                                    dspDisplays[dspCnt].SettingsTable[cnt].Value = "";
                                else if (dspDisplays[dspCnt].SettingsTable[cnt].CellType == ColumnTypes.Integer)
                                    dspDisplays[dspCnt].SettingsTable[cnt].Value = "";
                                else if (dspDisplays[dspCnt].SettingsTable[cnt].CellType == ColumnTypes.UInteger)
                                    dspDisplays[dspCnt].SettingsTable[cnt].Value = "";
                                else if (dspDisplays[dspCnt].SettingsTable[cnt].CellType == ColumnTypes.Float)
                                    dspDisplays[dspCnt].SettingsTable[cnt].Value = "";
                                else if (dspDisplays[dspCnt].SettingsTable[cnt].CellType == ColumnTypes.Boolean)
                                    dspDisplays[dspCnt].SettingsTable[cnt].Value = "true";
                                else if (dspDisplays[dspCnt].SettingsTable[cnt].CellType == ColumnTypes.Enum)
                                    dspDisplays[dspCnt].SettingsTable[cnt].Value = dspDisplays[dspCnt].SettingsTable[cnt].Values[0];
                                // The Setting cell is painted white for every row, including types
                                // the chain above leaves alone.
                                dspDisplays[dspCnt].SettingsView["Setting", cnt].Style.BackColor = Color.White;
                            }
                        }
                        // Each display is refreshed after its rows are reset, and also when its
                        // SettingsTable is null.
                        refreshDisplay(dspCnt);
                    }
                    // clear logger info
                    for(int i=0;i<6;i++)
                    {
                        gui.setText(txtLoggerSerial[i], "");
                        gui.setText(txtLoggerLocation[i], "");
                        gui.setText(txtLoggerStatus[i], "");
                        gui.setText(txtLoggerSampleRate[i], "");
                        gui.setText(txtLoggerBattery[i], "");
                    }
                    // The stored file names are cleared last, after the dashboard and logger
                    // fields.
                    xmlFile.ClearFileNames();
                }
                else if (sender == this.btnFileSettingsRead)                // READ ALL SETTINGS FROM DEVICE
                {
                    // requestAllSettings starts before the progress bar is set up. The bar is
                    // shown with range 0 to 26 and the GUI is disabled; this action never advances
                    // the bar or enables the GUI again.
                    Task t = new Task(() => requestAllSettings());
                    t.Start();
                    gui.setVisible(ProgressBar, true);
                    enableGui(false);
                    gui.setMinimum(ProgressBar, 0);
                    gui.setMaximum(ProgressBar, 26);
                    gui.setValue(ProgressBar, 0);
                }
                // ********************************************* HELP BUTTONS ****************************************
                else if (sender == this.communicationLogToolStripMenuItem)          // COMMUNICATION LOG
                {
                    // The log text is read once when the dialog opens, so entries logged while it
                    // is shown do not appear in it.
                    new frmLogFile(commLog.getText()).ShowDialog();
                }
                else if (sender == this.errorLogToolStripMenuItem)                  // ERROR LOG
                {
                    // The error log text is likewise read once and passed in as a string.
                    new frmLogFile(LOG.getText()).ShowDialog();
                }
                else if (sender == this.aboutToolStripMenuItem)                     // ABOUT & TECH.SPECS
                {
                    new AboutBox().ShowDialog(); 
                }
                else if (sender == this.helpToolStripMenuItem)                      // HELP & MANUAL
                {

                    // The manual is embedded as a byte resource, written to a fixed path under the
                    // local application data folder, then opened with the shell's default handler
                    // for .pdf.
                    byte[] filearray = Resources.Usermanual_BRIDAVAN_Service_Tool;
                    MemoryStream msstreem = new MemoryStream(filearray);
                    // The folder part of the path must already exist; otherwise the FileStream
                    // constructor throws and the catch at the end logs it, so no manual opens.
                    FileStream outputfile = new FileStream(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"/Quametec_Soil_and_Water/Usermanual_BRIDAVAN_ServiceTool.pdf", FileMode.OpenOrCreate);
                    msstreem.WriteTo(outputfile);
                    outputfile.Close();
                    msstreem.Close();
                    // Process.Start opens the path that was just written, so it only runs after
                    // the stream has been closed.
                    System.Diagnostics.Process.Start(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"/Quametec_Soil_and_Water/Usermanual_BRIDAVAN_ServiceTool.pdf"); 
                }
                else if (sender == this.btnFieldStrength)           // FIELDSTRENGTH
                {
                    // The signal progress bar is shown before the task starts; this action never
                    // hides it.
                    gui.setVisible(pbReadSignal, true);
                    Task t = new Task(() => checkFieldStrength());
                    t.Start();
                }
                else if (sender == this.btnNewBattery)          // NEW BATTERY FORM
                {
                    // The battery dialog receives this form and the connected modem's type, and
                    // blocks until closed.
                    new ServiceTool.FORMS.frmNewBattery(this, _modemInfo.Type).ShowDialog();
                }
                else if (sender == this.btnReadTime)
                {
                    // Address 0x10 with no payload, as the other read buttons here use; the next
                    // action queues the same address with four data bytes.
                    AddMessageToQueue(0x10);
                }
                else if (sender == this.btnSetSystemTime)
                {
                    byte[] data = new byte[4];
                    // Whole seconds since the Unix epoch, truncated to uint and reversed to high
                    // byte first on a little-endian host. Example: 1,700,000,000 s is 0x6553F100
                    // and goes out as 65 53 F1 00.
                    TimeSpan span = System.DateTime.UtcNow.Subtract(new System.DateTime(1970, 1, 1, 0, 0, 0));
                    uint d = (uint)span.TotalSeconds;
                    data = BitConverter.GetBytes(d).Reverse().ToArray();
                    AddMessageToQueue(0x10, data);
                }
                else if (sender == this.btnReadStatus)   //read modem status
                {
                    // Read request for the comm status address; the reply is not awaited here.
                    AddMessageToQueue((uint)Settings.NavAddr.CommStatus);
                }
                else if (sender == this.btnClearStatus)
                {
                    // The clear action writes four bytes of 0xFF to the same address the read
                    // action reads.
                    byte[] data = new byte[4];
                    for (uint ii = 0; ii < data.Length; ii++)
                        data[ii] = 0xFF;
                    AddMessageToQueue((uint)Settings.NavAddr.CommStatus, data);
                }
                else if (sender == this.btModemInterchange)
                {
                    // A non-empty token counts as a successful login; an empty one shows the
                    // authentication error at the end of this action and nothing else happens.
                    BRIDAVANServer.BRIDAVANServerAPI s = new BRIDAVANServer.BRIDAVANServerAPI();
                    string token = s.GetToken(Properties.Settings.Default.GDTserverLogin, Properties.Settings.Default.GDTserverPwd);
                    if (token.Length > 0)
                    {
                        // InputBox returns an empty string on Cancel, which ends the action
                        // without a message.
                        string defectSerial = Microsoft.VisualBasic.Interaction.InputBox("Serial number defect modem:", "Serial number");
                        if (!string.IsNullOrEmpty(defectSerial))
                        {
                            // The interchange progress box stays visible until the POST result is
                            // handled, and is hidden again on the server-address Cancel path.
                            pbInterchange.Visible = true;
                            // An empty stored address gets the default in memory only; it is saved
                            // only when the user edits it in the dialog below.
                            if (string.IsNullOrEmpty(Properties.Settings.Default.SimConfig_GDTserverAddress))
                                Properties.Settings.Default.SimConfig_GDTserverAddress = "https://server-b.cloud.example/api/v3/modems";
                            if (MessageBox.Show("Server address OK?" + Environment.NewLine + Properties.Settings.Default.SimConfig_GDTserverAddress, "Check address", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                            {
                                // On Cancel the input is empty, the progress box is hidden and the
                                // handler returns, so nothing is posted.
                                string serverAddress = Microsoft.VisualBasic.Interaction.InputBox("BRIDAVAN server address", "", "https://server-b.cloud.example/api/v3/modems");
                                if (string.IsNullOrEmpty(serverAddress))
                                {
                                    pbInterchange.Visible = false;
                                    return;
                                }
                                Properties.Settings.Default.SimConfig_GDTserverAddress = serverAddress;
                                Properties.Settings.Default.Save();
                            }
                            // The request path is the server address, the defect serial,
                            // "reclassify" and the connected modem's serial with spaces removed;
                            // for defect "A1" and modem "12 345" it ends in /A1/reclassify/12345.
                            // The form-parameter array is empty.
                            bool result = s.POST(Properties.Settings.Default.SimConfig_GDTserverAddress + "/" + defectSerial + "/reclassify/" + _modemInfo.SerialNumber.Replace(" ", ""), new string[,] { }, token);
                            if (result)
                            {
                                // The defect serial is written as a fixed 16-byte field: trailing
                                // NULs and spaces are trimmed, each char is cut to its low byte,
                                // longer serials are cut at 16 and shorter ones padded with 0x20.
                                // Example: "AB12" gives 41 42 31 32 and twelve 20 bytes.
                                int x = 0;
                                byte[] data = new byte[16];
                                //Fill in serial number
                                char[] charValues = defectSerial.TrimEnd('\0', ' ').ToCharArray();
                                for (x = 0; (x < charValues.Length && x < data.Length); x++)
                                    data[x] = (byte)charValues[x];
                                //Pad remaining space with spaces
                                for (; x < data.Length; x++)
                                    data[x] = 0x20;
                                //Add message to queue to write the new BO tag
                                AddMessageToQueue((uint)Settings.NavAddr.BRIDAVAN, data);
                                // A zero 4-byte value is written to the Config address straight
                                // after the serial, then the encryption key of the last display is
                                // sent.
                                AddMessageToQueue((uint)Settings.NavAddr.Config, new byte[4]);
                                //Reset the encryption key
                                BaseForm_SendSettings(dspDisplays[dspDisplays.Length - 1], Parameters.EncryptionKey);
                                // requestAllSettings runs synchronously on the UI thread here,
                                // unlike the read-all button, so the success box only appears
                                // after it returns; every modem write above is already queued by
                                // then.
                                requestAllSettings();
                                MessageBox.Show("Reclassify successfull", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                            else
                            {
                                // On a failed POST nothing is queued, so the modem keeps its
                                // serial and settings.
                                MessageBox.Show("Failed to  post Backoffice. Modem is not reclassified!", "Post failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            // The progress box is hidden after both the success and the failure
                            // message.
                            pbInterchange.Visible = false;
                        }
                    }
                    else
                    {
                        // The token check failed, so no serial is asked for and nothing is posted
                        // or queued.
                        MessageBox.Show("Authentification failed\rCheck your internet connection and/or credentials", "Authentification failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }

                }                                               // MODEM INTERCHANGE
                else if (sender == this.btnReset)                   // RESET MODEM
                {
                    // Each power action needs OK; Cancel leaves the connection untouched.
                    DialogResult result = MessageBox.Show("Are you sure to Reset the modem?", "Reset", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                    if (result == DialogResult.OK)
                    {
                        // The sign-out is sent and the status is set to not connected at once,
                        // without waiting for any reply from the modem.
                        sendSignOut(SignOutTypes.Reset);
                        SetModemConnectionStatus("Modem not connected", false);

                    }
                }
                else if (sender == this.btnPowerOff)                // POWER OFF MODEM
                {
                    // Power off follows the same pattern: confirm, send the sign-out type, mark as
                    // not connected.
                    DialogResult result = MessageBox.Show("Are you sure to Power Off the modem?", "Power Off", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                    if (result == DialogResult.OK)
                    {
                        // As with reset, the status changes right after the sign-out call returns.
                        sendSignOut(SignOutTypes.PowerOff);
                        SetModemConnectionStatus("Modem not connected", false);
                    }
                }
                else if (sender == this.btnStandby)                 // STANDBY MODEM
                {
                    // Standby is the third sign-out type; it also marks the modem as not connected
                    // on OK.
                    DialogResult result = MessageBox.Show("Are you sure to disconnect the modem from the Service Tool and connect to the BackOffice?", "DISCONNECT", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                    if (result == DialogResult.OK)
                    {
                        // The standby sign-out and status change happen only after OK in the
                        // dialog above.
                        sendSignOut(SignOutTypes.Standby);
                        SetModemConnectionStatus("Modem not connected", false);
                    }

                }
                else if (sender == this.btnReadGps)                 // READ GPS SETTINGS
                {
                    // The five GPS addresses are queued as separate reads in this order; nothing
                    // here waits for the answers.
                    AddMessageToQueue(0xB400);  //interval
                    AddMessageToQueue(0xB401);  //enabled
                    AddMessageToQueue(0xB402);  //longitude
                    AddMessageToQueue(0xB403);  //timeout
                    AddMessageToQueue(0xB404);  //latitude
                }
                else if (sender == this.btnWriteGps)                // WRITE GPS SETTINGS
                {
                    // If no entry of cbGpsControl is selected (index -1), data[0] stays 0, so a
                    // zero is still written to 0xB401 rather than the write being skipped.
                    byte[] data = new byte[1];
                    //interface
                    if (gui.getSelectedIndex(cbGpsControl) >= 0)
                        data[0] = (byte)gui.getSelectedIndex(cbGpsControl);
                    // This write is queued before the timeout is checked, so it goes out even when
                    // the timeout text is rejected.
                    AddMessageToQueue(0xB401, data);
                    //timeout
                    ushort timeoutValue = 0;
                    byte[] timeout = new byte[2];
                    int value = 0;
                    // The timeout must parse as Int32 and be no more than 65535; it goes out as
                    // two bytes high first, so 300 (0x012C) is sent as 01 2C. A failed parse or a
                    // value over 65535 only shows a message and skips this one write.
                    if (Int32.TryParse(gui.getText(txtGpsTimeout), out value))
                    {
                        if (value > 65535)
                        {
                            MessageBox.Show("Timeout value to high!");
                        }
                        else
                        {
                            timeoutValue = (ushort)value;
                            Console.WriteLine("timeout = {0}", timeoutValue);
                            // GetBytes on a ushort yields two little-endian bytes; Reverse turns
                            // them into high byte first.
                            timeout = BitConverter.GetBytes(timeoutValue).Reverse().ToArray();
                            AddMessageToQueue(0xB403, timeout);
                        }
                    }
                    else
                    {
                        MessageBox.Show("Conversion timeout value fail!");
                    }


                }
                else if (sender == this.btnGoogleMaps)              // GOOGLE MAPS
                {
                    // The map is opened by the gps object, with whatever position data it holds.
                    gps.googleMaps();
                }
                else if (sender == this.btnReadExtType)
                {
                    // Type and voltage are read as two separate queued requests.
                    AddMessageToQueue(0xB010);      //ext interf type
                    AddMessageToQueue(0xB011);      //ext interf voltage
                }
                else if (sender == this.btnWriteExtType)
                {
                    // data starts at 0x01, but its single byte is always overwritten below before
                    // sending.
                    byte[] data = new byte[] { 0x01 };

                    byte[] voltage = new byte[1];
                    //interface voltage (parse to ushort AND to byte[] BUT then only use single byte)
                    ushort uIntvoltage;
                    // The voltage text is parsed as ushort and only its low byte is sent: 12 gives
                    // 0C, 300 (0x012C) gives 2C. Text that does not parse leaves voltage as a
                    // one-byte zero array, so 00 is sent.
                    if (ushort.TryParse(cmbExtInterfaceVoltage.Text, out uIntvoltage))
                        voltage = BitConverter.GetBytes(uIntvoltage);
                    data[0] = voltage[0];
                    // The voltage write is queued before the type write.
                    AddMessageToQueue(0xB011, data);

                    byte[] dcType = new byte[] { 0x01 }; //address 0xB010
                    // The combo index is mapped to the interface value by
                    // cmbEnumFromComboboxIndex; as a little-endian uint its low byte is element 0,
                    // so a value above 255 keeps only that byte.
                    int dcEnumCmbIndex = cmbExtInterfaceType.SelectedIndex;
                    int dcByteValue = ExtInterfaceTypeC.cmbEnumFromComboboxIndex(dcEnumCmbIndex);
                    dcType[0] = 0x00;
                    //interface type (parse to uint AND to byte[] BUT then only use single byte)
                    voltage = BitConverter.GetBytes((uint)dcByteValue);
                    dcType[0] = voltage[0];
                    AddMessageToQueue(0xB010, dcType);
                }
                else if (sender == this.btnDefaultEncryptionKey)
                {
                    // First reset our own modem
                    if (MessageBox.Show("Are you sure to reset the modem encryption key?" + Environment.NewLine + "This cannot be undone!", "Sure?", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                    {
                        // The modem key reset is queued first, before any server check, so it goes
                        // to the modem whatever happens next; each later failure only warns that
                        // the key must be reset on the server by hand.
                        BaseForm_SendSettings(dspDisplays[dspDisplays.Length - 1], Parameters.EncryptionKey);


                        // The checks run in order: stored login empty, no internet, login rejected
                        // by AuthorisationCheck; the first one that fails shows its warning and
                        // stops.
                        if (string.IsNullOrEmpty(Properties.Settings.Default.GDTserverLogin))
                        {
                            MessageBox.Show("No login given." + Environment.NewLine + "Don't forget to resetthe key in the BackOffice!", "Reset BO", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                        else if (!new support().IsConnectedToInternet())
                        {
                            MessageBox.Show("No internet connection." + Environment.NewLine + "Don't forget to reset the key in the BackOffice!", "Reset BO", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                        else if (!new BRIDAVANServer.BRIDAVANServerAPI().AuthorisationCheck(Properties.Settings.Default.GDTserverLogin, Properties.Settings.Default.GDTserverPwd))
                        {
                            MessageBox.Show("Invalid login given." + Environment.NewLine + "Don't forget to reset the key in the BackOffice!", "Reset BO", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                        else
                        {
                            // A fresh API object fetches the token after the login check passed;
                            // an empty token still ends in a warning.
                            string token = new BRIDAVANServer.BRIDAVANServerAPI().GetToken(Properties.Settings.Default.GDTserverLogin, Properties.Settings.Default.GDTserverPwd);
                            if (token.Length > 0)
                            {
                                // An empty stored address gets the default in memory; it is only
                                // saved if the user changes it below.
                                if (string.IsNullOrEmpty(Properties.Settings.Default.SimConfig_GDTserverAddress))
                                {
                                    Properties.Settings.Default.SimConfig_GDTserverAddress = "https://server-b.cloud.example/api/v3/modems";
                                }
                                if (MessageBox.Show("Server settings OK?" + Environment.NewLine + "BRIDAVAN server address = " + Properties.Settings.Default.SimConfig_GDTserverAddress, "Check settings", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                                {
                                    // Whatever InputBox returns, including an empty string on
                                    // Cancel, is stored and saved as the address before the PUT.
                                    string serverAddress = Microsoft.VisualBasic.Interaction.InputBox("BRIDAVAN server address", "", "https://server-b.cloud.example/api/v3/modems");
                                    Properties.Settings.Default.SimConfig_GDTserverAddress = serverAddress;
                                    Properties.Settings.Default.Save();
                                }
                                // PUT sets "acceptsdefaultkey" to "1" at the modem's settings
                                // path, built from the address and the serial with spaces removed;
                                // true shows success, false the manual-reset warning.
                                if (new BRIDAVANServer.BRIDAVANServerAPI().PUT(Properties.Settings.Default.SimConfig_GDTserverAddress + "/" + _modemInfo.SerialNumber.Replace(" ", "") + "/settings", "acceptsdefaultkey", "1", token))
                                {
                                    MessageBox.Show("Both the modem and BackOffice key are resetted succesfully", "Reset BO", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                }
                                else
                                {
                                    MessageBox.Show("Unable to send reset to the BackOffice." + Environment.NewLine + "Don't forget to reset the key in the BackOffice!", "Reset BO", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                }
                            }
                            else
                            {
                                MessageBox.Show("Unable to retrieve access token." + Environment.NewLine + "Don't forget to reset the key in the BackOffice!", "Reset BO", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }
                        }
                    }
                }
                else if (sender == this.btnFirmwareUpdate)           // FIRMWARE UPDATE
                {
                    // The updater dialog is kept in a field and gets this form; ShowDialog blocks
                    // until it closes.
                    firmwareUpdater = new frmFirmwareUpdate(this);
                    firmwareUpdater.ShowDialog();
                }
                else if (sender == this.btnGotoQR)  // Generate link to 
                {
                    // The server address is the BackofficeAddress row of display 3; Single throws
                    // if that table holds no such row or more than one. The host it contains picks
                    // the QR base address.
                    string serverAddress = dspDisplays[3].SettingsTable.Where(t => t.ID == Parameters.BackofficeAddress).Single().Value;
                    string QRSERVERADDRESS = "";

                    // Each known host maps to a fixed QR base, which is saved so the fallback
                    // below reuses it next time.
                    if (serverAddress.Contains("devices.sensorhub.example"))
                    {
                        QRSERVERADDRESS = "http://server-a.cloud.example/gdtis/?s=";
                        Properties.Settings.Default.QR_ServerAddress = QRSERVERADDRESS;
                        Properties.Settings.Default.Save();
                    }
                    else if (serverAddress.Contains("staging.cloud.example"))
                    {
                        QRSERVERADDRESS = "http://staging.cloud.example:8080/BBT/gdtis/?s=";
                        Properties.Settings.Default.QR_ServerAddress = QRSERVERADDRESS;
                        Properties.Settings.Default.Save();
                    }
                    else
                    {
                        // Another host uses the QR base saved last time, once the user confirms it.
                        QRSERVERADDRESS = Properties.Settings.Default.QR_ServerAddress;
                        // On No, the typed value, empty on Cancel, replaces the saved base and is
                        // used for this URL.
                        if (MessageBox.Show("Server settings OK?" + Environment.NewLine + "BRIDAVAN server address = " + Properties.Settings.Default.QR_ServerAddress, "Check settings", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                        {
                            QRSERVERADDRESS = Microsoft.VisualBasic.Interaction.InputBox("BRIDAVAN server address", "", "http://server-a.cloud.example/gdtis/?s=");
                            Properties.Settings.Default.QR_ServerAddress = QRSERVERADDRESS;
                            Properties.Settings.Default.Save();
                        }
                    }

                    // urlGenerator builds the link from the modem serial and the chosen base, and
                    // Process.Start opens it with the default handler.
                    string url = new urlGenerator().getUrlFromSerial(_modemInfo.SerialNumber, QRSERVERADDRESS);
                    System.Diagnostics.Process.Start(url);
                }
                else if (sender == this.btnCopySerial)
                {
                    // Clipboard.SetText rejects null or empty text, so an empty serial clears the
                    // clipboard instead.
                    if (!string.IsNullOrEmpty(_modemInfo.SerialNumber))
                        Clipboard.SetText(_modemInfo.SerialNumber);
                    else
                        Clipboard.Clear();
                }
                else if (sender == this.btnCopyIMEI)
                {
                    // The IMEI follows the same rule: set when present, otherwise the clipboard is
                    // cleared.
                    if (!string.IsNullOrEmpty(at.imei))
                        Clipboard.SetText(at.imei);
                    else
                        Clipboard.Clear();
                }
                else if (sender == this.btnReadSettingsLogger)      // READ ALL LOGGER'S SETTINGS FROM DEVICE
                {
                    // The request set depends on modem type; any type not listed below queues
                    // nothing.
                    switch (_modemInfo.Type)
                    {
                        case ModemTypes.GDTM:
                            // For this type, ports 1 to 6 each get serial, location, status and
                            // sample-rate requests; every logger command is followed by a comm
                            // status read, and pbReadingLoggerData[i-1] is shown for port i.
                            for (int i = 1; i <= 6; i++)
                            {
                                AddLoggerMessageToQueue(i, new Ralrarex().command(Ralrarex.GetCommands.Serial));
                                AddMessageToQueue((uint)Settings.NavAddr.CommStatus);
                                AddLoggerMessageToQueue(i, new Ralrarex().command(Ralrarex.GetCommands.Location));
                                AddMessageToQueue((uint)Settings.NavAddr.CommStatus);
                                AddLoggerMessageToQueue(i, new Ralrarex().command(Ralrarex.GetCommands.Status));
                                AddMessageToQueue((uint)Settings.NavAddr.CommStatus);
                                AddLoggerMessageToQueue(i, new Ralrarex().command(Ralrarex.GetCommands.SampleRate));
                                AddMessageToQueue((uint)Settings.NavAddr.CommStatus);
                                gui.setVisible(pbReadingLoggerData[i - 1], true);
                            }
                            // Only ports 1 to 4 get the header request, queued after the basic
                            // reads of all six ports.
                            for (int i = 1; i <= 4; i++)
                            {
                                AddLoggerMessageToQueue(i, new Ralrarex().command(Ralrarex.GetCommands.RALRAREX_GetHeader));
                                AddMessageToQueue((uint)Settings.NavAddr.CommStatus);
                            }
                            break;
                        case ModemTypes.GDTS:
                            // This type has a single logger port, so only port 1 is queried and
                            // only the first progress box is shown.
                            AddLoggerMessageToQueue(1, new Ralrarex().command(Ralrarex.GetCommands.Serial));
                            AddMessageToQueue((uint)Settings.NavAddr.CommStatus);
                            AddLoggerMessageToQueue(1, new Ralrarex().command(Ralrarex.GetCommands.Location));
                            AddMessageToQueue((uint)Settings.NavAddr.CommStatus);
                            AddLoggerMessageToQueue(1, new Ralrarex().command(Ralrarex.GetCommands.Status));
                            AddMessageToQueue((uint)Settings.NavAddr.CommStatus);
                            AddLoggerMessageToQueue(1, new Ralrarex().command(Ralrarex.GetCommands.SampleRate));
                            AddMessageToQueue((uint)Settings.NavAddr.CommStatus);
                            gui.setVisible(pbReadingLoggerData[0], true);
                            break;

                        case ModemTypes.Prime:
                            // Port 1 is read only for this one subtype, and port 2 only with an
                            // extension board; both can be queued together, and only port 2 also
                            // gets the header request.
                            if (_modemInfo.Subtype == ModemSubTypes.Quametec)
                            {
                                AddLoggerMessageToQueue(1, new Ralrarex().command(Ralrarex.GetCommands.Serial));
                                AddMessageToQueue((uint)Settings.NavAddr.CommStatus);
                                AddLoggerMessageToQueue(1, new Ralrarex().command(Ralrarex.GetCommands.Location));
                                AddMessageToQueue((uint)Settings.NavAddr.CommStatus);
                                AddLoggerMessageToQueue(1, new Ralrarex().command(Ralrarex.GetCommands.Status));
                                AddMessageToQueue((uint)Settings.NavAddr.CommStatus);
                                AddLoggerMessageToQueue(1, new Ralrarex().command(Ralrarex.GetCommands.SampleRate));
                                AddMessageToQueue((uint)Settings.NavAddr.CommStatus);
                                gui.setVisible(pbReadingLoggerData[0], true);
                            }
                            if (_modemInfo.ExtensionBoardPresent)
                            {
                                AddLoggerMessageToQueue(2, new Ralrarex().command(Ralrarex.GetCommands.Serial));
                                AddMessageToQueue((uint)Settings.NavAddr.CommStatus);
                                AddLoggerMessageToQueue(2, new Ralrarex().command(Ralrarex.GetCommands.Location));
                                AddMessageToQueue((uint)Settings.NavAddr.CommStatus);
                                AddLoggerMessageToQueue(2, new Ralrarex().command(Ralrarex.GetCommands.Status));
                                AddMessageToQueue((uint)Settings.NavAddr.CommStatus);
                                AddLoggerMessageToQueue(2, new Ralrarex().command(Ralrarex.GetCommands.SampleRate));
                                AddMessageToQueue((uint)Settings.NavAddr.CommStatus);
                                AddLoggerMessageToQueue(2, new Ralrarex().command(Ralrarex.GetCommands.RALRAREX_GetHeader));
                                AddMessageToQueue((uint)Settings.NavAddr.CommStatus);
                                gui.setVisible(pbReadingLoggerData[1], true);
                            }
                            break;
                    }
                }
                else if (sender == this.btnLoggerData[0] || sender == this.btnLoggerData[1] || sender == this.btnLoggerData[2] ||
                    sender == this.btnLoggerData[3] || sender == this.btnLoggerData[4] || sender == this.btnLoggerData[5])      // READ LOGGERDATA BUTTONS
                {
                    // Only the last character of the button name is read, so names must end in one
                    // digit; a name ending in 0 reads port 1 and one ending in 5 reads port 6.
                    int loggerPort = int.Parse((sender as Button).Name.Substring((sender as Button).Name.Length - 1)) + 1;
                    // A running reader is stopped before a new one replaces it, so this handler
                    // keeps one download going at a time.
                    if (loggerData != null)
                        loggerData.stop();
                    loggerData = new readLoggerData(this, _modemInfo.SerialNumber);
                    loggerData.start(loggerPort);

                }
                else if (sender == this.btTestSettingsConnection)
                {
                    // This button refers to the 'Settings connection tab'. It is used for a settings test-connection!
                    Properties.Settings.Default.SimConfig_ApnAddress = dspDisplays[3].SettingsTable[0].Value;
                    // Rows 0 to 5 of display 3 are taken by position as APN address, user,
                    // password, SIM PIN, server address and port. A port that is not an integer
                    // throws in int.Parse before Save, so the test is not started.
                    Properties.Settings.Default.SimConfig_ApnUsername = dspDisplays[3].SettingsTable[1].Value;
                    Properties.Settings.Default.SimConfig_ApnPassword = dspDisplays[3].SettingsTable[2].Value;
                    Properties.Settings.Default.SimConfig_SimPin = dspDisplays[3].SettingsTable[3].Value;
                    Properties.Settings.Default.SimConfig_BOaddress = dspDisplays[3].SettingsTable[4].Value;
                    Properties.Settings.Default.SimConfig_BOport = int.Parse(dspDisplays[3].SettingsTable[5].Value);
                    Properties.Settings.Default.Save();

                    // Start test
                    this.frmTestConnection = new frmTestConnection(this, _modemInfo.SerialNumber.Replace(" ", string.Empty), _modemInfo.Type, _modemInfo.ExtensionBoardPresent, (byte)gui.getSelectedIndex(cbModemSubtype));
                    // The modal test dialog gets the serial without spaces, the modem type, the
                    // extension-board flag and the selected subtype index cast to byte.
                    this.frmTestConnection.ShowDialog();
                }
                else if (sender == this.btConnectionSettingsDefault)
                {
                    // Each call builds a frame for updateTables as the modem's read reply: status
                    // byte 0, the 16-bit ID high byte first, then the ASCII text. The second
                    // argument is that frame's length. For ID 0x0034 the frame starts 00 00 34.
                    // These calls only fill the on-screen tables; nothing goes into the modem
                    // queue here.
                    updateTables(new support().combineByteArrays(new byte[1], new byte[] { 0x00, 0x34 }, Encoding.ASCII.GetBytes("m2m.m2mconnected.nl")), (uint)new support().combineByteArrays(new byte[1], new byte[] { 0x00, 0x34 }, Encoding.ASCII.GetBytes("m2m.m2mconnected.nl")).Length);
                    // Empty text adds no bytes, so these frames are only the three header bytes
                    // long.
                    updateTables(new support().combineByteArrays(new byte[1], new byte[] { 0x00, 0x35 }, Encoding.ASCII.GetBytes("")), (uint)new support().combineByteArrays(new byte[1], new byte[] { 0x00, 0x35 }, Encoding.ASCII.GetBytes("")).Length);
                    updateTables(new support().combineByteArrays(new byte[1], new byte[] { 0x00, 0x36 }, Encoding.ASCII.GetBytes("")), (uint)new support().combineByteArrays(new byte[1], new byte[] { 0x00, 0x36 }, Encoding.ASCII.GetBytes("")).Length);
                    updateTables(new support().combineByteArrays(new byte[1], new byte[] { 0x00, 0x37 }, Encoding.ASCII.GetBytes("")), (uint)new support().combineByteArrays(new byte[1], new byte[] { 0x00, 0x37 }, Encoding.ASCII.GetBytes("")).Length);
                    updateTables(new support().combineByteArrays(new byte[1], new byte[] { 0x00, 0x40 }, Encoding.ASCII.GetBytes("devices.sensorhub.example")), (uint)new support().combineByteArrays(new byte[1], new byte[] { 0x00, 0x40 }, Encoding.ASCII.GetBytes("devices.sensorhub.example")).Length); byte[] MainPortIP = new byte[] { 0x00, 0x00, 0x41, 0x41, 0xEA }; // 0.0.0.0:16874; ip:port
                    // This frame is written by hand in the same layout: status byte 0, ID 0x0041,
                    // then two data bytes.
                    updateTables(MainPortIP, (uint)MainPortIP.Length);
                }
                else if (sender == this.btnReadLogMessages)         // READ MODEMLOG
                {
                    // The button text is the state: "Read log" starts a new ModemStatusLog for the
                    // current serial with the min and max filter; any other text stops the running
                    // one and puts the text back.
                    if (gui.getText(btnReadLogMessages).Equals("Read log"))
                    {
                        gui.setText(btnReadLogMessages, "Stop Read log");
                        ModemLog = new ModemStatusLog(this, _modemInfo.SerialNumber);
                        ModemLog.setFilter(gui.getValue(txtFilterMin), gui.getValue(txtFilterMax));
                        // Index 0 of the board combo reads the main board; any other selection
                        // reads the extension board. ReadLogProgess gets the progress callbacks.
                        if (gui.getSelectedIndex(cmbLogBoardSelection) == 0)
                            ModemLog.start(ModemStatusLog.STATUSLOG_BOARD.MAINBOARD, ReadLogProgess);
                        else
                            ModemLog.start(ModemStatusLog.STATUSLOG_BOARD.EXTENSIONBOARD, ReadLogProgess);
                    }
                    else
                    {
                        // stop is called on the instance made when the read started.
                        ModemLog.stop();
                        gui.setText(btnReadLogMessages, "Read log");
                    }
                }
                else if (sender == this.txtFilterMin || sender == this.txtFilterMax)
                {
                    // e is cast with as, so this action relies on being wired to a key event; only
                    // Return starts getLogFile, on a long-running task.
                    if ((e as KeyEventArgs).KeyData == Keys.Return)
                        new Task(() => getLogFile(), TaskCreationOptions.LongRunning).Start();
                }
                else if (sender == this.btnEraseLogMessages)        // ERASE MODEMLOG
                {
                    // Both boards get the value 3; board 0 uses 0xEFF4, any other selection
                    // 0xB304.
                    if (gui.getSelectedIndex(cmbLogBoardSelection) == 0)
                        AddMessageToQueue(0xEFF4, new byte[] { 3 });
                    else
                        AddMessageToQueue(0xB304, new byte[] { 3 });
                }
                else if (sender == this.cmbLogfile)     // SET LOG FILE
                {
                    // The list is rebuilt from scratch each time this event fires, so deleted
                    // files drop out and new ones appear.
                    cmbLogfile.Items.Clear();
                    cmbLogfile.Items.AddRange(new ModemStatusLog(this, "").getLogFiles());
                }
                else if (sender == this.btnGotoLogLocation) // GOTO FILE LOCATION
                {
                    // The logs folder is opened in the shell only if it exists; otherwise a
                    // warning is shown.
                    if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)
                        + @"/Quametec_Soil_and_Water/ModemLogs/"))
                    {
                        MessageBox.Show("There are no modem logs", "Dir not excist", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    else
                    {
                        System.Diagnostics.Process.Start(Environment.GetFolderPath(
                                                    Environment.SpecialFolder.LocalApplicationData)
                                                    + @"/Quametec_Soil_and_Water/ModemLogs/");
                    }
                }
                else if (sender == this.btnExportBaroToCSV)
                {
                    // The three column names become the export's headers; rows are copied from
                    // display 5 in table order.
                    DataTable LogDownload = new DataTable("BaroLog");
                    LogDownload.Columns.Add("Timestamp");
                    LogDownload.Columns.Add("Temperature");
                    LogDownload.Columns.Add("Pressure");
                    // A null BaroLogTable still hands an empty three-column table to SaveFile.
                    if (dspDisplays[5].BaroLogTable != null)
                    {
                        for (int cnt = 0; cnt < dspDisplays[5].BaroLogTable.Count; cnt++)
                        {
                            string time = dspDisplays[5].BaroLogTable[cnt].Timestamp.ToString();
                            string tmp = dspDisplays[5].BaroLogTable[cnt].Temperature;
                            string prs = dspDisplays[5].BaroLogTable[cnt].Pressure;
                            LogDownload.Rows.Add(time, tmp, prs);
                        }
                    }
                    csvBaroLogFile.SaveFile(LogDownload);
                }
                else if (sender == this.btnReadBaroLog)
                {
                    // Each click replaces the field with a new BaroLog; the previous one is not
                    // stopped here.
                    this.__BaroLog = new BaroLog();
                    this.__BaroLog.start(this._modemInfo.Type, this);
                }
                else if (sender == this.btnClearBaroLog)
                {
                    // Only the display's table is cleared; the modem's stored log is not touched.
                    dspDisplays[5].ClearBaroLogTable();
                }
                else if (sender == this.btnReadRxGain)
                {
                    AddMessageToQueue((uint)Settings.NavAddr.SdiRxGain);
                }
                else if (sender == this.btnWriteRxGain)
                {
                    // The slider value times 409 is sent as a big-endian ushort: 5 gives 2045
                    // (0x07FD), sent as 07 FD.
                    byte[] b = BitConverter.GetBytes((ushort)(tbRxGain.Value * 409)).Reverse().ToArray();
                    AddMessageToQueue((uint)Settings.NavAddr.SdiRxGain, b);
                }
                else if (sender == this.btnWirelessModemDirectAccessOn)
                {
                    // 0x01 switches direct access on; the off action writes a single zero byte to
                    // the same address.
                    byte[] b = new byte[] { 0x01 };
                    AddMessageToQueue((uint)Settings.NavAddr.WaveColumn, b);
                }
                else if (sender == this.btnWirelessModemDirectAccessOff)
                {
                    byte[] b = new byte[1];
                    AddMessageToQueue((uint)Settings.NavAddr.WaveColumn, b);
                }
                else if (sender == this.btnAtOutput)        // AT command communication. | Request the modem's answer.
                {
                    // Requests whatever answer the modem holds at WaveResult; it is read, not
                    // written.
                    AddMessageToQueue((uint)Settings.NavAddr.WaveResult);
                }
                else if (sender == this.btnAtInput)        // AT command communication. | Send a input-command after entering it in 'txtAtInput' window.
                {
                    // The txtAtInput box is searched in display 6's panel; if none is found Input
                    // stays null and nothing is queued.
                    byte[] Input = null;
                    foreach (Control ctrl in dspDisplays[6].SubPanel.Controls)
                    {
                        if (ctrl.Name == "txtAtInput")
                        {
                            // Each char is cut to its low byte and CR LF is appended, so "AT"
                            // becomes 41 54 0D 0A; empty text still sends CR LF alone. The box is
                            // emptied after reading.
                            char[] charValues = ctrl.Text.ToCharArray();
                            Input = new byte[charValues.Length + 2];
                            for (int ii = 0; ii < charValues.Length; ii++)
                                Input[ii] = (byte)charValues[ii];
                            Input[charValues.Length] = 0x0D;
                            Input[charValues.Length + 1] = 0x0A;
                            ctrl.Text = "";
                            break;
                        }
                    }
                    if (Input != null && Input.Length > 0)
                    {
                        // The command is written first and a WaveResult read is queued right
                        // behind it, so the answer is requested in the same click.
                        AddMessageToQueue((uint)Settings.NavAddr.WaveCommand, Input);
                        AddMessageToQueue((uint)Settings.NavAddr.WaveResult);
                    }
                }
                /// ***** Custom message buttons
                else if (sender == this.btnCustomGetParam)      // READ SETTINGS WITH CUSTOM MESSAGE
                {
                    // The ID and data boxes are looked up by name in display 7's panel; both must
                    // exist, or nothing is queued.
                    uint u;
                    uint eightbit = (uint)Settings.Bits.bit8;
                    byte[] commandBytes = null;
                    string strValueCommand = null, strValue = null;
                    bool cmdSet = false;
                    bool valSet = false;
                    // Find custom message box objects
                    foreach (Control ctrl in dspDisplays[7].SubPanel.Controls)
                    {
                        if (ctrl.Name == "txtID")         //command Box
                        {
                            strValueCommand = ctrl.Text;
                            cmdSet = true;
                        }
                        if (ctrl.Name == "txtDataOut")    // Value Box
                        {
                            strValue = ctrl.Text;
                            valSet = true;
                        }
                        if (cmdSet && valSet)
                        {
                            break;
                        }
                    }
                    if (cmdSet && valSet)   // IF BOTH VARS ALREADY HAVE BEEN MODIFIED  ---------------------
                    {
                        // The ID is hex digits only: "B400" gives 0xB400; a "0x" prefix or
                        // surrounding spaces make TryParse fail, and then nothing is queued.
                        if (uint.TryParse(strValueCommand, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out u))    // TRY PARSE STRING TO UINT (hex)
                        {
                            if (strValue.Trim() != "")
                            {
                                // Try to convert the datastring 'strValue' to a byte-array
                                string[] dataStrings = strValue.Trim().Split(new string[] { " 0x", " " }, StringSplitOptions.RemoveEmptyEntries).ToArray();
                                commandBytes = new byte[dataStrings.Length];
                                for (int ii = 0; ii < dataStrings.Length; ii++)
                                {
                                    byte.TryParse(dataStrings[ii], NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out commandBytes[ii]);
                                }
                            }
                            // HandmatigeParameterID is set before the request is queued.
                            HandmatigeParameterID = u;
                            //*** ADD MESSAGE TO QUEUE
                            GetParameterByID(u, eightbit);
                        }
                    }
                }
                else if (sender == this.btnCustomSetParam)      // WRITE SETTINGS WITH CUSTOM MESSAGE
                {
                    uint u;
                    // The write always uses the settings group.
                    uint group = (uint)Settings.Group.settings;      //settings or info
                    byte[] commandBytes = null;
                    string strValueCommand = null, strValue = null;
                    bool cmdSet = false;
                    bool valSet = false;
                    // Find custom message box objects
                    foreach (Control ctrl in dspDisplays[7].SubPanel.Controls)
                    {
                        if (ctrl.Name == "txtID")         //command Box
                        {
                            strValueCommand = ctrl.Text;
                            cmdSet = true;
                        }
                        if (ctrl.Name == "txtDataOut")    // Value Box
                        {
                            strValue = ctrl.Text;
                            valSet = true;
                        }
                        if (cmdSet && valSet)
                        {
                            break;
                        }
                    }
                    // Nothing is sent unless both named boxes exist and the ID parses as hex.
                    if (cmdSet && valSet)   // IF BOTH OBJECTS HAVE BEEN MODIFIED BY THE USER -----------------
                    {
                        if (uint.TryParse(strValueCommand, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out u))    // TRY PARSE STRING TO UINT (hex)
                        {
                            if (strValue.Trim() != "")
                            {
                                // Try to convert the datastring to a byte-array
                                string[] dataStrings = strValue.Trim().Split(new string[] { " 0x", " " }, StringSplitOptions.RemoveEmptyEntries).ToArray();
                                commandBytes = new byte[dataStrings.Length];
                                for (int ii = 0; ii < dataStrings.Length; ii++)
                                {
                                    byte.TryParse(dataStrings[ii], NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out commandBytes[ii]);
                                }
                            }
                            // Empty data leaves commandBytes null, and that null is what
                            // SendParameterByID receives.
                            HandmatigeParameterID = u;
                            //*** ADD MESSAGE TO QUEUE
                            SendParameterByID(u, commandBytes, group);
                        }
                    }
                }
                /// ***** GDTM LOGGER COMMUNICATION TEST
                else if (sender == this.btnSendDataOutLoggerMessage)
                {
                    // The port comes from LoggerMsgPortNo and the bytes from the shared txtDataOut
                    // box; empty text sends nothing.
                    int port = gui.getValue(LoggerMsgPortNo);
                    string txData = gui.getText(txtDataOut);
                    // Try to convert the datastring to byte array to send
                    byte[] commandBytes = null;
                    if (txData.Trim() != "")
                    {
                        string[] dataStrings = txData.Trim().Split(new string[] { " 0x", " " }, StringSplitOptions.RemoveEmptyEntries).ToArray();
                        // One extra slot is reserved for the checksum; calculateCRC sees the whole
                        // array with that slot still 0. Example: "01 02" gives 01 02 followed by
                        // the CRC byte.
                        commandBytes = new byte[dataStrings.Length + 1];
                        for (int ii = 0; ii < dataStrings.Length; ii++)
                        {
                            byte.TryParse(dataStrings[ii], NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out commandBytes[ii]);
                        }
                        commandBytes[commandBytes.Length - 1] = new Ralrarex().calculateCRC(commandBytes);
                        // 0xFF01 is stored in HandmatigeParameterID before the logger request goes
                        // out.
                        HandmatigeParameterID = 0xFF01;
                        Console.WriteLine("Custum TX: " + txData + " - " + Encoding.Default.GetString(commandBytes));
                        LoggerRequest(port, commandBytes);
                    }
                }
                else if (sender == this.btnClearDataIn)         // Clear Data in window
                {
                    this.gui.setText(txtDataIn, "");
                }
                else if (sender == this.btnReadSettingsAlarmConfig)      // READ ALARM CONFIG SETTINGS
                {

                    // Six alarm configs are read, or 32 with an extension board, at EP_AlarmConfig
                    // plus 1 up to that count; the display read starts after they are queued.
                    int setSize = 6;
                    if (_modemInfo.ExtensionBoardPresent)
                        setSize = 32;
                    for (var i = 1; i <= setSize; i++)
                        AddMessageToQueue((uint)(Settings.NavAddr.EP_AlarmConfig + i));
                    var request_settings_task = new Task(() => BaseForm_readSettings(sender));
                    request_settings_task.Start();
                }
                else if (sender == this.btnWriteSettingsAlarmConfig)      // WRITE ALARM CONFIG SETTINGS
                {
                    // The Tag gives the display index, and AlarmConfigTable needs at least setSize
                    // entries.
                    int displ = int.Parse((sender as Button).Tag.ToString());

                    int setSize = 6;
                    if (_modemInfo.ExtensionBoardPresent)
                        setSize = 32;

                    for (int i = 0; i < setSize; i++)
                    {
                        // Each config is a 22-byte frame: port, channel, a flag byte, read type,
                        // read char, read length, then Start, Interval, Limiet and Hysterese at 6,
                        // 10, 14 and 18, each reversed to high byte first with four bytes allowed
                        // for it.
                        byte[] data = new byte[22];

                        data[0] = dspDisplays[displ].AlarmConfigTable[i].LoggerPoort;
                        data[1] = dspDisplays[displ].AlarmConfigTable[i].Channel;
                        // The flag byte keeps only bit 0 of each field: Type in bit 0, Richting
                        // bit 1, Signalering bit 2, BaroCompensatie bit 3. Type 1, Richting 0,
                        // Signalering 1, BaroCompensatie 1 gives 0x0D.
                        data[2] = (byte)(dspDisplays[displ].AlarmConfigTable[i].Type & 0x01);
                        data[2] |= (byte)((dspDisplays[displ].AlarmConfigTable[i].Richting & 0x01) << 1);
                        data[2] |= (byte)((dspDisplays[displ].AlarmConfigTable[i].Signalering & 0x01) << 2);
                        data[2] |= (byte)((dspDisplays[displ].AlarmConfigTable[i].BaroCompensatie & 0x01) << 3);
                        data[3] = dspDisplays[displ].AlarmConfigTable[i].LeesType;
                        data[4] = (byte)dspDisplays[displ].AlarmConfigTable[i].LeesChar;
                        data[5] = dspDisplays[displ].AlarmConfigTable[i].LeesLengte;
                        byte[] tmp = BitConverter.GetBytes(dspDisplays[displ].AlarmConfigTable[i].Start).Reverse().ToArray();
                        tmp.CopyTo(data, 6);
                        tmp = BitConverter.GetBytes(dspDisplays[displ].AlarmConfigTable[i].Interval).Reverse().ToArray();
                        tmp.CopyTo(data, 10);
                        tmp = BitConverter.GetBytes(dspDisplays[displ].AlarmConfigTable[i].Limiet).Reverse().ToArray();
                        tmp.CopyTo(data, 14);
                        tmp = BitConverter.GetBytes(dspDisplays[displ].AlarmConfigTable[i].Hysterese).Reverse().ToArray();
                        tmp.CopyTo(data, 18);

                        // The address is ConfigID added to EP_AlarmConfig, so each frame goes to
                        // its own config slot.
                        AddMessageToQueue((uint)(dspDisplays[displ].AlarmConfigTable[i].ConfigID + Settings.NavAddr.EP_AlarmConfig), data);
                    }
                    // Send all settings
                    for (int jj = 0; jj < dspDisplays[displ].SettingsTable.Count; jj++)
                    {
                        // After the alarm frames, every editable row of the same display is sent
                        // as well.
                        if (dspDisplays[displ].SettingsTable[jj].ReadOnly == false)
                        {
                            Parameters pId = dspDisplays[displ].SettingsTable[jj].ID;
                            BaseForm_SendSettings(dspDisplays[displ], pId);
                        }
                    }
                }
                else if (sender == this.btnStartStopLoggerTest)         // LOGGERTEST -- START/STOP LOOP
                {
                    // The button text is the state: "Start" begins a test, any other text stops
                    // it.
                    if (gui.getText(btnStartStopLoggerTest).Equals("Start"))
                    {
                        uint loggerPort;
                        // A port text that does not parse leaves loggerPort at 0.
                        uint.TryParse(gui.getText(cbLoggerTestLoggerPort), out loggerPort);
                        // The LoggerTest object is created once and reused for later runs.
                        if (loggerTest == null)
                            loggerTest = new LoggerTestNS.LoggerTest(this);
                        // One type allows only port 1 and the other only ports 1 and 2; other
                        // types have no port limit here.
                        if ((_modemInfo.Type == ModemTypes.GDTS && loggerPort > 1) ||
                            (_modemInfo.Type == ModemTypes.Prime && loggerPort > 2))
                        {
                            MessageBox.Show("This logger port is not supported by the connected modem.", "Port error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        else
                        {
                            gui.setText(btnStartStopLoggerTest, "Stop");
                            loggerTest.startTest(loggerPort);
                        }
                    }
                    else
                    {
                        gui.setText(btnStartStopLoggerTest, "Start");
                        // stopTest runs on the same reused object, and the text goes back to
                        // "Start".
                        loggerTest.stopTest();
                    }
                }
                else if (sender == this.btnSetConfig)       // CONFIGURATIONS -- Application life time settings
                {
                    // After the dialog closes, the config combo is rebuilt from the file in
                    // ConfigFileLocation; if that file is missing the combo stays empty.
                    new frmProdTest_Server().ShowDialog();
                    // fill in crresponding gui part
                    cbCurrentConfig.Items.Clear();
                    if (File.Exists(Properties.Settings.Default.ConfigFileLocation))
                    {
                        // A placeholder is always first, so the real configs start at index 1.
                        cbCurrentConfig.Items.Add("please make your choice");
                        //parse the xml values for serials and write this into the combobox
                        xmlSettings.XmlSettings xmlParser = new xmlSettings.XmlSettings(Properties.Settings.Default.ConfigFileLocation);
                        cbCurrentConfig.Items.AddRange(xmlParser.getConfigObject());
                        // The saved config name is selected again only if the file still lists it;
                        // otherwise the selection stays unset.
                        if (cbCurrentConfig.Items.Contains(Properties.Settings.Default.ConfigName.ToString()))
                            cbCurrentConfig.SelectedIndex = cbCurrentConfig.Items.IndexOf(Properties.Settings.Default.ConfigName.ToString());
                    }
                }
                else if (sender == this.btnBaroRefComTest)  // CONFIGURATIONS -- TEST/CHECK SELECTED COMPORT SETTINGS
                {
                    // The external baro read runs on a task so the UI stays free.
                    var getBaro_task = new Task(() => getExternalBaro());
                    getBaro_task.Start();
                }
                else if (sender == this.cbBaroRefComPorts)  // CONFIGURATIONS -- COMPORT STUFF
                {
                    // The port list is refreshed each time this combo fires the event.
                    getComPorts(cbBaroRefComPorts);
                }
                else if (sender == this.cbPowersupplyCom)   // CONFIGURATIONS -- COMPORT STUFF
                {
                    getComPorts(cbPowersupplyCom);
                }
                else if (sender == this.btnCbLoggerAllOn || sender == this.btnCbLoggerAllOff)  // PRODUCTION TEST - SET ALL LOGGER CHECK BOXES ON OR OFF (button calls)
                {
                    // Both buttons share one action: bl is true for All On and false for All Off.
                    bool bl = true;
                    if (sender == this.btnCbLoggerAllOff)
                        bl = false;
                    foreach (Control ctrl in dspDisplays[(int)Settings.GUI.ProductTest].SubPanel.Controls)
                    {
                        // Every control whose name starts with "cbLogger" in the product-test
                        // panel is checked or unchecked.
                        if (ctrl.Name.StartsWith("cbLogger"))
                        {
                            CheckBox cb = ctrl as CheckBox;
                            cb.Checked = bl;
                        }
                    }
                }
                else if (sender == this.btnBatchNumber)
                {
                    // The typed batch number goes to getFirstUnusedSerial, and its result is shown
                    // in the batch box.
                    txtBatchNumber.Text = ptest.getFirstUnusedSerial(Microsoft.VisualBasic.Interaction.InputBox("Set batch number", "Batch number"));
                }
                else if (sender == this.btnStartStopProductionTest)
                {
                    // The button text is the state: "Start test" starts a run, any other text
                    // aborts it.
                    if (gui.getText(btnStartStopProductionTest).Equals("Start test"))
                    {
                        bool proceed = true;
                        // If the serial is already used, the user is offered the first unused one;
                        // Cancel leaves the button at "Start test" and starts nothing.
                        if (ptest.checkSerialExist(gui.getText(txtSerialNumberToWrite)))     
                        {
                            string newSerial = ptest.getFirstUnusedSerial(gui.getText(txtSerialNumberToWrite));
                            if (MessageBox.Show("Serial already exists, use <" + newSerial + "> instead?", "Serial exists", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                            {
                                gui.setText(txtSerialNumberToWrite, newSerial);
                            }
                            else
                            {
                                proceed = false;    // < don't proceed if serial already exists but do nothing now
                            }
                        }
                        if (proceed)
                        {
                            // The test gets the serial, modem type, extension flag, port count,
                            // subtype index and a result callback; the text changes only after
                            // start returns.
                            ptest.start(gui.getText(txtSerialNumberToWrite), _modemInfo.Type, _modemInfo.ExtensionBoardPresent, _modemInfo.NmbrPorts, (byte)gui.getSelectedIndex(cbModemSubtype), productionTestWriteResultGUI);
                            gui.setText(btnStartStopProductionTest, "Stop test");
                        }
                    }
                    else
                    {
                        // Stopping aborts both the production test and the AT test, then puts the
                        // text back.
                        ptest.abort();
                        at.abort_test();
                        gui.setText(btnStartStopProductionTest, "Start test");
                    }
                }
                else if (sender == this.btnPrintSticker)        // STICKER PRINT
                {
                    // All values go to printSticker exactly as shown in the controls, with the
                    // four sticker-type checkboxes.
                    printSticker(txtSerialnumberPrinting.Text, cbArtnumberPrinting.Text, cbArtnamePrinting.Text, cbPrinterSelect.Text, cbBoxSticker.Checked, cbPcbSticker.Checked, cbProductSticker.Checked, cbPulseSticker.Checked);
                }
                else if (sender == this.btnPreview)             // STICKER PRINT PREVIEW
                {
                    string errorText = "";
                    bool generate = true;
                    // Only the first missing choice is reported: the article number is checked
                    // before the name.
                    if (cbArtnumberPrinting.Text.Equals("please make your choice"))
                    {
                        errorText = "Please select an Art. Number";
                    }
                    else if (cbArtnamePrinting.Text.Equals("please make your choice"))
                    {
                        errorText = "Please select an Art. Name";
                    }

                    if (!errorText.Equals(""))
                    {
                        errorText += "\r\nYou realy want to generate the stickers?";
                        // With an unset choice, the user can still go on by answering Yes; No
                        // stops here.
                        if (MessageBox.Show(errorText, "Selection error",
                            MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                        {
                            generate = false;
                        }
                    }

                    if (generate)
                    {
                        // Any previous printer object is disposed before a new one replaces it;
                        // onPreview receives the preview.
                        if (print != null)
                            print.Dispose();
                        print = new stickerPrinter(txtSerialnumberPrinting.Text, cbArtnumberPrinting.Text,
                            cbArtnamePrinting.Text, _modemInfo.Type, onPreview);
                    }
                }
                else if (sender == this.btnReadConfig1)     // READ CONFIG  [LTE-Modem: reads current APN1 list]
                {
                    // Each of the three LTE actions shows pbTestLTE and disables all three
                    // buttons; none of them enables the buttons again.
                    gui.setVisible(pbTestLTE, true);
                    gui.enable(this.btnReadConfig1, false);
                    gui.enable(this.btnReadConfig2, false);
                    gui.enable(this.btnReadConfig3, false);
                    // first put the automated part on the modem
                    at.getModemConfig(0);
                }
                else if (sender == this.btnReadConfig2)     // READ CONFIG  [LTE-Modem: write BRIDAVAN APN1 list to the modem]
                {
                    // Index 1 is passed here, where the first button passes 0.
                    gui.setVisible(pbTestLTE, true);
                    gui.enable(this.btnReadConfig1, false);
                    gui.enable(this.btnReadConfig2, false);
                    gui.enable(this.btnReadConfig3, false);
                    // first put the automated part on the modem
                    at.getModemConfig(1);
                }
                else if (sender == this.btnReadConfig3)
                {
                    // The third button resets the modem instead of reading a config.
                    gui.setVisible(pbTestLTE, true);
                    gui.enable(this.btnReadConfig1, false);
                    gui.enable(this.btnReadConfig2, false);
                    gui.enable(this.btnReadConfig3, false);
                    at.resetModem();
                }
                else
                {
                    // Any sender not matched above is reported by its ToString text.
                    MessageBox.Show(sender.ToString() + " unimplemented!");
                }
            }
            catch (Exception ex)
            {
                // The message and stack trace are logged; the action is not retried and the user
                // sees no message.
                LOG.Error(string.Format("Exception: {0}\r\nStack: {1}", ex.Message, ex.StackTrace));
            }
        }
        #endregion
        #endregion
    }
} 
