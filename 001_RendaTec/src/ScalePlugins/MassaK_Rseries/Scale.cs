/*
 * Polls a scale over a caller-supplied stream on a background thread and keeps the latest reading
 * for other threads to fetch. SetStream stops any running poller, clears the stored reading and,
 * for a non-null stream, starts a new poller on it. The poller calls RequestWeight about every 100
 * ms and stores each result under m_sync, and GetWeightInfo returns a clone taken under the same
 * lock.
 */
using System;
using System.IO;
using System.Threading;
using BSLogs;

namespace RendaTec.ScalePlugins.MassaK_Rseries
{
    /// <summary>
    /// Massa-K R series on Protocol 100 (57600 8N1): polls the weight request and publishes each reply.
    /// </summary>
    public class Scale : IScale
    {
        /// <summary>
        /// Guards m_weightInfo, which the poller thread writes and GetWeightInfo reads.
        /// </summary>
        private readonly object m_sync = new object();
        private Stream m_source;
        private bool m_terminating;
        private WeightInfo m_weightInfo;
        private Thread m_thread;

        public static Guid Guid => new Guid("{B5FEA8EF-1D8D-41E5-8F64-3F8AD760258F}");

        public Guid Id => Guid;

        public string GetFriendlyName() => "МАССА-К R";

        public WeightInfo GetWeightInfo()
        {
            lock (m_sync)
            {
                // Returns null until a poll succeeds, and after any failed poll.
                return (WeightInfo)m_weightInfo?.Clone();
            }
        }

        public void SetStream(Stream stream)
        {
            if (m_thread != null)
            {
                m_terminating = true;
                // Disposing the stream lets the poller's pending read fail at once rather than
                // wait out its timeout.
                m_source.Dispose();
                try
                {
                    if (!m_thread.Join(5000))
                        m_thread.Abort();
                }
                catch (Exception e)
                {
                    Logger.Error(Logger.FormatException(e));
                }
            }

            lock (m_sync)
            {
                // Cleared so readers never get a weight taken from the previous stream.
                m_weightInfo = null;
            }

            if (stream != null)
            {
                m_source = stream;
                // The 500 ms read timeout bounds each poll, so the loop rechecks m_terminating at
                // least that often.
                m_source.ReadTimeout = 500;
                m_thread = new Thread(ThreadProc);
                m_thread.Name = "Massa-K R scale";
                m_terminating = false;
                m_thread.Start();
            }
        }

        private void ThreadProc()
        {
            while (!m_terminating)
            {
                // Stays null on a timeout or error, so a failed poll replaces the last good
                // reading with null.
                WeightInfo info = null;
                try
                {
                    Thread.Sleep(100);
                    info = MassaK_PTB.Protocol100.RequestWeight(m_source);
                    if (info == null)
                        Logger.Error("Massa-K R. Bad reply");
                }
                catch (TimeoutException)
                {
                    Logger.Error("Massa-K R. Timeout");
                }
                catch (Exception exc)
                {
                    Logger.Error(exc);
                }

                lock (m_sync)
                {
                    m_weightInfo = info;
                }
            }
        }
    }
}
