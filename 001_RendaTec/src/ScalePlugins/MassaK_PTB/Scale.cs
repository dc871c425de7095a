using System;
using System.IO;
using System.Threading;
using BSLogs;

namespace RendaTec.ScalePlugins.MassaK_PTB
{
    /// <summary>
    /// Massa-K PTB on Protocol 100 (57600 8N1): polls the weight request and publishes each reply
    /// with the revision of its weighing.
    /// </summary>
    public class Scale : IScale
    {
        private readonly object m_sync = new object();
        private Stream m_source;
        private bool m_terminating;
        private WeightInfo m_weightInfo;
        private Thread m_thread;
        /// <summary>
        /// Counts weighings, so that a re-read of one result can be told from a new result of the
        /// same weight.
        /// </summary>
        private ulong m_revision;

        public static Guid Guid => new Guid("{601A42E4-93D5-4353-8B5E-8ED33E750135}");

        public Guid Id => Guid;

        public string GetFriendlyName() => "МАССА-К PTB";

        public WeightInfo GetWeightInfo()
        {
            lock (m_sync)
            {
                return (WeightInfo)m_weightInfo?.Clone();
            }
        }

        public void SetStream(Stream stream)
        {
            if (m_thread != null)
            {
                m_terminating = true;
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

            // A new stream starts the weighing count anew, so readings before its first weighing
            // carry Revision 0.
            lock (m_sync)
            {
                m_weightInfo = null;
                m_revision = 0;
            }

            if (stream != null)
            {
                m_source = stream;
                m_source.ReadTimeout = 500;
                m_thread = new Thread(ThreadProc);
                m_thread.Name = "Massa-K PTB scale";
                m_terminating = false;
                m_thread.Start();
            }
        }

        private void ThreadProc()
        {
            WeightInfo previous = null;
            while (!m_terminating)
            {
                WeightInfo info = null;
                try
                {
                    Thread.Sleep(100);
                    info = Protocol100.RequestWeight(m_source);
                    if (info == null)
                        Logger.Error("Massa-K PTB. Bad reply");
                }
                catch (TimeoutException)
                {
                    Logger.Error("Massa-K PTB. Timeout");
                }
                catch (Exception exc)
                {
                    Logger.Error(exc);
                }

                if (info != null)
                {
                    // A stable result above 0 that follows an unstable reading or shows another
                    // weight is a new weighing. Re-reads of the same result, also across a missed
                    // reply, and a stable 0 once the load is off keep its revision.
                    if (info.StableState == StableState.Stable && info.Weight > 0 && !info.Equals(previous))
                        m_revision++;
                    info.Revision = m_revision;
                    previous = info;
                }

                lock (m_sync)
                {
                    m_weightInfo = info;
                }
            }
        }
    }
}
