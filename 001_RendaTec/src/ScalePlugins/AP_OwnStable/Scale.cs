/*
 * Polls a scale over a stream on a background thread, as the AP plugin does, but decides stability
 * itself instead of taking the scale's Stable flag alone. SetStream stops any running poller,
 * clears the reading and starts ThreadProc on a new stream. Each cycle sends byte 5, expects byte
 * 6, sends byte 17, reads a 15-byte reply and parses state, sign, weight and unit from it. A
 * Stable reply is reported as Stable only once the same weight has come back Stable in three
 * parsed replies in a row. m_weightInfo, guarded by m_sync, is the state shared with
 * GetWeightInfo.
 */
namespace RendaTec.ScalePlugins.AP_OwnStable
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
            // Counts consecutive timeouts. The reading is cleared and the log written only after
            // more than three of them in a row, about 4 s at the 1 s read timeout.
            int timeoutTryCount = 0;
            // One whole reply; parsing reads positions 2 to 11.
            byte[] buf = new byte[15];
            // Weight of the current run of equal Stable replies, or null when no run is in
            // progress; it is local, so each thread started by SetStream begins with no run.
            decimal? prevWeight = null;
            // Number of further equal Stable replies still needed before Stable is reported.
            int weightWasNotChangedTime = 3;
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
                    // Blocks up to the 1 s ReadTimeout set in SetStream.
                    int b = this.m_source.BaseStream.ReadByte();
                    debugCmd.AppendLine($"ok, status {b}");

                    // Any other status, including -1 at end of stream, waits 1 s and retries;
                    // neither the reading nor the stability run is reset.
                    if (b != 6)
                    {
                        Thread.Sleep(1000);
                        continue;
                    }

                    debugCmd.Append("Request current weight...");
                    this.m_source.BaseStream.WriteByte(17);
                    this.m_source.BaseStream.Flush();

                    int hasRead = 0;
                    // Read can return fewer bytes than asked, so the loop continues until all 15
                    // are in.
                    while (hasRead < buf.Length)
                    {
                        // Read returns 0 at the end of the stream, which is reported as an error.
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
                    // Only the fourth consecutive timeout logs, clears the reading and restarts
                    // the stability run.
                    if (++timeoutTryCount > 3)
                    {
                        timeoutTryCount = 0;
                        Logger.Error(debugCmd.ToString());
                        lock (this.m_sync)
                        {
                            this.m_weightInfo = null;
                            prevWeight = null;
                        }
                    }

                    continue;
                }
                catch (Exception exc)
                {
                    // Other failures, such as the reader being disposed by SetStream, are logged
                    // and reset the reading and the run at once.
                    debugCmd.Append("\r\n" + exc.GetType().Name + " - " + exc.Message);
                    Logger.Error(debugCmd.ToString());
                    lock (this.m_sync)
                    {
                        this.m_weightInfo = null;
                        prevWeight = null;
                    }

                    continue;
                }

                WeightInfo res = new WeightInfo();
                // reply[2] is the state flag, where 'O' or 'L' means overload. reply[3] is the sign,
                // reply[4..9] the digits and reply[10..11] the unit.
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
                    // An unknown state flag drops the reply and resets the run, so stability has
                    // to be built up again from scratch.
                    default:
                        lock (this.m_sync)
                        {
                            this.m_weightInfo = null;
                            prevWeight = null;
                        }

                        continue;
                }

                res.WeightType = WeightType.Unknown;

                // Spaces are stripped because AllowDecimalPoint alone accepts neither white space
                // nor a sign; e.g. " 0.850" parses as 0.850.
                string weightInfo = reply.Substring(4, 6).Replace(" ", string.Empty);
                // '.' is the separator whatever the thread's culture.
                NumberFormatInfo numInfo = new NumberFormatInfo();
                numInfo.NumberDecimalSeparator = ".";
                decimal weight;
                if (!decimal.TryParse(weightInfo, NumberStyles.AllowDecimalPoint, numInfo, out weight))
                {
                    lock (this.m_sync)
                    {
                        this.m_weightInfo = null;
                        prevWeight = null;
                    }
                }
                else
                {
                    // The sign is a separate character; '-' with digits 0.850 gives -0.850.
                    if (reply[3] == '-')
                    {
                        weight *= -1;
                    }

                    res.Weight = weight;
                    // Unit text is trimmed and lowercased, so "KG" maps to kg and "g " to g.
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
                                prevWeight = null;
                            }

                            // An unknown unit skips this reply.
                            continue;
                    }

                    // Trace: Stable 1.2 with no run sets the count to 2 and reports Unstable;
                    // Stable 1.2 again lowers it to 1, still Unstable; a third Stable 1.2 lowers
                    // it to 0 and Stable passes through. Math.Max holds it at 0, so later equal
                    // readings stay Stable until the weight changes.
                    if (res.StableState == StableState.Stable)
                    {
                        // The tolerance lies below the smallest step the six-character weight
                        // field can express, so this acts as equality.
                        if (prevWeight != null && Math.Abs(prevWeight.Value - res.Weight) < 0.0000001M)
                        {
                            weightWasNotChangedTime = Math.Max(0, weightWasNotChangedTime - 1);
                            if (weightWasNotChangedTime > 0)
                            {
                                res.StableState = StableState.Unstable;
                            }
                        }
                        else
                        {
                            // A different weight restarts the run from this value and is itself
                            // reported Unstable.
                            weightWasNotChangedTime = 2;
                            prevWeight = res.Weight;
                            res.StableState = StableState.Unstable;
                        }
                    }
                    else
                    {
                        // An Unstable or Overload reply ends the run, so the next Stable one
                        // starts over.
                        prevWeight = null;
                    }

                    // Published only after state, weight, unit and the stability override are
                    // settled.
                    lock (this.m_sync)
                    {
                        this.m_weightInfo = res;
                    }
                }
            }
        }

        public string GetFriendlyName()
        {
            return "CAS AP (Альт. Стабил.)";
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
            // Stops a running poller: the flag ends the loop, and disposing the reader closes the
            // underlying stream so a blocked read fails.
            if (this.m_thread != null)
            {
                this.m_terminating = true;
                this.m_source.Dispose();
                try
                {
                    // Waits up to 5 s, then aborts; any exception is only logged.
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

            // Cleared even when no new stream is given, so callers see null after stopping.
            lock (this.m_sync)
            {
                this.m_weightInfo = null;
            }

            if (stream != null)
            {
                this.m_source = new StreamReader(stream, Encoding.ASCII);
                // Drives the timeout counting in ThreadProc; a stream that does not support
                // timeouts throws here.
                this.m_source.BaseStream.ReadTimeout = 1000;

                this.m_thread = new Thread(this.ThreadProc);
                this.m_thread.Name = "AP (OwnStableAlg)";
                // Reset before Start because stopping a previous thread left it true, which would
                // end the new loop at once.
                this.m_terminating = false;
                this.m_thread.Start();
            }
        }

        /// <summary>
        /// Fixed identifier for this plugin, distinct from the AP plugin's.
        /// </summary>
        public Guid Id => new Guid("{C9B36C74-EFD6-4860-A0A6-9E386EE6B449}");
    }
}
