using RendaTec;

namespace Common.WeightProcessors
{
    /// <summary>
    /// "Больше или равно заданному значению": prints at or above the value, and is armed again by a
    /// reading below it (or at zero, when the value is 0).
    /// </summary>
    public class LessThanMinimumWeightProcessor : StableWeightProcessor
    {
        public LessThanMinimumWeightProcessor(decimal minStableWeight) : base(minStableWeight)
        {
        }

        protected override bool Rearms(WeightInfo weight)
        {
            return weight.Weight <= 0m || weight.Weight < m_minStableWeight;
        }
    }
}
