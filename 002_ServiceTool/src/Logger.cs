using System;
using System.Text;

namespace ServiceTool
{
    /// <summary>
    /// One data logger on a modem port (1 to 6). Each setter takes a whole logger reply as the
    /// modem passes it on: three modem bytes, then the logger's answer from byte 3, whose first
    /// byte is the reply letter (see README, "Logger protocol"). The getters feed the logger
    /// panels, the .MON header and the production test.
    /// </summary>
    public class Logger
    {
        private int port;
        private string serial = "";
        private string type = "";
        private int battery = 0;
        private int nrOfChannels = 0;
        private bool isSDI = false;
        private bool sensorConnectedSDI = false;
        private string status = "";
        private string location = "";
        private string sampleMethod = "";
        private string samplePeriod = "";
        private string masterlevel = "";
        private string altitude = "";
        private string identificationSDI = "";
        private string softwareversionSDI = "";
        private string[] channelIdentification = { "", "", "" };
        private string[] channelReference = { "", "", "" };
        private string[] channelRange = { "", "", "" };

        public Logger(int port)
        {
            this.port = port;
        }

        /// <summary>
        /// ASCII text of length bytes from start, cut short at the end of the reply.
        /// </summary>
        private static string text(byte[] data, int start, int length)
        {
            if (start >= data.Length)
                return "";
            return Encoding.ASCII.GetString(data, start, Math.Min(length, data.Length - start));
        }

        /// <summary>
        /// "F24" (or "N24") reply, 36 bytes from byte 6: battery used in percent (3 digits),
        /// interface ("SDI" on an SDI-12 port), serial (6), number of channels (2 digits),
        /// instrument type (2 digits), a space, instrument number (19). On an SDI-12 port a blank
        /// serial means no sensor answers.
        /// </summary>
        public void setSerialInstrument(byte[] data)
        {
            int.TryParse(text(data, 6, 3), out battery);
            isSDI = text(data, 9, 3) == "SDI";
            serial = text(data, 12, 6).Trim();
            int.TryParse(text(data, 18, 2), out nrOfChannels);
            type = text(data, 20, 2);
            sensorConnectedSDI = isSDI && serial.Length > 0;
        }

        public void setStatus(byte[] data) { status = text(data, 6, 20).Trim(); }               // "#14"
        public void setLocation(byte[] data) { location = text(data, 6, 20).Trim(); }           // "L14"
        public void setSamplePeriod(byte[] data) { samplePeriod = text(data, 5, 3); }           // "S3", e.g. "M10"
        public void setSampleMethod(byte[] data) { sampleMethod = text(data, 5, 4); }           // "P4"
        public void setMasterlevel(byte[] data) { masterlevel = text(data, 6, 16); }            // "W10"
        public void setAltitude(byte[] data) { altitude = text(data, 6, 16); }                  // "Q10"
        public void setChannelIdentification(byte[] data, int ch) { channelIdentification[ch] = text(data, 6, 20).Trim(); } // "I14", "J14", "i14"
        public void setChannelReference(byte[] data, int ch) { channelReference[ch] = text(data, 6, 16); }                  // "R10", "q10", "r10"
        public void setChannelRange(byte[] data, int ch) { channelRange[ch] = text(data, 6, 16); }                          // "T10", "X10", "t10"

        /// <summary>
        /// Header reply (0x83, type 'R'), text from byte 9: the sensor's SDI-12 identification
        /// padded to 78 characters, ';', the number of channels (2 digits), then a description up
        /// to the closing 0x03. A blank identification means no sensor answers.
        /// </summary>
        public void setIdentificationSDI(byte[] data)
        {
            identificationSDI = text(data, 9, 78).Trim();
            sensorConnectedSDI = identificationSDI.Length > 0;
            int.TryParse(text(data, 88, 2), out nrOfChannels);
        }

        /// <summary>
        /// The sensor version within the SDI-12 identification, which holds address (1), SDI-12
        /// version (2), vendor (8), model (6), version (3).
        /// </summary>
        public void setSoftwareversionSDI(byte[] data)
        {
            softwareversionSDI = text(data, 9 + 17, 3).Trim();
        }

        public string getSerial() { return serial; }
        public string getType() { return type; }
        public int getBattery() { return battery; }
        public int getNrOfChannels() { return nrOfChannels; }
        public bool getIsSDI() { return isSDI; }
        public bool getSensorConnectedSDI() { return sensorConnectedSDI; }
        public string getStatus() { return status; }
        public string getLocation() { return location; }
        public string getSampleMethod() { return sampleMethod; }
        public string getSamplePeriod() { return samplePeriod; }
        public string getMasterlevel() { return masterlevel; }
        public string getAltitude() { return altitude; }
        public string getIdentificationSDI() { return identificationSDI; }
        public string getSoftwareversionSDI() { return softwareversionSDI; }
        public string getChannelIdentification(int ch) { return channelIdentification[ch]; }
        public string getChannelReference(int ch) { return channelReference[ch]; }
        public string getChannelRange(int ch) { return channelRange[ch]; }
    }
}
