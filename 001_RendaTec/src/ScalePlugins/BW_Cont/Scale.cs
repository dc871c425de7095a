/*
 * Reads a scale that sends text lines on its own, with no request written. Every 300 ms the
 * reader's buffer is discarded, one line is skipped and the next line is parsed. Lines use the
 * same 20-character layout as the BW request plugin: state at 0..1, net/gross at 3..4, weight at
 * 9..16 and unit at 18..19. A malformed line clears the reading and polling continues. A
 * non-timeout exception or the end of the stream ends the thread, and m_sync guards the reading
 * shared with GetWeightInfo.
 */
namespace RendaTec.ScalePlugins.BW_Cont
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
        private StreamReader m_source;
        private bool m_terminating;
        private WeightInfo m_weightInfo;
        private Thread m_thread;

        private void ThreadProc()
        {
            // One parsed line per pass until m_terminating is set or the thread ends on an error.
            while (!this.m_terminating)
            {
                string buf = string.Empty;

                try
                {
                    Thread.Sleep(300);
                    try
                    {
                        // Drops lines that piled up in the reader during the sleep, so the parsed
                        // line is recent.
                        this.m_source.DiscardBufferedData();
                    }
                    catch (Exception discardExc)
                    {
                        Logger.Error(discardExc);
                        // A failure here ends the thread after logging it.
                        break;
                    }

                    // After the discard, the first ReadLine can begin partway through a line, so
                    // its result is thrown away and only the following complete line is parsed.
                    this.m_source.ReadLine();
                    buf = this.m_source.ReadLine();
                }
                catch (TimeoutException)
                {
                    lock (this.m_sync)
                    {
                        this.m_weightInfo = null;
                    }

                    // Timeouts clear the reading but keep the loop going.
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
                    // Any other exception ends the thread; the reading stays null until SetStream
                    // starts a new one.
                    break;
                }

                if (buf == null)
                {
                    lock (this.m_sync)
                    {
                        this.m_weightInfo = null;
                    }

                    // ReadLine returned null at the end of the stream, which also ends the thread.
                    return;
                }

                // Only 20-character lines are parsed, because every field is taken from a fixed
                // offset.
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
                // An unknown state code is logged and clears the reading.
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
                        Logger.Error("Invalid stable flag \"" + buf.Substring(0, 2) + "\"");
                        lock (this.m_sync)
                        {
                            this.m_weightInfo = null;
                        }

                        continue;
                }

                // Only "NT" and "GS" are accepted for net/gross.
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

                // Spaces are stripped from characters 9..16, so "    0.75" becomes "0.75". Without
                // AllowLeadingSign, a '-' in the field fails the parse.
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

                // Trimmed but not lower-cased, so "KG" is rejected while "kg" matches.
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

                // Reached only when all fields have parsed.
                lock (this.m_sync)
                {
                    this.m_weightInfo = res;
                }
            }
        }

        public string GetFriendlyName()
        {
            return "CAS BW (непрер. перед.)";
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
        /// Swaps the read stream; null stops the thread and leaves no reading.
        /// </summary>
        public void SetStream(Stream stream)
        {
            if (this.m_thread != null)
            {
                this.m_terminating = true;
                // Disposing the reader closes the stream it wraps, so the thread's next read fails
                // and its loop can end.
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
                // A 200 ms read timeout means a silent scale produces a logged timeout and a
                // cleared reading on every pass.
                this.m_source.BaseStream.ReadTimeout = 200;

                this.m_thread = new Thread(this.ThreadProc);
                this.m_thread.Name = "BW (cont) scale thread";
                // Reset before Start so the new thread's loop runs.
                this.m_terminating = false;
                this.m_thread.Start();
            }
        }

        public Guid Id => new Guid("A6E7E583-A1FD-461B-A8F8-0E023E5105C9");
    }
}
