using System;
using System.Drawing;

namespace ChartLib.Coloring
{
    /// <summary>
    /// Default colors of the chart series: n hues spaced evenly around the color wheel, starting
    /// at red, so every series of a chart gets a color of its own.
    /// </summary>
    public class ColorGenerator
    {
        public virtual Color[] getColors(int n, int alpha = 255)
        {
            Color[] colors = new Color[n];
            for (int i = 0; i < n; i++)
            {
                colors[i] = fromHue(360.0 * i / n, alpha);
            }
            return colors;
        }

        /// <summary>
        /// The color of the given hue in degrees at saturation 0.8 and value 0.85.
        /// </summary>
        private static Color fromHue(double hue, int alpha)
        {
            double v = 0.85;
            double s = 0.8;
            double c = v * s;
            double x = c * (1 - Math.Abs((hue / 60) % 2 - 1));
            double m = v - c;
            double r, g, b;
            switch ((int)(hue / 60) % 6)
            {
                case 0: r = c; g = x; b = 0; break;
                case 1: r = x; g = c; b = 0; break;
                case 2: r = 0; g = c; b = x; break;
                case 3: r = 0; g = x; b = c; break;
                case 4: r = x; g = 0; b = c; break;
                default: r = c; g = 0; b = x; break;
            }
            return Color.FromArgb(alpha, (int)Math.Round((r + m) * 255), (int)Math.Round((g + m) * 255), (int)Math.Round((b + m) * 255));
        }
    }
}
