using System;

using RendaTec;

namespace Common.WeightProcessors
{
    /// <summary>
    /// Decides from the stream of scale readings when a weighing is to be registered, and raises
    /// Print for it.
    /// </summary>
    public interface IWeightProcessor
    {
        event EventHandler<WeightProcessorPrintEventArgs> Print;

        /// <summary>
        /// The last reading received, or null before the first.
        /// </summary>
        WeightInfo Weight { get; }

        void AddWeigth(WeightInfo weight);
    }

    public class WeightProcessorPrintEventArgs : EventArgs
    {
        public WeightProcessorPrintEventArgs(WeightInfo weight)
        {
            Weight = weight;
        }

        public WeightInfo Weight { get; }
    }

    /// <summary>
    /// The common part of the processors: a stable reading above zero and at or above the minimum
    /// prints when the processor is armed, which disarms it; each processor says when it is armed
    /// again.
    /// </summary>
    public abstract class StableWeightProcessor : IWeightProcessor
    {
        protected readonly decimal m_minStableWeight;
        private bool m_armed = true;

        protected StableWeightProcessor(decimal minStableWeight)
        {
            m_minStableWeight = minStableWeight;
        }

        public event EventHandler<WeightProcessorPrintEventArgs> Print;

        public WeightInfo Weight { get; private set; }

        public void AddWeigth(WeightInfo weight)
        {
            Weight = weight;

            if (!m_armed && Rearms(weight)) m_armed = true;

            // An empty scale is never a portion, even with a minimum of 0.
            if (m_armed && weight.StableState == StableState.Stable && weight.Weight > 0m
                && weight.Weight >= m_minStableWeight)
            {
                m_armed = false;
                m_printedWeight = weight.Weight;
                Print?.Invoke(this, new WeightProcessorPrintEventArgs(weight));
            }
        }

        /// <summary>
        /// The weight of the last reading that printed.
        /// </summary>
        protected decimal m_printedWeight;

        protected abstract bool Rearms(WeightInfo weight);
    }
}
