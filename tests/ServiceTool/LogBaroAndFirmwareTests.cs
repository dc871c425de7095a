/*
 * Drives the ServiceTool UI against scripted modem answers on a serial line and checks the frames
 * the tool sends. SignIn installs an answer function and waits for the tool to sign in. Each test
 * then works one tab or form: reading the circular status log in 1 KB blocks, saving it to CSV,
 * showing and erasing it; loading a saved log and filtering it; reading the baro log in two modem
 * layouts; and a firmware update. The helpers build big-endian fields, CRCs and log records, so
 * that every expected value is computed in the same way the reply was built. Each test notes
 * app.Sent.Length first so that its checks see only the frames sent after that point.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using ServiceTool;
using ServiceTool.MIVOTO;
using Xunit;

namespace Tests
{
    /// <summary>ServiceTool's Log messages and Baro log tabs and the firmware update form.</summary>
    [Collection("ServiceTool")]
    public class LogBaroAndFirmwareTests
    {
        /// <summary>
        /// Only these two frame types get a reply from the answer in SignIn; every other type is
        /// answered with null.
        /// </summary>
        const uint Read = (uint)FRAMETYPES.INFO, Write = (uint)FRAMETYPES.WRITE_SETTINGS;
        /// <summary>
        /// The folder the tool saves modem logs into. One test deletes it at its end, so the status
        /// log test creates it again before use.
        /// </summary>
        static readonly string LogDir = Path.Combine(ServiceToolApp.Files, "ModemLogs");

        /// <summary>
        /// Big-endian encoding of the low n bytes of v, most significant byte first: Be(0x1234, 2)
        /// gives {0x12, 0x34} and Be(5, 4) gives {0, 0, 0, 5}. Higher bytes are dropped.
        /// </summary>
        static byte[] Be(long v, int n) => Enumerable.Range(0, n).Select(i => (byte)(v >> 8 * (n - 1 - i))).ToArray();

        static ushort Crc(byte[] b) // CRC-16/CCITT, initial value 0
        {
            int crc = 0;
            // Each byte is XORed into the high half of the register. Each of the eight shifts then
            // XORs in polynomial 0x1021 when the top bit was set, and the 0xFFFF mask keeps the
            // register at 16 bits. No final XOR is applied.
            foreach (var x in b)
                for (int i = 0, c = crc ^ x << 8; i < 8; i++)
                    crc = c = (c & 0x8000) != 0 ? (c << 1 ^ 0x1021) & 0xFFFF : c << 1 & 0xFFFF;
            return (ushort)crc;
        }

        /// <summary>
        /// Unix seconds as local wall-clock text, with no UTC conversion because the epoch itself
        /// is Local. The current culture formats it, as the tool does when it writes its CSV.
        /// </summary>
        static string Local(int seconds) => new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Local).AddSeconds(seconds).ToString();

        /// <summary>
        /// Control.Invoke runs the action on the control's UI thread and blocks until it returns;
        /// exceptions from the action reach the caller.
        /// </summary>
        static void On(Control c, Action a) => c.Invoke((MethodInvoker)(() => a()));

        static T Field<T>(object o, string name) => ServiceToolApp.Field<T>(o, name);

        /// <summary>
        /// DisplayIndexes values index the form's dspDisplays array directly.
        /// </summary>
        static Display Tab(BaseForm f, DisplayIndexes i) => Field<Display[]>(f, "dspDisplays")[(int)i];

        /// <summary>Shows the tab and presses the button on it (a button on a hidden tab does not click).</summary>
        static void Press(ServiceToolApp app, DisplayIndexes tab, string button, Action<Form> answer = null) => app.Press(f =>
        {
            // The tab must be selected before the button is returned; app.Press clicks the button
            // and passes any window that opens to answer.
            Field<TabControl>(f, "tabControlDisplay").SelectedTab = Tab(f, tab);
            return Field<Button>(f, button);
        }, answer);

        /// <summary>
        /// The modem signs in and answers a read with value(frame), or when that is null with the serial (0x00), the
        /// module's OK (0xC002) or 8 zero bytes (0x06 holds two values); a write with status 0. Returns when the tool is idle.
        /// </summary>
        static void SignIn(ServiceToolApp app, byte type, Func<ToolFrame, byte[]> value = null)
        {
            app.Answer = f =>
            {
                // Every reply starts with a zero status byte and the 16-bit parameter id in
                // big-endian order, so a write's reply is this head alone.
                var head = new byte[] { 0, (byte)(f.Id >> 8), (byte)f.Id };
                if (f.Type == Write)
                    return new[] { app.ModemFrame(Write, 0, head) };
                if (f.Type != Read)
                    return null;
                // The caller's value wins; if it returns null for an id, the default for that id
                // is used.
                var v = value?.Invoke(f) ?? (f.Id == 0 ? Encoding.ASCII.GetBytes("12345678        ")
                    : f.Id == 0xC002 ? Encoding.ASCII.GetBytes("\r\n351234567890123\r\n\r\nOK\r\n") : new byte[8]);
                return new[] { app.ModemFrame(Read, 0, head.Concat(v).ToArray()) };
            };
            app.SignIn(type);
            app.WaitForSignIn(15);
        }

        /// <summary>A status log record: length, magic 0xF4BE, seconds, retries, type, data, CRC (main board: CRC-CCITT ^ 0xDEAD).</summary>
        static byte[] Record(bool main, int seconds, int retries, int type, byte[] data, bool badCrc = false)
        {
            // Main board length counts the whole record, data plus 13 (2 length, 2 magic, 4
            // seconds, 1 retries, 2 type, 2 CRC): data {0, 1} gives length 15. The extension board
            // length counts data only.
            var r = Be(main ? data.Length + 13 : data.Length, 2).Concat(new byte[] { 0xF4, 0xBE }).Concat(Be(seconds, 4))
                .Concat(new[] { (byte)retries }).Concat(Be(type, 2)).Concat(data).ToArray();
            // The CRC covers every byte before it. badCrc flips its lowest bit, and the extension
            // board gets the fixed 0x1234.
            return r.Concat(Be(main ? Crc(r) ^ 0xDEAD ^ (badCrc ? 1 : 0) : 0x1234, 2)).ToArray();
        }

        /// <summary>
        /// Columns: combo box index of the board, id of block 0, id of the control parameter,
        /// buffer size, start offset, file name suffix, records, and expected CSV lines with
        /// seconds counted from 1700000000. Main: 0xFE0 / 0x400 is 3, so the log starts in block 3
        /// with 32 bytes before the wrap, and the first record (15) plus filler (2) leaves the
        /// 24-byte second record crossing it.
        /// </summary>
        public static IEnumerable<object[]> Boards => new[]
        {
            // Main board: a circular buffer of 4 blocks; the log starts in block 3 and wraps to block 0 (inside the
            // second record). Two filler bytes between records; the last record has a bad CRC and is dropped.
            new object[] { 0, 0xE000, 0xEFF4, 0x1000, 0xFE0, "MAINBOARD", new[]
            {
                Record(true, 1700000000, 0, 1, new byte[] { 0, 1 }), new byte[2],
                Record(true, 1700000060, 2, 3, new byte[] { 0, 0x2A }.Concat(Encoding.ASCII.GetBytes("SIM OK!")).Concat(new byte[2]).ToArray()),
                Record(true, 1700000120, 0, 1, new byte[] { 0, 5 }, badCrc: true),
            }, new[] { "0;0;1;0001, Power-On-Reset,", "60;2;3;2A, SIM OK!" } },
            // Extension board: the length counts data only, the CRC is not checked; the log spans blocks 0 and 1.
            new object[] { 1, 0xB200, 0xB304, 0x2000, 0x3E0, "EXTENSIONBOARD", new[]
            {
                Record(false, 1700000000, 1, 0x100, new byte[] { 0, 1, 0xAA, 0xBB, 0xCC, 0xDD, 0xEE, 0xFF, 0, 0x11, 0x22, 0x33, 0x44, 0x55, 0x66, 0x77, 0x88, 0x99 }),
                Record(false, 1700000030, 0, 0x101, new byte[] { 0, 3, 0, 2 }),
            }, new[] { "0;1;256;0001, Power-On,  AA BB CC DD EE FF 00 11 22 33 44 55 66 77 88 99", "30;0;257;0003, Logging stopped, reason: Sensor changed 00 02" } },
        };

        /// <summary>
        /// Reads the log, checks the exact order of frames sent, the CSV saved, the grid rows and
        /// finally the erase command.
        /// </summary>
        [Theory]
        [MemberData(nameof(Boards))]
        public void StatusLogIsReadBlockByBlockSavedShownAndErased(int board, int blocks, int control, int size, int start, string name, byte[][] records, string[] expected)
        {
            // The modem's log buffer: erased (0xFF) but for the records from start on, wrapping at the end.
            var log = Enumerable.Repeat((byte)0xFF, size).ToArray();
            // The record bytes are laid out from start, modulo size, so they wrap to offset 0.
            var bytes = records.SelectMany(r => r).ToArray();
            for (int i = 0; i < bytes.Length; i++)
                log[(start + i) % size] = bytes[i];
            // Main board: 15 + 2 + 24 + 15 = 56 bytes, so end = (0xFE0 + 0x38) % 0x1000 = 0x18,
            // inside block 0.
            int end = (start + bytes.Length) % size;
            Directory.CreateDirectory(LogDir);
            // An older file for the same serial and board: the name's leading date sorts first, so
            // the later Max() picks the file this read writes.
            File.WriteAllText(Path.Combine(LogDir, "20000101_000000_12345678_" + name + ".csv"), "Timestamp;Type;Record;Message\n");

            using (var app = new ServiceToolApp(s => s.DontCheckSimAtStartup = true, new SerialLine()))   // the app disposes the line
            {
                // Ids around the control parameter give start, end and size. Ids in the block
                // range give 1 KB slices of the buffer, e.g. 0xE000..0xE003 for the main board.
                SignIn(app, 1, f =>
                    f.Id == control - 4 ? Be(start, 4) : f.Id == control - 3 ? Be(end, 4) : f.Id == control + 2 ? Be(size, 4)
                    : f.Id >= blocks && f.Id < blocks + size / 0x400 ? log.Skip((f.Id - blocks) * 0x400).Take(0x400).ToArray() : null);
                int n = app.Sent.Length;
                app.Ui(f =>
                {
                    Field<TabControl>(f, "tabControlDisplay").SelectedTab = Tab(f, DisplayIndexes.LogMessages);
                    Field<ComboBox>(f, "cmbLogBoardSelection").SelectedIndex = board;
                    f.btnReadLogMessages.PerformClick();
                    // The button text changes at once while the read runs, and turns back to "Read
                    // log" at the end.
                    Assert.Equal("Stop Read log", f.btnReadLogMessages.Text);
                });
                // At the end the control is set back to 1 and the newest file is shown.
                ServiceToolApp.WaitFor(() => app.Sent.Skip(n).Any(f => f.Type == Write && f.Id == control && f.Payload[2] == 1), "the read's end");
                // Reads of the control parameter are left out. The third payload byte is the
                // written value; reads carry only the id, so FirstOrDefault gives 0 for them.
                var sent = app.Sent.Skip(n).Where(f => f.Type == Write || f.Id != control).Select(f => (f.Type, f.Id, f.Payload.Skip(2).FirstOrDefault())).ToArray();
                // Only the blocks between start and end are read, in log order: block 3 then block
                // 0 for the main board, blocks 0 and 1 for the extension board.
                var blockIds = board == 0 ? new[] { blocks + 3, blocks } : new[] { blocks, blocks + 1 };
                // Distinct drops repeated frames, so the order is compared and not the count:
                // control = 2, read start, end and size, the blocks, then control = 1.
                Assert.Equal(new[] { (Write, control, (byte)2), (Read, control - 4, (byte)0), (Read, control - 3, (byte)0), (Read, control + 2, (byte)0) }
                    .Concat(blockIds.Select(b => (Read, b, (byte)0))).Concat(new[] { (Write, control, (byte)1) }), sent.Distinct());

                // The records as saved (time;retries;type;message) and shown in the grid.
                var file = Directory.GetFiles(LogDir, "*_12345678_" + name + ".csv").Max();
                // "0;0;1;..." becomes Local(1700000000) + ";0;1;...". The bad-CRC main record has
                // no line.
                var lines = expected.Select(e => Local(1700000000 + int.Parse(e.Split(';')[0])) + e.Substring(e.IndexOf(';'))).ToArray();
                Assert.Equal(new[] { "Timestamp;Type;Record;Message" }.Concat(lines), File.ReadAllLines(file));
                ServiceToolApp.WaitFor(() => app.Ui(f => Tab(f, DisplayIndexes.LogMessages).SettingsView.RowCount) == lines.Length, "the log shown");
                app.Ui(f =>
                {
                    Assert.Equal(Path.GetFileName(file), f.cmbLogfile.Text);
                    Assert.Equal("Read log", f.btnReadLogMessages.Text);
                    var grid = Tab(f, DisplayIndexes.LogMessages).SettingsView;
                    // Splitting on ';' works because none of these messages contains one; column 1
                    // is checked as an int and column 3 as the message.
                    Assert.Equal(lines.Select(l => l.Split(';')).Select(c => (DateTime.Parse(c[0]), int.Parse(c[1]), c[3])),
                        grid.Rows.Cast<DataGridViewRow>().Select(r => ((DateTime)r.Cells["Timestamp"].Value, (int)r.Cells["Type"].Value, (string)r.Cells["Message"].Value)));
                });

                // Erase: the control parameter of the chosen board = 3.
                n = app.Sent.Length;
                Press(app, DisplayIndexes.LogMessages, "btnEraseLogMessages");
                ServiceToolApp.WaitFor(() => app.Sent.Skip(n).Any(f => f.Type == Write && f.Id == control), "the erase");
                // The first frame after n must be the erase: the control id big-endian, then value
                // 3.
                Assert.Equal(new byte[] { (byte)(control >> 8), (byte)control, 3 }, app.Sent.Skip(n).First().Payload);
            }
        }

        [Fact]
        public void SavedLogIsShownFilteredAndItsFolderOpened()
        {
            // No modem line is given; this test works only with files on disk.
            using (var app = new ServiceToolApp())
            {
                var name = "20240102_030405_87654321_MAINBOARD.csv";
                // Four records with types 0..3, all of record type 1, one second apart.
                File.WriteAllLines(Path.Combine(LogDir, name), new[] { "Timestamp;Type;Record;Message" }
                    .Concat(Enumerable.Range(0, 4).Select(i => Local(1700000000 + i) + ";" + i + ";1;message " + i)));
                // The grid's Message cells joined by '|', read on the UI thread.
                Func<string> shown = () => app.Ui(f => string.Join("|", Tab(f, DisplayIndexes.LogMessages).SettingsView.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Message"].Value)));
                app.Ui(f =>
                {
                    Field<TabControl>(f, "tabControlDisplay").SelectedTab = Tab(f, DisplayIndexes.LogMessages);
                    // Calling the protected OnDropDown through reflection makes the combo box fill
                    // its list as if it were opened, which brings the new file into its items.
                    typeof(ComboBox).GetMethod("OnDropDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(f.cmbLogfile, new object[] { EventArgs.Empty });
                    Assert.Contains(name, f.cmbLogfile.Items.Cast<string>());
                    f.cmbLogfile.SelectedItem = name;
                });
                ServiceToolApp.WaitFor(() => shown() == "message 0|message 1|message 2|message 3", "the saved log shown");
                // Record type 1 is shown as "Event".
                Assert.Equal("Event", app.Ui(f => Tab(f, DisplayIndexes.LogMessages).SettingsView.Rows[0].Cells["RecordType"].Value));

                // Return in a filter box shows the records after "from" and before "to"; what is no number counts as 0.
                foreach (var (min, max, rows) in new[] { ("1", "4", "message 1|message 2"), ("x", "3", "message 0|message 1") })
                {
                    app.Ui(f =>
                    {
                        var from = Field<TextBox>(f, "txtFilterMin");
                        from.Text = min;
                        Field<TextBox>(f, "txtFilterMax").Text = max;
                        // Raising KeyUp with Return on the "from" box applies both boxes. The "x"
                        // case becomes 0..3 and shows messages 0 and 1.
                        typeof(Control).GetMethod("OnKeyUp", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(from, new object[] { new KeyEventArgs(Keys.Return) });
                    });
                    ServiceToolApp.WaitFor(() => shown() == rows, "the filter " + min + ".." + max);
                }

                // Show Log Dir: the folder goes to the shell. Mono 6.8 here starts nothing for a folder and throws "Cannot find
                // the specified file", which the handler logs.
                var output = ServiceToolApp.ConsoleOf(() => Press(app, DisplayIndexes.LogMessages, "btnGotoLogLocation"));
                // Either outcome counts: the folder path reached the shell, or the handler logged
                // the exception.
                ServiceToolApp.WaitFor(() => ServiceToolApp.Opened.Contains(ServiceToolApp.Files + "/ModemLogs/")
                    || output.Contains("Exception: Cannot find the specified file"), "the folder opened");
                // Without the folder it says so.
                Directory.Delete(LogDir, true);
                string box = null;
                // The answer stores the message box text and closes the box so that Press can
                // return.
                Press(app, DisplayIndexes.LogMessages, "btnGotoLogLocation", w => { box = ServiceToolApp.MessageText(w); w.Close(); });
                Assert.Equal("There are no modem logs", box);
            }
        }

        /// <summary>
        /// Time, temperature and pressure as 4-byte big-endian fields, zero-padded up to size; size
        /// must be at least 12.
        /// </summary>
        static byte[] Baro(int t, int temp, int press, int size) => Be(t, 4).Concat(Be(temp, 4)).Concat(Be(press, 4)).Concat(new byte[size - 12]).ToArray();

        /// <summary>
        /// Expected rows: temperature 2150 gives "21.50" and pressure 101325 gives "1013.25",
        /// formatted in the current culture.
        /// </summary>
        static (DateTime, string, string)[] Shown((int t, int temp, int press)[] records) => records.Select(r =>
            (new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Local).AddSeconds(r.t), (r.temp / 100f).ToString("0.00"), (r.press / 100f).ToString("0.00"))).ToArray();

        static (DateTime, string, string)[] Rows(BaseForm f) =>
            Tab(f, DisplayIndexes.BaroLogging).BaroLogTable.Select(r => (r.Timestamp, r.Temperature, r.Pressure)).ToArray();

        /// <summary>Waits until the tool has sent a read of id (after the first n frames) and has handled its reply.</summary>
        static void Handled(ServiceToolApp app, int n, int id)
        {
            ServiceToolApp.WaitFor(() => app.Sent.Skip(n).Any(f => f.Type == Read && f.Id == id), "the read of " + id.ToString("X"));
            // An empty transmit queue is taken to mean the reply to that read has been handled.
            ServiceToolApp.WaitFor(() => app.Ui(f => f.TxMessageQueue.Count) == 0, "the reply of " + id.ToString("X"));
        }

        [Fact]
        public void BaroLogOfAPrimeIsReadBlockByBlockExportedAndCleared()
        {
            // Records 10..80 of the modem: 64 in block 0x80, 6 in block 0x81 (16 bytes each).
            var records = Enumerable.Range(0, 70).Select(i => (t: 1700000000 + 600 * i, temp: 2150 - i, press: 101325 + 7 * i)).ToArray();
            // 70 records are followed by 58 empty ones: 128 × 16 = 2048 bytes, exactly blocks 0x80
            // and 0x81.
            var image = records.SelectMany(r => Baro(r.t, r.temp, r.press, 16)).Concat(new byte[16 * 58]).ToArray();
            var csv = Path.Combine(ServiceToolApp.DataHome, Guid.NewGuid().ToString("N") + ".csv");
            using (var app = new ServiceToolApp(s => s.DontCheckSimAtStartup = true, new SerialLine()))   // the app disposes the line
            {
                // 0x74 and 0x75 give the first and last record numbers, 10 and 80. Block ids past
                // the image get an empty slice.
                SignIn(app, 3, f => f.Id == 0x74 ? Be(10, 2) : f.Id == 0x75 ? Be(80, 2)
                    : f.Id >= 0x80 && f.Id <= 0x9F ? image.Skip((f.Id - 0x80) * 1024).Take(1024).ToArray() : null);
                int n = app.Sent.Length;
                Press(app, DisplayIndexes.BaroLogging, "btnReadBaroLog");
                Handled(app, n, 0x81);
                // Only the two blocks that hold records 10..80 are read, after 0x71..0x75.
                Assert.Equal(new[] { 0x71, 0x72, 0x73, 0x74, 0x75, 0x80, 0x81 }, app.Sent.Skip(n).Where(f => f.Type == Read).Select(f => f.Id).Distinct());
                var expected = Shown(records);
                Assert.Equal(expected, app.Ui(Rows));
                Assert.Equal(70, app.Ui(f => Tab(f, DisplayIndexes.BaroLogging).BaroLogView.RowCount));

                Press(app, DisplayIndexes.BaroLogging, "btnExportBaroToCSV", w => ServiceToolApp.ChooseFile(w, csv));
                // Timestamps are written with DateTime's default ToString, so the expected line
                // uses the same format.
                Assert.Equal(new[] { "Timestamp;Temperature;Pressure" }.Concat(expected.Select(e => e.Item1 + ";" + e.Item2 + ";" + e.Item3)), File.ReadAllLines(csv));

                Press(app, DisplayIndexes.BaroLogging, "btnClearBaroLog");
                Assert.Equal(0, app.Ui(f => Tab(f, DisplayIndexes.BaroLogging).BaroLogView.RowCount));
            }
        }

        [Fact]
        public void BaroLogOfOtherModemsIsOneBlockAndAShortReplyIsIgnored()
        {
            // 85 records of 12 bytes in parameter 0x70.
            var records = Enumerable.Range(0, 85).Select(i => (t: 1600000000 + 3600 * i, temp: -350 + 10 * i, press: 98000 + i)).ToArray();
            // 85 × 12 = 1020 bytes, one parameter reply.
            var image = records.SelectMany(r => Baro(r.t, r.temp, r.press, 12)).ToArray();
            // The answer reads length each time, so changing it changes later replies to 0x70.
            int length = image.Length;
            using (var app = new ServiceToolApp(s => s.DontCheckSimAtStartup = true, new SerialLine()))   // the app disposes the line
            {
                SignIn(app, 1, f => f.Id == 0x70 ? image.Take(length).ToArray() : null);
                var expected = Shown(records);
                // First the full reply, then one 12 bytes short, i.e. 84 records; the second must
                // leave the 85 rows in place.
                foreach (var reply in new[] { image.Length, image.Length - 12 })
                {
                    length = reply;
                    int n = app.Sent.Length;
                    Press(app, DisplayIndexes.BaroLogging, "btnReadBaroLog");
                    Handled(app, n, 0x70);
                    // Unlike the Prime layout, no record numbers or blocks are read, only 0x71,
                    // 0x72 and 0x70.
                    Assert.Equal(new[] { 0x71, 0x72, 0x70 }, app.Sent.Skip(n).Where(f => f.Type == Read).Select(f => f.Id).Distinct());
                    Assert.Equal(expected, app.Ui(Rows));   // the short one leaves the table as it was
                }
            }
        }

        /// <summary>
        /// Board index in the form's combo box, id of the first firmware block, and id of the
        /// parameter that takes the CRC.
        /// </summary>
        [Theory]
        [InlineData(1, 0xFE00, 0xFF00)]
        [InlineData(2, 0xBE00, 0xBF00)]
        public void FirmwareUpdateSendsTheFileBlockByBlockAndItsCrc(int board, int blocks, int crcId)
        {
            var dir = Path.Combine(ServiceToolApp.DataHome, "firmware-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // The seed depends on board, so each case has its own content. 2500 bytes split into
            // blocks of 1024, 1024 and 452.
            var image = new byte[2500];
            new Random(board).NextBytes(image);
            var file = Path.Combine(dir, (board == 1 ? "LCM_1_2_3" : "EXT_PLUS_4_5") + ".elf");
            File.WriteAllBytes(file, image);
            // A .bin file for the other board, to check that the dialog lists both extensions.
            File.WriteAllBytes(Path.Combine(dir, "LCM_1_2_2.bin"), new byte[1]);
            using (var app = new ServiceToolApp(s => s.DontCheckSimAtStartup = true, new SerialLine()))   // the app disposes the line
            {
                SignIn(app, 3);
                int n = app.Sent.Length;
                Form fw = null, dialog = null;
                var boxes = new List<string>();
                // Press runs on a task because it returns only when the modal update form closes.
                // Message boxes are recorded and closed, and any other window is taken to be the
                // file dialog.
                var run = Task.Run(() => Press(app, DisplayIndexes.ModemStatus, "btnFirmwareUpdate", w =>
                {
                    if (w is frmFirmwareUpdate) fw = w;
                    else if (ServiceToolApp.MessageText(w) is string text) { lock (boxes) boxes.Add(text); w.Close(); }
                    else dialog = w;
                }));
                try
                {
                    ServiceToolApp.WaitFor(() => fw != null, "the update form");
                    var cbBoard = Field<ComboBox>(fw, "cbBoard");
                    var start = Field<Button>(fw, "btFirmwareUpdate");
                    // Start with no board chosen must be refused with a message.
                    On(fw, () => start.PerformClick());
                    Assert.Equal("Select a board to update", boxes.Last());

                    // The file dialog lists the .bin and .elf files.
                    On(fw, () => cbBoard.SelectedIndex = board);
                    // BeginInvoke returns at once, because the click opens a modal file dialog
                    // that On would wait on.
                    fw.BeginInvoke((MethodInvoker)(() => Field<Button>(fw, "btFirmware").PerformClick()));
                    ServiceToolApp.WaitFor(() => dialog != null, "the file dialog");
                    On(dialog, () => ServiceToolApp.ChooseFile(dialog, dir));
                    // Reads the dialog's list items on the dialog's thread; the dialog may refresh
                    // its list after the folder change, hence the wait that follows.
                    Func<string[]> listed = () => { string[] l = null; On(dialog, () => l = ServiceToolApp.Controls(dialog).OfType<ListView>().SelectMany(v => v.Items.Cast<ListViewItem>()).Select(i => i.Text).ToArray()); return l; };
                    ServiceToolApp.WaitFor(() => listed().Contains(Path.GetFileName(file)), "the firmware listed");
                    Assert.Contains("LCM_1_2_2.bin", listed());
                    On(dialog, () => ServiceToolApp.ChooseFile(dialog, file));
                    // The text box holds the full path of the chosen file.
                    ServiceToolApp.WaitFor(() => { string t = null; On(fw, () => t = Field<TextBox>(fw, "txtFirmware").Text); return t == file; }, "the file chosen");

                    // A file that is not for the chosen board is refused.
                    On(fw, () => { cbBoard.SelectedIndex = 3 - board; start.PerformClick(); });
                    Assert.Equal("Selected firmware file and selected board does not match", boxes.Last());
                    On(fw, () => { cbBoard.SelectedIndex = board; start.PerformClick(); });
                    Assert.True(run.Wait(TimeSpan.FromSeconds(20)), "the update form closed");
                }
                finally
                {
                    // what a failed step left open
                    foreach (var w in new[] { dialog, fw }.Where(w => w != null && w.Visible))
                        w.BeginInvoke((MethodInvoker)w.Close);
                    // Lets Press finish once the windows are closed, so the app is disposed with
                    // no form open.
                    run.Wait(TimeSpan.FromSeconds(10));
                }

                var sent = app.Sent.Skip(n).ToArray();
                // The first write to each id is kept, so repeated sends do not change the order
                // checked.
                var writes = sent.Where(f => f.Type == Write).GroupBy(f => f.Id).Select(g => g.First()).ToArray();
                Assert.Equal(new[] { blocks, blocks + 1, blocks + 2, crcId }.Concat(board == 1 ? new int[0] : new[] { 0xBF01 }), writes.Select(f => f.Id));
                // The first two payload bytes are the id; the rest of the three block writes,
                // joined, must be the file unchanged.
                Assert.Equal(image, writes.Take(3).SelectMany(f => f.Payload.Skip(2)));
                // The CRC is sent big-endian, computed in the same way as Crc over the whole file.
                Assert.Equal(Be(Crc(image), 2), writes[3].Payload.Skip(2));
                if (board == 1)
                {
                    // The main board is signed out for the update (CONTROL, SoftwareUpdate).
                    Assert.Equal(new byte[] { (byte)SignOutTypes.SoftwareUpdate }, sent.Single(f => f.Type == (uint)EMP_AL.Payloadtype.CONTROL).Payload);
                    Assert.StartsWith("Update successfully.", boxes.Last());
                }
                else
                {
                    // The extension board is restarted (0xBF01 = 1) and its version read.
                    Assert.Equal(new byte[] { 1 }, writes[4].Payload.Skip(2));
                    // After the restart the tool reads 0xB001 from the extension board.
                    Assert.Contains(sent, f => f.Type == Read && f.Id == 0xB001);
                }
            }
        }
    }
}
