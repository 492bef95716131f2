/*
 * Paints a horizontal legend strip for a color gradient generator. Each pixel column is colored by
 * stepping evenly from Min towards Max through getColor. A black frame, two short tick lines and
 * the min and max values are drawn below the strip. The generator comes from the constructor or
 * the GradientGenerator property. Setting the property repaints at once, and nothing is painted
 * while the generator is null.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace ChartLib.Coloring
{
    public class ColorGradientLegendPanel:UserControl
    {
        private AColorGradientGenerator colorGenerator;
        public ColorGradientLegendPanel(AColorGradientGenerator colorGenerator):this()
        {
            this.colorGenerator = colorGenerator;
        }
        public ColorGradientLegendPanel()
        {
            this.MinimumSize = new Size(120, 30);
            // The left and right padding leave room for the min and max labels, which are drawn
            // slightly outside the strip.
            this.Padding = new Padding(10, 2, 10, 2);
        }

        public AColorGradientGenerator GradientGenerator
        {
            get
            {
                return this.colorGenerator;
            }
            set
            {
                this.colorGenerator = value;
                this.Refresh();
            }
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (colorGenerator != null)
            {
                int paintStartX = this.Padding.Left;
                int paintStartY = this.Padding.Top;
                int paintWidht = this.Width - (paintStartX + this.Padding.Right);
                // Subtracts 19 pixels so the tick lines and the value labels, which start 5 pixels
                // below the strip, fit inside the control.
                int paintHeight = this.Height - (this.Padding.Top + Padding.Bottom)-19;
                double diff = colorGenerator.Max - colorGenerator.Min;
                // The value advances by one step per pixel column. For example, Min 0, Max 10 and
                // a width of 100 give 0.1, so the columns get 0, 0.1 … 9.9.
                double stepsize = diff / paintWidht;
                double step = colorGenerator.Min;
                //draw the color
                for (int i = 0; i < paintWidht; i++)
                {
                    int x = paintStartX + i;
                    // getColor returns white for a value of exactly 0, so a column whose step
                    // lands on 0 is painted white.
                    e.Graphics.DrawLine(new Pen(colorGenerator.getColor(step)),x, paintStartY, x, paintStartY + paintHeight);
                    step += stepsize;
                }
                //draw a line around the color
                e.Graphics.DrawRectangle(Pens.Black, paintStartX - 1, paintStartY - 1, paintWidht + 1, paintHeight + 1);

                // Extends the frame's left and right edges 3 pixels downward as ticks that mark
                // where the min and max labels belong.
                e.Graphics.DrawLine(Pens.Black, paintStartX - 1,paintStartY,paintStartX - 1, paintStartY+paintHeight+3);
                e.Graphics.DrawLine(Pens.Black, paintStartX + paintWidht, paintStartY, paintStartX + paintWidht, paintStartY + paintHeight+3);

                //scale the text
                double minValue =colorGenerator.Min;
                    // The "0.0#" format shows one or two decimals: 3 becomes "3.0" and 3.456
                    // becomes "3.46".
                    String minvalueString = minValue.ToString("0.0#");
                String maxValueString = colorGenerator.Max.ToString("0.0#");
                float maxValueLength = e.Graphics.MeasureString(maxValueString , this.Font).Width;
                e.Graphics.DrawString(minvalueString, this.Font, new SolidBrush(Color.Black), paintStartX - 4, paintStartY + paintHeight + 5);
                // Right-aligns the max label on the strip's right edge by its measured width,
                // offset by the same 4 pixels the min label uses on the left.
                e.Graphics.DrawString(maxValueString, this.Font, new SolidBrush(Color.Black), paintStartX + paintWidht - maxValueLength+4,paintStartY + paintHeight + 5);
            }

        }
    }
}
