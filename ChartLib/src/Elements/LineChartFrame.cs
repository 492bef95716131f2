/*
 * A window, first sized 1024 by 768, whose whole client area shows one LineChartPanel.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ChartLib.Elements
{
    /// <summary>
    /// A window holding one line chart.
    /// </summary>
    public class LineChartFrame : Form
    {
        private readonly LineChartPanel chart = new LineChartPanel();

        public LineChartFrame()
        {
            Size = new Size(1024, 768);
            // Fill docking makes the chart follow the window when it is resized.
            chart.Dock = DockStyle.Fill;
            Controls.Add(chart);
        }
    }
}
