/*
 * Plugin that reads ASCII lines from a stream on its own thread; each line holds one or two
 * 8-character weight fields separated by a space. In each field, the first byte carries net/gross
 * and stability flags, the second character the sign, and the last six the number. When a line has
 * two fields, the larger weight is stored. A line with no usable field, or any format error,
 * clears the stored reading. SetStream tears down any earlier reader thread and starts a new one,
 * and GetWeightInfo returns a clone of the stored reading under m_sync.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using BSLogs;
using StreamReader = System.IO.StreamReader;
using StreamWriter = System.IO.StreamWriter;

// ReSharper disable InconsistentNaming

namespace RendaTec.ScalePlugins.VISHAY_VT200_220
{
    public class Scale : IScale
    {
        static public Guid Guid { get { return new Guid("{02a5f431-4156-4470-91c4-4f6c9caad462}"); } } 
        public Guid Id { get { return Guid; } }
        public string GetFriendlyName() { return "VISHAY VT200/220"; }

        private object m_sync = new object();
        private WeightInfo m_weightInfo;

        private StreamReader m_source;

        private Thread m_thread;
        private bool m_terminating;

        /// <summary>
        /// A line with more space-separated fields than this is a format error.
        /// </summary>
        private const int m_maxLinesCount = 2;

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
                // Disposing the reader closes the stream. If the old thread is still alive it is
                // aborted without waiting, and any exception from Abort is ignored.
                m_source.Dispose();

                try
                {
                    if (m_thread.IsAlive)
                        m_thread.Abort();
                }
                catch (Exception) { }
            }
            
            lock (m_sync)
            {
                m_weightInfo = null;
            }

            if (stream != null)
            {
                m_source = new StreamReader(stream, Encoding.ASCII);
                // With 200 ms timeouts, ReadLine ends in TimeoutException when no line arrives.
                // ThreadProc then reads again without clearing the stored reading.
                m_source.BaseStream.WriteTimeout = 200;
                m_source.BaseStream.ReadTimeout = 200;
                m_thread = new Thread(ThreadProc);
                m_terminating = false;
                m_thread.Start();
            }
        }

        private void ThreadProc()
        {
            Thread.CurrentThread.Name = GetFriendlyName();
            NumberFormatInfo nfi = new NumberFormatInfo
            {
                NumberDecimalSeparator = "."
            };
            while (!m_terminating)
            {
                string rawWeight = string.Empty;
                try
                {
                    rawWeight = m_source.ReadLine();
                }
                catch (TimeoutException)
                {
                    Logger.Trace("Timeout");
                    continue;
                }
                catch (Exception e)
                {
                    Logger.Trace(e.Message);
                    break;
                }

                // A null line means the stream ended; the thread clears the reading and ends.
                if (rawWeight == null)
                {
                    lock (m_sync)
                    {
                        m_weightInfo = null;
                    }
                    break;
                }

                try
                {
                    if (String.IsNullOrEmpty(rawWeight))
                        throw new FormatException("Line is empty!");

                    // The line is split on single spaces, so "a b" gives 2 fields. Two spaces in a
                    // row give an empty field, which then fails the length check below.
                    string[] lines = rawWeight.Split(' ');
                    if(lines.Length>m_maxLinesCount)
                        throw new FormatException($"Got {lines.Length} lines. (MAX: {m_maxLinesCount})");

                    var weightInfos = new List<WeightInfo>();

                    for (int i = 0; i < lines.Length; i++)
                    {
                        // With two fields, a field of the wrong length is logged and skipped. With
                        // a single field it throws instead, and the catch below clears the stored
                        // reading.
                        if(lines[i].Length!=8)
                        {
                            if(lines.Length !=1)
                                Logger.Warning($"Line №{i} has format '{lines[i]}' and cant be used like weight info");
                            else
                                throw new FormatException($"Line №{i} has format '{lines[i]}' and cant be used like weight info");
                            continue;
                        }

                        var weightInfo = new WeightInfo();

                        var bytes = Encoding.ASCII.GetBytes(lines[i]);
                        // Bit value 2 of the first byte selects Net over Gross, and bit value 16
                        // marks the reading Stable.
                        if ((bytes[0] & 2) == 2)
                        {
                            weightInfo.WeightType = WeightType.Net;
                        }
                        else
                        {
                            weightInfo.WeightType = WeightType.Gross;
                        }

                        if ((bytes[0] & 16) == 16)
                        {
                            weightInfo.StableState = StableState.Stable;
                        }
                        else
                        {
                            weightInfo.StableState = StableState.Unstable;
                        }

                        // Characters 2 to 7 hold the number and character 1 the sign. For
                        // "x-01.500" the text "01.500" parses to 1.500, and the '-' turns it into
                        // -1.500.
                        string weightString = lines[i].Substring(2, 6);
                        decimal weight;

                        if (!Decimal.TryParse(weightString, NumberStyles.AllowDecimalPoint, nfi, out weight))
                        {
                            Logger.Warning($"Line №{i} '{lines[i]}' has invalid weight '{weightString}' and cant be used like weight info");
                            continue;
                        }

                        if (lines[i][1] == '-')
                            weight*= -1;

                        weightInfo.Weight = weight;
                        weightInfo.WeightUnit = WeightUnit.kg;
                        weightInfos.Add(weightInfo);
                    }

                    // The field with the larger weight wins, and the first one wins on a tie: 1.2
                    // and 3.4 give 3.4, and -5 and 1 give 1. If no field parsed, null is stored.
                    WeightInfo actualweigt = null;

                    foreach (var weightInfo in weightInfos)
                    {
                        if(actualweigt==null)
                            actualweigt = weightInfo;
                        else
                        {
                            if (actualweigt.Weight < weightInfo.Weight)
                                actualweigt = weightInfo;
                        }
                    }

                    lock (m_sync)
                    {
                        m_weightInfo = actualweigt;
                    }
                }
                catch (Exception e)
                {
                    Logger.Trace(e.Message);
                    lock (m_sync)
                    {
                        m_weightInfo = null;
                    }
                }
            }
        }
    }
}
