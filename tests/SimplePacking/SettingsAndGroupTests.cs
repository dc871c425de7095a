/*
 * Drives the packing desktop program through its real forms on per-test UI threads to check four
 * areas: the update check at start, the info and settings screens, the choice of a project file,
 * and group-mode batch printing. SpdApp supplies the shared settings store, the form launcher and
 * reflection access to private controls. SerialLine supplies port pairs, a label recorder on the
 * printer side and polling waits. Answering, AnswerWith and Until answer modal dialogs and pump
 * messages from the same thread, so a blocking ShowDialog or a worker that Invokes the UI thread
 * still makes progress.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Win32;
using SimplePackingDesktop;
using SimplePackingDesktop.Controls;
using Tests;
using Xunit;

/// <summary>
/// xUnit never runs tests of one collection in parallel; these tests all change the same global
/// settings, settings file and registry value, so they must run one at a time.
/// </summary>
[Collection("SimplePacking")]
public class SettingsAndGroupTests
{
    /// <summary>
    /// Full key name as Registry.SetValue and GetValue expect it, with the hive written out; the
    /// scanner port is stored under it.
    /// </summary>
    const string ScannerKey = @"HKEY_CURRENT_USER\BRALEZA\SPD";

    /// <summary>
    /// Project with two products, two containers, two operators and one product type. Сыр packs two
    /// portions per box (SPPortionCountField 2) in container 1; Масло has a count of 0. Tests that
    /// need other limits edit this text with Replace.
    /// </summary>
    const string GroupXml = @"<Project Name=""Партия"">
  <Settings Width=""40"" Height=""20"" BoxEnabled=""true"" OperatorEnabled=""true"" />
  <Table Name=""Products""><Column Name=""Id"" Type=""Int32"" /><Column Name=""Name"" /><Column Name=""Identifier"" /><Column Name=""IdProductType"" Type=""Int32"" /><Column Name=""IdContainerPortion"" Type=""Int32"" /><Column Name=""IdContainerBox"" Type=""Int32"" /><Column Name=""SPPortionCountField"" Type=""Int32"" />
    <Row Id=""1"" Name=""Сыр"" Identifier=""4600000000017"" IdProductType=""1"" IdContainerPortion=""1"" IdContainerBox=""2"" SPPortionCountField=""2"" /><Row Id=""2"" Name=""Масло"" Identifier=""4600000000024"" IdProductType=""1"" IdContainerPortion=""2"" IdContainerBox=""2"" SPPortionCountField=""0"" /></Table>
  <Table Name=""Containers""><Column Name=""Id"" Type=""Int32"" /><Column Name=""Name"" /><Row Id=""1"" Name=""Плёнка"" /><Row Id=""2"" Name=""Короб"" /></Table>
  <Table Name=""Operators""><Column Name=""Id"" Type=""Int32"" /><Column Name=""Name"" /><Column Name=""Identifier"" />
    <Row Id=""1"" Name=""Иванов"" Identifier=""OP1"" /><Row Id=""2"" Name=""Петров"" Identifier=""OP2"" /></Table>
  <Table Name=""ProductTypes""><Column Name=""Id"" Type=""Int32"" /><Row Id=""1"" /></Table>
  <Label Name=""1_portion""><Rectangle X=""8"" Y=""8"" Width=""300"" Height=""140"" LineWidth=""2"" /></Label>
  <Label Name=""1_box""><Rectangle X=""8"" Y=""8"" Width=""300"" Height=""140"" LineWidth=""4"" /></Label>
</Project>";

    /// <summary>
    /// Runs the program's own entry point against a local update server and checks that it asks the
    /// question, downloads the offered installer and starts msiexec with it.
    /// </summary>
    [Fact]
    public void UpdateCheckAtStartDownloadsTheNewVersionAndStartsItsInstaller()
    {
        var folder = Path.Combine(SpdApp.DataHome, "updates");
        Directory.CreateDirectory(folder);
        // The server is given this folder and offers this file; the test later compares the
        // downloaded copy's text with it.
        File.WriteAllText(Path.Combine(folder, "0_1.1.0.msi"), "installer 1.1.0");
        // msiexec does not exist here: a stand-in on PATH records how the program starts it.
        var installerArgs = Path.Combine(folder, "msiexec.args");
        // The script writes all of its arguments into installerArgs, so the test can read the
        // command line the program used.
        File.WriteAllText(Path.Combine(folder, "msiexec"), $"#!/bin/sh\necho \"$@\" > '{installerArgs}'\n");
        // Without the execute bit the shell file cannot be started by name from PATH.
        Process.Start("chmod", $"+x \"{Path.Combine(folder, "msiexec")}\"").WaitForExit();
        var path = Environment.GetEnvironmentVariable("PATH");
        // ':' is the Unix PATH separator, and the folder goes first, so msiexec resolves to this
        // script; the old value is kept for the finally block.
        Environment.SetEnvironmentVariable("PATH", folder + ":" + path);
        var script = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/update/update_server.py"));
        // Output is redirected so that the port the server bound can be read from its first line.
        using (var server = Process.Start(new ProcessStartInfo("python3", $"\"{script}\" \"{folder}\" --port 0") { UseShellExecute = false, RedirectStandardOutput = true }))
        {
            // Port 0 lets the server pick a free port; the first line ends in its number, which
            // \d+$ takes.
            var port = Regex.Match(server.StandardOutput.ReadLine(), @"\d+$").Value;
            SpdApp.Set("UpdateCheckUri", $"http://127.0.0.1:{port}/check_spd_version.php");
            SpdApp.Set("UpdateChannel", 0);
            SpdApp.Set("CheckUpdates", true);
            try
            {
                string question = null;
                SpdApp.OnUi(() =>
                {
                    // Mono posts WebClient's progress and end to one control of the first UI thread of
                    // the process; each test has its own UI thread.
                    var post = new Control();
                    post.CreateControl();
                    // Points the synchronization context's private static control at a control
                    // owned by this thread, so the WebClient callbacks reach this test's message
                    // loop.
                    typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, post);
                    // Program.Main with no arguments; the update question comes once the window is up,
                    // and the program ends once the installer is started.
                    var timer = new System.Windows.Forms.Timer { Interval = 50 };
                    var deadline = DateTime.Now.AddSeconds(30);
                    // Polls every 50 ms from inside the program's own message loop, which keeps
                    // running while Main blocks this call.
                    timer.Tick += (s, e) =>
                    {
                        var forms = Application.OpenForms.Cast<Form>().ToArray();
                        var box = forms.FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                        // Only the first message box is read and answered; later boxes are left to
                        // the deadline.
                        if (box != null && question == null)
                        {
                            question = SpdApp.Field<string>(box, "msgbox_text");
                            box.DialogResult = DialogResult.Yes;
                        }
                        // After 30 s every open form is closed so that Main returns and the test
                        // fails instead of hanging.
                        if (DateTime.Now > deadline)
                            Array.ForEach(forms, f => f.Close());
                    };
                    timer.Start();
                    // Blocks until the program's message loop ends, after the installer has been
                    // started or the deadline closed the forms.
                    typeof(MainForm).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
                    timer.Dispose();
                    // Clears the handler that the program's Main put in Application's private
                    // static ThreadException field so it does not carry over to later tests; the
                    // ?. skips this when the field does not exist.
                    typeof(Application).GetField("ThreadException", BindingFlags.Static | BindingFlags.NonPublic)?.SetValue(null, null);
                    post.Dispose();
                });

                Assert.StartsWith("Доступная новая версия", question);
                // The installer is started in a separate process, so its argument file can appear
                // after Main returns.
                SerialLine.WaitFor(() => File.Exists(installerArgs), "the installer start");
                var installer = File.ReadAllText(installerArgs).Trim();
                Assert.StartsWith("/i ", installer);
                // Substring(3) drops the "/i " prefix; what is left is the path of the downloaded
                // file, whose text must be the served one.
                Assert.Equal("installer 1.1.0", File.ReadAllText(installer.Substring(3)));
                File.Delete(installer.Substring(3));
            }
            finally
            {
                // Restores PATH, turns the update check off and stops the server even when an
                // assertion fails.
                Environment.SetEnvironmentVariable("PATH", path);
                SpdApp.Set("CheckUpdates", false);
                server.Kill();
            }
        }
    }

    /// <summary>
    /// Checks that the info screen shows the stored update channel and check flag, writes changes
    /// to the settings file at once, and copies the request code to the clipboard.
    /// </summary>
    [Fact]
    public void InfoScreenShowsAndSavesTheUpdateSettingsAndCopiesTheCode()
    {
        SpdApp.WithMainForm(form =>
        {
            // Set after the start, so no update check runs.
            SpdApp.Set("UpdateChannel", 1);
            // Set after the main form is up, so the start of the program does not act on it.
            SpdApp.Set("CheckUpdates", true);
            try
            {
                // The request code needs Windows: under Mono it throws, after the settings are shown.
                var error = Record.Exception(() => SpdApp.Click(form, "sbttnInfo"));
                // Any other exception fails the test with its own text as the message.
                Assert.True(error == null || error.StackTrace.Contains("Utils.GetUid"), error?.ToString());
                var screen = (InfoControlEx)SpdApp.Screen(form);
                var channel = SpdApp.Field<ComboBox>(screen, "comboBox1");
                var check = SpdApp.Field<CheckBox>(screen, "checkBox1");
                Assert.Equal(1, channel.SelectedIndex);
                Assert.True(check.Checked);

                channel.SelectedIndex = 0;
                check.Checked = false;
                // No save button is pressed: the settings file already holds the new channel and
                // flag once the controls change.
                var saved = SettingsFile();
                Assert.Equal("0", saved["UpdateChannel"]);
                Assert.Equal("False", saved["CheckUpdates"]);

                // The code as Windows would show it (drive serial number 1234ABCD).
                var code = SpdApp.Field<TextBox>(screen, "tbACQ");
                // Crypto.RequestCode gives the text the box would hold for that serial number; the
                // copy button must put the box's text on the clipboard unchanged.
                code.Text = Crypto.RequestCode("1234ABCD");
                SpdApp.Click(screen, "simpleButton2");
                Assert.Equal(code.Text, Clipboard.GetText());
            }
            finally
            {
                // Leaves the update check off for the tests that start the program after this one.
                SpdApp.Set("CheckUpdates", false);
            }
        });
    }

    /// <summary>
    /// Changes every control on the settings screen and checks the value each one writes to the
    /// settings file, then puts the earlier settings back.
    /// </summary>
    [Fact]
    public void SettingsScreenSavesEveryControl()
    {
        var names = new[] { "PrintByStable", "PrintOnScanner", "IsUseScanner", "SaveCounters", "FastBoxClosing", "FastPalletClosing", "AskNumberOfCopies", "MinStableWeight", "WeightProcessor", "MagazinFileName", "LogFileName" };
        // The original values of every setting the test changes, restored in the finally block.
        var before = names.ToDictionary(n => n, SpdApp.Get);
        SpdApp.Set("PrinterId", "");
        SpdApp.Set("ScaleId", "");
        SpdApp.Set("MinStableWeight", 0m);
        // The enum type of the setting is taken from its current value, and Bizerba is chosen so
        // that the next mode is known.
        SpdApp.Set("WeightProcessor", Enum.Parse(SpdApp.Get("WeightProcessor").GetType(), "Bizerba"));
        SpdApp.Set("SaveCounters", true);
        SpdApp.Set("IsUseScanner", true);
        // A state file that the reset button must delete.
        File.WriteAllText(Path.Combine(SpdApp.SpdDir, "state.xml"), "<State />");
        var folder = Path.Combine(SpdApp.DataHome, "logs");
        Directory.CreateDirectory(folder);
        try
        {
            SpdApp.WithMainForm(form =>
            {
                SpdApp.Click(form, "simpleButton2");
                var screen = (SettingsControlEx)SpdApp.Screen(form);
                Control C(string name) => SpdApp.Field<Control>(screen, name);
                // ^= true inverts the box's current state, whatever it was.
                void Toggle(string name) => ((CheckBox)C(name)).Checked ^= true;

                // The right arrows pick the first printer and scale; then the next weighing mode, +0.001 kg.
                foreach (var arrow in new[] { "simpleButton2", "simpleButton1", "simpleButton10", "simpleButton7" })
                    SpdApp.Click(screen, arrow);
                var flags = new[] { "chbPrintByWeightStable", "chbPrintByScanner", "chbSaveCountersAndVariablesState", "fastBoxClosingCheckBox", "fastPalletClosingCheckBox", "checkBox1" };
                // Each flag's inverted state as text, in the same order as the keys compared with
                // the saved values later.
                var expected = flags.Select(f => (!((CheckBox)C(f)).Checked).ToString()).ToArray();
                foreach (var flag in flags)
                    Toggle(flag);
                // Clears the scanner flag; the port box must then be disabled.
                Toggle("checkBox2");
                Assert.False(C("cbUSBDevices").Enabled);

                // Reset state (Yes), both log folders, and the operation log: no notepad here, an error box.
                var messages = new List<string>();
                var folders = SpdApp.Field<FolderBrowserDialog>(screen, "folderBrowserDialog1");
                folders.SelectedPath = folder;
                // Every question box is answered Yes and its text noted; any other modal form is
                // taken to be the folder dialog.
                Answering(dialog =>
                {
                    if (dialog.GetType().Name == "MessageBoxForm")
                        return AnswerWith(dialog, DialogResult.Yes, messages);
                    // Both folder buttons show the same form: answered each time it is up.
                    SpdApp.Click(folders, "okButton");
                    // Returns false so that the same folder dialog object is clicked again when
                    // the second folder button shows it; true would mark it done.
                    return false;
                }, () =>
                {
                    foreach (var button in new[] { "bttnStateClear", "simpleButton16", "simpleButton15", "bttnShowOperationLog" })
                        SpdApp.Click(screen, button);
                });

                var saved = SettingsFile();
                Assert.Equal(((BSLabelPrinter.ILabelPrinter)((ComboBox)C("cbPrinters")).SelectedItem).Id, saved["PrinterId"]);
                var scale = ((ComboBox)C("cbScales")).SelectedItem;
                // A scale item is reached through its Scale property by reflection, and its Id is
                // saved as text.
                Assert.Equal(((RendaTec.IScale)scale.GetType().GetProperty("Scale").GetValue(scale)).Id.ToString(), saved["ScaleId"]);
                Assert.Equal("False", saved["IsUseScanner"]);
                // One step past Bizerba is ZeroRequeired, as written in the settings.
                Assert.Equal("ZeroRequeired", saved["WeightProcessor"]);
                // 0 plus one step of 0.001 kg, written with a comma as the decimal separator.
                Assert.Equal("0,001", saved["MinStableWeight"]);
                Assert.Equal(expected, new[] { "PrintByStable", "PrintOnScanner", "SaveCounters", "FastBoxClosing", "FastPalletClosing", "AskNumberOfCopies" }.Select(k => saved[k]));
                Assert.False(File.Exists(Path.Combine(SpdApp.SpdDir, "state.xml")));
                // The operation log button's folder choice stores log.csv in the chosen folder,
                // and the program log button stores simplepacking.log there.
                Assert.Equal(Path.Combine(folder, "log.csv"), saved["MagazinFileName"]);
                Assert.Equal(Path.Combine(folder, "simplepacking.log"), saved["LogFileName"]);
                // The reset question, then the error of starting notepad (file not found).
                Assert.Equal(new[] { "Сбросить текущее состояние переменных и счетчиков?", new Win32Exception(2).Message }, messages);
            });
        }
        finally
        {
            // Run on a UI thread because setting values may touch the program's objects; runs even
            // if an assertion fails.
            SpdApp.OnUi(() => { foreach (var setting in before) SpdApp.Set(setting.Key, setting.Value); });
        }
    }

    /// <summary>
    /// Checks that the scanner port chosen on the settings screen goes to the registry, and that
    /// the scale's port is refused with a message.
    /// </summary>
    [Fact]
    public void ScannerPortGoesToTheRegistryButNotOntoTheScalePort()
    {
        using (var scale = new SerialLine())
        using (var scanner = new SerialLine())
        {
            SpdApp.Set("IsUseScanner", true);
            SpdApp.Set("ScalePort", scale.Port);
            // Saved while the scanner was off; the box shows it.
            Registry.SetValue(ScannerKey, "CurrentBSScannerSerialPort", scale.Port);
            SpdApp.WithMainForm(form =>
            {
                SpdApp.Click(form, "simpleButton2");
                var screen = SpdApp.Screen(form);
                var ports = SpdApp.Field<ComboBox>(screen, "cbUSBDevices");
                var messages = new List<string>();
                // Each message box is answered OK and its text noted.
                Answering(dialog => AnswerWith(dialog, DialogResult.OK, messages), () =>
                {
                    ports.SelectedItem = scanner.Port;
                    // The scale's port: refused, the registry keeps the scanner's.
                    ports.SelectedItem = scale.Port;
                });

                Assert.Equal(new[] { $"Порт {scale.Port} занят весами!" }, messages);
                Assert.Equal(scanner.Port, Registry.GetValue(ScannerKey, "CurrentBSScannerSerialPort", null));
                // After the refusal the box goes back to the scanner's port rather than keeping
                // the scale's.
                Assert.Equal(scanner.Port, ports.SelectedItem);
            });
        }
    }

    /// <summary>
    /// For both answers, checks that choosing a project asks first; Yes takes the file and drops
    /// the journal, No keeps the old project and journal.
    /// </summary>
    [Theory]
    [InlineData(DialogResult.Yes)]
    [InlineData(DialogResult.No)]
    public void ChoosingAProjectAsksBeforeTheSavedStateIsLost(DialogResult answer)
    {
        SpdApp.Set("CurrentProject", "before.spb");
        var journal = (string)SpdApp.Get("MagazinFileName");
        Directory.CreateDirectory(Path.GetDirectoryName(journal));
        File.WriteAllText(journal, "old");
        // A journal and a state file exist, so the program has saved state that choosing a project
        // would drop.
        File.WriteAllText(Path.Combine(SpdApp.SpdDir, "state.xml"), "<State />");
        // SpdApp.Package gives the path of a project file built from the XML.
        var file = SpdApp.Package(GroupXml);
        SpdApp.WithMainForm(form =>
        {
            SpdApp.Click(form, "simpleButton2");
            var screen = SpdApp.Screen(form);
            var dialog = SpdApp.Field<OpenFileDialog>(screen, "openFileDialog");
            var messages = new List<string>();
            Answering(d =>
            {
                // The open-file dialog is shown as its own form; the name is typed into it and the
                // open button pressed.
                if (d.GetType().Name != "MessageBoxForm")
                {
                    SpdApp.Field<ComboBox>(dialog, "fileNameComboBox").Text = file;
                    SpdApp.Field<Button>(dialog, "openSaveButton").PerformClick();
                    return true;
                }
                return AnswerWith(d, answer, messages);
            }, () => SpdApp.Click(screen, "simpleButton14"));

            // Exactly one question must come, whatever the answer.
            Assert.StartsWith("Предыдущие состояния", messages.Single());
            var taken = answer == DialogResult.Yes;
            Assert.Equal(taken ? file : "before.spb", SpdApp.Get("CurrentProject"));
            Assert.Equal(taken ? file : "before.spb", SpdApp.Field<TextBox>(screen, "tbProjectFilePath").Text);
            // The journal is deleted only when the new project is taken.
            Assert.Equal(!taken, File.Exists(journal));
        });
    }

    /// <summary>
    /// Prints a three-label batch of Сыр in group mode, pausing once, then checks the label count,
    /// the journal and the shift reset.
    /// </summary>
    [Fact]
    public void GroupModePrintsABatchWithPauseAndShiftReset()
    {
        using (var printer = new SerialLine())
        {
            var labels = Path.Combine(printer.Dir, "labels.bin");
            printer.StartDevice("record", labels);
            // No scanner line is given, so group mode runs with the scanner off.
            var journal = OpenGroupMode(printer, null, (form, screen) =>
            {
                // Three labels (+1, +1, +1, -1), the second product (its box holds two) and operator.
                foreach (var button in new[] { "simpleButton4", "simpleButton4", "simpleButton4", "simpleButton5", "simpleButton2", "bttnOperatorRight" })
                    SpdApp.Click(screen, button);
                var play = SpdApp.Field<Button>(screen, "simpleButtonPlayPause");
                var left = SpdApp.Field<Label>(screen, "label8");

                play.PerformClick();
                // The second click of the play button right after the first pauses the worker
                // before the batch is done.
                play.PerformClick();
                // Until pumps messages so that the worker's Invoke calls into this thread can
                // finish while the test waits.
                Until(() => !Worker(screen).IsAlive, "the pause");
                Assert.StartsWith("ПРОДОЛЖИТЬ", play.Text);
                Assert.NotEqual("0", left.Text);

                play.PerformClick();
                Until(() => !Worker(screen).IsAlive, "the end of the batch");
                Assert.Equal("НАЧАТЬ ПЕЧАТЬ", play.Text);
                Assert.Equal("0", left.Text);
                // With two portions per box: portion, portion, box label, portion; 3 + 1 = 4 print
                // commands.
                SerialLine.WaitFor(() => Printed(labels) == 4, "three portion labels and the box's");
                // The portion after the box's close carries the product's portion tara again.
                Assert.Equal("Плёнка", SpdApp.Field<Common.Resolver>(screen, "m_resolver").GetField("Tara", "Name"));

                // Shift settings: "Новая смена" sets the counters to 0, and the batch starts anew.
                Answering(dialog =>
                {
                    // The shift form's "Новая смена" button and its accept button are pressed; any
                    // other dialog, such as a question, gets Yes.
                    if (dialog is Common.WorkTimeSettingsForm)
                    {
                        dialog.Controls[0].Controls.OfType<Button>().Single(b => b.Text == "Новая смена").PerformClick();
                        dialog.AcceptButton.PerformClick();
                        return true;
                    }
                    dialog.DialogResult = DialogResult.Yes;
                    return true;
                }, () => SpdApp.Click(screen, "sbttnWorkTimeSettings"));
                Assert.Equal(0m, SpdApp.Field<Common.Registrator>(screen, "m_registrator").PortionCount);
                // After the counters are reset the remaining count goes back to the batch size, 3.
                Assert.Equal("3", left.Text);
            });

            // Only fields 1 to 3 of each record (event, product, operator) are compared: after 2
            // portions the box closes, then the third portion is logged.
            Assert.Equal(new[] { "Printed;Сыр;Петров", "Printed;Сыр;Петров", "BoxPrinted;Сыр;Петров", "Printed;Сыр;Петров" }, journal.Select(r => string.Join(";", r.Split(';').Skip(1).Take(3))));
        }
    }

    /// <summary>
    /// The XML turns containers on and adds box-count and print-count columns; Сыр gets one portion
    /// per box and two copies, Масло loses its portion count, so its limit is empty.
    /// </summary>
    [Fact]
    public void GroupModeTakesEmptyLimitsAsNoneAndResumesAPauseDuringALabel()
    {
        // Масло has no portion limit, Сыр two copies, a box per portion and no pallet limit.
        var xml = GroupXml.Replace(@"OperatorEnabled=""true""", @"OperatorEnabled=""true"" ContainerEnabled=""true""")
            .Replace(@"Name=""SPPortionCountField"" Type=""Int32"" />", @"Name=""SPPortionCountField"" Type=""Int32"" /><Column Name=""SPBoxCountField"" Type=""Int32"" /><Column Name=""SPPrintCountField"" Type=""Int32"" />")
            .Replace(@"SPPortionCountField=""2""", @"SPPortionCountField=""1"" SPPrintCountField=""2""").Replace(@" SPPortionCountField=""0""", "");
        using (var printer = new SerialLine())
        {
            var labels = Path.Combine(printer.Dir, "labels.bin");
            printer.StartDevice("record", labels);
            var messages = new List<string>();
            // Every box that shows is noted and answered OK; the list must stay empty, so empty
            // limits must raise no error.
            var journal = OpenGroupMode(printer, null, (form, screen) => Answering(box => AnswerWith(box, DialogResult.OK, messages), () =>
            {
                var play = SpdApp.Field<Button>(screen, "simpleButtonPlayPause");
                play.PerformClick();
                // With no limit Масло prints one label and the batch ends by itself.
                Until(() => !Worker(screen).IsAlive, "the label of Масло");
                Assert.Equal("НАЧАТЬ ПЕЧАТЬ", play.Text);

                // Сыр from the list, two labels; pause and go on while the first one's worker waits for
                // this thread (20 s later a hung click is interrupted).
                SpdApp.Click(screen, "simpleButton2");
                SpdApp.Click(screen, "simpleButton4");
                play.PerformClick();
                // At least 3 commands: Масло's label plus the first of Сыр's two copies.
                SerialLine.WaitFor(() => Printed(labels) >= 3, "the first label of Сыр");
                play.PerformClick();
                var ui = Thread.CurrentThread;
                // The timer interrupts the UI thread after 20 s, so a click that never returns
                // throws and fails the test instead of hanging; disposing the timer cancels it.
                using (new System.Threading.Timer(_ => ui.Interrupt(), null, 20000, Timeout.Infinite))
                    play.PerformClick();
                Until(() => !Worker(screen).IsAlive && play.Text == "НАЧАТЬ ПЕЧАТЬ", "the end of the batch");
                // label7 shows 2 and label8 the remaining count, 0.
                Assert.Equal(("2", "0"), (SpdApp.Field<Label>(screen, "label7").Text, SpdApp.Field<Label>(screen, "label8").Text));
                // 1 for Масло + 2 portions × (2 copies + 1 box label) = 7.
                SerialLine.WaitFor(() => Printed(labels) == 7, "1 + 2 × (2 copies and the box's label)");
            }), xml);

            Assert.Empty(messages);
            // Each portion of Сыр closes its own box: Printed, BoxPrinted, twice.
            Assert.Equal(new[] { "Printed;Масло", "Printed;Сыр", "BoxPrinted;Сыр", "Printed;Сыр", "BoxPrinted;Сыр" }, journal.Select(r => string.Join(";", r.Split(';').Skip(1).Take(2))));
        }
    }

    /// <summary>
    /// For closing the form and for leaving the screen, checks that a running batch stops, the
    /// scanner port closes and the journal matches the labels printed.
    /// </summary>
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void LeavingOrClosingDuringABatchStopsItAndClosesThePorts(bool close)
    {
        using (var printer = new SerialLine())
        using (var scanner = new SerialLine())
        {
            var labels = Path.Combine(printer.Dir, "labels.bin");
            printer.StartDevice("record", labels);
            var journal = OpenGroupMode(printer, scanner, (form, screen) =>
            {
                // 100 labels, so the batch is still running when the form is left.
                SpdApp.Field<NumericUpDown>(screen, "nudValue").Value = 100;
                SpdApp.Click(screen, "simpleButtonPlayPause");
                // Once a label is out, the worker goes on to Invoke the UI thread (nothing pumped here).
                SerialLine.WaitFor(() => Printed(labels) > 0, "the first label");
                var worker = Worker(screen);
                // The scanner object's private serial port, reached by reflection, so its open
                // state can be checked.
                var port = SpdApp.Field<System.IO.Ports.SerialPort>(SpdApp.Field<object>(screen, "scanner"), "m_serialPort");
                Assert.True(port.IsOpen);

                if (close)
                    form.Close();
                else
                    SpdApp.Click(form, "simpleButton2");

                // Both ways of leaving must stop the worker before they return.
                Assert.False(worker.IsAlive);
                Assert.False(port.IsOpen);
                Assert.NotEqual("0", SpdApp.Field<Label>(screen, "label8").Text);
            });
            // At least one label was logged, and fewer than the 100 asked for.
            Assert.InRange(journal.Length, 1, 99);
            // Labels reach the recorder later than the journal, so the test waits until the counts
            // agree.
            SerialLine.WaitFor(() => Printed(labels) == journal.Length, "one label per journal record");
        }
    }

    /// <summary>
    /// Starts in English and checks that the language button switches the texts to Russian and
    /// stores the choice.
    /// </summary>
    [Fact]
    public void LanguageButtonSwitchesTheScreensBetweenRussianAndEnglish()
    {
        SpdApp.Set("Language", "English");
        SpdApp.WithMainForm(form =>
        {
            // The stored language is applied at start.
            var info = SpdApp.Field<Button>(form, "sbttnInfo");
            Assert.Equal("Information", info.Text);
            // On Mono the info screen may throw while building the request code; the labels are
            // already set by then.
            Record.Exception(() => SpdApp.Click(form, "sbttnInfo"));
            Assert.Equal("Program:", SpdApp.Field<Label>(SpdApp.Screen(form), "label1").Text);

            SpdApp.Click(form, "sbttnChangeLanguage");
            // The new language is written to the settings file at once.
            Assert.Equal("Russian", SettingsFile()["Language"]);
            Assert.Equal("Информация", info.Text);
        });
    }

    /// <summary>
    /// Group mode of the given project (GroupXml by default) in demo mode, printing to the given line,
    /// with the scanner on the other line (or off); returns the records that the operation log got
    /// meanwhile.
    /// </summary>
    static string[] OpenGroupMode(SerialLine printer, SerialLine scanner, Action<MainForm, Control> use, string xml = GroupXml)
    {
        // Every setting group mode reads is set here, so each test starts from the same state.
        SpdApp.Set("CurrentProject", SpdApp.Package(xml));
        SpdApp.Set("PrinterId", "TSC:" + printer.Port);
        SpdApp.Set("AskNumberOfCopies", false);
        SpdApp.Set("SaveCounters", false);
        SpdApp.Set("FastBoxClosing", true);
        // With no scanner line the scanner is turned off, and the registry value is left
        // unchanged.
        SpdApp.Set("IsUseScanner", scanner != null);
        if (scanner != null)
            Registry.SetValue(ScannerKey, "CurrentBSScannerSerialPort", scanner.Port);
        var journal = (string)SpdApp.Get("MagazinFileName");
        // Deleted before the run, so the returned records come only from this test.
        File.Delete(journal);
        SpdApp.WithMainForm(form =>
        {
            // Any question while opening group mode is answered Yes.
            SpdApp.AnsweringYes(() => SpdApp.Click(form, "simpleButton3"));
            use(form, SpdApp.Screen(form));
        });
        // Skip(1) drops the header line; without a journal file the result is empty.
        return File.Exists(journal) ? File.ReadAllLines(journal).Skip(1).ToArray() : new string[0];
    }

    /// <summary>
    /// The screen's private printing thread; it can be null before the first batch starts.
    /// </summary>
    static Thread Worker(Control screen) => SpdApp.Field<Thread>(screen, "m_printingThread");

    /// <summary>
    /// Counts PRINT commands in the bytes recorded from the printer line; 0 until the file exists.
    /// </summary>
    static int Printed(string labels) => File.Exists(labels) ? Regex.Matches(File.ReadAllText(labels), "PRINT 1,1").Count : 0;

    /// <summary>
    /// Each child element of the settings root becomes a key with its text as the value; two
    /// elements with the same name would make ToDictionary throw.
    /// </summary>
    static Dictionary<string, string> SettingsFile() =>
        XDocument.Load(Path.Combine(SpdApp.SpdDir, "sp_settings.xml")).Root.Elements().ToDictionary(e => e.Name.LocalName, e => e.Value);

    /// <summary>Notes a message box's text and answers it.</summary>
    static bool AnswerWith(Form box, DialogResult answer, List<string> messages)
    {
        // The message text is read from the box's private field.
        messages.Add(SpdApp.Field<string>(box, "msgbox_text"));
        // Setting DialogResult on a modal form closes it with that result.
        box.DialogResult = answer;
        // True marks the box done, so Answering does not answer it again.
        return true;
    }

    /// <summary>
    /// Runs action while a timer hands each dialog that opens to answer, until answer returns true
    /// for it. A dialog still open 15 s later is closed, so the test fails instead of hanging.
    /// </summary>
    static void Answering(Func<Form, bool> answer, Action action)
    {
        // When each visible modal form was first seen; used for the 15 s limit.
        var seen = new Dictionary<Form, DateTime>();
        // Forms the answer function has accepted; they are not passed to it again.
        var done = new HashSet<Form>();
        // A Windows Forms timer ticks on this thread, also while a nested modal loop runs inside
        // action.
        var timer = new System.Windows.Forms.Timer { Interval = 50 };
        timer.Tick += (s, e) =>
        {
            // A form that was hidden gets a new start time when it shows again, so a reused dialog
            // gets a full 15 s.
            foreach (var hidden in seen.Keys.Where(f => !f.Visible).ToArray())
                seen.Remove(hidden);
            // ToArray takes a copy first, since answering or closing changes OpenForms.
            foreach (var dialog in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.Modal).ToArray())
            {
                if (!seen.ContainsKey(dialog))
                    seen[dialog] = DateTime.Now;
                if (DateTime.Now - seen[dialog] > TimeSpan.FromSeconds(15))
                    dialog.Close();
                else if (!done.Contains(dialog) && answer(dialog))
                    done.Add(dialog);
            }
        };
        timer.Start();
        // The timer is disposed even when action throws, so no answers reach later code.
        try { action(); }
        finally { timer.Dispose(); }
    }

    /// <summary>Pumps the UI thread's messages until the condition holds (at most 20 s).</summary>
    static void Until(Func<bool> condition, string what)
    {
        // The 20 s limit covers the whole wait, not each check.
        var watch = Stopwatch.StartNew();
        while (!condition())
        {
            if (watch.Elapsed > TimeSpan.FromSeconds(20))
                throw new TimeoutException("Timed out waiting for " + what);
            // Runs queued messages, including worker Invoke calls, then sleeps 10 ms so the loop
            // does not spin.
            Application.DoEvents();
            Thread.Sleep(10);
        }
    }
}
