/*
 * Polls a scale by writing "[W]" about every 200 ms and reading a 24-character ASCII reply line,
 * which it parses into a signed weight and a unit. The reply has no stability flag. Stability is
 * inferred from how many times in a row the same weight has been seen. Up to four timeouts in a
 * row keep the last reading; the fifth clears it. SetStream restarts ThreadProc with a 1000 ms
 * read and 200 ms write timeout. GetWeightInfo returns a clone taken under m_sync.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

namespace RendaTec.ScalePlugins.Citizen
{
    public class Scale : IScale
    {
        #region Fields

        private readonly object m_sync = new object();

        private WeightInfo m_weightInfo;

        private Thread m_thread;

        private StreamReader m_source;

        private bool m_terminating;

        /// <summary>
        /// Request bytes, encoded once and shared by all instances; the thread writes them straight
        /// to BaseStream.
        /// </summary>
        private static readonly byte[] mS_requestData = Encoding.ASCII.GetBytes("[W]");

        /// <summary>
        /// Shared format with '.' as the decimal separator, so parsing does not depend on the
        /// thread's culture.
        /// </summary>
        private static readonly NumberFormatInfo mS_NumberFormatInfo = new NumberFormatInfo() { NumberDecimalSeparator = "." };
        #endregion

        #region Properties

        /// <summary>
        /// Gets an unique id of plugin object
        /// </summary>
        public Guid Id
        {
            get
            {
                return new Guid("BA34E023-8A3C-468E-8B6F-80142D6FA514");
            }
        }
        
        #endregion

        #region Private methods

        void ThreadProc()
        {
            // taskCounter counts timeouts in a row and is reset by any line that arrives. It
            // clears the reading only when it reaches exactly 5. A pass that times out takes about
            // 200 + 1000 ms, so five take roughly 6 s.
            int taskCounter = 0;
            // A weight equal to prevValue raises stableCounter; a different one replaces prevValue
            // and resets the counter. Trace: 5.0, 5.0, 5.0 gives counters 0, 1, 2, so only the
            // third is Stable. Lines that fail parsing leave both values untouched.
            int stableCounter = 0;
            decimal? prevValue = null;

            while (!m_terminating)
            {
                string result = string.Empty;

                try
                {
                    Thread.Sleep(200);
                    try
                    {
                        // Any failure here, such as a reader disposed by SetStream, ends the
                        // thread.
                        m_source.DiscardBufferedData();
                    }
                    catch (Exception)
                    {
                        break;
                    }

                    m_source.BaseStream.Write(mS_requestData, 0, mS_requestData.Length);                    
                    result = m_source.ReadLine();
                }
                catch (TimeoutException)
                {
                    if(++taskCounter == 5)
                    {
                        lock (m_sync)
                        {
                            m_weightInfo = null;
                        }
                    }
                    continue;
                }
                catch (Exception)
                {
                    lock (m_sync)
                    {
                        m_weightInfo = null;
                    }
                    break;
                }

                if (result == null)
                {
                    lock (m_sync)
                    {
                        m_weightInfo = null;
                    }
                    return;
                }

                taskCounter = 0;

                // Layout of the line without its line ending: index 4 is the sign, 5–20 the
                // weight, 21–23 the unit. Any other length clears the reading.
                if (result.Length != 24)
                {
                    lock (m_sync)
                    {
                        m_weightInfo = null;
                    }
                    continue;
                }

                var info = new WeightInfo();

                decimal weight;
                // Spaces inside the 16-character field are removed first, so "      12.345    "
                // gives 12.345. A '-' here fails the parse, because the sign is read only from
                // index 4.
                if (!decimal.TryParse(result.Substring(5, 16).Replace(" ", string.Empty), NumberStyles.AllowDecimalPoint, mS_NumberFormatInfo, out weight))
                {
                    lock (m_sync)
                    {
                        m_weightInfo = null;
                    }
                    continue;
                }

                // Only '-' at index 4 negates the weight; any other character leaves it positive.
                if (result[4] == '-')
                {
                    weight *= -1m;
                }

                if(prevValue != null && prevValue.Value == weight)
                {
                    stableCounter++;
                }
                else
                {
                    prevValue = weight;
                    stableCounter = 0;
                }

                if(prevValue != null && stableCounter > 1)
                {
                    info.StableState = StableState.Stable;
                }
                else
                {
                    info.StableState = StableState.Unstable;
                }

                info.Weight = weight;

                // The unit is lowercased with spaces removed, so " MG" becomes "mg". An unknown
                // unit does not reject the line; the reading is stored with WeightUnit.Unknown.
                switch (result.Substring(21, 3).Replace(" ", string.Empty).ToLower())
                {
                    case "g":
                        info.WeightUnit = WeightUnit.g;
                        break;
                    case "mg":
                        info.WeightUnit = WeightUnit.mg;
                        break;
                    case "ct":
                        info.WeightUnit = WeightUnit.ct;
                        break;
                    default:
                        info.WeightUnit = WeightUnit.Unknown;
                        break;
                }

                info.WeightType = WeightType.Unknown;

                lock (m_sync)
                {
                    m_weightInfo = info;
                }
            }
        }

        #endregion

        #region IScale Members

        /// <summary>
        /// Gets friendly name
        /// </summary>
        /// <returns>Friendly name</returns>
        public string GetFriendlyName()
        {
            return "Citizen";
        }

        /// <summary>
        /// Gets weight info snapshot. Thread saves a snapshots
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
                catch { }
            }

            lock (m_sync)
            {
                m_weightInfo = null;
            }

            if (stream != null)
            {
                m_source = new StreamReader(stream, Encoding.ASCII);
                m_source.BaseStream.WriteTimeout = 200;
                // The read timeout is longer than the write timeout, giving the scale up to a
                // second to reply to each request.
                m_source.BaseStream.ReadTimeout = 1000;
                m_thread = new Thread(ThreadProc);
                m_terminating = false;
                m_thread.Start();
            }
        }

        #endregion
    }
}
