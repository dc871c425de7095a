using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ServiceTool;
using ServiceTool.MIVOTO;
using Xunit;
using StSettings = ServiceTool.Properties.Settings;

namespace Tests
{
    /// <summary>Tests that start ServiceTool: one program (and one set of settings) per process, so one at a time.</summary>
    [CollectionDefinition("ServiceTool", DisableParallelization = true)]
    public class ServiceToolCollection { }

    /// <summary>
    /// ServiceTool (002) as Program.Main starts it: Main runs on its own STA thread (the display is
    /// xvfb-run's), so BaseForm lives in its message loop. Before the start every setting is back at
    /// its default and <c>settings</c> may change them. The program's files (user settings, logs, the
    /// manual) go to a temporary folder: Mono takes LocalApplicationData from XDG_DATA_HOME (it reads
    /// HOME once per process). A stand-in xdg-open first on PATH records what the program opens
    /// through Process.Start (<see cref="Opened"/>). With a <see cref="SerialLine"/> the tool starts
    /// on it (setting ComPort) and the line's device end is recorded to <see cref="Wire"/>.
    /// Modem frames are handed in at the transport layer's ReceiveData (<see cref="Feed"/>), as
    /// USB_driver would hand them; the tool's data frames are caught from DataSent (<see cref="Sent"/>).
    /// </summary>
    internal sealed class ServiceToolApp : IDisposable
    {
        public static readonly string DataHome;
        static readonly string s_bin;

        /// <summary>The program's folder under LocalApplicationData (logs, the manual).</summary>
        public static string Files => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Quametec_Soil_and_Water");

        static ServiceToolApp()
        {
            // The process's registry is 005's temporary one, set before its first use (the GPS map reads it).
            Directory.CreateDirectory(SpdApp.RegistryDir);
            // 005's tests may have set it already, to a temporary folder of theirs: keep that one.
            DataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            if (string.IsNullOrEmpty(DataHome) || !DataHome.StartsWith(Path.GetTempPath()))
            {
                DataHome = Path.Combine(Path.GetTempPath(), "servicetool-tests-" + Guid.NewGuid().ToString("N"));
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataHome);
            }
            s_bin = Path.Combine(DataHome, "bin");
            Directory.CreateDirectory(s_bin);
            File.WriteAllText(Path.Combine(s_bin, "xdg-open"), "#!/bin/sh\nprintf '%s\\n' \"$@\" >> \"$(dirname \"$0\")/opened\"\n");
            Process.Start("chmod", "+x " + Path.Combine(s_bin, "xdg-open")).WaitForExit();
            Environment.SetEnvironmentVariable("PATH", s_bin + ":" + Environment.GetEnvironmentVariable("PATH"));
            // xunit runs a shadow copy of ServiceTool.exe; Mono looks for the wininet stand-in beside that copy.
            var exe = Path.GetDirectoryName(typeof(BaseForm).Assembly.Location);
            if (Path.GetFullPath(exe) != Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory).TrimEnd('/'))
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "libwininet.so"), Path.Combine(exe, "libwininet.so"), true);
        }

        /// <summary>What the program opened through the shell (xdg-open's arguments), in order.</summary>
        public static string[] Opened
        {
            get { var f = Path.Combine(s_bin, "opened"); return File.Exists(f) ? File.ReadAllLines(f) : new string[0]; }
        }

        readonly Thread m_ui;
        readonly List<byte[]> m_sent = new List<byte[]>();
        readonly EMP_AL m_modem = new EMP_AL();
        Task m_feeder = Task.CompletedTask;
        Exception m_error;

        public BaseForm Form { get; private set; }
        /// <summary>False once Program.Main has returned.</summary>
        public bool Running => m_ui.IsAlive;
        public SerialLine Line { get; }
        /// <summary>File with every byte the tool wrote to <see cref="Line"/>.</summary>
        public string Wire => Path.Combine(Line.Dir, "wire");
        internal MIVOTO_TL Transport => Field<EMP_AL>(Form, "EMP_ApplicationLayer").EMP_SecureLayer.EMP_TransportLayer;

        /// <summary>
        /// When set, the modem answers: every data frame of the tool is acknowledged, then the
        /// frames returned (e.g. built by <see cref="ModemFrame"/>; null for none) are handed in.
        /// </summary>
        public Func<ToolFrame, IEnumerable<byte[]>> Answer { get; set; }

        public ServiceToolApp(Action<StSettings> settings = null, SerialLine line = null)
        {
            var s = StSettings.Default;
            foreach (System.Configuration.SettingsProperty p in s.Properties)
                s[p.Name] = TypeDescriptor.GetConverter(p.PropertyType).ConvertFromInvariantString((string)p.DefaultValue);
            Line = line;
            if (line != null)
            {
                s.ComPort = line.Port;
                line.StartDevice("record", Wire);
            }
            settings?.Invoke(s);
            s.Save();

            var started = new ManualResetEventSlim();
            m_ui = new Thread(() =>
            {
                // Mono posts every WinForms SynchronizationContext.Post (BackgroundWorker's completion among them)
                // to one control, made on the first UI thread of the process. Each run here has its own UI thread,
                // so it gets its own control.
                var invoke = new Control();
                invoke.CreateControl();
                typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, invoke);
                var timer = new System.Windows.Forms.Timer { Interval = 50 };
                timer.Tick += (o, e) =>
                {
                    Form = Application.OpenForms.OfType<BaseForm>().FirstOrDefault(f => f.Visible);
                    if (Form == null) return;
                    timer.Dispose();
                    Transport.DataSent += (d, n) => { var frame = d.Take((int)n).ToArray(); lock (m_sent) m_sent.Add(frame); Answering(frame); };
                    started.Set();
                };
                timer.Start();
                // Run as the program, so Assembly.GetEntryAssembly() (read by BaseForm) is ServiceTool here too.
                try { AppDomain.CurrentDomain.ExecuteAssemblyByName(typeof(BaseForm).Assembly.GetName()); }
                catch (Exception e) { m_error = e; }
                started.Set();
            });
            m_ui.SetApartmentState(ApartmentState.STA);
            m_ui.Start();
            if (!started.Wait(TimeSpan.FromSeconds(60)) || Form == null)
                throw new InvalidOperationException("BaseForm did not open (see ToolLogFiles/CommonLog.log): " + m_error);
            try
            {
                // Mono makes a control's window on the thread that first shows it and sends its Invoke calls
                // there; the tool shows panels from its sign-in task, so every window is made here first.
                Ui(f => { foreach (var c in Controls(f)) c.Handle.ToString(); });
                if (line != null)
                    WaitFor(() => Ui(f => f.txtComStatus.Text == line.Port && f.txtComStatus.ForeColor.ToArgb() == System.Drawing.Color.Green.ToArgb()), "the port shown open", 10);
                else
                    WaitFor(() => !Ui(f => Field<BackgroundWorker>(f, "bgWorker").IsBusy), "the connection worker idle");
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Runs action on the UI thread and waits for it. Each window that opens meanwhile (a modal
        /// dialog, a message box) is handed to answer, which must close it; with no answer such a
        /// window is closed and the call fails.
        /// </summary>
        public void Ui(Action<BaseForm> action, Action<Form> answer = null) => Ui(f => { action(f); return 0; }, answer);

        public T Ui<T>(Func<BaseForm, T> action, Action<Form> answer = null)
        {
            Exception error = null;
            T result = default(T);
            Form.Invoke((MethodInvoker)(() =>
            {
                var seen = new HashSet<Form>(Application.OpenForms.Cast<Form>());
                var timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += (o, e) =>
                {
                    foreach (var w in Application.OpenForms.Cast<Form>().Where(w => w.Visible && seen.Add(w)).ToArray())
                    {
                        try
                        {
                            if (answer == null) throw new InvalidOperationException("unexpected window " + w.GetType().Name + " " + w.Text + " " + MessageText(w));
                            answer(w);
                        }
                        catch (Exception ex) { error = error ?? ex; w.Close(); }
                    }
                };
                timer.Start();
                try { result = action(Form); }
                catch (Exception ex) { error = error ?? ex; }
                finally { timer.Dispose(); }
            }));
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
            return result;
        }

        /// <summary>
        /// Presses a button once it is enabled, as a user would, answering windows as <see cref="Ui"/> does. At
        /// sign-in the tool enables and disables its buttons from two threads at once; its IMEI job enables them all
        /// again at its end. button may show the button's tab first.
        /// </summary>
        public void Press(Func<BaseForm, Button> button, Action<Form> answer = null)
        {
            WaitFor(() => Ui(f => button(f).Enabled), "the button enabled", 20);
            Ui(f => button(f).PerformClick(), answer);
        }

        /// <summary>Clicks a menu item or status label of BaseForm by its field name.</summary>
        public void Click(string item, Action<Form> answer = null) => Ui(f => Field<ToolStripItem>(f, item).PerformClick(), answer);

        public static T Field<T>(object owner, string name)
        {
            for (var t = owner.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null) return (T)f.GetValue(owner);
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        public static IEnumerable<Control> Controls(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Controls(c)));

        /// <summary>The text of a message box (Mono's MessageBoxForm); null for other windows.</summary>
        public static string MessageText(Form box) =>
            box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(box) as string;

        /// <summary>Answers Mono's open/save file dialog with a file.</summary>
        public static void ChooseFile(Form dialog, string path)
        {
            Controls(dialog).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
            Controls(dialog).OfType<Button>().First(b => b.Text == "Save" || b.Text == "Open").PerformClick();
        }

        /// <summary>Waits up to seconds for a condition and fails the test if it never holds.</summary>
        public static void WaitFor(Func<bool> condition, string what, int seconds = 5)
        {
            var deadline = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > deadline)
                    throw new TimeoutException("Timed out waiting for " + what);
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// What is written to the console while action runs; the tool's logs echo each entry there. Waits read this,
        /// not a log file: under Mono an append fails ("Sharing violation") while the file is open for reading.
        /// </summary>
        public static string ConsoleOf(Action action)
        {
            var console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(TextWriter.Synchronized(output));
            try { action(); }
            finally { Console.SetOut(console); }
            return output.ToString();
        }

        /// <summary>The tool's data frames so far (resends included), parsed.</summary>
        public ToolFrame[] Sent { get { lock (m_sent) return m_sent.Select(f => new ToolFrame(f)).ToArray(); } }

        /// <summary>
        /// Hands bytes from the modem to the tool as USB_driver does: a 4096-byte buffer and the count, one
        /// delivery at a time (a test's own call waits for the answers that are being handed in).
        /// </summary>
        public void Feed(byte[] bytes)
        {
            var buffer = new byte[4096];
            Buffer.BlockCopy(bytes, 0, buffer, 0, bytes.Length);
            lock (m_modem)
                Transport.ReceiveData(buffer, bytes.Length);
        }

        /// <summary>
        /// A frame of the modem, framed by the project's own MIVOTO layers with the modem's next sequence number.
        /// No ack reaches this transport, so its retry timers resend earlier frames through DataSent on a
        /// timer thread; only the frame raised on this thread is taken.
        /// </summary>
        public byte[] ModemFrame(uint frameType, uint port, params byte[] payload)
        {
            lock (m_modem)
            {
                byte[] frame = null;
                var tl = m_modem.EMP_SecureLayer.EMP_TransportLayer;
                var caller = Thread.CurrentThread;
                MIVOTO_TL.DataReadyEventHandler take = (d, n) => { if (Thread.CurrentThread == caller) frame = frame ?? d.Take((int)n).ToArray(); };
                tl.DataSent += take;
                m_modem.SendData(payload, payload.Length, frameType, port);
                tl.DataSent -= take;
                return frame;
            }
        }

        /// <summary>The modem's acknowledgement of the tool's frame seq.</summary>
        public byte[] AckFrame(byte seq)
        {
            lock (m_modem)
            {
                byte[] frame = null;
                var tl = m_modem.EMP_SecureLayer.EMP_TransportLayer;
                MIVOTO_TL.DataReadyEventHandler take = (d, n) => frame = d.Take((int)n).ToArray();
                tl.AckSent += take;
                tl.SendData(new byte[0], 0, true, seq);
                tl.AckSent -= take;
                return frame;
            }
        }

        /// <summary>The modem signs in (type 1 GDTM, 2 GDTS, 3 Prime).</summary>
        public void SignIn(byte modemType) => Feed(ModemFrame((uint)FRAMETYPES.SIGNIN, 0, 0, 0, 0, 0, 0, modemType));

        /// <summary>
        /// Waits for the end of a sign-in without the SIM check: its reads end with the debug-mode write (0xEFF4),
        /// its IMEI job with the module switched off (0xC000 = 0); then the queue empties and the job enables every
        /// button, btnReadConfig3 last (the sign-in enables and disables them from two threads at once).
        /// </summary>
        public void WaitForSignIn(int seconds)
        {
            const uint write = (uint)FRAMETYPES.WRITE_SETTINGS;
            WaitFor(() => Sent.Any(f => f.Type == write && f.Id == 0xEFF4), "the sign-in's reads", seconds);
            WaitFor(() => Sent.Any(f => f.Type == write && f.Id == 0xC000 && f.Payload[2] == 0), "the IMEI job", seconds);
            WaitFor(() => Ui(f => f.TxMessageQueue.Count == 0 && Field<Button>(f, "btnReadConfig3").Enabled), "the buttons enabled", seconds);
        }

        void Answering(byte[] frame)
        {
            var answer = Answer;
            if (answer == null) return;
            // Off the tool's transmit thread, in order, as bytes from the line would come.
            lock (m_sent)
                m_feeder = m_feeder.ContinueWith(_ =>
                {
                    var f = new ToolFrame(frame);
                    Feed(AckFrame(f.Seq));
                    foreach (var reply in answer(f) ?? new byte[0][])
                        Feed(reply);
                });
        }

        public void Dispose()
        {
            Answer = null;
            try
            {
                if (m_ui.IsAlive)
                {
                    Ui(f =>
                    {
                        typeof(BaseForm).GetMethod("StopConnectionThread", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(f, null);
                        Field<BackgroundWorker>(f, "bgWorkerTransmit").CancelAsync();
                        StSettings.Default.PropertyChanged -= (PropertyChangedEventHandler)Delegate.CreateDelegate(typeof(PropertyChangedEventHandler), f, "Default_PropertyChanged");
                    });
                    WaitFor(() => !Transport.USB_Device.ConnectionState, "the port closed");
                    // A sign-in's requestAllSettings task may still wait for the extension board; let it end now,
                    // under this run's settings (the next start resets them), and stop the SIM check it may start.
                    typeof(BaseForm).GetField("ExtensionBoardCheckDone", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Form, true);
                    Thread.Sleep(300);
                    Ui(f => Field<ServiceTool.ATControl.AT_Control>(f, "at")?.abort_test());
                }
            }
            finally
            {
                if (m_ui.IsAlive)
                    Form.BeginInvoke((MethodInvoker)Form.Close);
                m_ui.Join(TimeSpan.FromSeconds(30));
                Line?.Dispose();
            }
        }
    }

    /// <summary>A data frame of the tool: transport sequence number, application frame type, port and payload.</summary>
    public sealed class ToolFrame
    {
        public readonly byte[] Bytes;
        public byte Seq => Bytes[3];
        // Transport header (4 bytes), then the secure layer's 19-byte header (the tool sends no optional data).
        const int Pdu = 4 + 19;
        public uint Type => Bytes[Pdu + 2];
        public uint Port => Bytes[Pdu + 3];
        public byte[] Payload => Bytes.Skip(Pdu + 4).Take(Bytes[Pdu + 1] | (Bytes[Pdu] & 0x0F) << 8).ToArray();
        /// <summary>Parameter ID of a read (3) or write (4).</summary>
        public int Id => Payload[0] << 8 | Payload[1];

        public ToolFrame(byte[] bytes) { Bytes = bytes; }

        public override string ToString() => BitConverter.ToString(Bytes);
    }

    /// <summary>
    /// The token and modem API server stand-in (stubs/server/server.py) on a free port of this
    /// machine, started with the given users (NAME:PASSWORD) and known modems (--modem SERIAL).
    /// </summary>
    internal sealed class ServerStandIn : IDisposable
    {
        readonly Process m_server;
        readonly string m_user;
        public string Url { get; }
        public string TokenAddress => Url + "/auth/realms/servicerealm/protocol/openid-connect/token";
        public string ApiBase => Url + "/api/v3/modems";

        public ServerStandIn(params string[] args)
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "stubs", "server", "server.py")))
                dir = dir.Parent;
            var info = new ProcessStartInfo("python3", $"\"{Path.Combine(dir.FullName, "stubs", "server", "server.py")}\" --port 0 " +
                string.Join(" ", args.Select(a => a.Contains(":") ? "--user " + a : "--modem " + a)))
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            m_server = Process.Start(info);
            m_server.ErrorDataReceived += (o, e) => { };
            m_server.BeginErrorReadLine();
            Url = m_server.StandardOutput.ReadLine().Split(' ').Last();
            m_user = args.FirstOrDefault(a => a.Contains(":"));
        }

        /// <summary>Points the settings at this stand-in: token address and both modem API bases.</summary>
        public void Point(StSettings s)
        {
            s.TokenServerAddress = TokenAddress;
            s.SimConfig_GDTserverAddress = ApiBase;
            s.GDTserver = ApiBase;
        }

        /// <summary>
        /// Calls the stand-in as a client, with a token of the first user, e.g.
        /// Call("POST", "/12345678/connect") under <see cref="ApiBase"/>. Error statuses throw WebException.
        /// </summary>
        public string Call(string method, string path, string json = "")
        {
            using (var web = new WebClient())
            {
                var form = new System.Collections.Specialized.NameValueCollection
                {
                    { "username", m_user.Split(':')[0] }, { "password", m_user.Split(':')[1] },
                    { "grant_type", "password" }, { "client_id", "YOUR_CLIENT_ID" }
                };
                var token = System.Text.Encoding.UTF8.GetString(web.UploadValues(TokenAddress, form)).Split('"')[3];
                web.Headers[HttpRequestHeader.Authorization] = "Bearer " + token;
                web.Headers[HttpRequestHeader.ContentType] = "application/json";
                return method == "GET" ? web.DownloadString(ApiBase + path) : web.UploadString(ApiBase + path, method, json);
            }
        }

        public void Dispose()
        {
            if (!m_server.HasExited)
                m_server.Kill();
            m_server.WaitForExit(2000);
            m_server.Dispose();
        }
    }
}
