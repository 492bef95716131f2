using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ChartLib;
using ChartLib.Elements;
using ChartLib.Elements.Histograms;
using Xunit;
using ZedGraph;

namespace Tests.Charts
{
    /// <summary>
    /// The line, bar and histogram charts of 001, shown in a form under an X display. The
    /// controls are made on the test thread, which also pumps their messages.
    /// </summary>
    [Collection("WinForms")]
    public class ChartTests : IDisposable
    {
        private readonly Form form = new Form();

        public ChartTests()
        {
            form.Size = new Size(800, 600);
            form.StartPosition = FormStartPosition.Manual;
            form.Location = new Point(0, 0);
        }

        public void Dispose()
        {
            form.Dispose();
        }

        private void Show(Control control)
        {
            control.Dock = DockStyle.Fill;
            form.Controls.Add(control);
            form.Show();
            Application.DoEvents();
        }

        /// <summary>
        /// The number of pixels of exactly this color inside the plot area of the drawn chart.
        /// </summary>
        private static int PixelsInPlot(GraphPane pane, Color color)
        {
            Rectangle plot = Rectangle.Round(pane.Chart.Rect);
            int count = 0;
            using (Bitmap image = (Bitmap)pane.GetImage())
            {
                for (int x = plot.Left + 1; x < plot.Right - 1; x++)
                {
                    for (int y = plot.Top + 1; y < plot.Bottom - 1; y++)
                    {
                        if (image.GetPixel(x, y).ToArgb() == color.ToArgb())
                        {
                            count++;
                        }
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Hands a mouse event to the control as if the user had caused it. Messages are not
        /// pumped in between, so the real pointer of the display does not take part.
        /// </summary>
        private static void Mouse(Control control, string handler, MouseButtons button, int x, int y)
        {
            typeof(Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(control, new object[] { new MouseEventArgs(button, 1, x, y, 0) });
        }

        [Fact]
        public void LineChartShowsEachDataSetAsACurveWithinTheAxisRangeOfItsData()
        {
            LineChartPanel chart = new LineChartPanel();
            Show(chart);
            chart.addData(new DataSet(new double[] { 1, 2, 3, 4 }, new double[] { 5, 7, 6, 9 }, "first", true, false));
            chart.addData(new DataSet(new double[] { 2, 6 }, new double[] { 3, 12 }, "second", true, false));
            chart.addData(new DataSet(new double[] { 1, 6 }, new double[] { 4, 4 }, "third", true, false, Color.Black));
            chart.resetAxis();

            GraphPane pane = chart.GraphPane;
            Assert.Equal(new[] { "first", "second", "third" }, pane.CurveList.Select(c => c.Label.Text));
            CurveItem second = pane.CurveList[1];
            Assert.Equal(new[] { 2.0, 6.0 }, Enumerable.Range(0, second.NPts).Select(i => second[i].X));
            Assert.Equal(new[] { 3.0, 12.0 }, Enumerable.Range(0, second.NPts).Select(i => second[i].Y));

            // Sets without a color of their own get different generated colors; each curve is drawn.
            Assert.NotEqual(pane.CurveList[0].Color.ToArgb(), pane.CurveList[1].Color.ToArgb());
            Assert.Equal(Color.Black.ToArgb(), pane.CurveList[2].Color.ToArgb());
            chart.showLegend(false);
            foreach (CurveItem curve in pane.CurveList)
            {
                Assert.True(PixelsInPlot(pane, curve.Color) > 50, curve.Label.Text + " is not drawn");
            }

            // The x axis spans the data; the y axis reaches from zero to just above the highest value.
            Assert.InRange(pane.XAxis.Scale.Min, 1 - pane.XAxis.Scale.MajorStep, 1);
            Assert.InRange(pane.XAxis.Scale.Max, 6, 6 + pane.XAxis.Scale.MajorStep);
            Assert.Equal(0, pane.YAxis.Scale.Min);
            Assert.InRange(pane.YAxis.Scale.Max, 12, 12 + 2 * pane.YAxis.Scale.MajorStep);

            // A default zoom replaces that range when the axes are reset.
            chart.DefaultZoomLevel = new GenericTELVOTROChartPanel.ZoomSetting(2, 5, -1, 8);
            chart.resetAxis();
            Assert.Equal(new[] { 2.0, 5.0, -1.0, 8.0 }, new[] { pane.XAxis.Scale.Min, pane.XAxis.Scale.Max, pane.YAxis.Scale.Min, pane.YAxis.Scale.Max });
        }

        [Fact]
        public void BarChartStacksOneBarPerValueOverItsCategory()
        {
            BarChartPanel chart = new BarChartPanel();
            Show(chart);
            chart.addData(new DataSet(new double[] { 3, 5, 2 }, new[] { "a", "b", "c" }, "first", true));
            chart.addData(new DataSet(new double[] { 1, 1, 4 }, new[] { "a", "b", "c" }, "second", true));
            chart.resetAxis();

            GraphPane pane = chart.GraphPane;
            Assert.Equal(new[] { "first", "second" }, pane.CurveList.Select(c => c.Label.Text));
            Assert.All(pane.CurveList, c => Assert.IsType<BarItem>(c));
            Assert.Equal(new[] { 1.0, 1.0, 4.0 }, Enumerable.Range(0, 3).Select(i => pane.CurveList[1][i].Y));
            Assert.Equal(AxisType.Text, pane.XAxis.Type);
            Assert.Equal(new[] { "a", "b", "c" }, pane.XAxis.Scale.TextLabels);

            // The bars stand on zero and the y axis reaches the highest stack, 2 + 4.
            Assert.Equal(BarType.Stack, pane.BarSettings.Type);
            Assert.Equal(0, pane.YAxis.Scale.Min);
            Assert.InRange(pane.YAxis.Scale.Max, 6, 6 + 2 * pane.YAxis.Scale.MajorStep);
            foreach (CurveItem bar in pane.CurveList)
            {
                Assert.True(PixelsInPlot(pane, bar.Color) > 100, bar.Label.Text + " is not drawn");
            }
        }

        [Fact]
        public void HistogramCountsEveryValueInTheBinThatHoldsIt()
        {
            // In the first set no value falls in the second highest bin; in the second the bin
            // widths, added up, end just below the highest value.
            double[][] sets =
            {
                new double[] { 0, 0.1, 0.15, 0.2, 0.3, 0.3, 0.35, 0.4, 0.45, 0.5, 0.55, 0.9, 0.9 },
                new double[] { 0, 0.1, 0.2, 0.2, 0.3, 0.4, 0.4, 0.5, 0.6, 0.9, 0.9 },
            };
            foreach (double[] values in sets)
            {
                form.Controls.Clear();
                HistogramPanel counts = new HistogramPanel(false, false);
                Show(counts);
                counts.addData(new DataSet1D(values, "scores", false, false));
                counts.refreshChart();

                // Each bin is four points: up from zero at its left edge, across at its count and
                // down at its right edge. The bins lie side by side from the lowest to the highest
                // value.
                CurveItem curve = counts.GraphPane.CurveList.Single();
                int bins = curve.NPts / 4;
                Assert.True(bins > 2);
                Assert.Equal(values.Min(), curve[0].X);
                Assert.Equal(values.Max(), curve[4 * bins - 1].X, 9);
                double total = 0;
                for (int k = 0; k < bins; k++)
                {
                    double left = curve[4 * k].X;
                    double right = curve[4 * k + 2].X;
                    Assert.Equal((values.Max() - values.Min()) / bins, right - left, 9);
                    int expected = values.Count(v => (v > left || k == 0) && v <= right + 1e-9);
                    Assert.Equal(expected, curve[4 * k + 1].Y);
                    total += curve[4 * k + 1].Y;
                }
                Assert.Equal(values.Length, total);
            }

            // As frequencies the bar areas add up to one.
            form.Controls.Clear();
            HistogramPanel frequencies = new HistogramPanel(false, true);
            Show(frequencies);
            frequencies.addData(new DataSet1D(sets[1], "scores", false, false));
            frequencies.refreshChart();
            CurveItem f = frequencies.GraphPane.CurveList.Single();
            double area = Enumerable.Range(0, f.NPts / 4).Sum(k => f[4 * k + 1].Y * (f[4 * k + 2].X - f[4 * k].X));
            Assert.Equal(1, area, 9);
        }

        [Fact]
        public void HistogramOfValuesMostlyEqualCountsThemAllInOneBin()
        {
            // More than half the values are 2, so the interquartile range is 0.
            double[] values = { 1, 2, 2, 2, 2, 2, 2, 2, 3 };
            Assert.Equal(1, new FreedmanDiaconisBinStrategy().getAppropriateBinNr(values));

            HistogramPanel chart = new HistogramPanel(false, false);
            Show(chart);
            chart.addData(new DataSet1D(values, "scores", false, false));
            chart.refreshChart();
            CurveItem curve = chart.GraphPane.CurveList.Single();
            Assert.Equal(new[] { 1.0, 1.0, 3.0, 3.0 }, Enumerable.Range(0, curve.NPts).Select(i => curve[i].X));
            Assert.Equal(values.Length, curve[1].Y);
        }

        [Fact]
        public void HistogramSelectionBoxSpansTheSelectedRangeOverTheWholePlotHeight()
        {
            HistogramPanel chart = new HistogramPanel(false, false);
            chart.InitSelectionPanel();
            Show(chart);
            chart.addData(new DataSet1D(new double[] { 0, 0.1, 0.2, 0.2, 0.3, 0.4, 0.4, 0.5, 0.6, 0.9, 0.9 }, "scores", false, false));
            chart.refreshChart();
            chart.setSelection(0.2f, 0.3f);
            chart.ShowSelection = true;
            chart.refreshChart();

            GraphPane pane = chart.GraphPane;
            RectangleF box = pane.GraphObjList.OfType<BoxObj>().Single().Location.TransformRect(pane);
            Assert.InRange(box.Left, chart.getX(0.2) - 1, chart.getX(0.2) + 1);
            Assert.InRange(box.Right, chart.getX(0.5) - 1, chart.getX(0.5) + 1);
            Assert.Equal(pane.Chart.Rect.Top, box.Top, 3);
            Assert.Equal(pane.Chart.Rect.Bottom, box.Bottom, 3);
        }

        [Fact]
        public void SelectionEdgeDraggedInsideThePlotIsReportedInAxisUnits()
        {
            LineChartPanel chart = new LineChartPanel();
            Show(chart);
            chart.addData(new DataSet(new double[] { 0, 2, 4, 6, 8, 10 }, new double[] { 1, 3, 2, 5, 4, 6 }, "run", true, false));
            chart.resetAxis();
            chart.AllowManualSelection(true);
            chart.setSelection(4, 2);
            chart.ShowSelection = true;
            double start = double.NaN, end = double.NaN;
            chart.SelectionChanged += (sender, e) =>
            {
                start = e.Start;
                end = e.End;
            };

            GraphPane pane = chart.GraphPane;
            RectangleF plot = pane.Chart.Rect;
            double pixel = (pane.XAxis.Scale.Max - pane.XAxis.Scale.Min) / plot.Width;
            int middle = (int)(plot.Top + plot.Height / 2);
            SelectionPanel panel = chart.Controls.OfType<SelectionPanel>().Single();

            // Resting the pointer on the left edge of the selection lets it be dragged; letting go
            // reports the new range.
            Mouse(chart.GraphControl, "OnMouseMove", MouseButtons.None, chart.getX(4), middle);
            Assert.True(panel.Visible);
            Mouse(panel, "OnMouseMove", MouseButtons.Left, chart.getX(4), middle);
            Mouse(panel, "OnMouseMove", MouseButtons.Left, chart.getX(2), middle);
            Mouse(panel, "OnMouseUp", MouseButtons.Left, chart.getX(2), middle);
            Assert.False(panel.Visible);
            Assert.InRange(start, 2 - 2 * pixel, 2 + 2 * pixel);
            Assert.InRange(end, 6 - 2 * pixel, 6 + 2 * pixel);

            // Below the plot the edge does not follow the pointer.
            int below = (int)plot.Bottom + 20;
            Mouse(chart.GraphControl, "OnMouseMove", MouseButtons.None, chart.getX(start), middle);
            Assert.True(panel.Visible);
            Mouse(panel, "OnMouseMove", MouseButtons.Left, chart.getX(start), below);
            Mouse(panel, "OnMouseMove", MouseButtons.Left, chart.getX(1), below);
            Mouse(panel, "OnMouseUp", MouseButtons.Left, chart.getX(1), below);
            Assert.InRange(start, 2 - 2 * pixel, 2 + 2 * pixel);
            Assert.InRange(end, 6 - 2 * pixel, 6 + 2 * pixel);
        }
    }
}
