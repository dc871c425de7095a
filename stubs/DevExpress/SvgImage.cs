// Stand-in for the outside DevExpress library (DevExpress.Utils.Svg), which cannot be had here.
// The code only stores values of this type (read from its resources); nothing draws them, so a
// button shows its ImageOptions.Image instead.
using System;

namespace DevExpress.Utils.Svg
{
    [Serializable]
    public class SvgImage
    {
    }
}
