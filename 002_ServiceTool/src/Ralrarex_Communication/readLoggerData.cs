/*
 * Reads one logger on a numbered port as a chain of requests and replies. start sends the first
 * requests through BaseForm.LoggerRequest. processData picks each reply by its three-character
 * code at bytes 3 to 5 and may send further requests. The status reply sets the route. SDI loggers
 * go through RALRAREX requests and end with measurements written to a CSV file. Others read
 * channel settings and then page through logger memory 128 bytes at a time, ending in an ST_MON
 * file. The running and portnumber fields gate which replies are handled, and stop ends a run and
 * hides its progress indicator.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;


using static ServiceTool.Ralrarex_Communication.Ralrarex;
using ServiceTool;
using ServiceTool.FileHandling;


namespace ServiceTool.Ralrarex_Communication
{
    public class readLoggerData
    {
        /// <summary>
        /// Form that sends the logger requests and owns the per-port progress indicators.
        /// </summary>
        BaseForm _BaseForm;
        /// <summary>
        /// 1-based port of the current run; replies from other ports are ignored.
        /// </summary>
        int portnumber;
        string modemSerial;
        /// <summary>
        /// False before start and after stop, so late replies are ignored.
        /// </summary>
        bool running;
        Logger logger;
        /// <summary>
        /// Buffer for the memory dump, created only on the non-SDI path when the status reply
        /// arrives.
        /// </summary>
        LoggerMemory LogMem;
        ST_MON monFile;

        /// <summary>
        /// CSV collector for the SDI path; null means no SDI measurement read is in progress.
        /// </summary>
        Data sensorCsvData;

        public readLoggerData(BaseForm frm, string mdmSerial)
        {

            _BaseForm = frm;

            running = false;
            modemSerial = mdmSerial;
            // start replaces this, so each run fills a fresh file object.
            monFile = new ST_MON(_BaseForm);
        }

        public void start(int port)
        {


            // A new Logger per run, so values from an earlier run do not carry over.
            logger = new Logger(port);
            monFile = new ST_MON(_BaseForm);


            portnumber = port;
            running = true;

            // These requests are only sent here; their replies come back through processData in
            // separate calls.
            _BaseForm.LoggerRequest(portnumber,GetCommands.Serial);
            _BaseForm.LoggerRequest(portnumber, GetCommands.Location);
            _BaseForm.LoggerRequest(portnumber, GetCommands.SampleRate);
            _BaseForm.LoggerRequest(portnumber, GetCommands.Status);


            // Ports are 1-based and the indicator array is 0-based, so port 1 uses element 0.
            _BaseForm.gui.setVisible(_BaseForm.pbReadingLoggerData[portnumber-1], true);
        }

        public void stop()
        {
            running = false;
            _BaseForm.gui.setVisible(_BaseForm.pbReadingLoggerData[portnumber - 1], false);
        }

        public void processData(uint port, byte[] data, uint length)
        {
            if (!running)
                return;

            // The uint port is compared with the int field as numbers, so only the port given to
            // start is handled.
            if(port != portnumber)
                return;

            // Six bytes are the minimum to read the reply code at indices 3 to 5.
            if (data == null || data.Length < 6)
                return;


            // Both F24 and N24 replies are treated as the serial reply.
            if ((data[3] == 'F' && data[4] == '2' && data[5] == '4') || (data[3] == 'N' && data[4] == '2' && data[5] == '4'))
            {
                //write serial to header
                logger.setSerialInstrument(data);

                // Two ASCII digits at bytes 18 and 19, e.g. "02" gives 2; Int32.Parse throws if
                // they are not digits.
                monFile.file.DataHeader.NumberOfChannels = Int32.Parse(System.Text.Encoding.ASCII.GetString(data.Skip(18).Take(2).ToArray()));
                monFile.file.DataHeader.SerialNumber = logger.getSerial();
                // 19 ASCII characters starting at byte 23.
                monFile.file.DataHeader.InstrumentNumber = System.Text.Encoding.ASCII.GetString(data.Skip(23).Take(19).ToArray());

                monFile.file.InstrumentHeader.NumberOfChannels = Int32.Parse(System.Text.Encoding.ASCII.GetString(data.Skip(18).Take(2).ToArray()));
                monFile.file.InstrumentHeader.SerialNumber = logger.getSerial();
                // Two ASCII characters at bytes 20 and 21.
                monFile.file.InstrumentHeader.InstrumentType = System.Text.Encoding.ASCII.GetString(data.Skip(20).Take(2).ToArray());


            }
            else if (data[3] == 'L' && data[4] == '1' && data[5] == '4')
            {
                logger.setLocation(data);
            }
            else if (data[3] == 'S' && data[4] == '3')
            {
                // Only bytes 3 and 4 are checked for this code.
                logger.setSamplePeriod(data);
            }
            else if (data[3] == '#' && data[4] == '1' && data[5] == '4')
            {
                logger.setStatus(data);


                // The status reply splits the read. SDI loggers go on through RALRAREX requests,
                // whose replies start with 0x83. Others request their channel settings and then a
                // memory dump from address "00000".
                if (logger.getIsSDI())
                {
                    _BaseForm.LoggerRequest(portnumber, GetCommands.RALRAREX_GetHeader);
                    _BaseForm.LoggerRequest(portnumber, GetCommands.RALRAREX_GetPreheat);
                    _BaseForm.LoggerRequest(portnumber, GetCommands.RALRAREX_GetAllwaysOn);

                }
                else
                {
                    // Any channel count other than 2 takes the 3-channel request set and memory
                    // layout.
                    if (logger.getNrOfChannels() == 2)
                    {
                        LogMem = new LoggerMemory(2);

                        // The 2-channel set asks only for CH1 and CH2_3 settings; the i, r and t
                        // replies are then put in channel 2.
                        _BaseForm.LoggerRequest(portnumber, GetCommands.Identification_CH1);
                        _BaseForm.LoggerRequest(portnumber, GetCommands.Identification_CH2_3);
                        _BaseForm.LoggerRequest(portnumber, GetCommands.Reference_CH1);
                        _BaseForm.LoggerRequest(portnumber, GetCommands.Reference_CH2_3);
                        _BaseForm.LoggerRequest(portnumber, GetCommands.Range_CH1);
                        _BaseForm.LoggerRequest(portnumber, GetCommands.Range_CH2_3);

                    }
                    else
                    {
                        LogMem = new LoggerMemory(3);

                        _BaseForm.LoggerRequest(portnumber, GetCommands.Identification_CH1);
                        _BaseForm.LoggerRequest(portnumber, GetCommands.Identification_CH2);
                        _BaseForm.LoggerRequest(portnumber, GetCommands.Identification_CH2_3);
                        _BaseForm.LoggerRequest(portnumber, GetCommands.Reference_CH1);
                        _BaseForm.LoggerRequest(portnumber, GetCommands.Reference_CH2);
                        _BaseForm.LoggerRequest(portnumber, GetCommands.Reference_CH2_3);
                        _BaseForm.LoggerRequest(portnumber, GetCommands.Range_CH1);
                        _BaseForm.LoggerRequest(portnumber, GetCommands.Range_CH2);
                        _BaseForm.LoggerRequest(portnumber, GetCommands.Range_CH2_3);

                    }

                    _BaseForm.LoggerRequest(portnumber, GetCommands.DateTime);
                    _BaseForm.LoggerRequest(portnumber, GetCommands.MasterLevel);
                    _BaseForm.LoggerRequest(portnumber, GetCommands.SampleMethod);
                    // The memory read starts at address "00000", five ASCII characters; each M80
                    // reply then asks for the next address.
                    _BaseForm.LoggerRequest(portnumber, GetCommands.Measurements, System.Text.Encoding.ASCII.GetBytes("00000"));

                }
            }
            else if (data[3] == 'M' && data[4] == '8' && data[5] == '0')
            {

                int NextCounter = 0;

                // Bytes 7 to 134 of the reply, 128 in all, go into the memory buffer; a true
                // result sends NextCounter as the next address, a false one ends the read.
                if (LogMem.AddData(data.Skip(7).Take(128).ToArray(), out NextCounter))
                {
                    // Five uppercase hex digits padded with zeros, e.g. 128 gives "00080".
                    char[] val = NextCounter.ToString("X5").ToCharArray();

                    byte[] address = new byte[val.Length];

                    // Copies each ASCII character into a byte for the request.
                    for (int i = 0; i < val.Length; i++)
                        address[i] = (byte)val[i];

                    _BaseForm.LoggerRequest(portnumber, GetCommands.Measurements, address);

                }
                else
                {

                    // The channel count sets both the raw data size (2 bytes per channel per
                    // measurement, from offset 280) and the header offsets used below.
                    int numChan;
                    numChan = logger.getNrOfChannels();
                    //saves Rawdata
                    monFile.file.data = LogMem.MemoryData.Skip(280).Take(LogMem.NrOfMeasurements * 2 * logger.getNrOfChannels()).ToArray();
                    //Save Identification in header
                    monFile.file.DataHeader.Location = System.Text.Encoding.ASCII.GetString(LogMem.MemoryData.Skip(3).Take(20).ToArray());
                    // Fixed memory header: location at 3 to 22, serial at 23 to 38, instrument
                    // number at 39 to 58, then one 84-byte block per channel from offset 59.
                    monFile.file.DataHeader.SerialNumber = System.Text.Encoding.ASCII.GetString(LogMem.MemoryData.Skip(23).Take(16).ToArray());
                    monFile.file.DataHeader.InstrumentNumber = System.Text.Encoding.ASCII.GetString(LogMem.MemoryData.Skip(39).Take(20).ToArray());
                    //ch1
                    monFile.file.DataHeader.Channels[0].Indentification = System.Text.Encoding.ASCII.GetString(LogMem.MemoryData.Skip(59).Take(20).ToArray());
                    // Within a channel block: identification 20 bytes, reference level 16, range
                    // 16.
                    monFile.file.DataHeader.Channels[0].ReferenceLevel = System.Text.Encoding.ASCII.GetString(LogMem.MemoryData.Skip(79).Take(16).ToArray());
                    monFile.file.DataHeader.Channels[0].Range = System.Text.Encoding.ASCII.GetString(LogMem.MemoryData.Skip(95).Take(16).ToArray());
                    // Channel 2's block starts at 59+84 = 143 and channel 3's at 143+84 = 227.
                    if (numChan>1)
                    {
                        //ch2
                        monFile.file.DataHeader.Channels[1].Indentification = System.Text.Encoding.ASCII.GetString(LogMem.MemoryData.Skip(143).Take(20).ToArray());
                        monFile.file.DataHeader.Channels[1].ReferenceLevel = System.Text.Encoding.ASCII.GetString(LogMem.MemoryData.Skip(163).Take(16).ToArray());
                        monFile.file.DataHeader.Channels[1].Range = System.Text.Encoding.ASCII.GetString(LogMem.MemoryData.Skip(179).Take(16).ToArray());
                        if (numChan > 2)
                        {
                            //ch3
                            monFile.file.DataHeader.Channels[2].Indentification = System.Text.Encoding.ASCII.GetString(LogMem.MemoryData.Skip(227).Take(20).ToArray());
                            monFile.file.DataHeader.Channels[2].ReferenceLevel = System.Text.Encoding.ASCII.GetString(LogMem.MemoryData.Skip(247).Take(16).ToArray());
                            monFile.file.DataHeader.Channels[2].Range = System.Text.Encoding.ASCII.GetString(LogMem.MemoryData.Skip(263).Take(16).ToArray());
                        }
                    }
                    // The sample period follows the last channel block, e.g. 2 channels give
                    // offset 2*84+59 = 227; the sample method is 13 bytes further on.
                    monFile.file.DataHeader.SamplePeriod = System.Text.Encoding.ASCII.GetString(LogMem.MemoryData.Skip(numChan * 84 + 59).Take(13).ToArray());
                    monFile.file.DataHeader.SampleMethod = System.Text.Encoding.ASCII.GetString(LogMem.MemoryData.Skip(numChan * 84 + 72).Take(4).ToArray());
                    // Seconds come first in this format, e.g. "05:30:14 21/03/19".
                    monFile.file.DataHeader.StartDateTime = LogMem.StartDateTime.ToString("ss:mm:HH dd/MM/yy");
                    monFile.file.DataHeader.EndDateTime = LogMem.StopDateTime.ToString("ss:mm:HH dd/MM/yy");
                    monFile.file.DataHeader.DataDateTime = LogMem.StartDateTime;
                    monFile.file.InstrumentHeader.NumberOfChannels = numChan;
                    monFile.file.InstrumentHeader.SerialNumber = System.Text.Encoding.ASCII.GetString(LogMem.MemoryData.Skip(23).Take(16).ToArray());
                    monFile.file.InstrumentHeader.InstrumentNumber = System.Text.Encoding.ASCII.GetString(LogMem.MemoryData.Skip(39).Take(20).ToArray());
                    monFile.file.InstrumentHeader.InstrumentType = logger.getType().ToString();
                    monFile.file.InstrumentHeader.Status = logger.getStatus();
                    monFile.file.InstrumentHeader.Location = logger.getLocation();
                    monFile.file.InstrumentHeader.SamplePeriod = logger.getSamplePeriod();

                    monFile.file.InstrumentHeader.SampleMethod = logger.getSampleMethod();



                    // The file is saved under the serial read from logger memory, which replaces
                    // the serial from the F24/N24 reply.
                    monFile.SaveFile(monFile.file.InstrumentHeader.SerialNumber);

                    // The memory read is finished, so the run ends and its indicator is hidden.
                    stop();
                }

                
            }
            else if ((data[3] == 'I' && data[4] == '1' && data[5] == '4'))
            {
                // I, J and i carry the identification of channel 1, channel 2 and the last
                // channel.
                int chNr = 0; //ch1
                logger.setChannelIdentification(data, chNr);
                monFile.file.InstrumentHeader.Channels[chNr].Indentification = logger.getChannelIdentification(chNr);
            }
            else if ((data[3] == 'J' && data[4] == '1' && data[5] == '4'))
            {
                int chNr = 1; //ch2
                logger.setChannelIdentification(data, chNr);
                monFile.file.InstrumentHeader.Channels[chNr].Indentification = logger.getChannelIdentification(chNr);
            }
            else if ((data[3] == 'i' && data[4] == '1' && data[5] == '4'))
            {
                int chNr;
                // On 3-channel loggers i is channel 3; otherwise it fills channel 2, which the
                // 2-channel request set asks for through CH2_3.
                if (logger.getNrOfChannels() == 3)
                    chNr = 2; //ch3
                else
                    chNr = 1; //ch2


                logger.setChannelIdentification(data, chNr);
                monFile.file.InstrumentHeader.Channels[chNr].Indentification = logger.getChannelIdentification(chNr);
            }
            else if ((data[3] == 'R' && data[4] == '1' && data[5] == '0'))
            {
                int chNr = 0; //ch1
                logger.setChannelReference(data, chNr);
                monFile.file.InstrumentHeader.Channels[chNr].ReferenceLevel = logger.getChannelReference(chNr);
            }
            else if ((data[3] == 'q' && data[4] == '1' && data[5] == '0'))
            {
                int chNr = 1; //ch2
                logger.setChannelReference(data, chNr);
                monFile.file.InstrumentHeader.Channels[chNr].ReferenceLevel = logger.getChannelReference(chNr);
            }
            else if ((data[3] == 'r' && data[4] == '1' && data[5] == '0'))
            {
                // Same mapping as i: r is channel 3 on 3-channel loggers, otherwise channel 2.
                int chNr;
                if (logger.getNrOfChannels() == 3)
                    chNr = 2; //ch3
                else
                    chNr = 1; //ch2

                logger.setChannelReference(data, chNr);
                monFile.file.InstrumentHeader.Channels[chNr].ReferenceLevel = logger.getChannelReference(chNr);
            }
            else if ((data[3] == 'T' && data[4] == '1' && data[5] == '0'))
            {
                int chNr = 0; //ch1
                logger.setChannelRange(data, chNr);
                monFile.file.InstrumentHeader.Channels[chNr].Range = logger.getChannelRange(chNr);
            }
            else if ((data[3] == 'X' && data[4] == '1' && data[5] == '0'))
            {
                int chNr = 1; //ch2
                logger.setChannelRange(data, chNr);
                monFile.file.InstrumentHeader.Channels[chNr].Range = logger.getChannelRange(chNr);
            }
            else if ((data[3] == 't' && data[4] == '1' && data[5] == '0'))
            {
                // Same mapping for the range: t is channel 3 on 3-channel loggers, otherwise
                // channel 2.
                int chNr;
                if (logger.getNrOfChannels() == 3)
                    chNr = 2; //ch3
                else
                    chNr = 1; //ch2

                logger.setChannelRange(data, chNr);
                monFile.file.InstrumentHeader.Channels[chNr].Range = logger.getChannelRange(chNr);
            }
            else if ((data[3] == 'W' && data[4] == '1' && data[5] == '0'))
            {
                logger.setMasterlevel(data);
                // The master level is stored on the first channel only.
                monFile.file.InstrumentHeader.Channels[0].MasterLevel = logger.getMasterlevel();
            }
            else if (data[3] == 'Q' && data[4] == '1' && data[5] == '0')
            {
                logger.setAltitude(data);
                // The altitude is stored on the first channel only.
                monFile.file.InstrumentHeader.Channels[0].Altitude = logger.getAltitude();
            }
            else if (data[3] == 0x83 && data.Length > 7)
            {
                // In replies starting with 0x83, byte 7 gives the reply type: R for
                // identification, T or U for measurements.
                if (data[7] == 'R') //Type
                {
                    logger.setIdentificationSDI(data);


                    // A CSV is started only when a sensor is reported and at least one channel is
                    // known; otherwise the run stops after a message.
                    if (logger.getSensorConnectedSDI() && logger.getNrOfChannels() > 0)
                    {

                        String newLine = "";
                        // Header lines are semicolon-separated key/value pairs, in the same format
                        // as the CSV rows.
                        newLine += "Modem Serial:;" + this.modemSerial + Environment.NewLine;
                        newLine += "Logger port (1..6):;" + portnumber + Environment.NewLine;
                        newLine += "Logger Serial:;" + logger.getIdentificationSDI() + Environment.NewLine;
                        newLine += "Logger Location:;" + logger.getLocation() + Environment.NewLine + " ";

                        

                        // Created only here, so T or U replies before an R reply are ignored by
                        // the null check below.
                        sensorCsvData = new Data(logger.getNrOfChannels());

                        sensorCsvData.addHeader(newLine);


                        //Get First Measurement
                        _BaseForm.LoggerRequest(portnumber, GetCommands.RALRAREX_GetMeasurements);


                    }
                    else
                    {
                        MessageBox.Show("No sensor found at this port", "No sensor", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        stop();
                    }
                }
                else if ((data[7] == 'T' || data[7] == 'U')) //Measurements
                {
                    // After a finished read the field is null, so further measurement replies do
                    // nothing.
                    if (sensorCsvData != null)
                    {
                        // A true result asks for the next measurement; false means none are left
                        // and the CSV is saved.
                        if (sensorCsvData.AddMeasurementsSDI(data))
                        {
                            //Get next measurement
                            _BaseForm.LoggerRequest(portnumber, GetCommands.RALRAREX_GetNextMeasurements);

                        }
                        else
                        {
                            //No new Measurements

                            // Configure save file dialog box



                            string csvData = sensorCsvData.getCsvString();

                            SaveFileDialog saveFileDialog1 = new SaveFileDialog();

                            // Cleared before the dialog opens, so replies that arrive while it is
                            // open do not add to the finished data.
                            sensorCsvData = null;

                            string filter = "CSV file (*.csv)|*.csv| All Files (*.*)|*.*";
                            saveFileDialog1.Filter = filter;



                            System.IO.StreamWriter writer = null;

                            if (_BaseForm.InvokeRequired == true)
                            {
                                // A dialog must be shown on the UI thread; when this runs
                                // elsewhere the save is marshalled there, and filter is reused to
                                // hold the chosen path.
                                _BaseForm.Invoke((MethodInvoker)delegate
                                {
                               
                                    // Show save file dialog box
                                    if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                                    {
                                        // Result = true                                    
                                        filter = saveFileDialog1.FileName;

                                        // Save Sensor CSV file
                                        writer = new System.IO.StreamWriter(filter);
       
                                        writer.Write(csvData);

                                        writer.Close();
                                        // The run stops only after a successful save.
                                        stop();

                                    }

                                });
                            }
                            else
                            {
                                // Show save file dialog box
                                if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                                {
                                    // Result = true                                    
                                    filter = saveFileDialog1.FileName;

                                    // Save Sensor CSV file
                                    writer = new System.IO.StreamWriter(filter);

                                    writer.Write(csvData);

                                    writer.Close();
                                    // Same save path as the Invoke branch, taken when already on
                                    // the UI thread.
                                    stop();

                                }
                            }

                        }
                    }
                }
            }
        }
    }
}
