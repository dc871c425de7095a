/*
 * Runs a modem production test as a state machine on a background task. start or startSimTest fill
 * in the settings and modem details and then launch thread_ProductionTest, which loops while
 * test_settings.running is true and runs the case for the current ProductionTestStates value once
 * per pass. Device replies enter through ProductionTestMessage into the single-slot uart_msg
 * mailbox, which the loop polls and clears. Each step sends its requests in the prepare substate
 * and checks replies in waitForResponse, with one shared Stopwatch for timeouts.
 * productionTestNext reports progress to the caller's callback and advances the state.
 * productionTestEnd reports the final result, writes a log file, stops the loop and, for a passing
 * POST run, appends the modem's numbers to a local CSV that the duplicate checks read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;


namespace ServiceTool.ProductionTestNS
{
    /// <summary>
    /// Only one run can be active per instance, because both start methods return early while
    /// test_settings.running is true. The public check methods can be called at any time, and each
    /// of them creates the CSV if it is missing.
    /// </summary>
    public class ProductionTest
    {
        /// <summary>
        /// Centre and half-width of the bands the Prime Plus analog check accepts. Channel 2 must
        /// read 6300 to 7300 ohm and channel 1 must read 1.0 to 1.6 V. Both bounds are inclusive,
        /// because the checks reject only values strictly outside them.
        /// </summary>
        private static double TEST_RESISTOR = 6800;
        private static double RES_TOLERANCE = 500;
        private static double TEST_VOLTAGES = 1.3;
        private static double VOLT_TOLERANCE = 0.3;

        /// <summary>
        /// Single-slot mailbox between the thread that calls ProductionTestMessage and the worker
        /// loop. newMsg true means data, type and port hold an unread reply, and the consumer
        /// clears newMsg to free the slot. Only one reply can be pending, so a second one either
        /// waits in ProductionTestMessage or is dropped.
        /// </summary>
        private struct ProductionTestMessages
        {
            public Boolean newMsg;
            public object data;
            public uint type;
            public int port;
        }
        /// <summary>
        /// waiting keeps a step open and switches it to waitForResponse. skipped, success and fail
        /// are final results for a panel. When passed to productionTestEnd, they select the
        /// ABORTED, PASSED or FAILED log file name.
        /// </summary>
        public enum ProductionTestResult
        {
            skipped,
            success,
            fail,
            waiting,
        }
        /// <summary>
        /// Steps run in declaration order, because productionTestNext advances by adding 1. The
        /// numeric value also indexes test_enabled and is multiplied into the progress figure, so
        /// reordering or inserting members changes both. The 17 members give a progress step of
        /// 1000 / 17 = 58.
        /// </summary>
        public enum ProductionTestStates
        {
            preconditionsCheck = 0,
            CheckFirmwareMain,
            CheckFirmwareExtension,
            ScanPCBA,
            ScanSimNumber,
            CheckBaro,
            CheckLoggers,
            CheckPowerActive,
            NetworkRegistration,
            InternalPower,
            ExternalPower,
            GPS,
            WriteModemSettings,
            BRIDAVAN_Server,
            CheckPowerInactive,
            PrintStickers,
            Ready
        }
        /// <summary>
        /// prepare sends a step's requests and waitForResponse polls the mailbox.
        /// productionTestNext with waiting switches to waitForResponse, and every advance to the
        /// next state resets this to prepare.
        /// </summary>
        private enum ProductionTestSubState
        {
            prepare,
            waitForResponse,
        }
        /// <summary>
        /// start uses POST: the server record is created, a wake-up delay is set afterwards, and a
        /// passing run is appended to the CSV. startSimTest uses PUT: only the shutdown setting is
        /// written, and productionTestEnd appends nothing to the CSV.
        /// </summary>
        private enum ServerCall
        {
            POST,
            PUT
        }
        /// <summary>
        /// Data collected about the unit under test. On a passing POST run, the serial, PCBA, SIM
        /// and IMEI numbers and both currents form the CSV row. The serial, PCBA and SIM digits
        /// also feed the seed in getRandomDelaySec.
        /// </summary>
        private struct modemInfo
        {
            public string serial_number;
            public BaseForm.ModemTypes modem_type;
            public byte modem_subType;
            public int NmbrPorts;
            public bool ExtensionBoardPresent;
            public string PCBA_number;
            public string SIM_number;
            public string IMEI_number;
            public string active_current;
            public string inactive_current;
        }

        /// <summary>
        /// test_enabled holds one flag per ProductionTestStates member. currentLoggerNmbr is the
        /// 0-based logger index that the logger step walks from 0 up to 6. loggerRetryCounter
        /// counts SDI-12 serial re-requests for the current logger and is reset on each prepare
        /// pass.
        /// </summary>
        private struct productiontestSettings
        {
            public bool running;
            public bool[] test_enabled;
            public bool write_sim_settings_enabled;
            public bool write_modem_settings_enabled;
            public string testlogLocation;
            public string TestDataLog;
            public int minSignStrength;
            public int currentLoggerNmbr;
            public int loggerRetryCounter;
        }

        /// <summary>
        /// Alternating send and wait steps for the Prime Plus and Prime Pulse sub-tests. Those
        /// loops advance with += 1, so each SET_ value must be declared directly before its RESP_
        /// value, and GET_MEASUREMENT before RESP_GET_MEASUREMENT.
        /// </summary>
        private enum sensor_test_case
        {
            SET_INTERFACE = 0,
            RESP_SET_INTERFACE,
            SET_PREHEAT,
            RESP_SET_PREHEAT,
            SET_SAMPLERATE,
            RESP_SET_SAMPLERATE,
            SET_ALWAYSON,
            RESP_SET_ALWAYSON,
            STOP,
            RESP_STOP,
            START,
            RESP_START,
            GET_MEASUREMENT,
            RESP_GET_MEASUREMENT
        };
        /// <summary>
        /// Connection and modem configuration, filled from the application settings by start or
        /// from the SimConfig settings by startSimTest. networkRegTimeout is in seconds and bounds
        /// both the network registration step and the server step.
        /// </summary>
        private struct serverInfo
        {
            public bool executeGDTtest;
            public ServerCall call;
            public string GDTserverAddress;
            public string GDTloginName;
            public string GDTloginPassword;
            public int networkRegTimeout;
            public string APNaddress;
            public string APNusername;
            public string APNpassword;
            public string SIMpin;
            public string BOaddress;
            public int BOport;
        }

        /// <summary>
        /// Current step. The worker loop reads and advances it, and onCheckStickers also reads it
        /// to make sure a late sticker result only applies while the printing step is active.
        /// </summary>
        private ProductionTestStates ProductionTestState;
        private ProductionTestSubState ProductionTestSubstate;
        /// <summary>
        /// Reference barometer, replaced with a fresh instance on every prepare pass of the baro
        /// step.
        /// </summary>
        private ServiceTool.ProductionTest.RefBaro baro = new ServiceTool.ProductionTest.RefBaro();
        private modemInfo modem_info = new modemInfo();
        private serverInfo server_info = new serverInfo();
        private frmFirmwareUpdate firmwareUpdater;
        private productiontestSettings test_settings = new productiontestSettings();
        /// <summary>
        /// Created by CheckPowerActive and read again by CheckPowerInactive, so the inactive
        /// reading depends on the active step having run first.
        /// </summary>
        private ServiceTool.ProductionTest.PowerSupply powersupply;
        private ProductionTestMessages uart_msg = new ProductionTestMessages();
        private BaseForm _BaseForm;
        /// <summary>
        /// Receives the panel index (-1 for none), the result, a short text, the log text and a
        /// progress value. The progress value is 1 while waiting, otherwise 58 times the state
        /// number, and 1000 when Ready completes. The callback may be null, so every call is
        /// guarded.
        /// </summary>
        private Action<int, ProductionTestResult, string, string, int> callback = null;
        /// <summary>
        /// Shared timeout clock. restart_timer resets it and check_timeout compares its elapsed
        /// seconds, so each step's timeout counts from the most recent restart_timer call in that
        /// step.
        /// </summary>
        private System.Diagnostics.Stopwatch Productiontest_timeoutTimer = new System.Diagnostics.Stopwatch();
        public ProductionTest(BaseForm _baseform)
        {
            _BaseForm = _baseform;
        }
        /// <summary>
        /// Starts a full production run with every step enabled, taking the server, APN and
        /// back-office values from the application settings. The worker task is started only after
        /// all run state has been reset, so the loop never sees values left over from an earlier
        /// run.
        /// </summary>
        public void start(string serial, BaseForm.ModemTypes modem_type, bool ExtensionBoardPresent, int nmbr_ports, byte modem_subType, Action<int, ProductionTestResult, string, string, int> callbackFunction)
        {
            // A second start while a run is active is ignored, and its callback is not stored.
            if (test_settings.running)
                return;
            callback = callbackFunction;

            // One flag per state, indexed by the state's numeric value, so the array length
            // follows the enum.
            test_settings.test_enabled = new bool[Enum.GetNames(typeof(ProductionTestStates)).Length];
            for (int i = 0; i < test_settings.test_enabled.Length; i++)
                test_settings.test_enabled[i] = true;

            test_settings.write_sim_settings_enabled = true;
            test_settings.write_modem_settings_enabled = true;

            _BaseForm.ProductionTesten.StartStop(true);
            _BaseForm.gui.setMinimum(_BaseForm.TestProgressBar, 0);
            // A maximum of 1000 matches the scale of the progress value passed to the callback.
            _BaseForm.gui.setMaximum(_BaseForm.TestProgressBar, 1000);
            _BaseForm.gui.setValue(_BaseForm.TestProgressBar, 0);
            // The log text is rebuilt for each run. Every later step appends lines to it, and
            // productionTestEnd writes it to a file.
            test_settings.TestDataLog = "Test started at: " + System.DateTime.Now.ToString();
            test_settings.testlogLocation = Properties.Settings.Default.TestLogLocation;
            // Lowest accepted RSSI in dBm. A reading of -85 passes and -105 fails.
            test_settings.minSignStrength = -99;
            modem_info.serial_number = serial;
            modem_info.modem_type = modem_type;
            modem_info.modem_subType = modem_subType;
            modem_info.ExtensionBoardPresent = ExtensionBoardPresent;
            modem_info.NmbrPorts = nmbr_ports;
            modem_info.PCBA_number = "";
            modem_info.SIM_number = "";
            modem_info.IMEI_number = "";
            server_info.executeGDTtest = Properties.Settings.Default.BRIDAVANTest;
            // POST makes the server step create the modem record, and makes productionTestEnd
            // append the CSV row on success.
            server_info.call = ServerCall.POST;
            server_info.GDTserverAddress = Properties.Settings.Default.GDTserver;
            server_info.GDTloginName = Properties.Settings.Default.GDTserverLogin;
            server_info.GDTloginPassword = Properties.Settings.Default.GDTserverPwd;
            server_info.networkRegTimeout = Properties.Settings.Default.ProductionTestNetworkRegisterTimeout;
            server_info.APNaddress = Properties.Settings.Default.ApnAddress;
            server_info.APNusername = Properties.Settings.Default.ApnUsername;
            server_info.APNpassword = Properties.Settings.Default.ApnPassword;
            server_info.SIMpin = Properties.Settings.Default.Pincode;
            server_info.BOaddress = Properties.Settings.Default.BackOfficeAddress;
            server_info.BOport = Properties.Settings.Default.BackOfficePort;
            // Both the state and the substate are reset, because an aborted run can leave them
            // anywhere.
            ProductionTestSubstate = ProductionTestSubState.prepare;
            ProductionTestState = ProductionTestStates.preconditionsCheck;
            // Clears any reply left in the mailbox from an earlier run, including a set newMsg
            // flag.
            uart_msg = new ProductionTestMessages();

            test_settings.currentLoggerNmbr = 0;
            // running must be true before the task starts. Otherwise ProductionTestMessage drops
            // every reply, and the do-while loop ends after its first pass.
            test_settings.running = true;
            // LongRunning gives the blocking loop its own thread, which also shows message boxes
            // and dialogs.
            Task.Factory.StartNew(() => thread_ProductionTest(), TaskCreationOptions.LongRunning);
        }
        /// <summary>
        /// Starts a shorter run that registers on the network, writes SIM and back-office settings,
        /// and sends the server a shutdown PUT, using the SimConfig settings. Only
        /// NetworkRegistration, WriteModemSettings, BRIDAVAN_Server and Ready are enabled.
        /// CheckPowerActive and CheckPowerInactive still run, because they do not read
        /// test_enabled.
        /// </summary>
        public void startSimTest(string serial, BaseForm.ModemTypes modem_type, bool ExtensionBoardPresent, byte modem_subType, Action<int, ProductionTestResult, string, string, int> callbackFunction)
        {
            if (test_settings.running)
                return;
            callback = callbackFunction;

            test_settings.test_enabled = new bool[Enum.GetNames(typeof(ProductionTestStates)).Length];
            // With preconditionsCheck disabled, the serial number is neither validated nor checked
            // against the CSV in this mode.
            test_settings.test_enabled[(int)ProductionTestStates.preconditionsCheck] = false;
            test_settings.test_enabled[(int)ProductionTestStates.CheckFirmwareMain] = false;
            test_settings.test_enabled[(int)ProductionTestStates.CheckFirmwareExtension] = false;
            test_settings.test_enabled[(int)ProductionTestStates.ScanPCBA] = false;
            test_settings.test_enabled[(int)ProductionTestStates.ScanSimNumber] = false;
            test_settings.test_enabled[(int)ProductionTestStates.CheckBaro] = false;
            test_settings.test_enabled[(int)ProductionTestStates.CheckLoggers] = false;
            test_settings.test_enabled[(int)ProductionTestStates.CheckPowerActive] = false;
            test_settings.test_enabled[(int)ProductionTestStates.NetworkRegistration] = true;
            test_settings.test_enabled[(int)ProductionTestStates.InternalPower] = false;
            test_settings.test_enabled[(int)ProductionTestStates.ExternalPower] = false;
            test_settings.test_enabled[(int)ProductionTestStates.BRIDAVAN_Server] = true;
            test_settings.test_enabled[(int)ProductionTestStates.WriteModemSettings] = true;
            test_settings.test_enabled[(int)ProductionTestStates.GPS] = false;
            test_settings.test_enabled[(int)ProductionTestStates.CheckPowerInactive] = false;
            test_settings.test_enabled[(int)ProductionTestStates.PrintStickers] = false;
            test_settings.test_enabled[(int)ProductionTestStates.Ready] = true;
            test_settings.write_sim_settings_enabled = true;
            // The writes in WriteModemSettings depend only on write_sim_settings_enabled, which
            // stays true here.
            test_settings.write_modem_settings_enabled = false;

            _BaseForm.ProductionTesten.StartStop(true);
            _BaseForm.gui.setMinimum(_BaseForm.TestProgressBar, 0);
            _BaseForm.gui.setMaximum(_BaseForm.TestProgressBar, 1000);
            _BaseForm.gui.setValue(_BaseForm.TestProgressBar, 0);
            test_settings.TestDataLog = "Test started at: " + System.DateTime.Now.ToString();
            // An empty location sends the log file to the TestLogs folder under local application
            // data.
            test_settings.testlogLocation = "";
            // -150 dBm lowers the signal threshold, so a reading such as -105 that fails a full
            // run passes here.
            test_settings.minSignStrength = -150;
            modem_info.serial_number = serial;
            modem_info.modem_type = modem_type;
            modem_info.modem_subType = modem_subType;
            modem_info.ExtensionBoardPresent = ExtensionBoardPresent;
            modem_info.PCBA_number = "";
            modem_info.SIM_number = "";
            modem_info.IMEI_number = "";
            // The server step always runs in this mode, and PUT keeps productionTestEnd from
            // appending a CSV row.
            server_info.executeGDTtest = true;
            server_info.call = ServerCall.PUT;
            server_info.GDTserverAddress = Properties.Settings.Default.SimConfig_GDTserverAddress;
            server_info.GDTloginName = Properties.Settings.Default.GDTserverLogin;
            server_info.GDTloginPassword = Properties.Settings.Default.GDTserverPwd;
            // A fixed 120 s registration limit, so the network and server steps both time out
            // after 125 s.
            server_info.networkRegTimeout = 120;
            server_info.APNaddress = Properties.Settings.Default.SimConfig_ApnAddress;
            server_info.APNusername = Properties.Settings.Default.SimConfig_ApnUsername;
            server_info.APNpassword = Properties.Settings.Default.SimConfig_ApnPassword;
            server_info.SIMpin = Properties.Settings.Default.SimConfig_SimPin;
            server_info.BOaddress = Properties.Settings.Default.SimConfig_BOaddress;
            server_info.BOport = Properties.Settings.Default.SimConfig_BOport;
            ProductionTestSubstate = ProductionTestSubState.prepare;
            ProductionTestState = ProductionTestStates.preconditionsCheck;
            uart_msg = new ProductionTestMessages();

            test_settings.currentLoggerNmbr = 0;
            test_settings.running = true;
            Task.Factory.StartNew(() => thread_ProductionTest(), TaskCreationOptions.LongRunning);
        }
        /// <summary>
        /// Stops an active run from outside the loop. running is cleared first so the worker exits
        /// after its current pass. productionTestEnd then writes an ABORTED log file and reports
        /// skipped to the callback.
        /// </summary>
        public void abort()
        {
            if (test_settings.running)
            {
                test_settings.running = false;
                productionTestEnd(-1, ProductionTestResult.skipped, "", "");
            }
        }
        /// <summary>
        /// Stores a device reply for the worker loop, and ignores it unless a run is active. The
        /// port argument defaults to 0 and is stored with the reply.
        /// </summary>
        public void ProductionTestMessage(object data, uint type, int port = 0)
        {
            if (!test_settings.running)
                return;
            int count = 0;
            // While the previous reply is unread, the method sleeps one second at a time. The
            // reply is stored only if the slot frees within the first four sleeps. Otherwise it is
            // dropped after about five seconds.
            while (uart_msg.newMsg && count++ < 5)
                System.Threading.Thread.Sleep(1000);
            if (count >= 5)
                return;

            // newMsg is set last, so the loop sees the new reply only after data, type and port
            // are all written.
            uart_msg.data = data;
            uart_msg.type = type;
            uart_msg.port = port;
            uart_msg.newMsg = true;
        }
        public bool isRunning()
        {
            return test_settings.running;
        }
        /// <summary>
        /// Worker loop. Each pass runs the case for the current state once. Most waiting passes
        /// return at once when no reply is pending, so a case is re-entered continuously until a
        /// reply arrives or the step times out. The loop ends after the pass in which
        /// productionTestEnd clears running.
        /// </summary>
        private void thread_ProductionTest()
        {
            // count and sum are shared by the two power steps to average ADC readings. They start
            // at 0 for each run because they are locals of this loop.
            int count = 0;
            int sum = 0;
            BRIDAVANServer.BRIDAVANServerAPI api = new BRIDAVANServer.BRIDAVANServerAPI();
            // serverToken and lastconnection carry values from the server step's prepare pass to
            // its later waiting passes.
            string serverToken = "";
            string lastconnection = "";
            do
            {
                switch (ProductionTestState)
                {
                    // Validates the inputs before any device traffic. Each failure ends the run
                    // with a fail result and shows an error message. The break statements inside
                    // the nested checks leave the switch, so the closing productionTestNext is
                    // reached only when every check passes.
                    case ProductionTestStates.preconditionsCheck:
                        if (!test_settings.test_enabled[(int)ProductionTestState])
                        {
                            // The disabled step advances straight to the firmware check without
                            // updating a panel.
                            productionTestNext(-1, ProductionTestResult.skipped, "", "", true);
                        }
                        else if (String.IsNullOrEmpty(modem_info.serial_number))
                        {
                            productionTestEnd(-1, ProductionTestResult.fail, "No serial number", "No serial number");
                            MessageBox.Show("Please fill in the Serialnumber or Batchnumber", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        else if (!new Support.support().isNumeric(modem_info.serial_number))
                        {
                            productionTestEnd(-1, ProductionTestResult.fail, "Faulty serial number", "Invalid serial number (non-numeric)");
                            MessageBox.Show("Please fill in a valid numeric Serialnumber or Batchnumber", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        else if (checkSerialExist(modem_info.serial_number))
                        {
                            productionTestEnd(-1, ProductionTestResult.fail, "Faulty serial number", "Invalid serial number (already exists)");
                            MessageBox.Show("Serial number already exists", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        else
                        {
                            // The printer, article name and article number selections must all be
                            // above 0. PrintStickers later uses the printer index minus 1, and
                            // uses the two article indices unchanged.
                            if (Properties.Settings.Default.ProductionTestPrint)
                            {
                                if (Properties.Settings.Default.printingSelectedPrinterIndex <= 0)
                                {
                                    productionTestEnd(-1, ProductionTestResult.fail, "No printer selected", "No printer selected");
                                    MessageBox.Show("Please select a printer", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                                if (Properties.Settings.Default.printingArtNameIndex <= 0)
                                {
                                    productionTestEnd(-1, ProductionTestResult.fail, "No artikel name selected", "No artikel name selected");
                                    MessageBox.Show("Please select an artikel name", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                                if (Properties.Settings.Default.printingArtNumberIndex <= 0)
                                {
                                    productionTestEnd(-1, ProductionTestResult.fail, "No artikel number selected", "No artikel number selected");
                                    MessageBox.Show("Please select an artikel number", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                                if (String.IsNullOrEmpty(Properties.Settings.Default.printingBOaddress))
                                {
                                    productionTestEnd(-1, ProductionTestResult.fail, "No BackOffice Sticker Address", "No BackOffice Sticker Address filled in");
                                    MessageBox.Show("Please fill in a BackOffice Sticker Address", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                            }
                            // The server test needs an email-form login, an APN address, a
                            // back-office address, a positive port and a server address. The APN
                            // username, password and PIN are not checked.
                            if (server_info.executeGDTtest)
                            {
                                if (!new Support.support().IsValidEmail(server_info.GDTloginName))
                                {
                                    productionTestEnd(-1, ProductionTestResult.fail, "BRIDAVAN server username invalid", "BRIDAVAN server username invalid");
                                    MessageBox.Show("Please fill in a valid BRIDAVAN server username", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                                if (String.IsNullOrEmpty(server_info.APNaddress))
                                {
                                    productionTestEnd(-1, ProductionTestResult.fail, "APN address invalid", "APN address invalid");
                                    MessageBox.Show("Please fill in a valid APN address", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                                if (String.IsNullOrEmpty(server_info.BOaddress))
                                {
                                    productionTestEnd(-1, ProductionTestResult.fail, "BO address invalid", "BO address invalid");
                                    MessageBox.Show("Please fill in a valid BO address", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                                if (server_info.BOport <= 0)
                                {
                                    productionTestEnd(-1, ProductionTestResult.fail, "BO Port invalid", "BO Port invalid");
                                    MessageBox.Show("Please fill in a valid BO Port", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                                if (String.IsNullOrEmpty(server_info.GDTserverAddress))
                                {
                                    productionTestEnd(-1, ProductionTestResult.fail, "BRIDAVAN server address invalid", "BRIDAVAN server address invalid");
                                    MessageBox.Show("Please fill in a valid BRIDAVAN server address", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                            }
                            // A panel of -1 means no panel is updated. nextStep true advances to
                            // CheckFirmwareMain.
                            productionTestNext(-1, ProductionTestResult.success, "Serial OK", "Serial number <" + modem_info.serial_number + "> OK", true);
                        }
                        break;
                    // Asks for the main board application version and compares it with the version
                    // that getFirmwareVersion derives from the selected firmware file. If no file
                    // is selected, the step is skipped.
                    case ProductionTestStates.CheckFirmwareMain:
                        if (!test_settings.test_enabled[(int)ProductionTestState])
                        {
                            productionTestNext(0, ProductionTestResult.skipped, "", "", true);
                        }
                        else
                        {
                            if (ProductionTestSubstate == ProductionTestSubState.prepare)
                            {
                                if (String.IsNullOrEmpty(Properties.Settings.Default.firmwareMain))
                                {
                                    productionTestNext(0, ProductionTestResult.skipped, "No firmware selected", "No main board firmware selected", true);
                                }
                                else
                                {
                                    _BaseForm.AddMessageToQueue((uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_GET_APP_PROG_VER);
                                    // The timer starts when the request is queued, so the 5 s
                                    // limit covers the wait for the reply.
                                    restart_timer();
                                    productionTestNext(0, ProductionTestResult.waiting, "Getting fw version", "Getting fw version main board", false);
                                }
                            }
                            else if (ProductionTestSubstate == ProductionTestSubState.waitForResponse)
                            {
                                if (uart_msg.newMsg)
                                {
                                    // The slot is freed before the reply is inspected, so replies
                                    // of any other type are discarded here.
                                    uart_msg.newMsg = false;
                                    if (uart_msg.type == (uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_GET_APP_PROG_VER)
                                    {
                                        string fw_version;
                                        fw_version = (string)uart_msg.data;
                                        // Spaces are removed from the reported version before the
                                        // exact, case-sensitive comparison.
                                        fw_version = fw_version.Replace(" ", "");
                                        if (fw_version.Equals(new frmProdTest_Server().getFirmwareVersion(Properties.Settings.Default.firmwareMain)))
                                        {
                                            productionTestNext(0, ProductionTestResult.success, fw_version, "Main board firmware version: <" + fw_version + "> OK", true);
                                        }
                                        else
                                        {
                                            //Update firmware
                                            DialogResult dr;
                                            // On a mismatch the operator chooses. OK ends the run
                                            // as skipped (ABORTED log) and then opens the updater
                                            // modally on this worker thread. Cancel ends the run
                                            // as fail. The run is not resumed after an update, so
                                            // a new start is needed.
                                            dr = MessageBox.Show("Mainboard firmware need to be updated" + Environment.NewLine + "Press OK to start update process or CANCEL to stop the test" + Environment.NewLine + "After a successfull update the modem should be restarted", "Firmware Main Board", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                                            if (dr == DialogResult.OK)
                                            {
                                                productionTestEnd(0, ProductionTestResult.skipped, fw_version, "Main board firmware version: <" + fw_version + "> Needs to be updated");
                                                firmwareUpdater = new frmFirmwareUpdate(_BaseForm, Properties.Settings.Default.firmwareMain, frmFirmwareUpdate.selected_board.MAIN_BOARD);
                                                firmwareUpdater.ShowDialog();
                                            }
                                            else if (dr == DialogResult.Cancel)
                                            {
                                                productionTestEnd(0, ProductionTestResult.fail, fw_version, "Main board firmware version: <" + fw_version + "> Update cancelled");
                                            }
                                        }
                                    }
                                }
                                // The running check keeps a timeout from ending a run again after
                                // a reply in this same pass has already ended it.
                                if (check_timeout(5) && test_settings.running)
                                {
                                    productionTestEnd(0, ProductionTestResult.fail, "Timeout..", "Check firmware timeout!");
                                }
                            }
                        }
                        break;
                    // Same flow as the main board check, for the extension board firmware on panel
                    // 1.
                    case ProductionTestStates.CheckFirmwareExtension:
                        if (!test_settings.test_enabled[(int)ProductionTestState])
                        {
                            productionTestNext(1, ProductionTestResult.skipped, "", "", true);
                        }
                        else
                        {
                            if (ProductionTestSubstate == ProductionTestSubState.prepare)
                            {
                                if (String.IsNullOrEmpty(Properties.Settings.Default.firmwareExtension))
                                {
                                    productionTestNext(1, ProductionTestResult.skipped, "No firmware selected", "No extension board firmware selected", true);
                                }
                                else
                                {
                                    _BaseForm.AddMessageToQueue((uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_GPS_EXT_BOARD_FW);
                                    restart_timer();
                                    productionTestNext(1, ProductionTestResult.waiting, "Getting fw version", "Getting fw version extension board", false);
                                }
                            }
                            else if (ProductionTestSubstate == ProductionTestSubState.waitForResponse)
                            {
                                if (uart_msg.newMsg)
                                {
                                    uart_msg.newMsg = false;
                                    if (uart_msg.type == (uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_GPS_EXT_BOARD_FW)
                                    {
                                        string fw_version;
                                        fw_version = (string)uart_msg.data;
                                        fw_version = fw_version.Replace(" ", "");
                                        if (fw_version.Equals(new frmProdTest_Server().getFirmwareVersion(Properties.Settings.Default.firmwareExtension)))
                                        {
                                            productionTestNext(1, ProductionTestResult.success, fw_version, "Extension board firmware version: <" + fw_version + "> OK", true);
                                        }
                                        else
                                        {
                                            //Update firmware
                                            DialogResult dr;
                                            dr = MessageBox.Show("Extension firmware need to be updated" + Environment.NewLine + "Press OK to start update process or CANCEL to stop the test" + Environment.NewLine + "After a successfull update the modem should be restarted", "Firmware Extension Board", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                                            if (dr == DialogResult.OK)
                                            {
                                                productionTestEnd(1, ProductionTestResult.skipped, fw_version, "Extension board firmware version: <" + fw_version + "> Needs to be updated");
                                                firmwareUpdater = new frmFirmwareUpdate(_BaseForm, Properties.Settings.Default.firmwareExtension, frmFirmwareUpdate.selected_board.EXTENSION_BOARD);
                                                firmwareUpdater.ShowDialog();
                                            }
                                            else if (dr == DialogResult.Cancel)
                                            {
                                                productionTestEnd(1, ProductionTestResult.fail, fw_version, "Extension board firmware version: <" + fw_version + "> Update cancelled");
                                            }
                                        }
                                    }
                                }
                                if (check_timeout(5) && test_settings.running)
                                {
                                    productionTestEnd(1, ProductionTestResult.fail, "Timeout..", "Check firmware timeout!");
                                }
                            }
                        }
                        break;
                    // Prompts for a scanned PCBA number, only for Prime modems and only when the
                    // server test runs. The number is later sent to the server and written to the
                    // CSV.
                    case ProductionTestStates.ScanPCBA:
                        if (!test_settings.test_enabled[(int)ProductionTestState])
                        {
                            productionTestNext(2, ProductionTestResult.skipped, "", "", true);
                        }
                        else
                        {
                            if (server_info.executeGDTtest)
                            {
                                if (modem_info.modem_type == BaseForm.ModemTypes.Prime)
                                {
                                    modem_info.PCBA_number = Microsoft.VisualBasic.Interaction.InputBox("Scan PCBA number", "PCBA number", "", -1, -1);
                                    // An empty entry fails the run, and Cancel on the input box
                                    // also returns an empty string.
                                    if (modem_info.PCBA_number != "")
                                    {
                                        // Column 1 of the CSV holds PCBA numbers. For a duplicate,
                                        // the operator can continue or end the run.
                                        if (checkProductNumbers(modem_info.PCBA_number, 1))
                                        {
                                            if (MessageBox.Show("PCBA number already exists in the database! Still want to proceed?", "PCBA number exists", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                                            {
                                                productionTestEnd(2, ProductionTestResult.fail, "PCBA number excist", "PCBA number " + modem_info.PCBA_number + " allready excist");
                                                // Leaves the switch, so the success report below is
                                                // not reached.
                                                break;
                                            }
                                        }
                                        productionTestNext(2, ProductionTestResult.success, modem_info.PCBA_number, "PCBA number: " + modem_info.PCBA_number, true);
                                    }
                                    else
                                    {
                                        productionTestEnd(2, ProductionTestResult.fail, modem_info.PCBA_number, "PCBA number: " + modem_info.PCBA_number);
                                    }
                                }
                                else
                                {
                                    productionTestNext(2, ProductionTestResult.skipped, "", "PCBA number skipped, modem type not a Prime (Plus)", true);
                                }
                            }
                            else
                            {
                                productionTestNext(2, ProductionTestResult.skipped, "", "PCBA number skipped, no BRIDAVAN server test", true);
                            }
                        }
                        break;
                    // Same scan as the PCBA step, for every modem type, checking CSV column 2.
                    case ProductionTestStates.ScanSimNumber:
                        if (!test_settings.test_enabled[(int)ProductionTestState])
                        {
                            productionTestNext(3, ProductionTestResult.skipped, "", "", true);
                        }
                        else
                        {
                            if (server_info.executeGDTtest)
                            {
                                modem_info.SIM_number = Microsoft.VisualBasic.Interaction.InputBox("Scan SIM number", "SIM number", "", -1, -1);
                                if (modem_info.SIM_number != "")
                                {
                                    if (checkProductNumbers(modem_info.SIM_number, 2))
                                    {
                                        if (MessageBox.Show("SIM number already exists in the database! Still want to proceed?", "SIM number exists", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                                        {
                                            productionTestEnd(3, ProductionTestResult.fail, "SIM number excist", "SIM number " + modem_info.SIM_number + " allready excist");
                                            break;
                                        }
                                    }
                                    productionTestNext(3, ProductionTestResult.success, modem_info.SIM_number, "SIM number: " + modem_info.SIM_number, true);
                                }
                                else
                                {
                                    productionTestEnd(3, ProductionTestResult.fail, modem_info.SIM_number, "SIM number: " + modem_info.SIM_number);
                                }
                            }
                            else
                            {
                                productionTestNext(3, ProductionTestResult.skipped, "", "SIM number skipped, no BRIDAVAN server test", true);
                            }
                        }
                        break;
                    // Compares the modem's air pressure with a reference barometer, and its
                    // temperature with a configured actual temperature.
                    case ProductionTestStates.CheckBaro:
                        if (!test_settings.test_enabled[(int)ProductionTestState])
                        {
                            productionTestNext(4, ProductionTestResult.skipped, "", "", true);
                        }
                        else
                        {
                            if (ProductionTestSubstate == ProductionTestSubState.prepare)
                            {
                                // The waiting report is sent first so the panel shows progress
                                // while the reference is read.
                                productionTestNext(4, ProductionTestResult.waiting, "Getting ref", "Getting ref baro value", false);
                                // A fresh reference instance is used for each run. It is polled
                                // every 100 ms for up to 10 s before the modem is asked.
                                baro = new ServiceTool.ProductionTest.RefBaro();
                                baro.start(false);
                                restart_timer();
                                while (!baro.isReady())
                                {
                                    System.Threading.Thread.Sleep(100);
                                    if (check_timeout(10) && test_settings.running)
                                    {
                                        productionTestEnd(4, ProductionTestResult.fail, "Baro ref timeout..", "Read baro ref timeout!");
                                        break;
                                    }
                                }
                                // The modem request is queued after the reference wait and the
                                // timer is restarted, so the 5 s reply limit starts here.
                                _BaseForm.AddMessageToQueue((uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_AIR_PRESS_GET);
                                restart_timer();
                                productionTestNext(4, ProductionTestResult.waiting, "Getting baro modem", "Getting parameter AirPressure", false);

                            }
                            else if (ProductionTestSubstate == ProductionTestSubState.waitForResponse)
                            {
                                if (uart_msg.newMsg)
                                {
                                    if (uart_msg.type == (uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_AIR_PRESS_GET)
                                    {
                                        // The reply carries a display string at [0], the pressure
                                        // at [1] and the temperature at [2]. The string is what
                                        // the panel and log show.
                                        var values = uart_msg.data as object[];
                                        double modem_value = (double)values[1];
                                        double ref_value = baro.getValueDouble();
                                        double minPressure = Properties.Settings.Default.ProductionTestMinPressure;
                                        double maxPressure = Properties.Settings.Default.ProductionTestMaxPressure;
                                        var modem_temp = (double)values[2];
                                        var modem_temp_act = Properties.Settings.Default.ProductionTestActualTemperature;
                                        var modem_tempMin = Properties.Settings.Default.ProductionTestMinTemperature;
                                        var modem_tempMax = Properties.Settings.Default.ProductionTestMaxTemperature;

                                        // The modem-minus-reference difference must lie within the
                                        // minimum and maximum settings, inclusive. For example,
                                        // with limits -2 and 2, a modem reading of 1013.5 against
                                        // a reference of 1012.0 gives 1.5 and passes, while 1015.0
                                        // gives 3.0 and fails. Temperature uses the same rule
                                        // against the actual-temperature setting.
                                        if (modem_value - ref_value > maxPressure || modem_value - ref_value < minPressure)
                                        {
                                            productionTestEnd(4, ProductionTestResult.fail, (string)values[0], "Modem Pressure fail (" + (string)values[0] + ")");
                                        }
                                        else if (modem_temp - modem_temp_act > modem_tempMax || modem_temp - modem_temp_act < modem_tempMin)
                                        {
                                            productionTestEnd(4, ProductionTestResult.fail, (string)values[0], "Modem Temperature fail (" + (string)values[0] + ")");
                                        }
                                        else
                                        {
                                            productionTestNext(4, ProductionTestResult.success, (string)values[0], "Modem Temperature and Baro OK (" + (string)values[0] + ")", true);
                                        }
                                    }
                                    // Cleared after handling, so a reply of another type is
                                    // discarded too.
                                    uart_msg.newMsg = false;
                                }
                                if (check_timeout(5) && test_settings.running)
                                {
                                    productionTestEnd(4, ProductionTestResult.fail, "Baro modem timeout..", "Read modem baro timeout");
                                }
                            }
                        }
                        break;
                    // Walks loggers 0 to 5. Logger n reports its identification on panel 5 + 2n
                    // and its measurement on panel 6 + 2n, so the loggers use panels 5 to 16.
                    case ProductionTestStates.CheckLoggers:
                        if (!test_settings.test_enabled[(int)ProductionTestState])
                        {
                            // When the step is disabled, all 12 logger panels are marked skipped
                            // and the state advances with no panel.
                            for (int i = 0; i < 12; i++)
                                productionTestNext(5 + i, ProductionTestResult.skipped, "", "", false);
                            productionTestNext(-1, ProductionTestResult.skipped, "", "", true);
                        }
                        else
                        {
                            if (ProductionTestSubstate == ProductionTestSubState.prepare)
                            {
                                // The retry counter and timer are reset on every prepare pass, so
                                // each logger gets its own 10 s window and retry budget.
                                test_settings.loggerRetryCounter = 0;
                                restart_timer();
                                // Bit n of ProductionTestActiveLoggers selects logger n. For
                                // example, a mask of 5 tests loggers 0 and 2 and skips the rest.
                                // Requests go to port n + 1.
                                if ((Properties.Settings.Default.ProductionTestActiveLoggers & (1 << test_settings.currentLoggerNmbr)) > 0)
                                {
                                    _BaseForm.LoggerRequest(test_settings.currentLoggerNmbr + 1, Ralrarex_Communication.Ralrarex.GetCommands.Serial);
                                    productionTestNext(5 + (test_settings.currentLoggerNmbr * 2), ProductionTestResult.waiting, "Getting serial", "Logger " + test_settings.currentLoggerNmbr + " getting serial number", false);
                                }
                                else
                                {
                                    productionTestNext(5 + (test_settings.currentLoggerNmbr * 2), ProductionTestResult.skipped, "-", "Test logger " + test_settings.currentLoggerNmbr + " not requested", false);
                                    productionTestNext(5 + (test_settings.currentLoggerNmbr * 2) + 1, ProductionTestResult.skipped, "-", "", false);
                                    // For an unselected logger, both panels are skipped and the
                                    // next pass prepares the following logger while staying in
                                    // prepare.
                                    test_settings.currentLoggerNmbr++;
                                }
                            }
                            else if (ProductionTestSubstate == ProductionTestSubState.waitForResponse)
                            {
                                if (uart_msg.newMsg)
                                {
                                    uart_msg.newMsg = false;
                                    if (uart_msg.data is string stringValue)
                                    {
                                        // An identification reply, checked at characters 1 and 2,
                                        // starts the type-specific test for the current logger.
                                        if (uart_msg.type == (uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_POWER_IDENTIFICATION && stringValue[1] == '2' && stringValue[2] == '4')
                                        {
                                            // On a Prime with an extension board, logger 1 gets
                                            // the blocking Prime Pulse test for subtype 2 and the
                                            // Prime Plus test otherwise. The order matters because
                                            // the Plus condition is also true for subtype 2. A
                                            // false result means the run has already been ended.
                                            if (test_settings.currentLoggerNmbr == 1 && modem_info.modem_type == BaseForm.ModemTypes.Prime && modem_info.ExtensionBoardPresent && modem_info.modem_subType == 2)
                                            {
                                                // Prime Pulse
                                                if (test_PrimePulse_communication())
                                                {
                                                    test_settings.currentLoggerNmbr += 1;
                                                    ProductionTestSubstate = ProductionTestSubState.prepare;
                                                }
                                            }
                                            else if (test_settings.currentLoggerNmbr == 1 && modem_info.modem_type == BaseForm.ModemTypes.Prime && modem_info.ExtensionBoardPresent)
                                            {
                                                // Prime Plus
                                                if (test_PrimePlus_communication())
                                                {
                                                    test_settings.currentLoggerNmbr += 1;
                                                    ProductionTestSubstate = ProductionTestSubState.prepare;
                                                }
                                            }
                                            else if (_BaseForm.loggers[test_settings.currentLoggerNmbr].getIsSDI())
                                            {
                                                if (_BaseForm.loggers[test_settings.currentLoggerNmbr].getSensorConnectedSDI())
                                                {
                                                    productionTestNext(5 + (test_settings.currentLoggerNmbr * 2), ProductionTestResult.success, "SDI-12", "Logger " + test_settings.currentLoggerNmbr + " - SDI-12 - Nmbr of channels: " + _BaseForm.loggers[test_settings.currentLoggerNmbr].getNrOfChannels(), false);
                                                    productionTestNext(5 + (test_settings.currentLoggerNmbr * 2) + 1, ProductionTestResult.waiting, "Checking..", "", false);
                                                    _BaseForm.LoggerRequest(test_settings.currentLoggerNmbr + 1, Ralrarex_Communication.Ralrarex.GetCommands.RALRAREX_SetPreheat_empty, new byte[3] { 48, 48, 49 });
                                                    _BaseForm.LoggerRequest(test_settings.currentLoggerNmbr + 1, Ralrarex_Communication.Ralrarex.GetCommands.SampleRate, new byte[3] { 77, 49, 48 });
                                                    _BaseForm.LoggerRequest(test_settings.currentLoggerNmbr + 1, Ralrarex_Communication.Ralrarex.GetCommands.RALRAREX_SetAllwaysOn_false);
                                                    _BaseForm.LoggerRequest(test_settings.currentLoggerNmbr + 1, Ralrarex_Communication.Ralrarex.GetCommands.Stop);
                                                    if (_BaseForm.loggers[test_settings.currentLoggerNmbr].getNrOfChannels() > 0)
                                                    {
                                                        _BaseForm.LoggerRequest(test_settings.currentLoggerNmbr + 1, Ralrarex_Communication.Ralrarex.GetCommands.RALRAREX_GetHeader);
                                                    }
                                                    else
                                                    {
                                                        // With SDI12NrOfRetries = 3, three re-requests are
                                                        // sent and the fourth reply without channels fails
                                                        // the logger.
                                                        if (test_settings.loggerRetryCounter++ < Properties.Settings.Default.SDI12NrOfRetries)
                                                        {
                                                            System.Threading.Thread.Sleep(Properties.Settings.Default.SDI12Timeout);
                                                            _BaseForm.LoggerRequest(test_settings.currentLoggerNmbr + 1, Ralrarex_Communication.Ralrarex.GetCommands.Serial);
                                                        }
                                                        else
                                                        {
                                                            productionTestEnd(5 + (test_settings.currentLoggerNmbr * 2) + 1, ProductionTestResult.fail, "No sensor channels", "Logger " + test_settings.currentLoggerNmbr + " - no sensor channels found");
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    productionTestEnd(5 + (test_settings.currentLoggerNmbr * 2) + 1, ProductionTestResult.fail, "No sensor found", "Logger " + test_settings.currentLoggerNmbr + " - no sensor found");
                                                }
                                            }
                                            else
                                            {
                                                // Other loggers pass on their serial number alone.
                                                // The measurement panel is skipped and the next
                                                // logger is prepared.
                                                productionTestNext(5 + (test_settings.currentLoggerNmbr * 2), ProductionTestResult.success, _BaseForm.loggers[test_settings.currentLoggerNmbr].getSerial(), "Logger " + test_settings.currentLoggerNmbr + " - " + _BaseForm.loggers[test_settings.currentLoggerNmbr].getSerial(), false);
                                                productionTestNext(5 + (test_settings.currentLoggerNmbr * 2) + 1, ProductionTestResult.skipped, "--", "", false);
                                                test_settings.currentLoggerNmbr += 1;
                                                ProductionTestSubstate = ProductionTestSubState.prepare;
                                            }
                                            // Any identification reply restarts the 10 s limit.
                                            restart_timer();
                                        }
                                        else if (uart_msg.type == (uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_LOGGER && stringValue[4] == 'R' && modem_info.modem_type == BaseForm.ModemTypes.GDTM)
                                        {
                                            productionTestNext(5 + (test_settings.currentLoggerNmbr * 2) + 1, ProductionTestResult.success, stringValue.Substring(87), "Logger " + test_settings.currentLoggerNmbr + " " + stringValue.Substring(87), false);
                                            test_settings.currentLoggerNmbr++;
                                            ProductionTestSubstate = ProductionTestSubState.prepare;
                                            restart_timer();
                                        }
                                    }
                                }
                            }
                            // After logger 5 the state advances directly. The substate is already
                            // prepare, because every branch that moves to the next logger sets it.
                            if (test_settings.currentLoggerNmbr >= 6)
                            {
                                ProductionTestState += 1;
                            }
                            // Counts from the last restart. In prepare the timer is restarted on
                            // each pass, so this limit only triggers while waiting for a logger.
                            if (check_timeout(10) && test_settings.running)
                            {
                                productionTestEnd(5 + (test_settings.currentLoggerNmbr * 2) + 1, ProductionTestResult.fail, "Timeout..", "Logger " + test_settings.currentLoggerNmbr + " - Timeout. No sensor found");
                            }
                        }
                        break;
                    // Reads the supply current with the modem active, from the power supply on the
                    // configured COM port, and keeps it for the CSV row. This step does not read
                    // test_enabled.
                    case ProductionTestStates.CheckPowerActive:
                        powersupply = new ServiceTool.ProductionTest.PowerSupply(Properties.Settings.Default.PowersupplyComPort);
                        modem_info.active_current = powersupply.get_current();
                        productionTestNext(-1, ProductionTestResult.success, "", "Active current = " + modem_info.active_current, true);
                        break;
                    // Starts the module test through at.getSignalStrength and follows its status
                    // and signal replies. Panel 17 shows registration and panel 18 shows signal
                    // strength.
                    case ProductionTestStates.NetworkRegistration:
                        if (!test_settings.test_enabled[(int)ProductionTestState])
                        {
                            // When disabled, both panels are marked skipped, and only the second
                            // call advances the state.
                            productionTestNext(17, ProductionTestResult.skipped, "", "", false);
                            productionTestNext(18, ProductionTestResult.skipped, "", "", true);
                        }
                        else
                        {
                            if (ProductionTestSubstate == ProductionTestSubState.prepare)
                            {
                                restart_timer();
                                // A false return ends the run at once. Otherwise the step waits,
                                // with the timer already started before the call.
                                if (!_BaseForm.at.getSignalStrength(server_info.networkRegTimeout))
                                {
                                    productionTestEnd(17, ProductionTestResult.fail, "Failed", "Failed to start module test");
                                }
                                else
                                {
                                    productionTestNext(17, ProductionTestResult.waiting, "Start module..", "Start module", false);
                                }
                            }
                            else if (ProductionTestSubstate == ProductionTestSubState.waitForResponse)
                            {
                                if (uart_msg.newMsg)
                                {
                                    if (uart_msg.type == (uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_SERVICETOOL_GSM_NET_STATUS_UPDATE)
                                    {
                                        // Status 0 keeps waiting and 1 fails. Status 2 and 3
                                        // report home or roaming registration but keep the step
                                        // open until a signal reply arrives.
                                        if ((int)uart_msg.data == 0)
                                        {
                                            productionTestNext(17, ProductionTestResult.waiting, "searching for network", "searching for network", false);
                                        }
                                        else if ((int)uart_msg.data == 1)
                                        {
                                            productionTestEnd(17, ProductionTestResult.fail, "Get network FAIL", "Get network FAIL");
                                        }
                                        else if ((int)uart_msg.data == 2)
                                        {
                                            productionTestNext(17, ProductionTestResult.success, "Home network", "Network registered to home network", false);
                                        }
                                        else if ((int)uart_msg.data == 3)
                                        {
                                            productionTestNext(17, ProductionTestResult.success, "Roaming", "Network roaming", false);
                                        }
                                    }
                                    else if (uart_msg.type == 3)
                                    {
                                        // Signal strength
                                        string RSSI = (string)uart_msg.data;
                                        // The IMEI is read from the AT handler and checked against
                                        // CSV column 3. A value containing 0000 is never reported
                                        // as a duplicate.
                                        modem_info.IMEI_number = _BaseForm.at.imei;
                                        if (checkProductNumbers(modem_info.IMEI_number, 3))
                                        {
                                            if (MessageBox.Show("IMEI already exists in the database! Still want to proceed?", "IMEI exists", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                                            {
                                                productionTestEnd(17, ProductionTestResult.fail, "IMEI excist", "IMEI " + modem_info.IMEI_number + " allready excist");
                                            }
                                        }
                                        // Success and the state advance are reported before the
                                        // RSSI is checked. A reading below the minimum, or one
                                        // that does not parse, then ends the run. For example, -85
                                        // passes against -99, while -105 fails there but passes
                                        // the -150 used by startSimTest.
                                        productionTestNext(18, ProductionTestResult.success, RSSI + " dBm", "Signal strength: " + RSSI + " dBm", true);
                                        int number = -999;
                                        if (Int32.TryParse(RSSI, out number))
                                        {
                                            if (number < test_settings.minSignStrength)
                                                productionTestEnd(18, ProductionTestResult.fail, "Signal strength: " + number, "Bad signal strength: " + number);
                                        }
                                        else
                                        {
                                            productionTestEnd(18, ProductionTestResult.fail, "Signal strength fail", "Signal strength fail");
                                        }
                                    }
                                    else if (uart_msg.type == 0)
                                    {
                                        // A reply of type 0 during registration ends the run as a
                                        // module failure.
                                        productionTestEnd(17, ProductionTestResult.fail, "Module fail", "Module fail");
                                    }
                                    uart_msg.newMsg = false;
                                }
                            }
                            // The limit counts from the prepare pass, because replies here do not
                            // restart the timer. It is 125 s with the 120 s sim-test setting.
                            if (check_timeout(server_info.networkRegTimeout + 5) && test_settings.running)
                            {
                                productionTestEnd(17, ProductionTestResult.fail, "Timeout..", "Network registration timeout!");
                            }
                        }
                        break;
                    // Checks operation without the external supply, with the ADC reading on panel
                    // 19 and the IO bit on panel 21. Skipped for GDTS and for a Prime without an
                    // extension board, since only those lack the external power input.
                    case ProductionTestStates.InternalPower:
                        if (!test_settings.test_enabled[(int)ProductionTestState])
                        {
                            productionTestNext(19, ProductionTestResult.skipped, "", "", false);
                            productionTestNext(21, ProductionTestResult.skipped, "", "", true);
                        }
                        else
                        {
                            if (ProductionTestSubstate == ProductionTestSubState.prepare)
                            {
                                if (modem_info.modem_type == BaseForm.ModemTypes.GDTS || (modem_info.modem_type == BaseForm.ModemTypes.Prime && !modem_info.ExtensionBoardPresent))
                                {
                                    productionTestNext(19, ProductionTestResult.skipped, "-", "", false);
                                    productionTestNext(21, ProductionTestResult.skipped, "-", "Modem Type has no external power", true);
                                    restart_timer();
                                }
                                else
                                {

                                    productionTestNext(19, ProductionTestResult.waiting, "checking", "", false);
                                    productionTestNext(21, ProductionTestResult.waiting, "checking", "Start checking internal power", false);
                                    // The dialog blocks this thread until the operator confirms.
                                    // After the half-second pause, newMsg is cleared so that a
                                    // reply left from an earlier step is discarded before the ADC
                                    // and IO requests are queued.
                                    MessageBox.Show("Please make sure the external power supply is NOT connected and press OK");
                                    System.Threading.Thread.Sleep(500);
                                    uart_msg.newMsg = false;
                                    sum = 0;
                                    _BaseForm.AddMessageToQueue((uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_GET_POWER_ADC);
                                    _BaseForm.AddMessageToQueue((uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_GET_IO_STATUS);
                                    restart_timer();
                                }
                            }
                            else if (ProductionTestSubstate == ProductionTestSubState.waitForResponse)
                            {
                                if (uart_msg.newMsg)
                                {
                                    if (uart_msg.type == (uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_GET_IO_STATUS)
                                    {
                                        //IO
                                        byte[] values = uart_msg.data as byte[];
                                        // Bit 0x10 of byte 1 must be clear with the supply
                                        // disconnected. ExternalPower requires the same bit to be
                                        // set.
                                        if ((values[1] & 0x10) == 0)
                                        {
                                            productionTestNext(21, ProductionTestResult.success, "Permanent Power OK", "Permanent Power OFF OK", false);
                                        }
                                        else
                                        {
                                            productionTestEnd(21, ProductionTestResult.fail, "Permanent Power NOT OK", "Permanent Power NOT OK");
                                        }
                                        restart_timer();
                                    }
                                    else if (uart_msg.type == (uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_GET_POWER_ADC)
                                    {
                                        //Power
                                        if (uart_msg.data != null)
                                        {
                                            byte[] values = uart_msg.data as byte[];
                                            // The first two bytes are read as a signed 16-bit
                                            // value with BitConverter and added to the running
                                            // sum.
                                            sum += BitConverter.ToInt16(values, 0);
                                            System.Console.WriteLine("Power value: " + (BitConverter.ToInt16(values, 0)).ToString());
                                            // GDTM passes on one reading, marks both panels and
                                            // advances. Other modems take further readings 500 ms
                                            // apart.
                                            if (modem_info.modem_type == BaseForm.ModemTypes.GDTM)
                                            {
                                                productionTestNext(21, ProductionTestResult.success, "Permanent Power OK", "Permanent Power OFF OK", false);
                                                productionTestNext(19, ProductionTestResult.success, "Internal Power OK", "Internal Power OK", true);
                                            }
                                            else
                                            {
                                                // Further readings are requested while count is
                                                // below 3. After that, sum is divided by 3 and the
                                                // result must exceed 100, so an average of 350
                                                // passes and 40 fails.
                                                if (count++ < 3)
                                                {
                                                    System.Threading.Thread.Sleep(500);
                                                    _BaseForm.AddMessageToQueue((uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_GET_POWER_ADC);
                                                }
                                                else
                                                {
                                                    sum /= 3;
                                                    System.Console.WriteLine("Power value AVG: " + sum);
                                                    if (sum > 100)
                                                    {
                                                        productionTestNext(19, ProductionTestResult.success, "Internal Power OK", "Internal Power OK", true);
                                                    }
                                                    else
                                                    {
                                                        productionTestEnd(19, ProductionTestResult.fail, "Internal Power FAIL", "Internal Power NOT OK");
                                                    }
                                                }
                                            }
                                            // Each ADC reply restarts the timer, so the 5 s limit
                                            // applies to the gap between replies rather than to
                                            // the whole step.
                                            restart_timer();
                                        }
                                    }
                                    uart_msg.newMsg = false;
                                }
                            }
                            if (check_timeout(5) && test_settings.running)
                            {
                                productionTestEnd(19, ProductionTestResult.fail, "Timeout..", "Check internal power timeout!");
                            }
                        }
                        break;
                    // Mirror of the internal power check with the external supply connected, on
                    // panels 20 and 22. Bit 0x10 of IO byte 1 must be set, and the averaged ADC
                    // value must be below 100, the reverse of the internal check.
                    case ProductionTestStates.ExternalPower:
                        if (!test_settings.test_enabled[(int)ProductionTestState])
                        {
                            productionTestNext(20, ProductionTestResult.skipped, "", "", false);
                            productionTestNext(22, ProductionTestResult.skipped, "", "", true);
                        }
                        else
                        {
                            if (ProductionTestSubstate == ProductionTestSubState.prepare)
                            {
                                if (modem_info.modem_type == BaseForm.ModemTypes.GDTS || (modem_info.modem_type == BaseForm.ModemTypes.Prime && !modem_info.ExtensionBoardPresent))
                                {
                                    productionTestNext(20, ProductionTestResult.skipped, "-", "", false);
                                    productionTestNext(22, ProductionTestResult.skipped, "-", "", true);
                                    restart_timer();
                                }
                                else
                                {

                                    productionTestNext(20, ProductionTestResult.waiting, "checking", "Start checking external power", false);
                                    productionTestNext(22, ProductionTestResult.waiting, "checking", "", false);
                                    MessageBox.Show("Connect external power supply and press OK");
                                    System.Threading.Thread.Sleep(500);
                                    uart_msg.newMsg = false;
                                    // count and sum are reset here so readings from the internal
                                    // step are not carried over.
                                    count = 0;
                                    sum = 0;
                                    _BaseForm.AddMessageToQueue((uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_GET_POWER_ADC);
                                    _BaseForm.AddMessageToQueue((uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_GET_IO_STATUS);
                                }
                                // The timer is restarted on both branches, so the skip path leaves
                                // a fresh clock for the GPS step.
                                restart_timer();
                            }
                            else if (ProductionTestSubstate == ProductionTestSubState.waitForResponse)
                            {
                                if (uart_msg.newMsg)
                                {
                                    if (uart_msg.type == (uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_GET_IO_STATUS)
                                    {
                                        //IO
                                        byte[] values = uart_msg.data as byte[];
                                        if ((values[1] & 0x10) == 0x10)
                                        {
                                            productionTestNext(22, ProductionTestResult.success, "Permanent Power OK", "Permanent Power on OK", false);
                                        }
                                        else
                                        {
                                            productionTestEnd(22, ProductionTestResult.fail, "Permanent Power NOT OK", "Permanent Power NOT OK");
                                        }
                                        restart_timer();
                                    }
                                    else if (uart_msg.type == (uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_GET_POWER_ADC)
                                    {
                                        //Power
                                        if (uart_msg.data != null)
                                        {
                                            byte[] values = uart_msg.data as byte[];
                                            sum += BitConverter.ToInt16(values, 0);
                                            System.Console.WriteLine("Power value: " + (BitConverter.ToInt16(values, 0)).ToString());
                                            if (count++ < 3)
                                            {
                                                System.Threading.Thread.Sleep(500);
                                                _BaseForm.AddMessageToQueue((uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_GET_POWER_ADC);
                                            }
                                            else
                                            {
                                                sum /= 3;
                                                System.Console.WriteLine("Power value AVG: " + sum);
                                                if (sum < 100)
                                                {
                                                    productionTestNext(20, ProductionTestResult.success, "External Power OK", "External Power OK", true);
                                                }
                                                else
                                                {
                                                    productionTestEnd(20, ProductionTestResult.fail, "External Power FAIL", "External Power NOT OK");
                                                }
                                            }
                                        }
                                        restart_timer();
                                    }
                                    uart_msg.newMsg = false;
                                }
                            }
                            if (check_timeout(5) && test_settings.running)
                            {
                                productionTestEnd(20, ProductionTestResult.fail, "Timeout..", "Check external power timeout!");
                            }
                        }
                        break;
                    // Runs only on a Prime with an extension board when the CheckGPSProductiontest
                    // setting is on. The GPS is enabled and its fix status polled until a position
                    // can be checked against the reference coordinates.
                    case ProductionTestStates.GPS:
                        if (!test_settings.test_enabled[(int)ProductionTestState])
                        {
                            productionTestNext(23, ProductionTestResult.skipped, "", "", true);
                        }
                        else
                        {
                            if (ProductionTestSubstate == ProductionTestSubState.prepare)
                            {
                                if (modem_info.modem_type == BaseForm.ModemTypes.Prime && modem_info.ExtensionBoardPresent && Properties.Settings.Default.CheckGPSProductiontest)
                                {
                                    // Both messages are queued with the payloads shown. The
                                    // ENABLE_GPS reply triggers the first status poll below.
                                    _BaseForm.AddMessageToQueue((uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_GET_GPS_EASYFIX_DATA, new byte[] { 0, 120 });
                                    _BaseForm.AddMessageToQueue((uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_ENABLE_GPS, new byte[] { 1 });
                                    productionTestNext(23, ProductionTestResult.waiting, "Checking", "Getting GPS value", false);
                                }
                                else
                                {
                                    productionTestNext(23, ProductionTestResult.skipped, "-", "Modem Type has no GPS", true);
                                }
                                restart_timer();
                            }
                            else if (ProductionTestSubstate == ProductionTestSubState.waitForResponse)
                            {
                                if (uart_msg.newMsg)
                                {
                                    if (uart_msg.type == (uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_GPS_EASYFIX_STATUS)
                                    {
                                        // Fix status 0 fails. Status 1 and 3 poll again after 0.9
                                        // s, and status 2 requests the location. Once more than 20
                                        // s have passed since the timer started, every poll also
                                        // asks for the location.
                                        byte fix_status = Convert.ToByte(uart_msg.data);
                                        if (fix_status == 0)
                                        {
                                            productionTestEnd(23, ProductionTestResult.fail, "No fix after timeout", "No GPS fix obtained, test failed");
                                        }
                                        else if (fix_status == 1 || fix_status == 3)
                                        {
                                            productionTestNext(23, ProductionTestResult.waiting, "waiting for fix", "waiting for fix", false);
                                            System.Threading.Thread.Sleep(900);
                                            _BaseForm.AddMessageToQueue((uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_GPS_EASYFIX_STATUS);
                                            if (check_timeout(20))
                                                _BaseForm.AddMessageToQueue((uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_GPS_EASYFIX_LOCATION);
                                        }
                                        else if (fix_status == 2)
                                        {
                                            productionTestNext(23, ProductionTestResult.waiting, "Getting GPS value", "fix found, getting value", false);
                                            _BaseForm.AddMessageToQueue((uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_GPS_EASYFIX_LOCATION);
                                        }
                                    }
                                    else if (uart_msg.type == (uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_GPS_EASYFIX_LOCATION)
                                    {
                                        // An invalid position queues nothing further from this
                                        // branch, leaving the step to later replies or the
                                        // timeout. A valid position passes if it lies closer to
                                        // the reference than GPSmaxDeviation, in the unit
                                        // getDistanceFrom returns, which the log labels as m.
                                        if (_BaseForm.gps.isValid())
                                        {
                                            if (_BaseForm.gps.getDistanceFrom(Properties.Settings.Default.GPSrefLat, Properties.Settings.Default.GPSrefLon) < Properties.Settings.Default.GPSmaxDeviation)
                                            {
                                                productionTestNext(23, ProductionTestResult.success, "GPS position within range", "GPS position within range (" + _BaseForm.gps.getDistanceFrom(Properties.Settings.Default.GPSrefLat, Properties.Settings.Default.GPSrefLon) + "m)", true);
                                            }
                                            else
                                            {
                                                productionTestEnd(23, ProductionTestResult.fail, "GPS position out of range", "GPS position out of range (" + _BaseForm.gps.getDistanceFrom(Properties.Settings.Default.GPSrefLat, Properties.Settings.Default.GPSrefLon) + "m)");
                                            }
                                            // The GPS is switched off after a valid position,
                                            // whether it passed or failed.
                                            _BaseForm.AddMessageToQueue((uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_ENABLE_GPS, new byte[1] { 0 });
                                        }
                                    }
                                    else if (uart_msg.type == (uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_ENABLE_GPS)
                                    {
                                        System.Threading.Thread.Sleep(250);
                                        _BaseForm.AddMessageToQueue((uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_GPS_EASYFIX_STATUS);
                                    }
                                    uart_msg.newMsg = false;
                                }
                            }
                            // 120 s counted from the prepare pass, because no reply restarts the
                            // timer. On timeout the GPS is also switched off.
                            if (check_timeout(120) && test_settings.running)
                            {
                                productionTestEnd(23, ProductionTestResult.fail, "Timeout..", "GPS get fix timeout!");
                                _BaseForm.AddMessageToQueue((uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_ENABLE_GPS, new byte[1] { 0 });
                            }
                        }
                        break;
                    // Writes the APN, PIN, subtype and back-office settings and verifies what the
                    // modem reports back. It then writes and verifies the serial number. The
                    // writes are queued only when write_sim_settings_enabled is set, which both
                    // start methods do.
                    case ProductionTestStates.WriteModemSettings:
                        if (!test_settings.test_enabled[(int)ProductionTestState])
                        {
                            productionTestNext(24, ProductionTestResult.skipped, "", "", true);
                        }
                        else
                        {
                            if (ProductionTestSubstate == ProductionTestSubState.prepare)
                            {
                                string logger_string = "Write settings:" + Environment.NewLine;
                                if (test_settings.write_sim_settings_enabled)
                                {
                                    _BaseForm.AddMessageToQueue((uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_WRITE_APNADDR, new Support.support().stringToBytes(server_info.APNaddress));
                                    _BaseForm.AddMessageToQueue((uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_WRITE_APNUSER, new Support.support().stringToBytes(server_info.APNusername));
                                    _BaseForm.AddMessageToQueue((uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_WRITE_APNPASS, new Support.support().stringToBytes(server_info.APNpassword));
                                    _BaseForm.AddMessageToQueue((uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_WRITE_PINCODE, new Support.support().stringToBytes(server_info.SIMpin));
                                    _BaseForm.AddMessageToQueue((uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_MODEM_SUBTYPE, new byte[1] { modem_info.modem_subType });
                                    _BaseForm.AddMessageToQueue((uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_WRITE_BACKOFFICE_ADDRESS, new Support.support().stringToBytes(server_info.BOaddress));
                                    // The GET_ALERT request with four zero bytes is queued among
                                    // the writes, and its reply only restarts the timer.
                                    _BaseForm.AddMessageToQueue((uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_GET_ALERT, new byte[4] { 0, 0, 0, 0 });
                                    byte[] bytes = new byte[2];
                                    // The port is sent as two bytes, most significant first. For
                                    // 5000 (0x1388), GetBytes gives 88 13 on a little-endian
                                    // machine, and Reverse turns that into 13 88.
                                    bytes = BitConverter.GetBytes((Int16)server_info.BOport).Reverse().ToArray();
                                    _BaseForm.AddMessageToQueue((uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_WRITE_BACKOFFICE_PORT, bytes);

                                    logger_string += "Write APN address: " + server_info.APNaddress + Environment.NewLine;
                                    logger_string += "Write APN username: " + server_info.APNusername + Environment.NewLine;
                                    // The password and PIN are masked in the log, and their verify
                                    // failures below also leave the values out.
                                    logger_string += "Write APN password: ********" + Environment.NewLine;
                                    logger_string += "Write SIM pincode: ****" + Environment.NewLine;
                                    logger_string += "Write modem subtype: " + modem_info.modem_subType + Environment.NewLine;
                                    logger_string += "Write BackOffice address: " + server_info.BOaddress + Environment.NewLine;
                                    logger_string += "Write BackOffice port: " + server_info.BOport;
                                }
                                // Reported even when nothing was queued, so the step always waits
                                // for replies.
                                productionTestNext(24, ProductionTestResult.waiting, "Writing settings..", logger_string, false);
                                restart_timer();
                            }
                            else if (ProductionTestSubstate == ProductionTestSubState.waitForResponse)
                            {
                                if (uart_msg.newMsg)
                                {
                                    // Any recognised reply restarts the 5 s limit. Unknown types
                                    // leave the clock running.
                                    Boolean reset_timer = true;
                                    switch (uart_msg.type)
                                    {
                                        case (uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_WRITE_APNADDR:
                                            // A reply of a single space is skipped without
                                            // comparison. Any other value must equal exactly what
                                            // was written, or the run fails. The same rule applies
                                            // to the username, password, PIN and back-office
                                            // address.
                                            if (((string)uart_msg.data).Equals("\x20"))
                                                break;
                                            if (!((string)uart_msg.data).Equals(server_info.APNaddress))
                                            {
                                                productionTestEnd(24, ProductionTestResult.fail, "APN address verify", "APN address verify fail (" + (string)uart_msg.data + " != " + server_info.APNaddress + ")");
                                            }
                                            break;
                                        case (uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_WRITE_APNUSER:
                                            if (((string)uart_msg.data).Equals("\x20"))
                                                break;
                                            if (!((string)uart_msg.data).Equals(server_info.APNusername))
                                            {
                                                productionTestEnd(24, ProductionTestResult.fail, "APN username verify", "APN username verify fail (" + (string)uart_msg.data + " != " + server_info.APNusername + ")");
                                            }
                                            break;
                                        case (uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_WRITE_APNPASS:
                                            if (((string)uart_msg.data).Equals("\x20"))
                                                break;
                                            if (!((string)uart_msg.data).Equals(server_info.APNpassword))
                                            {
                                                productionTestEnd(24, ProductionTestResult.fail, "APN password verify", "APN password verify fail");
                                            }
                                            break;
                                        case (uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_WRITE_PINCODE:
                                            if (((string)uart_msg.data).Equals("\x20"))
                                                break;
                                            if (!((string)uart_msg.data).Equals(server_info.SIMpin))
                                            {
                                                productionTestEnd(24, ProductionTestResult.fail, "Pin verify", "Pin verify fail");
                                            }
                                            break;
                                        case (uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_WRITE_BACKOFFICE_ADDRESS:
                                            if (((string)uart_msg.data).Equals("\x20"))
                                                break;
                                            if (!((string)uart_msg.data).Equals(server_info.BOaddress))
                                            {
                                                productionTestEnd(24, ProductionTestResult.fail, "BO address verify", "BackOffice address verify fail (" + (string)uart_msg.data + " != " + server_info.BOaddress + ")");
                                            }
                                            break;
                                        case (uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_WRITE_BACKOFFICE_PORT:
                                            // A byte-array reply is read as a port with
                                            // BitConverter.ToUInt16 and must equal the configured
                                            // port before the serial is written. Any other reply
                                            // type re-queues the six ids without payload, and
                                            // their replies arrive at the cases above and are
                                            // compared with the configured values.
                                            if (uart_msg.data.GetType().Name == "Byte[]")
                                            {
                                                byte[] bytes = uart_msg.data as byte[];
                                                UInt16 port = BitConverter.ToUInt16(bytes, 0);
                                                if (port == server_info.BOport)
                                                {
                                                    // The serial goes out as 16 bytes: its characters
                                                    // followed by spaces. For example, 12345 becomes
                                                    // five digit bytes and 11 spaces. The copy loop runs
                                                    // over the full string length, so the serial must
                                                    // not exceed 16 characters.
                                                    int i = 0;
                                                    Byte[] send = new Byte[16];
                                                    char[] tmp = null;
                                                    string s = modem_info.serial_number;
                                                    tmp = s.TrimEnd('\0', ' ').ToCharArray();
                                                    for (i = 0; i < s.Length; i++)
                                                        send[i] = (Byte)tmp[i];
                                                    for (; i < send.Length; i++)
                                                        send[i] = (Byte)' ';
                                                    _BaseForm.AddMessageToQueue((uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_SERIAL_NUMBER, send);
                                                    productionTestNext(24, ProductionTestResult.waiting, "Writing serial number..", "Write serial number " + modem_info.serial_number, false);
                                                }
                                                else
                                                {
                                                    productionTestEnd(24, ProductionTestResult.fail, "BO port verify", "Verify written settings");
                                                }
                                            }
                                            else
                                            {
                                                _BaseForm.AddMessageToQueue((uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_WRITE_APNADDR);
                                                _BaseForm.AddMessageToQueue((uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_WRITE_APNUSER);
                                                _BaseForm.AddMessageToQueue((uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_WRITE_APNPASS);
                                                _BaseForm.AddMessageToQueue((uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_WRITE_PINCODE);
                                                _BaseForm.AddMessageToQueue((uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_WRITE_BACKOFFICE_ADDRESS);
                                                _BaseForm.AddMessageToQueue((uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_WRITE_BACKOFFICE_PORT);
                                                productionTestNext(24, ProductionTestResult.waiting, "Verifying settings..", "Verify written settings", false);
                                            }
                                            break;
                                        case (uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_MODEM_SUBTYPE:
                                            // A Byte reply is compared with the configured
                                            // subtype. A single-space string instead triggers a
                                            // verify round of all seven ids, including subtype and
                                            // port.
                                            if (uart_msg.data.GetType().Name == "Byte")
                                            {
                                                if (!((Byte)uart_msg.data == modem_info.modem_subType))
                                                {
                                                    productionTestEnd(24, ProductionTestResult.fail, "Subtype verify", "Modem SubType verify fail");
                                                }
                                            }
                                            else
                                            {
                                                string s = (string)uart_msg.data;
                                                if (((string)uart_msg.data).Equals("\x20"))
                                                {
                                                    _BaseForm.AddMessageToQueue((uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_WRITE_APNADDR);
                                                    _BaseForm.AddMessageToQueue((uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_WRITE_APNUSER);
                                                    _BaseForm.AddMessageToQueue((uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_WRITE_APNPASS);
                                                    _BaseForm.AddMessageToQueue((uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_WRITE_PINCODE);
                                                    _BaseForm.AddMessageToQueue((uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_WRITE_BACKOFFICE_ADDRESS);
                                                    _BaseForm.AddMessageToQueue((uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_MODEM_SUBTYPE);
                                                    _BaseForm.AddMessageToQueue((uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_WRITE_BACKOFFICE_PORT);
                                                    productionTestNext(24, ProductionTestResult.waiting, "Verifying settings..", "Verify written settings", false);
                                                }
                                            }
                                            break;
                                        case (uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_SERIAL_NUMBER:
                                            // A single-space reply re-requests the serial.
                                            // Otherwise the reply, with spaces removed, must equal
                                            // the serial, and a match completes the step.
                                            if (((string)uart_msg.data).Equals("\x20"))
                                            {
                                                _BaseForm.AddMessageToQueue((uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_SERIAL_NUMBER);
                                            }
                                            else if (!((string)uart_msg.data).Replace(" ", string.Empty).Equals(modem_info.serial_number))
                                            {
                                                productionTestEnd(24, ProductionTestResult.fail, "Serial number verify", "Serial number verify fail (" + (string)uart_msg.data + " != " + modem_info.serial_number + ")");
                                            }
                                            else
                                            {
                                                productionTestNext(24, ProductionTestResult.success, "Write Settings Done", "Write Settings Done", true);
                                            }
                                            break;
                                        case (uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_GET_ALERT:
                                            // The alert reply carries nothing to verify, but it
                                            // still restarts the timer.
                                            break;
                                        default:
                                            reset_timer = false;
                                            break;
                                    }
                                    if (reset_timer)
                                        restart_timer();
                                    uart_msg.newMsg = false;
                                }
                            }
                            if (check_timeout(5) && test_settings.running)
                            {
                                productionTestEnd(24, ProductionTestResult.fail, "Timeout..", "Write settings timeout!");
                            }
                        }
                        break;
                    // Registers or reconfigures the modem on the server. It then polls until the
                    // modem has connected again with the shutdown flag set.
                    case ProductionTestStates.BRIDAVAN_Server:
                        if (!test_settings.test_enabled[(int)ProductionTestState])
                        {
                            productionTestNext(25, ProductionTestResult.skipped, "", "", true);
                        }
                        else
                        {
                            if (ProductionTestSubstate == ProductionTestSubState.prepare)
                            {
                                if (server_info.executeGDTtest)
                                {
                                    //sending standby to modem
                                    _BaseForm.sendSignOut(SignOutTypes.Standby);
                                    productionTestNext(25, ProductionTestResult.waiting, "Send standby to modem", "Send standby to modem", false);

                                    // Type string sent to the server: GDTM and GDTS both count as
                                    // "BRIDAVAN", and a Prime with extension board counts as
                                    // "PrimePlus".
                                    string type;
                                    if (modem_info.modem_type == BaseForm.ModemTypes.GDTM)
                                        type = "BRIDAVAN";
                                    else if (modem_info.modem_type == BaseForm.ModemTypes.GDTS)
                                        type = "BRIDAVAN";
                                    else if (modem_info.modem_type == BaseForm.ModemTypes.Prime && modem_info.ExtensionBoardPresent)
                                        type = "PrimePlus";
                                    else if (modem_info.modem_type == BaseForm.ModemTypes.Prime)
                                        type = "Prime";
                                    else
                                        type = "Unknown modem type";

                                    // The log records every value sent, together with the request
                                    // path built from the server address and serial.
                                    productionTestNext(25, ProductionTestResult.waiting, "", "Modem Create { Serial Number: " + modem_info.serial_number + ", PCBA: " + modem_info.PCBA_number + ", SIM: " + modem_info.SIM_number + ", IMEI: " + modem_info.IMEI_number + ", Type: " + type + ", Ports: " + modem_info.NmbrPorts.ToString() + ", http post: " + server_info.GDTserverAddress + "/" + modem_info.serial_number + "}", false);
                                    // An empty token fails the run. With a token, POST creates the
                                    // record under the serial with the type, SIM, IMEI, PCBA and
                                    // port count, while PUT sets shutdown to 1 in the record's
                                    // settings.
                                    serverToken = api.GetToken(server_info.GDTloginName, server_info.GDTloginPassword);
                                    if (serverToken.Length > 0)
                                    {
                                        if (server_info.call == ServerCall.POST)
                                        {
                                            Boolean serverResult = api.POST(server_info.GDTserverAddress + "/" + modem_info.serial_number, new string[,] { { "type", type }, { "mcc_id", modem_info.SIM_number }, { "imei", modem_info.IMEI_number }, { "pcba", modem_info.PCBA_number }, { "ports", modem_info.NmbrPorts.ToString() } }, serverToken);
                                            if (serverResult == true)
                                            {
                                                productionTestNext(25, ProductionTestResult.waiting, "POST OK, Waiting for response", "POST OK, Waiting for response", false);
                                            }
                                            else
                                            {
                                                productionTestEnd(25, ProductionTestResult.fail, "POST failed", "POST failed");
                                            }
                                        }
                                        else if (server_info.call == ServerCall.PUT)
                                        {
                                            Boolean serverResult = api.PUT(server_info.GDTserverAddress + "/" + modem_info.serial_number + "/settings", "shutdown", "1", serverToken);
                                            if (serverResult == true)
                                            {
                                                productionTestNext(25, ProductionTestResult.waiting, "PUT OK, Waiting for response", "PUT OK, Waiting for response", false);
                                            }
                                            else
                                            {
                                                productionTestEnd(25, ProductionTestResult.fail, "PUT failed", "PUT failed");
                                            }
                                        }
                                        // lastconnection is taken after the call, so the waiting
                                        // passes can detect the next connection as a change in
                                        // this value.
                                        lastconnection = api.getLastConnection(server_info.GDTserverAddress, modem_info.serial_number, serverToken);
                                    }
                                    else
                                    {
                                        productionTestEnd(25, ProductionTestResult.fail, "Unable to retrieve access token", "Unable to retrieve access token");
                                    }
                                }
                                else
                                {
                                    productionTestNext(25, ProductionTestResult.skipped, "--", "Skip BRIDAVAN server test", true);
                                }
                                // Restarted on every prepare path, so the server timeout counts
                                // from the end of the call.
                                restart_timer();
                            }
                            else if (ProductionTestSubstate == ProductionTestSubState.waitForResponse)
                            {
                                string status = "";
                                // Each waiting pass queries the check endpoint. ERROR fails the
                                // run. The status becomes OK only when lastconnection differs from
                                // the stored value and shutdown is "true".
                                Dictionary<String, String> response = api.GET(server_info.GDTserverAddress, new string[] { modem_info.serial_number, "check" }, serverToken);
                                if (response.ContainsKey("ERROR"))
                                {
                                    status = "ERROR: " + response["ERROR"];
                                }
                                else if (response.ContainsKey("lastconnection") && response.ContainsKey("shutdown"))
                                {
                                    if (lastconnection.CompareTo(response["lastconnection"]) != 0)
                                    {
                                        if (response["shutdown"] == "true")
                                            status = "OK";
                                        else
                                            status = "Waiting";
                                    }
                                    else
                                    {
                                        status = "Waiting";
                                    }
                                }
                                // Any answer other than OK or ERROR, including one missing either
                                // key, leaves status empty or Waiting. The step then sleeps 2 s
                                // and polls again.
                                if (status.StartsWith("OK"))
                                {
                                    productionTestNext(25, ProductionTestResult.waiting, status, "Modem response " + status, false);
                                    // In POST mode, a wake-up delay from getRandomDelaySec is
                                    // written before the step passes, and a failed PUT ends the
                                    // run. PUT mode passes at once.
                                    if (server_info.call == ServerCall.POST)
                                    {
                                        int wakeupDelay = getRandomDelaySec();
                                        productionTestNext(25, ProductionTestResult.waiting, "Set wakeupdelay: " + wakeupDelay.ToString(), "Set wakeupdelay: " + wakeupDelay.ToString(), false);
                                        Boolean serverResult = api.PUT(server_info.GDTserverAddress + "/" + modem_info.serial_number + "/settings", "wakeupdelay", wakeupDelay.ToString(), serverToken);
                                        if (serverResult == true)
                                        {
                                            productionTestNext(25, ProductionTestResult.success, "OK", "PUT OK", true);
                                        }
                                        else
                                        {
                                            productionTestEnd(25, ProductionTestResult.fail, "PUT failed", "PUT failed");
                                        }
                                    }
                                    else
                                    {
                                        productionTestNext(25, ProductionTestResult.success, "", "", true);
                                    }
                                    restart_timer();
                                }
                                else
                                {
                                    if (status.StartsWith("ERROR"))
                                    {
                                        productionTestEnd(25, ProductionTestResult.fail, "Error..", status);
                                    }
                                    else
                                    {
                                        Console.WriteLine(status);
                                        System.Threading.Thread.Sleep(2000);
                                        productionTestNext(25, ProductionTestResult.waiting, "waiting..", "", false);
                                    }
                                }
                            }
                            // networkRegTimeout + 5 s from the last restart. The 2 s sleeps
                            // between polls count toward it.
                            if (check_timeout(server_info.networkRegTimeout + 5) && test_settings.running)
                            {
                                productionTestEnd(25, ProductionTestResult.fail, "Timeout..", "Check BRIDAVAN server timeout!");
                            }
                        }
                        break;
                    case ProductionTestStates.CheckPowerInactive:
                        // Reads the inactive current after a 2 s pause. The BRIDAVAN_Server step before
                        // it sent the modem a standby sign-out.
                        System.Threading.Thread.Sleep(2000);
                        // Reuses the power supply opened by CheckPowerActive. The reading goes
                        // into the CSV row written on success.
                        modem_info.inactive_current = powersupply.get_current();
                        productionTestNext(-1, ProductionTestResult.success, "", "Inactive current = " + modem_info.inactive_current, true);
                        break;
                    // When printing is enabled, prints the box, PCB and product stickers, plus the
                    // pulse sticker for subtype 2, and shows the sticker check dialog modally.
                    // onCheckStickers then passes or fails the step.
                    case ProductionTestStates.PrintStickers:
                        if (!test_settings.test_enabled[(int)ProductionTestState])
                        {
                            productionTestNext(26, ProductionTestResult.skipped, "", "", true);
                        }
                        else
                        {
                            if (ProductionTestSubstate == ProductionTestSubState.prepare)
                            {
                                if (Properties.Settings.Default.ProductionTestPrint)
                                {
                                    // Both lists come from labelprinter.xml, and the saved indices
                                    // select one entry from each.
                                    ServiceTool.xmlSettings.XmlSettings Art_Number_settings = new ServiceTool.xmlSettings.XmlSettings("labelprinter.xml", "Art_Numbers");
                                    ServiceTool.xmlSettings.XmlSettings Art_Name_settings = new ServiceTool.xmlSettings.XmlSettings("labelprinter.xml", "Art_Names");

                                    int printerIndex = Properties.Settings.Default.printingSelectedPrinterIndex;
                                    // The printer setting is used 1-based here, matching the
                                    // precondition that it is above 0. The article indices are
                                    // used directly on the attribute lists.
                                    string printer = new ServiceTool.print.printer().getPrinters()[printerIndex - 1];
                                    string serialNr = modem_info.serial_number;
                                    string artNumber = Art_Number_settings.getAttributeList()[Properties.Settings.Default.printingArtNumberIndex];
                                    string artName = Art_Name_settings.getAttributeList()[Properties.Settings.Default.printingArtNameIndex];
                                    bool boxSticker = true;
                                    bool pcbSticker = true;
                                    bool productSticker = true;
                                    bool pulseSticker = false;
                                    // Subtype 2 adds the pulse sticker.
                                    if (modem_info.modem_subType == 2)
                                        pulseSticker = true;
                                    _BaseForm.printSticker(serialNr, artNumber, artName, printer, boxSticker, pcbSticker, productSticker, pulseSticker);
                                    frmStickerCheck dialog = new frmStickerCheck(serialNr, artNumber, artName, modem_info.modem_type, onCheckStickers);
                                    // The print path never calls productionTestNext. If the dialog
                                    // closes without invoking onCheckStickers, the state stays in
                                    // prepare and the next pass prints again.
                                    dialog.ShowDialog();
                                }
                                else
                                {
                                    productionTestNext(26, ProductionTestResult.skipped, "--", "Sticker print skipped", true);
                                }
                            }
                            else if (ProductionTestSubstate == ProductionTestSubState.waitForResponse)
                            {
                                //Do nothing
                            }
                        }
                        break;
                    // Writes the PASSED log and stops the loop. The extra callback reports 1000,
                    // because productionTestEnd's own value is 58 × 16 = 928.
                    case ProductionTestStates.Ready:
                        productionTestEnd(-1, ProductionTestResult.success, "", "Production test DONE");
                        if (callback != null)
                        {
                            callback(-1, ProductionTestResult.success, "", "Test successfully completed", 1000);
                        }
                        break;
                }
            } while (test_settings.running);
        }
        /// <summary>
        /// Callback from the sticker dialog. It is ignored unless the run is active and still at
        /// PrintStickers. A valid check advances to Ready, and an invalid one fails the run.
        /// </summary>
        private void onCheckStickers(Boolean valid)
        {
            if (!test_settings.running)
                return;
            if (ProductionTestState == ProductionTestStates.PrintStickers)
            {
                if (valid)
                {
                    productionTestNext(26, ProductionTestResult.success, "Stickers OK", "Stickers checked: OK", true);
                }
                else
                {
                    productionTestEnd(26, ProductionTestResult.fail, "Stickers NOT OK", "Stickers checked: NOT OK");
                }
            }
        }
        /// <summary>
        /// Returns the first serial at or above value that is not in the CSV's first column. For
        /// example, 1000 with 1000 and 1001 present gives 1002. Non-numeric input is returned
        /// unchanged, and a missing CSV is created with its header and the input returned.
        /// </summary>
        public string getFirstUnusedSerial(string value)
        {
            String path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "/Quametec_Soil_and_Water/SerialNumbers.csv";
            string result = value;

            if (!new Support.support().isNumeric(result))
            {
                return result;
            }

            if (!File.Exists(path))
            {
                File.WriteAllText(path, "serial_number;PCBA_number;SIM_number;IMEI_number" +
                    Environment.NewLine);
            }
            else
            {
                using (var reader = new StreamReader(path))
                {
                    var list_serial = new List<string>();
                    var count = 0;
                    while (!reader.EndOfStream)
                    {
                        var line = reader.ReadLine().Split(';');
                        if (line.Length != 0)
                        {
                            // Unlike checkSerialExist, entries are compared without removing
                            // spaces.
                            list_serial.Add(line[0]);
                        }
                        else
                        {
                            list_serial.Add(reader.ReadLine());
                        }
                        count++;
                    }
                    string[] serial_numbers = list_serial.ToArray();
                    while (Array.IndexOf(serial_numbers, result) > -1)
                    {
                        // int.Parse drops leading zeros, so 0099 continues as 100.
                        result = (int.Parse(result) + 1).ToString();
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// True when value, with spaces removed, matches a first-column entry with spaces removed.
        /// A missing CSV is created with its header and reported as not existing.
        /// </summary>
        public bool checkSerialExist(string value)
        {
            String path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "/Quametec_Soil_and_Water/SerialNumbers.csv";

            if (!File.Exists(path))
            {
                File.WriteAllText(path, "serial_number;PCBA_number;SIM_number;IMEI_number" +
                    Environment.NewLine);
            }
            else
            {
                using (var reader = new StreamReader(path))
                {
                    var list_serial = new List<string>();
                    var count = 0;
                    while (!reader.EndOfStream)
                    {
                        var line = reader.ReadLine().Split(';');
                        if (line.Length != 0)
                        {
                            list_serial.Add(line[0].Replace(" ",""));
                        }
                        else
                        {
                            list_serial.Add(reader.ReadLine());
                        }
                        count++;
                    }
                    string[] serial_numbers = list_serial.ToArray();
                    if (Array.IndexOf(serial_numbers, value.Replace(" ", "")) > -1)
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// True when value exactly matches the given column of any CSV row. The callers use 1 for
        /// PCBA, 2 for SIM and 3 for IMEI. Rows with too few columns are skipped, and a missing CSV
        /// is created with the result false.
        /// </summary>
        public bool checkProductNumbers(string value, int index)
        {
            // Values containing 0000 return false before the file is read, so they never count as
            // duplicates.
            if (value.Contains("0000"))
                return false;

            String path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "/Quametec_Soil_and_Water/SerialNumbers.csv";

            if (!File.Exists(path))
            {
                File.WriteAllText(path, "serial_number;PCBA_number;SIM_number;IMEI_number" +
                    Environment.NewLine);
            }
            else
            {
                using (var reader = new StreamReader(path))
                {
                    var list_numbers = new List<string>();
                    while (!reader.EndOfStream)
                    {
                        var line = reader.ReadLine().Split(';');
                        if (line.Length > index)
                        {
                            list_numbers.Add(line[index]);
                        }
                    }
                    string[] product_numbers = list_numbers.ToArray();
                    if (Array.IndexOf(product_numbers, value) > -1)
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Records a step result and appends the log text when it is not empty. waiting reports
        /// progress 1 and switches to waitForResponse. Any other result optionally advances to the
        /// next state with substate prepare, then reports progress from the advanced state. For
        /// example, a CheckBaro success moves from 5 to 6 and reports 58 × 6 = 348.
        /// </summary>
        private void productionTestNext(int panel, ProductionTestResult succeed, string message, string message_log, Boolean nextStep)
        {
            if (!String.IsNullOrEmpty(message_log))
                test_settings.TestDataLog += Environment.NewLine + message_log;
            if (succeed == ProductionTestResult.waiting)
            {
                if (callback != null)
                    callback(panel, succeed, message, message_log, 1);
                ProductionTestSubstate = ProductionTestSubState.waitForResponse;
            }
            else
            {
                if (nextStep)
                {
                    ProductionTestState += 1;
                    ProductionTestSubstate = ProductionTestSubState.prepare;
                }
                if (callback != null)
                    callback(panel, succeed, message, message_log, (1000 / Enum.GetNames(typeof(ProductionTestStates)).Length) * (int)ProductionTestState);
            }
        }
        /// <summary>
        /// Finishes the run: appends and reports the final text, writes the whole log to a file,
        /// resets the start button text and clears running, which ends the worker loop after its
        /// current pass.
        /// </summary>
        private void productionTestEnd(int panel, ProductionTestResult succeed, string message, string message_log)
        {
            string fileName = "";
            if (!String.IsNullOrEmpty(message_log))
                test_settings.TestDataLog += Environment.NewLine + message_log;
            // The progress value uses the current, unadvanced state, for example 58 × 5 = 290 for
            // a baro failure.
            if (callback != null)
                callback(panel, succeed, message, message_log, (1000 / Enum.GetNames(typeof(ProductionTestStates)).Length) * (int)ProductionTestState);
            // The file name is built from the local time and the result. A failed run of serial
            // 1234 gives a name of the form yyyy-MM-dd HH.mm.ss FAILED 1234.txt.
            if (succeed == ProductionTestResult.skipped)
                fileName = string.Format("{0:yyyy-MM-dd HH.mm.ss} ABORTED " + modem_info.serial_number + ".txt", System.DateTime.Now);
            else if (succeed == ProductionTestResult.success)
                fileName = string.Format("{0:yyyy-MM-dd HH.mm.ss} PASSED " + modem_info.serial_number + ".txt", System.DateTime.Now);
            else if (succeed == ProductionTestResult.fail)
                fileName = string.Format("{0:yyyy-MM-dd HH.mm.ss} FAILED " + modem_info.serial_number + ".txt", System.DateTime.Now);
            // An existing configured folder receives the file. An empty or missing folder falls
            // back to TestLogs under local application data, which is created on demand.
            if (!String.IsNullOrEmpty(test_settings.testlogLocation))
            {
                if (!Directory.Exists(test_settings.testlogLocation))
                {
                    if (!Directory.Exists(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "/Quametec_Soil_and_Water/TestLogs/"))
                        Directory.CreateDirectory(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "/Quametec_Soil_and_Water/TestLogs/");
                    File.WriteAllText(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "/Quametec_Soil_and_Water/TestLogs/" + fileName, test_settings.TestDataLog);
                }
                else
                {
                    File.WriteAllText(test_settings.testlogLocation + @"\" + fileName, test_settings.TestDataLog);
                }
            }
            else
            {
                if (!Directory.Exists(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "/Quametec_Soil_and_Water/TestLogs/"))
                    Directory.CreateDirectory(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "/Quametec_Soil_and_Water/TestLogs/");
                File.WriteAllText(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "/Quametec_Soil_and_Water/TestLogs/" + fileName, test_settings.TestDataLog);
            }
            _BaseForm.gui.setText(_BaseForm.btnStartStopProductionTest, "Start test");
            test_settings.running = false;
            // The fail message box is shown after running has been cleared, so the loop has
            // already been told to stop while the operator reads it.
            if (succeed == ProductionTestResult.fail)
            {
                MessageBox.Show("Test is stopped!" + Environment.NewLine + message, "Test Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else if (succeed == ProductionTestResult.success && server_info.call == ServerCall.POST)
            {
                String path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "/Quametec_Soil_and_Water/SerialNumbers.csv";
                if (!File.Exists(path))
                {
                    File.AppendAllText(path, "serial_number;PCBA_number;SIM_number;IMEI_number" + Environment.NewLine);
                }
                File.AppendAllText(path, modem_info.serial_number + ";" + modem_info.PCBA_number + ";" + modem_info.SIM_number + ";" + modem_info.IMEI_number + ";" + modem_info.active_current + ";" + modem_info.inactive_current + Environment.NewLine);
            }
        }
        /// <summary>
        /// Restart resets the clock and keeps it running. Start is used for the first call, when
        /// the stopwatch has not run yet.
        /// </summary>
        private void restart_timer()
        {
            if (Productiontest_timeoutTimer.IsRunning)
                Productiontest_timeoutTimer.Restart();
            else
                Productiontest_timeoutTimer.Start();
        }
        /// <summary>
        /// Returns true only once the elapsed time strictly exceeds the limit, so check_timeout(5)
        /// first becomes true just after 5 s.
        /// </summary>
        private Boolean check_timeout(int timeout_sec)
        {
            if (Productiontest_timeoutTimer.Elapsed.TotalSeconds > timeout_sec)
                return true;
            return false;
        }
        /// <summary>
        /// Builds a seed from six draws in 0 to 249: two seeded with the current UTC millisecond,
        /// one with the modem type number, and one each from the digits of the serial, PCBA and SIM
        /// numbers. The final draw gives the value the server step sends as wakeupdelay.
        /// </summary>
        private int getRandomDelaySec()
        {
            int seed = 0;
            DateTime now = DateTime.Now;
            now = now.ToUniversalTime();
            seed += new Random(now.Millisecond).Next(0, 250);
            now = DateTime.Now;
            now = now.ToUniversalTime();
            seed += new Random(now.Millisecond).Next(0, 250);
            seed += new Random((int)modem_info.modem_type).Next(0, 250);
            // Digits are collected after a leading 0 and summed in chunks of four characters.
            // Serial AB-12345678 gives 012345678, split into 0123, 4567 and 8, for a sum of 4698.
            // A number without digits leaves 0.
            string s = "0";

            string str = modem_info.serial_number;
            for (int i = 0; i < str.Length; i++)
            {
                char c = str[i];
                if ((c >= '0') && (c <= '9'))
                    s += c;
            }
            int sum = 0;
            for (int a = 0; a < s.Length; a += 4)
            {
                int chunk = (s.Length - a) > 4 ? 4 : s.Length - a;
                sum += int.Parse(s.Substring(a, chunk));
            }
            seed += new Random(sum).Next(0, 250);

            s = "0";
            str = modem_info.PCBA_number;
            for (int i = 0; i < str.Length; i++)
            {
                char c = str[i];
                if ((c >= '0') && (c <= '9'))
                    s += c;
            }
            sum = 0;
            for (int a = 0; a < s.Length; a += 4)
            {
                int chunk = (s.Length - a) > 4 ? 4 : s.Length - a;
                sum += int.Parse(s.Substring(a, chunk));
            }
            seed += new Random(sum).Next(0, 250);
            s = "0";
            str = modem_info.SIM_number;
            for (int i = 0; i < str.Length; i++)
            {
                char c = str[i];
                if ((c >= '0') && (c <= '9'))
                    s += c;
            }
            sum = 0;
            for (int a = 0; a < s.Length; a += 4)
            {
                int chunk = (s.Length - a) > 4 ? 4 : s.Length - a;
                sum += int.Parse(s.Substring(a, chunk));
            }
            seed += new Random(sum).Next(0, 250);

            // The seed ranges from 0 to 1494, and Next(5, 2700) excludes its upper bound, so the
            // result lies between 5 and 2699.
            return new Random(seed).Next(5, 2700);
        }
        /// <summary>
        /// Consumes the pending reply and returns its data when it is a string. A non-string reply
        /// is consumed and null is returned. uart_msg.type still describes the consumed reply
        /// afterwards, and the sub-tests rely on that.
        /// </summary>
        private string get_uart_data_string()
        {
            if (uart_msg.newMsg)
            {
                uart_msg.newMsg = false;
                if (uart_msg.data is string stringValue)
                {
                    return stringValue;
                }
            }
            return null;
        }
        private bool test_SDI12_communication(int port)
        {
            bool result = false;
            return result;
        }
        /// <summary>
        /// Blocking sub-test for the Prime Plus analog logger, run from the logger step on the
        /// worker thread. It sets the interface mode and logger type, then configures and starts
        /// the logger and reads its measurements, advancing on each expected reply. It returns true
        /// on a pass, and false after productionTestEnd has already failed the run. It also returns
        /// true when running is cleared elsewhere, for example by abort.
        /// </summary>
        private bool test_PrimePlus_communication()
        {
            byte[] data = new byte[1];
            byte[] data1 = new byte[1];

            sensor_test_case Plus_test_substate = sensor_test_case.SET_INTERFACE;

            int channel1_test_measurements = 0;
            int sensor_test_failed_count = 0;

            while (test_settings.running)
            {
                switch (Plus_test_substate)
                {
                    case sensor_test_case.SET_INTERFACE:
                        // GetBytes(5)[0] is the low byte on a little-endian machine, so the byte
                        // sent is 5.
                        data[0] = (byte)(BitConverter.GetBytes(5).ToArray<byte>())[0];
                        _BaseForm.AddMessageToQueue((uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_GPS_INTERFACE_MODE, data);
                        data1[0] = (byte)(23);
                        _BaseForm.AddMessageToQueue((uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_GPS_LOGGER_TYPE, data1);
                        // The identification panel passes as soon as the interface is set. The
                        // measurement panel then waits until the analog result.
                        productionTestNext(5 + (test_settings.currentLoggerNmbr * 2), ProductionTestResult.success, "Prime Plus", "Logger " + test_settings.currentLoggerNmbr + " - Prime Plus Analog logger", false);
                        productionTestNext(5 + (test_settings.currentLoggerNmbr * 2) + 1, ProductionTestResult.waiting, "Checking..", "", false);
                        Plus_test_substate += 1;
                        restart_timer();
                        break;
                    case sensor_test_case.RESP_SET_INTERFACE:
                        string s = get_uart_data_string();
                        if (!String.IsNullOrEmpty(s))
                        {
                            // The interface mode reply is consumed without advancing. Only the
                            // logger type reply moves the test on.
                            if (uart_msg.type == (uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_GPS_INTERFACE_MODE)
                            {
                            }
                            else if (uart_msg.type == (uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_GPS_LOGGER_TYPE)
                            {
                                Plus_test_substate += 1;
                            }
                        }
                        break;
                    case sensor_test_case.SET_PREHEAT:
                        test_settings.TestDataLog += Environment.NewLine + "Analog Interface ready";
                        test_settings.TestDataLog += Environment.NewLine + "Set logger default settings and start measurement";
                        _BaseForm.LoggerRequest(test_settings.currentLoggerNmbr + 1, Ralrarex_Communication.Ralrarex.GetCommands.RALRAREX_SetPreheat_empty, new byte[3] { 48, 48, 52 });
                        Plus_test_substate += 1;
                        restart_timer();
                        break;
                    case sensor_test_case.RESP_SET_PREHEAT:
                        string s1 = get_uart_data_string();
                        if (!String.IsNullOrEmpty(s1))
                        {
                            if (uart_msg.type == (uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_LOGGER && s1[4] == 'W')
                            {
                                Plus_test_substate += 1;
                            }
                        }
                        break;
                    case sensor_test_case.SET_SAMPLERATE:
                        _BaseForm.LoggerRequest(test_settings.currentLoggerNmbr + 1, Ralrarex_Communication.Ralrarex.GetCommands.SampleRate, new byte[3] { 72, 48, 49 });
                        Plus_test_substate += 1;
                        restart_timer();
                        break;
                    case sensor_test_case.RESP_SET_SAMPLERATE:
                        string s2 = get_uart_data_string();
                        if (!String.IsNullOrEmpty(s2))
                        {
                            // The sample-rate, always-on, stop and start steps each advance only
                            // on their own reply type or marker character. Any other reply is
                            // consumed and ignored while the 10 s limit runs.
                            if (uart_msg.type == (uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_GPS_ANALOG)
                            {
                                Plus_test_substate += 1;
                            }
                        }
                        break;
                    case sensor_test_case.SET_ALWAYSON:
                        _BaseForm.LoggerRequest(test_settings.currentLoggerNmbr + 1, Ralrarex_Communication.Ralrarex.GetCommands.RALRAREX_SetAllwaysOn_false);
                        Plus_test_substate += 1;
                        restart_timer();
                        break;
                    case sensor_test_case.RESP_SET_ALWAYSON:
                        string s3 = get_uart_data_string();
                        if (!String.IsNullOrEmpty(s3))
                        {
                            if (uart_msg.type == (uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_LOGGER && s3[4] == 'Y')
                            {
                                Plus_test_substate += 1;
                            }
                        }
                        break;
                    case sensor_test_case.STOP:
                        _BaseForm.LoggerRequest(test_settings.currentLoggerNmbr + 1, Ralrarex_Communication.Ralrarex.GetCommands.Stop);
                        Plus_test_substate += 1;
                        restart_timer();
                        break;
                    case sensor_test_case.RESP_STOP:
                        string s4 = get_uart_data_string();
                        if (!String.IsNullOrEmpty(s4))
                        {
                            if (uart_msg.type == (uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_GPS_POWER_MODE)
                            {
                                Plus_test_substate += 1;
                            }
                        }
                        break;
                    case sensor_test_case.START:
                        _BaseForm.LoggerRequest(test_settings.currentLoggerNmbr + 1, Ralrarex_Communication.Ralrarex.GetCommands.Start);
                        Plus_test_substate += 1;
                        restart_timer();
                        break;
                    case sensor_test_case.RESP_START:
                        string s5 = get_uart_data_string();
                        if (!String.IsNullOrEmpty(s5))
                        {
                            if (uart_msg.type == (uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_SDI12_TEST)
                            {
                                Plus_test_substate += 1;
                            }
                        }
                        break;
                    case sensor_test_case.GET_MEASUREMENT:
                        test_settings.TestDataLog += Environment.NewLine + "Logger started, get data";
                        // A 5 s pause comes before the first measurement request. The timer is
                        // restarted after it, so the pause does not count toward the 10 s limit.
                        System.Threading.Thread.Sleep(5000);
                        _BaseForm.LoggerRequest(test_settings.currentLoggerNmbr + 1, Ralrarex_Communication.Ralrarex.GetCommands.RALRAREX_GetMeasurements);
                        channel1_test_measurements = 0;
                        Plus_test_substate += 1;
                        restart_timer();
                        break;
                    case sensor_test_case.RESP_GET_MEASUREMENT:
                        string s6 = get_uart_data_string();
                        if (!String.IsNullOrEmpty(s6))
                        {
                            if (uart_msg.type == (uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_LOGGER && s6[4] == 'T')
                            {
                                // A reply with 0x03 at index 6 carries no values. Up to four
                                // re-requests follow, 250 ms apart. The fifth such reply restarts
                                // the whole cycle from SET_INTERFACE, and after two restarts the
                                // third cycle's fifth empty reply fails the logger.
                                if (s6[6] != 0x03)
                                {
                                    double[] analog_values = { -999.9, -999.9, -999.9, -999.9, -999.9, -999.9 };
                                    string tmp_str = "";
                                    int value_count = 0;
                                    // From index 6 on, each +, - or ; closes the current token,
                                    // and the delimiter starts the next token, so values keep
                                    // their sign. Up to six values are parsed after . or , is
                                    // replaced with the culture's decimal separator. For example,
                                    // 0+1.29+6750; yields 0, 1.29 and 6750.
                                    for (int i = 6; i < s6.Length; i++)
                                    {
                                        if (s6[i] == '+' || s6[i] == '-' || s6[i] == ';')
                                        {
                                            if (value_count >= 0 && value_count < analog_values.Length)
                                            {
                                                string decimalseperator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                                                double log_value = Double.Parse(System.Text.RegularExpressions.Regex.Replace(tmp_str, "[.,]", decimalseperator));
                                                analog_values[value_count] = log_value;
                                            }
                                            value_count++;
                                            tmp_str = "";
                                        }
                                        if (value_count >= 0 && value_count < analog_values.Length)
                                            tmp_str += s6[i].ToString();
                                    }

                                    string data_string = "1=" + analog_values[1].ToString() + "V   2=" + analog_values[2].ToString() + "ohm";
                                    bool result1 = true;
                                    bool result2 = true;
                                    // Channel 1 must read 1.0 to 1.6 and channel 2 must read 6300
                                    // to 7300. The example above gives 1.29 and 6750, so it
                                    // passes.
                                    if (analog_values[1] > TEST_VOLTAGES + VOLT_TOLERANCE || analog_values[1] < TEST_VOLTAGES - VOLT_TOLERANCE)
                                        result1 = false;
                                    if (analog_values[2] > TEST_RESISTOR + RES_TOLERANCE || analog_values[2] < TEST_RESISTOR - RES_TOLERANCE)
                                        result2 = false;

                                    if (result1 & result2)
                                    {
                                        productionTestNext(5 + (test_settings.currentLoggerNmbr * 2) + 1, ProductionTestResult.success, data_string, "Analog values: " + data_string, false);
                                        return true;
                                    }
                                    else
                                    {
                                        productionTestEnd(5 + (test_settings.currentLoggerNmbr * 2) + 1, ProductionTestResult.fail, data_string, "Analog values: " + data_string);
                                        return false;
                                    }
                                }
                                else
                                {
                                    if (channel1_test_measurements++ < 4)
                                    {
                                        System.Threading.Thread.Sleep(250);
                                        _BaseForm.LoggerRequest(test_settings.currentLoggerNmbr + 1, Ralrarex_Communication.Ralrarex.GetCommands.RALRAREX_GetMeasurements);
                                    }
                                    else if (sensor_test_failed_count++ < 2)
                                    {
                                        Plus_test_substate = sensor_test_case.SET_INTERFACE;
                                        test_settings.TestDataLog += Environment.NewLine + "Retry sensor cycle";
                                    }
                                    else
                                    {
                                        productionTestEnd(5 + (test_settings.currentLoggerNmbr * 2) + 1, ProductionTestResult.fail, "No data", "No data from logger");
                                        return false;
                                    }
                                }
                                restart_timer();
                            }
                        }
                        break;
                }
                // More than 10 s since the last restart in any sub-step ends the run and returns
                // false.
                if (check_timeout(10))
                {
                    productionTestEnd(5 + (test_settings.currentLoggerNmbr * 2) + 1, ProductionTestResult.fail, "Timeout..", "Logger " + test_settings.currentLoggerNmbr + " - Timeout. No sensor found");
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Blocking sub-test for the Prime Pulse logger, with the same structure and return rules
        /// as the Prime Plus test. It differs in a different logger type and settings, always-on
        /// enabled, an operator prompt to press the pulse test button three times before start, a
        /// 10 s wait before measuring, and a pulse count check.
        /// </summary>
        private bool test_PrimePulse_communication()
        {
            byte[] data = new byte[1];
            byte[] data1 = new byte[1];

            sensor_test_case Pulse_test_substate = sensor_test_case.SET_INTERFACE;

            int channel1_test_measurements = 0;
            int sensor_test_failed_count = 0;

            while (test_settings.running)
            {
                switch (Pulse_test_substate)
                {
                    case sensor_test_case.SET_INTERFACE:
                        data[0] = (byte)(BitConverter.GetBytes(5).ToArray<byte>())[0];
                        _BaseForm.AddMessageToQueue((uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_GPS_INTERFACE_MODE, data);
                        data1[0] = (byte)(22);
                        _BaseForm.AddMessageToQueue((uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_GPS_LOGGER_TYPE, data1);
                        productionTestNext(5 + (test_settings.currentLoggerNmbr * 2), ProductionTestResult.success, "Prime Pulse", "Logger " + test_settings.currentLoggerNmbr + " - Prime Pulse logger", false);
                        productionTestNext(5 + (test_settings.currentLoggerNmbr * 2) + 1, ProductionTestResult.waiting, "Checking..", "", false);
                        Pulse_test_substate += 1;
                        restart_timer();
                        break;
                    case sensor_test_case.RESP_SET_INTERFACE:
                        string s = get_uart_data_string();
                        if (!String.IsNullOrEmpty(s))
                        {
                            if (uart_msg.type == (uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_GPS_INTERFACE_MODE)
                            {
                            }
                            else if (uart_msg.type == (uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_GPS_LOGGER_TYPE)
                            {
                                Pulse_test_substate += 1;
                            }
                        }
                        break;
                    case sensor_test_case.SET_PREHEAT:
                        test_settings.TestDataLog += Environment.NewLine + "Pulse Interface ready";
                        test_settings.TestDataLog += Environment.NewLine + "Set logger default settings and start measurement";
                        _BaseForm.LoggerRequest(test_settings.currentLoggerNmbr + 1, Ralrarex_Communication.Ralrarex.GetCommands.RALRAREX_SetPreheat_empty, new byte[3] { 48, 48, 48 });
                        Pulse_test_substate += 1;
                        restart_timer();
                        break;
                    case sensor_test_case.RESP_SET_PREHEAT:
                        string s1 = get_uart_data_string();
                        if (!String.IsNullOrEmpty(s1))
                        {
                            if (uart_msg.type == (uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_LOGGER && s1[4] == 'W')
                            {
                                Pulse_test_substate += 1;
                            }
                        }
                        break;
                    case sensor_test_case.SET_SAMPLERATE:
                        _BaseForm.LoggerRequest(test_settings.currentLoggerNmbr + 1, Ralrarex_Communication.Ralrarex.GetCommands.SampleRate, new byte[3] { 83, 49, 48 });
                        Pulse_test_substate += 1;
                        restart_timer();
                        break;
                    case sensor_test_case.RESP_SET_SAMPLERATE:
                        string s2 = get_uart_data_string();
                        if (!String.IsNullOrEmpty(s2))
                        {
                            if (uart_msg.type == (uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_GPS_ANALOG)
                            {
                                Pulse_test_substate += 1;
                            }
                        }
                        break;
                    case sensor_test_case.SET_ALWAYSON:
                        _BaseForm.LoggerRequest(test_settings.currentLoggerNmbr + 1, Ralrarex_Communication.Ralrarex.GetCommands.RALRAREX_SetAllwaysOn_true);
                        Pulse_test_substate += 1;
                        restart_timer();
                        break;
                    case sensor_test_case.RESP_SET_ALWAYSON:
                        string s3 = get_uart_data_string();
                        if (!String.IsNullOrEmpty(s3))
                        {
                            if (uart_msg.type == (uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_LOGGER && s3[4] == 'Y')
                            {
                                Pulse_test_substate += 1;
                            }
                        }
                        break;
                    case sensor_test_case.STOP:
                        _BaseForm.LoggerRequest(test_settings.currentLoggerNmbr + 1, Ralrarex_Communication.Ralrarex.GetCommands.Stop);
                        Pulse_test_substate += 1;
                        restart_timer();
                        break;
                    case sensor_test_case.RESP_STOP:
                        string s4 = get_uart_data_string();
                        if (!String.IsNullOrEmpty(s4))
                        {
                            if (uart_msg.type == (uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_GPS_POWER_MODE)
                            {
                                Pulse_test_substate += 1;
                            }
                        }
                        break;
                    case sensor_test_case.START:
                        // The prompt blocks until OK. The timer is restarted after the start
                        // request, so the operator's time does not count.
                        System.Windows.Forms.MessageBox.Show("Press OK and push pulse test button 3x", "Start test", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                        _BaseForm.LoggerRequest(test_settings.currentLoggerNmbr + 1, Ralrarex_Communication.Ralrarex.GetCommands.Start);
                        Pulse_test_substate += 1;
                        restart_timer();
                        break;
                    case sensor_test_case.RESP_START:
                        string s5 = get_uart_data_string();
                        if (!String.IsNullOrEmpty(s5))
                        {
                            if (uart_msg.type == (uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_SDI12_TEST)
                            {
                                Pulse_test_substate += 1;
                            }
                        }
                        break;
                    case sensor_test_case.GET_MEASUREMENT:
                        test_settings.TestDataLog += Environment.NewLine + "Logger started, get data";
                        // The 10 s pause gives the operator time to press the button. The timer is
                        // restarted afterwards, so the pause does not trigger the 10 s limit.
                        System.Threading.Thread.Sleep(10000);
                        _BaseForm.LoggerRequest(test_settings.currentLoggerNmbr + 1, Ralrarex_Communication.Ralrarex.GetCommands.RALRAREX_GetMeasurements);
                        channel1_test_measurements = 0;
                        Pulse_test_substate += 1;
                        restart_timer();
                        break;
                    case sensor_test_case.RESP_GET_MEASUREMENT:
                        string s6 = get_uart_data_string();
                        if (!String.IsNullOrEmpty(s6))
                        {
                            if (uart_msg.type == (uint)base_sdk.SDK_Message_id.SDK_MESSAGE_ID_LOGGER && s6[4] == 'T')
                            {
                                if (s6[6] != 0x03)
                                {
                                    // Tokens split on ; that contain a + contribute the number
                                    // from the + onward, and the total must be exactly 3. For
                                    // example, tokens a+2 and b+1 sum to 3 and pass, while a
                                    // single +4 fails. A token that does not parse adds nothing.
                                    string[] tokens = s6.Split(';');
                                    int pulse_count = 0;
                                    foreach (string token in tokens)
                                    {
                                        if (token.Contains('+'))
                                        {
                                            int tmp_value = 0;
                                            string tmp_token = token.Substring(token.IndexOf('+'));
                                            System.Console.Write(token);
                                            System.Console.Write("  -  ");
                                            System.Console.WriteLine(tmp_token);
                                            if (Int32.TryParse(tmp_token, out tmp_value))
                                            {
                                                pulse_count += tmp_value;
                                            }
                                        }
                                    }

                                    if (pulse_count == 3)
                                    {
                                        productionTestNext(5 + (test_settings.currentLoggerNmbr * 2) + 1, ProductionTestResult.success, "Pulse input OK", "Pulse input OK", false);
                                        return true;
                                    }
                                    else
                                    {
                                        productionTestEnd(5 + (test_settings.currentLoggerNmbr * 2) + 1, ProductionTestResult.fail, "pulse count fail..", "Logger " + test_settings.currentLoggerNmbr + " fail (pulses:" + pulse_count + ")");
                                        return false;
                                    }
                                }
                                else
                                {
                                    // Empty replies follow the same retry pattern as the Prime
                                    // Plus test: four re-requests, then up to two full restarts,
                                    // before the run fails.
                                    if (channel1_test_measurements++ < 4)
                                    {
                                        System.Threading.Thread.Sleep(250);
                                        _BaseForm.LoggerRequest(test_settings.currentLoggerNmbr + 1, Ralrarex_Communication.Ralrarex.GetCommands.RALRAREX_GetMeasurements);
                                    }
                                    else if (sensor_test_failed_count++ < 2)
                                    {
                                        Pulse_test_substate = sensor_test_case.SET_INTERFACE;
                                        test_settings.TestDataLog += Environment.NewLine + "Retry sensor cycle";
                                    }
                                    else
                                    {
                                        productionTestEnd(5 + (test_settings.currentLoggerNmbr * 2) + 1, ProductionTestResult.fail, "No data", "No data from logger");
                                        return false;
                                    }
                                }
                                restart_timer();
                            }
                        }
                        break;
                }
                if (check_timeout(10))
                {
                    productionTestEnd(5 + (test_settings.currentLoggerNmbr * 2) + 1, ProductionTestResult.fail, "Timeout..", "Logger " + test_settings.currentLoggerNmbr + " - Timeout. No sensor found");
                    return false;
                }
            }
            return true;
        }
    }
}
