using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ServiceTool;
using ServiceTool.MIVOTO;
using Xunit;
using StSettings = ServiceTool.Properties.Settings;

namespace Tests
{
    /// <summary>
    /// ServiceTool's jobs that reach the token and modem API servers, on the server stand-in: the login
    /// form's Test, the modem interchange, the default encryption key and the connection test. The start-up login check and the login form's OK are in StartAndMenuTests.
    /// </summary>
    [Collection("ServiceTool")]
    public class ServerJobTests
    {
        const string Serial = "12345678", Defect = "87654321";
        static readonly string NL = Environment.NewLine;

        static Button Button(BaseForm f, string name) => ServiceToolApp.Field<Button>(f, name);
        static Display[] Displays(BaseForm f) => ServiceToolApp.Field<Display[]>(f, "dspDisplays");
        static void ShowTab(BaseForm f, DisplayIndexes tab) => ServiceToolApp.Field<TabControl>(f, "tabControlDisplay").SelectedTab = Displays(f)[(int)tab];
        static byte[] Ascii(string s) => Encoding.ASCII.GetBytes(s);
        static bool Has(Dictionary<int, byte[]> modem, int id) { lock (modem) return modem.ContainsKey(id); }

        /// <summary>A Prime modem's parameters: its serial, no extension board; other reads give zeros.</summary>
        static Dictionary<int, byte[]> NewModem() => new Dictionary<int, byte[]> { [0x00] = Ascii(Serial.PadRight(16)), [0x0C] = new byte[1], [0xB000] = new byte[1] };

        /// <summary>
        /// The modem: a read is answered with the parameter's value, a write is kept and confirmed. Its
        /// cellular module sits behind the AT tunnel (0xC000 power, 0xC001 command, 0xC002 reply): switched
        /// on it reports its SIM ready, and it answers each command as a module registered at home.
        /// </summary>
        static Func<ToolFrame, IEnumerable<byte[]>> Modem(ServiceToolApp app, Dictionary<int, byte[]> values)
        {
            var module = "";
            var answers = new Dictionary<string, string> { ["AT+GSN"] = "358240051111110", ["AT+CREG?"] = "+CREG: 0,1", ["AT+CSQ"] = "+CSQ: 17,99" };
            return f =>
            {
                var id = new byte[] { 0, (byte)(f.Id >> 8), (byte)f.Id };
                if (f.Type == (uint)FRAMETYPES.WRITE_SETTINGS)
                {
                    var value = f.Payload.Skip(2).ToArray();
                    lock (values) values[f.Id] = value;
                    if (f.Id == 0xC000)
                        module = value[0] == 1 ? "\r\n+CPIN: READY\r\n" : "";
                    if (f.Id == 0xC001)
                        module = "\r\n" + (answers.TryGetValue(Encoding.ASCII.GetString(value).Trim(), out var text) ? text + "\r\n\r\n" : "") + "OK\r\n";
                    return new[] { app.ModemFrame(f.Type, 0, id) };
                }
                if (f.Type != (uint)FRAMETYPES.INFO)
                    return null;
                byte[] v;
                if (f.Id == 0xC002) { v = Ascii(module); module = ""; }
                else lock (values) if (!values.TryGetValue(f.Id, out v)) v = new byte[8];
                return new[] { app.ModemFrame(f.Type, 0, id.Concat(v).ToArray()) };
            };
        }

        /// <summary>
        /// Starts the tool on a modem line, pointed at the server with the stored login alice; the modem
        /// signs in. Returns once the tool has read it (the last is the debug-mode write), has read the
        /// IMEI (it ends by switching the module off) and its buttons are enabled.
        /// </summary>
        static ServiceToolApp Start(ServerStandIn server, string password, Dictionary<int, byte[]> modem)
        {
            var app = new ServiceToolApp(s => { server.Point(s); s.GDTserverLogin = "alice"; s.GDTserverPwd = password; s.DontCheckSimAtStartup = true; }, new SerialLine());
            try
            {
                app.Answer = Modem(app, modem);
                app.SignIn(3);
                app.WaitForSignIn(20);
                return app;
            }
            catch
            {
                app.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Answers a window as a user who agrees: types into an InputBox, presses Yes or OK, and notes the
        /// text shown. The connection test's window is left to close itself. A window of another thread
        /// is answered on that thread.
        /// </summary>
        static Action<Form> Agree(List<string> shown, string typed = null) => w =>
        {
            if (w is frmTestConnection)
                return;
            var controls = ServiceToolApp.Controls(w).ToArray();
            lock (shown) shown.Add(ServiceToolApp.MessageText(w) ?? string.Join("|", controls.OfType<Label>().Select(l => l.Text)));
            MethodInvoker press = () =>
            {
                var input = controls.OfType<TextBox>().FirstOrDefault();
                if (input != null)
                    input.Text = typed;
                controls.OfType<Button>().First(b => b.Text == "Yes" || b.Text == "OK").PerformClick();
            };
            if (w.InvokeRequired)
                w.BeginInvoke(press);
            else
                press();
        };

        /// <summary>Waits for a message box that a worker thread of the tool opens, and answers it as <see cref="Agree"/>.</summary>
        static void AgreeLater(List<string> shown, string text)
        {
            ServiceToolApp.WaitFor(() =>
            {
                lock (shown) if (shown.Any(s => s.StartsWith(text))) return true;
                try { Application.OpenForms.Cast<Form>().Where(w => w.Visible && (ServiceToolApp.MessageText(w) ?? "").StartsWith(text)).ToList().ForEach(Agree(shown)); }
                catch (InvalidOperationException) { }   // the list changed meanwhile
                return false;
            }, text, 10);
        }

        static bool Known(ServerStandIn server, string serial)
        {
            try { server.Call("GET", "/" + serial + "/check"); return true; }
            catch (WebException) { return false; }
        }

        [Theory]
        [InlineData("secret", "Credentials OK")]
        [InlineData("wrong", "Credentials FAIL")]
        public void LoginFormTestAsksTheTokenServerWithTheTypedLoginAndStoresNothing(string password, string result)
        {
            using (var server = new ServerStandIn("alice:secret"))
            using (var app = new ServiceToolApp(server.Point))
            {
                string shown = null;
                app.Click("txtUserName", w =>
                {
                    if (w is frmBRIDAVAN_login)
                    {
                        ServiceToolApp.Field<TextBox>(w, "txtUsername").Text = "alice";
                        ServiceToolApp.Field<TextBox>(w, "txtPassword").Text = password;
                        // Test shows its answer in a message box of its own: pressed once this answer has returned.
                        w.BeginInvoke((MethodInvoker)(() => { ServiceToolApp.Field<Button>(w, "btTest").PerformClick(); w.Close(); }));
                    }
                    else
                    {
                        shown = ServiceToolApp.MessageText(w);
                        w.Close();
                    }
                });
                Assert.Equal(result, shown);
                Assert.Equal(("", ""), (StSettings.Default.GDTserverLogin, StSettings.Default.GDTserverPwd));
            }
        }

        [Theory]
        [InlineData("secret", Defect, "Reclassify successfull")]
        [InlineData("wrong", Defect, "Authentification failed")]
        [InlineData("secret", "11111111", "Failed to  post Backoffice. Modem is not reclassified!")]
        public void ModemInterchangeReclassifiesAtTheServerThenGivesThisModemTheDefectOnesTag(string password, string defect, string result)
        {
            var modem = NewModem();
            var shown = new List<string>();
            using (var server = new ServerStandIn("alice:secret", Defect))
            using (var app = Start(server, password, modem))
            {
                app.Press(f => { ShowTab(f, DisplayIndexes.Dashboard); return Button(f, "btModemInterchange"); }, Agree(shown, defect));
                Assert.StartsWith(result, shown.Last());
                var done = result.StartsWith("Reclassify");
                // Without a token nothing is asked; else the defect serial, then the server base to confirm.
                Assert.Equal(password == "wrong" ? 1 : 3, shown.Count);
                if (password != "wrong")
                    Assert.Equal("Server address OK?" + NL + server.ApiBase, shown[1]);
                // Only the reclassify makes the server know this modem, in the defect one's place.
                Assert.Equal(done, Known(server, Serial));
                if (done)
                {
                    ServiceToolApp.WaitFor(() => Has(modem, 0x60), "the key written");
                    Assert.Equal(Ascii(defect.PadRight(16)), modem[(int)StSettings.NavAddr.BRIDAVAN]);
                    Assert.Equal(new byte[4], modem[(int)StSettings.NavAddr.Config]);
                    Assert.Equal(Ascii("<encryption_key>"), modem[0x60]);   // the placeholder, sent as it stands
                }
                var written = app.Sent.Where(t => t.Type == (uint)FRAMETYPES.WRITE_SETTINGS).Select(t => t.Id).Where(id => id == 0x48 || id == 0x0B || id == 0x60).Distinct();
                Assert.Equal(done ? new[] { 0x48, 0x0B, 0x60 } : new int[0], written);
            }
        }

        [Theory]
        [InlineData("secret", true, "Both the modem and BackOffice key are resetted succesfully")]
        [InlineData("wrong", true, "Invalid login given.")]
        [InlineData("secret", false, "Unable to send reset to the BackOffice.")]
        public void DefaultKeyIsWrittenToTheModemThenTheServerIsToldToAcceptIt(string password, bool known, string result)
        {
            var modem = NewModem();
            var shown = new List<string>();
            using (var server = known ? new ServerStandIn("alice:secret", Serial) : new ServerStandIn("alice:secret"))
            using (var app = Start(server, password, modem))
            {
                app.Press(f => { ShowTab(f, DisplayIndexes.ModemStatus); return Button(f, "btnDefaultEncryptionKey"); }, Agree(shown));
                Assert.StartsWith(result, shown.Last());
                // The modem's key is written first, whatever the server says.
                ServiceToolApp.WaitFor(() => Has(modem, 0x60), "the key written");
                Assert.Equal(Ascii("<encryption_key>"), modem[0x60]);
                if (known)
                    Assert.Equal(password == "secret", server.Call("PUT", "/" + Serial + "/settings", "{}").Contains("\"acceptsdefaultkey\": \"1\""));
            }
        }

        /// <summary>
        /// The bench power supply on a stand-in line, answering IOUT1? with its current. The tool opens the
        /// supply only by a port name COM&lt;n&gt;, which Mono opens relative to the working directory: a
        /// link there names the line.
        /// </summary>
        static string PowerSupply(SerialLine line, string current)
        {
            var map = Path.Combine(line.Dir, "supply.map");
            File.WriteAllText(map, "IOUT1?\t" + current + "\\n\n");
            line.StartDevice("answer", map);
            var port = "COM" + line.Port.Substring("/dev/ttyUSB".Length);
            File.Delete(port);
            Process.Start("ln", "-s " + line.Port + " " + port).WaitForExit();
            return port;
        }

        [Theory]
        [InlineData("secret", true, "Test successfully completed")]
        [InlineData("wrong", true, "Unable to retrieve access token")]
        [InlineData("secret", false, "PUT failed")]
        public void ConnectionTestChecksTheSupplyTheNetworkTheWrittenSettingsAndTheServer(string password, bool known, string result)
        {
            var modem = NewModem();
            var shown = new List<string>();
            var settings = new Dictionary<Parameters, string>
            {
                [Parameters.APNaddress] = "internet.example", [Parameters.APNuser] = "m2m", [Parameters.APNpassword] = "apnpass",
                [Parameters.Pincode] = "1234", [Parameters.BackofficeAddress] = "devices.example", [Parameters.TcpPortNumber] = "5000",
            };
            var logs = Path.Combine(ServiceToolApp.Files, "TestLogs");
            Directory.CreateDirectory(logs);
            var before = Directory.GetFiles(logs);
            using (var server = known ? new ServerStandIn("alice:secret", Serial) : new ServerStandIn("alice:secret"))
            using (var supply = new SerialLine())
            using (var app = Start(server, password, modem))
            {
                var port = PowerSupply(supply, "0.052");
                var stop = new CancellationTokenSource();
                // After its standby sign-out the modem calls in at the back office, again and again.
                var callingIn = Task.Run(() =>
                {
                    while (!stop.IsCancellationRequested)
                    {
                        if (app.Sent.Any(t => t.Type == 2))
                            try { server.Call("POST", "/" + Serial + "/connect"); } catch (WebException) { }
                        Thread.Sleep(300);
                    }
                });
                try
                {
                    StSettings.Default.PowersupplyComPort = port;   // the start stored "none" (see README)
                    app.Ui(f =>
                    {
                        ShowTab(f, DisplayIndexes.ConnectionSettings);
                        foreach (var row in Displays(f)[(int)DisplayIndexes.ConnectionSettings].SettingsTable.Where(r => settings.ContainsKey(r.ID)))
                            row.Value = settings[row.ID];
                    });
                    app.Press(f => Button(f, "btTestSettingsConnection"), Agree(shown));
                    var done = result.StartsWith("Test successfully");
                    if (!done)
                        AgreeLater(shown, "Test is stopped!");
                    Assert.Equal(new[] { "Server settings OK?" + NL + "BRIDAVAN server address = " + server.ApiBase }
                        .Concat(done ? new[] { result } : new[] { "Test failed", "Test is stopped!" + NL + result }), shown);

                    // The settings went to the modem and were read back, the serial last.
                    foreach (var s in settings.Where(s => s.Key != Parameters.TcpPortNumber))
                        Assert.Equal(s.Value, Encoding.ASCII.GetString(modem[(int)s.Key]));
                    Assert.Equal(new byte[] { 0x13, 0x88 }, modem[(int)Parameters.TcpPortNumber]);
                    Assert.Equal(Ascii(Serial.PadRight(16)), modem[0x00]);
                    // (A failure also leaves an ABORTED log: the form aborts the test while its end is reported.)
                    var text = File.ReadAllText(Directory.GetFiles(logs, "* " + (done ? "PASSED " : "FAILED ") + Serial + ".txt").Except(before).Single());
                    foreach (var line in new[] { "Active current = 0.052", "Network registered to home network", "Signal strength: -79 dBm", "Write Settings Done",
                        done ? "Inactive current = 0.052" : result })
                        Assert.Contains(line, text);
                }
                finally
                {
                    stop.Cancel();
                    callingIn.Wait();
                    File.Delete(port);
                }
            }
        }
    }
}
