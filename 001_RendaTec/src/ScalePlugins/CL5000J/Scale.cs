/*
 * Polls a scale over a binary protocol on a background thread, using the raw Stream with no
 * reader. Each pass writes a fixed request frame and skips input up to the reply header bytes 0x57
 * 0x4E. It then reads 40 more bytes and decodes the status flags and a 32-bit weight scaled by a
 * decimal-places byte. SetStream stops the old thread, sets a 200 ms read timeout and starts
 * ThreadProc. Any failure sets the shared reading to null and the next request follows at once.
 * GetWeightInfo returns a clone taken under m_sync.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;

namespace RendaTec.ScalePlugins.CL5000J
{
    public class Scale : IScale
    {
        #region Fields

        private readonly object m_sync = new object();

        private Thread m_thread;

        private bool m_terminating;

        /// <summary>
        /// The stream given to SetStream itself. Disposing it in SetStream closes the caller's
        /// stream.
        /// </summary>
        private Stream m_source;

        /// <summary>
        /// Because this starts as an empty instance, GetWeightInfo returns a clone of a default
        /// WeightInfo, not null, until SetStream is first called.
        /// </summary>
        private WeightInfo m_weightInfo = new WeightInfo();
        #endregion
        #region Properties

        /// <summary>
        /// Gets an unique id of plugin object
        /// </summary>
        public Guid Id
        {
            get
            {
                return new Guid("{A1B654BC-37B6-49C1-A3EE-BA7416AF2D26}");
            }
        }
        #endregion

        #region IScale implementation

        /// <summary>
        /// Gets friendly name
        /// </summary>
        /// <returns>Friendly name</returns>
        public string GetFriendlyName()
        {
            return "CAS CL5000J";
        }

        /// <summary>
        /// Gets weight info snapshot. Thread saves a clone
        /// </summary>
        /// <returns>Weight info object or null if data is missing</returns>
        public WeightInfo GetWeightInfo()
        {
            lock (m_sync)
            {
                return m_weightInfo == null ? null : (WeightInfo)m_weightInfo.Clone();
            }
        }

        /// <summary>
        /// Sets stream
        /// </summary>
        /// <param name="stream"></param>
        public void SetStream(Stream stream)
        {
            // The old thread is not joined. After the stream is disposed, Abort is tried if the
            // thread is still alive, and any error from that is only logged.
            if (m_thread != null)
            {
                m_terminating = true;
                m_source.Dispose();

                try
                {
                    if (m_thread.IsAlive)
                    {
                        m_thread.Abort();
                    }
                }
                catch (Exception e)
                {
                    BSLogs.Logger.Error(e.Message);
                }
            }

            lock (m_sync)
            {
                m_weightInfo = null;
            }

            if (stream != null)
            {
                m_source = stream;
                // Only a read timeout is set, so a write that blocks has no limit here.
                m_source.ReadTimeout = 200;

                m_thread = new Thread(ThreadProc);
                m_terminating = false;
                m_thread.Start();
            }
        }

        #endregion

        #region Private methods
        /// <summary>
        /// Converts data array to string for loggings
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        private string BytesToStringForLogger(byte[] bytes)
        {
            // Writes each byte as two hex digits with a trailing separator; for example { 0x0A,
            // 0xFF } gives "0x0A, 0xFF, ".
            StringBuilder sb = new StringBuilder();
            foreach (byte value in bytes)
            {
                sb.Append(String.Format("0x{0:X2}, ", value));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Thread procedure
        /// </summary>
        private void ThreadProc()
        {
            BSLogs.Logger.Trace(String.Format("{0} plugin. Thread started", GetFriendlyName()));

            // A new instance is filled for every reading and is handed to m_weightInfo itself;
            // GetWeightInfo returns clones, so callers never see it change.
            WeightInfo weightInfo = new WeightInfo();
            
            byte checkSum = 0xa0;            

            // The frame is built once and sent unchanged on every pass, so the checksum value
            // placed in it is never recomputed.
            byte[] requestData =
                new byte[] 
                { 
                    0x52, 
                    0x4e, 
                    0x00, 0x00, 0x00, 0x00, 
                    0x2c, 
                    0x00, 0x00, 
                    0x3a, 0x3a, 
                    checkSum,                    
                    0x0d 
                };

            while (!m_terminating)
            {
                try
                {
                    // A failed write clears the reading and retries at once. The loop has no
                    // sleep, so the pace is set by how fast writes fail or replies arrive.
                    m_source.Write(requestData, 0, requestData.Length);
                    m_source.Flush();
                }
                catch (Exception ex)
                {
                    BSLogs.Logger.Error(ex);
                    BSLogs.Logger.Info("Write");
                    lock(m_sync)
                    {
                        m_weightInfo = null;
                    }
                    continue;
                }

                try
                {
                    int headerByte;
                    // Bytes are discarded until 0x57 arrives. A -1 means end of stream and throws
                    // EndOfStreamException. That exception is caught below, so the loop sends a
                    // new request instead of ending.
                    while ((headerByte = m_source.ReadByte()) != 0x57)
                    {
                        if (headerByte == -1)
                        {
                            throw new EndOfStreamException();
                        }
                    }
                    // The byte right after 0x57 must be 0x4E. If it is not, the exception clears
                    // the reading and a new request is sent.
                    if (m_source.ReadByte() != 0x4e)
                    {
                        throw new FormatException("bad request");
                    }

                    const int READ_DATA_COUNT = 40;

                    byte[] data = new byte[READ_DATA_COUNT];
                    int readBytes = 0;

                    // Read may return fewer bytes than asked for, so reading continues until all
                    // 40 have arrived. A return of 0 means end of stream.
                    while (readBytes != data.Length)
                    {
                        int count = m_source.Read(data, readBytes, data.Length - readBytes);
                        if (count == 0)
                        {
                            throw new EndOfStreamException();
                        }
                        readBytes += count;
                    }

                    byte[] weightData = new byte[2];
                    Array.Copy(data, 5, weightData, 0, 2);

                    weightInfo = new WeightInfo();
                    // Offsets are within the 40 bytes after the header. Index 9 zero means stable,
                    // otherwise unstable. Index 10 zero means gross, otherwise net. Index 12 zero
                    // means kg, otherwise Unknown. Index 13 is the number of decimal places.
                    weightInfo.StableState = data[9] == 0 ? StableState.Stable : StableState.Unstable;
                    weightInfo.WeightType = data[10] == 0 ? WeightType.Gross : WeightType.Net;
                    weightInfo.WeightUnit = data[12] == 0 ? WeightUnit.kg : WeightUnit.Unknown;
                    int decimalStep = data[13];

                    byte[] tempArray = new byte[4];
                    Array.Copy(data, 20, tempArray, 0, tempArray.Length);

                    // Bytes 20–23 are read as a signed Int32 in the machine's byte order. Example
                    // on a little-endian machine: D2 04 00 00 gives 1234, and with data[13] = 2
                    // the weight is 1234 / 100 = 12.34.
                    int weight = BitConverter.ToInt32(tempArray, 0);
                    double pow = Math.Pow(10.0, (double)decimalStep);

                    // The division is done in double and converted to decimal. A very large
                    // decimal-places byte makes pow infinite and the weight 0.
                    weightInfo.Weight = (decimal)((double)weight / pow);

                    lock(m_sync)
                    {
                        m_weightInfo = weightInfo;
                    }
                }
                catch (TimeoutException)
                {
                    // A timeout on any of the reads above lands here. It clears the reading, and
                    // the next pass writes a new request.
                    BSLogs.Logger.Error(String.Format("{0} plugin. Timeout", GetFriendlyName()));
                    
                    lock(m_sync)
                    {
                        m_weightInfo = null;
                    }
                }
                catch (Exception ex)
                {
                    BSLogs.Logger.Error(ex);
                    BSLogs.Logger.Info("Read");

                    lock(m_sync)
                    {
                        m_weightInfo = null;
                    }
                }
            }
        }
        #endregion
    }
}
