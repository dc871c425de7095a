using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ServiceTool;
using ServiceTool.MIVOTO;
using Xunit;
using StSettings = ServiceTool.Properties.Settings;

namespace Tests
{
    /// <summary>
    /// Connection settings and alarm configuration against a modem that keeps what is written, and the
    /// production configuration at the start.
    /// </summary>
    [Collection("ServiceTool")]
    public class ConnectionSettingsAndAlarmTests
    {
        const int Connection = (int)DisplayIndexes.ConnectionSettings, Alarm = (int)DisplayIndexes.AlarmConfig;
        static readonly int[] ConnectionIds = { 0x34, 0x35, 0x36, 0x37, 0x40, 0x41 };

        static Display Page(BaseForm f, int index) => ServiceToolApp.Field<Display[]>(f, "dspDisplays")[index];

        static byte[] Text(string text, int size) => Encoding.ASCII.GetBytes(text.PadRight(size, '\0'));

        /// <summary>
        /// The modem: a read is answered from its memory (22 zero bytes for an ID it does not hold; the AT
        /// tunnel's receive ID gives the module's answer to AT+GSN), a write is answered with refuse's
        /// status for the ID (0 = taken into memory).
        /// </summary>
        static Func<ToolFrame, IEnumerable<byte[]>> Modem(ServiceToolApp app, ConcurrentDictionary<int, byte[]> memory, Func<int, byte> refuse) => f =>
        {
            byte[] id = { (byte)(f.Id >> 8), (byte)f.Id }, value;
            if (f.Type == (uint)FRAMETYPES.WRITE_SETTINGS)
            {
                var status = refuse(f.Id);
                if (status == 0) memory[f.Id] = f.Payload.Skip(2).ToArray();
                return new[] { app.ModemFrame(f.Type, 0, status, id[0], id[1]) };
            }
            if (!memory.TryGetValue(f.Id, out value))
                value = f.Id == (int)Parameters.WirelessModuleRx ? Encoding.ASCII.GetBytes("AT+GSN\r\n490154203237518\r\n\r\nOK\r\n") : new byte[22];
            return new[] { app.ModemFrame(f.Type, 0, new byte[] { 0, id[0], id[1] }.Concat(value).ToArray()) };
        };

        /// <summary>
        /// A GDTM modem signs in; returns once the tool has sent its sign-in reads (the last one a write of
        /// 0xEFF4), its queue is empty and the sign-in's AT job has ended (progress bar hidden, buttons enabled).
        /// </summary>
        static ServiceToolApp SignedIn(ConcurrentDictionary<int, byte[]> memory, Func<int, byte> refuse = null)
        {
            var app = new ServiceToolApp(s => s.DontCheckSimAtStartup = true, new SerialLine());   // the app disposes the line
            try
            {
                app.Answer = Modem(app, memory, refuse ?? (id => 0));
                app.SignIn(1);
                ServiceToolApp.WaitFor(() => app.Sent.Any(x => x.Id == 0xEFF4) && Idle(app) && app.Ui(f =>
                    !ServiceToolApp.Field<ToolStripProgressBar>(f, "ProgressBar").Visible && ServiceToolApp.Field<Button>(f, "btnWriteSettingsConnection").Enabled), "the sign-in's reads and AT job", 20);
                return app;
            }
            catch
            {
                app.Dispose();
                throw;
            }
        }

        /// <summary>Shows the tab and presses its button; returns the frames sent from then on.</summary>
        static Func<ToolFrame[]> Press(ServiceToolApp app, int page, string button)
        {
            var before = app.Sent.Length;
            app.Press(f =>
            {
                ServiceToolApp.Field<TabControl>(f, "tabControlDisplay").SelectedTab = Page(f, page);
                return ServiceToolApp.Field<Button>(f, button);
            });
            return () => app.Sent.Skip(before).ToArray();
        }

        /// <summary>True once the tool's queue is empty (its last message answered and handled).</summary>
        static bool Idle(ServiceToolApp app) => app.Ui(f => f.TxMessageQueue.Count == 0);

        static string[] Shown(ServiceToolApp app, int page) =>
            app.Ui(f => Page(f, page).SettingsView.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["Value"].Value).ToArray());

        static ConcurrentDictionary<int, byte[]> ConnectionMemory(string apn, string pin, int port) => new ConcurrentDictionary<int, byte[]>
        {
            [0x34] = Text(apn, 64), [0x35] = Text("user", 32), [0x36] = Text("secret", 32), [0x37] = Text(pin, 4),
            [0x40] = Text("bo.example", 64), [0x41] = new[] { (byte)(port >> 8), (byte)port }
        };

        [Fact]
        public void ReadSettingsShowsTheModemsConnectionSettings()
        {
            var memory = ConnectionMemory("old.example", "0000", 1);
            using (var app = SignedIn(memory))
            {
                foreach (var entry in ConnectionMemory("internet.example", "1234", 16874))
                    memory[entry.Key] = entry.Value;
                var sent = Press(app, Connection, "btnReadSettingsConnection");
                // The modem pads its texts with zeros; the grid keeps them.
                var expected = new[] { "internet.example", "user", "secret", "1234", "bo.example", "16874" };
                ServiceToolApp.WaitFor(() => Shown(app, Connection).Select(v => v.TrimEnd('\0')).SequenceEqual(expected), "the settings shown");
                Assert.Equal(new[] { 0xB000 }.Concat(ConnectionIds).Select(id => ((uint)FRAMETYPES.INFO, id)), sent().Select(x => (x.Type, x.Id)));
            }
        }

        [Fact]
        public void WriteSettingsSendsEachRowByTypeAndReadsItBack()
        {
            var memory = new ConcurrentDictionary<int, byte[]>();
            using (var app = SignedIn(memory))
            {
                var values = new[] { "internet.example", "user", "secret", "1234", "bo.example", "16874" };
                app.Ui(f => { for (var i = 0; i < values.Length; i++) Page(f, Connection).SettingsTable[i].Value = values[i]; });
                var sent = Press(app, Connection, "btnWriteSettingsConnection");
                // Each write the modem answers is read back, after the writes queued before it.
                ServiceToolApp.WaitFor(() => sent().Count(x => x.Type == (uint)FRAMETYPES.INFO) == 6 && Idle(app), "the settings read back");
                var frames = sent();
                Assert.Equal(ConnectionIds.Select(id => ((uint)FRAMETYPES.WRITE_SETTINGS, id)).Concat(ConnectionIds.Select(id => ((uint)FRAMETYPES.INFO, id))), frames.Select(x => (x.Type, x.Id)));
                // Texts are zero-padded to the row's length, the port is a 16-bit number high byte first.
                Assert.Equal(new byte[] { 0x00, 0x34 }.Concat(Text("internet.example", 64)), frames[0].Payload);
                Assert.Equal(new byte[] { 0x00, 0x37 }.Concat(Text("1234", 4)), frames[3].Payload);
                Assert.Equal(new byte[] { 0x00, 0x41, 0x41, 0xEA }, frames[5].Payload);
                Assert.Equal(values, Shown(app, Connection).Select(v => v.TrimEnd('\0')));
            }
        }

        [Fact]
        public void WriteSettingsReadsABadRowBackInsteadOfWritingIt()
        {
            using (var app = SignedIn(ConnectionMemory("internet.example", "0000", 16874)))
            {
                // A PIN longer than its 4 characters and a port that is no number.
                app.Ui(f => { Page(f, Connection).SettingsTable[3].Value = "12345"; Page(f, Connection).SettingsTable[5].Value = "port"; });
                var sent = Press(app, Connection, "btnWriteSettingsConnection");
                ServiceToolApp.WaitFor(() => sent().Count(x => x.Type == (uint)FRAMETYPES.INFO) == 6 && Idle(app), "the settings read back");
                Assert.Equal(new[] { 0x34, 0x35, 0x36, 0x40 }, sent().Where(x => x.Type == (uint)FRAMETYPES.WRITE_SETTINGS).Select(x => x.Id));
                Assert.Equal(new[] { "0000", "16874" }, Shown(app, Connection).Where((v, i) => i == 3 || i == 5).Select(v => v.TrimEnd('\0')));
            }
        }

        [Fact]
        public void SetDefaultsFillsTheGridOnly()
        {
            using (var app = SignedIn(ConnectionMemory("internet.example", "1234", 1)))
            {
                var sent = Press(app, Connection, "btConnectionSettingsDefault");
                Assert.Equal(new[] { "m2m.m2mconnected.nl", "", "", "", "devices.sensorhub.example", "16874" }, Shown(app, Connection));
                System.Threading.Thread.Sleep(500);
                Assert.Empty(sent());
            }
        }

        /// <summary>Alarm record n as the modem holds it (22 bytes, big-endian numbers).</summary>
        static byte[] Record(int n) => new byte[] { (byte)(n % 6 + 1), (byte)(n % 4), (byte)(n % 16), 3, (byte)'M', 8 }
            .Concat(new[] { BitConverter.GetBytes((uint)(n * 100)), BitConverter.GetBytes(3600u), BitConverter.GetBytes(n + 0.5f), BitConverter.GetBytes(0.25f) }
                .SelectMany(Enumerable.Reverse)).ToArray();

        static string[] AlarmRow(ServiceToolApp app, int row) =>
            app.Ui(f => Page(f, Alarm).AlarmSettingsView.Rows[row].Cells.Cast<DataGridViewCell>().Select(c => Convert.ToString(c.Value, System.Globalization.CultureInfo.InvariantCulture)).ToArray());

        [Fact]
        public void ReadAlarmConfigurationShowsTheRecordsOfTheExtensionBoardToo()
        {
            var memory = new ConcurrentDictionary<int, byte[]> { [0xB000] = new byte[] { 1 } };
            using (var app = SignedIn(memory))
            {
                for (var n = 1; n <= 32; n++)
                    memory[0x1100 + n] = Record(n);
                memory[0x1000] = new byte[] { 0x01, 0x80 };
                memory[0x1001] = new byte[] { 0, 0, 0, 0x3F };
                var sent = Press(app, Alarm, "btnReadSettingsAlarmConfig");   // about 0.17 s per read
                ServiceToolApp.WaitFor(() => Shown(app, Alarm).SequenceEqual(new[] { "10000000 00000001", "63" }), "the alarm status and enable", 15);
                // With an extension board 32 records, then the probe, status and enable.
                Assert.Equal(Enumerable.Range(0x1101, 32).Concat(new[] { 0xB000, 0x1000, 0x1001 }), sent().Select(x => x.Id));
                Assert.Equal(new[] { "1", "2", "1", "1", "0", "0", "0", "3", "M", "8", "100", "3600", "1.5", "0.25" }, AlarmRow(app, 0));
                Assert.Equal(new[] { "32", "3", "0", "0", "0", "0", "0", "3", "M", "8", "3200", "3600", "32.5", "0.25" }, AlarmRow(app, 31));
                Assert.All(app.Ui(f => Page(f, Alarm).AlarmSettingsView.Columns.Cast<DataGridViewColumn>().Select(c => c.AutoSizeMode).ToArray()),
                    mode => Assert.Equal(DataGridViewAutoSizeColumnMode.Fill, mode));
            }
        }

        [Fact]
        public void WriteAlarmConfigurationSendsSixRecordsThenTheEnableAndReadsThemBack()
        {
            var memory = new ConcurrentDictionary<int, byte[]> { [0x1103] = Record(3) };
            // The modem refuses record 3: the tool reads it back as for every write.
            using (var app = SignedIn(memory, id => (byte)(id == 0x1103 ? 1 : 0)))
            {
                app.Ui(f =>
                {
                    foreach (var r in Page(f, Alarm).AlarmConfigTable.Take(6))
                    {
                        r.LoggerPoort = 1; r.Channel = 2; r.Type = 1; r.Signalering = 1; r.BaroCompensatie = 1;
                        r.LeesType = 3; r.LeesChar = 'M'; r.LeesLengte = 8; r.Start = 300; r.Interval = 3600; r.Limiet = 12.5f; r.Hysterese = 0.5f;
                    }
                    Page(f, Alarm).SettingsTable[1].Value = "63";
                });
                var sent = Press(app, Alarm, "btnWriteSettingsAlarmConfig");
                ServiceToolApp.WaitFor(() => sent().Count(x => x.Type == (uint)FRAMETYPES.INFO) == 7 && Idle(app), "the records read back");
                var frames = sent();
                var ids = Enumerable.Range(0x1101, 6).Concat(new[] { 0x1001 });
                Assert.Equal(ids.Select(id => ((uint)FRAMETYPES.WRITE_SETTINGS, id)).Concat(ids.Select(id => ((uint)FRAMETYPES.INFO, id))), frames.Select(x => (x.Type, x.Id)));
                // Port, channel, flags (type, signalling, compensation), read type/char/length, start, interval, limit, hysteresis.
                var record = "01 02 0D 03 4D 08 00 00 01 2C 00 00 0E 10 41 48 00 00 3F 00 00 00".Split(' ').Select(b => Convert.ToByte(b, 16));
                Assert.All(frames.Take(6), x => Assert.Equal(record, x.Payload.Skip(2)));
                Assert.Equal(new byte[] { 0x10, 0x01, 0, 0, 0, 0x3F }, frames[6].Payload);
                Assert.Equal(new[] { "3", "4", "3", "1", "1", "0", "0", "3", "M", "8", "300", "3600", "3.5", "0.25" }, AlarmRow(app, 2));
                Assert.Equal("12.5", AlarmRow(app, 5)[12]);
            }
        }

        [Fact]
        public void ConfigFileAtTheStartLeavesTheProductionSettingsAlone()
        {
            // The production configurations the user picked in "Current config" (frmProdTest_Server).
            var file = Path.Combine(ServiceToolApp.DataHome, Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(file, "<configs><config ID=\"Factory\" APNaddress=\"factory.example\" BOport=\"4000\" DontCheckSimAtStartup=\"false\"/></configs>");
            using (var app = new ServiceToolApp(s => { s.ConfigFileLocation = file; s.ApnAddress = "internet.example"; s.BackOfficePort = 16874; s.DontCheckSimAtStartup = true; }))
            {
                var settings = StSettings.Default;
                Assert.Equal(("internet.example", 16874, true), (settings.ApnAddress, settings.BackOfficePort, settings.DontCheckSimAtStartup));
                var configs = ServiceToolApp.Field<ComboBox>(app.Form, "cbCurrentConfig");
                Assert.Equal(new[] { "please make your choice", "Factory" }, app.Ui(f => configs.Items.Cast<string>().ToArray()));
                // Choosing a configuration applies it.
                app.Ui(f => configs.SelectedIndex = 1);
                Assert.Equal(("factory.example", 4000, false, "Factory"), (settings.ApnAddress, settings.BackOfficePort, settings.DontCheckSimAtStartup, settings.ConfigName));
            }
        }
    }
}
