/*
 * Reads weight lines that the scale sends on its own, parses them on a background thread, and
 * keeps the latest reading for callers to poll. SetStream stops any running reader and clears the
 * reading. It then wraps the new stream in an ASCII StreamReader with a 200 ms read timeout and
 * starts ThreadProc. ThreadProc turns each 9-character line into a weight and a unit, stamps it
 * with a growing revision and stores it under m_sync. A bad line, a timeout, an error or the end
 * of the stream sets the reading to null. GetWeightInfo clones whatever is stored, under the same
 * lock.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using BSLogs;

namespace RendaTec.ScalePlugins.CAS_PB
{
    public class Scale : IScale
    {
        #region Fields

        /// <summary>
        /// Guards m_weightInfo, which ThreadProc writes on its own thread while GetWeightInfo reads
        /// it from the caller's thread.
        /// </summary>
        private readonly object m_sync = new object();
        private StreamReader m_source;

        /// <summary>
        /// SetStream sets this to stop ThreadProc. The loop checks it once per pass, so the thread
        /// sees it only after the current ReadLine returns, times out or throws.
        /// </summary>
        private bool m_terminating;

        /// <summary>
        /// Latest parsed reading, or null when there is none. ThreadProc replaces it with a new
        /// instance on each good line instead of changing it in place.
        /// </summary>
        private WeightInfo m_weightInfo;

        private Thread m_thread;
        /// <summary>
        /// Only ThreadProc increments this, outside the lock. SetStream never resets it, so
        /// revisions keep rising across stream changes.
        /// </summary>
        private UInt64 m_revision;      // Используется чтобы определить что вес изменился 
        #endregion

        /// <summary>
        /// Gets an unique id of plugin object
        /// </summary>
        public static Guid Guid => new Guid("{F8FE95D8-1655-4F04-B9C8-08E8041BC3A9}");

        #region Properties

        /// <summary>
        /// Gets an unique id of plugin object
        /// </summary>
        public Guid Id => Guid;
        #endregion

        #region IScale implementation

        public string GetFriendlyName()
        {
            return "CAS PB";
        }

        /// <summary>
        /// Null means that no line has parsed since the last SetStream, or that the latest line was
        /// bad, timed out or hit the end of the stream.
        /// </summary>
        public WeightInfo GetWeightInfo()
        {
            lock (m_sync)
            {
                return m_weightInfo == null ? null : (WeightInfo)m_weightInfo.Clone();
            }
        }

        /// <summary>
        /// Order matters here. m_terminating is set first, then the reader is disposed, so a
        /// blocked ReadLine fails and ThreadProc leaves its loop. Join then waits up to 5000 ms
        /// before Abort is tried. Passing null only stops the current reader and clears the
        /// reading.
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

            // Cleared after the old thread is stopped, so a reading taken from the previous stream
            // is never returned for the new one.
            lock (m_sync)
            {
                m_weightInfo = null;
            }

            if (stream != null)
            {
                m_source = new StreamReader(stream, Encoding.ASCII);
                // Setting ReadTimeout requires a stream that supports timeouts; otherwise the
                // Stream property throws. A silent device then shows up in ThreadProc as
                // TimeoutException instead of a ReadLine that never returns.
                m_source.BaseStream.ReadTimeout = 200;
                m_thread = new Thread(ThreadProc);
                m_thread.Name = "CAS PB scale";
                // Reset before Start, because the previous shutdown left it true and the new loop
                // would otherwise exit at once.
                m_terminating = false;
                m_thread.Start();
            }

        }

        #endregion

        #region Private methods
        /// <summary>
        /// Trims the text, then allows only digits and one '.' (AllowDecimalPoint admits no sign or
        /// thousands separator). For example, " 1.250" gives 1.250, while "-1.25" or "1,250" fail
        /// and return decimal.MinValue, which ThreadProc treats as the failure marker.
        /// </summary>
        private decimal GetWeightValue(string weightData)
        {
            weightData = weightData.Trim();

            decimal weight;

            NumberFormatInfo numberFormatInfo = new NumberFormatInfo();
            numberFormatInfo.NumberDecimalSeparator = ".";

            if (!decimal.TryParse(weightData, NumberStyles.AllowDecimalPoint, numberFormatInfo, out weight))
            {
                return decimal.MinValue;
            }

            return weight;
        }

        /// <summary>
        /// Exact, case-sensitive match: "kg" maps to kg, but "KG" or an empty string gives Unknown,
        /// and ThreadProc then rejects the line.
        /// </summary>
        private WeightUnit GetWeightUnit(string weightUnitData)
        {
            WeightUnit weightUnit;

            switch (weightUnitData)
            {
                case "g":
                    weightUnit = WeightUnit.g;
                    break;
                case "kg":
                    weightUnit = WeightUnit.kg;
                    break;
                case "t":
                    weightUnit = WeightUnit.t;
                    break;
                case "oz":
                    weightUnit = WeightUnit.oz;
                    break;
                case "lb":
                    weightUnit = WeightUnit.lb;
                    break;

                default:
                    weightUnit = WeightUnit.Unknown;
                    break;
            }

            return weightUnit;
        }

        private void ThreadProc()
        {
            try
            {
                // The first line is read and thrown away. A timeout here is ignored, but any other
                // error ends the thread before the loop starts.
                m_source.ReadLine();
            }
            catch (TimeoutException)
            {
            }
            catch (Exception)
            {
                return;
            }

            while (!m_terminating)
            {
                string result = string.Empty;
                try
                {
                    result = m_source.ReadLine();
                    Logger.Info("Line from scale " + result);
                }
                catch (TimeoutException)
                {
                    lock (m_sync)
                    {
                        m_weightInfo = null;
                    }
                    // Every timeout clears the reading. If the scale goes silent for longer than
                    // the 200 ms read timeout, the reading stays null until the next line arrives.
                    continue;
                }
                catch (Exception exp)
                {
                    lock (m_sync)
                    {
                        m_weightInfo = null;
                    }
                    Logger.Error("Critical error. exp {0}. {1}", exp.GetType().Name, exp.Message);
                    // Other errors end the thread, including the failure caused when SetStream
                    // disposes the reader. Only a new SetStream starts a reader again.
                    break;
                }

                if (result == null)
                {
                    lock (m_sync)
                    {
                        m_weightInfo = null;
                    }
                    Logger.Error("End of stream from scale");
                    break;
                }

                WeightInfo info = new WeightInfo();

                // ReadLine strips the line ending, so the text must be exactly 9 characters.
                // Characters 0–5 hold the weight and the last two hold the unit; the character at
                // index 6 is not checked. Example: " 1.250 kg" gives 1.250 in kg; " 125.0  g" has
                // " g" trimmed to "g".
                if (result.Length == 9)
                {
                    var rawString = result.Substring(0, 6);
                    var valueWeight = GetWeightValue(rawString);

                    if (valueWeight == decimal.MinValue)
                    {
                        Logger.Error("Invalid weight \"{0}\"", rawString);

                        lock (m_sync)
                        {
                            m_weightInfo = null;
                        }
                        continue;
                    }

                    info.Weight = valueWeight;

                    var tmp = result.Substring(result.Length - 2).Trim();
                    var weightUnit = GetWeightUnit(tmp);

                    if (weightUnit == WeightUnit.Unknown)
                    {
                        Logger.Error("Invalid weight unit flag \"{0}\"", tmp);

                        lock (m_sync)
                        {
                            m_weightInfo = null;
                        }
                        continue;
                    }

                    info.WeightUnit = weightUnit;
                }
                else
                {
                    lock (m_sync)
                    {
                        m_weightInfo = null;
                    }
                    Logger.Error("Uknown data \"{0}\"", result);
                    continue;
                }

                // The line carries no stability or gross/net flag, so every accepted reading is
                // marked Stable and its WeightType is left Unknown.
                info.StableState = StableState.Stable;
                info.WeightType = WeightType.Unknown;
                info.Revision = ++m_revision;                           // Для определения что вес изменился (даже если новый вес равен предыдущему)

                lock (m_sync)
                {
                    m_weightInfo = info;
                }
            }
        }
        #endregion
    }
}
