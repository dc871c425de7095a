using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using RendaTec;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The scale drivers as ScaleControl uses them: found through ScaleEnumerator and fed a stream on
    /// which a fake device answers each request.
    /// </summary>
    public class ScaleDriverTests
    {
        [Fact]
        public void EnumeratorListsEveryDriverById()
        {
            var scales = ScaleEnumerator.Enumerate();

            Assert.Equal(25, scales.Select(s => s.Id).Distinct().Count());
            Assert.All(scales, s => Assert.Same(s, ScaleEnumerator.GetScaleById(s.Id.ToString())));
            Assert.All(scales, s => Assert.False(string.IsNullOrEmpty(s.GetFriendlyName())));
            Assert.IsType<RendaTec.ScalePlugins.Emulator.Scale>(ScaleEnumerator.GetScaleById(RendaTec.ScalePlugins.Emulator.Scale.EmulatorId));
            Assert.IsType<RendaTec.ScalePlugins.MassaK_PTB.Scale>(ScaleEnumerator.GetScaleById(RendaTec.ScalePlugins.MassaK_PTB.Scale.Guid));
            Assert.IsType<RendaTec.ScalePlugins.MassaK_Rseries.Scale>(ScaleEnumerator.GetScaleById(RendaTec.ScalePlugins.MassaK_Rseries.Scale.Guid));
            Assert.Null(ScaleEnumerator.GetScaleById(""));
        }

        [Fact]
        public void ReceiverDeliversEmulatorWeightsWithoutPort()
        {
            var stable = new List<decimal>();
            var receiver = new ScaleWeightReceiver();
            receiver.WeightChanged += (sender, e) =>
            {
                lock (stable)
                {
                    if (e.WeightInfo?.StableState == StableState.Stable)
                        stable.Add(e.WeightInfo.Weight);
                }
            };
            receiver.ScaleId = RendaTec.ScalePlugins.Emulator.Scale.EmulatorId.ToString();
            try
            {
                // A stable load, back to zero, then another load.
                Assert.True(WaitUntil(() =>
                {
                    lock (stable)
                    {
                        var load = stable.FindIndex(w => w > 0);
                        var zero = load < 0 ? -1 : stable.FindIndex(load, w => w == 0);
                        var next = zero < 0 ? -1 : stable.FindIndex(zero, w => w > 0);
                        return next >= 0 && stable[next] != stable[load];
                    }
                }, 8000), string.Join(" ", stable));
            }
            finally
            {
                receiver.Stop();
            }
        }

        // Rules of the fake device: "request=reply;..." in hex, "*" for what the device sends unasked,
        // a reply starting with ' is text. The optional bad device must clear the reading again.

        [Theory]
        [InlineData("A4D", "45=D2 04;48=80 04", "12.34 kg Stable Unknown", "45=D2;48=80 04")]
        [InlineData("A4D", "45=2E FB;48=80 04", "-12.34 kg Stable Unknown")]
        [InlineData("ATB", "4A=80 00 DC 05 00", "1.500 g Stable Gross")]
        [InlineData("ATB_1K", "4A=90 00 D2 04 00", "0.1234 g Stable Net")]
        public void MassaKBinary(string driver, string device, string expected, string badDevice = null) => Decode(driver, device, expected, badDevice);

        [Theory]
        [InlineData("MassaK_PTB", "F855CE0100230114=F855CE090024D2040000010100001202", "1.234 kg Stable Gross")]
        [InlineData("MassaK_Rseries", "F855CE0100230114=F855CE0900242EFBFFFF02010100A45D", "-12.34 kg Stable Net", "F855CE0100230114=F855CE0900242EFBFFFF02010100A45E")]
        public void MassaKProtocol100(string driver, string device, string expected, string badDevice = null) => Decode(driver, device, expected, badDevice);

        [Theory]
        [InlineData("BW", "44='ST,GS,01   12.345 kg\r\n", "12.345 kg Stable Gross", "44='ST,GS,01  12.345 kg\r\n")]
        [InlineData("BW_Cont", "*='ST,GS,01   12.345 kg\r\n", "12.345 kg Stable Gross")]
        [InlineData("CI", "00='US,NT,01    1.500 kg\r\n", "1.500 kg Unstable Net")]
        [InlineData("RWP", "*='OL,NT,01   12.345 kg\r\n", "12.345 kg Overload Net")]
        public void CasLines(string driver, string device, string expected, string badDevice = null) => Decode(driver, device, expected, badDevice);

        [Theory]
        [InlineData("AP", "05=06;11='xxS+ 1.234kgxxx", "1.234 kg Stable Unknown")]
        [InlineData("AP_OwnStable", "05=06;11='xxS+ 1.234kgxxx", "1.234 kg Stable Unknown")]
        [InlineData("DBH", "05=06;11='xxS+ 1.234kgxxx", "1.234 kg Stable Unknown", "05=06;11='xx?+ 1.234kgxxx")]
        public void CasAp(string driver, string device, string expected, string badDevice = null) => Decode(driver, device, expected, badDevice);

        [Theory]
        [InlineData("CAS_PB", "*=' 1.234 kg\r\n", "1.234 kg Stable Unknown", "*=' 1.234kg\r\n")]
        [InlineData("CITYX", "*='-1.250\r\n", "-1.250 kg Stable Unknown", "*='-1,250\r\n")]
        [InlineData("Citizen", "5B575D='ABCD+        123.4567  g\r\n", "123.4567 g Stable Unknown", "5B575D='ABCD+       123.4567  g\r\n")]
        [InlineData("Demcom", "*='+1.25 kg\r\n", "1.25 kg Stable Unknown", "*='1.25\r\n")]
        [InlineData("MAS", "*='ST,GS,+  12.500 kg\r\n", "12.500 kg Stable Gross", "*='XX,GS,+  12.500 kg\r\n")]
        [InlineData("Mera_Auto", "*='#-12.50S\r\n", "-12.50 kg Stable Unknown", "*='#-12.50X\r\n")]
        [InlineData("ShekelMERAV", "*='W-  1.250\r\n", "-1.250 kg Stable Unknown", "*='W\r\n")]
        [InlineData("VISHAY_VT200_220", "*='P+001.50\r\n", "1.50 kg Stable Gross", "*='P+001.5\r\n")]
        public void OwnTextLines(string driver, string device, string expected, string badDevice) => Decode(driver, device, expected, badDevice);

        [Theory]
        [InlineData("CL5000J", "524E000000002C00003A3AA00D=574E0000000000000000000000000003000000000000D204000000000000000000000000000000000000", "1.234 kg Stable Gross",
            "524E000000002C00003A3AA00D=574F0000000000000000000000000003000000000000D204000000000000000000000000000000000000")]
        [InlineData("Mera_MW", "*='ABCDEFGHI+0012.50 kgXY\u001e", "12.50 kg Stable Unknown", "*='ABCDEFGHI+0012.50 kgXY\u001f")]
        [InlineData("ModBusDynamic", "010400640014B1DA=0104280000000000000000000000000000000004D2000000000000000000000000000000000000000000000000", "1.234 kg Stable Unknown",
            "010400640014B1DA=0104280000000000000000000000000000000004D20000000000000000000000000000000000000000000000")]
        [InlineData("ShtrihPrint", "05=15;02053A303033303C=0602083A0010D204000000F4", "1.234 kg Stable Unknown", "05=15;02053A303033303C=0602083B0010D204000000F4")]
        public void OwnBinary(string driver, string device, string expected, string badDevice) => Decode(driver, device, expected, badDevice);

        // The device's end of the line ends: the reading is cleared and the driver's thread ends.
        [Theory]
        [InlineData("CI", "00='US,NT,01    1.500 kg\r\n")]
        [InlineData("CITYX", "*='-1.250\r\n")]
        [InlineData("CAS_PB", "*=' 1.234 kg\r\n")]
        public void EndOfStreamClearsTheReadingAndEndsTheThread(string driver, string device)
        {
            var scale = NewDriver(driver);
            using (var line = new FakeDevice(device))
            {
                scale.SetStream(line);
                try
                {
                    Assert.NotNull(WaitFor(scale, i => i != null));
                    var thread = DriverThread(scale);
                    line.End();
                    Assert.Null(WaitFor(scale, i => i == null));
                    Assert.True(WaitUntil(() => !thread.IsAlive, 2000));
                }
                finally
                {
                    Stop(scale, line);
                }
            }
        }

        [Fact]
        public void ApPollsOnAfterAReplyWithAnUnknownUnitAndClearsTheReadingWhenTheScaleFallsSilent()
        {
            var scale = NewDriver("AP");
            using (var line = new FakeDevice("05=06;11='xxS+ 1.234zzxxx"))
            {
                scale.SetStream(line);
                try
                {
                    Assert.True(WaitUntil(() => line.Replies >= 4, 5000));
                    line.Rules = "05=06;11='xxS+ 1.234kgxxx";
                    Assert.Equal(1.234m, WaitFor(scale, i => i != null)?.Weight);
                    // No more answers: every read times out, and a few timeouts in a row clear the reading.
                    line.Rules = "FF=00";
                    Assert.Null(WaitFor(scale, i => i == null));
                }
                finally
                {
                    Stop(scale, line);
                }
            }
        }

        [Fact]
        public void MassaK_PTB_RevisionChangesOnlyOnNewWeighing()
        {
            const string stable = "F855CE0100230114=F855CE090024D2040000010100001202";
            const string empty = "F855CE0100230114=F855CE0900240000000001010000977A";
            var scale = NewDriver("MassaK_PTB");
            using (var device = new FakeDevice(stable))
            {
                scale.SetStream(device);
                try
                {
                    var first = WaitFor(scale, i => i?.StableState == StableState.Stable);
                    var replies = device.Replies;
                    Assert.True(WaitUntil(() => device.Replies >= replies + 3, 5000));
                    Assert.Equal(first.Revision, scale.GetWeightInfo().Revision);

                    // The same weight, unstable for a while, then stable again: a new weighing.
                    device.Rules = "F855CE0100230114=F855CE090024D2040000010000002235";
                    Assert.Equal(first.Revision, WaitFor(scale, i => i?.StableState == StableState.Unstable).Revision);
                    device.Rules = stable;
                    Assert.Equal(first.Revision + 1, WaitFor(scale, i => i?.StableState == StableState.Stable).Revision);

                    // A stable 0 kg once the load is off is no new weighing; the load put back is.
                    device.Rules = empty;
                    var off = WaitFor(scale, i => i?.Weight == 0);
                    Assert.Equal((0m, first.Revision + 1), (off.Weight, off.Revision));
                    device.Rules = stable;
                    Assert.Equal(first.Revision + 2, WaitFor(scale, i => i?.Weight > 0).Revision);

                    // The driver reused on a new stream, the scale empty: no weighing yet on it.
                    using (var again = new FakeDevice(empty))
                    {
                        scale.SetStream(again);
                        Assert.Equal(0ul, WaitFor(scale, i => i != null).Revision);
                    }
                }
                finally
                {
                    Stop(scale, device);
                }
            }
        }

        private static void Decode(string driver, string device, string expected, string badDevice)
        {
            var parts = expected.Split(' ');
            var want = new WeightInfo(decimal.Parse(parts[0], CultureInfo.InvariantCulture),
                (StableState)Enum.Parse(typeof(StableState), parts[2]))
            {
                WeightUnit = (WeightUnit)Enum.Parse(typeof(WeightUnit), parts[1]),
                WeightType = (WeightType)Enum.Parse(typeof(WeightType), parts[3])
            };
            var scale = NewDriver(driver);
            using (var line = new FakeDevice(device))
            {
                scale.SetStream(line);
                try
                {
                    Assert.Equal(want, WaitFor(scale, want.Equals));
                    if (badDevice != null)
                    {
                        line.Rules = badDevice;
                        Assert.Null(WaitFor(scale, i => i == null));
                    }
                }
                finally
                {
                    Stop(scale, line);
                }
            }
        }

        /// <summary>
        /// Raises the driver's own stop flag and closes the line, so that the driver's thread ends on
        /// its own and SetStream(null) finds no thread to abort (Mono 6.8 now and then dies raising the
        /// ThreadAbortException). Half the drivers go on reading a closed line until the flag is set.
        /// </summary>
        private static void Stop(IScale scale, Stream line)
        {
            foreach (var terminating in Fields(scale).Where(f => f.Name.EndsWith("terminating")))
                terminating.SetValue(scale, true);
            line.Dispose();
            var thread = DriverThread(scale);
            WaitUntil(() => thread == null || !thread.IsAlive, 2000);
            scale.SetStream(null);
        }

        private static System.Reflection.FieldInfo[] Fields(IScale scale) =>
            scale.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

        /// <summary>The driver's reading thread, or null when it has none running.</summary>
        private static Thread DriverThread(IScale scale) =>
            Fields(scale).Where(f => f.FieldType == typeof(Thread)).Select(f => (Thread)f.GetValue(scale)).FirstOrDefault();

        /// <summary>
        /// A new instance of the listed driver, so that tests running at once do not share one.
        /// </summary>
        private static IScale NewDriver(string name) => (IScale)Activator.CreateInstance(ScaleEnumerator.Enumerate()
            .Single(s => s.GetType().Namespace == "RendaTec.ScalePlugins." + name).GetType());

        private static WeightInfo WaitFor(IScale scale, Func<WeightInfo, bool> condition)
        {
            WeightInfo info = null;
            WaitUntil(() => condition(info = scale.GetWeightInfo()), 5000);
            return info;
        }

        private static bool WaitUntil(Func<bool> condition, int timeoutMs)
        {
            var until = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (!condition())
            {
                if (DateTime.UtcNow > until)
                    return false;
                Thread.Sleep(10);
            }
            return true;
        }

        /// <summary>
        /// The device end of a serial line. A request written to it queues its reply; "*" data is sent
        /// whenever the line is idle. A silent line times out after at most 50 ms.
        /// </summary>
        private sealed class FakeDevice : Stream
        {
            private readonly object m_sync = new object();
            private readonly Queue<byte> m_input = new Queue<byte>();
            private readonly List<byte> m_written = new List<byte>();
            private Dictionary<string, byte[]> m_rules;
            private bool m_closed;
            private bool m_ended;

            public FakeDevice(string rules)
            {
                Rules = rules;
            }

            public int Replies { get; private set; }

            public string Rules
            {
                set
                {
                    var rules = value.Split(';').Select(r => r.Split(new[] { '=' }, 2))
                        .ToDictionary(p => p[0].Replace(" ", ""), p => p[1].StartsWith("'")
                            ? Encoding.ASCII.GetBytes(p[1].Substring(1))
                            : Hex(p[1].Replace(" ", "")));
                    lock (m_sync)
                    {
                        m_rules = rules;
                    }
                }
            }

            private static byte[] Hex(string hex) =>
                Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();

            private void Reply(byte[] data)
            {
                foreach (var b in data)
                    m_input.Enqueue(b);
                Replies++;
                Monitor.PulseAll(m_sync);
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                lock (m_sync)
                {
                    if (m_closed)
                        throw new ObjectDisposedException(nameof(FakeDevice));
                    m_written.AddRange(buffer.Skip(offset).Take(count));
                    var written = BitConverter.ToString(m_written.ToArray()).Replace("-", "");
                    var request = m_rules.Keys.FirstOrDefault(k => k != "*" && written.EndsWith(k, StringComparison.Ordinal));
                    if (request != null)
                    {
                        m_written.Clear();
                        Reply(m_rules[request]);
                    }
                }
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                var deadline = Environment.TickCount + Math.Min(ReadTimeout > 0 ? ReadTimeout : 50, 50);
                lock (m_sync)
                {
                    while (m_input.Count == 0)
                    {
                        if (m_closed)
                            throw new ObjectDisposedException(nameof(FakeDevice));
                        if (m_ended)
                            return 0;
                        var left = deadline - Environment.TickCount;
                        if (m_rules.TryGetValue("*", out var unasked))
                        {
                            Monitor.Wait(m_sync, 20);
                            if (!m_closed)
                                Reply(unasked);
                        }
                        else if (left <= 0)
                            throw new TimeoutException();
                        else
                            Monitor.Wait(m_sync, left);
                    }

                    var n = Math.Min(count, m_input.Count);
                    for (var i = 0; i < n; i++)
                        buffer[offset + i] = m_input.Dequeue();
                    return n;
                }
            }

            /// <summary>The end of the stream: no more replies, and a read returns 0.</summary>
            public void End()
            {
                lock (m_sync)
                {
                    m_ended = true;
                    m_rules = new Dictionary<string, byte[]>();
                    Monitor.PulseAll(m_sync);
                }
            }

            protected override void Dispose(bool disposing)
            {
                lock (m_sync)
                {
                    m_closed = true;
                    Monitor.PulseAll(m_sync);
                }
                base.Dispose(disposing);
            }

            public override bool CanRead => true;
            public override bool CanSeek => false;
            public override bool CanWrite => true;
            public override bool CanTimeout => true;
            public override int ReadTimeout { get; set; }
            public override int WriteTimeout { get; set; }
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
        }
    }
}
