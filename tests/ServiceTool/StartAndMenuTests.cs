/*
 * Drives the ServiceTool main window through ServiceToolApp. That class starts the program with
 * settings adjusted by a callback, runs lambdas on its UI thread through Ui, and clicks controls
 * through Click, handing any window that opens to a second callback. The tests cover the tab pages
 * shown at start, the login checked against ServerStandIn, and opening a serial line through the
 * port dialog so that modem frames reach it. They also cover saving, clearing and loading the
 * connection settings, the tab remembered at exit, and the Window menu. Private fields are read
 * with ServiceToolApp.Field, and slow effects such as line traffic or the end of the program are
 * awaited with WaitFor. Being in one xUnit collection keeps these tests from running in parallel,
 * which matters because they share Settings.Default.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using ServiceTool;
using ServiceTool.MIVOTO;
using Xunit;

namespace Tests
{
    /// <summary>ServiceTool's start, its modem line, the status strip and the File and Window menus.</summary>
    [Collection("ServiceTool")]
    public class StartAndMenuTests
    {
        /// <summary>
        /// Reads the private dspDisplays array, which is indexed by DisplayIndexes, so tests can
        /// compare tab pages and settings tables with the display objects themselves.
        /// </summary>
        static Display[] Displays(BaseForm f) => ServiceToolApp.Field<Display[]>(f, "dspDisplays");

        [Theory]
        [InlineData("secret", "Black")]
        [InlineData("wrong", "Red")]
        public void StartShowsTheEightTabsAndChecksTheStoredLogin(string password, string colour)
        {
            // The same stored login is tried with the right and the wrong password. Only the
            // label's colour, black or red, shows the server's answer.
            using (var server = new ServerStandIn("alice:secret"))
            using (var app = new ServiceToolApp(s => { server.Point(s); s.GDTserverLogin = "alice"; s.GDTserverPwd = password; }))
            {
                Assert.False(ServiceTool.Properties.Settings.Default.UpgradeRequired);
                app.Ui(f =>
                {
                    var tabs = ServiceToolApp.Field<TabControl>(f, "tabControlDisplay").TabPages.Cast<TabPage>();
                    var shown = new[] { DisplayIndexes.Dashboard, DisplayIndexes.ModemStatus, DisplayIndexes.LoggerStatus, DisplayIndexes.ConnectionSettings,
                        DisplayIndexes.LogMessages, DisplayIndexes.BaroLogging, DisplayIndexes.AlarmConfig, DisplayIndexes.LoggerTest };
                    // Compares the tab pages, in order, with the entries of dspDisplays at these
                    // eight indexes, so any other display that appears as a tab, or a changed
                    // order, fails.
                    Assert.Equal(shown.Select(i => Displays(f)[(int)i]), tabs);
                    Assert.Equal("user: alice", f.txtUserName.Text);
                    // Colours are compared through ToArgb because a named Color and an equal ARGB
                    // Color are not equal as Color values.
                    Assert.Equal(Color.FromName(colour).ToArgb(), f.txtUserName.ForeColor.ToArgb());
                });
            }
        }

        [Fact]
        public void PortDialogOpensTheChosenLineAndTheModemIsHeardThroughReceiveData()
        {
            using (var line = new SerialLine())
            using (var app = new ServiceToolApp(s => s.DontCheckSimAtStartup = true))   // no SIM check after the sign-in
            {
                var wire = Path.Combine(line.Dir, "wire");
                // Recording makes the far end of the line write every byte it receives to the wire
                // file, which is checked once the modem has signed in.
                line.StartDevice("record", wire);
                Assert.Equal("COM closed", app.Ui(f => f.txtComStatus.Text));
                app.Click("txtComStatus", w =>
                {
                    var dialog = Assert.IsType<frmSerialPort>(w);
                    Assert.Contains(line.Port, ServiceToolApp.Field<ComboBox>(dialog, "cmbCOM").Items.Cast<string>());
                    ServiceToolApp.Field<ComboBox>(dialog, "cmbCOM").Text = line.Port;
                    // Index 7 of the baud list is picked, and the test checks that this index, not
                    // a rate, ends up in ServiceSpeed.
                    ServiceToolApp.Field<ComboBox>(dialog, "cmbBaud").SelectedIndex = 7;
                    ServiceToolApp.Field<Button>(dialog, "btAccept").PerformClick();
                });
                // The port's name is shown first, then its colour turns green.
                ServiceToolApp.WaitFor(() => app.Ui(f => f.txtComStatus.Text == line.Port && f.txtComStatus.ForeColor.ToArgb() == Color.Green.ToArgb()), "the port shown open", 10);
                Assert.Equal(line.Port, ServiceTool.Properties.Settings.Default.ComPort);
                Assert.Equal(7, ServiceTool.Properties.Settings.Default.ServiceSpeed);

                // The modem signs in: the tool acknowledges on the line and starts reading its settings.
                app.SignIn(3);
                var ack = app.AckFrame(0);   // an acknowledgement of sequence 0 (the sign-in's) reads the same both ways
                // The first entry in Sent is the first read the tool issues after the sign-in, and
                // its type must be INFO.
                ServiceToolApp.WaitFor(() => app.Sent.Any(), "the first read");
                var read = app.Sent[0];
                Assert.Equal((uint)FRAMETYPES.INFO, read.Type);
                var expected = ack.Concat(read.Bytes).ToArray();
                // The acknowledgement and the first read must be the first bytes on the line, back
                // to back. Only that many bytes are compared, so later traffic does not upset the
                // check.
                ServiceToolApp.WaitFor(() => File.ReadAllBytes(wire).Take(expected.Length).SequenceEqual(expected), "acknowledgement and read on the line");
                // The private ModemConnectionStatus flag is set once the sign-in has been handled.
                Assert.True(app.Ui(f => ServiceToolApp.Field<bool>(f, "ModemConnectionStatus")));
            }
        }

        [Fact]
        public void LoginFormStoresTheLoginAndTheLabelShowsTheServersAnswer()
        {
            using (var server = new ServerStandIn("alice:secret"))
            using (var app = new ServiceToolApp(server.Point))
            {
                Assert.Equal("user: <not set>", app.Ui(f => f.txtUserName.Text));
                // The wrong password goes first, so the label turns red and then back to black
                // within one run. Each pass must both store the login in Settings and refresh the
                // label from the server's answer.
                foreach (var (password, colour) in new[] { ("wrong", Color.Red), ("secret", Color.Black) })
                {
                    app.Click("txtUserName", w =>
                    {
                        ServiceToolApp.Field<TextBox>(w, "txtUsername").Text = "alice";
                        ServiceToolApp.Field<TextBox>(w, "txtPassword").Text = password;
                        ServiceToolApp.Field<Button>(w, "btOK").PerformClick();
                    });
                    Assert.Equal(("alice", password), (ServiceTool.Properties.Settings.Default.GDTserverLogin, ServiceTool.Properties.Settings.Default.GDTserverPwd));
                    Assert.Equal(("user: alice", colour.ToArgb()), app.Ui(f => (f.txtUserName.Text, f.txtUserName.ForeColor.ToArgb())));
                }
            }
        }

        [Fact]
        public void SettingsFileSavesClearsAndLoadsTheConnectionSettings()
        {
            // A fresh file name under DataHome, so each run saves to and loads from a file no
            // other run has touched.
            var file = Path.Combine(ServiceToolApp.DataHome, Guid.NewGuid().ToString("N") + ".xml");
            using (var app = new ServiceToolApp())
            {
                Func<string[]> values = () => app.Ui(f => Displays(f)[(int)DisplayIndexes.ConnectionSettings].SettingsTable.Select(r => r.Value).ToArray());
                app.Ui(f =>
                {
                    var rows = Displays(f)[(int)DisplayIndexes.ConnectionSettings].SettingsTable;
                    rows.Single(r => r.ID == Parameters.APNaddress).Value = "internet.example";
                    rows.Single(r => r.ID == Parameters.Pincode).Value = "1234";
                });
                // The snapshot is taken after the two edits, so loading must restore exactly these
                // values, untouched rows included.
                var before = values();

                app.Click("btnFileSettingsSave", w => ServiceToolApp.ChooseFile(w, file));
                var saved = XDocument.Load(file).Root.Elements("Settings").ToDictionary(e => (string)e.Element("Setting"), e => (string)e.Element("Value"));
                Assert.Equal("internet.example", saved["APNaddress"]);
                Assert.Equal("1234", saved["Pincode"]);
                Assert.DoesNotContain("SignalStrength", saved.Keys);   // read-only rows are not saved

                app.Click("btnFileSettingsClear");
                // Clear empties every row, not just the ones that were edited.
                Assert.All(values(), v => Assert.Equal("", v));

                app.Click("btnFileSettingsLoad", w => ServiceToolApp.ChooseFile(w, file));
                // Loading must bring back every value, which also shows the saved file holds all
                // the rows that Clear emptied, read-only ones aside.
                Assert.Equal(before, values());
            }
        }

        [Fact]
        public void ExitSavesTheShownTabForTheNextStart()
        {
            using (var app = new ServiceToolApp())
            {
                // The tab is selected directly on the tab control, and exit must copy it into
                // DisplayIndex. That setting is read only after the app is disposed.
                app.Ui(f => ServiceToolApp.Field<TabControl>(f, "tabControlDisplay").SelectedIndex = 3);
                app.Click("btnFileExit");
                ServiceToolApp.WaitFor(() => !app.Running, "the program to end");
            }
            Assert.Equal(3, ServiceTool.Properties.Settings.Default.DisplayIndex);
        }

        [Fact]
        public void WindowMenuShowsTheLogsTheManualAndTheAboutBox()
        {
            using (var app = new ServiceToolApp())
            {
                // The communication log is written fresh, while the error log gets a line appended
                // to whatever the start already wrote. Either way, the viewer must show the whole
                // file.
                Directory.CreateDirectory(Path.Combine(ServiceToolApp.Files, "CommunicationLog"));
                File.WriteAllText(Path.Combine(ServiceToolApp.Files, "CommunicationLog", "CommunicationLog.log"), "R: Ack, SeqNr: 07\n");
                var errorLog = Path.Combine(ServiceToolApp.Files, "ToolLogFiles", "ErrorLog.log");
                File.AppendAllText(errorLog, "Exception: port gone\n");
                foreach (var (item, log) in new[] { ("communicationLogToolStripMenuItem", "CommunicationLog/CommunicationLog.log"), ("errorLogToolStripMenuItem", "ToolLogFiles/ErrorLog.log") })
                {
                    string shown = null;
                    // The viewer is closed inside the callback so the next menu item opens a new
                    // one.
                    app.Click(item, w => { shown = ServiceToolApp.Field<TextBox>(Assert.IsType<frmLogFile>(w), "textBox1").Text; w.Close(); });
                    Assert.Equal(File.ReadAllText(Path.Combine(ServiceToolApp.Files, log)), shown);
                }

                var manual = Path.Combine(ServiceToolApp.Files, "Usermanual_BRIDAVAN_ServiceTool.pdf");
                // ConsoleOf collects console output during the click, which is where the handler's
                // logged exception appears if opening the manual fails.
                var output = ServiceToolApp.ConsoleOf(() => app.Click("helpToolStripMenuItem"));
                // The manual is written out from the embedded resource before it is opened, so the
                // file must hold exactly the resource's bytes.
                Assert.Equal(ServiceTool.Properties.Resources.Usermanual_BRIDAVAN_Service_Tool, File.ReadAllBytes(manual));
                // Process.Start(manual): Mono hands a document to xdg-open on PATH (the stand-in records it). The Debian
                // Mono 6.8 here looks xdg-open up but starts nothing, and reports the existing, not executable file as
                // "Access denied" (a missing one would be "Cannot find the specified file"); the handler logs it.
                ServiceToolApp.WaitFor(() => ServiceToolApp.Opened.Contains(manual)
                    || output.Contains("Exception: Access denied"), "the manual opened");

                string about = null;
                app.Click("aboutToolStripMenuItem", w => { about = w.Text + " / " + ServiceToolApp.Controls(w).OfType<Label>().Single().Text; w.Close(); });
                // The about box has one label, which holds the name and the version on two lines
                // joined by Environment.NewLine.
                Assert.Equal("About BRIDAVAN Service Tool / BRIDAVAN Service Tool" + Environment.NewLine + "Version 1.0.0.0", about);
            }
        }
    }
}
