/*
 * Supplies a reference barometric pressure string for the production test, either from a fixed
 * setting or from an external sensor on a serial port. start launches a long-running task that
 * reads the sensor and clears ready until it finishes. Callers poll isReady before reading the
 * value, and a start call while a read is pending is ignored. getValueString returns the raw text
 * and getValueDouble extracts the number from it.
 */
using ServiceTool.Logging;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;
using System.Threading.Tasks;

namespace ServiceTool.ProductionTest
{
    class RefBaro
    {
        log LOG = new log("ErrorLog");
        private List<string> spRefBaroBuffer = new List<string>();
        /// <summary>
        /// False only while a sensor read task is running.
        /// </summary>
        private bool ready = true;
        private string baroValue = "";

        public void start(bool forceFromRef = false)
        {
            if (!ready) return;
            if (Properties.Settings.Default.UseExternalBaroRefSensor || forceFromRef)
            {
                ready = false;
                Task thRefBaro = new Task(() => thread_ReadBaro(), TaskCreationOptions.LongRunning);
                thRefBaro.Start();
            }
            else
            {
                // Fixed reference: the configured value with a cmH2O suffix, available at once.
                baroValue = Properties.Settings.Default.ProductionTestPressureRef.ToString() + " cmH2O";
            }
        }

        public bool isReady()
        {
            return ready;
        }

        public string getValueString()
        {
            return baroValue;
        }

        /// <summary>
        /// Returns 0.0 when the text holds no parsable number, as with "error" or "COM error".
        /// </summary>
        public double getValueDouble()
        {
            double doubleval = 0.0;
            if (Double.TryParse(getValue(baroValue), out doubleval)) doubleval = Double.Parse(getValue(baroValue));
            return doubleval;
        }

        private void thread_ReadBaro()
        {
            String baroComport = Properties.Settings.Default.BaroRefComPort;
            try
            {
                int comportnummemer;
                // The port name must be COM followed by an integer; otherwise the value becomes
                // "COM error" and no port is opened.
                if (string.IsNullOrEmpty(baroComport) || (!baroComport.Substring(0, 3).Equals("COM")) || (!int.TryParse(baroComport.Substring(3, baroComport.Length - 3), out comportnummemer)))
                {
                    ready = true;
                    baroValue = "COM error";
                    return;
                }

                SerialPort spBaro = new SerialPort(baroComport, 9600, Parity.None, 8, StopBits.One);
                spBaro.ReadTimeout = 5000;
                try
                {
                    spBaro.Open();
                    spBaro.WriteLine("U,12;G;R;" + Environment.NewLine);
                    baroValue = spBaro.ReadLine();
                }
                finally
                {
                    // The port is closed even when the read times out after 5000 ms. The exception
                    // then reaches the outer catch and the value becomes "error".
                    spBaro.Close();
                }

                baroValue = RemoveCharacters(baroValue);
                Console.WriteLine("baro value = "+baroValue);
            }
            catch (Exception ex)
            {
                baroValue = "error";
                LOG.Error(string.Format("Exception: {0}\r\nStack: {1}", ex.Message, ex.StackTrace));
            }

            // Reached on both the success path and the exception path.
            ready = true;
        }

        /// <summary>
        /// Keeps ASCII letters, digits, dots and spaces, so "1013.2 cmH2O\r\n" becomes "1013.2
        /// cmH2O".
        /// </summary>
        private string RemoveCharacters(string str)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in str)
            {
                if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || c == '.' || c == ' ')
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Strips the unit, converts the decimal mark to the current culture's separator, then
        /// keeps only digits, dots and commas. Example in a comma culture: "1013.2 cmH2O" gives
        /// "1013,2", which Double.TryParse accepts.
        /// </summary>
        private string getValue(string str)
        {
            StringBuilder sb = new StringBuilder();
            str = str.Replace("cmH2O", "");
            if(System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator == ".")
                str = str.Replace(',', '.');
            else
                str = str.Replace('.', ',');

            foreach (char c in str)
            {
                if ((c >= '0' && c <= '9') || c == '.' || c == ',')
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

    }
}
