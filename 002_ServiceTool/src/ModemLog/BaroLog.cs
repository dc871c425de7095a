/*
 * Downloads a barometer log from a modem through the form's message queue and hands the decoded
 * rows to the form. start resets the shared download state and queues the requests, then
 * addMessageReceived is fed each reply. For Prime modems it stores the log settings and keeps
 * requesting numbered chunks until the expected record count is reached. Other modems return the
 * whole log in one fixed-size reply. Both paths decode big-endian fields into BaroLogTableRow
 * entries, drop out-of-range readings and pass the array to fillBaroLog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;


namespace ServiceTool.ModemLog
{
    public class BaroLog
    {
        private BaseForm _BaseForm;
        private bool started;

        /// <summary>
        /// Download state shared between start and the replies; -1 marks a value not yet received.
        /// </summary>
        private struct log
        {
            public List<byte> data;
            public int requiredRecords;
            public int receivedRecords;

            public int interval;
            public int enable;
            public int startTime;
            public int firstRec;
            public int lastRec;
        }

        private log _log;

        /// <summary>
        /// Queue order matters: the reply to 117 computes requiredRecords from firstRec, so 116 is
        /// queued first. Chunk 128 comes last so the record count is known before chunk data
        /// arrives.
        /// </summary>
        public void start( BaseForm.ModemTypes modemtype, BaseForm form)
        {
            _BaseForm = form;
            started = true;

            _log.data = new List<byte>();
            _log.interval = -1;
            _log.enable = -1;
            _log.startTime = -1;
            _log.firstRec = -1;
            _log.lastRec = -1;

            _log.requiredRecords = -1;
            _log.receivedRecords = 0;

            _BaseForm.AddMessageToQueue(113);
            _BaseForm.AddMessageToQueue(114);
            if (modemtype == BaseForm.ModemTypes.Prime)
            {
                _BaseForm.AddMessageToQueue(115);
                _BaseForm.AddMessageToQueue(116);
                _BaseForm.AddMessageToQueue(117);
                _BaseForm.AddMessageToQueue(128);
            }
            else
            {
                _BaseForm.AddMessageToQueue(112);
            }
        }

        /// <summary>
        /// Ignored until start has run. In every reply the payload starts after the first three
        /// bytes, and multi-byte fields are reversed so BitConverter reads them as big-endian on a
        /// little-endian machine.
        /// </summary>
        public void addMessageReceived(uint msgParameter, byte[] msgData, uint msgLength)
        {
            if (!started) return;

            if (msgParameter == 113)
            {
                _log.interval = BitConverter.ToInt32(msgData.Skip(3).Take(4).Reverse().ToArray(), 0);
            }
            else if (msgParameter == 114)
            {
                _log.enable = msgData[3];
            }
            else if (msgParameter == 115)
            {
                _log.startTime = BitConverter.ToInt32(msgData.Skip(3).Take(4).Reverse().ToArray(), 0);
            }
            else if (msgParameter == 116)
            {
                _log.firstRec = BitConverter.ToInt16(msgData.Skip(3).Take(2).Reverse().ToArray(), 0);
            }
            else if (msgParameter == 117)
            {
                _log.lastRec = BitConverter.ToInt16(msgData.Skip(3).Take(2).Reverse().ToArray(), 0);
                // Example: firstRec 10 and lastRec 110 give 100 records to fetch.
                _log.requiredRecords = _log.lastRec - _log.firstRec;
            }
            else if (msgParameter >= 128 && msgParameter <= 159)
            {
                // Each chunk holds at most 1024 bytes, or 64 records. Example: 100 required
                // records take 1024 bytes (64 records) from chunk 128, then (100-64)*16 = 576
                // bytes (36 records) from chunk 129, which completes the log.
                int availableBytes = (_log.requiredRecords - _log.receivedRecords) * 16; // one record is 16 bytes
                if (availableBytes > 1024) availableBytes = 1024;

                _log.data.AddRange(msgData.Skip(3).Take(availableBytes));
                _log.receivedRecords += availableBytes / 16;

                if (_log.receivedRecords >= _log.requiredRecords)
                {
                    // baro log download is compleet, process data;
                    BaroLogTableRow[] data = new BaroLogTableRow[_log.receivedRecords];

                    // Each 16-byte record holds seconds since 1970 in local time, then
                    // temperature, then pressure; its last four bytes are not read. A record with
                    // temperature outside -4000..8500 or pressure outside 1000..120000 leaves its
                    // slot null.
                    for (int index = 0; index < _log.data.Count; index += 16)
                    {
                        var time = new DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Local).AddSeconds(BitConverter.ToInt32(_log.data.Skip(index).Take(4).Reverse().ToArray(), 0));
                        var temp = BitConverter.ToInt32(_log.data.Skip(index + 4).Take(4).Reverse().ToArray(), 0);
                        var press = BitConverter.ToInt32(_log.data.Skip(index + 8).Take(4).Reverse().ToArray(), 0);

                        if (temp >= (-40*100) && temp <= (85*100) && press >= (1*1000) && press <= (120*1000))
                        {
                            data[index / 16] = new BaroLogTableRow(time, temp, press);
                        }
                    }
                    _BaseForm.fillBaroLog(data);
                }
                else
                {
                    // Requests the next chunk number; the handled range 128 to 159 allows 32
                    // chunks.
                    _BaseForm.AddMessageToQueue(msgParameter + 1);
                }
            }
            else if (msgParameter == 112)
            {
                // The reply must carry 85 records of 12 bytes after the three leading bytes, 1023
                // bytes in all. A shorter reply is ignored and nothing is filled.
                if (msgData.Length >= (12 * 85 + 3))
                {
                    BaroLogTableRow[] data = new BaroLogTableRow[85];

                    for (int index = 0; index < (12 * 85); index += 12)
                    {
                        var time = new DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Local).AddSeconds(BitConverter.ToInt32(msgData.Skip(3 + index).Take(4).Reverse().ToArray(), 0));
                        var temp = BitConverter.ToInt32(msgData.Skip(3 + index + 4).Take(4).Reverse().ToArray(), 0);
                        var press = BitConverter.ToInt32(msgData.Skip(3 + index + 8).Take(4).Reverse().ToArray(), 0);
                        if (temp >= (-40 * 100) && temp <= (85 * 100) && press >= (1 * 1000) && press <= (120 * 1000))
                        {
                            data[index / 12] = new BaroLogTableRow(time, temp, press);
                        }
                    }
                    _BaseForm.fillBaroLog(data);
                }
            }

        }
    }
}
