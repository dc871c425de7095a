/*
 * Runs a repeated serial-number read against a logger on one port and shows the running counts on
 * the BaseForm. startTest resets the counters and fields and sends the first Serial request. Each
 * reply goes to processData, which updates the retry and success totals and then sends the next
 * request. The cycle continues until stopTest clears the active flag, after which replies are
 * ignored and no further request is sent.
 */
using ServiceTool.MIVOTO;
using ServiceTool.Ralrarex_Communication;
using System;
using System.Linq;
using System.Text;

namespace ServiceTool.LoggerTestNS
{
    public class LoggerTest
    {
        ServiceTool.Logging.log LOG = new ServiceTool.Logging.log("ErrorLog");

        /// <summary>
        /// While this is false, processData returns at once, and that ends the request loop because
        /// the next request is only sent from processData.
        /// </summary>
        private bool bLoggerTestActive;
        private uint iPortNumber;
        private int iNmbrSucces, iNmbrRetries;
        private BaseForm _baseForm;

        public LoggerTest(BaseForm parent)
        {
            _baseForm = parent;
        }

        public void startTest(uint port_number)
        {
            bLoggerTestActive = true;
            iPortNumber = port_number;
            iNmbrSucces = 0;
            iNmbrRetries = 0;
            _baseForm.gui.setText(_baseForm.txtLoggerTestSerial, "");
            _baseForm.gui.setText(_baseForm.txtLoggerTestNrOfRetries, "0");
            _baseForm.gui.setText(_baseForm.txtLoggerTestNrOfSuccess, "0");
            // Only the first request is sent here; every later one is sent by processData after
            // handling a reply.
            _baseForm.LoggerRequest((int)iPortNumber, Ralrarex.GetCommands.Serial, null);
        }

        public void stopTest()
        {
            bLoggerTestActive = false;
        }

        public bool IsLoggerTestActive()
        {
            return bLoggerTestActive;
        }

        public void processData(byte[] data, uint length)
        {
            if (!bLoggerTestActive)
                return;

            try
            {
                // Byte 1 of each reply is added to the retry total, so replies carrying 2 and then
                // 0 give a total of 2.
                if (data.Length >= 2)
                    iNmbrRetries += data[1];

                if (data.Length >= 20)
                {
                    // && binds tighter than ||, so a reply counts as a success when bytes 3 to 5
                    // read either "F24" or "N24".
                    if ((data[3] == 'F') && (data[4] == '2') && (data[5] == '4')
                    ||  (data[3] == 'N') && (data[4] == '2') && (data[5] == '4'))
                    {
                        iNmbrSucces += 1;
                        // The serial shown is the six ASCII bytes at indices 12 to 17 of the
                        // reply.
                        _baseForm.gui.setText(_baseForm.txtLoggerTestSerial, Encoding.ASCII.GetString(data.Skip(12).Take(6).ToArray()));
                    }
                }

                _baseForm.gui.setText(_baseForm.txtLoggerTestNrOfRetries, iNmbrRetries.ToString());
                _baseForm.gui.setText(_baseForm.txtLoggerTestNrOfSuccess, iNmbrSucces.ToString());
            }
            catch (Exception ex)
            {
                LOG.Error(ex.ToString());
            }

            // This is in its own try so the next request is still sent when parsing above threw,
            // which keeps the test running.
            try
            {
                _baseForm.LoggerRequest((int)iPortNumber, Ralrarex.GetCommands.Serial, null);
            }
            catch (Exception ex)
            {
                LOG.Error(ex.ToString());
            }
        }

        }
}
