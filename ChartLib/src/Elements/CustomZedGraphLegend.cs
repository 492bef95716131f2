using System.Drawing;
using System.Windows.Forms;
using ZedGraph;

namespace ChartLib.Elements
{
    /// <summary>
    /// A legend outside the chart: one line per labelled curve, with a swatch of the curve color.
    /// </summary>
    public class CustomZedGraphLegend : FlowLayoutPanel
    {
        public CustomZedGraphLegend(Font font)
        {
            Font = font;
            FlowDirection = FlowDirection.TopDown;
            WrapContents = false;
            AutoScroll = true;
            BackColor = Color.White;
        }

        /// <summary>
        /// Replaces the entries with those of the given curves; curves without a label or hidden
        /// from the legend get none.
        /// </summary>
        public void Set(CurveList curves)
        {
            SuspendLayout();
            Controls.Clear();
            foreach (CurveItem curve in curves)
            {
                if (curve.IsVisible && curve.Label.IsVisible && !string.IsNullOrEmpty(curve.Label.Text))
                {
                    Bitmap swatch = new Bitmap(16, 10);
                    using (Graphics g = Graphics.FromImage(swatch))
                    {
                        g.Clear(curve.Color);
                    }
                    System.Windows.Forms.Label entry = new System.Windows.Forms.Label();
                    entry.AutoSize = true;
                    entry.Image = swatch;
                    entry.ImageAlign = ContentAlignment.MiddleLeft;
                    entry.Padding = new Padding(swatch.Width + 4, 2, 2, 2);
                    entry.Text = curve.Label.Text;
                    Controls.Add(entry);
                }
            }
            ResumeLayout();
        }
    }
}
