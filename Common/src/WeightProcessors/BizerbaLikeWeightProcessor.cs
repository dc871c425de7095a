using RendaTec;

namespace Common.WeightProcessors
{
    /// <summary>
    /// "Простой": prints once per stable weight at or above the minimum; any reading with another
    /// weight arms it again.
    /// </summary>
    public class BizerbaLikeWeightProcessor : StableWeightProcessor
    {
        public BizerbaLikeWeightProcessor(decimal minStableWeight) : base(minStableWeight)
        {
        }

        protected override bool Rearms(WeightInfo weight)
        {
            return weight.Weight != m_printedWeight;
        }
    }
}
