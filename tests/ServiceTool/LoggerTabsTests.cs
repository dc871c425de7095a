/*
 * Drives the ServiceTool form through a scripted modem to check its two logger tabs. Each fact
 * starts the app on a fresh SerialLine and installs a reply function built by Modem. That function
 * answers status reads from fixed defaults or a per-id override, acknowledges writes, and answers
 * logger DATA frames from a per-fact script. The fact then signs in, presses buttons on the UI
 * thread, and checks the frames in app.Sent and the boxes, files or trackbar that result. Idle and
 * WaitFor poll for an empty queue or a condition, while Pump keeps the UI message loop running and
 * answers the dialogs that open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ServiceTool;
using ServiceTool.MIVOTO;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The Logger status tab (read the loggers' settings, read a logger's data into a .MON or CSV file)
    /// and the Logger test tab (the comm loop, the RX gain) of ServiceTool.
    /// </summary>
    [Collection("ServiceTool")]
    public class LoggerTabsTests
    {
        /// <summary>
        /// Maps each byte to the char with the same code and back, with Bytes keeping each char's
        /// low byte, so logger text and bytes such as 0x83 or 0xFD survive the round trip
        /// unchanged.
        /// </summary>
        static string Text(byte[] b) => new string(b.Select(x => (char)x).ToArray());
        static byte[] Bytes(string s) => s.Select(c => (byte)c).ToArray();
        /// <summary>A logger request as text, without its checksum.</summary>
        static string Cmd(ToolFrame f) => Text(f.Payload.Take(f.Payload.Length - 1).ToArray());

        /// <summary>
        /// The modem: reads get a status-0 reply (the serial, the AT tunnel's IMEI answer, else zeros or
        /// <paramref name="value"/>), writes a status-0 reply, logger frames the DATA reply
        /// (result, retries, one byte, the logger's answer) that <paramref name="logger"/> gives; null: none.
        /// </summary>
        static Func<ToolFrame, IEnumerable<byte[]>> Modem(ServiceToolApp app, Func<ToolFrame, byte[]> logger, Func<int, byte[]> value = null) => f =>
        {
            // The frame id is split big-endian; read replies and write acknowledgements echo these
            // two bytes after the status byte.
            byte hi = (byte)(f.Id >> 8), lo = (byte)f.Id;
            if (f.Type == (uint)FRAMETYPES.DATA)
            {
                // A null from the script sends nothing back and leaves the request pending; the
                // logger-test fact relies on this to answer its fourth request by hand.
                var reply = logger(f);
                return reply == null ? null : new[] { app.ModemFrame((uint)FRAMETYPES.DATA, f.Port, reply) };
            }
            if (f.Type == (uint)FRAMETYPES.WRITE_SETTINGS)
                return new[] { app.ModemFrame((uint)FRAMETYPES.WRITE_SETTINGS, 0, 0, hi, lo) };
            // The override is asked first, and a null from it falls back to the defaults: id 0
            // gives the 16-character modem serial that the CSV header later shows, the wireless
            // module id gives an AT+GSN exchange, and any other id gives 16 zero bytes.
            var v = value?.Invoke(f.Id) ?? (f.Id == 0 ? Bytes("12345678        ")
                : f.Id == (int)Parameters.WirelessModuleRx ? Bytes("\r\nAT+GSN\r\n351234567890123\r\n\r\nOK\r\n") : new byte[16]);
            // The reply is status 0, then the id's high and low bytes, then the value bytes.
            return new[] { app.ModemFrame((uint)FRAMETYPES.INFO, 0, new byte[] { 0, hi, lo }.Concat(v).ToArray()) };
        };

        /// <summary>A DATA reply carrying the logger's answer (result 0, no retries).</summary>
        static byte[] Answer(string answer, byte result = 0, byte retries = 0) => new byte[] { result, retries, 0 }.Concat(Bytes(answer)).ToArray();

        /// <summary>The "F24" answer: battery used, SDI or not, serial, channels, type, instrument number.</summary>
        static string Serial(string serial, int used, bool sdi = false, int channels = 2, string type = "10") =>
            "F24" + used.ToString("D3") + (sdi ? "SDI" : "   ") + serial.PadRight(6) + channels.ToString("D2") + type + " " + "INSTR-" + serial.PadRight(13);

        /// <summary>A RALRAREX answer (0x83): three bytes, the type letter, text, 0x03 and the XOR checksum.</summary>
        static string Ralrarex(char type, string text)
        {
            // For example, Ralrarex('R', "0") builds 0x83, '0', '0', '0', 'R', '0', 0x03 before
            // the checksum is appended.
            var s = "\u0083000" + type + text + "\u0003";
            // The checksum is the XOR of every char so far, starting from 0 and including the
            // leading 0x83 and the trailing 0x03, appended as one more char.
            return s + (char)s.Aggregate(0, (x, c) => x ^ c);
        }

        /// <summary>Signs the modem in and waits for the reads of the sign-in (the last is a write of 0xEFF4) and the buttons enabled.</summary>
        static void SignIn(ServiceToolApp app, byte type)
        {
            // The type byte differs per fact (1, 2 or 3). Modem answers every non-DATA frame, so
            // the sign-in's reads and its final write all get status-0 replies.
            app.SignIn(type);
            app.WaitForSignIn(30);
        }

        /// <summary>
        /// Polls the tool's transmit queue count on the UI thread until it reaches 0, and fails
        /// after the given seconds (10 unless set; the read-settings fact needs 30).
        /// </summary>
        static void Idle(ServiceToolApp app, int seconds = 10) => ServiceToolApp.WaitFor(() => app.Ui(f => f.TxMessageQueue.Count) == 0, "the tool's queue to empty", seconds);

        /// <summary>Shows the tab and presses the button on it.</summary>
        static void Press(ServiceToolApp app, DisplayIndexes tab, string button, int index = -1) => app.Press(f =>
        {
            // The tab is chosen by its display's position in dspDisplays; DoEvents lets the
            // selection change be processed before the button is looked up.
            ServiceToolApp.Field<TabControl>(f, "tabControlDisplay").SelectedTab = ServiceToolApp.Field<Display[]>(f, "dspDisplays")[(int)tab];
            Application.DoEvents();
            // A negative index means a single Button field; otherwise the field is an array of
            // per-port buttons, as with btnLoggerData, where index 0 asks port 1.
            return index < 0 ? ServiceToolApp.Field<Button>(f, button) : ServiceToolApp.Field<Button[]>(f, button)[index];
        });

        /// <summary>Keeps the UI thread running (and the windows that open answered) until done holds.</summary>
        static void Pump(ServiceToolApp app, Func<bool> done, string what, Action<Form> answer) => app.Ui(f =>
        {
            // The 15-second limit is fixed here, unlike Idle's seconds parameter.
            var deadline = DateTime.Now.AddSeconds(15);
            while (!done())
            {
                if (DateTime.Now > deadline) throw new TimeoutException("Timed out waiting for " + what);
                // The loop runs on the UI thread itself, so DoEvents is what lets the tool's
                // handlers run meanwhile; the windows that open are handed to answer.
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }, answer);

        /// <summary>Presses a message box's button (OK, Yes…).</summary>
        static void Reply(Form box, string button) =>
            ServiceToolApp.Controls(box).OfType<Button>().First(b => b.Text.Replace("&", "") == button).PerformClick();

        static ServiceToolApp Start() => new ServiceToolApp(s => s.DontCheckSimAtStartup = true, new SerialLine());   // the app disposes the line

        /// <summary>
        /// Reads the Text of every box in a TextBox array field on the UI thread, one per logger
        /// port (six in these facts).
        /// </summary>
        static string[] Boxes(ServiceToolApp app, string field) => app.Ui(f => ServiceToolApp.Field<TextBox[]>(f, field).Select(t => t.Text).ToArray());

        /// <summary>
        /// Ports without a logger answer result 4 to every request, and their boxes stay empty. The
        /// battery box shows 100 minus the F24 answer's used value: port 1 has 10 and shows 90%,
        /// port 4 has 40 and shows 60%, port 3 has 0 and shows 100%.
        /// </summary>
        [Fact]
        public void ReadSettingsAsksEveryPortOfAGdtmAndFillsTheLoggerBoxes()
        {
            using (var app = Start())
            {
                // Port 1 and 4: loggers; port 3: an SDI-12 logger; ports 2, 5 and 6: no logger (result 4).
                app.Answer = Modem(app, f =>
                {
                    // Cmd strips the checksum, so cmd[0] is the request letter; any letter not
                    // listed falls through to result 4.
                    var cmd = Cmd(f);
                    if (f.Port == 1 || f.Port == 4)
                    {
                        var n = f.Port.ToString();
                        switch (cmd[0])
                        {
                            // The used battery is 10 × port: 10 on port 1 and 40 on port 4.
                            case 'F': return Answer(Serial("A0000" + n, 10 * (int)f.Port));
                            case 'L': return Answer("L14" + ("Well " + n).PadRight(20));
                            case '#': return Answer("#14" + (f.Port == 1 ? "Started" : "Stopped").PadRight(20));
                            case 'S': return Answer("S3" + (f.Port == 1 ? "M10" : "H01"));
                        }
                    }
                    if (f.Port == 3)
                    {
                        switch (cmd[0])
                        {
                            // The F24 answer carries an empty serial with the SDI flag; as the
                            // expectations show, the serial box is filled from the RALRAREX
                            // identification instead.
                            case 'F': return Answer(Serial("", 0, sdi: true));
                            case 'L': return Answer("L14" + "River".PadRight(20));
                            case '#': return Answer("#14" + "Started".PadRight(20));
                            case 'S': return Answer("S3T05");
                            // The identification is padded to 78 characters before the
                            // ';'-separated part; the expected firmware box shows its last three
                            // characters, 123.
                            case '\u0083': return Answer(Ralrarex('R', "0" + "013VENDOR01MODEL1123".PadRight(78) + ";02CTD sensor"));
                        }
                    }
                    return Answer("", result: 4);
                });
                SignIn(app, 1);

                Press(app, DisplayIndexes.LoggerStatus, "btnReadSettingsLogger");
                // 28 logger requests and 28 status reads, one after another: about 9.3 s here.
                Idle(app, 30);
                var asked = app.Sent.Where(f => f.Type == (uint)FRAMETYPES.DATA).Select(f => f.Port + ":" + Cmd(f)).ToArray();
                // Ports come first: F, L, #, S for each of ports 1..6 in turn (24 requests), then
                // one 0x83 R each for ports 1..4, 28 in all.
                var expected = Enumerable.Range(1, 6).SelectMany(p => new[] { "F", "L", "#", "S" }.Select(c => p + ":" + c))
                    .Concat(Enumerable.Range(1, 4).Select(p => p + ":\u0083R")).ToArray();
                Assert.Equal(expected, asked);
                // Each logger request is followed by a read of the modem's comm status.
                Assert.All(app.Sent.SkipWhile(f => f.Type != (uint)FRAMETYPES.DATA).Where((f, i) => i % 2 == 1), f => Assert.Equal(((uint)FRAMETYPES.INFO, 0x05), (f.Type, f.Id)));

                // Port 3's serial box takes the RALRAREX identification, not the empty F24 serial.
                Assert.Equal(new[] { "A00001", "", "013VENDOR01MODEL1123", "A00004", "", "" }, Boxes(app, "txtLoggerSerial"));
                Assert.Equal(new[] { "Well 1", "", "River", "Well 4", "", "" }, Boxes(app, "txtLoggerLocation"));
                Assert.Equal(new[] { "Started", "", "Started", "Stopped", "", "" }, Boxes(app, "txtLoggerStatus"));
                Assert.Equal(new[] { "M10", "", "T05", "H01", "", "" }, Boxes(app, "txtLoggerSampleRate"));
                Assert.Equal(new[] { "90%", "", "100%", "60%", "", "" }, Boxes(app, "txtLoggerBattery"));
                Assert.Equal(new[] { "", "", "123", "", "", "" }, Boxes(app, "txtLoggerFirmwareVersion"));

                // Clearing the settings empties the logger boxes too.
                app.Click("btnFileSettingsClear");
                // Five of the six box arrays are checked after clearing; the firmware array is
                // left out.
                foreach (var field in new[] { "txtLoggerSerial", "txtLoggerLocation", "txtLoggerStatus", "txtLoggerSampleRate", "txtLoggerBattery" })
                    Assert.All(Boxes(app, field), t => Assert.Equal("", t));
            }
        }

        /// <summary>
        /// Port 1's logger answers the header requests and serves a 512-byte memory image in
        /// 128-byte blocks. The tool reads blocks until one holds the 0xFD mark, asks for a file
        /// name and the time format, then writes the .MON file.
        /// </summary>
        [Fact]
        public void DataOfALoggerIsReadBlockByBlockToTheEndMarkAndSavedAsMonFile()
        {
            // The logger's memory: location, serial, instrument number, two channel blocks of 84 bytes
            // (identification, reference, range), interval, sample method, stop and start time (day
            // first); from byte 280 forty samples of two channels (first byte + 250 × second byte), then
            // the end mark.
            var memory = new byte[512];
            // Writes the text's bytes at the given offset. Location sits at 3..22, serial at
            // 23..38 and instrument number at 39..58. Each channel block starts with 20 bytes of
            // identification, then 16 of reference and 16 of range.
            void Put(int at, string text) => Bytes(text).CopyTo(memory, at);
            Put(3, "Canal 7".PadRight(20)); Put(23, "B00042".PadRight(16)); Put(39, "INSTR-B00042".PadRight(20));
            Put(59, "Pressure".PadRight(20)); Put(79, "0         cmH2O "); Put(95, "1000      cmH2O ");
            Put(143, "Temperature".PadRight(20)); Put(163, "0         degC  "); Put(179, "100       degC  ");
            // The interval is at 227, the method at 240, the stop time at 244 and the start time
            // at 263 (17 characters each), all ending before the samples at 280. The expected rows
            // read each time with the hour last: start 00:00:12 becomes 12:00:00 and stop 00:30:18
            // becomes 18:30:00.
            Put(227, "00 00:10:00  "); Put(240, "AVG "); Put(244, "00:30:18 13/02/24"); Put(263, "00:00:12 13/02/24");
            for (int k = 0; k < 40; k++)
            {
                // Each sample takes 4 bytes: channel 1 is low + 250 × high at 280+4k and 281+4k,
                // and channel 2 likewise at 282 and 283. For k = 0, 3000 gives bytes 0 and 12; the
                // expected values fit raw × range / 30000, so 3000 × 1000 / 30000 = 100.0.
                int raw = 3000 + 30 * k;                       // 100.0 + k on the range 1000
                memory[280 + 4 * k] = (byte)(raw % 250); memory[281 + 4 * k] = (byte)(raw / 250);
                memory[283 + 4 * k] = 24;                      // 6000: 20.0 on the range 100
            }
            // The end mark sits right after the 40th sample (280 + 4 × 40 = 440), inside the
            // fourth 128-byte block, 0x180..0x1FF.
            memory[440] = 0xFD;

            // A fresh name under DataHome for each run, so an earlier run's file cannot satisfy
            // the wait below.
            var file = Path.Combine(ServiceToolApp.DataHome, Guid.NewGuid().ToString("N") + ".MON");
            using (var app = Start())
            {
                app.Answer = Modem(app, f =>
                {
                    var cmd = Cmd(f);
                    switch (cmd[0])
                    {
                        case 'F': return Answer(Serial("B00042", 25));
                        case 'L': return Answer("L14" + "Canal 7".PadRight(20));
                        case 'S': return Answer("S3M10");
                        case '#': return Answer("#14" + "Stopped".PadRight(20));
                        case 'I': return Answer("I14" + "Pressure".PadRight(20));
                        case 'i': return Answer("i14" + "Temperature".PadRight(20));
                        case 'R': return Answer("R10" + "0         cmH2O ");
                        case 'r': return Answer("r10" + "0         degC  ");
                        case 'T': return Answer("T10" + "1000      cmH2O ");
                        case 't': return Answer("t10" + "100       degC  ");
                        case 'D': return Answer("D17" + "00:00:12 13/02/24");
                        case 'W': return Answer("W10" + "12.5      cm    ");
                        case 'P': return Answer("P4" + "AVG ");
                        // The address after 'M' is hex, and the reply is "M80", one NUL and the
                        // 128 memory bytes from that address; M00180 therefore returns bytes
                        // 384..511, which include the end mark.
                        case 'M': return Answer("M80" + "\0" + Text(memory.Skip(Convert.ToInt32(cmd.Substring(1), 16)).Take(128).ToArray()));
                    }
                    return Answer("", result: 4);
                });
                SignIn(app, 2);

                var shown = new List<string>();
                Press(app, DisplayIndexes.LoggerStatus, "btnLoggerData", 0);
                // The wait ends only when the file ends with the closing line, so a partly written
                // file does not end it.
                Pump(app, () => File.Exists(file) && File.ReadAllText(file).EndsWith("END OF DATA FILE OF DATALOGGER FOR WINDOWS"), "the .MON file", w =>
                {
                    // A null message text marks the save-file dialog, which is given the file
                    // name; message boxes get Yes for the time-format question (local time) and OK
                    // for any other.
                    var text = ServiceToolApp.MessageText(w);
                    shown.Add(text ?? w.Text);
                    if (text == null) ServiceToolApp.ChooseFile(w, file);
                    else Reply(w, text.StartsWith("Use local time") ? "Yes" : "OK");
                });
                // The header requests come first, then four memory blocks at 0x80 steps; no
                // request follows the block that holds 0xFD.
                Assert.Equal(new[] { "F", "L", "S", "#", "I", "i", "R", "r", "T", "t", "D", "W", "P", "M00000", "M00080", "M00100", "M00180" },
                    app.Sent.Where(f => f.Type == (uint)FRAMETYPES.DATA).Select(f => (f.Port == 1 ? "" : f.Port + ":") + Cmd(f)));
                Assert.Equal(new[] { "End marker found!", "Save MON", "Use local time format\r\n(No will use UTC time)" }, shown);

                var lines = File.ReadAllLines(file);
                foreach (var line in new[] { "FILENAME   : " + file, "  Instrument type         =TD-Diver=3", "  Status                  =Stopped =2",
                    "  Serial number           =B00042          ", "  Location                =Canal 7", "  Sample period           =M10",
                    "  Sample method           =AVG ", "  Number of channels      =2", "  Indentification         =Temperature", "  Range                   =1000      cmH2O ",
                    "  Master level            =12.5      cm    ", "  Start date / time       =00:00:12 13/02/24", "  End   date / time       =00:30:18 13/02/24" })
                    Assert.Contains(line, lines);
                var data = lines.SkipWhile(l => l != "[Data]").ToArray();
                // There are 40 rows at the 10-minute interval from 12:00, so the last one is 12:00
                // + 39 × 10 min = 18:30. Channel 1 rises by 1.0 per row (30 raw), while channel 2
                // stays at 20.0.
                Assert.Equal(new[] { "[Data]", "40", "2024/02/13 12:00:00.0        100.0       20.0", "2024/02/13 12:10:00.0        101.0       20.0" }, data.Take(4));
                Assert.Equal(new[] { "2024/02/13 18:30:00.0        139.0       20.0", "END OF DATA FILE OF DATALOGGER FOR WINDOWS" }, data.Skip(41));
            }
        }

        /// <summary>
        /// An SDI logger on port 1 is read through RALRAREX requests instead of memory blocks, and
        /// saved as CSV with one row per measurement.
        /// </summary>
        [Fact]
        public void DataOfAnSdiLoggerIsReadAsMeasurementsAndSavedAsCsv()
        {
            var file = Path.Combine(ServiceToolApp.DataHome, Guid.NewGuid().ToString("N") + ".csv");
            // Counts U requests, so the first gets a block marked 1 with two rows and the second a
            // block marked 0 with one; the expected requests stop after that 0.
            int next = 0;
            using (var app = Start())
            {
                app.Answer = Modem(app, f =>
                {
                    var cmd = Cmd(f);
                    switch (cmd[0])
                    {
                        case 'F': return Answer(Serial("", 0, sdi: true));
                        case 'L': return Answer("L14" + "Lake".PadRight(20));
                        case 'S': return Answer("S3M15");
                        case '#': return Answer("#14" + "Started".PadRight(20));
                    }
                    switch (cmd)
                    {
                        case "\u0083R": return Answer(Ralrarex('R', "0" + "013VENDOR01MODEL1123".PadRight(78) + ";02CTD sensor"));
                        case "\u0083T": return Answer(Ralrarex('T', "1" + ";"));     // a block with no row
                        // Each row is seconds since 1970 followed by signed channel values. 90000
                        // s is one day and one hour, shown as 02-01-1970 01:00:00, and +1.5+20.1
                        // becomes the cells +1.5 and +20.1.
                        case "\u0083U": return Answer(Ralrarex('U', next++ == 0 ? "1" + "90000+1.5+20.1;93600+1.6+20.2;" : "0" + "97200+1.7+20.3;"));
                    }
                    // Every other 0x83 request, here W and Y, is answered with its own letter and
                    // "0".
                    return Answer(Ralrarex(cmd[1], "0"));    // preheat, always on
                });
                SignIn(app, 2);

                Press(app, DisplayIndexes.LoggerStatus, "btnLoggerData", 0);
                Pump(app, () => File.Exists(file), "the CSV file", w => ServiceToolApp.ChooseFile(w, file));
                // The header requests, then R (identification), W and Y, one T, and U until the
                // block marked 0.
                Assert.Equal(new[] { "F", "L", "S", "#", "\u0083R", "\u0083W", "\u0083Y", "\u0083T", "\u0083U", "\u0083U" },
                    app.Sent.Where(f => f.Type == (uint)FRAMETYPES.DATA).Select(f => (f.Port == 1 ? "" : f.Port + ":") + Cmd(f)));
                // The modem serial comes from the default read of id 0 and keeps its trailing
                // spaces.
                Assert.Equal(new[] { "Modem Serial:;12345678        ;", "Logger port (1..6):;1;", "Logger Serial:;013VENDOR01MODEL1123;", "Logger Location:;Lake;", " ;",
                    "Timestamp;Channel 1;Channel 2;", "02-01-1970 01:00:00;+1.5;+20.1;", "02-01-1970 02:00:00;+1.6;+20.2;", "02-01-1970 03:00:00;+1.7;+20.3;" },
                    File.ReadAllLines(file));
                // Reading the data also fills port 1's serial and firmware boxes from the
                // identification.
                Assert.Equal(("013VENDOR01MODEL1123", "123"), app.Ui(f => (ServiceToolApp.Field<TextBox[]>(f, "txtLoggerSerial")[0].Text, ServiceToolApp.Field<TextBox[]>(f, "txtLoggerFirmwareVersion")[0].Text)));
            }
        }

        /// <summary>
        /// The logger test sends F requests to the chosen port one after another. It adds each
        /// reply's retries to one counter and each reply carrying the serial to another, and a
        /// reply arriving after Stop changes neither.
        /// </summary>
        [Fact]
        public void LoggerTestAsksThePortsSerialUntilStoppedAndCountsSuccessesAndRetries()
        {
            using (var app = Start())
            {
                int replies = 0;
                app.Answer = Modem(app, f =>
                {
                    // Counts replies atomically; the count picks the script step.
                    switch (Interlocked.Increment(ref replies))
                    {
                        case 1: return Answer(Serial("C00003", 0));
                        // This reply has result 0 and 2 retries, but its answer is not an F24
                        // serial, so it adds to retries only. After three replies, retries are 0 +
                        // 2 + 1 = 3 and successes are 2.
                        case 2: return new byte[] { 0, 2, 0, (byte)'F', 2, 3 };    // the logger does not answer: two retries, no success
                        case 3: return Answer(Serial("C00003", 0), retries: 1);
                        default: return null;                                   // answered below, after the stop
                    }
                });
                SignIn(app, 1);
                string[] Shown() => app.Ui(f => new[] { "txtLoggerTestSerial", "txtLoggerTestNrOfRetries", "txtLoggerTestNrOfSuccess", "btnStartStopLoggerTest" }.Select(n => ServiceToolApp.Field<Control>(f, n).Text).ToArray());

                // Index 2 picks port 3, as the 3: prefix on every request shows.
                app.Ui(f => ServiceToolApp.Field<ComboBox>(f, "cbLoggerTestLoggerPort").SelectedIndex = 2);
                Press(app, DisplayIndexes.LoggerTest, "btnStartStopLoggerTest");
                // The fourth request is sent but unanswered, so the counters hold only the first
                // three replies.
                ServiceToolApp.WaitFor(() => app.Sent.Count(f => f.Type == (uint)FRAMETYPES.DATA) == 4, "the fourth request");
                Assert.Equal(new[] { "C00003", "3", "2", "Stop" }, Shown());

                Press(app, DisplayIndexes.LoggerTest, "btnStartStopLoggerTest");
                // Waits until the transport is ready again before the late reply is fed by hand.
                ServiceToolApp.WaitFor(() => app.Transport.txReady == TxReady.TRUE, "the fourth request acknowledged");
                // This is the reply to the pending fourth request, with one retry; the
                // expectations below show it counted neither as a retry nor as a success, and no
                // fifth request is sent.
                app.Feed(app.ModemFrame((uint)FRAMETYPES.DATA, 3, Answer(Serial("C00003", 0), retries: 1)));
                Idle(app);
                Assert.Equal(new[] { "C00003", "3", "2", "Start" }, Shown());
                Assert.All(app.Sent.Where(f => f.Type == (uint)FRAMETYPES.DATA), f => Assert.Equal("3:F", f.Port + ":" + Cmd(f)));
                Assert.Equal(4, app.Sent.Count(f => f.Type == (uint)FRAMETYPES.DATA));
            }
        }

        /// <summary>
        /// The RX gain trackbar maps to the modem parameter as value × 409: writes multiply, reads
        /// divide, and a read reply shorter than two bytes leaves the trackbar unchanged.
        /// </summary>
        [Fact]
        public void RxGainIsWrittenAsTrackbarTimes409AndReadBack()
        {
            using (var app = Start())
            {
                var gain = new byte[] { 0x0B, 0x2F };   // 7 × 409
                // Loggers get no reply, and only the gain id is overridden, so other reads fall
                // back to Modem's defaults. The lambda reads gain when called, so reassigning gain
                // below changes later replies.
                var modem = Modem(app, f => null, id => id == (int)Parameters.RalrarexRxGain ? gain : null);
                app.Answer = modem;
                SignIn(app, 3);
                var tb = app.Ui(f => ServiceToolApp.Field<TrackBar>(f, "tbRxGain"));

                app.Ui(f => tb.Value = 5);
                Press(app, DisplayIndexes.LoggerTest, "btnWriteRxGain");
                Idle(app);
                // Written 5 × 409 = 0x07FD; the write's reply makes the tool read it back, and the modem holds 7 × 409.
                var frames = app.Sent.Where(f => f.Id == (int)Parameters.RalrarexRxGain).Select(f => (f.Type, BitConverter.ToString(f.Payload))).ToArray();
                // The write carries 07-FD (2045 = 5 × 409) after the two bytes that make up the
                // read-back's payload; the read-back's reply, 2863, sets the trackbar to 7.
                Assert.Equal(new[] { ((uint)FRAMETYPES.WRITE_SETTINGS, "01-07-07-FD"), ((uint)FRAMETYPES.INFO, "01-07") }, frames);
                Assert.Equal(7, app.Ui(f => tb.Value));

                // A reply one byte short leaves the trackbar; the next whole one sets it.
                gain = new byte[] { 0x03 };
                Press(app, DisplayIndexes.LoggerTest, "btnReadRxGain");
                Idle(app);
                Assert.Equal(7, app.Ui(f => tb.Value));
                gain = new byte[] { 0x03, 0x32 };   // 818 = 2 × 409
                Press(app, DisplayIndexes.LoggerTest, "btnReadRxGain");
                Idle(app);
                Assert.Equal(2, app.Ui(f => tb.Value));
                // One write and three reads: the read-back after the write and the two button
                // reads.
                Assert.Equal(4, app.Sent.Count(f => f.Id == (int)Parameters.RalrarexRxGain));
            }
        }
    }
}
