/*
 * Draws a single legend row: for each RankedColor a filled, black-framed swatch, then its label,
 * moving right by the swatch, a 5-pixel gap, the label width and a 20-pixel gap.
 */
using System.Drawing;
using System.Windows.Forms;
using GuiTemplates;

namespace Digestion.GUI
{
    /// <summary>
    /// One row naming the colours of the peptide boxes: a swatch and the label of each colour, in
    /// the order given, starting at the panel's padding.
    /// </summary>
    public class ProteinCoverageLegendPanel : BorderlessPanel
    {
        private const int SWATCH_SIZE = 12;
        private RankedColor[] colors = new RankedColor[0];

        public ProteinCoverageLegendPanel()
        {
            this.Height = 35;
        }

        public RankedColor[] Colors
        {
            get { return colors; }
            set
            {
                // Null becomes an empty array, so OnPaint loops without a check; Invalidate
                // repaints with the new colours.
                colors = value ?? new RankedColor[0];
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int x = Padding.Left;
            int y = Padding.Top;
            foreach (RankedColor color in colors)
            {
                Rectangle swatch = new Rectangle(x, y, SWATCH_SIZE, SWATCH_SIZE);
                // The RankedColor turns into its Color through the implicit conversion.
                using (Brush brush = new SolidBrush(color))
                {
                    e.Graphics.FillRectangle(brush, swatch);
                }
                e.Graphics.DrawRectangle(Pens.Black, swatch);
                x += SWATCH_SIZE + 5;
                Size text = TextRenderer.MeasureText(color.Label ?? "", Font);
                // Centres the label on the swatch: a 16-pixel text gives (12 - 16) / 2 = -2, so it
                // starts 2 pixels above.
                TextRenderer.DrawText(e.Graphics, color.Label ?? "", Font, new Point(x, y + (SWATCH_SIZE - text.Height) / 2), ForeColor);
                x += text.Width + 20;
            }
        }
    }
}
