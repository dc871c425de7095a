using ServiceTool.Ralrarex_Communication;
using ServiceTool.FileHandling;
using ServiceTool.Logging;
using ServiceTool.ProductionTest;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ServiceTool
{
    partial class BaseForm
    {
        private log LOG = new log("ErrorLog");
        private bool ModemConnectionStatus = false;
        private RefBaro baro = new RefBaro();
        private communication_log commLog = new communication_log();

        public Logger[] loggers = new Logger[] { new Logger(1), new Logger(2), new Logger(3), new Logger(4), new Logger(5), new Logger(6) };

        private bool DataReceivedAfterAck = false;

        // parameter to access 
        private long HandmatigeParameterID = -1;

        // interface parts for dataloggers
        private Panel[] Logger_info = new Panel[] { new Panel(), new Panel(), new Panel(), new Panel(), new Panel(), new Panel() };
        private TextBox[] txtLoggerSerial = new TextBox[] { new TextBox(), new TextBox(), new TextBox(), new TextBox(), new TextBox(), new TextBox() };
        private TextBox[] txtLoggerLocation = new TextBox[] { new TextBox(), new TextBox(), new TextBox(), new TextBox(), new TextBox(), new TextBox() };
        private TextBox[] txtLoggerStatus = new TextBox[] { new TextBox(), new TextBox(), new TextBox(), new TextBox(), new TextBox(), new TextBox() };
        private TextBox[] txtLoggerSampleRate = new TextBox[] { new TextBox(), new TextBox(), new TextBox(), new TextBox(), new TextBox(), new TextBox() };
        private TextBox[] txtLoggerFirmwareVersion = new TextBox[] { new TextBox(), new TextBox(), new TextBox(), new TextBox(), new TextBox(), new TextBox() };
        private TextBox[] txtLoggerBattery = new TextBox[] { new TextBox(), new TextBox(), new TextBox(), new TextBox(), new TextBox(), new TextBox() };
        private Button[] btnLoggerData = new Button[] { new Button(), new Button(), new Button(), new Button(), new Button(), new Button() };
        public ProgressBar[] pbReadingLoggerData = new ProgressBar[] { new ProgressBar(), new ProgressBar(), new ProgressBar(), new ProgressBar(), new ProgressBar(), new ProgressBar() };

        // interface items for prosuction test
        private CheckBox[] cbProdTestLoggerEnabled = new CheckBox[6];

        //baro ref sensor panel
        private Panel pnlBaroRefSettings = new Panel();
        private ComboBox cbBaroRefComPorts = new ComboBox();
        private Button btnBaroRefComTest = new Button();
        private TextBox txtBaroRefLastValue = new TextBox();
        private TextBox txtProductionTestBaroRefValue = new TextBox();
        private CheckBox cbMinMaxAsBaroToleranceWithBaroRef = new CheckBox();
        private TextBox txtMinPressure = new TextBox();
        private TextBox txtMaxPressure = new TextBox();
        private TextBox txtActualTemperature = new TextBox();
        private TextBox txtMinTemperature = new TextBox();
        private TextBox txtMaxTemperature = new TextBox();

        // power supply panel
        private Panel pnlPowersupply = new Panel();
        private ComboBox cbPowersupplyCom = new ComboBox();
        private TextBox txtPowersupplyLastValue = new TextBox();

        // interface items for producion test
        private Panel pnlConnectionConfig = new Panel();
        private ComboBox cmbExtInterfaceType = new ComboBox();
        private TextBox txtBatchNumber = new TextBox();
        private TextBox txtSerialNumberToWrite = new TextBox();

        public Button btnStartStopProductionTest = new Button();
        private ComboBox cbModemSubtype = new ComboBox();
        private ComboBox cbArtnumberProdTest = new ComboBox();
        private ComboBox cbArtnameProdTest = new ComboBox();
        private Button btnBatchNumber = new Button();
        private Button btnSetConfig = new Button();
        private ComboBox cbCurrentConfig = new ComboBox();

        // interface items for custom commands
        private Button btnCustomGetParam = new Button();
        private Button btnCustomSetParam = new Button();
        private Button btnSendDataOutLoggerMessage = new Button();

        // interface items for rxgain test
        private Button btnReadRxGain = new Button();
        private Button btnWriteRxGain = new Button();

        // interface items for wireless modem dirction access
        private Button btnWirelessModemDirectAccessOn = new Button();
        private Button btnWirelessModemDirectAccessOff = new Button();

        // interface items for at commands
        private Button btnAtInput = new Button();
        private Button btnAtOutput = new Button();

        // interface items for firmware update
        private Button btnFirmwareUpdate = new Button();

        // interface items for goto QR code
        private Button btnGotoQR = new Button();

        // interface items for copy serial number
        private Button btnCopySerial = new Button();

        // interface items for copy IMEI number
        private Button btnCopyIMEI = new Button();

        // interface items for settings modem
        private Button btnWriteSettingsModem = new Button();
        private Button btnReadSettingsModem = new Button();


        // interface items for settings logger
        private Button btnCbLoggerAllOn = new Button();
        private Button btnCbLoggerAllOff = new Button();


        // interface items for extension board settings
        private Button btnReadExtType = new Button();
        private Button btnWriteExtType = new Button();

        // interface items for settings logger
        private Button btnReadSettingsLogger = new Button();
        private Button btnWriteSettingsConnection = new Button();
        private Button btnReadSettingsConnection = new Button();

        // interface items for settings logger
        private Button btTestSettingsConnection = new Button();
        private Button btConnectionSettingsDefault = new Button();

        // interface items for settings Alarm config
        private Button btnWriteSettingsAlarmConfig = new Button();
        private Button btnReadSettingsAlarmConfig = new Button();

        // interface items for encryption settings
        private Button btnDefaultEncryptionKey = new Button();

        //interface for progerssbar in dashboard
        public System.Windows.Forms.ProgressBar TestProgressBar = new System.Windows.Forms.ProgressBar();

        // comboboxes
        private ComboBox cmbExtInterfaceVoltage = new ComboBox();

        // interface items for production test
        private ComboBox cbLoggerTestLoggerPort = new ComboBox();
        private Button btnStartStopLoggerTest = new Button();
        public TextBox txtLoggerTestSerial = new TextBox();
        public TextBox txtLoggerTestNrOfRetries = new TextBox();
        public TextBox txtLoggerTestNrOfSuccess = new TextBox();
        // interface items for RX Gain system
        private TrackBar tbRxGain = new TrackBar();

        // interface items for custom commands
        private NumericUpDown LoggerMsgPortNo = new NumericUpDown();
        private TextBox txtDataOut = new TextBox();
        private TextBox txtDataIn = new TextBox();
        private Button btnClearDataIn = new Button();
        private ComboBox cmbMessageSelect = new ComboBox();
        // interface item for AT commands
        private TextBox txtAtInput = new TextBox();
        private TextBox txtAtOutput = new TextBox();


        ST_XML xmlFile = new ST_XML();
        ST_CSV csvBaroLogFile = new ST_CSV();

        // interface items for log messages
        private List<LogMessagesTableRow> LogMessages = new List<LogMessagesTableRow>();
        private List<BaroLogTableRow> BaroLog = new List<BaroLogTableRow>();

        // interface items for reading logger with filter
        private TextBox txtFilterMin = new TextBox();
        private TextBox txtFilterMax = new TextBox();
        private ProgressBar pbReadLogProgress = new ProgressBar();
        public Button btnReadLogMessages = new Button();
        private Button btnEraseLogMessages = new Button();
        private ComboBox cmbLogBoardSelection = new ComboBox();
        public ComboBox cmbLogfile = new ComboBox();

        // interface items for reading logger with filter
        private Button btnGotoLogLocation = new Button();

        // interface items for reading baro Log
        private Button btnReadBaroLog = new Button();
        private Button btnExportBaroToCSV = new Button();
        private Button btnClearBaroLog = new Button();

        // interface items for sticker printing

        private TextBox txtSerialnumberPrinting = new TextBox();
        private ComboBox cbArtnumberPrinting = new ComboBox();
        private ComboBox cbArtnamePrinting = new ComboBox();
        private ComboBox cbPrinterSelect = new ComboBox();
        private Button btnPreview = new Button();
        private Button btnPrintSticker = new Button();
        private Panel pnPrintPreview = new Panel();
        private CheckBox cbBoxSticker = new CheckBox();
        private CheckBox cbPcbSticker = new CheckBox();
        private CheckBox cbProductSticker = new CheckBox();
        private CheckBox cbPulseSticker = new CheckBox();

        // interfaec items for LTE test
        private Button btnReadConfig1 = new Button();
        private Button btnReadConfig2 = new Button();
        private Button btnReadConfig3 = new Button();
        private ProgressBar pbTestLTE = new System.Windows.Forms.ProgressBar();

        // interface items for GPS
        private TextBox txtGpsType = new TextBox();
        private TextBox txtGpsTimeout = new TextBox();
        private TextBox txtGpsValue = new TextBox();
        private ComboBox cbGpsControl = new ComboBox();
        private CheckBox cbGpsOn = new CheckBox();
        private CheckBox cbGpsFix = new CheckBox();
        private Button btnReadGps = new Button();
        private Button btnWriteGps = new Button();
        private Button btnGoogleMaps = new Button();

        public GPS_Calculations.GPS gps = new GPS_Calculations.GPS();

        // All interface displays
        private Display[] dspDisplays = new Display[13];
        public int ActiveDisplay = 0;

        private MIVOTO.EMP_AL EMP_ApplicationLayer = new MIVOTO.EMP_AL();

        //Message queue
        public List<ModemMessage> TxMessageQueue = new List<ModemMessage>();
        bool IsTxMessageQueueSending = false;
        bool TxMessageQueueStarted = false;
        bool MessageDoRetry = false;
        uint MessageDoRetryCounter = 0;
        int LoggerResponseTimeout = 10; // 10 seconds
        int LoggerRetries = 2;

        // interface for Production test
        public ProductionTestNS.ProductionTestPanel ProductionTesten = new ProductionTestNS.ProductionTestPanel();
        private bool ExtensionBoardCheckDone = false;

        public modemInfo _modemInfo = new modemInfo();

        public List<SettingsTableRow> ModemStatusSettings = new List<SettingsTableRow> {
          new SettingsTableRow(Parameters.SerialNumber, "Serial number", "", false, ColumnTypes.UInteger, 16, 0, 9999999999999999),
          new SettingsTableRow(Parameters.SignalStrength, "IMEI", "", true, ColumnTypes.String, 64),
          new SettingsTableRow(Parameters.SoftwareVersion, "Main Software version", "", true, ColumnTypes.String, 12),//MAX_FW_VERSION_STRING_SIZE
          new SettingsTableRow(Parameters.HardwareVersion, "Main Hardware version", "", true, ColumnTypes.UInteger, 1, 1, 16),
          new SettingsTableRow(Parameters.ExtSoftwareVersion, "Extension Software version", "", true, ColumnTypes.String, 12),
          new SettingsTableRow(Parameters.ExtHardwareVersion, "Extension Hardware version", "", true, ColumnTypes.UInteger, 1, 1, 16),
          new SettingsTableRow(Parameters.AirPressure, "Air pressure (cmH2O)", "", true, ColumnTypes.Float, 2, 10d, 1200d),
          new SettingsTableRow(Parameters.Temperature, "Temperature (°C)", "", true, ColumnTypes.Float, 1, -40d, 85d),
          new SettingsTableRow(Parameters.BatteryCapacity, "Battery capacity (%)", "", true, ColumnTypes.UInteger, 1, 0, 100),
          new SettingsTableRow(Parameters.BatteryCapacityMax, "Battery capacity max (uAh)", "", false, ColumnTypes.UInteger, 4, 0, 100000000),
          new SettingsTableRow(Parameters.BatteryCapacityUsed, "Battery capacity used (uAh)", "", false, ColumnTypes.UInteger, 4, 0, 100000000),
          new SettingsTableRow(Parameters.WakeUpInterval, "Wakeup interval (s)", "", false, ColumnTypes.UInteger, 4, 0, 65535),
          new SettingsTableRow(Parameters.NofLoggerRetries, "Nr of logger retries", "", false, ColumnTypes.UInteger, 1, 1, 255),
          new SettingsTableRow(Parameters.BaroLogInterval, "Baro log interval", "", false, ColumnTypes.UInteger, 4, 1800, 86400),
          new SettingsTableRow(Parameters.LoggerResponseTimeout, "RALRAREX communication timeout (s)", "", false, ColumnTypes.UInteger, 1, 1, 10)};

        // Connection Settings
        public List<SettingsTableRow> ConnectionSettings = new List<SettingsTableRow> {
          new SettingsTableRow(Parameters.APNaddress, "APN address", "", false, ColumnTypes.String, 64), //MAX_APNADDRESS_SIZE
          new SettingsTableRow(Parameters.APNuser, "APN username", "", false, ColumnTypes.String, 32), //MAX_APNUSER_SIZE
          new SettingsTableRow(Parameters.APNpassword, "APN password", "", false, ColumnTypes.String, 32), //MAX_APNPASSWORD_SIZE
          new SettingsTableRow(Parameters.Pincode, "Sim PIN", "", false, ColumnTypes.String, 4), //MAX_PINCODE_SIZE
          new SettingsTableRow(Parameters.BackofficeAddress, "Back Office address", "", false, ColumnTypes.String, 64), //MAX_BOADDRESS_SIZE
          new SettingsTableRow(Parameters.TcpPortNumber, "Back Office port", "", false, ColumnTypes.UInteger, 2, 0, 65535)};

        // Alarm Config
        public List<SettingsTableRow> AlarmSettings = new List<SettingsTableRow> {
          new SettingsTableRow(Parameters.AlarmStatus, "Alarm status", "", true, ColumnTypes.BitArray, 16),
          new SettingsTableRow(Parameters.AlarmEnable, "Alarm enable", "", false, ColumnTypes.UInteger, 4, 0, 0xFFFFFFFF)};

        public List<AlarmTableRow> AlarmConfigTable = new List<AlarmTableRow>
        {
            new AlarmTableRow(1),
            new AlarmTableRow(2),
            new AlarmTableRow(3),
            new AlarmTableRow(4),
            new AlarmTableRow(5),
            new AlarmTableRow(6),
            new AlarmTableRow(7),
            new AlarmTableRow(8),
            new AlarmTableRow(9),
            new AlarmTableRow(10),
            new AlarmTableRow(11),
            new AlarmTableRow(12),
            new AlarmTableRow(13),
            new AlarmTableRow(14),
            new AlarmTableRow(15),
            new AlarmTableRow(16),
            new AlarmTableRow(17),
            new AlarmTableRow(18),
            new AlarmTableRow(19),
            new AlarmTableRow(20),
            new AlarmTableRow(21),
            new AlarmTableRow(22),
            new AlarmTableRow(23),
            new AlarmTableRow(24),
            new AlarmTableRow(25),
            new AlarmTableRow(26),
            new AlarmTableRow(27),
            new AlarmTableRow(28),
            new AlarmTableRow(29),
            new AlarmTableRow(30),
            new AlarmTableRow(31),
            new AlarmTableRow(32)
        };


        //GPS alarm check stuff
        System.ComponentModel.BackgroundWorker bgWorker = new System.ComponentModel.BackgroundWorker();
        System.ComponentModel.BackgroundWorker bgWorkerTransmit = new System.ComponentModel.BackgroundWorker();


        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public BaseForm()
        {
            try
            {
                InitializeComponent();
                _modemInfo.Type = ModemTypes.Prime;

                if (Properties.Settings.Default.UpgradeRequired)
                {
                    Properties.Settings.Default.Upgrade();
                    Properties.Settings.Default.UpgradeRequired = false;
                    Properties.Settings.Default.Save();
                }

                // check com settings for powersupply
                if (((Properties.Settings.Default.PowersupplyComPort).Contains("none")) == false)
                {
                    ProductionTest.PowerSupply powersupply = new ProductionTest.PowerSupply(Properties.Settings.Default.PowersupplyComPort);
                    powersupply.set_settings();
                }


                // fon van titels
                Font TitleFont = new Font(Font.FontFamily, Font.Size, FontStyle.Bold);

                // application version number
                System.Version Version = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
                this.Text = "BRIDAVAN Service Tool " + Version.Major + "." + Version.Minor + "." + Version.Build + "." + Version.MinorRevision + " - Royal Quametec";

                for (int i = 0; i < dspDisplays.Length; i++)
                {
                    if (i == (int)DisplayIndexes.ModemStatus)
                        dspDisplays[i] = new Display(i, ModemStatusSettings);
                    else if (i == (int)DisplayIndexes.ConnectionSettings)
                        dspDisplays[i] = new Display(i, ConnectionSettings);
                    else if (i == (int)DisplayIndexes.AlarmConfig)
                        dspDisplays[i] = new Display(i, AlarmSettings, null, null, AlarmConfigTable);
                    else if (i == (int)DisplayIndexes.LogMessages)
                        dspDisplays[i] = new Display(i, null, LogMessages);
                    else if (i == (int)DisplayIndexes.BaroLogging)
                        dspDisplays[i] = new Display(i, null, null, BaroLog);
                    else
                        dspDisplays[i] = new Display(i);

                    dspDisplays[i].SubPanel.BackColor = Color.White;
                    dspDisplays[i].SubPanel.Top = 5;
                    dspDisplays[i].SubPanel.Height = Height - 110;
                    dspDisplays[i].SubPanel.Width = Width - 160;
                    dspDisplays[i].Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
                    dspDisplays[i].SubPanel.Visible = true;
                    dspDisplays[i].SubPanel.AutoScroll = true;

                    #region "Dashboard"

                    // if dashboard
                    if (i == (int)DisplayIndexes.Dashboard)
                    {
                        dspDisplays[i].Text = "Dashboard";

                        // modem overview
                        pnlDashboard.Left = 5;
                        pnlDashboard.Top = 0;
                        pnlDashboard.Width = 955;
                        pnlDashboard.Height = 95;
                        pnlDashboard.BorderStyle = BorderStyle.FixedSingle;
                        dspDisplays[i].SubPanel.Controls.Add(pnlDashboard);

                        // modem indo
                        pnlModemInfo.Left = 5;
                        pnlModemInfo.Top = 100;
                        pnlModemInfo.Width = 500;
                        pnlModemInfo.Height = 480;
                        pnlModemInfo.BorderStyle = BorderStyle.FixedSingle;
                        this.btModemInterchange.Top = pnlModemInfo.Height - 142;
                        this.pbInterchange.Top = pnlModemInfo.Height - 130;
                        this.btModemInterchange.Top = pnlModemInfo.Height - 142;
                        this.pbInterchange.Top = pnlModemInfo.Height - 130;
                        this.btnReset.Top = pnlModemInfo.Height - 75;
                        this.btnPowerOff.Top = pnlModemInfo.Height - 75;
                        this.btnStandby.Top = pnlModemInfo.Height - 75;

                        // GPS info
                        pnlGPSdata.Left = pnlModemInfo.Left + pnlModemInfo.Width + 5;
                        pnlGPSdata.Top = pnlModemInfo.Top + 195;
                        pnlGPSdata.Width = 450;
                        pnlGPSdata.Height = 155;
                        pnlGPSdata.Visible = false;
                        pnlGPSdata.BorderStyle = BorderStyle.FixedSingle;

                        // gps data titel
                        Label lblGPStitel = new Label();
                        lblGPStitel.Text = "GPS data";
                        lblGPStitel.Font = TitleFont;
                        lblGPStitel.Left = 5;
                        lblGPStitel.Top = 5;
                        lblGPStitel.Width = 200;

                        // gps type label
                        Label lblGpsType = new Label();
                        lblGpsType.Text = "GPS Type:";
                        lblGpsType.AutoSize = true;
                        lblGpsType.Left = 5;
                        lblGpsType.Top = lblGPStitel.Top + lblGPStitel.Height + 5;

                        //txtGpsType
                        this.txtGpsType.Name = "txtGpsType";
                        this.txtGpsType.AutoSize = true;
                        this.txtGpsType.Top = lblGpsType.Top + lblGpsType.Height - 5;
                        this.txtGpsType.Width = 125;
                        this.txtGpsType.ReadOnly = true;
                        this.txtGpsType.Left = 5;

                        // gps value label
                        Label lblGpsValue = new Label();
                        lblGpsValue.Text = "Value:";
                        lblGpsValue.AutoSize = true;
                        lblGpsValue.Left = this.txtGpsType.Left + this.txtGpsType.Width + 10;
                        lblGpsValue.Top = lblGpsType.Top;

                        //txtGpsValue
                        this.txtGpsValue.Name = "txtGpsValue";
                        this.txtGpsValue.AutoSize = true;
                        this.txtGpsValue.Top = txtGpsType.Top;
                        this.txtGpsValue.Width = 125;
                        this.txtGpsValue.ReadOnly = true;
                        this.txtGpsValue.Left = this.txtGpsType.Left + this.txtGpsType.Width + 10;

                        //btnGoogleMaps
                        this.btnGoogleMaps.Name = "btnGoogleMaps";
                        this.btnGoogleMaps.Text = "maps";
                        this.btnGoogleMaps.Top = this.txtGpsType.Top;
                        this.btnGoogleMaps.Width = 75;
                        this.btnGoogleMaps.Left = this.txtGpsValue.Left + this.txtGpsValue.Width + 10;
                        this.btnGoogleMaps.Click += new EventHandler(this.onClick_event);

                        //timeout label
                        Label lblGpsTimeout = new Label();
                        lblGpsTimeout.Text = "Timeout fix:";
                        lblGpsTimeout.AutoSize = true;
                        lblGpsTimeout.Left = 5;
                        lblGpsTimeout.Top = this.txtGpsType.Top + this.txtGpsType.Height + 5;

                        //txtGpsTimeout
                        this.txtGpsTimeout.Name = "txtGpsTimeout";
                        this.txtGpsTimeout.AutoSize = true;
                        this.txtGpsTimeout.Top = lblGpsTimeout.Top + lblGpsTimeout.Height - 5;
                        this.txtGpsTimeout.Width = 60;
                        this.txtGpsTimeout.Left = 5;

                        // gps control label
                        Label lblGpsControl = new Label();
                        lblGpsControl.Text = "Control:";
                        lblGpsControl.AutoSize = true;
                        lblGpsControl.Left = this.txtGpsTimeout.Left + this.txtGpsTimeout.Width + 10;
                        lblGpsControl.Top = lblGpsTimeout.Top;

                        //cbGpsControl
                        this.cbGpsControl.Name = "cbGpsControl";
                        this.cbGpsControl.AutoSize = true;
                        this.cbGpsControl.Top = this.txtGpsTimeout.Top;
                        this.cbGpsControl.Width = 75;
                        this.cbGpsControl.Items.Add("Off");
                        this.cbGpsControl.Items.Add("Fix and Off");
                        this.cbGpsControl.Items.Add("Allways On");
                        this.cbGpsControl.Left = this.txtGpsTimeout.Left + this.txtGpsTimeout.Width + 10;
                        this.cbGpsControl.DropDownStyle = ComboBoxStyle.DropDownList;

                        // FIx found label
                        Label lblGpsFix = new Label();
                        lblGpsFix.Text = "Fix Found:";
                        lblGpsFix.AutoSize = true;
                        lblGpsFix.Left = this.cbGpsControl.Left + this.cbGpsControl.Width + 10;
                        lblGpsFix.Top = lblGpsTimeout.Top;

                        //cbGpsFix
                        this.cbGpsFix.Name = "cbGpsFix";
                        this.cbGpsFix.Text = "";
                        this.cbGpsFix.Width = 25;
                        this.cbGpsFix.Height = 25;
                        this.cbGpsFix.Top = this.txtGpsTimeout.Top;
                        this.cbGpsFix.Enabled = false;
                        this.cbGpsFix.Left = this.cbGpsControl.Left + this.cbGpsControl.Width + 30;

                        // gps on label
                        Label lblGpsOn = new Label();
                        lblGpsOn.Text = "GPS Active:";
                        lblGpsOn.AutoSize = true;
                        lblGpsOn.Left = this.cbGpsFix.Left + this.cbGpsFix.Width + 15;
                        lblGpsOn.Top = lblGpsTimeout.Top;

                        //cbGpsOn
                        this.cbGpsOn.Name = "cbGpsOn";
                        this.cbGpsOn.Text = "";
                        this.cbGpsOn.Width = 25;
                        this.cbGpsOn.Height = 25;
                        this.cbGpsOn.Top = this.txtGpsTimeout.Top;
                        this.cbGpsOn.Enabled = false;
                        this.cbGpsOn.Left = this.cbGpsFix.Left + this.cbGpsFix.Width + 40;

                        //btnReadGps
                        this.btnReadGps.Name = "btReadGps";
                        this.btnReadGps.Text = "Read";
                        this.btnReadGps.Top = txtGpsTimeout.Top + this.txtGpsTimeout.Height + 5;
                        this.btnReadGps.Width = 75;
                        this.btnReadGps.Left = 5;
                        this.btnReadGps.Click += new EventHandler(this.onClick_event);

                        //btnWriteGps
                        this.btnWriteGps.Name = "btWriteGps";
                        this.btnWriteGps.Text = "Write";
                        this.btnWriteGps.Top = txtGpsTimeout.Top + this.txtGpsTimeout.Height + 5;
                        this.btnWriteGps.Width = 75;
                        this.btnWriteGps.Left = this.btnReadGps.Left + this.btnReadGps.Width + 5;
                        this.btnWriteGps.Click += new EventHandler(this.onClick_event);

                        // controls toevoegen
                        pnlGPSdata.Controls.Add(lblGPStitel);
                        pnlGPSdata.Controls.Add(lblGpsType);
                        pnlGPSdata.Controls.Add(this.txtGpsType);
                        pnlGPSdata.Controls.Add(lblGpsTimeout);
                        pnlGPSdata.Controls.Add(this.txtGpsTimeout);
                        pnlGPSdata.Controls.Add(lblGpsValue);
                        pnlGPSdata.Controls.Add(this.txtGpsValue);
                        pnlGPSdata.Controls.Add(lblGpsControl);
                        pnlGPSdata.Controls.Add(this.cbGpsControl);
                        pnlGPSdata.Controls.Add(lblGpsFix);
                        pnlGPSdata.Controls.Add(this.cbGpsFix);
                        pnlGPSdata.Controls.Add(lblGpsOn);
                        pnlGPSdata.Controls.Add(this.cbGpsOn);
                        pnlGPSdata.Controls.Add(this.btnReadGps);
                        pnlGPSdata.Controls.Add(this.btnWriteGps);
                        pnlGPSdata.Controls.Add(this.btnGoogleMaps);

                        // extension board panel holder
                        pnlExtBoard.Left = pnlGPSdata.Left;
                        pnlExtBoard.Top = pnlGPSdata.Height + pnlGPSdata.Top + 10;
                        pnlExtBoard.Width = pnlGPSdata.Width;
                        pnlExtBoard.Height = 120;
                        pnlExtBoard.Visible = false;
                        pnlExtBoard.BorderStyle = BorderStyle.FixedSingle;

                        // titel
                        Label lblExtIntType = new Label();
                        lblExtIntType.Text = "Interface Type:";
                        lblExtIntType.Font = TitleFont;
                        lblExtIntType.Left = 5;
                        lblExtIntType.Top = 5;
                        lblExtIntType.Width = 110;

                        // external interface type
                        cmbExtInterfaceType.Name = "cmbExtInterfaceType";
                        cmbExtInterfaceType.Width = 175;
                        cmbExtInterfaceType.Top = lblExtIntType.Top + lblExtIntType.Height;
                        cmbExtInterfaceType.Left = 5;
                        foreach (ExtInterfaceTypes item in Enum.GetValues(typeof(ExtInterfaceTypes)))
                            cmbExtInterfaceType.Items.Add(new Item(item.ToString().Replace('_', '-')));
                        cmbExtInterfaceType.SelectedIndex = (int)ExtInterfaceTypes.none;
                        cmbExtInterfaceType.DropDownStyle = ComboBoxStyle.DropDownList;

                        // external interface voltage
                        cmbExtInterfaceVoltage.Name = "cmbExtBoardVoltage";
                        cmbExtInterfaceVoltage.AutoSize = true;
                        cmbExtInterfaceVoltage.Top = cmbExtInterfaceType.Top + cmbExtInterfaceType.Height + 5;
                        cmbExtInterfaceVoltage.Width = 175;
                        cmbExtInterfaceVoltage.Left = 5;
                        cmbExtInterfaceVoltage.Items.Add("0");
                        cmbExtInterfaceVoltage.Items.Add("5");
                        cmbExtInterfaceVoltage.Items.Add("12");
                        cmbExtInterfaceVoltage.SelectedIndex = 0;
                        cmbExtInterfaceVoltage.DropDownStyle = ComboBoxStyle.DropDownList;

                        Label lblExtIntVoltage = new Label();
                        lblExtIntVoltage.Text = "Volt";
                        lblExtIntVoltage.Left = cmbExtInterfaceVoltage.Left + cmbExtInterfaceVoltage.Width + 5;
                        lblExtIntVoltage.Top = cmbExtInterfaceVoltage.Top + 5;
                        lblExtIntVoltage.Width = 50;

                        // read button
                        btnReadExtType.Top = cmbExtInterfaceVoltage.Top + cmbExtInterfaceVoltage.Height + 10;
                        btnReadExtType.Text = "Read";
                        btnReadExtType.Name = "btnReadExtType";
                        btnReadExtType.Width = 75;
                        btnReadExtType.Left = 5;
                        btnReadExtType.Tag = i;
                        btnReadExtType.Click += new EventHandler(this.onClick_event);

                        // write button
                        btnWriteExtType.Top = cmbExtInterfaceVoltage.Top + cmbExtInterfaceVoltage.Height + 10;
                        btnWriteExtType.Text = "Write";
                        btnWriteExtType.Name = "btnWriteExtType";
                        btnWriteExtType.Width = 75;
                        btnWriteExtType.Left = btnReadExtType.Left + btnReadExtType.Width + 5;
                        btnWriteExtType.Tag = i;
                        btnWriteExtType.Click += new EventHandler(this.onClick_event);

                        // controls toevoegen aan panel
                        pnlExtBoard.Controls.Add(cmbExtInterfaceVoltage);
                        pnlExtBoard.Controls.Add(lblExtIntVoltage);
                        pnlExtBoard.Controls.Add(cmbExtInterfaceType);
                        pnlExtBoard.Controls.Add(lblExtIntType);
                        pnlExtBoard.Controls.Add(btnReadExtType);
                        pnlExtBoard.Controls.Add(btnWriteExtType);

                        // panels toevoegen aan diplay
                        dspDisplays[i].SubPanel.Controls.Add(pnlModemInfo);
                        dspDisplays[i].SubPanel.Controls.Add(pnlGPSdata);
                        dspDisplays[i].SubPanel.Controls.Add(pnlExtBoard);
                    }

                    #endregion

                    #region "Modem status"
                    // if modem status
                    else if (i == (int)DisplayIndexes.ModemStatus)
                    {
                        int ButtonTop = 560;

                        dspDisplays[i].Text = "Modem status";
                        dspDisplays[i].SubPanel.Width = Width - 160;

                        // copy Serial number
                        btnCopySerial.Text = "copy";
                        btnCopySerial.Width = 50;
                        btnCopySerial.Top = 28;
                        btnCopySerial.Left = 825;
                        btnCopySerial.Click += new EventHandler(this.onClick_event);
                        dspDisplays[i].SubPanel.Controls.Add(btnCopySerial);

                        // copy IMEI number
                        btnCopyIMEI.Text = "copy";
                        btnCopyIMEI.Width = 50;
                        btnCopyIMEI.Top = btnCopySerial.Top + btnCopySerial.Height;
                        btnCopyIMEI.Left = 825;
                        btnCopyIMEI.Click += new EventHandler(this.onClick_event);
                        dspDisplays[i].SubPanel.Controls.Add(btnCopyIMEI);

                        // firmware Update button
                        btnFirmwareUpdate.Text = "Firmware Update";
                        btnFirmwareUpdate.Width = 125;
                        btnFirmwareUpdate.Top = ButtonTop;
                        btnFirmwareUpdate.Left = 5;
                        btnFirmwareUpdate.Click += new EventHandler(this.onClick_event);
                        dspDisplays[i].SubPanel.Controls.Add(btnFirmwareUpdate);

                        // goto QR code button
                        btnGotoQR.Text = "Goto QR";
                        btnGotoQR.Width = 125;
                        btnGotoQR.Top = ButtonTop;
                        btnGotoQR.Left = 140;
                        btnGotoQR.Click += new EventHandler(this.onClick_event);
                        dspDisplays[i].SubPanel.Controls.Add(btnGotoQR);

                        // default encryption key
                        btnDefaultEncryptionKey.Text = "Default Encryption key on next logon";
                        btnDefaultEncryptionKey.Width = 200;
                        btnDefaultEncryptionKey.Top = ButtonTop;
                        btnDefaultEncryptionKey.Left = 275;
                        btnDefaultEncryptionKey.Click += new EventHandler(this.onClick_event);
                        dspDisplays[i].SubPanel.Controls.Add(btnDefaultEncryptionKey);


                        // Write settings on first tab "ModemStatus"
                        this.btnWriteSettingsModem.Name = "WriteSettings";
                        this.btnWriteSettingsModem.Text = "Write settings";
                        this.btnWriteSettingsModem.Width = 150;
                        this.btnWriteSettingsModem.Left = 660;
                        this.btnWriteSettingsModem.Top = ButtonTop;
                        this.btnWriteSettingsModem.Tag = i;
                        this.btnWriteSettingsModem.Click += new EventHandler(this.onClick_event);
                        dspDisplays[i].SubPanel.Controls.Add(this.btnWriteSettingsModem);

                        // read settings on first tab "ModemStatus"
                        this.btnReadSettingsModem.Name = "btnReadSettingsModem";
                        this.btnReadSettingsModem.Text = "Refresh";
                        this.btnReadSettingsModem.Width = 150;
                        this.btnReadSettingsModem.Left = 500;
                        this.btnReadSettingsModem.Top = ButtonTop;
                        this.btnReadSettingsModem.Tag = i;
                        this.btnReadSettingsModem.Click += new EventHandler(this.onClick_event);
                        dspDisplays[i].SubPanel.Controls.Add(this.btnReadSettingsModem);
                    }

                    #endregion

                    #region "Logegers"
                    // if logger info
                    else if (i == (int)DisplayIndexes.LoggerStatus)
                    {
                        dspDisplays[i].Text = "Logger status";
                        int Panel_height = 170;
                        int Panel_width = 450;

                        // maak voor ieder mogelijke logger eggen panel aan
                        for (int j = 0; j < 6; j++)
                        {
                            Logger_info[j].Name = "Logger_info_" + j.ToString();
                            Logger_info[j].BackColor = Color.White;
                            Logger_info[j].Top = (5 + Panel_height) * (j / 2);
                            Logger_info[j].Left = (j % 2 == 0) ? 5 : Panel_width + 10;
                            Logger_info[j].Height = Panel_height;
                            Logger_info[j].Width = Panel_width;
                            Logger_info[j].BorderStyle = BorderStyle.FixedSingle;
                            Logger_info[j].Visible = false;
                            Logger_info[j].AutoScroll = true;

                            // voeg titel toe
                            Label lblLoggerTitle = new Label();
                            lblLoggerTitle.Text = "Logger " + (j + 1).ToString();
                            lblLoggerTitle.AutoSize = true;
                            lblLoggerTitle.Font = TitleFont;
                            Logger_info[j].Controls.Add(lblLoggerTitle);

                            // serial
                            Label lblLoggerSerial = new Label();
                            lblLoggerSerial.Text = "Serial:";
                            lblLoggerSerial.AutoSize = true;
                            lblLoggerSerial.Top = 30;
                            lblLoggerSerial.Left = 5;
                            Logger_info[j].Controls.Add(lblLoggerSerial);

                            txtLoggerSerial[j].Name = "txtLoggerSerial" + j.ToString();
                            txtLoggerSerial[j].Top = lblLoggerSerial.Top - 3;
                            txtLoggerSerial[j].Left = 75;
                            txtLoggerSerial[j].Width = 250;
                            txtLoggerSerial[j].ReadOnly = true;
                            Logger_info[j].Controls.Add(txtLoggerSerial[j]);

                            // location
                            Label lblLoggerLocation = new Label();
                            lblLoggerLocation.Text = "Location:";
                            lblLoggerLocation.AutoSize = true;
                            lblLoggerLocation.Top = 55;
                            lblLoggerLocation.Left = 5;
                            Logger_info[j].Controls.Add(lblLoggerLocation);

                            txtLoggerLocation[j].Name = "txtLoggerLocation" + j.ToString();
                            txtLoggerLocation[j].Top = lblLoggerLocation.Top - 3;
                            txtLoggerLocation[j].Left = 75;
                            txtLoggerLocation[j].Width = 250;
                            txtLoggerLocation[j].ReadOnly = true;
                            Logger_info[j].Controls.Add(txtLoggerLocation[j]);

                            // status
                            Label lblLoggerStatus = new Label();
                            lblLoggerStatus.Text = "Status:";
                            lblLoggerStatus.AutoSize = true;
                            lblLoggerStatus.Top = 80;
                            lblLoggerStatus.Left = 5;
                            Logger_info[j].Controls.Add(lblLoggerStatus);

                            txtLoggerStatus[j].Name = "txtLoggerStatus" + j.ToString();
                            txtLoggerStatus[j].Top = lblLoggerStatus.Top - 3;
                            txtLoggerStatus[j].Left = 75;
                            txtLoggerStatus[j].Width = 250;
                            txtLoggerStatus[j].ReadOnly = true;
                            Logger_info[j].Controls.Add(txtLoggerStatus[j]);

                            // samplerate
                            Label lblLoggerSamplerate = new Label();
                            lblLoggerSamplerate.Text = "Samplerate:";
                            lblLoggerSamplerate.AutoSize = true;
                            lblLoggerSamplerate.Top = 105;
                            lblLoggerSamplerate.Left = 5;
                            Logger_info[j].Controls.Add(lblLoggerSamplerate);

                            txtLoggerSampleRate[j].Name = "txtLoggerSampleRate" + j.ToString();
                            txtLoggerSampleRate[j].Top = lblLoggerSamplerate.Top - 3;
                            txtLoggerSampleRate[j].Left = 75;
                            txtLoggerSampleRate[j].Width = 75;
                            txtLoggerSampleRate[j].ReadOnly = true;
                            Logger_info[j].Controls.Add(txtLoggerSampleRate[j]);

                            // firmware verion
                            Label lblLoggerFirmwareVersion = new Label();
                            lblLoggerFirmwareVersion.Text = "Firmware:";
                            lblLoggerFirmwareVersion.AutoSize = true;
                            lblLoggerFirmwareVersion.Top = 105;
                            lblLoggerFirmwareVersion.Left = 160;
                            Logger_info[j].Controls.Add(lblLoggerFirmwareVersion);

                            txtLoggerFirmwareVersion[j].Name = "txtLoggerFirmwareVersion" + j.ToString();
                            txtLoggerFirmwareVersion[j].Top = lblLoggerFirmwareVersion.Top - 3;
                            txtLoggerFirmwareVersion[j].Left = 235;
                            txtLoggerFirmwareVersion[j].Width = 90;
                            txtLoggerFirmwareVersion[j].ReadOnly = true;
                            Logger_info[j].Controls.Add(txtLoggerFirmwareVersion[j]);

                            // battery capacity
                            Label lblLoggerBattery = new Label();
                            lblLoggerBattery.Text = "Battery:";
                            lblLoggerBattery.AutoSize = true;
                            lblLoggerBattery.Top = 130;
                            lblLoggerBattery.Left = 5;
                            Logger_info[j].Controls.Add(lblLoggerBattery);

                            txtLoggerBattery[j].Name = "txtLoggerBattery" + j.ToString();
                            txtLoggerBattery[j].Top = lblLoggerBattery.Top;
                            txtLoggerBattery[j].Left = 75;
                            txtLoggerBattery[j].Width = 75;
                            txtLoggerBattery[j].ReadOnly = true;
                            Logger_info[j].Controls.Add(txtLoggerBattery[j]);


                            // progressbar voor reading logger data
                            pbReadingLoggerData[j].Name = "pbReadingLoggerData" + j.ToString();
                            pbReadingLoggerData[j].Top = 25;
                            pbReadingLoggerData[j].Left = 335;
                            pbReadingLoggerData[j].Width = 100;
                            pbReadingLoggerData[j].Height = 28;
                            pbReadingLoggerData[j].Style = ProgressBarStyle.Marquee;
                            pbReadingLoggerData[j].Visible = false;
                            Logger_info[j].Controls.Add(pbReadingLoggerData[j]);

                            // Logger data button
                            btnLoggerData[j].Name = "btnLoggerData" + j.ToString();
                            btnLoggerData[j].Text = "Data";
                            btnLoggerData[j].Top = 27;
                            btnLoggerData[j].Left = 335;
                            btnLoggerData[j].Width = 100;
                            btnLoggerData[j].Click += new EventHandler(this.onClick_event);
                            Logger_info[j].Controls.Add(btnLoggerData[j]);

                            //panel toevoegen aan subpanel
                            dspDisplays[i].SubPanel.Controls.Add(Logger_info[j]);
                        }

                        //read settings logger
                        this.btnReadSettingsLogger.Text = "Read settings";
                        this.btnReadSettingsLogger.Name = "btnReadSettingsLogger";
                        this.btnReadSettingsLogger.Width = 150;
                        this.btnReadSettingsLogger.Top = this.Height - 150;
                        this.btnReadSettingsLogger.Left = 500;
                        this.btnReadSettingsLogger.Tag = i;
                        this.btnReadSettingsLogger.Click += new EventHandler(this.onClick_event);
                        dspDisplays[i].SubPanel.Controls.Add(this.btnReadSettingsLogger);
                    }
                    #endregion

                    #region "Communication settings"
                    // if connection settings
                    else if (i == (int)DisplayIndexes.ConnectionSettings)
                    {
                        dspDisplays[i].Text = "Connection settings";

                        dspDisplays[i].SubPanel.Top = dspDisplays[i].SettingsView.MaximumSize.Height + 15;
                        dspDisplays[i].SubPanel.Height = 25;

                        // test settings
                        this.btTestSettingsConnection.Text = "Test settings";
                        this.btTestSettingsConnection.Name = "btTestSettingsConnection";
                        this.btTestSettingsConnection.Width = 150;
                        this.btTestSettingsConnection.Left = 5;
                        this.btTestSettingsConnection.Tag = i;
                        this.btTestSettingsConnection.Click += new EventHandler(this.onClick_event);
                        dspDisplays[i].SubPanel.Controls.Add(this.btTestSettingsConnection);

                        // default settings
                        this.btConnectionSettingsDefault.Text = "set defaults";
                        this.btConnectionSettingsDefault.Name = "btConnectionSettingsDefault";
                        this.btConnectionSettingsDefault.Width = 150;
                        this.btConnectionSettingsDefault.Left = 170;
                        this.btConnectionSettingsDefault.Tag = i;
                        this.btConnectionSettingsDefault.Click += new EventHandler(this.onClick_event);
                        dspDisplays[i].SubPanel.Controls.Add(this.btConnectionSettingsDefault);

                        // Write settings on tab "Connection settings"
                        this.btnWriteSettingsConnection.Text = "Write settings";
                        this.btnWriteSettingsConnection.Name = "btnWriteSettingsConnection";
                        this.btnWriteSettingsConnection.Width = 150;
                        this.btnWriteSettingsConnection.Left = 660;
                        this.btnWriteSettingsConnection.Tag = i;
                        this.btnWriteSettingsConnection.Click += new EventHandler(this.onClick_event);
                        dspDisplays[i].SubPanel.Controls.Add(this.btnWriteSettingsConnection);

                        // read settings on tab "Connection settings"
                        this.btnReadSettingsConnection.Text = "Read settings";
                        this.btnReadSettingsConnection.Name = "btnReadSettingsConnection";
                        this.btnReadSettingsConnection.Width = 150;
                        this.btnReadSettingsConnection.Left = 500;
                        this.btnReadSettingsConnection.Tag = i;
                        this.btnReadSettingsConnection.Click += new EventHandler(this.onClick_event);
                        dspDisplays[i].SubPanel.Controls.Add(this.btnReadSettingsConnection);

                    }
                    #endregion

                    #region "Alarm config"
                    // if alarm configuration
                    else if (i == (int)DisplayIndexes.AlarmConfig)
                    {
                        dspDisplays[i].Text = "Alarm configuration";

                        dspDisplays[i].SubPanel.Top = dspDisplays[i].AlarmSettingsView.Height + dspDisplays[i].SettingsView.Height + 500;
                        dspDisplays[i].SubPanel.Height = 25;

                        // Write settings on tab "Alarm configuration"
                        this.btnWriteSettingsAlarmConfig.Text = "Write settings";
                        this.btnWriteSettingsAlarmConfig.Name = "btnWriteSettingsAlarmConfig";
                        this.btnWriteSettingsAlarmConfig.Width = 150;
                        this.btnWriteSettingsAlarmConfig.Left = 660;
                        this.btnWriteSettingsAlarmConfig.Tag = i;
                        this.btnWriteSettingsAlarmConfig.Click += new EventHandler(this.onClick_event);
                        dspDisplays[i].SubPanel.Controls.Add(this.btnWriteSettingsAlarmConfig);

                        // read settings on tab "Alarm configuration"
                        this.btnReadSettingsAlarmConfig.Text = "Read settings";
                        this.btnReadSettingsAlarmConfig.Name = "btnReadSettingsAlarmConfig";
                        this.btnReadSettingsAlarmConfig.Width = 150;
                        this.btnReadSettingsAlarmConfig.Left = 500;
                        this.btnReadSettingsAlarmConfig.Tag = i;
                        this.btnReadSettingsAlarmConfig.Click += new EventHandler(this.onClick_event);
                        dspDisplays[i].SubPanel.Controls.Add(this.btnReadSettingsAlarmConfig);
                    }
                    #endregion

                    #region "Log messages"
                    // if log messages
                    else if (i == (int)DisplayIndexes.LogMessages)
                    {
                        dspDisplays[i].Text = "Log messages";

                        dspDisplays[i].SubPanel.Top = dspDisplays[i].SettingsView.MaximumSize.Height + 15;
                        dspDisplays[i].SubPanel.Height = 100;

                        // filter box
                        Label lblLogFilter = new Label();
                        lblLogFilter.Text = "Filter type from / to:";
                        lblLogFilter.Top = 10;
                        lblLogFilter.Width = 100;
                        lblLogFilter.AutoSize = true;

                        this.txtFilterMin.Name = "txtFilterMin";
                        this.txtFilterMin.Text = "0";
                        this.txtFilterMin.Top = lblLogFilter.Top - 2;
                        this.txtFilterMin.Left = lblLogFilter.Right + 5;
                        this.txtFilterMin.Width = 50;
                        this.txtFilterMin.KeyUp += new System.Windows.Forms.KeyEventHandler(onClick_event);

                        this.txtFilterMax.Name = "txtFilterMax";
                        this.txtFilterMax.Text = "255";
                        this.txtFilterMax.Top = this.txtFilterMin.Top;
                        this.txtFilterMax.Left = this.txtFilterMin.Left + this.txtFilterMin.Width + 5;
                        this.txtFilterMax.Width = 50;
                        this.txtFilterMax.KeyUp += new System.Windows.Forms.KeyEventHandler(onClick_event);

                        // read log button
                        this.btnReadLogMessages.Text = "Read log";
                        this.btnReadLogMessages.Name = "btnReadLogMessages";
                        this.btnReadLogMessages.Width = 150;
                        this.btnReadLogMessages.Top = this.txtFilterMin.Top + this.txtFilterMin.Height + 40;
                        this.btnReadLogMessages.Left = 660;
                        this.btnReadLogMessages.Click += new EventHandler(this.onClick_event);

                        // logfile
                        Label lblLogFile = new Label();
                        lblLogFile.Text = "Log File:";
                        lblLogFile.Top = this.btnReadLogMessages.Top - 31;
                        lblLogFile.Width = 100;
                        lblLogFile.AutoSize = true;

                        this.cmbLogfile.Name = "cmbLogfile";
                        this.cmbLogfile.Top = this.btnReadLogMessages.Top - 30;
                        this.cmbLogfile.Left = this.txtFilterMin.Left;
                        this.cmbLogfile.Width = 250;
                        this.cmbLogfile.DropDownStyle = ComboBoxStyle.DropDownList;
                        this.cmbLogfile.Items.AddRange((new ModemLog.ModemStatusLog(this, "")).getLogFiles());
                        this.cmbLogfile.SelectedIndexChanged += new EventHandler(this.onSelectedIndexChanged_event);
                        this.cmbLogfile.DropDown += new EventHandler(this.onClick_event);


                        // goto modemstatus location button
                        this.btnGotoLogLocation.Name = "btnGotoLogLocation";
                        this.btnGotoLogLocation.Text = "Show Log Dir";
                        this.btnGotoLogLocation.Width = 150;
                        this.btnGotoLogLocation.Top = cmbLogfile.Top + cmbLogfile.Height + 10;
                        this.btnGotoLogLocation.Left = cmbLogfile.Left;
                        this.btnGotoLogLocation.Click += new EventHandler(this.onClick_event);

                        // erase log button
                        this.btnEraseLogMessages.Text = "Erase";
                        this.btnEraseLogMessages.Name = "btnEraseLogMessages";
                        this.btnEraseLogMessages.Width = 150;
                        this.btnEraseLogMessages.Top = this.btnReadLogMessages.Top;
                        this.btnEraseLogMessages.Left = 500;
                        this.btnEraseLogMessages.Click += new EventHandler(this.onClick_event);

                        // progress bar for reading log
                        this.pbReadLogProgress.Name = "pbReadLogProgress";
                        this.pbReadLogProgress.Width = 310;
                        this.pbReadLogProgress.Top = this.btnReadLogMessages.Top - 60;
                        this.pbReadLogProgress.Left = this.btnEraseLogMessages.Left;
                        this.pbReadLogProgress.Visible = false;

                        // combobox for logboard selection
                        this.cmbLogBoardSelection.Name = "cmbLogBoardSelection";
                        this.cmbLogBoardSelection.Width = 310;
                        this.cmbLogBoardSelection.Top = this.btnReadLogMessages.Top - 30;
                        this.cmbLogBoardSelection.Left = this.btnEraseLogMessages.Left;
                        this.cmbLogBoardSelection.Items.Add(new Item("Main Log", (int)ServiceTool.ModemLog.ModemStatusLog.STATUSLOG_BOARD.MAINBOARD));
                        this.cmbLogBoardSelection.Items.Add(new Item("Extension Log", (int)ServiceTool.ModemLog.ModemStatusLog.STATUSLOG_BOARD.EXTENSIONBOARD));
                        this.cmbLogBoardSelection.SelectedIndex = 0;
                        this.cmbLogBoardSelection.DropDownStyle = ComboBoxStyle.DropDownList;

                        // add controls
                        dspDisplays[i].SubPanel.Controls.Add(this.btnReadLogMessages);
                        dspDisplays[i].SubPanel.Controls.Add(this.cmbLogBoardSelection);
                        dspDisplays[i].SubPanel.Controls.Add(lblLogFile);
                        dspDisplays[i].SubPanel.Controls.Add(this.pbReadLogProgress);
                        dspDisplays[i].SubPanel.Controls.Add(this.cmbLogfile);
                        dspDisplays[i].SubPanel.Controls.Add(this.btnEraseLogMessages);
                        dspDisplays[i].SubPanel.Controls.Add(this.txtFilterMin);
                        dspDisplays[i].SubPanel.Controls.Add(this.txtFilterMax);
                        dspDisplays[i].SubPanel.Controls.Add(lblLogFilter);
                        dspDisplays[i].SubPanel.Controls.Add(this.btnGotoLogLocation);

                        dspDisplays[i].AutoSizeMode = AutoSizeMode.GrowAndShrink;
                        dspDisplays[i].AutoSize = true;
                    }

                    #endregion

                    #region "Baro log"
                    // if baro log
                    else if (i == (int)DisplayIndexes.BaroLogging)
                    {
                        dspDisplays[i].Text = "Baro log";

                        dspDisplays[i].SubPanel.Top = dspDisplays[i].BaroLogView.MaximumSize.Height + 25;
                        dspDisplays[i].SubPanel.Height = 25;

                        // export to CSV button
                        this.btnExportBaroToCSV.Text = "Export to CSV";
                        this.btnExportBaroToCSV.Name = "btnExportBaroToCSV";
                        this.btnExportBaroToCSV.Width = 150;
                        this.btnExportBaroToCSV.Click += new EventHandler(this.onClick_event);

                        // read baro log
                        this.btnReadBaroLog.Text = "Read baro log";
                        this.btnReadBaroLog.Name = "btnReadBaroLog";
                        this.btnReadBaroLog.Width = 150;
                        this.btnReadBaroLog.Left = 660;
                        this.btnReadBaroLog.Click += new EventHandler(this.onClick_event);

                        // clear log button
                        this.btnClearBaroLog.Text = "Clear";
                        this.btnClearBaroLog.Name = "ClearBaroLog";
                        this.btnClearBaroLog.Width = 150;
                        this.btnClearBaroLog.Left = 160;
                        this.btnClearBaroLog.Click += new EventHandler(this.onClick_event);

                        dspDisplays[i].SubPanel.Controls.Add(this.btnReadBaroLog);
                        dspDisplays[i].SubPanel.Controls.Add(this.btnClearBaroLog);
                        dspDisplays[i].SubPanel.Controls.Add(this.btnExportBaroToCSV);

                        dspDisplays[i].AutoSizeMode = AutoSizeMode.GrowAndShrink;
                        dspDisplays[i].AutoSize = true;

                    }

                    #endregion

                    #region "AT commands"
                    // if AT commands
                    else if (i == (int)DisplayIndexes.DirectATcommands)
                    {
                        dspDisplays[i].Text = "Direct AT-Commands";

                        // start direct access
                        this.btnWirelessModemDirectAccessOn.Text = "Start";
                        this.btnWirelessModemDirectAccessOn.Width = 75;
                        this.btnWirelessModemDirectAccessOn.Top = 5;
                        this.btnWirelessModemDirectAccessOn.Left = 5;
                        this.btnWirelessModemDirectAccessOn.Click += new EventHandler(this.onClick_event);

                        // stop direct access
                        this.btnWirelessModemDirectAccessOff.Text = "Stop";
                        this.btnWirelessModemDirectAccessOff.Width = 75;
                        this.btnWirelessModemDirectAccessOff.Top = 5;
                        this.btnWirelessModemDirectAccessOff.Left = 85;
                        this.btnWirelessModemDirectAccessOff.Click += new EventHandler(this.onClick_event);

                        // Input
                        Label lblAtInput = new Label();
                        lblAtInput.Text = "AT commands input:";
                        lblAtInput.Width = 130;
                        lblAtInput.Top = 40;
                        lblAtInput.Left = 5;

                        // AT input
                        this.txtAtInput.Name = "txtAtInput";
                        this.txtAtInput.Multiline = true;
                        this.txtAtInput.Width = 950;
                        this.txtAtInput.Height = 50;
                        this.txtAtInput.Top = lblAtInput.Top + lblAtInput.Height;
                        this.txtAtInput.Left = 5;
                        this.txtAtInput.ScrollBars = ScrollBars.Vertical;

                        //Send Button
                        this.btnAtInput.Text = "Send";
                        this.btnAtInput.Width = 75;
                        this.btnAtInput.Top = this.txtAtInput.Top + this.txtAtInput.Height + 5;
                        this.btnAtInput.Left = 5;
                        this.btnAtInput.Click += new EventHandler(this.onClick_event);

                        //Output
                        Label lblAtOutput = new Label();
                        lblAtOutput.Text = "AT commands output:";
                        lblAtOutput.Width = 130;
                        lblAtOutput.Top = this.btnAtInput.Top + this.btnAtInput.Height + 5;
                        lblAtOutput.Left = 5;

                        this.txtAtOutput.Name = "txtAtOutput";
                        this.txtAtOutput.Multiline = true;
                        this.txtAtOutput.Width = 950;
                        this.txtAtOutput.Height = 200;
                        this.txtAtOutput.Top = lblAtOutput.Top + lblAtOutput.Height;
                        this.txtAtOutput.Left = 5;
                        this.txtAtOutput.ScrollBars = ScrollBars.Vertical;

                        //receive ALL Button
                        this.btnAtOutput.Text = "Receive";
                        this.btnAtOutput.Width = 75;
                        this.btnAtOutput.Top = this.txtAtOutput.Top + this.txtAtOutput.Height + 5;
                        this.btnAtOutput.Left = 5;
                        this.btnAtOutput.Click += new EventHandler(this.onClick_event);





                        // add controls
                        dspDisplays[i].SubPanel.Controls.Add(this.btnWirelessModemDirectAccessOn);
                        dspDisplays[i].SubPanel.Controls.Add(this.btnWirelessModemDirectAccessOff);
                        dspDisplays[i].SubPanel.Controls.Add(lblAtInput);
                        dspDisplays[i].SubPanel.Controls.Add(this.txtAtInput);
                        dspDisplays[i].SubPanel.Controls.Add(this.btnAtInput);
                        dspDisplays[i].SubPanel.Controls.Add(lblAtOutput);
                        dspDisplays[i].SubPanel.Controls.Add(this.txtAtOutput);
                        dspDisplays[i].SubPanel.Controls.Add(this.btnAtOutput);
                    }
                    #endregion

                    #region "Custom commands"
                    // if custom commands

                    else if (i == (int)DisplayIndexes.CustomSettings)
                    {
                        dspDisplays[i].Text = "Custom settings";
                        // titel
                        Label lblLoggerPort = new Label();
                        lblLoggerPort.Text = "Parameter ID (hex):";
                        lblLoggerPort.Width = 110;
                        lblLoggerPort.Top = 30;
                        lblLoggerPort.Left = 5;
                        dspDisplays[i].SubPanel.Controls.Add(lblLoggerPort);

                        // paramater ID
                        TextBox txtID = new TextBox();
                        txtID.Name = "txtID";
                        txtID.Width = 100;
                        txtID.Top = lblLoggerPort.Top - 3;
                        txtID.Left = lblLoggerPort.Left + lblLoggerPort.Width + 5;
                        dspDisplays[i].SubPanel.Controls.Add(txtID);

                        // titel
                        Label lblLoggerMsgPort = new Label();
                        lblLoggerMsgPort.Text = "Logger port:";
                        lblLoggerMsgPort.Width = 110;
                        lblLoggerMsgPort.Top = txtID.Top + 30;
                        lblLoggerMsgPort.Left = 5;
                        dspDisplays[i].SubPanel.Controls.Add(lblLoggerMsgPort);

                        this.LoggerMsgPortNo.Name = "LoggerMsgPortNo";
                        this.LoggerMsgPortNo.Width = 100;
                        this.LoggerMsgPortNo.Top = lblLoggerMsgPort.Top - 3;
                        this.LoggerMsgPortNo.Left = lblLoggerMsgPort.Left + lblLoggerMsgPort.Width + 5;
                        this.LoggerMsgPortNo.Minimum = 0;
                        this.LoggerMsgPortNo.Maximum = 8;
                        dspDisplays[i].SubPanel.Controls.Add(this.LoggerMsgPortNo);

                        // titel
                        Label lblDataOut = new Label();
                        lblDataOut.Text = "Data (hex, example: 03 00 00 32) or select Logger message from box (for logger message, checksum is added during send)";
                        lblDataOut.AutoSize = true;
                        lblDataOut.Top = lblLoggerMsgPort.Top + 35;
                        lblDataOut.Left = 5;
                        dspDisplays[i].SubPanel.Controls.Add(lblDataOut);

                        cmbMessageSelect.Name = "cmbMessageSelect";
                        cmbMessageSelect.Width = 250;
                        cmbMessageSelect.Top = lblDataOut.Top - 4;
                        cmbMessageSelect.Left = lblDataOut.Left + lblDataOut.Width + 10;
                        foreach (Ralrarex.GetCommands item in Enum.GetValues(typeof(Ralrarex.GetCommands)))
                            cmbMessageSelect.Items.Add(item);
                        cmbMessageSelect.SelectedIndex = 0;
                        cmbMessageSelect.DropDownStyle = ComboBoxStyle.DropDownList;
                        cmbMessageSelect.SelectedIndexChanged += new EventHandler(this.onSelectedIndexChanged_event);
                        dspDisplays[i].SubPanel.Controls.Add(cmbMessageSelect);

                        // Data Out
                        this.txtDataOut.Name = "txtDataOut";
                        this.txtDataOut.Multiline = true;
                        this.txtDataOut.Width = 950;
                        this.txtDataOut.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                        this.txtDataOut.Height = 50;
                        this.txtDataOut.Top = lblDataOut.Top + lblDataOut.Height + 10;
                        this.txtDataOut.Left = 5;
                        this.txtDataOut.ScrollBars = ScrollBars.Vertical;
                        dspDisplays[i].SubPanel.Controls.Add(this.txtDataOut);

                        //Send button
                        this.btnCustomGetParam.Name = "btnSendDataOut";
                        this.btnCustomGetParam.Text = "Get Param";
                        this.btnCustomGetParam.Top = this.txtDataOut.Top + this.txtDataOut.Height + 5;
                        this.btnCustomGetParam.Left = 5;
                        this.btnCustomGetParam.Click += new EventHandler(this.onClick_event);
                        dspDisplays[i].SubPanel.Controls.Add(this.btnCustomGetParam);

                        //Send button
                        this.btnCustomSetParam.Name = "btnSendDataOutSetParam";
                        this.btnCustomSetParam.Text = "Set Param";
                        this.btnCustomSetParam.Top = this.btnCustomGetParam.Top;
                        this.btnCustomSetParam.Left = this.btnCustomGetParam.Left + this.btnCustomGetParam.Width + 10;
                        this.btnCustomSetParam.Click += new EventHandler(this.onClick_event);
                        dspDisplays[i].SubPanel.Controls.Add(this.btnCustomSetParam);

                        //Send button
                        this.btnSendDataOutLoggerMessage.Name = "btnSendDataOutLoggerMessage";
                        this.btnSendDataOutLoggerMessage.Text = "Logger Message";
                        this.btnSendDataOutLoggerMessage.Width = 150;
                        this.btnSendDataOutLoggerMessage.Top = this.btnCustomGetParam.Top;
                        this.btnSendDataOutLoggerMessage.Left = this.btnCustomSetParam.Left + this.btnCustomSetParam.Width + 10;
                        this.btnSendDataOutLoggerMessage.Click += new EventHandler(this.onClick_event);
                        dspDisplays[i].SubPanel.Controls.Add(this.btnSendDataOutLoggerMessage);

                        // titel
                        Label lblDataIn = new Label();
                        lblDataIn.Text = "Response (Application Layer package):";
                        lblDataIn.Width = 200;
                        lblDataIn.Top = this.btnCustomGetParam.Top + this.btnCustomGetParam.Height + 25;
                        lblDataIn.Left = 5;
                        dspDisplays[i].SubPanel.Controls.Add(lblDataIn);

                        // Received package
                        this.txtDataIn.Name = "txtDataIn";
                        this.txtDataIn.Multiline = true;
                        this.txtDataIn.Width = this.txtDataOut.Width;
                        this.txtDataIn.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                        this.txtDataIn.Height = 200;
                        this.txtDataIn.Top = lblDataIn.Top + lblDataIn.Height;
                        this.txtDataIn.Left = 5;
                        this.txtDataIn.ScrollBars = ScrollBars.Vertical;
                        dspDisplays[i].SubPanel.Controls.Add(this.txtDataIn);

                        // clear button
                        this.btnClearDataIn.Name = "btnClearDataIn";
                        this.btnClearDataIn.Text = "Clear";
                        this.btnClearDataIn.Top = this.txtDataIn.Top + this.txtDataIn.Height + 10;
                        this.btnClearDataIn.Width = 200;
                        this.btnClearDataIn.Left = 5;
                        this.btnClearDataIn.Click += new EventHandler(this.onClick_event);
                        dspDisplays[i].SubPanel.Controls.Add(this.btnClearDataIn);
                    }
                    #endregion

                    #region "Logger test"
                    // Logger test
                    else if (i == (int)DisplayIndexes.LoggerTest)
                    {
                        dspDisplays[i].Text = "Logger test";
                        int ControlSpace = 24;

                        #region "group with current parameters"
                        Panel panelLoggerTest = new Panel();
                        panelLoggerTest.Name = "pnLoggerTest";
                        panelLoggerTest.Width = 400;
                        panelLoggerTest.Height = 200;
                        panelLoggerTest.Top = 10;
                        panelLoggerTest.Left = 5;
                        panelLoggerTest.BorderStyle = BorderStyle.FixedSingle;

                        // display logger port
                        Label lblLoggerPort = new Label();
                        lblLoggerPort.Name = "lblLoggerPort";
                        lblLoggerPort.Text = "Logger port:";
                        lblLoggerPort.AutoSize = true;
                        lblLoggerPort.Top = 10;
                        lblLoggerPort.Left = 5;
                        lblLoggerPort.Parent = panelLoggerTest;

                        // logger port
                        this.cbLoggerTestLoggerPort.Name = "cbLoggerTestLoggerPort";
                        this.cbLoggerTestLoggerPort.Top = lblLoggerPort.Top;
                        this.cbLoggerTestLoggerPort.Left = lblLoggerPort.Left + 110;
                        this.cbLoggerTestLoggerPort.DropDownStyle = ComboBoxStyle.DropDownList;
                        this.cbLoggerTestLoggerPort.Items.AddRange(new object[] {
                            "1",
                            "2",
                            "3",
                            "4",
                            "5",
                            "6"});
                        this.cbLoggerTestLoggerPort.SelectedIndex = 0;
                        this.cbLoggerTestLoggerPort.Parent = panelLoggerTest;

                        // start / stop logger test button
                        this.btnStartStopLoggerTest.Name = "btnStartStopLoggerTest";
                        this.btnStartStopLoggerTest.Text = "Start";
                        this.btnStartStopLoggerTest.Enabled = false;
                        this.btnStartStopLoggerTest.Top = lblLoggerPort.Top + ControlSpace + 2 + 10;
                        this.btnStartStopLoggerTest.Left = 5;
                        this.btnStartStopLoggerTest.Click += new EventHandler(this.onClick_event);
                        this.btnStartStopLoggerTest.Parent = panelLoggerTest;



                        // display Serial
                        Label lblLoggerSerial = new Label();
                        lblLoggerSerial.Name = "lblSerial";
                        lblLoggerSerial.Text = "Serial:";
                        lblLoggerSerial.AutoSize = true;
                        lblLoggerSerial.Top = this.btnStartStopLoggerTest.Top + ControlSpace + 2 + 30;
                        lblLoggerSerial.Left = 5;
                        lblLoggerSerial.Parent = panelLoggerTest;

                        // logger serial
                        this.txtLoggerTestSerial.Name = "txtLoggerTestSerial";
                        this.txtLoggerTestSerial.Top = lblLoggerSerial.Top;
                        this.txtLoggerTestSerial.Width = this.cbLoggerTestLoggerPort.Width;
                        this.txtLoggerTestSerial.Left = this.cbLoggerTestLoggerPort.Left;
                        this.txtLoggerTestSerial.Parent = panelLoggerTest;

                        // display nr of retries
                        Label lblNrOfRetries = new Label();
                        lblNrOfRetries.Name = "lblNrOfRetries";
                        lblNrOfRetries.Text = "Nr of retries:";
                        lblNrOfRetries.AutoSize = true;
                        lblNrOfRetries.Top = lblLoggerSerial.Top + ControlSpace + 2;
                        lblNrOfRetries.Left = 5;
                        lblNrOfRetries.Parent = panelLoggerTest;

                        // nr of retries
                        this.txtLoggerTestNrOfRetries.Name = "txtLoggerTestNrOfRetries";
                        this.txtLoggerTestNrOfRetries.Top = lblNrOfRetries.Top;
                        this.txtLoggerTestNrOfRetries.Width = this.cbLoggerTestLoggerPort.Width;
                        this.txtLoggerTestNrOfRetries.Left = this.cbLoggerTestLoggerPort.Left;
                        this.txtLoggerTestNrOfRetries.Parent = panelLoggerTest;

                        // display nr of success
                        Label lblNrOfSuccess = new Label();
                        lblNrOfSuccess.Name = "lblNrOfSuccess";
                        lblNrOfSuccess.Text = "Nr of success:";
                        lblNrOfSuccess.AutoSize = true;
                        lblNrOfSuccess.Top = lblNrOfRetries.Top + ControlSpace + 2;
                        lblNrOfSuccess.Left = 5;
                        lblNrOfSuccess.Parent = panelLoggerTest;

                        // nr of success
                        this.txtLoggerTestNrOfSuccess.Name = "txtLoggerTestNrOfSuccess";
                        this.txtLoggerTestNrOfSuccess.Top = lblNrOfSuccess.Top;
                        this.txtLoggerTestNrOfSuccess.Width = this.cbLoggerTestLoggerPort.Width;
                        this.txtLoggerTestNrOfSuccess.Left = this.cbLoggerTestLoggerPort.Left;
                        this.txtLoggerTestNrOfSuccess.Parent = panelLoggerTest;

                        dspDisplays[i].SubPanel.Controls.Add(panelLoggerTest);

                        #endregion

                        #region "Prime: RX Gain settings"
                        // display RX Gain
                        Label lblRxGain = new Label();
                        lblRxGain.Name = "lblRxGain";
                        lblRxGain.Text = "RX Gain Prime:";
                        lblRxGain.AutoSize = true;
                        lblRxGain.Top = panelLoggerTest.Top + panelLoggerTest.Height + ControlSpace + 10;
                        lblRxGain.Left = 5;
                        dspDisplays[i].SubPanel.Controls.Add(lblRxGain);

                        // trackbar for RX Gain
                        this.tbRxGain.Name = "tbRxGain";
                        this.tbRxGain.Top = lblRxGain.Top;
                        this.tbRxGain.Width = this.cbLoggerTestLoggerPort.Width;
                        this.tbRxGain.Left = this.cbLoggerTestLoggerPort.Left;
                        this.tbRxGain.Minimum = 0;
                        this.tbRxGain.Maximum = 10;
                        dspDisplays[i].SubPanel.Controls.Add(this.tbRxGain);

                        // read Rx gain button
                        btnReadRxGain.Name = "btReadRxGain";
                        btnReadRxGain.Text = "READ";
                        btnReadRxGain.AutoSize = true;
                        btnReadRxGain.Top = lblRxGain.Top;
                        btnReadRxGain.Left = tbRxGain.Left + tbRxGain.Width + 10;
                        btnReadRxGain.Click += new EventHandler(this.onClick_event);
                        dspDisplays[i].SubPanel.Controls.Add(btnReadRxGain);

                        // write Rx gain button
                        btnWriteRxGain.Name = "btWriteRxGain";
                        btnWriteRxGain.Text = "WRITE";
                        btnWriteRxGain.AutoSize = true;
                        btnWriteRxGain.Top = lblRxGain.Top;
                        btnWriteRxGain.Left = btnReadRxGain.Left + btnReadRxGain.Width + 10;
                        btnWriteRxGain.Click += new EventHandler(this.onClick_event);
                        dspDisplays[i].SubPanel.Controls.Add(btnWriteRxGain);
                        #endregion
                    }

                    #endregion

                    #region "Production test"

                    else if (i == (int)DisplayIndexes.ProductionTest)
                    {
                        dspDisplays[i].Text = "Production test";

                        // maak bovenste panel
                        Label lblLoggers = new Label();
                        lblLoggers.Name = "lblLoggers";
                        lblLoggers.Text = "Check logger ports to test:";
                        lblLoggers.Width = 300;
                        lblLoggers.Top = 0;
                        lblLoggers.Left = 5;
                        dspDisplays[i].SubPanel.Controls.Add(lblLoggers);

                        // logger test all on button
                        this.btnCbLoggerAllOn.Name = "btnCbLoggerAllOn";
                        this.btnCbLoggerAllOn.Text = "All on";
                        this.btnCbLoggerAllOn.Top = 40;
                        this.btnCbLoggerAllOn.Left = 5;
                        this.btnCbLoggerAllOn.Click += new EventHandler(this.onClick_event);
                        dspDisplays[i].SubPanel.Controls.Add(this.btnCbLoggerAllOn);

                        // logger test all off button
                        this.btnCbLoggerAllOff.Name = "btnCbLoggerAllOff";
                        this.btnCbLoggerAllOff.Text = "All off";
                        this.btnCbLoggerAllOff.Top = 40;
                        this.btnCbLoggerAllOff.Left = this.btnCbLoggerAllOn.Right + 10;
                        this.btnCbLoggerAllOff.Click += new EventHandler(this.onClick_event);
                        dspDisplays[i].SubPanel.Controls.Add(this.btnCbLoggerAllOff);

                        // current config button
                        this.btnSetConfig.Name = "btnSetConfig";
                        this.btnSetConfig.Text = "Current config";
                        this.btnSetConfig.Width = 100;
                        this.btnSetConfig.Top = 0;
                        this.btnSetConfig.Left = this.btnCbLoggerAllOff.Right + 130;
                        this.btnSetConfig.Click += new EventHandler(this.onClick_event);
                        dspDisplays[i].SubPanel.Controls.Add(this.btnSetConfig);

                        //combobox with current configurations
                        this.cbCurrentConfig.Name = "cbCurrentConfig";
                        this.cbCurrentConfig.Top = this.btnSetConfig.Top;
                        this.cbCurrentConfig.Width = 190;
                        this.cbCurrentConfig.Left = this.btnCbLoggerAllOff.Right + 130 + 110;
                        this.cbCurrentConfig.DropDownStyle = ComboBoxStyle.DropDownList;

                        if (System.IO.File.Exists(Properties.Settings.Default.ConfigFileLocation))
                        {
                            cbCurrentConfig.Items.Add("please make your choice");
                            ServiceTool.xmlSettings.XmlSettings tempxml = new ServiceTool.xmlSettings.XmlSettings(Properties.Settings.Default.ConfigFileLocation);
                            cbCurrentConfig.Items.AddRange(tempxml.getConfigObject());
                            cbCurrentConfig.SelectedIndex = 0;
                        }
                        this.cbCurrentConfig.SelectedIndexChanged += new EventHandler(this.onSelectedIndexChanged_event);

                        dspDisplays[i].SubPanel.Controls.Add(this.cbCurrentConfig);

                        // label for article number
                        Label lblArtNoProdTest = new Label();
                        lblArtNoProdTest.Name = "lblArtNoProdTest";
                        lblArtNoProdTest.Text = "Art. Number:";
                        lblArtNoProdTest.AutoSize = true;
                        lblArtNoProdTest.Top = 50;
                        lblArtNoProdTest.Left = btnCbLoggerAllOff.Right + 130;

                        dspDisplays[i].SubPanel.Controls.Add(lblArtNoProdTest);

                        ServiceTool.xmlSettings.XmlSettings xmltemp = new ServiceTool.xmlSettings.XmlSettings("labelprinter.xml", "Art_Numbers");

                        cbArtnumberProdTest.Name = "cbArtnumberPrinting";
                        cbArtnumberProdTest.Top = lblArtNoProdTest.Top;
                        cbArtnumberProdTest.Width = 190;
                        cbArtnumberProdTest.Left = btnCbLoggerAllOff.Right + 130 + 110;
                        cbArtnumberProdTest.DropDownStyle = ComboBoxStyle.DropDownList;
                        cbArtnumberProdTest.Items.AddRange(xmltemp.getAttributesObject());
                        if (cbArtnumberProdTest.Items.Count > 0) cbArtnumberProdTest.SelectedIndex = 0;
                        cbArtnumberProdTest.SelectedIndexChanged += new EventHandler(this.onSelectedIndexChanged_event);

                        dspDisplays[i].SubPanel.Controls.Add(cbArtnumberProdTest);

                        // label for article name
                        Label lblArtNameProdTest = new Label();
                        lblArtNameProdTest.Name = "lblArtNameProdTest";
                        lblArtNameProdTest.Text = "Art. Name:";
                        lblArtNameProdTest.AutoSize = true;
                        lblArtNameProdTest.Top = lblArtNoProdTest.Top + 25;
                        lblArtNameProdTest.Left = btnCbLoggerAllOff.Right + 130;

                        dspDisplays[i].SubPanel.Controls.Add(lblArtNameProdTest);

                        ServiceTool.xmlSettings.XmlSettings xmltemp2 = new ServiceTool.xmlSettings.XmlSettings("labelprinter.xml", "Art_Names");

                        cbArtnameProdTest.Name = "cbArtnameProdTest";
                        cbArtnameProdTest.Top = lblArtNameProdTest.Top;
                        cbArtnameProdTest.Width = 190;
                        cbArtnameProdTest.Left = btnCbLoggerAllOff.Right + 130 + 110;
                        cbArtnameProdTest.Items.AddRange(xmltemp2.getAttributesObject());
                        cbArtnameProdTest.Enabled = false;

                        dspDisplays[i].SubPanel.Controls.Add(cbArtnameProdTest);

                        //label for modem subtype
                        Label lblModemSubtype = new Label();
                        lblModemSubtype.Name = "lblModemSubtype";
                        lblModemSubtype.Text = "Modem Subtype:";
                        lblModemSubtype.AutoSize = true;
                        lblModemSubtype.Top = lblArtNameProdTest.Top + 25;
                        lblModemSubtype.Left = btnCbLoggerAllOff.Right + 130;
                        dspDisplays[i].SubPanel.Controls.Add(lblModemSubtype);

                        this.cbModemSubtype.Name = "cbModemSubtype";
                        this.cbModemSubtype.Top = lblModemSubtype.Top;
                        this.cbModemSubtype.Width = 190;
                        this.cbModemSubtype.Left = btnCbLoggerAllOff.Right + 130 + 110;

                        for (int j = 0; j < Enum.GetValues(typeof(ModemSubTypes)).Cast<ModemSubTypes>().Distinct().Count(); j++)
                            this.cbModemSubtype.Items.Add(Enum.GetValues(typeof(ModemSubTypes)).GetValue(j));

                        this.cbModemSubtype.Enabled = false;
                        dspDisplays[i].SubPanel.Controls.Add(this.cbModemSubtype);

                        //button for setting batch number
                        this.btnBatchNumber.Name = "btnBatchNumber";
                        this.btnBatchNumber.Text = "Set batch nr.";
                        this.btnBatchNumber.AutoSize = true;
                        this.btnBatchNumber.Top = lblModemSubtype.Top + 50;
                        this.btnBatchNumber.Left = this.btnCbLoggerAllOff.Right + 130;
                        dspDisplays[i].SubPanel.Controls.Add(this.btnBatchNumber);
                        this.btnBatchNumber.Click += new EventHandler(this.onClick_event);

                        //textbox for batch number of production tets (currently there is no reading option impolemented)
                        this.txtBatchNumber.Name = "txtBatchNumber";
                        this.txtBatchNumber.AutoSize = true;
                        this.txtBatchNumber.Top = this.btnBatchNumber.Top;
                        this.txtBatchNumber.Width = 190;
                        this.txtBatchNumber.Left = this.cbModemSubtype.Left;
                        this.txtBatchNumber.Enabled = false;                        //disabled, can't read from hardware
                        dspDisplays[i].SubPanel.Controls.Add(this.txtBatchNumber);

                        //this is added because there are some unconfirmed pcb's that are given a serial number after the production test.
                        Label lblSerialNumber = new Label();
                        lblSerialNumber.Name = "lblSerialNumber";
                        lblSerialNumber.Text = "Serial number:";
                        lblSerialNumber.AutoSize = true;
                        lblSerialNumber.Top = this.btnBatchNumber.Top + 30;
                        lblSerialNumber.Left = this.btnCbLoggerAllOff.Right + 130;
                        dspDisplays[i].SubPanel.Controls.Add(lblSerialNumber);

                        this.txtSerialNumberToWrite.Name = "txtSerialNumberToWrite";
                        this.txtSerialNumberToWrite.AutoSize = true;
                        this.txtSerialNumberToWrite.Top = lblSerialNumber.Top;
                        this.txtSerialNumberToWrite.Width = 190;
                        this.txtSerialNumberToWrite.Left = this.cbModemSubtype.Left;
                        this.txtSerialNumberToWrite.Enabled = true;
                        this.txtSerialNumberToWrite.Text = "";
                        dspDisplays[i].SubPanel.Controls.Add(this.txtSerialNumberToWrite);


                        //barometric reference sensor combo box settings
                        Label lblBaroRefSensorCom = new Label();
                        lblBaroRefSensorCom.Font = TitleFont;
                        lblBaroRefSensorCom.Top = 5;
                        lblBaroRefSensorCom.Left = 5;
                        lblBaroRefSensorCom.Width = 200;
                        lblBaroRefSensorCom.Text = "Baro reference sensor settings";

                        Label lblBaroRefPortCom = new Label();
                        lblBaroRefPortCom.Text = "Com port:";
                        lblBaroRefPortCom.Top = lblBaroRefSensorCom.Top + 25;
                        lblBaroRefPortCom.Left = 8;
                        lblBaroRefPortCom.Width = 70;

                        cbBaroRefComPorts.Name = "cbBaroRefComPorts";
                        cbBaroRefComPorts.Click += new EventHandler(this.onClick_event);
                        cbBaroRefComPorts.SelectedIndexChanged += new EventHandler(this.onSelectedIndexChanged_event);
                        cbBaroRefComPorts.Top = lblBaroRefSensorCom.Top + 20;
                        cbBaroRefComPorts.Left = 80;
                        cbBaroRefComPorts.DropDownStyle = ComboBoxStyle.DropDownList;
                        cbBaroRefComPorts.Width = 75;

                        Label lblBaroRefLastValue = new Label();
                        lblBaroRefLastValue.Text = "Last value:";
                        lblBaroRefLastValue.Top = cbBaroRefComPorts.Top + 30;
                        lblBaroRefLastValue.Left = 8;

                        txtBaroRefLastValue.Name = "txtBaroRefLastValue";
                        txtBaroRefLastValue.Top = lblBaroRefLastValue.Top - 4;
                        txtBaroRefLastValue.Left = 80;
                        txtBaroRefLastValue.Enabled = false;

                        btnBaroRefComTest.Text = "Read";
                        btnBaroRefComTest.Top = txtBaroRefLastValue.Top;
                        btnBaroRefComTest.Left = 200;
                        btnBaroRefComTest.Click += new EventHandler(this.onClick_event);

                        pnlBaroRefSettings.BorderStyle = BorderStyle.FixedSingle;
                        pnlBaroRefSettings.Left = 5;
                        pnlBaroRefSettings.Top = 350;
                        pnlBaroRefSettings.Width = 285;
                        pnlBaroRefSettings.Height = 85;

                        dspDisplays[i].SubPanel.Controls.Add(pnlBaroRefSettings);

                        //add controls to panel
                        pnlBaroRefSettings.Controls.Add(btnBaroRefComTest);
                        pnlBaroRefSettings.Controls.Add(txtBaroRefLastValue);
                        pnlBaroRefSettings.Controls.Add(lblBaroRefLastValue);
                        pnlBaroRefSettings.Controls.Add(cbBaroRefComPorts);
                        pnlBaroRefSettings.Controls.Add(lblBaroRefPortCom);
                        pnlBaroRefSettings.Controls.Add(lblBaroRefSensorCom);

                        // power supply panel
                        Label lblPowersupplyCom = new Label();
                        lblPowersupplyCom.Font = TitleFont;
                        lblPowersupplyCom.Top = 5;
                        lblPowersupplyCom.Left = 5;
                        lblPowersupplyCom.Width = 200;
                        lblPowersupplyCom.Text = "Power Supply COM settings";

                        Label lblPowersupplyPortCom = new Label();
                        lblPowersupplyPortCom.Text = "Com port:";
                        lblPowersupplyPortCom.Top = lblPowersupplyCom.Top + 25;
                        lblPowersupplyPortCom.Left = 8;
                        lblPowersupplyPortCom.Width = 70;

                        cbPowersupplyCom.Name = "cbPowersupplyCom";
                        cbPowersupplyCom.Click += new EventHandler(this.onClick_event);
                        cbPowersupplyCom.SelectedIndexChanged += new EventHandler(this.onSelectedIndexChanged_event);
                        cbPowersupplyCom.Top = lblPowersupplyCom.Top + 20;
                        cbPowersupplyCom.Left = 80;
                        cbPowersupplyCom.DropDownStyle = ComboBoxStyle.DropDownList;
                        cbPowersupplyCom.Width = 75;

                        Label lblPowersupplyLastValue = new Label();
                        lblPowersupplyLastValue.Text = "Last value:";
                        lblPowersupplyLastValue.Top = cbPowersupplyCom.Top + 30;
                        lblPowersupplyLastValue.Left = 8;

                        txtPowersupplyLastValue.Name = "txtPowersupplyLastValue";
                        txtPowersupplyLastValue.Top = lblPowersupplyLastValue.Top - 4;
                        txtPowersupplyLastValue.Left = 80;
                        txtPowersupplyLastValue.Enabled = false;

                        pnlPowersupply.BorderStyle = BorderStyle.FixedSingle;
                        pnlPowersupply.Left = 5;
                        pnlPowersupply.Top = 450;
                        pnlPowersupply.Width = 285;
                        pnlPowersupply.Height = 85;

                        dspDisplays[i].SubPanel.Controls.Add(pnlPowersupply);

                        //add controls to panel
                        pnlPowersupply.Controls.Add(txtPowersupplyLastValue);
                        pnlPowersupply.Controls.Add(lblPowersupplyLastValue);
                        pnlPowersupply.Controls.Add(cbPowersupplyCom);
                        pnlPowersupply.Controls.Add(lblPowersupplyPortCom);
                        pnlPowersupply.Controls.Add(lblPowersupplyCom);

                        // make a checkbox for all 6 loggers
                        int CheckBoxLeft = 10;
                        for (int j = 0; j < 6; j++)
                        {
                            cbProdTestLoggerEnabled[j] = new CheckBox();
                            cbProdTestLoggerEnabled[j].Name = "cbLoggerNr" + j.ToString();
                            cbProdTestLoggerEnabled[j].Tag = j;
                            cbProdTestLoggerEnabled[j].Width = 30;
                            cbProdTestLoggerEnabled[j].Top = lblLoggers.Top + 15;
                            cbProdTestLoggerEnabled[j].Left = CheckBoxLeft;
                            cbProdTestLoggerEnabled[j].Text = (j + 1).ToString();

                            //test this logger
                            if ((Properties.Settings.Default.ProductionTestActiveLoggers & (1 << j)) > 0)
                                cbProdTestLoggerEnabled[j].Checked = true;

                            cbProdTestLoggerEnabled[j].CheckedChanged += new EventHandler(this.onCheckChanged_event);
                            dspDisplays[i].SubPanel.Controls.Add(cbProdTestLoggerEnabled[j]);

                            CheckBoxLeft += 40;
                        }
                        dspDisplays[i].SubPanel.Controls.Add(lblLoggers);

                        // production test min/max pressures
                        cbMinMaxAsBaroToleranceWithBaroRef.Name = "cbMinMaxAsBaroToleranceWithBaroRef";
                        cbMinMaxAsBaroToleranceWithBaroRef.Text = "Use external Baro Ref Sensor";
                        cbMinMaxAsBaroToleranceWithBaroRef.Width = 200;
                        cbMinMaxAsBaroToleranceWithBaroRef.Top = this.btnCbLoggerAllOff.Top + 30;
                        cbMinMaxAsBaroToleranceWithBaroRef.Left = 5;
                        cbMinMaxAsBaroToleranceWithBaroRef.Checked = Properties.Settings.Default.UseExternalBaroRefSensor;
                        cbMinMaxAsBaroToleranceWithBaroRef.CheckedChanged += new EventHandler(this.onCheckChanged_event);

                        Label lblPressureRef = new Label();
                        lblPressureRef.Name = "lblPressureRef";
                        lblPressureRef.Text = "Pressure reference (cmH2O):";
                        lblPressureRef.Width = 200;
                        lblPressureRef.Top = cbMinMaxAsBaroToleranceWithBaroRef.Top + 25;
                        lblPressureRef.Left = 5;

                        txtProductionTestBaroRefValue.Name = "txtProductionTestBaroRefValue";
                        txtProductionTestBaroRefValue.Top = lblPressureRef.Top + 20;
                        txtProductionTestBaroRefValue.Left = 5;
                        txtProductionTestBaroRefValue.Width = 50;
                        txtProductionTestBaroRefValue.Text = Properties.Settings.Default.ProductionTestPressureRef.ToString();
                        txtProductionTestBaroRefValue.TextChanged += new EventHandler(this.onTextChanged_event);
                        txtProductionTestBaroRefValue.Enabled = !Properties.Settings.Default.UseExternalBaroRefSensor;

                        dspDisplays[i].SubPanel.Controls.Add(txtProductionTestBaroRefValue);
                        dspDisplays[i].SubPanel.Controls.Add(lblPressureRef);
                        dspDisplays[i].SubPanel.Controls.Add(cbMinMaxAsBaroToleranceWithBaroRef);


                        Label lblMinMaxPressure = new Label();
                        lblMinMaxPressure.Name = "lblMinMaxPressure";
                        lblMinMaxPressure.Text = "Set -/+ tolerance (cmH2O):";
                        lblMinMaxPressure.Width = 300;
                        lblMinMaxPressure.Top = txtProductionTestBaroRefValue.Top + 25;
                        lblMinMaxPressure.Left = 5;

                        txtMinPressure.Name = "txtMinPressure";
                        txtMinPressure.Width = 50;
                        txtMinPressure.Top = lblMinMaxPressure.Top + 20;
                        txtMinPressure.Left = 5;
                        txtMinPressure.Text = Properties.Settings.Default.ProductionTestMinPressure.ToString();
                        txtMinPressure.TextChanged += new EventHandler(this.onTextChanged_event);

                        txtMaxPressure.Name = "txtMaxPressure";
                        txtMaxPressure.Width = 50;
                        txtMaxPressure.Top = txtMinPressure.Top;
                        txtMaxPressure.Left = txtMinPressure.Right + 10;
                        txtMaxPressure.Text = Properties.Settings.Default.ProductionTestMaxPressure.ToString();
                        txtMaxPressure.TextChanged += new EventHandler(this.onTextChanged_event);

                        dspDisplays[i].SubPanel.Controls.Add(txtMinPressure);
                        dspDisplays[i].SubPanel.Controls.Add(txtMaxPressure);
                        dspDisplays[i].SubPanel.Controls.Add(lblMinMaxPressure);


                        // production temperature min/max values
                        Label lblMinMaxTemperature = new Label();
                        lblMinMaxTemperature.Name = "lblMinMaxTemperature";
                        lblMinMaxTemperature.Text = "Set actual temperature and -/+ tolerance (°C):";
                        lblMinMaxTemperature.Width = 300;
                        lblMinMaxTemperature.Top = txtMaxPressure.Top + 25;
                        lblMinMaxTemperature.Left = 5;

                        txtActualTemperature.Name = "txtActualTemperature";
                        txtActualTemperature.Width = 50;
                        txtActualTemperature.Top = lblMinMaxTemperature.Top + 20;
                        txtActualTemperature.Left = 5;
                        txtActualTemperature.Text = Properties.Settings.Default.ProductionTestActualTemperature.ToString();
                        txtActualTemperature.TextChanged += new EventHandler(this.onTextChanged_event);

                        txtMinTemperature.Name = "txtMinTemperature";
                        txtMinTemperature.Width = 50;
                        txtMinTemperature.Top = lblMinMaxTemperature.Top + 20;
                        txtMinTemperature.Left = txtActualTemperature.Right + 10;
                        txtMinTemperature.Text = Properties.Settings.Default.ProductionTestMinTemperature.ToString();
                        txtMinTemperature.TextChanged += new EventHandler(this.onTextChanged_event);

                        txtMaxTemperature.Name = "txtMaxTemperature";
                        txtMaxTemperature.Width = 50;
                        txtMaxTemperature.Top = txtMinTemperature.Top;
                        txtMaxTemperature.Left = txtMinTemperature.Right + 10;
                        txtMaxTemperature.Text = Properties.Settings.Default.ProductionTestMaxTemperature.ToString();
                        txtMaxTemperature.TextChanged += new EventHandler(this.onTextChanged_event);

                        dspDisplays[i].SubPanel.Controls.Add(txtActualTemperature);
                        dspDisplays[i].SubPanel.Controls.Add(txtMinTemperature);
                        dspDisplays[i].SubPanel.Controls.Add(txtMaxTemperature);
                        dspDisplays[i].SubPanel.Controls.Add(lblMinMaxTemperature);

                        // start / stop test button
                        this.btnStartStopProductionTest.Name = "btnStartStop";
                        this.btnStartStopProductionTest.Text = "Start test";
                        this.btnStartStopProductionTest.Top = lblSerialNumber.Top + 50;
                        this.btnStartStopProductionTest.Left = lblModemSubtype.Left;
                        this.btnStartStopProductionTest.Width = 300;
                        this.btnStartStopProductionTest.Height = 75;
                        this.btnStartStopProductionTest.Click += new EventHandler(this.onClick_event);
                        this.btnStartStopProductionTest.Enabled = false;
                        dspDisplays[i].SubPanel.Controls.Add(this.btnStartStopProductionTest);

                        //added progressbar
                        this.TestProgressBar.Name = "testProgressBar";
                        this.TestProgressBar.Width = 125;
                        this.TestProgressBar.Top = this.btnStartStopProductionTest.Top + 80;
                        this.TestProgressBar.Width = 300;
                        this.TestProgressBar.Left = lblModemSubtype.Left;
                        dspDisplays[i].SubPanel.Controls.Add(this.TestProgressBar);

                        //display productiontest information
                        this.ProductionTesten.Top = 0;
                        this.ProductionTesten.Left = 600;
                        this.ProductionTesten.Width = 390;
                        dspDisplays[i].SubPanel.Controls.Add(this.ProductionTesten);
                    }
                    #endregion

                    #region "label printser"
                    else if (i == (int)DisplayIndexes.Print)
                    {
                        dspDisplays[i].Text = "sticker printing";
                        Label Sicker_serial = new Label();
                        Sicker_serial.Name = "lblSerialPrinting";
                        Sicker_serial.Text = "Serial Number:";
                        Sicker_serial.Width = 175;
                        Sicker_serial.Top = 10;
                        Sicker_serial.Left = 5;
                        dspDisplays[i].SubPanel.Controls.Add(Sicker_serial);

                        //textbox input
                        this.txtSerialnumberPrinting.Name = "txtSerialnumberPrinting";
                        this.txtSerialnumberPrinting.Text = "37671601";
                        this.txtSerialnumberPrinting.MaxLength = 8;
                        this.txtSerialnumberPrinting.Top = Sicker_serial.Top + 25;
                        this.txtSerialnumberPrinting.Width = 175;
                        this.txtSerialnumberPrinting.Left = 5;
                        dspDisplays[i].SubPanel.Controls.Add(this.txtSerialnumberPrinting);

                        ServiceTool.xmlSettings.XmlSettings xmltemp = new ServiceTool.xmlSettings.XmlSettings("labelprinter.xml", "Art_Numbers");
                        ServiceTool.xmlSettings.XmlSettings xmltemp2 = new ServiceTool.xmlSettings.XmlSettings("labelprinter.xml", "Art_Names");


                        Label Sticker_ArtNo = new Label();
                        Sticker_ArtNo.Name = "lblArtNo";
                        Sticker_ArtNo.Text = "Art. Number:";
                        Sticker_ArtNo.Width = 175;
                        Sticker_ArtNo.Top = this.txtSerialnumberPrinting.Top + 55;
                        Sticker_ArtNo.Left = 5;
                        dspDisplays[i].SubPanel.Controls.Add(Sticker_ArtNo);

                        int selected = Properties.Settings.Default.printingArtNumberIndex;

                        this.cbArtnumberPrinting.Name = "cbArtnumberPrinting";
                        this.cbArtnumberPrinting.Top = Sticker_ArtNo.Top + 25;
                        this.cbArtnumberPrinting.Width = 250;
                        this.cbArtnumberPrinting.Left = 5;
                        this.cbArtnumberPrinting.Items.AddRange(xmltemp.getAttributesObject());
                        if (this.cbArtnumberPrinting.Items.Count > 0 && this.cbArtnumberPrinting.Items.Count > selected) this.cbArtnumberPrinting.SelectedIndex = selected;
                        this.cbArtnumberPrinting.SelectedIndexChanged += new EventHandler(this.onSelectedIndexChanged_event);
                        dspDisplays[i].SubPanel.Controls.Add(this.cbArtnumberPrinting);


                        Label Sticker_ArtName = new Label();
                        Sticker_ArtName.Name = "lblArtName";
                        Sticker_ArtName.Text = "Art. Name:";
                        Sticker_ArtName.Width = 175;
                        Sticker_ArtName.Top = this.cbArtnumberPrinting.Top + 30;
                        Sticker_ArtName.Left = 5;
                        dspDisplays[i].SubPanel.Controls.Add(Sticker_ArtName);

                        selected = Properties.Settings.Default.printingArtNameIndex;
                        this.cbArtnamePrinting.Name = "cbArtnamePrinting";
                        this.cbArtnamePrinting.Top = Sticker_ArtName.Top + 25;
                        this.cbArtnamePrinting.Width = 250;
                        this.cbArtnamePrinting.Left = 5;
                        this.cbArtnamePrinting.Items.AddRange(xmltemp2.getAttributesObject());
                        if (this.cbArtnamePrinting.Items.Count > 0 && this.cbArtnamePrinting.Items.Count > selected) this.cbArtnamePrinting.SelectedIndex = selected; ;
                        this.cbArtnamePrinting.Enabled = false;
                        dspDisplays[i].SubPanel.Controls.Add(this.cbArtnamePrinting);

                        Label Sicker_serial2 = new Label();
                        Sicker_serial2.Name = "lblSerialPrinting";
                        Sicker_serial2.Text = "Printer:";
                        Sicker_serial2.Width = 175;
                        Sicker_serial2.Top = this.cbArtnamePrinting.Top + 40;
                        Sicker_serial2.Left = 5;
                        dspDisplays[i].SubPanel.Controls.Add(Sicker_serial2);

                        // editsettings
                        selected = Properties.Settings.Default.printingSelectedPrinterIndex;
                        this.cbPrinterSelect.Name = "cbPrinterSelect";
                        this.cbPrinterSelect.Width = 175;
                        this.cbPrinterSelect.Top = Sicker_serial2.Top + 25;
                        this.cbPrinterSelect.Left = 5;
                        this.cbPrinterSelect.Items.Add("Please select a printer");
                        this.cbPrinterSelect.Items.AddRange(new print.printer().getPrinters().Cast<object>().ToArray());
                        if (this.cbPrinterSelect.Items.Count > 0 && this.cbPrinterSelect.Items.Count > selected) this.cbPrinterSelect.SelectedIndex = selected;
                        this.cbPrinterSelect.DropDownStyle = ComboBoxStyle.DropDownList;
                        this.cbPrinterSelect.SelectedIndexChanged += new EventHandler(this.onSelectedIndexChanged_event);
                        dspDisplays[i].SubPanel.Controls.Add(this.cbPrinterSelect);

                        this.btnPrintSticker.Text = "Print\r\nSticker";
                        this.btnPrintSticker.Name = "btnPrint";
                        this.btnPrintSticker.Width = 85;
                        this.btnPrintSticker.Height = 70;
                        this.btnPrintSticker.Top = this.cbPrinterSelect.Top + 50;
                        this.btnPrintSticker.Left = 5;
                        this.btnPrintSticker.Click += new EventHandler(this.onClick_event);
                        dspDisplays[i].SubPanel.Controls.Add(this.btnPrintSticker);

                        this.btnPreview.Text = "Preview\r\nSticker";
                        this.btnPreview.Name = "btnPreview";
                        this.btnPreview.Width = 85;
                        this.btnPreview.Height = 70;
                        this.btnPreview.Top = this.btnPrintSticker.Top;
                        this.btnPreview.Left = this.btnPrintSticker.Left + this.btnPrintSticker.Width + 5;
                        this.btnPreview.Click += new System.EventHandler(this.onClick_event);
                        dspDisplays[i].SubPanel.Controls.Add(this.btnPreview);

                        //CheckBox for barcode sticker selection
                        this.cbBoxSticker.Name = "cbBoxSticker";
                        this.cbBoxSticker.Text = "BOX sticker";
                        this.cbBoxSticker.Width = 150;
                        this.cbBoxSticker.Top = Sicker_serial.Top;
                        this.cbBoxSticker.Left = 250;
                        this.cbBoxSticker.Checked = true;
                        dspDisplays[i].SubPanel.Controls.Add(this.cbBoxSticker);

                        //CheckBox for PCB sticker selection
                        this.cbPcbSticker.Name = "cbBoxSticker";
                        this.cbPcbSticker.Text = "PCB sticker";
                        this.cbPcbSticker.Width = 150;
                        this.cbPcbSticker.Top = this.cbBoxSticker.Top + 25;
                        this.cbPcbSticker.Left = 250;
                        this.cbPcbSticker.Checked = true;
                        dspDisplays[i].SubPanel.Controls.Add(this.cbPcbSticker);

                        //CheckBox for product sticker selection
                        this.cbProductSticker.Name = "cbBoxSticker";
                        this.cbProductSticker.Text = "PRODUCT sticker";
                        this.cbProductSticker.Width = 150;
                        this.cbProductSticker.Top = this.cbPcbSticker.Top + 25;
                        this.cbProductSticker.Left = 250;
                        this.cbProductSticker.Checked = true;
                        dspDisplays[i].SubPanel.Controls.Add(this.cbProductSticker);

                        //CheckBox for pulse stciker selection
                        this.cbPulseSticker.Name = "cbPulseSticker";
                        this.cbPulseSticker.Text = "PULSE ONLY sticker";
                        this.cbPulseSticker.Width = 150;
                        this.cbPulseSticker.Top = this.cbProductSticker.Top + 25;
                        this.cbPulseSticker.Left = 250;
                        this.cbPulseSticker.Checked = true;
                        dspDisplays[i].SubPanel.Controls.Add(this.cbPulseSticker);

                        // sticker printing preview
                        this.pnPrintPreview.Name = "pnPrintPreview";
                        this.pnPrintPreview.Width = 190;
                        this.pnPrintPreview.Height = 400;
                        this.pnPrintPreview.Top = Sicker_serial.Top;
                        this.pnPrintPreview.Left = this.cbBoxSticker.Left + this.cbBoxSticker.Width;
                        this.pnPrintPreview.BorderStyle = BorderStyle.FixedSingle;
                        this.pnPrintPreview.Paint += new PaintEventHandler(this.StickerPreview_Paint);
                        dspDisplays[i].SubPanel.Controls.Add(this.pnPrintPreview);
                    }
                    #endregion

                    #region "LTE Test"

                    else if (i == (int)DisplayIndexes.ModemConfigInfo)
                    {
                        dspDisplays[i].Text = "LTE Test";

                        // button read config
                        btnReadConfig1.Text = "Read\r\nConfig\r\nTEST 1";
                        btnReadConfig1.Name = "btnReadConfig1";
                        btnReadConfig1.Width = 975;
                        btnReadConfig1.Height = 100;
                        btnReadConfig1.Top = 25;
                        btnReadConfig1.Left = 5;
                        btnReadConfig1.Click += new EventHandler(this.onClick_event);
                        dspDisplays[i].SubPanel.Controls.Add(btnReadConfig1);

                        // button read config
                        btnReadConfig2.Text = "Read\r\nConfig\r\nTEST 2";
                        btnReadConfig2.Name = "btnReadConfig2";
                        btnReadConfig2.Width = 975;
                        btnReadConfig2.Height = 100;
                        btnReadConfig2.Top = btnReadConfig1.Top + btnReadConfig1.Height + 25;
                        btnReadConfig2.Left = 5;
                        btnReadConfig2.Click += new EventHandler(this.onClick_event);
                        dspDisplays[i].SubPanel.Controls.Add(btnReadConfig2);

                        // button reset module
                        btnReadConfig3.Text = "RESET MODULE";
                        btnReadConfig3.Name = "btnReadConfig3";
                        btnReadConfig3.Width = 975;
                        btnReadConfig3.Height = 100;
                        btnReadConfig3.Top = btnReadConfig2.Top + btnReadConfig2.Height + 25;
                        btnReadConfig3.Left = 5;
                        btnReadConfig3.Click += new EventHandler(this.onClick_event);
                        dspDisplays[i].SubPanel.Controls.Add(btnReadConfig3);

                        // progressbar met marquee
                        pbTestLTE.Name = "pbTestLTE";
                        pbTestLTE.Top = btnReadConfig3.Top + btnReadConfig3.Height + 25;
                        pbTestLTE.Left = 5;
                        pbTestLTE.Width = 975;
                        pbTestLTE.Height = 50;
                        pbTestLTE.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
                        pbTestLTE.MarqueeAnimationSpeed = 25;
                        pbTestLTE.Visible = false;
                        dspDisplays[i].SubPanel.Controls.Add(pbTestLTE);
                    }
                    #endregion

                    dspDisplays[i].Top = 10;
                    dspDisplays[i].Visible = false;
                    dspDisplays[i].AutoScroll = true;
                    dspDisplays[i].BackColor = Color.White;

                    tabControlDisplay.TabPages.Add(dspDisplays[i]);
                }

                // set selected index (Properties, to default 0)
                ActiveDisplay = Properties.Settings.Default.DisplayIndex;
                if ((tabControlDisplay.TabCount <= ActiveDisplay) || (ActiveDisplay < 0)) ActiveDisplay = 0;
                tabControlDisplay.SelectedIndex = ActiveDisplay;        // this already triggers an onSelectedIndexChatnged_event
                dspDisplays[ActiveDisplay].Visible = true;

                //set username label
                string Username = "<not set>";
                if (!string.IsNullOrEmpty(Properties.Settings.Default.GDTserverLogin))
                {
                    Username = Properties.Settings.Default.GDTserverLogin;

                    var api = new BRIDAVANServer.BRIDAVANServerAPI();
                    if (api.AuthorisationCheck(Properties.Settings.Default.GDTserverLogin, Properties.Settings.Default.GDTserverPwd) == false)
                    {
                        txtUserName.ForeColor = System.Drawing.Color.Red;
                    }
                }
                txtUserName.Text = "user: " + Username;

                txtComStatus.Alignment = ToolStripItemAlignment.Right;
                tmpLable.Alignment = ToolStripItemAlignment.Right;
                txtCommunicationString.Alignment = ToolStripItemAlignment.Right;

                //add event to check com port connection status
                EMP_ApplicationLayer.EMP_SecureLayer.EMP_TransportLayer.USB_Device.ComPortMessage += SetComConnectionStatus;
                EMP_ApplicationLayer.EMP_SecureLayer.EMP_TransportLayer.USB_Device.Message += USB_Device_Message;
                EMP_ApplicationLayer.EMP_SecureLayer.EMP_TransportLayer.Message += USB_Device_Message;


                // add event to reseive communication
                EMP_ApplicationLayer.DataReady += ProgressReceivedData;
                EMP_ApplicationLayer.EMP_SecureLayer.EMP_TransportLayer.RawDataReady += EMP_TransportLayer_DataReady;
                EMP_ApplicationLayer.EMP_SecureLayer.EMP_TransportLayer.DataSent += EMP_TransportLayer_DataSent;

                EMP_ApplicationLayer.EMP_SecureLayer.EMP_TransportLayer.AckReceived += EMP_TransportLayer_AckReceived;
                EMP_ApplicationLayer.EMP_SecureLayer.EMP_TransportLayer.AckSent += EMP_TransportLayer_AckSent;

                //listen to changes in settings
                Properties.Settings.Default.PropertyChanged += Default_PropertyChanged;

                // make and start the gui thread
                gui = new GUI_interactions.GUI(this);

                // make and init at command control to process AT commands
                at = new ServiceTool.ATControl.AT_Control(this);

                //create instance of production test
                ptest = new ProductionTestNS.ProductionTest(this);

                frmSerial = new frmSerialPort(this);

                // start connection reciver thread
                StartConnectionReceiverThread();

                // fil comport combo box for external reference sensor
                getComPorts(cbBaroRefComPorts);
                getComPorts(cbPowersupplyCom);


                // set modem status labels
                SetModemConnectionStatus("Modem not connected", false);

                //make modem status read only
                foreach (SettingsTableRow st in ModemStatusSettings)
                {
                    st.ReadOnly = true;
                }


                // remove unnecessary tabpages
                tabControlDisplay.TabPages.Remove(dspDisplays[(int)DisplayIndexes.Print]);
                tabControlDisplay.TabPages.Remove(dspDisplays[(int)DisplayIndexes.ProductionTest]);
                tabControlDisplay.TabPages.Remove(dspDisplays[(int)DisplayIndexes.CustomSettings]);
                tabControlDisplay.TabPages.Remove(dspDisplays[(int)DisplayIndexes.DirectATcommands]);
                tabControlDisplay.TabPages.Remove(dspDisplays[(int)DisplayIndexes.ModemConfigInfo]);
            }
            catch (Exception ex)
            {
                LOG.Error(string.Format("Exception: {0}\r\nStack: {1}", ex.Message, ex.StackTrace));
            }
        }


    }
}
