/*
 * Plugin that polls a scale on its own thread using a byte-level request and acknowledge exchange.
 * Each cycle sends 0x05 and expects 0x15, then sends a fixed request frame and expects 0x06. It
 * then reads a framed response with ReadCommand and answers it with 0x06. A 9-byte response with
 * code 0x3A becomes a kg reading stored under m_sync. An unexpected byte, frame or code clears the
 * stored reading, and the thread reads or discards input before the next cycle. SetStream replaces
 * the stream and restarts the thread, and GetWeightInfo returns a clone of the stored reading.
 */
using System;
using System.Threading;
using BSLogs;

// ReSharper disable InconsistentNaming

namespace RendaTec.ScalePlugins.ShtrihPrint
{
    public class Scale : IScale
    {
        public Guid Id
        {
            // A new Guid is built on each call. Its value never changes, so comparisons by value
            // are unaffected.
            get { return new Guid("{A1067379-AE4F-4805-878F-15FB5C2DFD37}"); }
        }

        private object m_sync = new object();

        private System.IO.Stream m_stream;
        private bool m_terminating;
        private WeightInfo m_weightInfo;
        private Thread m_thread;

        /// <summary>
        /// Drains input in 100-byte reads until a read returns fewer bytes, then waits 1 s before
        /// the next request. A read that times out throws out of this method into ThreadProc's
        /// catch.
        /// </summary>
        private void DiscardBuffer(System.IO.Stream stream)
        {
            var buf = new byte[100];
            while (stream.Read(buf, 0, buf.Length) == buf.Length)
                ;
            Thread.Sleep(1000);
        }

        /// <summary>
        /// Keeps reading until the buffer is full. A zero-byte read at end of stream is reported as
        /// an error.
        /// </summary>
        private void ReadBuffer(System.IO.Stream stream, byte[] buffer)
        {
            var length = 0;
            while (length != buffer.Length)
            {
                var n = stream.Read(buffer, length, buffer.Length - length);
                if (n == 0)
                    throw new System.IO.EndOfStreamException();
                length += n;
            }
        }

        /// <summary>
        /// A frame starts with 0x02, followed by a length byte n. The n bytes plus one more are
        /// then read, so the returned buffer holds n + 1 bytes. A length byte of 8 gives the 9-byte
        /// response that ThreadProc decodes. Any other first byte discards pending input and
        /// returns null.
        /// </summary>
        private byte[] ReadCommand(System.IO.Stream stream)
        {
            var b = stream.ReadByte();
            if (b != 0x02)
            {
                DiscardBuffer(stream);
                return null;
            }

            var length = stream.ReadByte();
            var buffer = new byte[length + 1];
            ReadBuffer(stream, buffer);
            return buffer;
        }

        private void ThreadProc()
        {
            // Fixed request frame, sent unchanged on every cycle.
            var w = new[] { (byte)0x02, (byte)0x05, (byte)0x3A, (byte)0x30, (byte)0x30, (byte)0x33, (byte)0x30, (byte)0x3C };

            while (!m_terminating)
            {
                try
                {
                    // Request a weight
                    m_stream.WriteByte(0x05);

                    // Expected NAK
                    var b = m_stream.ReadByte();
                    // Any other answer means the device is sending something else. That frame is
                    // read and acknowledged with 0x06, so the input is consumed before the next
                    // cycle starts.
                    if (b != 0x15)
                    {
                        lock (m_sync)
                        {
                            m_weightInfo = null;
                        }

                        // Error, unexpected byte
                        Logger.Trace($"Readed 0x{b:X2} while expected {0x15}.");
                        // Try to read command
                        ReadCommand(m_stream);
                        // Send ACK
                        m_stream.WriteByte(0x06);
                        continue;
                    }
                    // Send request to read weight
                    m_stream.Write(w, 0, w.Length);
                    b = m_stream.ReadByte();

                    // Expected ACK
                    if (b != 0x06)
                    {
                        lock (m_sync)
                        {
                            m_weightInfo = null;
                        }

                        Logger.Trace($"Readed 0x{b:X2} while expected {0x06}.");
                        DiscardBuffer(m_stream);
                        continue;
                    }

                    // Read response
                    var resp = ReadCommand(m_stream);
                    if (resp == null)
                    {
                        lock (m_sync)
                        {
                            m_weightInfo = null;
                        }

                        Logger.Trace($"ReadCommand returns null");
                        // Error, discard buffer
                        DiscardBuffer(m_stream);
                        continue;
                    }

                    // Write ACK
                    m_stream.WriteByte(0x06);

                    // Check response length, command code
                    if (resp.Length == 9)
                    {
                        if (resp[0] == 0x3A)
                        {
                            // Bytes 3 and 4 hold the weight as a 16-bit value in thousandths of a
                            // kilogram. BitConverter uses the machine's byte order, so on a
                            // little-endian host 0xE8, 0x03 gives 1000, which is 1.000 kg. Bit
                            // value 16 in byte 2 marks a stable reading.
                            var w1 = BitConverter.ToInt16(resp, 3);
                            var stable = (resp[2] & 16) == 16;
                            var weight = new WeightInfo
                            {
                                StableState = stable ? StableState.Stable : StableState.Unstable,
                                Weight = (decimal)(w1/1000F),
                                WeightType = WeightType.Unknown,
                                WeightUnit = WeightUnit.kg
                            };

                            lock (m_sync)
                            {
                                m_weightInfo = weight;
                            }
                        }
                        else
                        {
                            lock (m_sync)
                            {
                                m_weightInfo = null;
                            }
                            
                            Logger.Trace($"Unexpected command code 0x{resp[0]:X2}");
                        }
                    }
                    else
                    {
                        lock (m_sync)
                        {
                            m_weightInfo = null;
                        }
                        Logger.Trace($"Unexpected command lenght 0x{resp.Length:X2}");
                    }
                    // Pause between polls. The error paths above skip this pause, though
                    // DiscardBuffer already waits 1 s.
                    Thread.Sleep(200);
                }
                catch (TimeoutException)
                {
                    Logger.Trace("Timeout reading data");
                }
                catch (Exception ex)
                {
                    Logger.Trace("Exception while reading data. " + ex.GetType().Name + " - " + ex.Message);
                }
            }
        }

        public string GetFriendlyName()
        {
            return "Штрих-ПРИНТ v1.3";
        }

        public WeightInfo GetWeightInfo()
        {
            lock (m_sync)
            {
                return (WeightInfo)m_weightInfo?.Clone();
            }
        }

        public void SetStream(System.IO.Stream stream)
        {
            if (m_thread != null)
            {
                m_terminating = true;
                // Disposing the stream makes the thread's blocked read fail. The thread then has 5
                // s to see m_terminating before it is aborted.
                m_stream.Dispose();

                try
                {
                    if (!m_thread.Join(5000))
                    {
                        m_thread.Abort();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(Logger.FormatException(ex));
                }
            }

            lock (m_sync)
            {
                m_weightInfo = null;
            }

            if (stream != null)
            {
                m_stream = stream;
                // The 1 s read timeout limits each blocking read in ThreadProc and DiscardBuffer.
                m_stream.ReadTimeout = 1000;
                m_thread = new Thread(ThreadProc);
                m_thread.Name = "ShtrihPrint scale";
                m_terminating = false;
                m_thread.Start();
            }
        }
    }
}
