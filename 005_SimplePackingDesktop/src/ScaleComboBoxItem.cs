/*
 * Combo box entry showing the scale's friendly name; empty text when Scale is null.
 */
using RendaTec;

namespace SimplePackingDesktop
{
    class ScaleComboBoxItem
    {
        public IScale Scale { get; set; }
        public override string ToString()
        {
            if (Scale == null) return string.Empty;
            return Scale.GetFriendlyName();
        }
    }
}
