using System;
using System.Drawing;

namespace ChartLib.Coloring
{
    /// <summary>
    /// A color ramp through the given colors, spaced evenly from 0 to 1; values between two of
    /// them blend linearly.
    /// </summary>
    public class ColorBlender
    {
        private readonly Color[] colors;

        public ColorBlender(Color[] colors)
        {
            this.colors = colors;
        }

        /// <summary>
        /// The color at the given fraction; values outside 0 to 1 take the end colors.
        /// </summary>
        public Color getColor(double value)
        {
            if (colors.Length == 1)
            {
                return colors[0];
            }
            double position = Math.Max(0, Math.Min(1, value)) * (colors.Length - 1);
            int lower = Math.Min((int)position, colors.Length - 2);
            double f = position - lower;
            Color a = colors[lower];
            Color b = colors[lower + 1];
            return Color.FromArgb(
                (int)Math.Round(a.A + (b.A - a.A) * f),
                (int)Math.Round(a.R + (b.R - a.R) * f),
                (int)Math.Round(a.G + (b.G - a.G) * f),
                (int)Math.Round(a.B + (b.B - a.B) * f));
        }
    }
}
