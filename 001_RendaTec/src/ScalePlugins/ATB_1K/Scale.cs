/*
 * Polls a scale with the same 5-byte binary exchange as the A/TB plugin: write 'J' every 200 ms
 * and read one frame. Here the count is always scaled by 0.0001 instead of by a code from byte 1.
 * Status bits in byte 0 give stable/unstable and net/gross, and bit 7 of byte 4 gives the sign.
 * Every reading is marked in grams. SetStream starts and stops the thread, and m_sync guards the
 * reading returned by GetWeightInfo.
 */
namespace RendaTec.ScalePlugins.ATB_1K
{
    using System;
    using System.IO;
    using System.Threading;
    using BSLogs;

    public class Scale : IScale
    {
        private object m_sync = new object();
        private Stream m_source;
        private bool m_terminating;
        private WeightInfo m_weightInfo;
        private Thread m_thread;

        private void ThreadProc()
        {
            Logger.Trace("A/TB_1K. Thread started");
            byte[] buf = new byte[5];
            // Created once per thread and overwritten on each decoded frame; the unit is fixed to
            // grams.
            WeightInfo weight = new WeightInfo();
            weight.WeightUnit = WeightUnit.g;
            while (!this.m_terminating)
            {
                try
                {
                    Thread.Sleep(200);
                    // A failed write is only logged; the read still runs in the same pass.
                    this.m_source.WriteByte((byte)'J');
                    this.m_source.Flush();
                }
                catch (Exception exc)
                {
                    Logger.Error(exc.Message);
                }

                try
                {
                    // Read may return fewer than 5 bytes, so reads repeat until the frame is
                    // complete. The end of the stream is reported as an error.
                    int count = 0;
                    while (count < 5)
                    {
                        int n = this.m_source.Read(buf, count, 5 - count);
                        if (n == 0)
                        {
                            throw new EndOfStreamException();
                        }

                        count += n;
                    }
                }
                catch (TimeoutException)
                {
                    // Each timeout is logged and clears the reading immediately.
                    Logger.Error("A/TB_1K. Timeout");
                    lock (this.m_sync)
                    {
                        this.m_weightInfo = null;
                    }

                    continue;
                }
                catch (Exception exc)
                {
                    // Any other failure, end of stream included, is logged by message only and
                    // clears the reading.
                    Logger.Error(exc.Message);
                    lock (this.m_sync)
                    {
                        this.m_weightInfo = null;
                    }

                    continue;
                }

                // Bit 7 of byte 0 marks stable and bit 4 marks net.
                weight.StableState = (buf[0] & 128) == 128 ? StableState.Stable : StableState.Unstable;
                weight.WeightType = (buf[0] & 16) == 16 ? WeightType.Net : WeightType.Gross;
                // BitConverter uses the machine's byte order for bytes 2 and 3; byte 1 is not read
                // in this class.
                decimal w = BitConverter.ToInt16(buf, 2);
                if ((buf[4] & 128) == 128)
                {
                    w *= -1;
                }

                // Scales by 0.0001 (1 with scale 4) and keeps 4 places, so a count of 2500 gives
                // 0.2500 and a negative sign bit gives -0.2500.
                w *= new decimal(1, 0, 0, false, 4);
                weight.Weight = decimal.Round(w, 4);
                lock (this.m_sync)
                {
                    this.m_weightInfo = weight;
                }
            }
        }

        /// <summary>
        /// Static so the identifier is available without an instance; Id returns it.
        /// </summary>
        public static Guid Guid => new Guid("{5F90DF22-CA34-4D73-82FD-F41F7B7A33AF}");

        public Guid Id => Guid;

        public string GetFriendlyName()
        {
            return "МАССА-К A\\TB 1K";
        }

        public WeightInfo GetWeightInfo()
        {
            lock (this.m_sync)
            {
                // Clones under the lock, or returns null when no reading is stored.
                return this.m_weightInfo != null ? (WeightInfo)this.m_weightInfo.Clone() : null;
            }
        }

        /// <summary>
        /// Swaps the polled stream, using it directly; null stops polling.
        /// </summary>
        public void SetStream(Stream stream)
        {
            if (this.m_thread != null)
            {
                this.m_terminating = true;
                this.m_source.Dispose();
                try
                {
                    // A live thread is aborted without a join; any exception is logged.
                    if (this.m_thread.IsAlive)
                    {
                        this.m_thread.Abort();
                    }
                }
                catch (Exception exc)
                {
                    Logger.Error(exc.Message);
                }
            }

            lock (this.m_sync)
            {
                this.m_weightInfo = null;
            }

            if (stream != null)
            {
                this.m_source = stream;
                // A 1000 ms read timeout bounds each wait for a frame.
                this.m_source.ReadTimeout = 1000;

                this.m_thread = new Thread(this.ThreadProc);
                this.m_terminating = false;
                this.m_thread.Start();
            }
        }
    }
}
