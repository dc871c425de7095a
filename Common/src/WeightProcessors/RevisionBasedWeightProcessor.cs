using System;

using RendaTec;

namespace Common.WeightProcessors
{
    /// <summary>
    /// For scales that number their weighings: prints once for every new WeightInfo.Revision,
    /// whatever the weight. Readings before the first weighing (Revision 0) do not print.
    /// </summary>
    public class RevisionBasedWeightProcessor : IWeightProcessor
    {
        private ulong? m_lastRevision;

        public event EventHandler<WeightProcessorPrintEventArgs> Print;

        public WeightInfo Weight { get; private set; }

        public void AddWeigth(WeightInfo weight)
        {
            Weight = weight;
            if (weight.Revision == 0 || m_lastRevision == weight.Revision) return;

            m_lastRevision = weight.Revision;
            Print?.Invoke(this, new WeightProcessorPrintEventArgs(weight));
        }
    }
}
