/*
 * Polls a scale over a stream on a background thread and publishes the latest parsed reading for
 * other threads to fetch. SetStream stops any running poller, clears the reading and, for a
 * non-null stream, wraps it and starts ThreadProc. Each cycle ThreadProc sends byte 5, waits for
 * byte 6, sends byte 17, reads a fixed 15-byte reply and turns it into a WeightInfo holding state,
 * signed weight and unit. m_weightInfo, guarded by m_sync, is the state the polling thread shares
 * with GetWeightInfo, which returns a clone of it or null when no valid reading is held.
 */
namespace RendaTec.ScalePlugins.AP
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using System.Threading;
    using BSLogs;

    public class Scale : IScale
    {
        /// <summary>
        /// Guards m_weightInfo, which the polling thread writes and GetWeightInfo reads.
        /// </summary>
        private readonly object m_sync = new object();
        private StreamReader m_source;
        /// <summary>
        /// Set by SetStream to end the polling loop; the loop checks it only at the top of each
        /// cycle, so a blocked read ends by timeout or by the stream being disposed.
        /// </summary>
        private bool m_terminating;
        /// <summary>
        /// Latest valid reading, or null after a failed or unparsable cycle.
        /// </summary>
        private WeightInfo m_weightInfo;
        /// <summary>
        /// Weight of the last parsed reply, compared with the next one below.
        /// </summary>
        private decimal prevWeight;
        private Thread m_thread;

        private void ThreadProc()
        {
            // Consecutive timeouts are only acted on after more than three of them, about 4 s at
            // the 1 s read timeout.
            int timeoutTryCount = 0;
            // Holds one whole reply; the parse below reads positions 2 to 11 of it.
            byte[] buf = new byte[15];
            while (!this.m_terminating)
            {
                string reply = string.Empty;

                StringBuilder debugCmd = new StringBuilder();
                try
                {
                    Thread.Sleep(50);

                    debugCmd.Append("Discard buffer data...");
                    this.m_source.DiscardBufferedData();
                    debugCmd.AppendLine("ok");

                    debugCmd.Append("Request scale status...");
                    this.m_source.BaseStream.WriteByte(5);
                    this.m_source.BaseStream.Flush();
                    debugCmd.AppendLine("ok");

                    debugCmd.Append("Reading scale status...");
                    // Blocks up to the 1 s ReadTimeout set in SetStream; a timeout lands in the
                    // TimeoutException handler.
                    int b = this.m_source.BaseStream.ReadByte();
                    debugCmd.AppendLine($"ok, status {b}");

                    // Any status other than 6, including -1 at end of stream, waits 1 s and polls
                    // again, leaving the last published reading in place.
                    if (b != 6)
                    {
                        Thread.Sleep(1000);
                        continue;
                    }

                    debugCmd.Append("Request current weight...");
                    this.m_source.BaseStream.WriteByte(17);
                    this.m_source.BaseStream.Flush();
                    
                    int hasRead = 0;
                    // Read may return fewer bytes than asked, so the loop keeps reading until all
                    // 15 are in, e.g. 10 and then 5.
                    while (hasRead < buf.Length)
                    {
                        int n = this.m_source.BaseStream.Read(buf, hasRead, buf.Length - hasRead);
                        if (n == 0)
                        {
                            throw new EndOfStreamException();
                        }

                        hasRead += n;
                    }

                    reply = Encoding.ASCII.GetString(buf);
                    timeoutTryCount = 0;
                }
                catch (TimeoutException)
                {
                    // Only the fourth consecutive timeout logs the steps reached, clears the
                    // reading and restarts the count; earlier ones just retry and keep the old
                    // reading.
                    if (++timeoutTryCount > 3)
                    {
                        timeoutTryCount = 0;
                        Logger.Error(debugCmd.ToString());
                        lock (this.m_sync)
                        {
                            this.m_weightInfo = null;
                        }
                    }

                    continue;
                }
                catch (Exception exc)
                {
                    // Any other failure, such as the reader being disposed by SetStream, is logged
                    // with the steps reached and clears the reading at once.
                    debugCmd.Append("\r\n" + exc.GetType().Name + " - " + exc.Message);
                    Logger.Error(debugCmd.ToString());
                    lock (this.m_sync)
                    {
                        this.m_weightInfo = null;
                    }

                    continue;
                }

                WeightInfo res = new WeightInfo();
                // reply[2] is the state flag, reply[3] the sign, reply[4..9] the weight and
                // reply[10..11] the unit.
                switch (reply[2])
                {
                    case 'O':
                    case 'L':
                        res.StableState = StableState.Overload;
                        break;
                    case 'S':
                        res.StableState = StableState.Stable;
                        break;
                    case 'U':
                        res.StableState = StableState.Unstable;
                        break;
                    // An unknown state flag discards the reply and clears the reading.
                    default:
                        lock (this.m_sync)
                        {
                            this.m_weightInfo = null;
                        }

                        continue;
                }

                res.WeightType = WeightType.Unknown;
                
                // Spaces are removed because AllowDecimalPoint alone rejects white space and
                // signs; e.g. "  12.5" becomes "12.5" and parses as 12.5.
                string weightInfo = reply.Substring(4, 6).Replace(" ", string.Empty);
                // A fixed '.' separator keeps parsing independent of the thread's culture.
                NumberFormatInfo numInfo = new NumberFormatInfo();
                numInfo.NumberDecimalSeparator = ".";
                decimal weight;
                if (!decimal.TryParse(weightInfo, NumberStyles.AllowDecimalPoint, numInfo, out weight))
                {
                    lock (this.m_sync)
                    {
                        this.m_weightInfo = null;
                    }
                }
                else
                {
                    // The sign is a separate character, so '-' there with digits 12.5 gives -12.5.
                    if (reply[3] == '-')
                    {
                        weight *= -1;
                    }

                    res.Weight = weight;
                    // An unstable reading equal to the previous one is forced to Stable.
                    if (res.Weight == this.prevWeight && res.StableState == StableState.Unstable)
                    {
                        res.StableState = StableState.Stable;
                    }

                    // Updated for every parsed weight, before the unit is checked.
                    this.prevWeight = res.Weight;
                    // The two unit characters are trimmed and lowercased, so "KG" and "kg" both
                    // give kg and "g " gives g.
                    switch (reply.Substring(10, 2).Trim().ToLower())
                    {
                        case "g":
                        case "gr":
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
                            lock (this.m_sync)
                            {
                                this.m_weightInfo = null;
                            }

                            // An unknown unit clears the reading and polling goes on.
                            continue;
                    }

                    // Only a reply with a known state, a parsable weight and a known unit is
                    // published.
                    lock (this.m_sync)
                    {
                        this.m_weightInfo = res;
                    }
                }
            }
        }

        public string GetFriendlyName()
        {
            return "CAS AP/PDC";
        }

        public WeightInfo GetWeightInfo()
        {
            lock (this.m_sync)
            {
                // Returns the result of Clone taken under the lock, or null when no reading is
                // held.
                return (WeightInfo)this.m_weightInfo?.Clone();
            }
        }

        public void SetStream(Stream stream)
        {
            // A running poller is stopped first: the flag ends the loop, and disposing the reader
            // also closes the underlying stream, so a blocked read fails and the thread can exit.
            if (this.m_thread != null)
            {
                this.m_terminating = true;
                this.m_source.Dispose();
                try
                {
                    // Waits up to 5 s for the thread to finish before aborting it; exceptions here
                    // are only logged.
                    if (!this.m_thread.Join(5000))
                    {
                        this.m_thread.Abort();
                    }
                }
                catch (Exception exc)
                {
                    Logger.Error(Logger.FormatException(exc));
                }
            }

            // The old reading is cleared even when no new stream follows, so callers see null
            // after stopping.
            lock (this.m_sync)
            {
                this.m_weightInfo = null;
            }

            if (stream != null)
            {
                this.m_source = new StreamReader(stream, Encoding.ASCII);
                // This timeout drives the retry counting in ThreadProc; a stream that does not
                // support timeouts throws here.
                this.m_source.BaseStream.ReadTimeout = 1000;

                this.m_thread = new Thread(this.ThreadProc);
                this.m_thread.Name = "AP";
                // Reset before Start because stopping a previous thread left it true, which would
                // end the new loop at once; m_source is also set first since ThreadProc uses it
                // from its first cycle.
                this.m_terminating = false;
                this.m_thread.Start();
            }
        }

        /// <summary>
        /// Fixed identifier for this plugin, distinct from the AP_OwnStable plugin's.
        /// </summary>
        public Guid Id => new Guid("{BCD3BD37-8D0B-449B-8437-F117C4B980E5}");
    }
}
