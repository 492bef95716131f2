/*
 * Produces n gray shades that start at black and rise in equal steps of 240/n. For example, n = 4
 * gives 0, 60, 120 and 180, and n = 0 returns an empty array.
 */
using ZedGraph;
using System.Drawing;
using System.Windows.Forms;

namespace ChartLib.Coloring
{
    public class GrayScaleColorGenerator:ColorGenerator
    {
        public override Color[] getColors(int n, int alpha = 255)
        {
            Color[] cl = new Color[n];
            if (n > 0)
            {
                // Integer division makes the step 0 once n exceeds 240, so every shade is black.
                int colorSteps = 240 / (n);//240instead of 255 for avoiding white
                int c = 0;
                for (int i = 0; i < n; i++)
                {
                    cl[i] =Color.FromArgb(c,c,(c));
                    c += colorSteps;
                }
            }
            return cl;
        }
    }
}
