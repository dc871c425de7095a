/*
 * Polls a scale with a binary protocol on a background thread. Every 200 ms it writes 'J' and
 * reads a 5-byte frame. Byte 0 carries status bits, bytes 2 and 3 a signed 16-bit count, byte 4 a
 * sign bit and byte 1 a code that picks a decimal scale factor. Every reading is marked in grams.
 * SetStream owns starting and stopping the thread, and m_sync guards the reading shared with
 * GetWeightInfo.
 */
namespace RendaTec.ScalePlugins.ATB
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
            Logger.Trace("A/TB. Thread started");
            byte[] buf = new byte[5];
            // A single WeightInfo is created per thread; its fields are overwritten on each frame
            // and its unit is set once to grams.
            WeightInfo weight = new WeightInfo();
            weight.WeightUnit = WeightUnit.g;
            while (!this.m_terminating)
            {
                try
                {
                    Thread.Sleep(200);
                    // A failed write is only logged; the read below still runs in the same pass.
                    this.m_source.WriteByte((byte)'J');
                    this.m_source.Flush();
                }
                catch (Exception exc)
                {
                    Logger.Error(exc.Message);
                }

                try
                {
                    // Keep reading until the whole frame has arrived.
                    int read = 0;
                    while (read < 5)
                    {
                        int n = this.m_source.Read(buf, read, 5 - read);
                        // A non-positive return means the stream has ended and goes to the general
                        // catch, which clears the reading.
                        if (n <= 0)
                        {
                            throw new EndOfStreamException();
                        }

                        read += n;
                    }
                }
                catch (TimeoutException)
                {
                    // Each timeout is logged and clears the reading at once; there is no retry
                    // count here.
                    Logger.Error("A/TB. Timeout");
                    lock (this.m_sync)
                    {
                        this.m_weightInfo = null;
                    }

                    continue;
                }
                catch (Exception exc)
                {
                    Logger.Error(exc.Message);
                    lock (this.m_sync)
                    {
                        this.m_weightInfo = null;
                    }

                    continue;
                }

                // Bit 7 of byte 0 marks stable and bit 4 marks net; with a bit clear the state is
                // Unstable or Gross.
                weight.StableState = (buf[0] & 128) == 128 ? StableState.Stable : StableState.Unstable;
                weight.WeightType = (buf[0] & 16) == 16 ? WeightType.Net : WeightType.Gross;
                // BitConverter reads bytes 2 and 3 in the machine's byte order. On a little-endian
                // machine bytes 0xE8, 0x03 give 1000.
                decimal w = BitConverter.ToInt16(buf, 2);
                // Bit 7 of byte 4 flips the sign of the count.
                if ((buf[4] & 128) == 128)
                {
                    w *= -1;
                }

                // new decimal(1, 0, 0, false, n) is 1 scaled down by 10^n. Codes 0, 1, 4 and 5
                // multiply by 0.001, 0.0001, 0.01 and 0.1, and any other code leaves the count
                // unscaled. Example: count 1000 with code 0 gives 1.000.
                switch (buf[1])
                {
                    case 0:
                        w *= new decimal(1, 0, 0, false, 3);
                        break;
                    case 1:
                        w *= new decimal(1, 0, 0, false, 4);
                        break;
                    case 4:
                        w *= new decimal(1, 0, 0, false, 2);
                        break;
                    case 5:
                        w *= new decimal(1, 0, 0, false, 1);
                        break;
                }

                // Rounds to 3 places, so with code 1 a count of 1234 becomes 0.1234 and is stored
                // as 0.123.
                weight.Weight = decimal.Round(w, 3);
                lock (this.m_sync)
                {
                    this.m_weightInfo = weight;
                }
            }
        }

        /// <summary>
        /// Static so the identifier can be read without an instance; Id returns the same value.
        /// </summary>
        public static Guid Guid => new Guid("{f5ab8dc4-2889-4014-9e27-3eb59529bf26}");

        public Guid Id => Guid;

        public string GetFriendlyName()
        {
            return "МАССА-К A\\TB";
        }

        public WeightInfo GetWeightInfo()
        {
            lock (this.m_sync)
            {
                // Clones under the lock, or returns null when no frame has been decoded since the
                // last clear.
                return this.m_weightInfo != null ? (WeightInfo)this.m_weightInfo.Clone() : null;
            }
        }

        /// <summary>
        /// Swaps the polled stream and uses it directly, without a reader; null stops polling.
        /// </summary>
        public void SetStream(Stream stream)
        {
            if (this.m_thread != null)
            {
                this.m_terminating = true;
                // Closes the stream passed to the previous call.
                this.m_source.Dispose();
                try
                {
                    // A running thread is aborted at once, without waiting for its loop to exit;
                    // errors are logged.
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
                // With a 1000 ms read timeout, a silent scale causes a logged timeout and a
                // cleared reading about once a second.
                this.m_source.ReadTimeout = 1000;

                this.m_thread = new Thread(this.ThreadProc);
                // Reset before Start so the new thread's loop runs.
                this.m_terminating = false;
                this.m_thread.Start();
            }
        }
    }
}
