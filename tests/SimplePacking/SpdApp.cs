using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using SimplePackingDesktop;

/// <summary>
/// Drives 005 as Program.Main does, on an STA thread, with its files (settings, logs, current
/// project) in a temporary folder: Mono takes LocalApplicationData from XDG_DATA_HOME.
/// Tests that use it belong to the "SimplePacking" collection, since the settings are one per process.
/// </summary>
static class SpdApp
{
    public static readonly string DataHome = Path.Combine(Path.GetTempPath(), "spd-tests-" + Guid.NewGuid().ToString("N"));
    public static string SpdDir => Path.Combine(DataHome, "SimplePackingDesktop");
    static readonly Assembly App = typeof(MainForm).Assembly;

    /// <summary>
    /// Mono's file-backed registry (HKEY_CURRENT_USER, which holds the scanner port) as under a
    /// temporary HOME. Mono reads HOME once at start, so the registry's own folder is set, before
    /// the first registry use of the process.
    /// </summary>
    public static readonly string RegistryDir = SetRegistryDir(Path.Combine(DataHome, "home", ".mono", "registry"));

    static string SetRegistryDir(string dir)
    {
        typeof(Microsoft.Win32.Registry).Assembly.GetType("Microsoft.Win32.KeyHandler")
            ?.GetField("user_store", BindingFlags.Static | BindingFlags.NonPublic)?.SetValue(null, dir);
        return dir;
    }

    static SpdApp()
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataHome);
    }

    public static object Settings => App.GetType("SimplePackingDesktop.Settings").GetProperty("Instance").GetValue(null);

    public static void Set(string name, object value) => Settings.GetType().GetProperty(name).SetValue(Settings, value);

    public static object Get(string name) => Settings.GetType().GetProperty(name).GetValue(Settings);

    public static T Field<T>(object owner, string name)
    {
        for (var t = owner.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (f != null) return (T)f.GetValue(owner);
        }
        throw new MissingFieldException(owner.GetType().Name, name);
    }

    public static void Click(object owner, string button) => Field<Button>(owner, button).PerformClick();

    /// <summary>The screen shown in the right pane of the main window.</summary>
    public static Control Screen(MainForm form) => Field<GroupBox>(form, "groupBoxRight").Controls.Cast<Control>().SingleOrDefault();

    public static void OnUi(Action action)
    {
        Exception error = null;
        var thread = new Thread(() =>
        {
            // The screens' own language, whatever the machine's.
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("ru-RU");
            try { action(); }
            catch (Exception e) { error = e; }
        });
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        if (!thread.Join(TimeSpan.FromSeconds(90)))
            throw new TimeoutException("005 did not finish");
        if (error != null)
            ExceptionDispatchInfo.Capture(error).Throw();
    }

    /// <summary>Runs Program.Main with args; once the main window is shown, inspects and closes it.</summary>
    public static T RunMain<T>(Func<MainForm, T> inspect, params string[] args)
    {
        T result = default(T);
        Exception error = null;
        OnUi(() =>
        {
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.OfType<MainForm>().FirstOrDefault(f => f.Visible);
                if (form == null) return;
                timer.Stop();
                try { result = inspect(form); }
                catch (Exception ex) { error = ex; }
                form.Close();
            };
            timer.Start();
            App.EntryPoint.Invoke(null, new object[] { args });
            timer.Dispose();
            // Main's Application.ThreadException handler is process-wide under Mono: drop it again.
            typeof(Application).GetField("ThreadException", BindingFlags.Static | BindingFlags.NonPublic)?.SetValue(null, null);
        });
        if (error != null)
            ExceptionDispatchInfo.Capture(error).Throw();
        return result;
    }

    /// <summary>The main window as Program.Main makes it (no arguments), shown; closed after use.</summary>
    public static void WithMainForm(Action<MainForm> use)
    {
        OnUi(() =>
        {
            App.GetType("SimplePackingDesktop.Program").GetProperty("Arguments").SetValue(null, new Common.Arguments(new string[0]));
            using (var form = new MainForm())
            {
                form.Show();
                Application.DoEvents();
                try { use(form); }
                finally { form.Close(); }
            }
        });
    }

    /// <summary>Answers every message box shown while action runs with Yes (e.g. the demo-mode question).</summary>
    public static void AnsweringYes(Action action)
    {
        var timer = new System.Windows.Forms.Timer { Interval = 100 };
        timer.Tick += (s, e) =>
        {
            foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
                box.DialogResult = DialogResult.Yes;
        };
        timer.Start();
        try { action(); }
        finally { timer.Dispose(); }
    }

    /// <summary>A project package (.spb) holding the given project.xml.</summary>
    public static string Package(string projectXml)
    {
        var file = Path.Combine(DataHome, Guid.NewGuid().ToString("N") + ".spb");
        Directory.CreateDirectory(DataHome);
        using (var zip = new Ionic.Zip.ZipFile())
        {
            zip.AddEntry("project.xml", projectXml);
            zip.Save(file);
        }
        return file;
    }
}
