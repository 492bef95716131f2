using System.Windows.Forms;

namespace ChartLib.Elements
{
    /// <summary>
    /// A panel laid over a chart that paints no background of its own, so the chart below stays
    /// in view; subclasses draw on top of it.
    /// </summary>
    public class InvisiblePanel : Panel
    {
        private const int WS_EX_TRANSPARENT = 0x20;

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ExStyle |= WS_EX_TRANSPARENT;
                return cp;
            }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }
    }
}
