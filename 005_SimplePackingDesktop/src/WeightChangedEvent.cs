/*
 * Event payload wrapping a single WeightInfo in a readonly field.
 */
using RendaTec;

namespace SimplePackingDesktop
{
	public class WeightChangedEvent
	{
		public readonly WeightInfo WeightInfo;

		public WeightChangedEvent(WeightInfo weightInfo)
		{
			WeightInfo = weightInfo;
		}
	}
}
