/*
 * Tests run ServiceToolApp against a simulated modem on a serial line: the connection, the
 * transmit worker, sign-in and the settings it reads, SIM PIN/PUK entry, the serial register
 * question, the status flag and field strength through the AT tunnel. The Modem class answers
 * every frame the tool sends by way of app.Answer, under a lock, and records the writes and AT
 * commands it sees so tests can compare them afterwards. Start and SignIn bring the tool to an
 * idle signed-in state. Press answers the dialogs that the tool's worker threads open.
 * FieldStrength runs one measurement and collects the label texts it showed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ServiceTool;
using ServiceTool.MIVOTO;
using Xunit;
using StSettings = ServiceTool.Properties.Settings;

namespace Tests
{
    /// <summary>
    /// ServiceTool's modem session: connect, transmit worker, sign-in and the settings it reads, SIM PIN/PUK,
    /// "serial already exists", status flag; and the Dashboard's field strength through the AT tunnel.
    /// </summary>
    [Collection("ServiceTool")]
    public class SessionAndFieldStrengthTests
    {
        /// <summary>
        /// The IMEI the simulated module gives for AT+GSN; tests expect it in at.imei and in the
        /// IMEI row.
        /// </summary>
        const string Imei = "866123456789012";
        /// <summary>
        /// Register IDs of the AT tunnel; Command + 1 (0xC002) is the reply register that Answer
        /// serves from the module's output queue.
        /// </summary>
        const int Power = 0xC000, Command = 0xC001;

        static byte[] Ascii(string s) => Encoding.ASCII.GetBytes(s);
        /// <summary>
        /// Reverses the host-order bytes, so on a little-endian host the most significant byte
        /// comes first: 3600 (0x0E10) becomes 00 00 0E 10.
        /// </summary>
        static byte[] U32(uint v) => Enumerable.Reverse(BitConverter.GetBytes(v)).ToArray();
        /// <summary>
        /// Reaches a member of the form by name through ServiceToolApp.Field; used for the controls
        /// and flags the tests inspect.
        /// </summary>
        static T F<T>(object owner, string name) => ServiceToolApp.Field<T>(owner, name);
        /// <summary>
        /// Takes the display for the tab's index and the one row with that ID; Single throws if
        /// there is no such row or more than one.
        /// </summary>
        static string Row(BaseForm f, DisplayIndexes tab, Parameters id) => F<Display[]>(f, "dspDisplays")[(int)tab].SettingsTable.Single(r => r.ID == id).Value;

        /// <summary>
        /// The modem: reads get its values (status 1 for an ID in Failing), writes are kept and confirmed. Its
        /// module behind the AT tunnel (0xC000 power, 0xC001 command, 0xC002 reply) reports its SIM when switched
        /// on and answers each command in the next reply read, as a Quectel-style module.
        /// </summary>
        sealed class Modem
        {
            /// <summary>
            /// Values returned by reads, keyed by setting ID. 0x06 holds two 32-bit values that the
            /// sign-in test expects as 21.50°C and 1000.0 cmH2O; 0x20 = 87 is shown as 87%; 0x41 is
            /// 0x41EA = 16874, the TCP port.
            /// </summary>
            public readonly Dictionary<int, byte[]> Values = new Dictionary<int, byte[]>
            {
                [0x00] = Ascii("12345678        "), [0x04] = Ascii("V1.2.3"), [0x06] = U32(2150).Concat(U32(98067)).ToArray(),
                [0x20] = new byte[] { 87 }, [0x13] = U32(3600), [0x34] = Ascii("internet.example"), [0x41] = new byte[] { 0x41, 0xEA },
            };
            /// <summary>
            /// IDs whose replies carry status byte 1, even when a value is stored for them.
            /// </summary>
            public readonly HashSet<int> Failing = new HashSet<int>();
            /// <summary>
            /// Replies to the REG? and CSQ commands, taken one per command; when empty the module
            /// answers "0,1" and "17,99". Tests fill them from their own thread while Answer runs
            /// on the tool's.
            /// </summary>
            public readonly ConcurrentQueue<string> Registration = new ConcurrentQueue<string>(), Csq = new ConcurrentQueue<string>();
            /// <summary>
            /// Sim is reported on power-on and for AT+CPIN?, and becomes READY after any AT+CPIN=
            /// command; Module is the model name given for ATI.
            /// </summary>
            public string Sim = "READY", Module = "BG95-M3";
            /// <summary>
            /// One-shot: only the next reply carries the status bit, after which Answer clears it.
            /// </summary>
            public bool StatusFlag;
            readonly List<(int Id, byte[] Value)> m_writes = new List<(int, byte[])>();
            readonly List<string> m_commands = new List<string>();
            /// <summary>
            /// Module output waiting to be read; each read of 0xC002 takes one entry, or an empty
            /// text when none is left.
            /// </summary>
            readonly Queue<string> m_output = new Queue<string>();

            /// <summary>
            /// Builds the reply handler for the tool's frames: writes are logged and either switch
            /// the module, run an AT command or store a value; reads of 0xC002 return module
            /// output; other reads return the stored value, or four zero bytes when none is stored.
            /// </summary>
            public Func<ToolFrame, IEnumerable<byte[]>> Answer(ServiceToolApp app) => f =>
            {
                // Locks the same object that Writes and Commands lock from the test thread, so
                // logs and queues are never seen half-changed.
                lock (this)
                {
                    // Reply header: status byte, then the ID high byte and low byte; a read of
                    // 0xC002 starts 00 C0 02.
                    var reply = new byte[] { (byte)(Failing.Contains(f.Id) ? 1 : 0), (byte)(f.Id >> 8), (byte)f.Id };
                    if (f.Type == (uint)FRAMETYPES.WRITE_SETTINGS)
                    {
                        // The payload's first two bytes are dropped; the rest is the value that is
                        // logged and stored.
                        var value = f.Payload.Skip(2).ToArray();
                        m_writes.Add((f.Id, value));
                        // A power write clears pending output, so old replies never leak into the
                        // next session; switching on (1) queues the +CPIN report, switching off
                        // (0) leaves nothing.
                        if (f.Id == Power)
                        {
                            m_output.Clear();
                            if (value[0] == 1) m_output.Enqueue("\r\n+CPIN: " + Sim + "\r\n");
                        }
                        else if (f.Id == Command) Answering(Encoding.ASCII.GetString(value).Trim());
                        else Values[f.Id] = value;
                    }
                    else if (f.Id == Command + 1)
                        reply = reply.Concat(Ascii(m_output.Count > 0 ? m_output.Dequeue() : "")).ToArray();
                    else
                        reply = reply.Concat(Values.TryGetValue(f.Id, out var v) ? v : new byte[4]).ToArray();
                    var frame = app.ModemFrame(f.Type, 0, reply);
                    // Reads and clears the flag in one step under the lock, so exactly one reply
                    // is flagged.
                    var flagged = StatusFlag;
                    StatusFlag = false;
                    return new[] { flagged ? WithStatus(frame) : frame };
                }
            };

            /// <summary>
            /// Logs the command and queues its reply. A REG? command echoes its own name, e.g.
            /// "AT+CEREG?" gives Substring(2, 6) = "+CEREG" and so "+CEREG: 0,1".
            /// </summary>
            void Answering(string command)
            {
                m_commands.Add(command);
                string text = null;
                if (command == "AT+GSN") text = Imei;
                else if (command == "ATI") text = "Quectel\r\n" + Module + "\r\nRevision: " + Module + "R02A03";
                else if (command == "AT+CPIN?") text = "+CPIN: " + Sim;
                else if (command.StartsWith("AT+CPIN="))
                {
                    m_output.Enqueue("\r\nOK\r\n");   // then it reports the SIM unlocked
                    // Assigning READY here makes later AT+CPIN? queries and power-on reports show
                    // the SIM unlocked.
                    text = "+CPIN: " + (Sim = "READY");
                }
                else if (command.EndsWith("REG?")) text = command.Substring(2, command.Length - 3) + ": " + (Registration.TryDequeue(out var r) ? r : "0,1");
                else if (command == "AT+CSQ") text = "+CSQ: " + (Csq.TryDequeue(out var q) ? q : "17,99");
                // Every command ends in OK; one with text gives "\r\n+CSQ: 17,99\r\n\r\nOK\r\n",
                // and one without, such as AT+CLCK, gives only "\r\nOK\r\n".
                m_output.Enqueue("\r\n" + (text != null ? text + "\r\n\r\n" : "") + "OK\r\n");
            }

            /// <summary>
            /// since skips the writes logged before a mark, so a test sees only what followed it.
            /// </summary>
            public (int Id, byte[] Value)[] Writes(int since = 0) { lock (this) return m_writes.Skip(since).ToArray(); }
            /// <summary>
            /// True once a power-off write (value 0) has been logged after the mark.
            /// </summary>
            public bool SwitchedOff(int since = 0) => Writes(since).Any(w => w.Id == Power && w.Value[0] == 0);
            /// <summary>The AT commands written to the module since the last call.</summary>
            public string[] Commands() { lock (this) { var said = m_commands.ToArray(); m_commands.Clear(); return said; } }
        }

        /// <summary>The frame with the application layer's status bit set (after the 4-byte transport and 19-byte secure headers).</summary>
        static byte[] WithStatus(byte[] frame)
        {
            // Works on a copy so the caller's frame keeps its status bit clear.
            frame = (byte[])frame.Clone();
            frame[4 + 19] |= 0x80;
            // The checksum covers every byte but the last two and must be recomputed after the bit
            // changes; it is stored with crc[1] first.
            var crc = new CRC_CITT(InitialCrcValue.Zeros).ComputeChecksumBytes(frame, 0, frame.Length - 2);
            frame[frame.Length - 2] = crc[1];
            frame[frame.Length - 1] = crc[0];
            return frame;
        }

        /// <summary>The tool on a modem line.</summary>
        static ServiceToolApp NewApp(Action<StSettings> settings = null) =>
            new ServiceToolApp(s => { s.DontCheckSimAtStartup = true; settings?.Invoke(s); }, new SerialLine());

        /// <summary>
        /// Starts the tool and signs the modem in. hidden: the tool's window is hidden, as its worker threads open
        /// windows of their own; Mono draws and measures text for all threads through libgdiplus, which is not
        /// safe to use from two at once (a run crashed as the PIN InputBox opened while the Dashboard was redrawn).
        /// </summary>
        static ServiceToolApp Start(Modem modem, byte type, Action<StSettings> settings = null, bool hidden = false)
        {
            // The app is disposed if sign-in fails, since the caller never receives it.
            var app = NewApp(settings);
            try
            {
                // The handler is set before sign-in so the very first frame is answered.
                app.Answer = modem.Answer(app);
                if (hidden) app.Ui(f => f.Hide());
                SignIn(app, modem, type);
                return app;
            }
            catch
            {
                app.Dispose();
                throw;
            }
        }

        /// <summary>The modem signs in; returns once the tool has read its settings (the last is the debug-mode write).</summary>
        static void SignIn(ServiceToolApp app, Modem modem, byte type)
        {
            // Counts the writes first so that a second sign-in waits for its own 0xEFF4 write, not
            // the one logged by the previous sign-in.
            var writes = modem.Writes().Length;
            app.SignIn(type);
            ServiceToolApp.WaitFor(() => modem.Writes(writes).Any(w => w.Id == 0xEFF4) && app.Form.TxMessageQueue.Count == 0, "the settings read", 20);
        }

        /// <summary>
        /// Reads the button state on the UI thread.
        /// </summary>
        static bool Enabled(ServiceToolApp app, string button) => app.Ui(f => F<Button>(f, button).Enabled);
        /// <summary>
        /// Waits for the end of the sign-in's AT job (the IMEI read or the SIM check), which enables the buttons (the
        /// sign-in enables and disables them from two threads at once, so each button pressed here is checked).
        /// </summary>
        static void Idle(ServiceToolApp app) => ServiceToolApp.WaitFor(() => new[] { "btnFieldStrength", "btnReadTime", "btnReadStatus" }.All(b => Enabled(app, b)), "the buttons enabled", 20);
        /// <summary>
        /// Clicks the buttons in the given order within one UI call, so their messages are queued
        /// in that order.
        /// </summary>
        static void Click(ServiceToolApp app, params string[] buttons) => app.Ui(f => { foreach (var b in buttons) F<Button>(f, b).PerformClick(); });
        static string[] Ports(ServiceToolApp app) => app.Ui(f => F<ComboBox>(f, "cbLoggerTestLoggerPort").Items.Cast<string>().ToArray());

        /// <summary>
        /// OpenForms may change while worker threads open or close windows; the
        /// InvalidOperationException this raises yields an empty list, and the waits around it
        /// simply try again.
        /// </summary>
        static Form[] Windows()
        {
            try { return Application.OpenForms.Cast<Form>().ToArray(); }
            catch (InvalidOperationException) { return new Form[0]; }
        }

        /// <summary>
        /// Answers a window that a worker thread of the tool opens (a message box, an InputBox): types into its
        /// text box, presses the button; returns the title and the text.
        /// </summary>
        static string Press(string button, string typed = null)
        {
            Form w = null;
            // Looks for a visible window other than the tool's main form that has the button,
            // waiting up to 15 s.
            ServiceToolApp.WaitFor(() => (w = Windows().FirstOrDefault(x => !(x is BaseForm) && x.Visible && ServiceToolApp.Controls(x).OfType<Button>().Any(b => b.Text == button))) != null, "a window with " + button, 15);
            string shown = null;
            // The window belongs to the worker thread that opened it, so it is read and pressed
            // through its own Invoke.
            w.Invoke((MethodInvoker)(() =>
            {
                var controls = ServiceToolApp.Controls(w).ToArray();
                // Title plus the message text, or else the labels joined by "|", e.g. "PIN code:
                // SIM locked, enter PIN code".
                shown = w.Text + ": " + (ServiceToolApp.MessageText(w) ?? string.Join("|", controls.OfType<Label>().Select(l => l.Text)));
                if (typed != null) controls.OfType<TextBox>().First().Text = typed;
                controls.OfType<Button>().First(b => b.Text == button).PerformClick();
            }));
            // Waits for the window to close, so the next Press cannot pick up the same window.
            ServiceToolApp.WaitFor(() => !Windows().Contains(w), "the window closed");
            return shown;
        }

        [Fact]
        public void ConnectOpensTheStoredPortAtItsSpeedAndAMissingPortShowsClosed()
        {
            // A stored speed of 7 is expected to open the port at 115200, and the port name is
            // shown in green.
            using (var app = NewApp(s => s.ServiceSpeed = 7))
            {
                Assert.Equal((app.Line.Port, Color.Green.ToArgb()), app.Ui(f => (f.txtComStatus.Text, f.txtComStatus.ForeColor.ToArgb())));
                Assert.Equal(("115200", true), (app.Transport.USB_Device.ComPortSpeed, app.Transport.USB_Device.ConnectionState));
                Assert.Equal("Modem not connected", app.Ui(f => f.txtCommunicationString.Text));   // until the modem signs in
            }
            // A port that does not exist leaves the transport disconnected and shows COM closed in
            // red.
            using (var app = new ServiceToolApp(s => s.ComPort = "/dev/ttyUSB-none"))
            {
                Assert.Equal(("COM closed", Color.Red.ToArgb()), app.Ui(f => (f.txtComStatus.Text, f.txtComStatus.ForeColor.ToArgb())));
                Assert.False(app.Transport.USB_Device.ConnectionState);
            }
        }

        [Fact]
        public void TransmitWorkerSendsOneMessageAtATimeInQueueOrder()
        {
            var modem = new Modem();
            using (var app = NewApp())
            {
                var answer = modem.Answer(app);
                int answered = 0;
                var early = new List<int>();
                app.Answer = f =>
                {
                    if (f.Id == 0x04) Thread.Sleep(700);   // a late reply: nothing else may go out meanwhile
                    // When the n-th answer runs, exactly n frames should have been sent; a larger
                    // count means a frame went out before the previous one was answered.
                    if (app.Sent.Length != ++answered) early.Add(f.Id);
                    return answer(f);
                };
                SignIn(app, modem, 1);
                // GDTM sign-in: 22 INFO reads and then the debug-mode write 0xEFF4, with sequence
                // numbers 0 to 22.
                var sent = app.Sent.Take(23).ToArray();
                Assert.Equal(new[] { 0xB000, 0x00, 0x04, 0x08, 0x06, 0x20, 0x22, 0x23, 0x13, 0xB003, 0x100, 0x71, 0x104, 0x0C,
                    0x34, 0x35, 0x36, 0x37, 0x40, 0x41, 0x10, 0x05, 0xEFF4 }, sent.Select(f => f.Id));
                Assert.Equal(Enumerable.Repeat((uint)FRAMETYPES.INFO, 22).Concat(new[] { (uint)FRAMETYPES.WRITE_SETTINGS }), sent.Select(f => f.Type));
                Assert.Equal(Enumerable.Range(0, 23).Select(i => (byte)i), sent.Select(f => f.Seq));
                Assert.Empty(early);
            }
        }

        [Fact]
        public void UnacknowledgedMessageIsSentTwiceThenTheQueueIsDroppedAndTheModemDisconnected()
        {
            using (var app = Start(new Modem(), 3))
            {
                // Waits for the sign-in's AT job to finish, so only the two clicked reads follow
                // the mark.
                Idle(app);
                var before = app.Sent.Length;
                app.Answer = null;   // the modem goes quiet
                Click(app, "btnReadTime", "btnReadStatus");
                ServiceToolApp.WaitFor(() => !app.Ui(f => F<bool>(f, "ModemConnectionStatus")), "the modem disconnected", 15);
                // The time read went out, again after 5 s; the status read behind it never did.
                var sent = app.Sent.Skip(before).ToArray();
                // The resend is byte for byte the same frame, sequence number included.
                Assert.Equal(new[] { 0x10, 0x10 }, sent.Select(f => f.Id));
                Assert.Equal(sent[0].Bytes, sent[1].Bytes);
                Assert.Empty(app.Form.TxMessageQueue);
                // The status is set first, then its text and colour.
                ServiceToolApp.WaitFor(() => app.Ui(f => (f.txtCommunicationString.Text, f.txtCommunicationString.ForeColor.ToArgb())) == ("Modem not connected", Color.Red.ToArgb()), "the modem shown not connected");
            }
        }

        [Fact]
        public void SignInTakesTheModemTypeAndTheScreenShowsTheSettingsRead()
        {
            var modem = new Modem();
            using (var app = Start(modem, 1))
            {
                Func<bool[]> loggers = () => app.Ui(f =>
                {
                    F<TabControl>(f, "tabControlDisplay").SelectedIndex = 2;   // Logger status
                    return F<Panel[]>(f, "Logger_info").Select(p => p.Visible).ToArray();
                });
                // Type 1 signs in as GDTM with six logger ports, all of their panels shown.
                Assert.Equal((BaseForm.ModemTypes.GDTM, true), (app.Form._modemInfo.Type, app.Ui(f => F<bool>(f, "ModemConnectionStatus"))));
                Assert.Equal(new[] { "1", "2", "3", "4", "5", "6" }, Ports(app));
                Assert.All(loggers(), b => Assert.True(b));
                app.Ui(f =>
                {
                    Assert.Equal("SERIAL: 12345678        ", F<Label>(f, "txtSerialNumber").Text);
                    Assert.Equal(("87%", "21.50°C", "1000.0 cmH2O"), (F<Label>(f, "txtBattery").Text, F<Label>(f, "txtTemperature").Text, F<Label>(f, "txtPressure").Text));
                    Assert.Equal(("V1.2.3", "3600"), (Row(f, DisplayIndexes.ModemStatus, Parameters.SoftwareVersion), Row(f, DisplayIndexes.ModemStatus, Parameters.WakeUpInterval)));
                    Assert.Equal(("internet.example", "16874"), (Row(f, DisplayIndexes.ConnectionSettings, Parameters.APNaddress), Row(f, DisplayIndexes.ConnectionSettings, Parameters.TcpPortNumber)));
                });

                // Again as a Prime with an extension board: the board's reads and its logger port.
                Idle(app);
                // A value of 1 at 0xB000 reports an extension board, so type 3 reads the board
                // registers 0xB001 onwards and offers two logger ports.
                modem.Values[0xB000] = new byte[] { 1 };
                var before = app.Sent.Length;
                SignIn(app, modem, 3);
                Assert.Equal(BaseForm.ModemTypes.Prime, app.Form._modemInfo.Type);
                Assert.Equal(new[] { "1", "2" }, Ports(app));
                Assert.Equal(new[] { true, true, false, false, false, false }, loggers());
                var ids = app.Sent.Skip(before).Select(f => f.Id).ToArray();
                Assert.Equal(new[] { 0xB000, 0x00, 0x04, 0x08, 0xB001, 0xB002, 0xB010, 0xB011, 0x0C, 0x06 }, ids.Take(10));
                Assert.Contains(0xB304, ids);
            }
        }

        [Fact]
        public void SignInReadsOnWithoutTheExtensionBoardWhenItsProbeFails()
        {
            var modem = new Modem();
            modem.Values[0xB000] = new byte[] { 1 };
            // The probe reply carries status 1, so its value of 1 is ignored and the reads go on
            // at 0x00 with a single port.
            modem.Failing.Add(0xB000);
            using (var app = Start(modem, 3))
            {
                Assert.False(app.Form._modemInfo.ExtensionBoardPresent);
                Assert.Equal(new[] { 0xB000, 0x00, 0x04, 0x08, 0x06, 0x20 }, app.Sent.Take(6).Select(f => f.Id));
                Assert.Equal(new[] { "1" }, Ports(app));
            }
        }

        [Fact]
        public void SimPinIsAskedForThenTheLockIsRemovedThroughTheAtTunnel()
        {
            var modem = new Modem { Sim = "SIM PIN" };
            // The SIM check is switched on for this test, and the window is hidden because the PIN
            // dialog opens on a worker thread.
            using (var app = Start(modem, 3, s => s.DontCheckSimAtStartup = false, hidden: true))
            {
                Assert.Equal("PIN code: SIM locked, enter PIN code", Press("OK", "1234"));
                Assert.Contains("PIN removed", Press("OK"));
                ServiceToolApp.WaitFor(() => modem.SwitchedOff() && Enabled(app, "btnFieldStrength"), "the module switched off");
                // The PIN is entered and then used to remove the lock; the sign-in's IMEI read
                // comes first.
                Assert.Equal(new[] { "AT+GSN", "AT+CPIN?", "AT+CPIN=1234", "AT+CLCK=\"SC\",0,\"1234\"" }, modem.Commands());
                Assert.Equal(Imei, app.Form.at.imei);
                Assert.Equal(Imei, app.Ui(f => Row(f, DisplayIndexes.ModemStatus, Parameters.SignalStrength)));   // the "IMEI" row
            }
        }

        [Fact]
        public void SimPukIsAskedForAndATypingMistakeSendsNothing()
        {
            var modem = new Modem { Sim = "SIM PUK" };
            using (var app = Start(modem, 3, s => s.DontCheckSimAtStartup = false, hidden: true))
            {
                // A PUK containing a letter is rejected before anything is sent, and the module is
                // switched off.
                Assert.Equal("PUK code: SIM locked, enter PUK code", Press("OK", "1234567a"));
                ServiceToolApp.WaitFor(() => modem.SwitchedOff() && Enabled(app, "btnFieldStrength"), "the module switched off");
                Assert.Equal(new[] { "AT+GSN", "AT+CPIN?" }, modem.Commands());

                // Signed in again, the PUK typed right: the new PIN is 0000, and the lock is removed with it.
                var writes = modem.Writes().Length;
                SignIn(app, modem, 3);
                Press("OK", "12345678");
                Assert.Contains("PIN removed", Press("OK"));
                ServiceToolApp.WaitFor(() => modem.SwitchedOff(writes), "the module switched off");
                // The PUK is sent with the new PIN 0000, and the lock is then removed with that
                // PIN.
                Assert.Equal(new[] { "AT+GSN", "AT+CPIN?", "AT+CPIN=\"12345678\",\"0000\"", "AT+CLCK=\"SC\",0,\"0000\"" }, modem.Commands());
            }
        }

        [Fact]
        public void SerialInTheRegisterIsResetToZerosWhenTheUserAgrees()
        {
            var register = Path.Combine(ServiceToolApp.Files, "SerialNumbers.csv");
            Directory.CreateDirectory(ServiceToolApp.Files);
            // Any existing register is kept and restored in finally, so the test leaves the file
            // as it found it.
            var kept = File.Exists(register) ? File.ReadAllText(register) : null;
            // Registers serial 31415926 with this modem's IMEI, so signing in with that serial
            // raises the question.
            File.WriteAllText(register, "serial_number;PCBA_number;SIM_number;IMEI_number\n31415926;P1;S1;" + Imei + "\n");
            try
            {
                var modem = new Modem();
                modem.Values[0x00] = Ascii("31415926        ");
                using (var app = Start(modem, 1, hidden: true))   // the question waits on its own thread
                {
                    Assert.Contains("Serial already exists.", Press("Yes"));
                    Assert.Contains("reset the modem encryption key?", Press("Yes"));   // the Default key job follows
                    Assert.Contains("No login given.", Press("OK"));
                    // Writes to the key (0x60, shown as 96) and the serial (0x00), each as
                    // "id:text".
                    Func<string[]> writes = () => modem.Writes().Where(w => w.Id == 0x60 || w.Id == 0x00).Select(w => w.Id + ":" + Encoding.ASCII.GetString(w.Value)).ToArray();
                    ServiceToolApp.WaitFor(() => writes().Length == 3 && app.Form.TxMessageQueue.Count == 0, "the writes", 15);
                    // The key is zeroed, the serial is written as zeros, and the key is then
                    // written again by the default key job.
                    Assert.Equal(new[] { "96:" + new string('\0', 16), "0:00000000        ", "96:<encryption_key>" }, writes());
                    Assert.Equal("SERIAL: 00000000        ", app.Ui(f => F<Label>(f, "txtSerialNumber").Text));   // read back

                    // Signed in again with the registered serial, the user declines: nothing is written.
                    Idle(app);
                    modem.Values[0x00] = Ascii("31415926        ");
                    var before = modem.Writes().Length;
                    SignIn(app, modem, 1);
                    Assert.Contains("Serial already exists.", Press("No"));
                    // Gives the tool time to send any writes, so that their absence is meaningful.
                    Thread.Sleep(500);
                    Assert.DoesNotContain(modem.Writes(before), w => w.Id == 0x60 || w.Id == 0x00);
                }
            }
            finally
            {
                if (kept == null) File.Delete(register); else File.WriteAllText(register, kept);
            }
        }

        [Fact]
        public void ReplyWithTheStatusFlagMakesTheToolReadTheModemStatus()
        {
            var modem = new Modem();
            modem.Values[0x05] = U32(0x05);   // baro and SIM error
            using (var app = Start(modem, 3))
            {
                Idle(app);
                Func<bool[]> boxes = () => app.Ui(f => new[] { F<CheckBox>(f, "cbBaroError").Checked, F<CheckBox>(f, "cbSimError").Checked });
                // The boxes are cleared so that only a status read made after this point can check
                // them.
                app.Ui(f => { F<CheckBox>(f, "cbBaroError").Checked = false; F<CheckBox>(f, "cbSimError").Checked = false; });

                var before = app.Sent.Length;
                Click(app, "btnReadTime");
                // Gives a status read time to appear if the tool were going to send one.
                Thread.Sleep(1000);
                Assert.Equal(new[] { 0x10 }, app.Sent.Skip(before).Select(f => f.Id));   // a plain reply: nothing follows
                Assert.Equal(new[] { false, false }, boxes());

                // The reply to the next time read carries the status bit, which should make the
                // tool read 0x05.
                modem.StatusFlag = true;
                before = app.Sent.Length;
                Click(app, "btnReadTime");
                ServiceToolApp.WaitFor(() => boxes().All(b => b), "the status shown");
                Assert.Equal(new[] { 0x10, 0x05 }, app.Sent.Skip(before).Select(f => f.Id));
            }
        }

        /// <summary>Presses Field strength and returns the texts its label showed, once the run is over.</summary>
        static string[] FieldStrength(ServiceToolApp app, Modem modem)
        {
            var shown = new List<string>();
            // The list is locked because the test thread reads it while the handler adds to it.
            EventHandler note = (o, e) => { lock (shown) shown.Add(((Label)o).Text); };
            var writes = modem.Writes().Length;
            // Subscribing and clicking in one UI call captures the very first text the run shows.
            app.Ui(f => { F<Label>(f, "txtSignalStrength").TextChanged += note; F<Button>(f, "btnFieldStrength").PerformClick(); });
            // The run is over once the module has been switched off after the mark and the
            // progress bar is hidden.
            ServiceToolApp.WaitFor(() => modem.SwitchedOff(writes) && !app.Ui(f => F<ProgressBar>(f, "pbReadSignal").Visible), "the field strength run", 20);
            // Unsubscribing keeps later runs from adding to this list.
            app.Ui(f => F<Label>(f, "txtSignalStrength").TextChanged -= note);
            lock (shown) return shown.ToArray();
        }

        [Fact]
        public void FieldStrengthRegistersTheModuleAndShowsTheSignalInDbm()
        {
            var modem = new Modem();
            modem.Registration.Enqueue("0,2");
            using (var app = Start(modem, 3))
            {
                Idle(app);
                modem.Commands();   // the sign-in's IMEI read
                // The first CEREG? returns the queued "0,2" (registering) and the second the
                // default "0,1" (registered); the default CSQ value 17 gives -113 + 2 × 17 = -79
                // dBm.
                Assert.Equal(new[] { "module on", "registering..", "registered..", "-79dBm" }, FieldStrength(app, modem));
                Assert.Equal(new[] { "AT+GSN", "ATI", "AT+CEREG?", "AT+CEREG?", "AT+CSQ" }, modem.Commands());   // a BG9x module: CEREG
                Assert.Equal(Imei, app.Form.at.imei);   // kept after the read
            }
        }

        [Fact]
        public void FieldStrengthShowsTheEndsOfTheCsqScaleAndFailsWithoutAValue()
        {
            // This model name leads the tool to use CREG instead of CEREG.
            var modem = new Modem { Module = "EC21-E" };
            modem.Registration.Enqueue("0,5");
            using (var app = Start(modem, 3))
            {
                Idle(app);
                modem.Commands();   // the sign-in's IMEI read
                modem.Csq.Enqueue("31,99");
                // Status 5 is shown as roaming, and CSQ 31 gives -113 + 62 = -51 dBm.
                Assert.Equal(new[] { "module on", "roaming..", "-51dBm" }, FieldStrength(app, modem));
                Assert.Equal(new[] { "AT+GSN", "ATI", "AT+CREG?", "AT+CSQ" }, modem.Commands());
                modem.Csq.Enqueue("0,99");
                // The ends of the scale: 0 gives -113 dBm and 1 gives -111 dBm.
                Assert.Equal("-113dBm", FieldStrength(app, modem).Last());
                modem.Csq.Enqueue("1,99");
                Assert.Equal("-111dBm", FieldStrength(app, modem).Last());
                // 99, not known: asked again while the time allows, then FAIL.
                modem.Csq.Enqueue("99,99");
                modem.Csq.Enqueue("99,99");
                // Clears the log so the count below covers only this run.
                modem.Commands();
                // The timeout is set on the shared settings and read at the next press.
                StSettings.Default.ProductionTestNetworkRegisterTimeout = 3;   // read at each press
                Assert.Equal("FAIL", FieldStrength(app, modem).Last());
                // Both queued 99 readings were asked for before the run gave up.
                Assert.Equal(2, modem.Commands().Count(c => c == "AT+CSQ"));
            }
        }
    }
}
