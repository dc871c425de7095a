/*
 * Reads a board's status log from the device and turns its records into text lines. start selects
 * the parameter numbers for the chosen board and queues a control write followed by reads of the
 * start address, end address and buffer size. It then launches updateStatusLog on a long-running
 * task. addMessageReceived receives each reply, stores the three values and works out which
 * 1024-byte blocks of the device's ring buffer cover the log. It then requests those blocks one at
 * a time and appends the wanted bytes to logdata.data. Meanwhile updateStatusLog scans that
 * growing buffer for records, checks and decodes them per board, and adds each as a line to
 * LogMessages. When it finishes it refreshes the log-file combo box. getLogFiles and getModemLog
 * read stored lines back as table rows.
 */
using ServiceTool.FileHandling;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using static ServiceTool.ModemLog.ModemStatusLog;

namespace ServiceTool.ModemLog
{
    public class ModemStatusLog
    {
        /// <summary>
        /// Spaces are removed in the constructor, and this value is passed to modem_log when a read
        /// starts.
        /// </summary>
        private string SerialNumber;

        private param_ids param_id;
        private log_data logdata;

        private BaseForm _BaseForm;
        private bool started;

        private STATUSLOG_BOARD selected_board;

        /// <summary>
        /// Created anew by each start; it stays null until the first start, and getLogFiles handles
        /// that case.
        /// </summary>
        private modem_log LogMessages;

        private int min = 0;
        private int max = 0;

        /// <summary>
        /// Text for a nonzero result byte in a COMMAND record, indexed by that byte; index 0 is
        /// covered by the "OK" entry.
        /// </summary>
        private string[] resultcodes = { "OK", "Error", "Timeout", "Checksum", "Service button", "SIM", "PIN", "Backoffice Down", "Buffer overflow", "Authentication", "Modem auto detect", "EOD", "DNSlookup"};

        /// <summary>
        /// Called as (bytes expected, parse offset, true) while records are parsed, and as (100, 0,
        /// false) when reading stops or finishes.
        /// </summary>
        private Action<int, int, bool> callback = null;

        public enum STATUSLOG_BOARD
        {
            MAINBOARD,
            EXTENSIONBOARD
        }

        /// <summary>
        /// StatuslogStart is the parameter number of block 0 of the log buffer, so block n is
        /// requested as StatuslogStart + n.
        /// </summary>
        private struct param_ids
        {
            public uint StatuslogControl;
            public uint StatuslogStartAddr;
            public uint StatuslogEndAddr;
            public uint StatuslogBufferSize;
            public uint StatuslogStart;
        }

        /// <summary>
        /// Addresses are byte offsets into the device ring buffer of statuslogBufferSize bytes, and
        /// blocks are 0x400 (1024) bytes each. statuslogIndex is the number of bytes copied into
        /// data so far.
        /// </summary>
        private struct log_data
        {
            public int statuslogStartAddr;
            public int statuslogEndAddr;
            public int statuslogBufferSize;

            public int statuslogCurrentBlock;
            public int statuslogNrOfBlocksExpected;
            public int statuslogNrOfBlocksReceived;

            public int statuslogIndex;

            public int statuslogStartBlock;
            public int statuslogStartBlockOffset;
            public int statuslogEndBlock;
            public int statuslogEndBlockOffset;
            public int statuslogLastBlock;

            /// <summary>
            /// Stays -1 until the buffer-size reply arrives; updateStatusLog's loop exits
            /// immediately only when this is 0.
            /// </summary>
            public int statuslogBytesExpected;   

            public byte[] data;
        }

        public ModemStatusLog(BaseForm form, string serial_number)
        {
            _BaseForm = form;
            started = false;
            SerialNumber = serial_number.Replace(" ", "");
        }

        public void start(STATUSLOG_BOARD board, Action<int, int, bool> callbackFunction)
        {
            selected_board= board;

            param_id = new param_ids();
            // A 1 MiB receive buffer; any copy that would run past its end stops the transfer
            // instead.
            logdata.data = new byte[0x100000];
            logdata.statuslogIndex = 0;

            callback = callbackFunction;

            switch (board)
            {
                case STATUSLOG_BOARD.MAINBOARD:
                    param_id.StatuslogControl = 0XEFF4;
                    param_id.StatuslogStartAddr = 0XEFF0;
                    param_id.StatuslogEndAddr = 0XEFF1;
                    param_id.StatuslogBufferSize = 0XEFF6;
                    param_id.StatuslogStart = 0XE000;
                    break;

                case STATUSLOG_BOARD.EXTENSIONBOARD:
                    param_id.StatuslogControl = 0XB304;
                    param_id.StatuslogStartAddr = 0XB300;
                    param_id.StatuslogEndAddr = 0XB301;
                    param_id.StatuslogBufferSize = 0XB306;
                    param_id.StatuslogStart = 0XB200;
                    break;

            }

                
            // Must be set before the requests are queued, because addMessageReceived drops every
            // reply while started is false.
            started = true;

            // Control is written with 2 before reading, and updateStatusLog writes 1 once it is
            // done.
            _BaseForm.AddMessageToQueue(param_id.StatuslogControl, new byte[] { 2 });
            // Queued in this order because the block calculation runs on the buffer-size reply and
            // uses the start and end addresses stored from the two earlier replies.
            _BaseForm.AddMessageToQueue(param_id.StatuslogStartAddr);
            _BaseForm.AddMessageToQueue(param_id.StatuslogEndAddr);
            _BaseForm.AddMessageToQueue(param_id.StatuslogBufferSize);

            logdata.statuslogBytesExpected = -1;

            LogMessages = new modem_log(selected_board.ToString(), SerialNumber);

            // The parser runs alongside the transfer, working on whatever bytes addMessageReceived
            // has copied so far.
            new Task(() => updateStatusLog(), TaskCreationOptions.LongRunning).Start();
        }

        /// <summary>
        /// Clearing started lets updateStatusLog parse the bytes already received and then leave
        /// its loop.
        /// </summary>
        public void stop()
        {
            started = false;
            if (callback != null)
                callback(100, 0, false);
        }
        
        public void addMessageReceived(uint msgParameter, byte[] msgData, uint msgLength)
        {
            if (!started)
                return;

            // Each value is a big-endian 32-bit number at offset 3 of msgData. It is reversed so
            // BitConverter reads it correctly on a little-endian host; for example, bytes 00 00 12
            // 34 give 0x1234.
            if (msgParameter == param_id.StatuslogStartAddr)
            {
                byte[] tempArray = new byte[4];
                System.Buffer.BlockCopy(msgData, 3, tempArray, 0, 4);
                logdata.statuslogStartAddr = (int)BitConverter.ToUInt32(tempArray.Take(4).Reverse().ToArray(), 0);


            }
            else if (msgParameter == param_id.StatuslogEndAddr)
            {
                byte[] tempArray = new byte[4];
                System.Buffer.BlockCopy(msgData, 3, tempArray, 0, 4);
                logdata.statuslogEndAddr = (int)BitConverter.ToUInt32(tempArray.Take(4).Reverse().ToArray(), 0);

            }
            else if (msgParameter == param_id.StatuslogBufferSize)
            {
                byte[] tempArray = new byte[4];
                System.Buffer.BlockCopy(msgData, 3, tempArray, 0, 4);
                logdata.statuslogBufferSize = (int)BitConverter.ToUInt32(tempArray.Take(4).Reverse().ToArray(), 0);

                logdata.statuslogIndex = 0;

                // Example: start address 0x1234 gives block 4 at offset 0x234; end address 0x1A00
                // gives block 6 at offset 0x200, which is then raised to 7 so the partly filled
                // block is read.
                logdata.statuslogStartBlock = logdata.statuslogStartAddr / 0x400;
                logdata.statuslogStartBlockOffset = logdata.statuslogStartAddr % 0x400;

                logdata.statuslogEndBlock = logdata.statuslogEndAddr / 0x400;
                logdata.statuslogEndBlockOffset = logdata.statuslogEndAddr % 0x400;

                if (logdata.statuslogEndBlockOffset > 0)
                    logdata.statuslogEndBlock++;

                // The number of whole blocks in the ring buffer; block requests wrap back to block
                // 0 on reaching it.
                logdata.statuslogLastBlock = logdata.statuslogBufferSize / 0x400;

                if (logdata.statuslogEndAddr >= logdata.statuslogStartAddr)
                {
                    // No wrap: with the example above, 7 - 4 = 3 blocks and 0x1A00 - 0x1234 =
                    // 0x7CC bytes are expected.
                    logdata.statuslogNrOfBlocksExpected = (logdata.statuslogEndBlock - logdata.statuslogStartBlock);
                    logdata.statuslogNrOfBlocksReceived = 0;

                    logdata.statuslogBytesExpected = logdata.statuslogEndAddr - logdata.statuslogStartAddr;
                }
                else
                {
                    // Wrapped log: the blocks from the start block to the buffer end, plus blocks
                    // 0 up to the end block. With a 0x4000 buffer (16 blocks), start 0x3C10 (block
                    // 15) and end 0x500 (block 2 after rounding up), this is 2 + 1 = 3 blocks and
                    // 0x500 + 0x3F0 = 0x8F0 bytes.
                    logdata.statuslogNrOfBlocksExpected = (logdata.statuslogEndBlock + (logdata.statuslogLastBlock - logdata.statuslogStartBlock));
                    logdata.statuslogNrOfBlocksReceived = 0;

                    logdata.statuslogBytesExpected = (logdata.statuslogEndAddr + (logdata.statuslogBufferSize - logdata.statuslogStartAddr));
                }

                // The block index is turned into its parameter number, and only this first block
                // is requested here; each later one is requested after the previous one is copied.
                logdata.statuslogCurrentBlock = (int)param_id.StatuslogStart + logdata.statuslogStartBlock;
                _BaseForm.AddMessageToQueue((uint)logdata.statuslogCurrentBlock);

            }
            else if (msgParameter >= param_id.StatuslogStart)
            {
                // Replies for block parameters beyond statuslogLastBlock + statuslogStartBlock
                // past StatuslogStart are ignored.
                if (((long)logdata.statuslogLastBlock + logdata.statuslogStartBlock) < msgParameter - param_id.StatuslogStart)
                    return;
            

                // Only the block currently awaited is used, so duplicate or stale block replies
                // are dropped without sending another request.
                if (msgParameter == logdata.statuslogCurrentBlock)
                {
                    int start = 0;
                    int bytes_to_copy = 0x400;

                    logdata.statuslogNrOfBlocksReceived++;

                    // For the first block, the bytes before the start offset are skipped; with
                    // offset 0x234, 0x1CC bytes are copied from msgData offset 3 + 0x234.
                    if ((msgParameter == param_id.StatuslogStart + logdata.statuslogStartBlock) && (logdata.statuslogNrOfBlocksReceived == 1))
                    {
                        start = logdata.statuslogStartBlockOffset;
                        bytes_to_copy = 0x400 - start;
                    }
                    else if ((logdata.statuslogEndBlockOffset > 0) && (msgParameter == param_id.StatuslogStart + logdata.statuslogEndBlock - 1) && ((logdata.statuslogNrOfBlocksExpected == 1) || (logdata.statuslogNrOfBlocksReceived > 1)))
                    {
                        bytes_to_copy = logdata.statuslogEndBlockOffset - start;
                    }

                    // When msgLength is shorter than the bytes wanted, nothing is copied and the
                    // next block is not requested.
                    if (msgLength >= bytes_to_copy)
                    {
                        // If any offset or length is out of range for msgData or logdata.data, the
                        // whole transfer ends through stop rather than copying.
                        if ((start < 0) || (bytes_to_copy < 0) ||
                            (msgData == null) || ((long)msgData.Length < 3L + start + bytes_to_copy) ||
                            ((long)logdata.statuslogIndex + bytes_to_copy > logdata.data.Length))
                        {
                            stop();
                            return;
                        }

                        // The block payload starts at offset 3 of msgData, the same offset used
                        // for the address replies.
                        System.Buffer.BlockCopy(msgData, 3 + start, logdata.data, logdata.statuslogIndex, bytes_to_copy);
                        logdata.statuslogIndex += bytes_to_copy;

                        // Once every expected block has been copied, stop ends the transfer, and
                        // updateStatusLog then drains the remaining bytes.
                        if (logdata.statuslogNrOfBlocksReceived >= logdata.statuslogNrOfBlocksExpected)
                        {
                            stop();
                        }
                        else
                        {
                            logdata.statuslogCurrentBlock++;
                            // Wraps from the last whole block back to block 0 of the ring buffer,
                            // as the wrapped case above expects.
                            if (logdata.statuslogCurrentBlock >= param_id.StatuslogStart + ((long)logdata.statuslogLastBlock))
                            {
                                logdata.statuslogCurrentBlock = (int)param_id.StatuslogStart;
                            }
                            _BaseForm.AddMessageToQueue((uint)logdata.statuslogCurrentBlock);

                            // This 50 ms pause runs on the thread that delivered the reply, after
                            // the next block request is queued.
                            Thread.Sleep(50);
                        }
                    }
                }
            }
            
        }

        /// <summary>
        /// Before any start, the file list comes from a modem_log created with empty names.
        /// </summary>
        public string[] getLogFiles()
        {
            if (LogMessages == null)
                return new modem_log("", "").getFileList();

            return LogMessages.getFileList();
        }

        public LogMessagesTableRow[] getModemLog(string filename)
        {
            string[] log = new modem_log("", "").getFile(filename);
            LogMessagesTableRow[] r = new LogMessagesTableRow[log.Length - 1];

            for (int i = 1; i < log.Length; i++)
            {
                try
                {
                    string[] s = log[i].Split(';');
                    r[i - 1] = new LogMessagesTableRow(DateTime.Parse(s[0]), int.Parse(s[1]), int.Parse(s[2]), s[3].Replace("[newline]", Environment.NewLine)) { Index = i };
                }
                catch { }
            }

            return r;
        }

        /// <summary>
        /// Runs on its own task while addMessageReceived fills logdata.data; start is the parse
        /// offset into that buffer. A record has an 11-byte header (length, magic, 32-bit time,
        /// retry count, type), then data, then a 2-byte CRC, with all multi-byte fields big-endian.
        /// </summary>
        private void updateStatusLog()
        {
            int start = 0;
            int count;

            // Parsing continues while the transfer runs or unparsed bytes remain, and exits at
            // once when bytesExpected is 0.
            while ((started || start < logdata.statuslogIndex) && logdata.statuslogBytesExpected !=0)
            {
                if (start + 11 <= logdata.statuslogIndex)
                {
                    count = 11;

                    if (callback != null)
                        callback(logdata.statuslogBytesExpected, start, true);


                    byte[] recordheader = logdata.data.Skip(start).Take(count).ToArray();

                    // For example, header bytes 00 20 give a 32-byte record holding 32 - 13 = 19
                    // data bytes.
                    int recordLength = ((recordheader[0] << 8) + recordheader[1]);

                    // On the extension board the length field leaves out the 13 header and CRC
                    // bytes, so they are added here.
                    if (selected_board == STATUSLOG_BOARD.EXTENSIONBOARD)
                        recordLength += 13;

                    // While the transfer is still running, an incomplete record is simply retried
                    // on the next pass. Once stopped it can never complete, so parsing jumps to
                    // the end.
                    if (start + recordLength <= logdata.statuslogIndex)
                    {
                        // A length outside 13 to 256 or a wrong magic value moves the scan forward
                        // 2 bytes to look for the next record start.
                        if ((recordLength >= 13) && (recordLength <= 256))
                        {
                            uint magic = ((uint)recordheader[2] << 8) + recordheader[3];
                            if (magic == 0XF4BE)
                            {
                                // The stored CRC is the record's last two bytes. The computed CRC
                                // covers every byte before them, starts from zero and is XORed
                                // with 0xDEAD before the two are compared.
                                ushort received_crc = BitConverter.ToUInt16(logdata.data.Skip(start + recordLength - 2).Take(2).Reverse().ToArray(), 0);
                                ServiceTool.MIVOTO.CRC_CITT crc = new ServiceTool.MIVOTO.CRC_CITT(ServiceTool.MIVOTO.InitialCrcValue.Zeros);
                                ushort calculated_crc = crc.ComputeChecksum(logdata.data.Skip(start).Take(recordLength - 2).ToArray(), 0, recordLength - 2);
                                calculated_crc ^= 0xDEAD;

                                // Extension-board records are accepted even when the CRC does not
                                // match.
                                if ((received_crc == calculated_crc) || (selected_board == STATUSLOG_BOARD.EXTENSIONBOARD))
                                {
                                    string message = "";

                                    uint timeCode = BitConverter.ToUInt32(recordheader.Skip(4).Take(4).Reverse().ToArray(), 0);
                                    int retryCount = recordheader[8];
                                    int recordType = (recordheader[9] << 8) + recordheader[10];

                                    byte[] tempDataBytes = logdata.data.Skip(start + count).Take(recordLength - 13).ToArray();

                                    if (selected_board == STATUSLOG_BOARD.MAINBOARD)
                                        message = getMessageMain(recordType, tempDataBytes);
                                    else
                                        message = getMessageExtensionboard(recordType, tempDataBytes);

                                    // The time is seconds since 1970-01-01 in local time. Fields
                                    // are joined with ';', which getModemLog splits on when
                                    // reading the lines back.
                                    LogMessages.add(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Local).AddSeconds(timeCode).ToString() + ";" + retryCount.ToString() + ";" + recordType.ToString() + ";" + message);

                                }
                                else
                                {
                                    // On a CRC mismatch this adds to the recordLength step below,
                                    // so a 32-byte record moves start forward 34 bytes.
                                    start += 2;
                                }

                                start += recordLength;
                            }
                            else
                            {
                                start += 2;
                            }
                        }
                        else
                        {
                            start += 2;
                        }
                    }
                    else if (!started)
                    {
                        // Once stopped, the remaining bytes cannot form a full record, so start
                        // jumps to the end and the loop can exit.
                        start = logdata.statuslogIndex;
                    }

                }
                else if (!started)
                {
                    // Fewer than 11 bytes remain after the transfer stopped, so the loop is ended
                    // the same way.
                    start = logdata.statuslogIndex;
                }
            }

            string[] logFileList = getLogFiles();

            // Polls for a file list up to five times at 250 ms intervals, about 1.25 s in total,
            // until at least one file appears.
            for (int retry = 0; (retry < 5) && (logFileList.Length == 0); retry++)
            {
                Thread.Sleep(250);
                logFileList = getLogFiles();
            }

            // Both branches do the same UI work; the first one runs it on the form's thread when
            // called from this task.
            if (_BaseForm.InvokeRequired)
            {
                _BaseForm.Invoke(new MethodInvoker(() =>
                {
                    _BaseForm.cmbLogfile.Items.Clear();

                    if (logFileList.Length > 0)
                    {
                        _BaseForm.cmbLogfile.Items.AddRange(logFileList);
                        _BaseForm.refreshDisplay(_BaseForm.ActiveDisplay);
                        // Selects the last file in the list.
                        _BaseForm.cmbLogfile.SelectedIndex = logFileList.Length - 1;
                    }

                    // Writes control value 1 after reading, matching the 2 written in start.
                    _BaseForm.AddMessageToQueue(param_id.StatuslogControl, new byte[] { 1 });
                    _BaseForm.gui.setText(_BaseForm.btnReadLogMessages, "Read log");
                }));
            }
            else
            {
                _BaseForm.cmbLogfile.Items.Clear();

                if (logFileList.Length > 0)
                {
                    _BaseForm.cmbLogfile.Items.AddRange(logFileList);
                    _BaseForm.refreshDisplay(_BaseForm.ActiveDisplay);
                    _BaseForm.cmbLogfile.SelectedIndex = logFileList.Length - 1;
                }

                _BaseForm.AddMessageToQueue(param_id.StatuslogControl, new byte[] { 1 });
                _BaseForm.gui.setText(_BaseForm.btnReadLogMessages, "Read log");
            }

            if (callback != null)
                callback(100, 0, false);

            Console.WriteLine("Update status log done");
        }

        public void setFilter(int _min, int _max)
        {
            min = _min;
            max = _max;
        }

        /// <summary>
        /// The record type picks the layout. For type 1, the first two bytes form a code shown as
        /// four hex digits plus a label, and bytes from index 2 follow in hex. For example, 00 11
        /// F5 gives "0011, Signal quality: -11, F5".
        /// </summary>
        private string getMessageMain(int recordType, byte[] tempDataBytes)
        {
            string message = "";

            switch (recordType)
            {
                case 0x0001: //POWER ON RESET
                    uint temp_por = ((uint)(tempDataBytes[0] << 8) + tempDataBytes[1]);
                    message = temp_por.ToString("X4");
                    switch (temp_por)
                    {
                        case 0x0001:
                            message += ", Power-On-Reset,";
                            break;

                        case 0x0002:
                            message += ", Internal Reset,";
                            break;

                        case 0x0003:
                            message += ", Restart status log,";
                            break;

                        case 0x0004:
                            message += ", Stop status log,";
                            break;

                        case 0x0005:
                            message += ", Open session (backoffice),";
                            break;

                        case 0x0006:
                            message += ", Open session (service),";
                            break;

                        case 0x0007:
                            message += ", Open session (retry),";
                            break;

                        case 0x0008:
                            message += ", Close session (backoffice),";
                            break;

                        case 0x0009:
                            message += ", Close session (service),";
                            break;

                        case 0x000A:
                            message += ", Error: Session failed (backoffice),";
                            break;

                        case 0x000B:
                            message += ", Internal error: Baro sensor failed,";
                            break;

                        case 0x000C:
                            message += ", Internal error: Current gauge sensor failed,";
                            break;

                        case 0x000D:
                            message += ", Wireless module auto-detection,";
                            break;

                        case 0x000E:
                            message += ", Internal error: Wireless module mismatch,";
                            break;

                        case 0x000F:
                            message += ", Internal error: Operator storage out of memory,";
                            break;

                        case 0x0010:
                            message += ", Selecting new operator,";
                            break;

                        case 0x0011:
                            // The third byte is read as signed, so 0xF5 shows as -11.
                            message += ", Signal quality: " + ((sbyte)tempDataBytes[2]) + ",";
                            break;

                        case 0x0012:
                            message += ", Internal error: Powerdown failed,";
                            break;

                        case 0x0013:
                            message += ", Internal error: Low power failed,";
                            break;

                        case 0x0014:
                            message += ", Internal error: Stack alarm,";
                            break;

                        case 0x0015:
                            message += ", Software initiates reset,";
                            break;

                        case 0x0016:
                            message += ", Serial number,";
                            break;

                        case 0x0017:
                            message += ", Session successful (backoffice),";
                            break;

                        case 0x0018:
                            message += ", Session aborted (backoffice) due to service button,";
                            break;

                        case 0x0019:
                            message += ", Connection setup duration,";
                            break;
                        case 0x001A:
                            message += ", Connection socket duration,";
                            break;
                        case 0x001B:
                            message += ", Modem power down failed,";
                            break;
                        case 0x0100:
                            message += ", State: Disconnected,";
                            break;

                        case 0x0101:
                            message += ", State: Start powerup,";
                            break;

                        case 0x0102:
                            message += ", State: Completed powerup,";
                            break;

                        case 0x0103:
                            message += ", State: Completed basic init,";
                            break;

                        case 0x0104:
                            message += ", State: Modem identification failed,";
                            break;

                        case 0x0105:
                            message += ", State: Modem identification succeeded,";
                            break;
                        case 0x0106:
                            message += ", State: Query SIM status,";
                            break;

                        case 0x0107:
                            message += ", State: Enter PIN,";
                            break;

                        case 0x0108:
                            message += ", State: SIM activated,";
                            break;

                        case 0x0109:
                            message += ", State: Select operator,";
                            break;

                        case 0x010A:
                            message += ", State: Search active operators,";
                            break;

                        case 0x010B:
                            message += ", State: Scan found operators,";
                            break;
                        case 0x010C:
                            message += ", State: Select best operator,";
                            break;

                        case 0x010D:
                            message += ", State: Select default operator,";
                            break;

                        case 0x010E:
                            message += ", State: Operator selection completed,";
                            break;

                        case 0x010F:
                            message += ", State: Await network registration,";
                            break;

                        case 0x0110:
                            message += ", State: Network registration completed,";
                            break;
                        case 0x0111:
                            message += ", State: Configure APN,";
                            break;

                        case 0x0112:
                            message += ", State: Activate APN,";
                            break;

                        case 0x0113:
                            message += ", State: APN activation completed,";
                            break;

                        case 0x0114:
                            message += ", State: Configure TCP/IP socket,";
                            break;

                        case 0x0115:
                            message += ", State: Open TCP/IP socket,";
                            break;

                        case 0x0116:
                            message += ", State: Await TCP/IP socket connection,";
                            break;

                        case 0x0117:
                            message += ", State: TCP/IP socket connected,";
                            break;

                        case 0x0118:
                            message += ", State: SignIn transmitted,";
                            break;

                        case 0x0119:
                            message += ", State: Processing commands,";
                            break;
                        case 0x011A:
                            message += ", State: Closing TCP/IP socket,";
                            break;

                        case 0x011B:
                            message += ", State: Disconnecting,";
                            break;

                        case 0x0201:
                            message += ", Error: SIM error,";
                            break;

                        case 0x0202:
                            message += ", Error: PIN code error,";
                            break;

                        case 0x0203:
                            message += ", Error: TCP/IP socket open error,";
                            break;

                        case 0x0204:
                            message += ", Error: TCP/IP socket remotely closed,";
                            break;
                        case 0x0205:
                            message += ", Error: DNS Host Name resolution failed,";
                            break;

                    }

                    for (int i = 2; i < tempDataBytes.Length; i++)
                        message = message + " " + tempDataBytes[i].ToString("X2");
                    break;

                // Byte 0 is the result (0 or a resultcodes index), and bytes 1-2 are the retry
                // count, shown as OK when 0xFFFF. Bytes from index 3 up to but not including the
                // last five are then shown in hex; with 10 data bytes that is indices 3 and 4.
                case 0x0002: //COMMAND
                    if (tempDataBytes[0] == 0)
                        message += "OK, ";
                    else
                        message += "Error: " + resultcodes[tempDataBytes[0]] + ", ";

                    uint retries = ((uint)(tempDataBytes[1] << 8) + tempDataBytes[2]);

                    if (retries == 0xFFFF)
                        message += "OK, ";
                    else
                        message += retries.ToString() + ", ";

                    if ((tempDataBytes.Length - 5) > 0)
                    {
                        for (int i = 3; i < (tempDataBytes.Length - 5); i++)
                        {
                            message = message + " " + tempDataBytes[i].ToString("X2");
                        }
                    }
                    break;

                // Bytes 0-1 form a command shown with at least two hex digits (0x0102 shows as
                // "102"), followed by ASCII text from index 2, leaving out the last two bytes.
                case 0x0003: //SIM RESPONSE
                    uint cmd = ((uint)(tempDataBytes[0] << 8) + tempDataBytes[1]);
                    message = cmd.ToString("X2") + ", ";

                    if ((tempDataBytes.Length - 4) > 0)
                        message += System.Text.Encoding.ASCII.GetString(tempDataBytes, 2, tempDataBytes.Length - 4);
                    break;

                // With at least 2 bytes, byte 0 chooses Send (0) or Receive. A status from byte 1
                // is added only when there are more than 3 bytes, and all bytes from index 2 are
                // then shown in hex.
                case 0x0004: //TCPIP DATA
                    if ((tempDataBytes.Length - 2) >= 0)
                    {
                        if (tempDataBytes[0] == 0)
                        {
                            message += "Send";
                        }
                        else
                        {
                            message += "Receive";
                        }

                        if ((tempDataBytes.Length - 2) > 1)
                        {
                            if (tempDataBytes[1] == 0)
                            {
                                message += " OK,";
                            }
                            else
                            {
                                message = message + " Error: " + tempDataBytes[1].ToString("X2") + ",";
                            }
                        }

                        for (int i = 2; i < tempDataBytes.Length; i++)
                            message = message + " " + tempDataBytes[i].ToString("X2");
                    }
                    else
                    {
                        for (int i = 0; i < tempDataBytes.Length; i++)
                            message = message + " " + tempDataBytes[i].ToString("X2");
                    }
                    break;
                // Any other record type shows all its data bytes in hex.
                default:
                    for (int i = 0; i < tempDataBytes.Length; i++)
                        message = message + " " + tempDataBytes[i].ToString("X2");
                    break;
            }

            return message;
        }

        /// <summary>
        /// Only types 0x0100 and 0x0101 are decoded, each from a 16-bit event code in bytes 0-1,
        /// with codes not listed shown as unknown. Bytes from index 2 are then shown in hex, so a
        /// stop reason read from bytes 2-3 appears both as text and in that hex tail.
        /// </summary>
        private string getMessageExtensionboard(int recordType, byte[] tempDataBytes)
        {
            string message = "";

            switch (recordType)
            {
                case 0x0100: //EAI Event Log
                    uint event_code = ((uint)(tempDataBytes[0] << 8) + tempDataBytes[1]);
                    message = event_code.ToString("X4");

                    switch (event_code)
                    {
                        case 0:
                            message = message + ", NULL, ";
                            break;
                            
                        case 1:
                            message = message + ", Power-On, ";
                            break;

                        case 2:
                            message = message + ", Time change, ";
                            break;

                        case 3:
                            message = message + ", I2C issue, ";
                            break;

                        case 4:
                            message = message + ", Flash Write issue, ";
                            break;

                        default:
                            message = message + ", unknown, ";
                            break;
                    }

                    for (int i = 2; i < tempDataBytes.Length; i++)
                        message = message + " " + tempDataBytes[i].ToString("X2");
                    break;

                case 0x0101: //EAI Status Log
                    uint event_code2 = ((uint)(tempDataBytes[0] << 8) + tempDataBytes[1]);
                    message = event_code2.ToString("X4");

                    switch (event_code2)
                    {
                        case 0:
                            message = message + ", NULL, ";
                            break;

                        case 1:
                            message = message + ", New sensor type selected, ";
                            break;

                        case 2:
                            message = message + ", Logging started, ";
                            break;

                        case 3:
                            message = message + ", Logging stopped, reason: ";
                            // A stop reason not listed here adds nothing after "reason: ".
                            switch (((uint)(tempDataBytes[2] << 8) + tempDataBytes[3]))
                            {
                                case 0: 
                                    message = message + "E+ stop command";
                                    break;

                                case 1:
                                    message = message + "Ext shutdown";
                                    break;
                                case 2:
                                    message = message + "Sensor changed";
                                    break;
                                case 3:
                                    message = message + "Sensor type changed";
                                    break;
                                case 4:
                                    message = message + "No sensor";
                                    break;
                                case 5:
                                    message = message + "Flash write error";
                                    break;
                            }
                            break;

                        case 4:
                            message = message + ", Measurement missed, ";
                            break;

                        case 5:
                            message = message + ", Sample interval changed, ";
                            break;

                        default:
                            message = message + ", unknown, ";
                            break;
                    }

                    for (int i = 2; i < tempDataBytes.Length; i++)
                        message = message + " " + tempDataBytes[i].ToString("X2");
                    break;

                // Other types are labelled as unknown, and all their data bytes follow in hex.
                default:
                    message += "Unknown record type, ";
                    for (int i = 0; i < tempDataBytes.Length; i++)
                        message = message + " " + tempDataBytes[i].ToString("X2");
                    break;

            }
            return message;
        }
        
    }
}
