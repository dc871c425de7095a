using System.IO;
using System.Linq;
using BSLabelPrinter;
using LanteTec;
using Xunit;

namespace Tests
{
    /// <summary>
    /// BSLabelPrinter: the printers 005 lists and prints through, on a stand-in line whose device
    /// end records what the printer receives.
    /// </summary>
    public class LabelPrinterTests
    {
        [Fact]
        public void Printing_a_label_sends_the_tsc_stream_of_its_image_to_the_port()
        {
            using (var line = new SerialLine())
            {
                var received = Path.Combine(line.Dir, "printer.bin");
                line.StartDevice("record", received);
                // An 8-dot wide label whose rows give the bitmap bytes CR, LF, XON, XOFF, ^C, 00
                // and FF (TSC sets a bit for each white dot); the line must pass them unchanged.
                var rows = new byte[] { 0x0D, 0x0A, 0x11, 0x13, 0x03, 0x00, 0xFF };
                var label = new byte[rows.Length, 8];
                for (int i = 0; i < rows.Length; i++)
                    for (int j = 0; j < 8; j++)
                        label[i, j] = (byte)((rows[i] >> (7 - j) & 1) == 0 ? 0xFF : 0x00);
                var expected = new TSCTranslator().TranslateImage(label, 203);

                new PrinterEnumerator().EnumeratePrinters().Single(p => p.Id == "TSC:" + line.Port).Print(label);

                SerialLine.WaitFor(() => File.Exists(received) && new FileInfo(received).Length >= expected.Length, "the label");
                Assert.Equal(expected, File.ReadAllBytes(received));
            }
        }

        [Fact]
        public void Each_language_is_offered_on_a_port_under_an_id_that_finds_the_printer_again()
        {
            using (var line = new SerialLine())
            {
                var offered = new PrinterEnumerator().EnumeratePrinters().Where(p => p.Id.EndsWith(":" + line.Port)).ToList();
                Assert.Equal(new[] { "EasyPlug", "TSC", "ZPL2" }, offered.Select(p => p.Id.Split(':')[0]).OrderBy(l => l));
                foreach (var printer in offered)
                {
                    // As Printer.cs finds the printer whose id the Settings screen stored.
                    var again = new PrinterEnumerator().EnumeratePrinters().FirstOrDefault(p => p.Id == printer.Id);
                    Assert.Equal(printer.ToString(), again?.ToString());
                    Assert.Equal(203, again.Dpi);
                }
            }
        }
    }
}
