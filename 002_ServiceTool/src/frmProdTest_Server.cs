/*
 * Shows and edits the production-test settings kept in Settings.Default: APN, SIM, back-office,
 * BRIDAVAN server, sticker printing, GPS reference and firmware file values. Load copies the
 * stored values into the controls and only then sets the loaded flag, which the change handlers
 * check so that filling the form does not write anything back. Editing a watched control sends
 * every field back into Settings through onSettingsChanged, which saves and re-checks the firmware
 * paths. Picking an XML file fills the config list, and choosing a config runs set_config, which
 * overwrites Settings from that config's attributes before the form is refilled from Settings.
 */
namespace ServiceTool
{
    using System;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    using ServiceTool.Properties;
    using ServiceTool.xmlSettings;

    public class frmProdTest_Server : Form
    {
        private Button btLoadXml;

        /// <summary>
        /// Holds the config names read from the XML file at ConfigFileLocation; its selection
        /// drives set_config.
        /// </summary>
        private ComboBox cbTestConfig;

        private Label label1;

        private Label label2;

        private TextBox txtApnAddress;

        private TextBox txtApnUsername;

        private TextBox txtApnPassword;

        private Label label3;

        private TextBox txtSimPincode;

        private Label label4;

        private TextBox txtBackofficeAddress;

        private Label label5;

        private TextBox txtBackofficePort;

        private Label label6;

        private TextBox txtBridavanUrl;

        private Label label7;

        private CheckBox cbTestServer;

        private CheckBox cbPrintStickers;

        private TextBox txtBoAddressSticker;

        private Label label10;

        private TextBox txtBridavanTimeout;

        private Label label11;

        private Button btSelectLogLocation;

        private TextBox txtLogLocation;

        /// <summary>
        /// Index 0 is always the "Please select a printer" entry added in Load, so real printers
        /// start at index 1, and the stored printer index counts that entry.
        /// </summary>
        private ComboBox cbSelectedPrinter;

        private Label label12;

        private CheckBox cbTestGPS;

        private TextBox txtGPSlat;

        private Label label13;

        private TextBox txtGPSlon;

        private Label label14;

        private TextBox txtGPSdeviation;

        private Label label15;

        private CheckBox cbTestSimPin;

        private TextBox txtFirmwareMain;

        private Button btFirmwareMain;

        private TextBox txtFirmwareExtension;

        private Button btFirmwareExtension;

        private TextBox txtFirmwareVersionMain;

        private TextBox txtFirmwareVersionExtension;

        /// <summary>
        /// Stays false until Load has filled every control. Setting SelectedIndex on the printer
        /// combo raises TextChanged, which is wired to onSettingsChanged; without this guard that
        /// would save half-filled controls back into Settings.
        /// </summary>
        private bool loaded = false;

        private System.ComponentModel.IContainer components = null;

        public frmProdTest_Server()
        {
            this.InitializeComponent();
        }

        private void frmProdTest_Server_Load(object sender, EventArgs e)
        {
            this.txtLogLocation.Text = Settings.Default.TestLogLocation;
            string logLocation = Settings.Default.TestLogLocation.ToString();
            // A stored folder that no longer exists is cleared and saved as empty; an empty value
            // is left alone because the second test fails for it.
            if (!System.IO.Directory.Exists(logLocation) && !string.IsNullOrEmpty(logLocation))
            {
                logLocation = "";
                Settings.Default.TestLogLocation = logLocation;
                Settings.Default.Save();
            }

            // The config list is filled only when the stored XML path points to an existing file;
            // otherwise it stays empty and no config is preselected.
            if (System.IO.File.Exists(Settings.Default.ConfigFileLocation))
            {
                XmlSettings setting = new XmlSettings(Settings.Default.ConfigFileLocation);
                cbTestConfig.Items.AddRange(setting.getConfigObject());
            }
            // Restores the previously chosen config by name. Setting SelectedIndex here does not
            // run cbTestConfig_SelectedIndexChanged, because that handler is wired to
            // DropDownClosed, and loaded is still false anyway.
            if (this.cbTestConfig.Items.Contains(Settings.Default.ConfigName.ToString()))
            {
                this.cbTestConfig.SelectedIndex = this.cbTestConfig.Items.IndexOf(Settings.Default.ConfigName.ToString());
            }


            this.txtApnAddress.Text = Settings.Default.ApnAddress;
            this.txtApnUsername.Text = Settings.Default.ApnUsername;
            this.txtApnPassword.Text = Settings.Default.ApnPassword;
            this.txtSimPincode.Text = Settings.Default.Pincode;

            this.txtBackofficeAddress.Text = Settings.Default.BackOfficeAddress;
            this.txtBackofficePort.Text = Settings.Default.BackOfficePort.ToString();
            this.txtBridavanUrl.Text = Settings.Default.GDTserver;
            this.cbTestServer.Checked = Settings.Default.BRIDAVANTest;
            this.txtBridavanTimeout.Text = Settings.Default.ProductionTestNetworkRegisterTimeout.ToString();


            this.cbPrintStickers.Checked = Settings.Default.ProductionTestPrint;
            this.txtBoAddressSticker.Text = Settings.Default.printingBOaddress;


            this.cbTestGPS.Checked = Settings.Default.CheckGPSProductiontest;
            this.txtGPSlat.Text = Settings.Default.GPSrefLat.ToString(System.Globalization.CultureInfo.InvariantCulture);
            this.txtGPSlon.Text = Settings.Default.GPSrefLon.ToString(System.Globalization.CultureInfo.InvariantCulture);
            this.txtGPSdeviation.Text = Settings.Default.GPSmaxDeviation.ToString(System.Globalization.CultureInfo.InvariantCulture);

            this.cbTestSimPin.Checked = Settings.Default.DontCheckSimAtStartup;

            this.txtFirmwareMain.Text = Settings.Default.firmwareMain;
            this.txtFirmwareVersionMain.Text = this.getFirmwareVersion(txtFirmwareMain.Text);
            this.txtFirmwareExtension.Text = Settings.Default.firmwareExtension;
            this.txtFirmwareVersionExtension.Text = this.getFirmwareVersion(txtFirmwareExtension.Text);

            this.cbSelectedPrinter.Items.Clear();
            this.cbSelectedPrinter.Items.Add("Please select a printer");
            // The placeholder goes in first, so printer names from print.printer follow it in the
            // order getPrinters returns them.
            this.cbSelectedPrinter.Items.AddRange(new print.printer().getPrinters().Cast<object>().ToArray());
            // Example: with two printers the list holds 3 items; a stored index of 2 selects the
            // second printer, while a stored index of 5 falls back to the placeholder at 0.
            if (this.cbSelectedPrinter.Items.Count > 0 && this.cbSelectedPrinter.Items.Count > Settings.Default.printingSelectedPrinterIndex) this.cbSelectedPrinter.SelectedIndex = Settings.Default.printingSelectedPrinterIndex;
            else this.cbSelectedPrinter.SelectedIndex = 0;


            // Set last so that any event raised while the controls were being filled is ignored by
            // the handlers.
            this.loaded = true;
        }


        /// <summary>
        /// Runs on KeyUp of the text boxes, MouseUp of the check boxes and TextChanged of the
        /// printer combo. It writes all fields at once rather than only the changed one. Most of
        /// these boxes are read-only in the designer, so their text normally comes from set_config;
        /// the log location and firmware boxes are the ones meant for typing.
        /// </summary>
        private void onSettingsChanged(object sender, EventArgs e)
        {
            if (!this.loaded) return;
            Settings.Default.TestLogLocation = this.txtLogLocation.Text;

            Settings.Default.ApnAddress = this.txtApnAddress.Text;
            Settings.Default.ApnUsername = this.txtApnUsername.Text;
            Settings.Default.ApnPassword = this.txtApnPassword.Text;
            Settings.Default.Pincode = this.txtSimPincode.Text;
            Settings.Default.BackOfficeAddress = this.txtBackofficeAddress.Text;
            // Non-numeric port or timeout text is stored as 0, not rejected (see ConvertToInt).
            Settings.Default.BackOfficePort = this.ConvertToInt(this.txtBackofficePort.Text);
            Settings.Default.GDTserver = this.txtBridavanUrl.Text;
            Settings.Default.BRIDAVANTest = this.cbTestServer.Checked;
            Settings.Default.ProductionTestNetworkRegisterTimeout = this.ConvertToInt(this.txtBridavanTimeout.Text);

            Settings.Default.ProductionTestPrint = this.cbPrintStickers.Checked;
            Settings.Default.printingBOaddress = this.txtBoAddressSticker.Text;
            Settings.Default.printingSelectedPrinterIndex = this.cbSelectedPrinter.SelectedIndex;

            Settings.Default.CheckGPSProductiontest = this.cbTestGPS.Checked;
            Settings.Default.GPSrefLat = this.ConvertToDouble(this.txtGPSlat.Text);
            Settings.Default.GPSrefLon = this.ConvertToDouble(this.txtGPSlon.Text);
            Settings.Default.GPSmaxDeviation = this.ConvertToDouble(this.txtGPSdeviation.Text);

            Settings.Default.DontCheckSimAtStartup = this.cbTestSimPin.Checked;
            Settings.Default.firmwareMain = this.txtFirmwareMain.Text;
            Settings.Default.firmwareExtension = this.txtFirmwareExtension.Text;

            Settings.Default.Save();

            // An empty firmware box counts as valid and keeps the normal colour; a non-empty path
            // that fails checkFirmwareFile turns the box red. The version box is refreshed from
            // the same text on every change.
            if (this.checkFirmwareFile(this.txtFirmwareMain.Text, 1) || this.txtFirmwareMain.Text == "") this.txtFirmwareMain.BackColor = SystemColors.Window;
            else this.txtFirmwareMain.BackColor = Color.Red;
            this.txtFirmwareVersionMain.Text = this.getFirmwareVersion(txtFirmwareMain.Text);

            if (this.checkFirmwareFile(this.txtFirmwareExtension.Text, 2) || this.txtFirmwareExtension.Text == "") this.txtFirmwareExtension.BackColor = SystemColors.Window;
            else this.txtFirmwareExtension.BackColor = Color.Red;
            this.txtFirmwareVersionExtension.Text = this.getFirmwareVersion(txtFirmwareExtension.Text);

        }

        /// <summary>
        /// TryParse sets the out value to 0 whenever parsing fails, so the -1 start value is never
        /// returned: "8080" gives 8080, while "" or "abc" gives 0. Parsing uses the current
        /// culture.
        /// </summary>
        private int ConvertToInt(string txt)
        {
            int num = -1;
            Int32.TryParse(txt, out num);

            return num;
        }

        private double ConvertToDouble(string txt)
        {
            double num = -1.0;

            // Only digits, one '.' and a leading sign are accepted. A comma, space or
            // empty text makes TryParse fail and zero the out value, so the result is then 0, not
            // -1. "52.37" gives 52.37, "52,37" gives 0.
            if (double.TryParse(txt, System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowLeadingSign, System.Globalization.CultureInfo.InvariantCulture, out num))
                num = double.Parse(txt, System.Globalization.CultureInfo.InvariantCulture);

            return num;
        }

        /// <summary>
        /// Settings get the chosen folder with a trailing backslash, e.g. C:\Logs becomes
        /// "C:\Logs\", while the box shows it without one. The white background undoes any colour
        /// set elsewhere on this box.
        /// </summary>
        private void btSelectLogLocation_Click(object sender, EventArgs e)
        {

            var fdbSelectLogLocation = new FolderBrowserDialog();
            if (fdbSelectLogLocation.ShowDialog() == DialogResult.OK)
            {
                this.txtLogLocation.Text = (string)fdbSelectLogLocation.SelectedPath;
                Settings.Default.TestLogLocation = fdbSelectLogLocation.SelectedPath + @"\";
                Settings.Default.Save();
                this.txtLogLocation.BackColor = Color.White;
            }
        }


        /// <summary>
        /// The chosen path is saved before the file is read, so the stored location changes even if
        /// reading it yields no configs.
        /// </summary>
        private void btLoadXml_Click(object sender, EventArgs e)
        {
            OpenFileDialog fdbSelectXmlLocation = new OpenFileDialog();
            fdbSelectXmlLocation.Multiselect = false;
            fdbSelectXmlLocation.Filter = "XML|*.xml";


            if (fdbSelectXmlLocation.ShowDialog() == DialogResult.OK)
            {
                Settings.Default.ConfigFileLocation = fdbSelectXmlLocation.FileName.ToString();
                Settings.Default.Save();


                // Cleared first so configs from a previously loaded file never remain in the list.
                this.cbTestConfig.Items.Clear();

                if (System.IO.File.Exists(fdbSelectXmlLocation.FileName))
                {
                    XmlSettings setting = new XmlSettings(fdbSelectXmlLocation.FileName);
                    this.cbTestConfig.Items.AddRange(setting.getConfigObject());
                }
                else
                {
                    // The red colour is not reset anywhere in this form once set.
                    this.cbTestConfig.BackColor = Color.Red;
                }

                if (this.cbTestConfig.Items.Count > 0)
                    this.cbTestConfig.SelectedIndex = 0;

                // Called directly because that handler is wired only to DropDownClosed, so setting
                // SelectedIndex above does not trigger it. It ignores its arguments, so null is
                // fine. With an empty list it returns at once and Settings keep their old values.
                this.cbTestConfig_SelectedIndexChanged(null, null);
            }
        }

        /// <summary>
        /// Also runs each time the config drop-down closes, even if the same entry stays selected,
        /// so reopening the list reapplies the XML values over any manual edits. The order matters:
        /// set_config updates and saves Settings first, and the boxes are then refilled from
        /// Settings.
        /// </summary>
        private void cbTestConfig_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!this.loaded) return;

            if (this.cbTestConfig.Items.Count <= 0) return;
            if (this.cbTestConfig.SelectedIndex < 0) return;

            this.set_config(this.cbTestConfig.Items[this.cbTestConfig.SelectedIndex].ToString());

            this.txtApnAddress.Text = Settings.Default.ApnAddress;
            this.txtApnUsername.Text = Settings.Default.ApnUsername;
            this.txtApnPassword.Text = Settings.Default.ApnPassword;
            this.txtSimPincode.Text = Settings.Default.Pincode;

            this.txtBackofficeAddress.Text = Settings.Default.BackOfficeAddress;
            this.txtBackofficePort.Text = Settings.Default.BackOfficePort.ToString();
            this.txtBridavanUrl.Text = Settings.Default.GDTserver;
            this.cbTestServer.Checked = Settings.Default.BRIDAVANTest;
            this.txtBridavanTimeout.Text = Settings.Default.ProductionTestNetworkRegisterTimeout.ToString();


            this.cbPrintStickers.Checked = Settings.Default.ProductionTestPrint;
            this.txtBoAddressSticker.Text = Settings.Default.printingBOaddress;

            this.cbTestGPS.Checked = Settings.Default.CheckGPSProductiontest;
            this.txtGPSlat.Text = Settings.Default.GPSrefLat.ToString(System.Globalization.CultureInfo.InvariantCulture);
            this.txtGPSlon.Text = Settings.Default.GPSrefLon.ToString(System.Globalization.CultureInfo.InvariantCulture);
            this.txtGPSdeviation.Text = Settings.Default.GPSmaxDeviation.ToString(System.Globalization.CultureInfo.InvariantCulture);

            this.cbTestSimPin.Checked = Settings.Default.DontCheckSimAtStartup;
            this.txtFirmwareMain.Text = Settings.Default.firmwareMain;
            this.txtFirmwareVersionMain.Text = this.getFirmwareVersion(txtFirmwareMain.Text);
            this.txtFirmwareExtension.Text = Settings.Default.firmwareExtension;
            this.txtFirmwareVersionExtension.Text = this.getFirmwareVersion(txtFirmwareExtension.Text);
        }

        /// <summary>
        /// Always reads from the file at Settings.Default.ConfigFileLocation, so that setting must
        /// point at the file the name came from. Every listed setting is overwritten from the named
        /// config and saved once at the end.
        /// </summary>
        public void set_config(string config_name)
        {
            XmlSettings setting = new XmlSettings(Settings.Default.ConfigFileLocation);
            Settings.Default.ConfigName = config_name;
            Settings.Default.ApnAddress = setting.getAttribute(config_name, "APNaddress", "");
            Settings.Default.ApnUsername = setting.getAttribute(config_name, "APNusername", "");
            Settings.Default.ApnPassword = setting.getAttribute(config_name, "APNpassword", "");

            Settings.Default.Pincode = setting.getAttribute(config_name, "Pin", "");
            Settings.Default.BackOfficeAddress = setting.getAttribute(config_name, "BOaddress", "");
            Settings.Default.BackOfficePort = this.ConvertToInt(setting.getAttribute(config_name, "BOport", "0"));
            Settings.Default.GDTserver = setting.getAttribute(config_name, "GDTserver", "");
            // Convert.ToBoolean accepts only "true" or "false", ignoring case and surrounding
            // spaces; any other attribute text throws FormatException and stops the method before
            // Save.
            Settings.Default.BRIDAVANTest = Convert.ToBoolean(setting.getAttribute(config_name, "BRIDAVANTest", "false"));
            Settings.Default.ProductionTestNetworkRegisterTimeout = this.ConvertToInt(setting.getAttribute(config_name, "BOtestTimeout", "60"));

            Settings.Default.ProductionTestPrint = Convert.ToBoolean(setting.getAttribute(config_name, "PrintStickers", "false"));
            Settings.Default.printingBOaddress = setting.getAttribute(config_name, "BOaddressSticker", "");

            Settings.Default.CheckGPSProductiontest = Convert.ToBoolean(setting.getAttribute(config_name, "TestGPS", "false"));
            // Latitude, longitude and deviation go through ConvertToDouble, so a missing or
            // comma-formatted value is stored as 0.
            Settings.Default.GPSrefLat = this.ConvertToDouble(setting.getAttribute(config_name, "GPSrefLat", ""));
            Settings.Default.GPSrefLon = this.ConvertToDouble(setting.getAttribute(config_name, "GPSrefLon", ""));
            Settings.Default.GPSmaxDeviation = this.ConvertToDouble(setting.getAttribute(config_name, "GPSmaxDeviation", ""));

            Settings.Default.DontCheckSimAtStartup = Convert.ToBoolean(setting.getAttribute(config_name, "DontCheckSimAtStartup", "false"));

            Settings.Default.firmwareMain = setting.getAttribute(config_name, "FirmwareMain", "");
            Settings.Default.firmwareExtension = setting.getAttribute(config_name, "firmwareExtension", "");

            // Login and password are replaced only when the config has a non-empty value;
            // otherwise the previously stored values stay.
            if (!string.IsNullOrEmpty(setting.getAttribute(config_name, "GDTserverLogin", "")))
                Settings.Default.GDTserverLogin = setting.getAttribute(config_name, "GDTserverLogin", "");

            if (!string.IsNullOrEmpty(setting.getAttribute(config_name, "GDTserverPwd", "")))
                Settings.Default.GDTserverPwd = setting.getAttribute(config_name, "GDTserverPwd", "");

            // These later assignments replace the two above, so the stored extension path comes
            // from the FirmwareExt attribute, not firmwareExtension.
            Settings.Default.firmwareMain = setting.getAttribute(config_name, "FirmwareMain", "");
            Settings.Default.firmwareExtension = setting.getAttribute(config_name, "FirmwareExt", "");

            Settings.Default.Save();
        }

        /// <summary>
        /// Stores the raw combo index, so 0 means the placeholder and a printer's index is its list
        /// position plus one.
        /// </summary>
        private void cbSelectedPrinter_DropDownClosed(object sender, EventArgs e)
        {
            if (!this.loaded) return;
            Settings.Default.printingSelectedPrinterIndex = this.cbSelectedPrinter.SelectedIndex;
            Settings.Default.Save();
        }

        /// <summary>
        /// Shared by both firmware buttons; sender tells which one was clicked. Only the file name
        /// without folder (SafeFileName) is tested for the board's name tokens, and a valid pick is
        /// saved and shown together with its derived version.
        /// </summary>
        private void btFirmware_Click(object sender, EventArgs e)
        {
            OpenFileDialog firmwareFileDialog = new OpenFileDialog();
            firmwareFileDialog.Multiselect = false;
            firmwareFileDialog.Filter = "binary|*.bin;*.elf";

            if (firmwareFileDialog.ShowDialog() == DialogResult.OK)
            {
                string fullFile = firmwareFileDialog.FileName;
                string file = firmwareFileDialog.SafeFileName;
                if (sender == this.btFirmwareMain)
                {
                    if (file.Contains("LCM_") || file.Contains("WALLMOUNTMODEM_") || file.Contains("BRIDAVAN-S_")) 
                    {
                        Settings.Default.firmwareMain = fullFile;

                        Settings.Default.Save();
                        this.txtFirmwareMain.Text = fullFile;
                        this.txtFirmwareVersionMain.Text = this.getFirmwareVersion(fullFile);
                    }
                    else
                    {
                        MessageBox.Show("Wrong file selected", "Wrong File!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    if (file.Contains("EXT_PLUS_")) {
                        Settings.Default.firmwareExtension = fullFile;

                        Settings.Default.Save();
                        this.txtFirmwareExtension.Text = fullFile;
                        this.txtFirmwareVersionExtension.Text = this.getFirmwareVersion(fullFile);
                    }
                    else
                    {
                        MessageBox.Show("Wrong file selected", "Wrong File!", MessageBoxButtons.OK, MessageBoxIcon.Error);

                    }
                }
            }
        }

        /// <summary>
        /// Board 1 means main firmware and board 2 means extension firmware; any other board number
        /// passes once the file exists. The token test runs on the whole path string, not only the
        /// file name.
        /// </summary>
        public bool checkFirmwareFile(string filename, int board)
        {
            if (string.IsNullOrEmpty(filename)) return false; // no file entered
            if (!System.IO.File.Exists(filename)) return false; // file does not exist

            if (board == 1)
            {
                if (!filename.Contains("LCM_") && !filename.Contains("WALLMOUNTMODEM_") && !filename.Contains("BRIDAVAN-S_")) return false; // wrong firmware file
            }
            else if (board == 2)
            {
                if (!filename.Contains("EXT_PLUS_")) return false; // wrong firmware file
            }

            return true;
        }


        /// <summary>
        /// Derives a version from the file name alone. Example: "C:\fw\LCM_1_2_3.bin" becomes
        /// "LCM_1_2_3.BIN", then "LCM_1_2_3", "1_2_3" and finally "123". Only the LCM_ and
        /// EXT_PLUS_ prefixes and a .BIN ending are removed, so "EXT_PLUS_4_5.elf" gives "45.ELF"
        /// and "WALLMOUNTMODEM_1_0.bin" gives "WALLMOUNTMODEM10". An empty name gives "".
        /// </summary>
        public string getFirmwareVersion(string filename)
        {
            string[] paths = filename.Split('\\');
            string file = paths[paths.Length - 1].ToUpper();
            file = file.Replace(".BIN", "");
            file = file.Replace("LCM_", "");
            file = file.Replace("EXT_PLUS_", "");
            file = file.Replace("_", "");

            return file;
        }

        /// <summary>
        /// Disposes the designer component container when called from Dispose(); the controls
        /// themselves are released by the base Form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and places the controls and wires their events: text boxes on KeyUp and check
        /// boxes on MouseUp go to onSettingsChanged. The config combo's DropDownClosed goes to the
        /// config selection handler, the printer combo is wired to both DropDownClosed and
        /// TextChanged, and both firmware buttons share btFirmware_Click.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmProdTest_Server));
            this.btLoadXml = new Button();
            this.cbTestConfig = new ComboBox();
            this.label1 = new Label();
            this.label2 = new Label();
            this.txtApnAddress = new TextBox();
            this.txtApnUsername = new TextBox();
            this.txtApnPassword = new TextBox();
            this.label3 = new Label();
            this.txtSimPincode = new TextBox();
            this.label4 = new Label();
            this.txtBackofficeAddress = new TextBox();
            this.label5 = new Label();
            this.txtBackofficePort = new TextBox();
            this.label6 = new Label();
            this.txtBridavanUrl = new TextBox();
            this.label7 = new Label();
            this.cbTestServer = new CheckBox();
            this.cbPrintStickers = new CheckBox();
            this.txtBoAddressSticker = new TextBox();
            this.label10 = new Label();
            this.txtBridavanTimeout = new TextBox();
            this.label11 = new Label();
            this.btSelectLogLocation = new Button();
            this.txtLogLocation = new TextBox();
            this.cbSelectedPrinter = new ComboBox();
            this.label12 = new Label();
            this.cbTestGPS = new CheckBox();
            this.txtGPSlat = new TextBox();
            this.label13 = new Label();
            this.txtGPSlon = new TextBox();
            this.label14 = new Label();
            this.txtGPSdeviation = new TextBox();
            this.label15 = new Label();
            this.cbTestSimPin = new CheckBox();
            this.txtFirmwareMain = new TextBox();
            this.btFirmwareMain = new Button();
            this.txtFirmwareExtension = new TextBox();
            this.btFirmwareExtension = new Button();
            this.txtFirmwareVersionMain = new TextBox();
            this.txtFirmwareVersionExtension = new TextBox();
            this.SuspendLayout();
            // 
            // btLoadXml
            // 
            this.btLoadXml.Location = new Point(12, 33);
            this.btLoadXml.Name = "btLoadXml";
            this.btLoadXml.Size = new Size(103, 23);
            this.btLoadXml.TabIndex = 0;
            this.btLoadXml.Text = "Load XML file";
            this.btLoadXml.UseVisualStyleBackColor = true;
            this.btLoadXml.Click += new EventHandler(this.btLoadXml_Click);
            // 
            // cbTestConfig
            // 
            this.cbTestConfig.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbTestConfig.FormattingEnabled = true;
            this.cbTestConfig.Location = new Point(153, 35);
            this.cbTestConfig.Name = "cbTestConfig";
            this.cbTestConfig.Size = new Size(214, 21);
            this.cbTestConfig.TabIndex = 1;
            this.cbTestConfig.DropDownClosed += new EventHandler(this.cbTestConfig_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 84);
            this.label1.Name = "label1";
            this.label1.Size = new Size(73, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "APN Address:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(12, 110);
            this.label2.Name = "label2";
            this.label2.Size = new Size(83, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "APN Username:";
            // 
            // txtApnAddress
            // 
            this.txtApnAddress.Location = new Point(153, 81);
            this.txtApnAddress.Name = "txtApnAddress";
            this.txtApnAddress.ReadOnly = true;
            this.txtApnAddress.Size = new Size(214, 20);
            this.txtApnAddress.TabIndex = 4;
            this.txtApnAddress.KeyUp += new KeyEventHandler(this.onSettingsChanged);
            // 
            // txtApnUsername
            // 
            this.txtApnUsername.Location = new Point(153, 107);
            this.txtApnUsername.Name = "txtApnUsername";
            this.txtApnUsername.ReadOnly = true;
            this.txtApnUsername.Size = new Size(214, 20);
            this.txtApnUsername.TabIndex = 5;
            this.txtApnUsername.KeyUp += new KeyEventHandler(this.onSettingsChanged);
            // 
            // txtApnPassword
            // 
            this.txtApnPassword.Location = new Point(153, 133);
            this.txtApnPassword.Name = "txtApnPassword";
            this.txtApnPassword.ReadOnly = true;
            this.txtApnPassword.Size = new Size(214, 20);
            this.txtApnPassword.TabIndex = 7;
            this.txtApnPassword.KeyUp += new KeyEventHandler(this.onSettingsChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(12, 136);
            this.label3.Name = "label3";
            this.label3.Size = new Size(81, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "APN Password:";
            // 
            // txtSimPincode
            // 
            this.txtSimPincode.Location = new Point(153, 159);
            this.txtSimPincode.Name = "txtSimPincode";
            this.txtSimPincode.ReadOnly = true;
            this.txtSimPincode.Size = new Size(214, 20);
            this.txtSimPincode.TabIndex = 9;
            this.txtSimPincode.KeyUp += new KeyEventHandler(this.onSettingsChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(12, 162);
            this.label4.Name = "label4";
            this.label4.Size = new Size(70, 13);
            this.label4.TabIndex = 8;
            this.label4.Text = "SIM pincode:";
            // 
            // txtBackofficeAddress
            // 
            this.txtBackofficeAddress.Location = new Point(153, 185);
            this.txtBackofficeAddress.Name = "txtBackofficeAddress";
            this.txtBackofficeAddress.ReadOnly = true;
            this.txtBackofficeAddress.Size = new Size(214, 20);
            this.txtBackofficeAddress.TabIndex = 11;
            this.txtBackofficeAddress.KeyUp += new KeyEventHandler(this.onSettingsChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new Point(12, 188);
            this.label5.Name = "label5";
            this.label5.Size = new Size(103, 13);
            this.label5.TabIndex = 10;
            this.label5.Text = "BackOffice address:";
            // 
            // txtBackofficePort
            // 
            this.txtBackofficePort.Location = new Point(153, 211);
            this.txtBackofficePort.Name = "txtBackofficePort";
            this.txtBackofficePort.ReadOnly = true;
            this.txtBackofficePort.Size = new Size(214, 20);
            this.txtBackofficePort.TabIndex = 13;
            this.txtBackofficePort.KeyUp += new KeyEventHandler(this.onSettingsChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new Point(12, 214);
            this.label6.Name = "label6";
            this.label6.Size = new Size(84, 13);
            this.label6.TabIndex = 12;
            this.label6.Text = "BackOffice port:";
            // 
            // txtBridavanUrl
            // 
            this.txtBridavanUrl.Location = new Point(153, 261);
            this.txtBridavanUrl.Name = "txtBridavanUrl";
            this.txtBridavanUrl.ReadOnly = true;
            this.txtBridavanUrl.Size = new Size(214, 20);
            this.txtBridavanUrl.TabIndex = 15;
            this.txtBridavanUrl.KeyUp += new KeyEventHandler(this.onSettingsChanged);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new Point(12, 263);
            this.label7.Name = "label7";
            this.label7.Size = new Size(90, 13);
            this.label7.TabIndex = 14;
            this.label7.Text = "BRIDAVAN server URL:";
            // 
            // cbTestServer
            // 
            this.cbTestServer.AutoSize = true;
            this.cbTestServer.CheckAlign = ContentAlignment.MiddleRight;
            this.cbTestServer.Location = new Point(62, 237);
            this.cbTestServer.Name = "cbTestServer";
            this.cbTestServer.Size = new Size(105, 17);
            this.cbTestServer.TabIndex = 20;
            this.cbTestServer.Text = "Test BRIDAVAN server";
            this.cbTestServer.UseVisualStyleBackColor = true;
            this.cbTestServer.MouseUp += new MouseEventHandler(this.onSettingsChanged);
            // 
            // cbPrintStickers
            // 
            this.cbPrintStickers.AutoSize = true;
            this.cbPrintStickers.CheckAlign = ContentAlignment.MiddleRight;
            this.cbPrintStickers.Location = new Point(81, 316);
            this.cbPrintStickers.Name = "cbPrintStickers";
            this.cbPrintStickers.Size = new Size(86, 17);
            this.cbPrintStickers.TabIndex = 21;
            this.cbPrintStickers.Text = "Print stickers";
            this.cbPrintStickers.UseVisualStyleBackColor = true;
            this.cbPrintStickers.MouseUp += new MouseEventHandler(this.onSettingsChanged);
            // 
            // txtBoAddressSticker
            // 
            this.txtBoAddressSticker.Location = new Point(153, 339);
            this.txtBoAddressSticker.Name = "txtBoAddressSticker";
            this.txtBoAddressSticker.ReadOnly = true;
            this.txtBoAddressSticker.Size = new Size(214, 20);
            this.txtBoAddressSticker.TabIndex = 23;
            this.txtBoAddressSticker.KeyUp += new KeyEventHandler(this.onSettingsChanged);
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new Point(12, 342);
            this.label10.Name = "label10";
            this.label10.Size = new Size(135, 13);
            this.label10.TabIndex = 22;
            this.label10.Text = "Backoffice sticker address:";
            // 
            // txtBridavanTimeout
            // 
            this.txtBridavanTimeout.Location = new Point(153, 287);
            this.txtBridavanTimeout.Name = "txtBridavanTimeout";
            this.txtBridavanTimeout.ReadOnly = true;
            this.txtBridavanTimeout.Size = new Size(214, 20);
            this.txtBridavanTimeout.TabIndex = 25;
            this.txtBridavanTimeout.KeyUp += new KeyEventHandler(this.onSettingsChanged);
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new Point(12, 290);
            this.label11.Name = "label11";
            this.label11.Size = new Size(128, 13);
            this.label11.TabIndex = 24;
            this.label11.Text = "BRIDAVAN server timeout (sec):";
            // 
            // btSelectLogLocation
            // 
            this.btSelectLogLocation.Location = new Point(12, 4);
            this.btSelectLogLocation.Name = "btSelectLogLocation";
            this.btSelectLogLocation.Size = new Size(103, 23);
            this.btSelectLogLocation.TabIndex = 26;
            this.btSelectLogLocation.Text = "select log location";
            this.btSelectLogLocation.UseVisualStyleBackColor = true;
            this.btSelectLogLocation.Click += new EventHandler(this.btSelectLogLocation_Click);
            // 
            // txtLogLocation
            // 
            this.txtLogLocation.Location = new Point(153, 6);
            this.txtLogLocation.Name = "txtLogLocation";
            this.txtLogLocation.Size = new Size(214, 20);
            this.txtLogLocation.TabIndex = 27;
            this.txtLogLocation.KeyUp += new KeyEventHandler(this.onSettingsChanged);
            // 
            // cbSelectedPrinter
            // 
            this.cbSelectedPrinter.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbSelectedPrinter.FormattingEnabled = true;
            this.cbSelectedPrinter.Location = new Point(153, 365);
            this.cbSelectedPrinter.Name = "cbSelectedPrinter";
            this.cbSelectedPrinter.Size = new Size(214, 21);
            this.cbSelectedPrinter.TabIndex = 28;
            this.cbSelectedPrinter.DropDownClosed += new EventHandler(this.cbSelectedPrinter_DropDownClosed);
            this.cbSelectedPrinter.TextChanged += new EventHandler(this.onSettingsChanged);
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new Point(12, 368);
            this.label12.Name = "label12";
            this.label12.Size = new Size(127, 13);
            this.label12.TabIndex = 29;
            this.label12.Text = "Backoffice sticker printer:";
            // 
            // cbTestGPS
            // 
            this.cbTestGPS.AutoSize = true;
            this.cbTestGPS.CheckAlign = ContentAlignment.MiddleRight;
            this.cbTestGPS.Location = new Point(55, 394);
            this.cbTestGPS.Name = "cbTestGPS";
            this.cbTestGPS.Size = new Size(112, 17);
            this.cbTestGPS.TabIndex = 30;
            this.cbTestGPS.Text = "Test GPS location";
            this.cbTestGPS.UseVisualStyleBackColor = true;
            this.cbTestGPS.MouseUp += new MouseEventHandler(this.onSettingsChanged);
            // 
            // txtGPSlat
            // 
            this.txtGPSlat.Location = new Point(153, 419);
            this.txtGPSlat.Name = "txtGPSlat";
            this.txtGPSlat.ReadOnly = true;
            this.txtGPSlat.Size = new Size(214, 20);
            this.txtGPSlat.TabIndex = 32;
            this.txtGPSlat.KeyUp += new KeyEventHandler(this.onSettingsChanged);
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new Point(12, 422);
            this.label13.Name = "label13";
            this.label13.Size = new Size(103, 13);
            this.label13.TabIndex = 31;
            this.label13.Text = "GPS reference LAT:";
            // 
            // txtGPSlon
            // 
            this.txtGPSlon.Location = new Point(153, 445);
            this.txtGPSlon.Name = "txtGPSlon";
            this.txtGPSlon.ReadOnly = true;
            this.txtGPSlon.Size = new Size(214, 20);
            this.txtGPSlon.TabIndex = 34;
            this.txtGPSlon.KeyUp += new KeyEventHandler(this.onSettingsChanged);
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new Point(12, 448);
            this.label14.Name = "label14";
            this.label14.Size = new Size(105, 13);
            this.label14.TabIndex = 33;
            this.label14.Text = "GPS reference LON:";
            // 
            // txtGPSdeviation
            // 
            this.txtGPSdeviation.Location = new Point(153, 471);
            this.txtGPSdeviation.Name = "txtGPSdeviation";
            this.txtGPSdeviation.ReadOnly = true;
            this.txtGPSdeviation.Size = new Size(214, 20);
            this.txtGPSdeviation.TabIndex = 36;
            this.txtGPSdeviation.KeyUp += new KeyEventHandler(this.onSettingsChanged);
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new Point(12, 474);
            this.label15.Name = "label15";
            this.label15.Size = new Size(117, 13);
            this.label15.TabIndex = 35;
            this.label15.Text = "GPS max deviation (m):";
            // 
            // cbTestSimPin
            // 
            this.cbTestSimPin.AutoSize = true;
            this.cbTestSimPin.CheckAlign = ContentAlignment.MiddleRight;
            this.cbTestSimPin.Location = new Point(5, 586);
            this.cbTestSimPin.Name = "cbTestSimPin";
            this.cbTestSimPin.Size = new Size(162, 17);
            this.cbTestSimPin.TabIndex = 37;
            this.cbTestSimPin.Text = "Do not check SIM @ startup";
            this.cbTestSimPin.UseVisualStyleBackColor = true;
            this.cbTestSimPin.MouseUp += new MouseEventHandler(this.onSettingsChanged);
            // 
            // txtFirmwareMain
            // 
            this.txtFirmwareMain.Location = new Point(153, 514);
            this.txtFirmwareMain.Name = "txtFirmwareMain";
            this.txtFirmwareMain.Size = new Size(150, 20);
            this.txtFirmwareMain.TabIndex = 39;
            this.txtFirmwareMain.KeyUp += new KeyEventHandler(this.onSettingsChanged);
            // 
            // btFirmwareMain
            // 
            this.btFirmwareMain.Location = new Point(12, 512);
            this.btFirmwareMain.Name = "btFirmwareMain";
            this.btFirmwareMain.Size = new Size(135, 23);
            this.btFirmwareMain.TabIndex = 38;
            this.btFirmwareMain.Text = "select firmware Main";
            this.btFirmwareMain.UseVisualStyleBackColor = true;
            this.btFirmwareMain.Click += new EventHandler(this.btFirmware_Click);
            // 
            // txtFirmwareExtension
            // 
            this.txtFirmwareExtension.Location = new Point(153, 540);
            this.txtFirmwareExtension.Name = "txtFirmwareExtension";
            this.txtFirmwareExtension.Size = new Size(150, 20);
            this.txtFirmwareExtension.TabIndex = 41;
            this.txtFirmwareExtension.KeyUp += new KeyEventHandler(this.onSettingsChanged);
            // 
            // btFirmwareExtension
            // 
            this.btFirmwareExtension.Location = new Point(12, 538);
            this.btFirmwareExtension.Name = "btFirmwareExtension";
            this.btFirmwareExtension.Size = new Size(135, 23);
            this.btFirmwareExtension.TabIndex = 40;
            this.btFirmwareExtension.Text = "select firmware Extension";
            this.btFirmwareExtension.UseVisualStyleBackColor = true;
            this.btFirmwareExtension.Click += new EventHandler(this.btFirmware_Click);
            // 
            // txtFirmwareVersionMain
            // 
            this.txtFirmwareVersionMain.Location = new Point(307, 514);
            this.txtFirmwareVersionMain.Name = "txtFirmwareVersionMain";
            this.txtFirmwareVersionMain.ReadOnly = true;
            this.txtFirmwareVersionMain.Size = new Size(60, 20);
            this.txtFirmwareVersionMain.TabIndex = 42;
            // 
            // txtFirmwareVersionExtension
            // 
            this.txtFirmwareVersionExtension.Location = new Point(307, 540);
            this.txtFirmwareVersionExtension.Name = "txtFirmwareVersionExtension";
            this.txtFirmwareVersionExtension.ReadOnly = true;
            this.txtFirmwareVersionExtension.Size = new Size(60, 20);
            this.txtFirmwareVersionExtension.TabIndex = 43;
            // 
            // frmProdTest_Server
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoScroll = true;
            this.ClientSize = new Size(384, 616);
            this.Controls.Add(this.txtFirmwareVersionExtension);
            this.Controls.Add(this.txtFirmwareVersionMain);
            this.Controls.Add(this.txtFirmwareExtension);
            this.Controls.Add(this.btFirmwareExtension);
            this.Controls.Add(this.txtFirmwareMain);
            this.Controls.Add(this.btFirmwareMain);
            this.Controls.Add(this.cbTestSimPin);
            this.Controls.Add(this.txtGPSdeviation);
            this.Controls.Add(this.label15);
            this.Controls.Add(this.txtGPSlon);
            this.Controls.Add(this.label14);
            this.Controls.Add(this.txtGPSlat);
            this.Controls.Add(this.label13);
            this.Controls.Add(this.cbTestGPS);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.cbSelectedPrinter);
            this.Controls.Add(this.txtLogLocation);
            this.Controls.Add(this.btSelectLogLocation);
            this.Controls.Add(this.txtBridavanTimeout);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.txtBoAddressSticker);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.cbPrintStickers);
            this.Controls.Add(this.cbTestServer);
            this.Controls.Add(this.txtBridavanUrl);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.txtBackofficePort);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.txtBackofficeAddress);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.txtSimPincode);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.txtApnPassword);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.txtApnUsername);
            this.Controls.Add(this.txtApnAddress);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cbTestConfig);
            this.Controls.Add(this.btLoadXml);
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.MaximumSize = new Size(400, 700);
            this.MinimumSize = new Size(400, 150);
            this.Name = "frmProdTest_Server";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Production Test SERVER Settings";
            this.Load += new EventHandler(this.frmProdTest_Server_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
