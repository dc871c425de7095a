/*
 * Polls a scale by writing one zero byte about every 300 ms and reading a single ASCII reply line.
 * It parses that fixed 20-character line into stability, gross/net, weight and unit. SetStream
 * stops the old thread, sets 200 ms read and write timeouts and starts ThreadProc. Any timeout,
 * bad field or error sets the shared reading to null. GetWeightInfo returns a clone of it taken
 * under m_sync.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

namespace RendaTec.ScalePlugins.CI
{
    public class Scale : IScale
    {
        #region Fields

        /// <summary>
        /// Guards m_weightInfo between ThreadProc and GetWeightInfo.
        /// </summary>
        private readonly object m_sync = new object();
        private StreamReader m_source;

        private bool m_terminating;

        private WeightInfo m_weightInfo;

        private Thread m_thread;
        #endregion

        #region Private methods

        /// <summary>
        /// Field positions in the reply: 0–1 stability (OL, ST, US), 3–4 type (NT, GS), 9–16
        /// weight, 18–19 unit. Other characters are not checked. Any field that fails sets the
        /// reading to null and starts the next poll.
        /// </summary>
        void ThreadProc()
        {
            while (!m_terminating)
            {
                string result = string.Empty;

                try
                {
                    // The sleep paces the requests. Any failure in DiscardBufferedData ends the
                    // thread, for example after SetStream has disposed the reader.
                    Thread.Sleep(300);
                    try
                    {
                        // This drops only characters already buffered inside the StreamReader;
                        // bytes still waiting in the underlying stream remain and can be read as
                        // the reply.
                        m_source.DiscardBufferedData();
                    }
                    catch (Exception)
                    {
                        break;
                    }

                    // The request is written straight to BaseStream, outside the reader. It is a
                    // single byte, and the reply is read as a line.
                    m_source.BaseStream.WriteByte(0);
                    result = m_source.ReadLine();
                }
                catch (TimeoutException)
                {
                    lock (m_sync)
                    {
                        m_weightInfo = null;
                    }
                    // A write or read timeout clears the reading, and the next pass sends a fresh
                    // request after the 300 ms sleep.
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

                // A null line means the stream ended; the thread clears the reading and ends.
                if (result == null)
                {
                    lock (m_sync)
                    {
                        m_weightInfo = null;
                    }
                    return;
                }

                // ReadLine strips the line ending, so a reply of any length other than 20 is
                // rejected.
                if (result.Length != 20)
                {
                    lock (m_sync)
                    {
                        m_weightInfo = null;
                    }
                    continue;
                }

                var info = new WeightInfo();

                switch (result.Substring(0, 2))
                {
                    case "OL":
                        info.StableState = StableState.Overload;
                        break;
                    case "ST":
                        info.StableState = StableState.Stable;
                        break;
                    case "US":
                        info.StableState = StableState.Unstable;
                        break;
                    default:
                        lock (m_sync)
                        {
                            m_weightInfo = null;
                        }
                        continue;
                }

                switch (result.Substring(3, 2))
                {
                    case "NT":
                        info.WeightType = WeightType.Net;
                        break;
                    case "GS":
                        info.WeightType = WeightType.Gross;
                        break;
                    default:
                        lock (m_sync)
                        {
                            m_weightInfo = null;
                        }
                        continue;
                }

                // Spaces are removed before parsing, so "  12.345" gives 12.345. A '-' in this
                // field makes the parse fail, because AllowDecimalPoint admits no sign.
                var weightString = result.Substring(9, 8).Replace(" ", string.Empty);

                NumberFormatInfo numberFormatInfo = new NumberFormatInfo();
                numberFormatInfo.NumberDecimalSeparator = ".";

                decimal weight;
                if (!decimal.TryParse(weightString, NumberStyles.AllowDecimalPoint, numberFormatInfo, out weight))
                {
                    lock (m_sync)
                    {
                        m_weightInfo = null;
                    }
                    continue;
                }

                info.Weight = weight;

                // The unit field is trimmed, so " g" becomes "g". Only g, kg, lb and oz are
                // accepted; any other unit clears the reading.
                switch (result.Substring(18, 2).Trim())
                {
                    case "g":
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
                        lock(m_sync)
                        {
                            m_weightInfo = null;
                        }
                        continue;
                }
				lock(m_sync)
				{
					m_weightInfo = info;
				}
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
            return "CAS CI";
        }

        /// <summary>
        /// Gets weight info snapshot. Thread saves snapshots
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
            // There is no Join here. If the old thread is still alive after the reader is
            // disposed, Abort is tried at once, and any exception from it is ignored.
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
                catch (Exception) { }
            }

            lock(m_sync)
            {
                m_weightInfo = null;
            }

            if (stream != null)
            {
                m_source = new StreamReader(stream, Encoding.ASCII);
                // The write timeout matters because ThreadProc writes a request on every pass.
                // Both timeouts require a stream that supports timeouts.
                m_source.BaseStream.WriteTimeout = 200;
                m_source.BaseStream.ReadTimeout = 200;
                m_thread = new Thread(ThreadProc);
                m_terminating = false;
                m_thread.Start();
            }

        }
        #endregion

        public Guid Id => new Guid("6a9f13e8-ff98-4ed1-b334-423e8bf1d48a");
    }
}
