/*
 * Drives the Single weighing mode end to end through the program's main window, using serial lines
 * fed by scripted device processes: one sends scale frames at a fixed interval, one records every
 * byte the printer receives, and one delivers scanner codes on demand. Station owns those lines
 * and the settings for one test. Run opens the mode and answers message boxes from a UI timer, and
 * the helpers read private controls, the CSV journal and the recorded printer stream. Scale
 * readings arrive through Invoke, so every wait goes through Until, which pumps the message loop.
 * The tests share the "SimplePacking" collection, so xUnit never runs them in parallel with the
 * other screen tests that change the same settings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using SimplePackingDesktop;
using SimplePackingDesktop.Controls;
using Tests;
using Xunit;

/// <summary>
/// Single mode of 005 as MainForm opens it, in demo mode (no licence here), with tests/data/sample.spb on
/// stand-in lines: a CAS BW scale sending continuously, a TSC printer that records, a barcode scanner.
/// </summary>
[Collection("SimplePacking")]
public class SingleModeTests
{
    /// <summary>
    /// Returns times identical frames made of the state, ",GS,01", the weight with three decimals
    /// in invariant culture right-aligned to nine characters, and " kg". Example: Frames(2, "ST",
    /// 1.234m) gives two lines "ST,GS,01    1.234 kg". As the first test checks, ST is shown as a
    /// stable weight, US as an unstable one and XX as no reading.
    /// </summary>
    static string[] Frames(int times, string state, decimal weight) =>
        Enumerable.Repeat(state + ",GS,01" + weight.ToString("0.000", System.Globalization.CultureInfo.InvariantCulture).PadLeft(9) + " kg", times).ToArray();

    /// <summary>Pumps the UI thread (the scale reports through Invoke) until the condition holds.</summary>
    static void Until(Func<bool> condition, string what, double seconds = 10)
    {
        // The deadline is fixed on entry, so seconds bounds the whole wait, and the condition is
        // checked before every 20 ms pass. The test owns the UI thread, so DoEvents is what lets
        // queued Invoke calls and timer ticks run; without it the weight label would never change
        // and dialogs would stay open.
        for (var deadline = DateTime.Now.AddSeconds(seconds); !condition(); Thread.Sleep(20))
        {
            if (DateTime.Now > deadline) throw new TimeoutException("Timed out waiting for " + what);
            Application.DoEvents();
        }
    }

    /// <summary>
    /// Build one per test before Run, because the constructor starts the scale and printer devices
    /// and writes the settings the mode reads when it opens. Dispose stops the lines and clears
    /// only the device settings; the journal file is left behind.
    /// </summary>
    sealed class Station : IDisposable
    {
        /// <summary>
        /// The scanner line starts no device until Scan is called.
        /// </summary>
        readonly SerialLine m_scale = new SerialLine(), m_printer = new SerialLine(), m_scanner = new SerialLine();
        /// <summary>
        /// The journal name is unique per station, so Journal never sees records left by another
        /// test.
        /// </summary>
        readonly string m_journal = Path.Combine(SpdApp.DataHome, Guid.NewGuid().ToString("N") + ".csv");
        /// <summary>
        /// The recorder appends every byte the printer port receives here, and Labels measures this
        /// file.
        /// </summary>
        string Printed => Path.Combine(m_printer.Dir, "labels.bin");
        public readonly List<string> Messages = new List<string>();
        /// <summary>
        /// Each timer tick calls this for every open form that is neither the main form nor a
        /// message box. It can therefore be called more than once for a dialog that stays open.
        /// </summary>
        public Action<Form> OnDialog = f => { };
        public MainForm Form;
        public SingleModeControl Screen;

        public Station(params string[] scaleFrames)
        {
            File.WriteAllLines(Path.Combine(m_scale.Dir, "scale.txt"), scaleFrames);
            // The scale device sends the script's lines at 0.1 s intervals.
            m_scale.StartDevice("send", Path.Combine(m_scale.Dir, "scale.txt"), "--every", "0.1");
            m_printer.StartDevice("record", Printed);
            // Fonts/Fonts.cs reads the user's font folder (~/.fonts under Mono).
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Fonts));
            // The sample project is taken from the test binaries' data folder.
            SpdApp.Set("CurrentProject", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "sample.spb"));
            // The scale id is read from a plugin instance, so it matches the value the program
            // stores for that plugin.
            SpdApp.Set("ScaleId", new RendaTec.ScalePlugins.BW_Cont.Scale().Id.ToString());
            SpdApp.Set("ScalePort", m_scale.Port);
            // The printer setting is the kind and the port joined by a colon.
            SpdApp.Set("PrinterId", "TSC:" + m_printer.Port);
            SpdApp.Set("IsUseScanner", true);
            // The scanner port is not set through SpdApp.Set but written straight into the current
            // user's registry key.
            Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\BRALEZA\SPD", "CurrentBSScannerSerialPort", m_scanner.Port);
            SpdApp.Set("MagazinFileName", m_journal);
            // Every automatic behaviour starts switched off, and a test turns on only what it
            // checks. For example, with PrintByStable off a stable weight prints only when
            // bttnPrint is clicked.
            foreach (var name in new[] { "PrintByStable", "SaveCounters", "PrintOnScanner", "FastBoxClosing", "FastPalletClosing", "AskNumberOfCopies" })
                SpdApp.Set(name, false);
        }

        /// <summary>Opens Single mode from the main window; every message box is noted and answered Yes.</summary>
        public void Run(Action body)
        {
            SpdApp.WithMainForm(form =>
            {
                // The timer is created on the UI thread. Its ticks run inside Until's DoEvents and
                // inside modal dialog loops, so a message box opened by a blocking Click still
                // gets answered.
                using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
                {
                    timer.Tick += (s, e) =>
                    {
                        // ToArray takes a snapshot, because answering a box closes it and changes
                        // OpenForms during the loop.
                        foreach (var dialog in Application.OpenForms.Cast<Form>().Where(f => !(f is MainForm)).ToArray())
                        {
                            // The text is read from the box's private field before it is answered,
                            // so Messages keeps the order in which boxes appeared.
                            if (dialog.GetType().Name != "MessageBoxForm") { OnDialog(dialog); continue; }
                            Messages.Add(SpdApp.Field<string>(dialog, "msgbox_text"));
                            // Setting DialogResult on a modal form closes it. Every box is
                            // answered Yes, including the demo question and every confirmation the
                            // tests expect.
                            dialog.DialogResult = DialogResult.Yes;
                        }
                    };
                    timer.Start();
                    // A minimum of 0.1 kg puts the 0.05 kg frames of the weighing-mode test below
                    // it.
                    SpdApp.Set("MinStableWeight", 0.1m); // kept as text of the screens' culture
                    Form = form;
                    // Single must find exactly the demo question here, which proves no other box
                    // appeared while the mode opened.
                    SpdApp.Click(form, "simpleButton4");
                    Screen = Assert.IsType<SingleModeControl>(SpdApp.Screen(form));
                    Assert.Equal("Лицензия не найдена! Продолжить в демо-режиме?", Messages.Single());
                    body();
                    // Switching to another screen stops the scale, and ScaleStopped waits for that
                    // before Dispose closes the lines.
                    SpdApp.Click(form, "simpleButton2");
                    ScaleStopped();
                }
            });
        }

        /// <summary>Leaving Single mode stops the scale through the UI thread's queue.</summary>
        public void ScaleStopped() => Until(() => SpdApp.Field<object>(SpdApp.Field<object>(Screen, "ScaleWeightReceiver"), "m_scaleControl") == null, "the scale to stop");

        /// <summary>
        /// These read private controls afresh on every call, so they follow the screen in Screen
        /// even after it is shown again.
        /// </summary>
        public Label Weight => SpdApp.Field<Label>(Screen, "lblWeight");

        /// <summary>The portion counter, shown after each registration's journal record is written.</summary>
        public TextBox Count => SpdApp.Field<TextBox>(Screen, "tbPortionCount");

        /// <summary>
        /// Each click runs synchronously on the UI thread, in the given order; boxes it opens are
        /// answered by the timer.
        /// </summary>
        public void Click(params string[] buttons) { foreach (var b in buttons) SpdApp.Click(Screen, b); }

        /// <summary>
        /// The weight is formatted in the current culture, as the label text is, so 1.234m matches
        /// a label reading "1,234" under a comma culture.
        /// </summary>
        public void WeightShown(decimal weight) => Until(() => Weight.Text == weight.ToString(), "weight " + weight);

        /// <summary>Journal (log.csv) records: time, status, product, operator, weight, counters.</summary>
        public string[][] Journal => File.Exists(m_journal)
            ? File.ReadAllLines(m_journal, Encoding.UTF8).Skip(1).Select(l => l.Split(';')).ToArray() : new string[0][];

        /// <summary>
        /// Column 1 of each record is the status.
        /// </summary>
        public IEnumerable<string> Statuses => Journal.Select(r => r[1]);

        /// <summary>Waits until the printer has received n labels, each the TSC stream of a 58 × 40 mm label.</summary>
        public void Labels(int n)
        {
            // Every label begins with this header. The bitmap is 58 bytes per row for 320 rows,
            // which is 464 dots across, the same size as the preview image.
            var head = Encoding.ASCII.GetBytes("SIZE 58.1 mm, 40.0 mm\r\nDIRECTION 1,0\r\nCLS\r\nBITMAP 0,0,58,320,1,");
            // One label is header plus 58 × 320 bitmap bytes plus the PRINT trailer, and n labels
            // must be exactly n times that.
            int size = head.Length + 58 * 320 + "\r\nPRINT 1,1\r\n".Length;
            // The wait ends at n labels or more. The 300 ms pause lets any further bytes arrive,
            // so the exact length check also catches extra labels.
            Until(() => File.Exists(Printed) && new FileInfo(Printed).Length >= n * size, n + " labels");
            Thread.Sleep(300);
            var data = File.ReadAllBytes(Printed);
            Assert.Equal(n * size, data.Length);
            // Each header is compared at its own label's offset, so a shifted or truncated label
            // fails here.
            for (int i = 0; i < n; i++)
                Assert.Equal(head, data.Skip(i * size).Take(head.Length));
        }

        /// <summary>A code from the scanner. Mono never raises DataReceived: its handler is called as the event would.</summary>
        public void Scan(string code)
        {
            File.WriteAllText(Path.Combine(m_scanner.Dir, "scan.txt"), code + "\n");
            // A new send device is started for each code and sends this one file.
            m_scanner.StartDevice("send", Path.Combine(m_scanner.Dir, "scan.txt"));
            var scanner = SpdApp.Field<BSCOMScanner.BSCOMScanner>(Screen, "scanner");
            var port = SpdApp.Field<SerialPort>(scanner, "m_serialPort");
            // The handler is only called once the program's own port holds bytes, so it finds the
            // code when it reads.
            Until(() => port.BytesToRead > 0, "the scan");
            // SerialDataReceivedEventArgs has no public constructor, so reflection builds one
            // carrying SerialData.Chars.
            var args = Activator.CreateInstance(typeof(SerialDataReceivedEventArgs), BindingFlags.NonPublic | BindingFlags.Instance,
                null, new object[] { SerialData.Chars }, null);
            // The handler is invoked on the test's UI thread, so anything it shows is answered by
            // the Run timer.
            typeof(BSCOMScanner.BSCOMScanner).GetMethod("SerialPort_DataReceived", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(scanner, new[] { port, args });
        }

        public void Dispose()
        {
            // The device settings are cleared so later tests do not open these ports; the other
            // settings are left as they are.
            foreach (var name in new[] { "ScaleId", "ScalePort", "PrinterId" })
                SpdApp.Set(name, null);
            m_scale.Dispose();
            m_printer.Dispose();
            m_scanner.Dispose();
        }
    }

    [Fact]
    public void LiveWeightShowsEachReadingAndComesBackWhenSingleModeIsShownAgain()
    {
        // Four frames each of stable 1.234 kg, unstable 0.5 kg and no reading.
        using (var st = new Station(Frames(4, "ST", 1.234m).Concat(Frames(4, "US", 0.5m)).Concat(Frames(4, "XX", 0)).ToArray()))
        {
            st.Run(() =>
            {
                // The set collects every text and colour pair polled, so a state lasting only a
                // few frames counts even if the last poll misses it.
                var seen = new HashSet<string>();
                Until(() =>
                {
                    seen.Add(st.Weight.Text + " " + st.Weight.ForeColor.Name);
                    // The expected readings are comma decimals in green for a stable weight, red
                    // for an unstable one, and "---" in blue for no reading.
                    return seen.IsSupersetOf(new[] { "1,234 Green", "0,500 Red", "--- Blue" });
                }, "stable, unstable and no reading");

                // Shown again after another screen, and clicked again while shown: the scale restarts.
                SpdApp.Click(st.Form, "simpleButton2");
                // The wait for the stop comes before the mode is shown again, so the next reading
                // must come from a restarted scale.
                st.ScaleStopped();
                // The first pass reopens the mode from another screen; the second clicks the
                // button while the mode is already shown.
                foreach (var i in new[] { 1, 2 })
                {
                    SpdApp.Click(st.Form, "simpleButton4");
                    // Clearing the label makes the wait depend on a fresh reading.
                    st.Weight.Text = "";
                    Until(() => st.Weight.Text != "", "a reading after showing Single mode again");
                }
            });
        }
    }

    /// <summary>
    /// Each case gives a weighing mode and the registrations it should make for a 1.234 → 0.05 →
    /// 1.234 kg sequence; ZeroRequeired expects only one.
    /// </summary>
    [Theory]
    [InlineData("Bizerba", 2)]
    [InlineData("LessThanMinimum", 2)]
    [InlineData("ZeroRequeired", 1)]
    public void StableWeightIsRegisteredAndPrintedByTheWeighingMode(string mode, int registrations)
    {
        // 1.234 kg, then 0.050 kg (below the minimum 0.1, above zero), then 1.234 kg again.
        using (var st = new Station(Frames(8, "ST", 1.234m).Concat(Frames(8, "ST", 0.05m)).ToArray()))
        {
            SpdApp.Set("PrintByStable", true);
            // The enum type comes from the current setting's value, so the test needs no reference
            // to it.
            SpdApp.Set("WeightProcessor", Enum.Parse(SpdApp.Get("WeightProcessor").GetType(), mode));
            st.Run(() =>
            {
                // The journal is read once, at the end.
                Until(() => st.Count.Text == "1 шт.", "the first registration");
                // Waiting for 0.050 and then 1.234 ensures the second stable weight has been shown
                // before the count is checked.
                st.WeightShown(0.050m);
                st.WeightShown(1.234m);
                // The 2 s limit makes an extra or missing registration show up quickly.
                Until(() => st.Count.Text == registrations + " шт.", registrations + " registrations", 2);

                var journal = st.Journal;
                Assert.Equal(registrations, journal.Length);
                // Columns 1 to 4 are status, product, operator and weight, and they must be the
                // same in every record.
                Assert.All(journal, r => Assert.Equal(new[] { "Registrated", "Масло сливочное", "Иванов И. И.", "1.234" }, r.Skip(1).Take(4)));
                st.Labels(registrations);
            });
        }
    }

    [Fact]
    public void PrintWithPreviewRepeatAndCancel()
    {
        using (var st = new Station(Frames(1, "ST", 1.234m)))
        {
            st.Run(() =>
            {
                st.WeightShown(1.234m);
                var preview = SpdApp.Field<DevExpress.XtraEditors.Controls.ImageSlider>(st.Screen, "imageSlider1");
                var previewOn = SpdApp.Field<CheckBox>(st.Screen, "checkEdit1");
                // The preview is on only for the first print, so the slider holds that single
                // image.
                previewOn.Checked = true;
                st.Click("bttnPrint");
                previewOn.Checked = false;
                Assert.False(preview.Visible);
                // Together with the first print, this makes three labels: two prints and one
                // repeat.
                st.Click("bttnPrint", "bttnRepeat");
                st.Labels(3);
                var image = (Bitmap)preview.Images.Single();
                // The preview bitmap is 464 × 320 dots, the same size as the printed bitmap.
                Assert.Equal(new Size(464, 320), image.Size);
                // The label's rule at y = 112 (y = 207 mirrored, as Mono's RotateFlip leaves it).
                Assert.Contains(new[] { 111, 112, 113, 206, 207, 208 },
                    y => Enumerable.Range(20, 420).All(x => image.GetPixel(x, y).ToArgb() == Color.Black.ToArgb()));

                // Cancel is confirmed through the timer, takes one portion off the counter and
                // adds a Canceled record.
                st.Click("bttnCancel");
                Assert.Equal("1 шт.", st.Count.Text);
                Assert.Equal(new[] { "Registrated", "Registrated", "Repeated", "Canceled" }, st.Statuses);
                Assert.Equal("Отменить порцию №2\r\nв ящике №1?", st.Messages.Last());
            });
        }
    }

    [Fact]
    public void ChooseProductAndOperatorThenCloseBoxAndPallet()
    {
        using (var st = new Station(Frames(1, "ST", 2.5m)))
        {
            st.Run(() =>
            {
                st.WeightShown(2.500m);
                // Next product and operator, a portion, a pallet close refused while the box is open.
                st.Click("simpleButton2", "bttnOperatorRight", "bttnPrint", "bttnContainerClose", "bttnBoxClose", "bttnContainerClose");
                // Three labels must arrive for this sequence.
                st.Labels(3);

                Assert.Equal(new[] { "Registrated", "Reset", "DeflateBox" }, st.Statuses);
                Assert.All(st.Journal, r => Assert.Equal(new[] { "Сыр Российский", "Петров П. П." }, r.Skip(2).Take(2)));
                // The first message, the demo question, is skipped; the refusal comes before the
                // box and pallet confirmations.
                Assert.Equal(new[] { "Сначала закройте ящик!", "Закрыть ящик?", "Закрыть палету?" }, st.Messages.Skip(1));
            });
        }
    }

    [Fact]
    public void ShiftSettingsStartTheCountersAnew()
    {
        using (var st = new Station(Frames(1, "ST", 1.5m)))
        {
            // The shift dialog opened by sbttnWorkTimeSettings is answered by starting a new shift
            // and confirming it.
            st.OnDialog = form =>
            {
                // Buttons are searched one level down, inside each of the form's direct child
                // controls.
                var buttons = form.Controls.Cast<Control>().SelectMany(c => c.Controls.OfType<Button>()).ToList();
                buttons.Single(b => b.Text == "Новая смена").PerformClick();
                buttons.Single(b => b.Text == "OK").PerformClick();
            };
            st.Run(() =>
            {
                st.WeightShown(1.500m);
                st.Click("bttnPrint", "bttnPrint", "sbttnWorkTimeSettings");
                // A new shift resets the counter from 2 to 0.
                Assert.Equal("0 шт.", st.Count.Text);
                st.Click("bttnPrint");
                Assert.Equal("1 шт.", st.Count.Text);

                // Shown again, the mode loads the project anew, and its counters with it.
                SpdApp.Click(st.Form, "simpleButton2");
                st.ScaleStopped();
                SpdApp.Click(st.Form, "simpleButton4");
                // SaveCounters is off, so the reopened project starts at 0 again.
                Assert.Equal("0 шт.", st.Count.Text);
                // Column 5 holds the counter: 1 and 2 before the new shift, then 1 after it.
                Assert.Equal(new[] { "1", "2", "1" }, st.Journal.Select(r => r[5]));
            });
        }
    }

    [Fact]
    public void ScannerSelectsOperatorRegistersWeightBarcodesAndRunsCommands()
    {
        using (var st = new Station(Frames(1, "ST", 0.7m)))
        {
            st.Run(() =>
            {
                st.Scan("OP0002");          // operator Петров П. П.
                st.Scan("2210002012345");   // Масло сливочное, 1.234 kg
                foreach (var command in new[] { "CMD000003", "CMD000001", "CMD000002", "CMD000004" })
                    st.Scan(command);       // repeat, close box, close pallet, cancel the pallet close
                st.Scan("2210001123455");   // Сыр Российский, 12.345 kg: above the maximum 10
                st.Scan("4600000000000");   // no such product, operator, tara or command
                // Four labels are expected from the scanned codes.
                st.Labels(4);

                Assert.Equal(new[] { "Registrated", "Repeated", "Reset", "DeflateBox", "Canceled" }, st.Statuses);
                Assert.Equal(new[] { "Масло сливочное", "Петров П. П.", "1.234" }, st.Journal[0].Skip(2).Take(3));
                Assert.Equal(new[] { "Отменить закрытие палеты №1?", "Ошибка!\r\nВес 12,345 больше чем\r\nмаксимально допустимый 10,000",
                    "Неверный штрих-код или команда!" }, st.Messages.Skip(1));
                // The rejected over-maximum barcode still leaves its product selected.
                Assert.Equal("Сыр Российский", SpdApp.Field<ComboBox>(st.Screen, "cbProducts").Text);
            });
        }
    }

    [Fact]
    public void PrinterPutsTheLabelWhereItIsDrawn()
    {
        // A separate printer line is used without a Station, so only the printer code is
        // exercised.
        using (var line = new SerialLine())
        {
            line.StartDevice("record", Path.Combine(line.Dir, "labels.bin"));
            SpdApp.Set("PrinterId", "TSC:" + line.Port);
            // A 4-dot wide bar down the left edge of a 10 × 5 mm label.
            var file = Path.Combine(line.Dir, "project.xml");
            File.WriteAllText(file, @"<Project Name=""Полоса""><Settings Width=""10"" Height=""5"" />
              <Label Name=""1_portion""><Line X=""2"" Y=""0"" X1=""2"" Y1=""40"" LineWidth=""4"" /></Label></Project>");
            var project = new Common.Project();
            project.Load(file);

            // The project's only label is printed in demo mode, and the rendered image is returned
            // for the pixel checks.
            var image = new Printer(project, isDemoMode: true).Print(project.Labels.Single(), 1);

            // At three heights, the left edge is black and column 20 is white, so the bar is at
            // the left edge and no wider than 20 dots.
            foreach (var y in new[] { 5, 20, 35 })
            {
                Assert.Equal(Color.Black.ToArgb(), image.GetPixel(0, y).ToArgb());
                Assert.Equal(Color.White.ToArgb(), image.GetPixel(20, y).ToArgb());
            }
        }
    }

    [Fact]
    public void RequestCodeIsTheMd5OfTheIdInFiveGroups()
    {
        // The Info screen's id (the system drive's serial number) needs Windows; the code is made from any id.
        Assert.Equal("8F7EE-36LKT-LW697-469E6-ZGBJR", Crypto.RequestCode("1234ABCD"));
        Assert.Equal("ZZZZZ-ZZZZZ-ZZZZZ-ZZZZZ-ZZZZZ", Crypto.ToCode(new byte[16]));
    }
}
