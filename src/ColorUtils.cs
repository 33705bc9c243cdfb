using System.Collections.Generic;
using System.Windows.Media;

namespace ExcelAddIn1
{
    public static class ColorUtils
    {
        /// <summary>
        /// count colours running linearly from start through mid to end; the first half ends at mid,
        /// the second half starts there. For example 3 colours are start, mid and end.
        /// </summary>
        public static List<Color> RgbLinearInterpolate(Color start, Color mid, Color end, int count)
        {
            List<Color> colors = new List<Color>();
            for (int i = 0; i < count; i++)
            {
                double t = count == 1 ? 0 : 2.0 * i / (count - 1);
                Color from = t <= 1 ? start : mid;
                Color to = t <= 1 ? mid : end;
                double f = t <= 1 ? t : t - 1;
                colors.Add(Color.FromArgb(
                    (byte)(from.A + (to.A - from.A) * f),
                    (byte)(from.R + (to.R - from.R) * f),
                    (byte)(from.G + (to.G - from.G) * f),
                    (byte)(from.B + (to.B - from.B) * f)));
            }
            return colors;
        }
    }
}
