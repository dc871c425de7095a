/*
 * Exports a logger reading as a MON text file. ST_MON.SaveFile starts a long-running task that
 * asks for a file name on the form's UI thread, stores it in the general header and writes
 * MonFile.GenerateOutput to that file. GenerateOutput joins the general, instrument and data
 * header sections and appends a [Data] section decoded from the raw byte buffer, one line per
 * sample, using each channel's reference level and range and a time step taken from the sample
 * period. The caller must fill the headers, channel arrays and data before saving, and
 * GenerateOutput asks whether timestamps use local time or UTC.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ServiceTool.FileHandling
{
    public class ST_MON
    {
        /// <summary>
        /// Filled by the caller with headers, channels and raw bytes before SaveFile is called.
        /// </summary>
        public MonFile file = new MonFile();
        BaseForm _BaseForm;
        /// <summary>
        /// Exceptions from writing the export are recorded in the ErrorLog tool log.
        /// </summary>
        ServiceTool.Logging.log LOG = new Logging.log("ErrorLog");


        public ST_MON(BaseForm frm)
        {
            _BaseForm = frm;
        }

        /// <summary>
        /// Runs on a worker task; only the dialog is moved to the form's thread.
        /// </summary>
        private void threadSaveFile(string serial)
        {

            DialogResult result = DialogResult.Cancel;
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "MON file|*.MON";
            saveFileDialog.Title = "Save MON";
            saveFileDialog.CheckPathExists = true;
            // Suggested name is the current time as yyyyMMdd_HHmm_ followed by the serial.
            saveFileDialog.FileName = DateTime.Now.ToString("yyyyMMdd_HHmm_") + serial;

            // The dialog must be shown on the form's UI thread; Invoke waits until it closes, so
            // result is set before it is checked.
            if (_BaseForm.InvokeRequired)
            {
                _BaseForm.Invoke((MethodInvoker)(() =>
                {
                    result = saveFileDialog.ShowDialog();
                }));
            }
            else
            {
                result = saveFileDialog.ShowDialog();
            }
            // Cancel writes nothing.
            if (result != DialogResult.OK) return;
            try
            {
                // Set before GenerateOutput so the FILENAME line of the general header shows the
                // chosen path.
                file.GeneralHeader.FileName = saveFileDialog.FileName;
                System.IO.StreamWriter sw = new System.IO.StreamWriter(saveFileDialog.FileName, false);
                // Errors from building the output, such as a reference string shorter than ten
                // characters, end in the catch and are logged.
                sw.Write(file.GenerateOutput());
                sw.Close();
            }
            catch (Exception exc)
            {
                LOG.Error(exc.ToString());
            }

        }
        /// <summary>
        /// Returns at once; the dialog and the write happen on a long-running task.
        /// </summary>
        public void SaveFile(string serial)
        {
            Task t = new Task(() => threadSaveFile(serial), TaskCreationOptions.LongRunning);
            t.Start();
        }
    }

    public class MonFile
    {
        public MonGeneralHeader GeneralHeader = new MonGeneralHeader();
        public MonInstrumentHeader InstrumentHeader = new MonInstrumentHeader();
        public MonDataHeader DataHeader = new MonDataHeader();
        public string MonData = "";
        /// <summary>
        /// Fixed size; GenerateOutput decodes the whole buffer, not just the filled part.
        /// </summary>
        public byte[] data = new byte[180000];

        public string GenerateOutput()
        {
            string output = "";

            output += GeneralHeader.GetString();
            output += InstrumentHeader.GetString();
            output += DataHeader.GetString();

            // The channel count comes from the instrument header while reference level and range
            // come from the data header's channels, so both must be filled for that many channels.
            int NumberOfChannels = InstrumentHeader.NumberOfChannels;

            DateTime datetime = DataHeader.DataDateTime;

            // Seconds between samples. The first letter of SamplePeriod is the unit and the rest
            // is the count. T counts tenths of a second, so T5 gives 0.5. S30 gives 30, M5
            // gives 300, H1 gives 3600. An unknown letter or a failed parse leaves 0, so every
            // line gets the same timestamp.
            int timeabove = 0;
            double timeaboveFraction = 0;
            if (InstrumentHeader.SamplePeriod.StartsWith("T"))
            {
                int.TryParse(InstrumentHeader.SamplePeriod.Substring(1), out timeabove);
                // T15 gives 15 % 10 = 5, i.e. 0.5 s, plus 15 / 10 = 1 whole second, so 1.5 s per
                // line.
                timeaboveFraction = (timeabove % 10) / 10.0;
                timeabove = timeabove / 10;
            }
            else if (InstrumentHeader.SamplePeriod.StartsWith("S")) int.TryParse(InstrumentHeader.SamplePeriod.Substring(1), out timeabove);
            else if (InstrumentHeader.SamplePeriod.StartsWith("M"))
            {
                int.TryParse(InstrumentHeader.SamplePeriod.Substring(1), out timeabove);
                timeabove = timeabove * 60;
            }
            else if (InstrumentHeader.SamplePeriod.StartsWith("H"))
            {
                int.TryParse(InstrumentHeader.SamplePeriod.Substring(1), out timeabove);
                timeabove = timeabove * 60 * 60;
            }

            // Three slots, so a channel count above 3 throws in the loop below.
            double[] ReferenceOffset = new double[3] ;
            double[] ReferenceRange = new double[3] ;

            int Datalines = 0;
            string tempStr = "";
            for (int ntemp = 0; ntemp < NumberOfChannels; ntemp++)
            {
                
                // Reference level and range are fixed-width: the first 10 characters hold the
                // number and the remainder the unit. Shorter strings throw. ',' is swapped for '.'
                // before parsing with the invariant culture.
                tempStr = DataHeader.Channels[ntemp].ReferenceLevel.Substring(0, 10).Replace(',','.');
                // TryParse leaves 0 when the number cannot be read; NumberStyles.Float accepts
                // trailing spaces, so "12.5      cm" gives 12.5.
                double.TryParse(tempStr, NumberStyles.Float, CultureInfo.InvariantCulture, out ReferenceOffset[ntemp]);
                tempStr = DataHeader.Channels[ntemp].Range.Substring(0, 10).Replace(',', '.');
                double.TryParse(tempStr, NumberStyles.Float, CultureInfo.InvariantCulture, out ReferenceRange[ntemp]);
            }
            bool LocalTimeFormat = false;


            // Blocks until the user answers.
            if (System.Windows.Forms.MessageBox.Show("Use local time format\r\n(No will use UTC time)", "Time format", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) LocalTimeFormat = true;

            string strData = "";
            int slowdown = 0;
            // Each line consumes two bytes per channel and the loop covers the whole buffer, so
            // there are 90000 lines for one channel, 45000 for two and 30000 for three; all divide
            // 180000 exactly. Zero bytes decode to the reference level.
            for (long i = 0; i < data.Length; )
            {
                Datalines++;
                // Tenths of a second are shown. The UTC branch uses ToUniversalTime, which treats
                // a DateTime of unspecified kind as local time.
                if (LocalTimeFormat) strData += datetime.ToString("yyyy/MM/dd HH:mm:ss.f  ", CultureInfo.InvariantCulture);
                else strData += datetime.ToUniversalTime().ToString("yyyy/MM/dd HH:mm:ss.f  ", CultureInfo.InvariantCulture);
                // The two bytes combine as low + high * 250 (256 - 6), scaled so 30000 equals the
                // full range: bytes 0 and 120 give 30000, which yields Range + ReferenceLevel.
                double channelValue = ReferenceRange[0] * ((uint)(data[i] + (data[i + 1] * 256 - data[i + 1] * 6)) / 30000.0) + ReferenceOffset[0];
                // Right-aligned in 11 characters with one decimal; a comma from the current
                // culture is turned into a point.
                strData += String.Format("{0,11:0.0}", channelValue).Replace(',', '.');
                i += 2;
                if (NumberOfChannels > 1)
                {
                    channelValue = ReferenceRange[1] * ((uint)(data[i] + (data[i + 1] * 256 - data[i + 1] * 6)) / 30000.0) + ReferenceOffset[1];
                    strData += String.Format("{0,11:0.0}", channelValue).Replace(',', '.');
                    i += 2;

                    if (NumberOfChannels > 2)
                    {
                        channelValue = ReferenceRange[2] * ((uint)(data[i] + (data[i + 1] * 256 - data[i + 1] * 6)) / 30000.0) + ReferenceOffset[2];
                        strData += String.Format("{0,11:0.0}", channelValue).Replace(',', '.');
                        i += 2;
                    }
                }

                // Pauses 10 ms once every 1001 lines, about 90 pauses or 0.9 s for 90000 lines.
                if (slowdown > 1000) { slowdown = 0; System.Threading.Thread.Sleep(10); }
                slowdown++;
                datetime = datetime.AddSeconds(timeabove + timeaboveFraction);

                strData += Environment.NewLine;
            }

            // The section starts with the line count, then the lines, and ends with a closing
            // marker without a trailing newline.
            strData = "[Data]" + Environment.NewLine + Datalines + Environment.NewLine + strData;
            strData += "END OF DATA FILE OF DATALOGGER FOR WINDOWS";
            output = output + strData;

            return output;
        }
    }

    public class MonGeneralHeader
    {
        public string Company;
        public string CompStatus;
        public string Date;
        public string Time;
        public string FileName;
        public string CreatedBy;

        /// <summary>
        /// Date uses invariant dd/MM/yyyy; FileName stays null, printed as empty, until
        /// threadSaveFile sets it.
        /// </summary>
        public MonGeneralHeader()
        {
            this.Company = "Quametec S&W";
            this.CompStatus = "Do";
            this.Date = DateTime.Now.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
            this.Time = DateTime.Now.ToString("HH:mm:ss");
            this.CreatedBy = "ALTALIX Quametec BRIDAVAN Service Tool";
        }

        public string GetString()
        {
            string output = "";
            output += "Data file for DataLogger." + Environment.NewLine;
            output += "==============================================================================" + Environment.NewLine;
            output += "COMPANY    : " + Company + Environment.NewLine;
            output += "COMP.STATUS: " + CompStatus + Environment.NewLine;
            output += "DATE       : " + Date + Environment.NewLine;
            output += "TIME       : " + Time + Environment.NewLine;
            output += "FILENAME   : " + FileName + Environment.NewLine;
            output += "CREATED BY : " + CreatedBy + Environment.NewLine;
            output += "==========================    BEGINNING OF DATA     ==========================" + Environment.NewLine;
            return output;
        }
    }

    public class MonInstrumentHeader
    {
        public string InstrumentType;
        public string Status;
        public string SerialNumber;
        public string InstrumentNumber;
        public string Location;
        public string SamplePeriod;
        public string SampleMethod;
        public int NumberOfChannels;

        public MonChannelHeader[] Channels = new MonChannelHeader[3];
        /// <summary>
        /// Needs InstrumentType of at least two characters, a non-null Status and Channels filled
        /// up to NumberOfChannels.
        /// </summary>
        public string GetString()
        {
            string DiverType = "";
            string StatusText = "Unknown =3";

            // The first two characters pick the type label; an unknown code is printed as "Diver="
            // plus that code.
            switch (InstrumentType.Substring(0, 2))
            {
                case "01": DiverType = "D-Diver=1"; break;
                case "04": DiverType = "Sewer=8"; break;
                case "05": DiverType = "Sewer=7"; break;
                case "06": DiverType = "Rainman=9"; break;

                case "07": DiverType = "D-Diver=2"; break;
                case "09": DiverType = "CTD-Diver=4"; break;
                case "10": DiverType = "TD-Diver=3"; break;

                case "11": DiverType = "OTD-Diver=12"; break;
                case "13": DiverType = "CTD-Diver=13"; break;
                case "14": DiverType = "Mini-Diver=14"; break;
                case "15": DiverType = "Micro-Diver=15"; break;

                case "16": DiverType = "Cera-Diver=16"; break;
                case "17": DiverType = "CTD-Diver=17"; break;
                case "18": DiverType = "TD-Diver=19"; break;
                default:
                    DiverType = "Diver=" + InstrumentType.Substring(0, 2);
                    break;
            }
            // Checked case-insensitively in this order; a status matching none keeps "Unknown =3".
            if (Status.ToLower().Contains("started")) StatusText = "Started =0";
            else if (Status.ToLower().Contains("future")) StatusText = "Future Start =1";
            else if (Status.ToLower().Contains("stopped")) StatusText = "Stopped =2";

            string strinst = "";
            strinst += "[Logger settings]" + Environment.NewLine;
            strinst += "  Instrument type         =" + DiverType + Environment.NewLine;
            strinst += "  Status                  =" + StatusText + Environment.NewLine;
            strinst += "  Serial number           =" + SerialNumber + Environment.NewLine;
            strinst += "  Instrument number       =" + InstrumentNumber + Environment.NewLine;
            strinst += "                          =0" + Environment.NewLine;
            strinst += "  Location                =" + Location + Environment.NewLine;
            strinst += "  Sample period           =" + SamplePeriod + Environment.NewLine;
            strinst += "  Sample method           =" + SampleMethod + Environment.NewLine;
            strinst += "  Number of channels      =" + NumberOfChannels + Environment.NewLine;
            for (int i = 0; i < NumberOfChannels; i++)
            {
                strinst += "[Channel " + (i + 1) + "]" + Environment.NewLine;
                strinst += "  Indentification         =" + Channels[i].Indentification + Environment.NewLine;
                strinst += "  Reference level         =" + Channels[i].ReferenceLevel + Environment.NewLine;
                strinst += "  Range                   =" + Channels[i].Range + Environment.NewLine;
                if (i == 0)
                {

                    string MasterLevel = Channels[i].MasterLevel;
                    string Altitude = Channels[i].Altitude;
                    // An empty master level becomes "0" padded to ten characters plus the unit
                    // part of the reference level, e.g. "12.5      cm" gives "0         cm".
                    if (string.IsNullOrEmpty(Channels[i].MasterLevel)) MasterLevel = "0         " + Channels[i].ReferenceLevel.Substring(10);
                    if (string.IsNullOrEmpty(Channels[i].Altitude)) Altitude = "0         m";


                    strinst += "  Master level            =" + MasterLevel + Environment.NewLine;
                    strinst += "  Altitude                =" + Altitude + Environment.NewLine;

                }
            }
            // Two blank lines separate this section from the next.
            strinst += Environment.NewLine + Environment.NewLine;

            return strinst;
        }
    }

    public class MonDataHeader
    {
        public string SerialNumber;
        public string InstrumentNumber;
        public string Location;
        public string SamplePeriod;
        public string SampleMethod;
        public string StartDateTime;
        public string EndDateTime;
        /// <summary>
        /// Start time of the first data line; it is not printed in this section.
        /// </summary>
        public DateTime DataDateTime;
        /// <summary>
        /// Used only for the channel sections here; the data lines use
        /// InstrumentHeader.NumberOfChannels.
        /// </summary>
        public int NumberOfChannels;
        public MonChannelHeader[] Channels = new MonChannelHeader[3];
        public string GetString()
        {
            string strdata = "";
            strdata += "[Series settings]" + Environment.NewLine;
            strdata += "  Serial number           =" + SerialNumber + Environment.NewLine;
            strdata += "  Instrument number       =" + InstrumentNumber + Environment.NewLine;
            strdata += "  Location                =" + Location + Environment.NewLine;
            strdata += "  Sample period           =" + SamplePeriod + Environment.NewLine;
            strdata += "  Sample method           =" + SampleMethod + Environment.NewLine;
            strdata += "  Start date / time       =" + StartDateTime + Environment.NewLine;
            strdata += "  End   date / time       =" + EndDateTime + Environment.NewLine;
            for (int i = 0; i < NumberOfChannels; i++)
            {
                strdata += "[Channel " + (i + 1) + " from data header]" + Environment.NewLine;
                strdata += "  Indentification         =" + Channels[i].Indentification + Environment.NewLine;
                strdata += "  Reference level         =" + Channels[i].ReferenceLevel + Environment.NewLine;
                strdata += "  Range                   =" + Channels[i].Range + Environment.NewLine;
                if (i == 0)
                {
                    // Same defaults as the instrument header: a missing master level takes the
                    // unit after the tenth character of the reference level, a missing altitude
                    // becomes "0         m".
                    if (string.IsNullOrEmpty(Channels[i].MasterLevel)) strdata += "  Master level            =0         " + Channels[i].ReferenceLevel.Substring(10) + Environment.NewLine;
                    else strdata += "  Master level            =" + Channels[i].MasterLevel + Environment.NewLine;
                    if (string.IsNullOrEmpty(Channels[i].Altitude)) strdata += "  Altitude                =0         m" + Environment.NewLine;
                    else strdata += "  Altitude                =" + Channels[i].Altitude + Environment.NewLine;
                }
            }

            strdata += Environment.NewLine + Environment.NewLine;

            return strdata;
        }
    }
}
