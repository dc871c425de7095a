using System;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;

namespace BSCOMScanner
{
    public class BSCOMScanner : IDisposable
    {
        private SerialPort m_serialPort;
        private bool m_disposed;
        private readonly object m_sync = new object();

        /// <summary>
        /// reading barcode delegate
        /// </summary>
        /// <param name="barcode"></param>
        public delegate void ReadBarcode(string barcode);

        /// <summary>
        /// reading barcode event
        /// </summary>
        public event ReadBarcode OnReadBarcode;

        /// <summary>
        /// initialize BSC
        /// </summary>
        /// <param name="port">name of the port when barcode was inserted</param>
        public BSCOMScanner(string port)
        {
            // If the port is absent, m_serialPort stays null and no barcode is ever reported.
            if (!SerialPort.GetPortNames().ToList().Contains(port)) return;

            m_serialPort = new SerialPort(port, 9600, Parity.None, 8, StopBits.One);
            m_serialPort.Handshake = Handshake.None;
            m_serialPort.DataReceived += SerialPort_DataReceived;
            // Set the read/write timeouts
            m_serialPort.ReadTimeout = 500;
            m_serialPort.WriteTimeout = 500;

            m_serialPort.Open();
        }

        /// <summary>
        /// handler of receiving barcode
        /// </summary>
        /// <param name="sender">sender port</param>
        /// <param name="e">event</param>
        private void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // Waits so the rest of a scan can arrive and one read holds the whole code; this
            // blocks the port's event thread.
            Thread.Sleep(500);
            var data = new byte[((SerialPort)sender).ReadBufferSize];
            int count;
            lock (m_sync)
            {
                if (!((SerialPort)sender).IsOpen) return;
                count = ((SerialPort)sender).Read(data, 0, data.Length);
            }
            // Only the text before the first CR or LF is passed on, so data that starts with a
            // line break gives an empty string.
            string result = Encoding.ASCII.GetString(data, 0, count).Split('\r', '\n')[0];
            // Raised on the port's secondary thread, not the UI thread.
            if (OnReadBarcode != null)
                OnReadBarcode(result);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// dispose object
        /// </summary>
        /// <param name="disposing"></param>
        private void Dispose(bool disposing)
        {
            if (m_disposed)
                return; // already disposed


            if (disposing)
            {
                if (m_serialPort != null)
                {
                    // Unhooked before closing; a handler already running reads under the same lock
                    // and skips the read once the port is closed.
                    m_serialPort.DataReceived -= SerialPort_DataReceived;
                    lock (m_sync)
                    {
                        m_serialPort.Close();
                    }
                    m_serialPort.Dispose();
                }
            }

            m_disposed = true;
        }
    }
}
