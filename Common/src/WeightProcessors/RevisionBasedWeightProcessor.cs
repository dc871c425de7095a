using System;

using RendaTec;

namespace Common.WeightProcessors
{
    /// <summary>
    /// For scales that number their weighings: prints once for every new WeightInfo.Revision,
    /// whatever the weight.
    /// </summary>
    public class RevisionBasedWeightProcessor : IWeightProcessor
    {
        private ulong? m_lastRevision;

        public event EventHandler<WeightProcessorPrintEventArgs> Print;

        public WeightInfo Weight { get; private set; }

        public void AddWeigth(WeightInfo weight)
        {
            Weight = weight;
            if (m_lastRevision == weight.Revision) return;

            m_lastRevision = weight.Revision;
            Print?.Invoke(this, new WeightProcessorPrintEventArgs(weight));
        }
    }
}
