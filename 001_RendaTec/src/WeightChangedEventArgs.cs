/*
 * Carries the reading that a WeightChanged event reports, which is null when a scale loses its
 * reading.
 */
using System;

namespace RendaTec
{
    public class WeightChangedEventArgs : EventArgs
    {
        public readonly WeightInfo WeightInfo;

        public WeightChangedEventArgs(WeightInfo info)
        {
            WeightInfo = info;
        }
    }
}
