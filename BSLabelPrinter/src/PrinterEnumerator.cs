using System.Collections.Generic;
using System.IO.Ports;
using LanteTec;

namespace BSLabelPrinter
{
    /// <summary>
    /// Lists the label printers: one for each serial port and each printer language.
    /// </summary>
    public class PrinterEnumerator
    {
        public List<ILabelPrinter> EnumeratePrinters()
        {
            var printers = new List<ILabelPrinter>();
            foreach (var port in SerialPort.GetPortNames())
            {
                printers.Add(new SerialLabelPrinter("TSC", new TSCTranslator(), port));
                printers.Add(new SerialLabelPrinter("ZPL2", new ZPL2Translator(), port));
                printers.Add(new SerialLabelPrinter("EasyPlug", new EasyPlugTranslator(), port));
            }

            return printers;
        }
    }
}
