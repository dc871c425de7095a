using System;
using System.Globalization;
using System.IO.Ports;
using System.Linq;
using System.Text;

namespace ServiceTool
{
    /// <summary>
    /// Rebuilds the logger memory from 128-byte blocks received in order. The header is parsed
    /// once, after the header blocks are in.
    /// </summary>
    public class LoggerMemory
    {
        private int NrOfChannels = 0;
        private int StartAdresData;
        public int NrOfMeasurements;
        private int NrOfMemoryBlocks = 0;
        private int NrOfMemoryBlocksForHeader = 0;
        private int NrOfMemoryBlocksReaded = 0;

        /// <summary>
        /// Holds at most 1406 whole blocks (1406 * 128 = 179968). The next block would run past the
        /// end and make BlockCopy throw.
        /// </summary>
        public byte[] MemoryData = new byte[180000];
        public DateTime StartDateTime = new DateTime();
        public DateTime StopDateTime = new DateTime();

        public LoggerMemory(int nrOfChannels)
        {
            // Reset must run first because it zeroes StartAdresData, which is computed after it.
            Reset();

            NrOfChannels = nrOfChannels;
            // Header is 112 bytes plus 84 per channel. For example, 2 channels put data at 280.
            StartAdresData = 112 + (NrOfChannels * 84);

            // Adding 64 rounds to the nearest block: (280 + 64) / 128 = 2. Parsing waits until
            // more than this many blocks are read, 3 blocks = 384 bytes.
            NrOfMemoryBlocksForHeader = (StartAdresData + 64) / 128;
        }

        private void Reset()
        {
            Array.Clear(MemoryData, 0, MemoryData.Length);
            StartAdresData = 0;
            NrOfMeasurements = 0;
            NrOfMemoryBlocks = 0;
            NrOfMemoryBlocksReaded = 0;
            StartDateTime = new DateTime();
            StopDateTime = new DateTime();
        }
        private string AsciiToString(byte[] data)
        {
            return System.Text.Encoding.ASCII.GetString(data, 0, data.Length);
        }

        private int AsciiToNr(byte[] data)
        {
            int result;
            // Text that is not a number gives 0, since TryParse leaves result 0 on failure.
            int.TryParse(System.Text.Encoding.ASCII.GetString(data, 0, data.Length), out result);
            return result;
        }
        /// <summary>
        /// Add received data, keep track of the properties
        /// </summary>
        /// <param name="data">Received data</param>
        /// <param name="adres">Address in the memory</param>
        /// <returns></returns>
        public bool AddData(byte[] data, out int adres)
        {
            bool result = false;

            // Always copies exactly 128 bytes, so shorter data throws. The block is stored and
            // counted before the end-marker check.
            Buffer.BlockCopy(data, 0, MemoryData, NrOfMemoryBlocksReaded * 128, 128);
            NrOfMemoryBlocksReaded++;
            // adres is the byte offset of the next block to request.
            adres = 0;

            // A 0xFD byte anywhere in the block stops reading.
            if (Array.IndexOf(data, (byte)0xFD) >= 0)
            {
                result = false;
                System.Windows.Forms.MessageBox.Show("End marker found!", "",
                                System.Windows.Forms.MessageBoxButtons.OK,
                                System.Windows.Forms.MessageBoxIcon.Information);
                return result;
            }

            //Header buffers readed
            if (NrOfMemoryBlocksReaded > NrOfMemoryBlocksForHeader)
            {
                //Last header buffer readed?
                if (NrOfMemoryBlocks == 0)
                {
                    // The three ASCII fields end right at the data start: 13 bytes of interval,
                    // then 17 bytes stop time, then 17 bytes start time.
                    byte[] t_meetInterval = MemoryData.Skip(StartAdresData - 53).Take(13).ToArray();
                    byte[] t_stopDateTime = MemoryData.Skip(StartAdresData - 36).Take(17).ToArray();
                    byte[] t_startDateTime = MemoryData.Skip(StartAdresData - 17).Take(17).ToArray();

                    // Two-digit days, hours, minutes and seconds at offsets 0, 3, 6 and 9. For
                    // example, 0, 1, 30, 0 gives 5400 seconds.
                    int meetInterval = AsciiToNr(t_meetInterval.Take(2).ToArray()) * 86400 +
                                            AsciiToNr(t_meetInterval.Skip(3).Take(2).ToArray()) * 3600 +
                                            AsciiToNr(t_meetInterval.Skip(6).Take(2).ToArray()) * 60 +
                                            AsciiToNr(t_meetInterval.Skip(9).Take(2).ToArray());

                    // Seconds, minutes and hours sit at 0, 3 and 6, and the date parts at 9, 12
                    // and 15, day first. Unreadable text throws FormatException.
                    string stringDate = AsciiToString(t_startDateTime.Skip(9).Take(2).ToArray()) + "-" +
                                        AsciiToString(t_startDateTime.Skip(12).Take(2).ToArray()) + "-" +
                                        AsciiToString(t_startDateTime.Skip(15).Take(2).ToArray()) + " " +
                                        AsciiToString(t_startDateTime.Skip(6).Take(2).ToArray()) + ":" +

                                        AsciiToString(t_startDateTime.Skip(3).Take(2).ToArray()) + ":" +
                                        AsciiToString(t_startDateTime.Take(2).ToArray());
                    StartDateTime = DateTime.ParseExact(stringDate, "dd-MM-yy HH:mm:ss", CultureInfo.InvariantCulture);

                    stringDate = AsciiToString(t_stopDateTime.Skip(9).Take(2).ToArray()) + "-" +
                                 AsciiToString(t_stopDateTime.Skip(12).Take(2).ToArray()) + "-" +
                                 AsciiToString(t_stopDateTime.Skip(15).Take(2).ToArray()) + " " +
                                 AsciiToString(t_stopDateTime.Skip(6).Take(2).ToArray()) + ":" +

                                 AsciiToString(t_stopDateTime.Skip(3).Take(2).ToArray()) + ":" +
                                 AsciiToString(t_stopDateTime.Take(2).ToArray());
                    StopDateTime = DateTime.ParseExact(stringDate, "dd-MM-yy HH:mm:ss", CultureInfo.InvariantCulture);

                    TimeSpan collectedTime = new TimeSpan(StopDateTime.Ticks - StartDateTime.Ticks);

                    // Counts both endpoints, so a 3600 s span at a 600 s interval gives 7.
                    NrOfMeasurements = (int)(collectedTime.TotalSeconds / meetInterval) + 1;
                    //Calculate Data Blocks volume (with channels index byte multiplier - 2)
                    NrOfMemoryBlocks = (StartAdresData + NrOfMeasurements * 2 * NrOfChannels + 64) / 128;
                }

                // Returning false ends the download. Reading continues until the block count
                // reaches NrOfMemoryBlocks.
                if ((NrOfMemoryBlocks >= 0) && (NrOfMemoryBlocksReaded <= NrOfMemoryBlocks))
                {
                    result = true;
                    adres = NrOfMemoryBlocksReaded * 128;
                }
            }
            else
            {
                // Still within the header, so the next block is always requested.
                result = true;
                adres = NrOfMemoryBlocksReaded * 128;
            }

            return result;
        }
    }
}
