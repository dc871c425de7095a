using RendaTec;

namespace Common.WeightProcessors
{
    /// <summary>
    /// "Проход через 0": after a print, the scale must return to zero before the next one.
    /// </summary>
    public class ZeroWeightRequiredProcessor : StableWeightProcessor
    {
        public ZeroWeightRequiredProcessor(decimal minStableWeight) : base(minStableWeight)
        {
        }

        protected override bool Rearms(WeightInfo weight)
        {
            return weight.Weight <= 0m;
        }
    }
}
