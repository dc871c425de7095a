/*
 * Polls a scale over a byte stream on a background thread and publishes the latest stable reading,
 * in kilograms, for callers. SetStream stops any running poller, clears the published reading and,
 * for a non-null stream, starts ThreadProc on it. Each cycle of ThreadProc sends 'E' and reads a
 * two-byte weight count, then sends 'H' and reads two status bytes that decide stability and the
 * decimal step. The result is stored in m_weightInfo under m_sync, and GetWeightInfo hands out a
 * clone of it or null.
 */
using BSLogs;
using RendaTec;
using System;
using System.IO;
using System.Threading;

namespace RendaTec.ScalePlugins.A4D
{
    public class Scale : IScale
    {

        /// <summary>
        /// Stream supplied by SetStream; ThreadProc reads and writes it while the poller runs.
        /// </summary>
        private Stream m_source;
        /// <summary>
        /// Guards m_weightInfo, which the poller thread writes and GetWeightInfo reads.
        /// </summary>
        private object m_sync = new object();
        /// <summary>
        /// Set by SetStream to end the loop in ThreadProc; checked once per polling cycle.
        /// </summary>
        private bool m_terminating;
        /// <summary>
        /// Latest stable reading, or null after a timeout, an unstable reading or a stream change.
        /// </summary>
        private WeightInfo m_weightInfo;
        private Thread m_thread;

        public Scale()
        {
        }

        /// <summary>
        /// Основной цикл чтения
        /// </summary>
        private void ThreadProc()
        {
            Logger.Trace("Massa-K A4D plugin. Thread started");

            // Holds the two-byte reply to 'E'; weight keeps the raw count until the status reply
            // sets its step.
            byte[] bufRes = new byte[2];

            byte[] bufStat = new byte[2];
            // The same WeightInfo object is filled on every cycle.
            WeightInfo weightRes = new WeightInfo();
            weightRes.WeightUnit = WeightUnit.kg;
            decimal weight = 0;
            while (!m_terminating)
            {
                //результат
                try
                {
                    // A write failure is only logged; the loop still tries the read.
                    m_source.WriteByte(Convert.ToByte('E'));
                    m_source.Flush();
                }
                catch (Exception exc)
                {
                    Logger.Error(exc.Message);
                }
                try
                {
                    int nRead = 0;
                    // Read may return fewer bytes than asked, so it loops until both bytes arrive;
                    // a zero-length read means the stream ended.
                    while (nRead != 2)
                    {
                        int n = m_source.Read(bufRes, nRead, 2 - nRead);
                        if (n == 0)
                        {
                            throw new EndOfStreamException();
                        }
                        nRead += n;
                    }
                    // The two bytes are read little-endian as a signed 16-bit count, so the top bit of
                    // the second byte already gives the sign.
                    weight = BitConverter.ToInt16(bufRes, 0);
                }
                catch (TimeoutException)
                {
                    Logger.Error("Massa-K A4D plugin. Timeout");
                    lock (m_sync)
                    {
                        m_weightInfo = null;
                    }
                    // On a timeout the status request is skipped and the next cycle starts with a
                    // new 'E'.
                    continue;
                }
                catch (Exception exc)
                {
                    // Other errors are logged and the status request still follows, with weight
                    // keeping its last value.
                    Logger.Error(exc.Message);
                }

                //статус
                try
                {
                    m_source.WriteByte(Convert.ToByte('H'));
                    m_source.Flush();
                }
                catch (Exception exc)
                {
                    Logger.Error(exc.Message);
                }
                try
                {
                    int nRead = 0;
                    while (nRead != 2)
                    {
                        int n = m_source.Read(bufStat, nRead, 2 - nRead);
                        if (n == 0)
                        {
                            throw new EndOfStreamException();
                        }
                        nRead += n;
                    }
                    // Bit 7 of the first status byte selects stable or unstable.
                    weightRes.StableState = GetBiteValue(bufStat, 7) ? StableState.Stable : StableState.Unstable;
                    if (GetBiteValue(bufStat, 6))
                    {
                        weightRes.Weight = 0;
                    }
                    //установка метрики
                    if (bufStat[1] == 4)
                    {
                        // A second status byte of 4 gives a step of 0.01, any other value 0.1: a
                        // raw count of 1234 becomes 12.34 or 123.4 kg.
                        weight = weight * 0.01M;

                    }
                    else
                    {
                        weight = weight * 0.1M;
                    }
                    weightRes.Weight = weight;

                    lock (m_sync)
                    {
                        // Only a stable reading is published; an unstable one sets the result to
                        // null.
                        m_weightInfo = (weightRes.StableState == StableState.Stable) ? weightRes : null;
                    }
                }
                catch (TimeoutException)
                {
                    Logger.Error("Massa-K A4D plugin. Timeout");
                    lock (m_sync)
                    {
                        m_weightInfo = null;
                    }
                }
                catch (Exception exc)
                {
                    Logger.Error(exc.Message);
                }
            }
        }

        public string GetFriendlyName() => "МАССА-К A4D";

        public WeightInfo GetWeightInfo()
        {
            lock (m_sync)
            {
                // Callers get a copy taken under the lock, or null when no stable reading is held.
                return m_weightInfo != null ? (WeightInfo)m_weightInfo.Clone() : null;
            }
        }

        public void SetStream(Stream stream)
        {
            if (m_thread != null)
            {
                // The previous poller is stopped first: the flag ends its loop at the next check,
                // the old stream is disposed and a still-running thread is aborted.
                m_terminating = true;
                m_source.Dispose();
                try
                {
                    if (m_thread.IsAlive)
                        m_thread.Abort();
                }
                catch (Exception exc)
                {
                    Logger.Error(exc.Message);
                }
            }

            // Drops any reading from the previous stream so callers don't see it after the switch.
            lock (m_sync)
            {
                m_weightInfo = null;
            }

            // Passing null only stops polling and leaves no reading.
            if (stream != null)
            {
                m_source = stream;
                // A 500 ms read timeout keeps a read from waiting indefinitely on a silent device;
                // ThreadProc catches timeouts.
                m_source.ReadTimeout = 500;
                m_thread = new Thread(ThreadProc);
                m_terminating = false;
                m_thread.Start();
            }
        }

        /// <summary>
        /// Counts bits from the least significant bit of arrByte[0] onward: bit 7 is the top bit of
        /// byte 0, bit 9 is bit 1 of byte 1.
        /// </summary>
        private bool GetBiteValue(byte[] arrByte, int intNumberBite)
        {
            if (arrByte.Length * 8 < intNumberBite) { return false; }
            int bNum = intNumberBite / 8;
            int bOfs = intNumberBite % 8;
            return ((arrByte[bNum] >> bOfs) & 1) == 1;
        }

        /// <summary>
        /// A fixed value, so every instance reports the same Id.
        /// </summary>
        public Guid Id => new Guid("{0D7D39B9-F2AF-4FDA-915E-5B674404CD8A}");

    }
}
