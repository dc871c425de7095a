using System.IO.Ports;
using LanteTec;

namespace BSLabelPrinter
{
    /// <summary>
    /// A printer on a serial port that takes one printer language: each label is translated
    /// into that language and written to the port, which is open only while printing.
    /// </summary>
    internal class SerialLabelPrinter : ILabelPrinter
    {
        private readonly string m_language;
        private readonly ITranslator m_translator;
        private readonly string m_port;

        public SerialLabelPrinter(string language, ITranslator translator, string port)
        {
            m_language = language;
            m_translator = translator;
            m_port = port;
        }

        public string Id => m_language + ":" + m_port;

        public int Dpi => 203;

        public void Print(byte[,] image)
        {
            byte[] data = m_translator.TranslateImage(image, Dpi);
            using (var serialPort = new SerialPort(m_port, 9600, Parity.None, 8, StopBits.One))
            {
                serialPort.Open();
                serialPort.Write(data, 0, data.Length);
            }
        }

        public override string ToString()
        {
            return $"{m_language} ({Dpi} dpi) {m_port}";
        }
    }
}
