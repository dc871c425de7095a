/*
 * Polls a scale by writing 'D' every 300 ms and reading one text line back. The line must be
 * exactly 20 characters: state code at 0..1, net/gross code at 3..4, weight at 9..16 and unit at
 * 18..19. A bad line clears the reading and the next pass tries again. Any non-timeout exception
 * or the end of the stream ends the thread, so readings stay null until SetStream starts a new
 * one. m_sync guards the reading shared with GetWeightInfo.
 */
namespace RendaTec.ScalePlugins.BW
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using System.Threading;
    using BSLogs;

    public class Scale : IScale
    {
        private readonly object m_sync = new object();
        /// <summary>
        /// Wraps the stream as ASCII so ReadLine can split replies; requests are written to
        /// BaseStream.
        /// </summary>
        private StreamReader m_source;
        private bool m_terminating;
        private WeightInfo m_weightInfo;
        private Thread m_thread;

        private void ThreadProc()
        {
            // One request and one line per pass until m_terminating is set or an unrecoverable
            // error ends the thread.
            while (!this.m_terminating)
            {
                string buf = string.Empty;

                try
                {
                    Thread.Sleep(300);
                    this.m_source.BaseStream.WriteByte((byte)'D');
                    // ReadLine strips the line terminator and returns null at the end of the
                    // stream.
                    buf = this.m_source.ReadLine();
                }
                catch (TimeoutException)
                {
                    lock (this.m_sync)
                    {
                        this.m_weightInfo = null;
                    }

                    // Timeouts clear the reading but keep polling.
                    Logger.Error("Timeout reading");

                    continue;
                }
                catch (Exception exc)
                {
                    lock (this.m_sync)
                    {
                        this.m_weightInfo = null;
                    }

                    Logger.Error(exc);
                    // Leaves the loop, so the thread ends and no further reading is produced.
                    break;
                }

                if (buf == null)
                {
                    lock (this.m_sync)
                    {
                        this.m_weightInfo = null;
                    }

                    // End of stream also ends the thread.
                    return;
                }

                // Any length other than 20 is rejected, since the fields below are read at fixed
                // offsets.
                if (buf.Length != 20)
                {
                    lock (this.m_sync)
                    {
                        this.m_weightInfo = null;
                    }

                    Logger.Error("Incorrect data format " + buf);

                    continue;
                }

                WeightInfo res = new WeightInfo();
                // Only the codes listed are accepted; any other clears the reading without
                // logging.
                switch (buf.Substring(0, 2))
                {
                    case "OL":
                        res.StableState = StableState.Overload;
                        break;
                    case "ST":
                        res.StableState = StableState.Stable;
                        break;
                    case "US":
                        res.StableState = StableState.Unstable;
                        break;
                    default:
                        lock (this.m_sync)
                        {
                            this.m_weightInfo = null;
                        }

                        continue;
                }

                switch (buf.Substring(3, 2))
                {
                    case "NT":
                        res.WeightType = WeightType.Net;
                        break;
                    case "GS":
                        res.WeightType = WeightType.Gross;
                        break;
                    default:
                        Logger.Error("Invalid weight type flag \"" + buf.Substring(3, 2) + "\"");
                        lock (this.m_sync)
                        {
                            this.m_weightInfo = null;
                        }

                        continue;
                }

                // Spaces are removed from characters 9..16, so "   12.50" becomes "12.50".
                // AllowDecimalPoint accepts no sign, so a weight field containing '-' fails here.
                string weightInfo = buf.Substring(9, 8).Replace(" ", string.Empty);
                NumberFormatInfo numInfo = new NumberFormatInfo { NumberDecimalSeparator = "." };
                decimal weight;
                if (!decimal.TryParse(weightInfo, NumberStyles.AllowDecimalPoint, numInfo, out weight))
                {
                    Logger.Error("Invalid weight \"" + buf.Substring(8, 8) + "\"");
                    lock (this.m_sync)
                    {
                        this.m_weightInfo = null;
                    }

                    continue;
                }

                res.Weight = weight;

                // Trimmed but not case-folded, so only lower-case "g", "kg", "lb" and "oz" match.
                switch (buf.Substring(18, 2).Trim())
                {
                    case "g":
                        res.WeightUnit = WeightUnit.g;
                        break;
                    case "kg":
                        res.WeightUnit = WeightUnit.kg;
                        break;
                    case "lb":
                        res.WeightUnit = WeightUnit.lb;
                        break;
                    case "oz":
                        res.WeightUnit = WeightUnit.oz;
                        break;
                    default:
                        Logger.Error("Invalid weight unit flag \"" + buf.Substring(16, 4) + "\"");
                        lock (this.m_sync)
                        {
                            this.m_weightInfo = null;
                        }

                        continue;
                }

                // Reached only when every field has parsed.
                lock (this.m_sync)
                {
                    this.m_weightInfo = res;
                }
            }
        }

        public string GetFriendlyName()
        {
            return "CAS BW (перед. по запр.)";
        }

        public WeightInfo GetWeightInfo()
        {
            lock (this.m_sync)
            {
                // Clones under the lock, or returns null when no reading is stored.
                return (WeightInfo)this.m_weightInfo?.Clone();
            }
        }

        /// <summary>
        /// Swaps the polled stream; null stops polling and leaves no reading.
        /// </summary>
        public void SetStream(Stream stream)
        {
            if (this.m_thread != null)
            {
                this.m_terminating = true;
                // Disposing the reader closes the wrapped stream, so the thread's pending or next
                // stream call fails and the loop can end.
                this.m_source.Dispose();
                try
                {
                    // The loop gets up to 5 s to exit before the thread is aborted; exceptions are
                    // logged.
                    if (!this.m_thread.Join(5000))
                    {
                        this.m_thread.Abort();
                    }
                }
                catch (Exception exc)
                {
                    Logger.Error(exc);
                }
            }

            lock (this.m_sync)
            {
                this.m_weightInfo = null;
            }

            if (stream != null)
            {
                this.m_source = new StreamReader(stream, Encoding.ASCII);
                this.m_source.BaseStream.WriteTimeout = 200;
                // Read and write waits are bounded by 200 ms, less than the 300 ms pause between
                // passes.
                this.m_source.BaseStream.ReadTimeout = 200;

                this.m_thread = new Thread(this.ThreadProc);
                this.m_thread.Name = "BW (req) scale thread";
                // Reset before Start so the new thread's loop runs.
                this.m_terminating = false;
                this.m_thread.Start();
            }
        }

        public Guid Id => new Guid("b24b987e-1224-46bb-85ff-95df168e1059");
    }
}
