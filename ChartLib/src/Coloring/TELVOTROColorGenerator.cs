using GuiTemplates;
using System.Drawing;
using System.Linq;

namespace ChartLib.Coloring
{
    /**
     * This coloring schema is provided to be a drop-in replacement for a
     * color array when the color array holds only colors inside this namespaces.
     * so under most circumstances where need to use 4 or less colors instead of using explicitly
     * System.Drawing.Color.Red,System.Drawing.Color.Green,System.Drawing.Color.Blue,System.Drawing.Color.orange
     * you may supply the appropriate color from here
     *  */
    public class TELVOTROColorGenerator:ColorGenerator
    {
        private static Color[] telvotroColorArray = new Color[] { TemplateColors.TELVOTRO_RED,TemplateColors.TELVOTRO_GREEN, TemplateColors.TELVOTRO_BLUE, TemplateColors.TELVOTRO_ORANGE, TemplateColors.TELVOTRO_YELLOW };
        /// <summary>
        /// Up to four colors come from the fixed TELVOTRO list in order, with the requested alpha
        /// applied. A request for five or more falls back to the base generator, because the strict
        /// less-than treats n equal to the list length as too many.
        /// </summary>
        public override Color[] getColors(int n,int alpha=255)
        {
            // For n of zero this returns an empty array without reaching the base generator.
            if (n < telvotroColorArray.Length)
            {
                Color[] ar = new Color[n];
                for (int i = 0; i < n; i++)
                {
                    ar[i] = Color.FromArgb(alpha, (int)telvotroColorArray[i].R, (int)telvotroColorArray[i].G, (int)telvotroColorArray[i].B);
                }
                return ar;
            }
            else
            {
                return base.getColors(n, alpha);
            }
        }
    }
}
