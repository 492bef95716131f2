using System.Drawing;
using System.Drawing.Drawing2D;

namespace ChartLib.Elements
{
    /// <summary>
    /// Draws the small picture that stands for a series in a legend.
    /// </summary>
    public interface ILegendImageFactory
    {
        Image drawLegendImage(Color lineColor, Color fillColor, DashStyle style, int lineStrength);
    }
}
