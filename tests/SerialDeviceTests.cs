using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.Ports;
using System.Reflection;
using RendaTec;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The serial jobs of the libraries against device stand-ins on a stand-in line (stubs/serial).
    /// </summary>
    public class SerialDeviceTests
    {
        /// <summary>
        /// Reflection on the private m_serialPort field, so renaming that field breaks these tests;
        /// the last test expects it to be null when nothing was opened.
        /// </summary>
        static SerialPort PortOf(BSCOMScanner.BSCOMScanner scanner) =>
            (SerialPort)typeof(BSCOMScanner.BSCOMScanner)
                .GetField("m_serialPort", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(scanner);

        [Fact]
        public void Scale_receiver_reports_the_weights_a_continuously_sending_scale_sends()
        {
            using (var line = new SerialLine())
            {
                var frames = Path.Combine(line.Dir, "scale.txt");
                File.WriteAllText(frames, "ST,GS,01   12.345 kg\nUS,GS,01    0.500 kg\n");
                line.StartDevice("send", frames, "--every", "0.1");
                var weights = new List<WeightInfo>();
                var receiver = new ScaleWeightReceiver();
                // The lock is needed because WeightChanged fires off the test thread while WaitFor
                // reads the list; events without a WeightInfo are skipped.
                receiver.WeightChanged += (s, e) => { lock (weights) if (e.WeightInfo != null) weights.Add(e.WeightInfo); };
                try
                {
                    // As 005 sets it up: the driver id from the Settings screen, then the port.
                    receiver.ScaleId = new RendaTec.ScalePlugins.BW_Cont.Scale().Id.ToString();
                    receiver.ScalePort = line.Port;
                    // Both weights must have been seen, 12.345 and 0.500. The device repeats its
                    // frames, so duplicates pile up and only distinct values count.
                    SerialLine.WaitFor(() => { lock (weights) return weights.Select(w => w.Weight).Distinct().Count() == 2; }, "both weights");
                }
                finally
                {
                    // Stopping in finally releases the port even after a timeout, and this runs
                    // before the line's Dispose kills socat.
                    receiver.Stop();
                }
                Assert.Contains(weights, w => w.Weight == 12.345m && w.StableState == StableState.Stable);
                Assert.Contains(weights, w => w.Weight == 0.500m && w.StableState == StableState.Unstable);
            }
        }

        [Fact]
        public void Scanner_passes_the_code_up_to_the_first_line_break()
        {
            using (var line = new SerialLine())
            using (var scanner = new BSCOMScanner.BSCOMScanner(line.Port))
            {
                var codes = new List<string>();
                scanner.OnReadBarcode += codes.Add;
                var port = PortOf(scanner);
                var scans = Path.Combine(line.Dir, "scans.txt");
                File.WriteAllText(scans, "4607001234567\n4600000000000\n");
                line.StartDevice("send", scans);
                // The handler reads only what has already arrived, so bytes must be waiting before
                // it is invoked.
                SerialLine.WaitFor(() => port.BytesToRead > 0, "the scan");

                // Mono never raises DataReceived: the handler is called as the event calls it.
                var args = (SerialDataReceivedEventArgs)System.Activator.CreateInstance(typeof(SerialDataReceivedEventArgs),
                    BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { SerialData.Chars }, null);
                typeof(BSCOMScanner.BSCOMScanner).GetMethod("SerialPort_DataReceived", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(scanner, new object[] { port, args });

                // Two lines were sent, but a single handler call must report only the code before
                // the first line break.
                Assert.Equal(new[] { "4607001234567" }, codes);
            }
        }

        [Fact]
        public void Scanner_on_an_absent_port_opens_nothing()
        {
            using (var scanner = new BSCOMScanner.BSCOMScanner("COM3"))
                Assert.Null(PortOf(scanner));
        }
    }
}
