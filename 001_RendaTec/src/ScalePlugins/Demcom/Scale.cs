/*
 * Reads weight lines that the scale sends on its own, on a background thread. Each line is
 * lowercased and split on spaces into two tokens (sign joined to the weight, then the unit) or
 * three (sign, weight, unit). Stability is inferred by comparing each weight with the previous
 * one. SetStream stops the old thread (Join for 5 s, then Abort), clears the reading, sets a 200
 * ms read timeout and starts ThreadProc. GetWeightInfo clones the latest reading. Errors and
 * timeouts clear the reading but do not stop the thread; only the end of the stream or
 * m_terminating does.
 */
using BSLogs;
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

namespace RendaTec.ScalePlugins.Demcom
{
    public class Scale : IScale
    {
        #region Fields

        private readonly object m_sync = new object();

        private StreamReader m_source;

        private Thread m_thread;

        private bool m_terminating;

        private WeightInfo m_weightInfo;
        #endregion

        #region Properties

        public Guid Id
        {
            get
            {
                return new Guid("{A2E8A5EB-48A2-4997-9017-2FBD7533B72B}");
            }
        }
        #endregion

        #region IScale implementation

        public string GetFriendlyName()
        {
            return "DEMCOM";
        }

        public WeightInfo GetWeightInfo()
        {
            if (m_weightInfo != null)
                return (WeightInfo)m_weightInfo.Clone();

            return null;
        }

        /// <summary>
        /// Passing null only stops the current reader and clears the reading. Disposing the reader
        /// first makes a blocked ReadLine fail, so the thread can see m_terminating within the 5000
        /// ms Join.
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
                m_source.BaseStream.ReadTimeout = 200;
                m_thread = new Thread(ThreadProc);
                m_thread.Name = GetFriendlyName();
                m_terminating = false;
                m_thread.Start();
            }
        }

        #endregion

        #region Private methods
        /// <summary>
        /// Trims the text, then accepts only digits and a '.'. For example, "12.50" gives 12.50,
        /// while "12,50" or "abc" return decimal.MinValue, which ThreadProc uses as the failure
        /// marker.
        /// </summary>
        private decimal GetWeightValue(string weightStr)
        {
            weightStr = weightStr.Trim();

            decimal weight;

            NumberFormatInfo numberFormatInfo = new NumberFormatInfo();
            numberFormatInfo.NumberDecimalSeparator = ".";

            if (!decimal.TryParse(weightStr, NumberStyles.AllowDecimalPoint, numberFormatInfo, out weight))
            {
                return decimal.MinValue;
            }

            return weight;
        }

        /// <summary>
        /// Case-sensitive, but ThreadProc lowercases the whole line first, so "KG" from the scale
        /// still matches "kg".
        /// </summary>
        private WeightUnit GetWeightUnit(string tmp)
        {
            switch (tmp)
            {
                case "g":
                    return WeightUnit.g;
                case "kg":
                    return WeightUnit.kg;
                case "t":
                    return WeightUnit.t;
                case "oz":
                    return WeightUnit.oz;
                case "lb":
                    return WeightUnit.lb;
                case "ct":
                    return WeightUnit.ct;
                case "mg":
                    return WeightUnit.mg;
            }

            return WeightUnit.Unknown;
        }

        private void ThreadProc()
        {
            while (!m_terminating)
            {
                string response;
                try
                {
                    string line = m_source.ReadLine();
                    if (line == null)
                    {
                        lock (m_sync)
                        {
                            m_weightInfo = null;
                        }
                        // A null line means end of stream. It is the only way the loop ends apart
                        // from m_terminating.
                        break;
                    }
                    response = line.ToLower();

                    // Runs of spaces give no empty tokens. Example: "+12.50 kg" splits into two
                    // tokens, and "- 12.50 kg" into three. Any other count is logged and clears
                    // the reading.
                    string[] parts = response.Split(new char[]{ ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length != 2 && parts.Length != 3)
                    {
                        Logger.Error(string.Format("Readed string: {0}", response));

                        lock (m_sync)
                        {
                            m_weightInfo = null;
                        }
                        continue;
                    }

                    info = new WeightInfo();

                    // In the two-token form, the first character of the first token is treated as
                    // the sign and the rest as the weight: "+12.50" gives sign "+" and weight
                    // "12.50".
                    var weightStr = parts.Length == 2 ? parts[0].Substring(1) : parts[1];
                    var weight = GetWeightValue(weightStr);
                    if (weight == decimal.MinValue)
                    {
                        lock (m_sync)
                        {
                            m_weightInfo = null;
                        }
                        continue;
                    }
                    // Only a sign of exactly "-" negates; in the three-token form the whole first
                    // token must be "-".
                    var signChar = parts.Length == 2 ? parts[0][0].ToString() : parts[0];
                    if (signChar == "-")
                        info.Weight = weight * -1.0m;
                    else
                        info.Weight = weight;

                    var tmp = parts.Length == 2 ? parts[1] : parts[2];
                    var unit = GetWeightUnit(tmp);

                    if (unit == WeightUnit.Unknown)
                    {
                        Logger.Error("Invalid weight unit flag \"{0}\"", tmp);
                        lock (m_sync)
                        {
                            m_weightInfo = null;
                        }
                        continue;
                    }

                    info.WeightUnit = unit;
                    // A reading is Stable when it equals the previous parsed weight. prevWeight
                    // starts at 0, so a first reading of 0 is already Stable. Trace: 1.5 then 1.5
                    // gives Unstable, then Stable.
                    if (prevWeight != info.Weight)
                        info.StableState = StableState.Unstable;
                    else
                        info.StableState = StableState.Stable;

                    prevWeight = info.Weight;

                    lock (m_sync)
                    {
                        m_weightInfo = info;
                    }
                }
                catch (TimeoutException)
                {
                    // A timeout clears the reading and the loop simply reads again. Because the
                    // scale is not polled, a gap of more than 200 ms between lines leaves the
                    // reading null until the next line.
                    lock (m_sync)
                    {
                        m_weightInfo = null;
                    }
                }
                catch (Exception)
                {
					// Other errors also clear the reading and keep looping. After SetStream
					// disposes the reader, the next check of m_terminating ends the thread.
					lock (m_sync)
                    {
                        m_weightInfo = null;
                    }
                }
            }
        }

        /// <summary>
        /// Used only by ThreadProc: a new instance is created for each line that passes the token
        /// check and is stored only when fully parsed.
        /// </summary>
        WeightInfo info;
        /// <summary>
        /// Updated only by fully parsed lines and never reset by SetStream, so the first reading
        /// from a new stream is compared with the last one from the old stream.
        /// </summary>
        decimal prevWeight = 0;
        #endregion
    }
}
