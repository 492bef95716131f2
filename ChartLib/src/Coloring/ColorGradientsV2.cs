/*
 * Maps numbers to colors. The abstract base turns a value into a fraction between 0 and 1 against
 * Min and Max, clamps it, and passes it to a subclass's doGetColor. HeatmapColorGenerator2
 * precomputes a 1020-entry table that runs red, yellow, green, cyan, blue and indexes it in
 * reverse, so high values come out red. ColorRampGenerator hands the fraction to a ColorBlender
 * built from five fixed colors or from caller-supplied colors.
 */
using EnvironmentVariables;
using System;
using System.Drawing;
namespace ChartLib.Coloring
{
    /// <summary>
    /// calculates a color for a given value, either by a ramp or by another method
    /// </summary>
    public abstract class AColorGradientGenerator
    {
        private double min;
        private double max=1;
        public AColorGradientGenerator(double min, double max)
        {
            this.min = min;
            this.max = max;
        }
        /// <summary>
        /// takes the value and scales it between (0 - 1) using min and max, values outside are clamped
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public Color getColor(double value)
        {
            // Zero, NaN and infinite inputs skip scaling and always give white.
            if (value == 0 || double.IsNaN(value) || double.IsInfinity(value))
                return Color.White;
            // For example, min 10, max 20 and value 15 give 0.5. When min equals max, a value
            // equal to min gives 0/0 = NaN, which becomes 0, while larger values give +Infinity,
            // which the clamp below turns into 1.
            value = ((value - this.min) / (this.max - this.min));
            if (double.IsNaN(value))
                value = 0;
            value = Math.Min(1, value);
            value = Math.Max(0, value);
            return doGetColor(value);
        }
        protected abstract Color doGetColor(double percent);
        public double Min
        {
            get
            {
                return this.min;
            }
        }
        public double Max
        {
            get
            {
                return this.max;
            }
        }
    }
    public class HeatmapColorGenerator2: AColorGradientGenerator
    {
        /// <summary>
        /// Holds 1020 colors: four runs of 255 in which one channel moves by 1 per entry.
        /// </summary>
        private Color[] colorTable = new Color[255 * 3 + (255)];
        public HeatmapColorGenerator2(double min,double max):base(min,max)
        {
            int r0 = 0;
            int g0 = 1;
            int b0 = 0;
            int r1 = 255;
            int g1 = 0;
            int b1 = 0;

            // Starting from red (255,0,0), green rises over entries 0–254, reaching (255,255,0).
            // Red then falls over 255–509, reaching (0,255,0). Blue rises over 510–764, reaching
            // (0,255,255), and green falls over 765–1019, reaching (0,0,255).
            int mix = 1020;
            for (int i = 0; i < mix; i++)
            {
                // The step direction is switched before the increment, so entry 255 already holds
                // (254,255,0).
                if (i == 255)
                {
                    r0 = -1; g0 = 0;
                }
                else if (i == 510)
                {
                    r0 = 0; b0 = 1;
                }
                else if (i == 765)
                {
                    g0 = -1; b0 = 0;
                }
                r1 += r0;
                g1 += g0;
                b1 += b0;
                colorTable[i] = Color.FromArgb(r1, g1, b1);
            }
        }

        protected override Color doGetColor(double value)
        {
            // Reverses the table so 0 maps to index 1019 (blue) and 1 maps to index 0 (red). For
            // example, 0.5 gives 1019 − 509 = 510, which is (0,255,1).
            int index = 1019-(int)(1019 * value);
            return colorTable[index];
        }
    }
    /// <summary>
    /// defines a color ramp from Blue to Red
    /// </summary>
    public class ColorRampGenerator:AColorGradientGenerator
    {
        private ColorBlender colorblender;

        public ColorRampGenerator(double min, double max):base(min,max)
        {
            // The default ramp runs from dark blue through sky blue, green and gold to goldenrod.
            colorblender = new ColorBlender(new Color[] { BLUE4, DEEPSKYBLUE, CHARTREUSE4, GOLD, GOLDENROD1 });
        }
        public ColorRampGenerator(double min, double max, params Color[] colors) : base(min, max)
        {
            this.colorblender = new ColorBlender(colors);
        }

        protected override Color doGetColor(double value)
        {
            return colorblender.getColor(value);
        }
        static Color BLUE4 = Color.FromArgb(0x00,0x00,0x8B);
        static Color DEEPSKYBLUE = Color.FromArgb(0x00,0xbf,0xff);
        static Color CHARTREUSE4 = Color.FromArgb(0x45,0x8b,0x00);
        static Color GOLD= Color.FromArgb(0xff, 0xd7, 0x00);
        static Color GOLDENROD1 = Color.FromArgb(0xff, 0xc1, 0x25);
        public static Color METALIC_BLUE = Color.FromArgb(31,73,125);
        public static Color METALIC_RED = Color.FromArgb(128,0,0);
    }
}
