/*
 * Plugin that reads text lines from a stream on its own thread and turns each line into a weight
 * in kg. SetStream stops any earlier reader thread and clears the stored reading. For a non-null
 * stream it then starts a new thread over an ASCII reader. ThreadProc parses each line, decides
 * stability from how many identical readings came in a row, and stores the result under m_sync.
 * GetWeightInfo returns a clone of that stored reading, or null after a read or parse failure.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using BSLogs;

namespace RendaTec.ScalePlugins.ShekelMERAV
{
    public class Scale : IScale
    {
        public Guid Id
        {
            get { return Guid; }
        }

        static public Guid Guid { get { return new Guid("3256E226-B827-4F69-91BE-C8679742C69C"); } }
        /// <summary>
        /// Guards m_weightInfo, which the reader thread writes and GetWeightInfo reads.
        /// </summary>
        private readonly object m_sync = new object();

        private StreamReader m_source;
        private bool m_terminating;
        private WeightInfo m_weightInfo;
        private Thread m_thread;

        private void ThreadProc()
        {
            // Stability counter: each reading equal to the previous one lowers it by one, and any
            // change resets it to 3. Only 0 counts as Stable. For readings 1.5, 1.5, 1.5, 1.5 it
            // goes 3, 2, 1, 0, so the fourth reading is the first Stable one. Because lastWeight
            // starts at 0, a first reading of 0 already counts as a repeat.
            var lastWeight = 0M;
            var noChangeCount = 3;

            var nfi = new NumberFormatInfo
            {
                NumberDecimalSeparator = "."
            };

            while (!m_terminating)
            {
                string rawWeight;
                // A timeout clears the reading but keeps the loop running. Any other read error
                // clears the reading and ends the thread.
                try
                {
                    rawWeight = m_source.ReadLine();
                }
                catch (TimeoutException)
                {
                    lock (m_sync)
                    {
                        m_weightInfo = null;
                    }
                    Logger.Error("Timeout reading");
                    continue;
                }
                catch (Exception e)
                {
                    lock (m_sync)
                    {
                        m_weightInfo = null;
                    }
                    Logger.Error(e);
                    break;
                }

                // At least 3 characters are needed: a prefix, a sign character and a number. A
                // null line from end of stream ends the thread.
                if (rawWeight == null)
                {
                    lock (m_sync)
                    {
                        m_weightInfo = null;
                    }
                    Logger.Error("End of stream");
                    break;
                }
                if (rawWeight.Length < 3)
                {
                    lock (m_sync)
                    {
                        m_weightInfo = null;
                    }
                    Logger.Error("Incorrect data format \"" + rawWeight + "\"");
                    continue;
                }
                var weight = new WeightInfo();
                // The first two characters are skipped, and the second one carries the sign. For
                // "x-1.250" the text "1.250" parses to 1.250, and the '-' makes it -1.250.
                // AllowDecimalPoint accepts no sign, so the sign has to stay out of the parsed
                // substring.
                var strWeight = rawWeight.Substring(2).Trim();
                decimal w;
                if (!decimal.TryParse(strWeight, NumberStyles.AllowDecimalPoint, nfi, out w))
                {
                    Logger.Error("Invalid weight \"" + strWeight + "\"");
                    lock (m_sync)
                    {
                        m_weightInfo = null;
                    }
                    continue;
                }
                weight.Weight = w;
                if (rawWeight[1] == '-')
                    weight.Weight = -w;

                if (decimal.Compare(weight.Weight, lastWeight) == 0)
                    noChangeCount = Math.Max(0, noChangeCount - 1);
                else
                    noChangeCount = 3;

                lastWeight = weight.Weight;

                weight.StableState = noChangeCount == 0 ? StableState.Stable : StableState.Unstable;
                weight.WeightType = WeightType.Unknown;
                weight.WeightUnit = WeightUnit.kg;

                lock (m_sync)
                {
                    m_weightInfo = weight;
                }
            }
        }

        public string GetFriendlyName()
        {
            return "Shekel MERAV 2000";
        }

        public WeightInfo GetWeightInfo()
        {
            lock (m_sync)
            {
                return (WeightInfo) m_weightInfo?.Clone();
            }
        }

        public void SetStream(Stream stream)
        {
            if (m_thread != null)
            {
                m_terminating = true;
                // Disposing the reader also closes the underlying stream, which makes a pending
                // ReadLine fail. The thread then has 10 s to exit before it is aborted.
                m_source.Dispose();

                try
                {
                    if (!m_thread.Join(10000))
                    {
                        m_thread.Abort();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }
            }

            lock (m_sync)
            {
                m_weightInfo = null;
            }

            if (stream != null)
            {
                m_source = new StreamReader(stream, Encoding.ASCII);
                // A read that waits more than 10 s is expected to end in TimeoutException.
                // ThreadProc handles that by clearing the reading and reading again.
                m_source.BaseStream.ReadTimeout = 10000;
                m_thread = new Thread(ThreadProc);
                m_thread.Name = GetFriendlyName();
                m_terminating = false;
                m_thread.Start();
            }
        }
    }
}
