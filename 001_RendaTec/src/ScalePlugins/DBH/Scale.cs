/*
 * Polls a scale with a two-step exchange on a background thread. It writes 0x05 and reads one
 * status byte. Only when that byte is 6 does it write 0x11 and read exactly 15 bytes as ASCII.
 * Those bytes are parsed into stability, sign, weight and unit. A StringBuilder records each step
 * and is logged on failures. Timeouts clear the reading only after more than 100 of them.
 * SetStream joins the old thread for up to 5 s, sets a 200 ms read timeout and starts a new one.
 * GetWeightInfo returns a clone under m_sync.
 */
using BSLogs;
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

namespace RendaTec.ScalePlugins.DBH
{
    public class Scale : IScale
    {
        #region Fields

        private readonly object m_sync = new object();
        private StreamReader m_source;

        private bool m_terminating;

        private WeightInfo m_weightInfo;

        private Thread m_thread;
        #endregion

        #region Private methods

        void ThreadProc()
        {
            int taskCounter = 0;
            // Reused on every pass; each reply must fill all 15 bytes.
            byte[] buff = new byte[15];

            while (!m_terminating)
            {
                string result = string.Empty;
                // Collects the steps reached in this pass, so a logged failure shows where the
                // exchange stopped.
                StringBuilder sb = new StringBuilder();
                try
                {
                    sb.Append("Discard buffer data...");

                    m_source.DiscardBufferedData();

                    sb.AppendLine("ok");
                    sb.Append("Request scale status...");

                    m_source.BaseStream.WriteByte(0x05);
                    m_source.BaseStream.Flush();

                    sb.AppendLine("ok");
                    sb.Append("Reading scale status...");

                    // ReadByte returns -1 at end of stream. That value, like any status other than
                    // 6, leads to a 1000 ms wait and a new poll, and the current reading is kept.
                    int statusFlag = m_source.BaseStream.ReadByte();

                    sb.AppendLine(string.Format("ok, status {0}", statusFlag));

                    if (statusFlag != 6) // Terminal is not available.
                    {
                        System.Threading.Thread.Sleep(1000);
                        continue;
                    }

                    sb.Append("Request current weight...");
                    m_source.BaseStream.WriteByte(0x11);
                    m_source.BaseStream.Flush();

                    int readBytes = 0;

                    // Read can return fewer bytes than asked for, so the loop repeats until all 15
                    // are in. A return of 0 throws EndOfStreamException.
                    while (readBytes < buff.Length)
                    {
                        int n = m_source.BaseStream.Read(buff, readBytes, buff.Length - readBytes);
                        if (n == 0)
                        {
                            throw new EndOfStreamException();
                        }
                        readBytes += n;
                    }

                    result = Encoding.ASCII.GetString(buff);
                }
                catch (TimeoutException)
                {
                    // A successful reply does not reset this count, so it counts timeouts since
                    // the last clear, not timeouts in a row. On the 101st it logs the step trace,
                    // clears the reading and starts counting again. If every read waits the full
                    // 200 ms, that takes about 20 s.
                    if (++taskCounter > 100)
                    {
                        taskCounter = 0;

                        Logger.Error(sb.ToString());

                        lock (m_sync)
                        {
                            m_weightInfo = null;
                        }
                    }
                    continue;
                }
                catch (Exception e)
                {
                    // Other errors log the step trace and clear the reading, but the loop
                    // continues; only m_terminating ends the thread.
                    sb.Append("\r\n" + e.GetType().Name + " - " +e.Message);

                    Logger.Error(sb.ToString());

                    lock (m_sync)
                    {
                        m_weightInfo = null;
                    }
                    continue;
                }

                var info = new WeightInfo();

                // Layout of the 15 bytes: index 2 is stability ('L' or 'O' means overload, 'S'
                // stable, 'U' unstable), 3 the sign, 4–9 the weight, 10–11 the unit. An unknown
                // stability character clears the reading.
                switch(result[2])
                {
                    case 'L':
                    case 'O':
                        info.StableState = StableState.Overload;
                        break;
                    case 'S':
                        info.StableState = StableState.Stable;
                        break;
                    case 'U':
                        info.StableState = StableState.Unstable;
                        break;
                    default:
                        lock (m_sync)
                        {
                            m_weightInfo = null;
                        }
                        continue;
                }

                info.WeightType = WeightType.Unknown; // maybe not always correct. "gross" mode defined from scale terminal.

                // Spaces are removed before parsing, so " 1.250" gives 1.250. A sign inside this
                // field fails the parse, because the sign is read from index 3 only.
                var rawWeightString = result.Substring(4, 6).Replace(" ", string.Empty);

                NumberFormatInfo numberFormatInfo = new NumberFormatInfo();
                numberFormatInfo.NumberDecimalSeparator = ".";

                decimal weight;
                if (!decimal.TryParse(rawWeightString, NumberStyles.AllowDecimalPoint, numberFormatInfo, out weight))
                {
                    lock (m_sync)
                    {
                        m_weightInfo = null;
                    }
                    continue;
                }

                if (result[3] == '-')
                {
                    weight *= -1m;
                }

                info.Weight = weight;

                // The unit is trimmed and lowercased, so "KG" and " g" are both accepted. Any unit
                // not listed clears the reading.
                switch (result.Substring(10, 2).Trim().ToLower())
                {
                    case "g":
                    case "gr": //CAS DB-1H признает только две буквы, соответственно gr некорректно отброшено будет
                        info.WeightUnit = WeightUnit.g;
                        break;
                    case "kg":
                        info.WeightUnit = WeightUnit.kg;
                        break;
                    case "lb":
                        info.WeightUnit = WeightUnit.lb;
                        break;
                    case "oz":
                        info.WeightUnit = WeightUnit.oz;
                        break;
                    default:
                        lock (m_sync)
                        {
                            m_weightInfo = null;
                        }
                        continue;
                }

                lock (m_sync)
                {
                    m_weightInfo = info;
                }
            }
        }
        #endregion

        #region IScale implementation
        public string GetFriendlyName()
        {
            return "CAS DB-1H/AD";
        }

        public WeightInfo GetWeightInfo()
        {
            lock (m_sync)
            {
                return m_weightInfo == null ? null : (WeightInfo)m_weightInfo.Clone();
            }
        }

        /// <summary>
        /// The shutdown order matches the other readers. Set m_terminating, dispose the reader so
        /// blocked reads fail, join for 5000 ms, then try Abort. After that the reading is cleared,
        /// and a new thread starts only for a non-null stream.
        /// </summary>
        public void SetStream(Stream stream)
        {
            if (m_thread != null)
            {
                m_terminating = true;
                m_source.Dispose();

                try
                {
                    if (!m_thread.Join(5000))
                    {
                        m_thread.Abort();
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(Logger.FormatException(e));
                }
            }

            lock (m_sync)
            {
                m_weightInfo = null;
            }

            if (stream != null)
            {
                m_source = new StreamReader(stream, Encoding.ASCII);
                // Only a read timeout is set, so the writes in ThreadProc have no time limit.
                m_source.BaseStream.ReadTimeout = 200;
                m_thread = new Thread(ThreadProc);
                m_thread.Name = "DBH/AD scale";
                m_terminating = false;
                m_thread.Start();
            }

        }

        /// <summary>
        /// Gets an unique id of plugin object
        /// </summary>
        public Guid Id => new Guid("{d63c6e68-b9c9-4fe3-be1f-f2251814df2d}");
        #endregion
    }
}
