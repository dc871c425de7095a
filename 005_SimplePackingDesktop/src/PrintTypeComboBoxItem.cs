/*
 * Combo box entry wrapping a Settings.WeightProcessors value, whose ToString gives the fixed label
 * shown in the list.
 */
namespace SimplePackingDesktop
{
    class PrintTypeComboBoxItem
    {
        public Settings.WeightProcessors Value { get; set; }

        public override string ToString()
        {
            switch (Value)
            {
                case Settings.WeightProcessors.Bizerba:
                    return "Простой";
                case Settings.WeightProcessors.ZeroRequeired:
                    return "Проход через 0";
                case Settings.WeightProcessors.LessThanMinimum:
                    return "Больше или равно заданному значению";
                // Any value not listed above falls back to the same label as ZeroRequeired.
                default:
                    return "Проход через 0";
            }
        }
    }
}
