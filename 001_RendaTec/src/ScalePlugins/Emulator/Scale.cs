using System;
using System.Diagnostics;
using System.IO;

namespace RendaTec.ScalePlugins.Emulator
{
    /// <summary>
    /// Scale without a device or port. Each reading is worked out from the time since the first
    /// one: every 2 s cycle shows a stable zero, a load going on, the load held stable and the load
    /// taken off. The load changes from cycle to cycle (0.250 to 1.250 kg).
    /// </summary>
    public class Scale : IScale
    {
        private const long CycleMs = 2000;

        private readonly object m_sync = new object();
        private readonly Stopwatch m_clock = new Stopwatch();

        public static Guid EmulatorId => new Guid("{1FE96EA4-238C-415A-AD84-D2FF9D50C4F2}");

        public Guid Id => EmulatorId;

        public string GetFriendlyName() => "Эмулятор весов";

        public WeightInfo GetWeightInfo()
        {
            long ms;
            lock (m_sync)
            {
                // The clock starts with the first reading, so building the driver starts nothing.
                m_clock.Start();
                ms = m_clock.ElapsedMilliseconds;
            }

            var phase = ms % CycleMs;
            var load = (ms / CycleMs % 5 + 1) * 0.250m;
            var info = new WeightInfo { WeightUnit = WeightUnit.kg, WeightType = WeightType.Gross };
            if (phase < 500)
            {
                info.StableState = StableState.Stable;
            }
            else if (phase < 750 || phase >= 1750)
            {
                info.Weight = load / 2;
                info.StableState = StableState.Unstable;
            }
            else
            {
                info.Weight = load;
                info.StableState = StableState.Stable;
            }
            return info;
        }

        /// <summary>
        /// No stream is read. A call starts the cycle again from zero.
        /// </summary>
        public void SetStream(Stream stream)
        {
            lock (m_sync)
            {
                m_clock.Reset();
            }
        }
    }
}
