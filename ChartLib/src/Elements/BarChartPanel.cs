/*
 * Draws a list of data sets as bars on a ZedGraph pane with a text x axis, either stacked, stacked
 * as percentages or clustered. Data sets are appended with addData, and each refreshChart clears
 * the curves and rebuilds one bar item per visible set through processDataSet, giving each set a
 * generated color unless it carries its own. Bars are filled either from a color gradient chosen
 * per value against sorted boundaries, which setColorCoding stores, or with one flat color whose
 * alpha comes from opacity. A "Relative" menu item switches between Stack and PercentStack and
 * rewrites the y-axis title, remembering the title it had before switching.
 */
using ChartLib.Coloring;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using ZedGraph;

namespace ChartLib.Elements
{
    public class BarChartPanel : GenericTELVOTROChartPanel
    {
        /// <summary>
        /// Data sets in the order they were added; refreshChart redraws all of them, and a set's
        /// position here picks its generated color.
        /// </summary>
        protected List<DataSet> chartData = new List<DataSet>();
        /// <summary>
        /// Its Checked state decides between Stack and PercentStack in setBarChartSettings; the
        /// item itself is created in init.
        /// </summary>
        private ToolStripMenuItem usePercentage; 
        /// <summary>
        /// Extra menu entries placed after the Relative item; they accumulate across
        /// setCustomMenuStripItems calls until clearCustomMenuStripItems.
        /// </summary>
        private List<ToolStripItem> customMenuItems = new List<ToolStripItem>();
        public bool AllowRelative { get; set; }
        private ColorGenerator colorGenerator = new ColorGenerator();
        /// <summary>
        /// Fraction scaled to an alpha of 0 to 255 and clamped, so 0.5 gives 127 and 2.0 gives 255.
        /// </summary>
        protected double opacity = 1.0;
        private int maxXLabelLength = 8;
        /// <summary>
        /// Y-axis title saved just before switching to relative mode, so it can be restored, or
        /// prefixed, without stacking prefixes.
        /// </summary>
        private string originalYAxis = "";
        /// <summary>
        /// Holds one more color than there are boundaries; it stays null unless setColorCoding
        /// accepts its input, and null selects the flat fill.
        /// </summary>
        private Color[] gradientColors;
        private double[] gradientBoundaries;

        public BarChartPanel(double opacity = 1, BarType barType = BarType.Stack, Color[] gradientColors = null,
            double[] gradientBoundaries = null, bool allowRelative = true, string chartKeyName = null) : base(chartKeyName)
        {
            BarSettings.Type = barType;
            // Keeps the toggle in agreement with a pane that starts as PercentStack.
            usePercentage.Checked = (BarSettings.Type == BarType.PercentStack);
            setColorCoding(gradientColors, gradientBoundaries);
            setBarChartSettings();
            this.opacity = opacity;
            AllowRelative = allowRelative;
            AutoTrimXLabel = true;
        }

        /// <summary>
        /// The stored length is at least 1, while zero or a negative value turns trimming off; for
        /// example 0 stores 1 and sets AutoTrimXLabel to false.
        /// </summary>
        public int MaxXLabelLength
        {
            set {
                maxXLabelLength = Math.Max( 1, value);
                AutoTrimXLabel = value > 0;
            }
        }

        /// <summary>
        /// A new value affects only flat-filled bars at the next refresh; gradient colors keep the
        /// alpha computed when setColorCoding ran.
        /// </summary>
        public double Opacity
        {
            get { return opacity;  }
            set { opacity = value; }
        }

        public ColorGenerator ColorGenerator
        {
            set { colorGenerator = value; }
        }

        public void refreshMe()
        {
            refreshChart();
        }

        /// <summary>
        /// Input is accepted only when there is exactly one more color than boundaries, for example
        /// 3 colors and 2 boundaries; otherwise the call does nothing and the previous coding
        /// stays.
        /// </summary>
        public void setColorCoding(Color[] gradientColors, double[] gradientBoundaries)
        {
            if( gradientColors != null && gradientBoundaries != null && gradientColors.Length == gradientBoundaries.Length + 1)
            {
                // Sorts the caller's array in place and keeps a reference to it, which the
                // descending search in processDataSet relies on.
                Array.Sort(gradientBoundaries);
                this.gradientColors = new Color[ gradientColors.Length];
                int o = Math.Max(Math.Min((int)(255.0 * opacity), 255), 0);
                for (int i = 0; i < gradientColors.Length; i++)
                {
                    this.gradientColors[i] = Color.FromArgb(o,
                           gradientColors[i].R, gradientColors[i].G,
                           gradientColors[i].B);
                }
                this.gradientBoundaries = gradientBoundaries;
            }
        }

        /// <summary>
        /// The text axis places bars by category position; resizing re-runs resetAxis so the scale
        /// fits the new size.
        /// </summary>
        protected override void init()
        {
            base.init();
            graphPane.XAxis.Type = AxisType.Text;
            graphPane.Legend.IsVisible = true;
            usePercentage = new ToolStripMenuItem("Relative");
            usePercentage.Click += usePercentage_Click;
            this.Resize += BarChartPanel_Resize;
        }

        private void BarChartPanel_Resize(object sender, EventArgs e)
        {
            resetAxis();
        }

        private void usePercentage_Click(object sender, EventArgs e)
        {
            // The title is saved only when switching on, so the "Relative ..." title never
            // replaces the saved base title.
            if (!usePercentage.Checked) { originalYAxis = graphPane.YAxis.Title.Text; }
            usePercentage.Checked = !usePercentage.Checked;
            setBarChartSettings();
            refreshChart();
        }


        /// <summary>
        /// BarSettings is the pane's own BarSettings, so the check and the write act on the same
        /// object; a Cluster chart instead has relative mode disabled, which hides the menu item.
        /// </summary>
        private void setBarChartSettings()
        {
            if (BarSettings.Type != BarType.Cluster)
            {
                graphPane.BarSettings.Type = usePercentage.Checked ? BarType.PercentStack : BarType.Stack;
                // For example a base title "Count" becomes "Relative Count" and returns to "Count"
                // when unchecked.
                graphPane.YAxis.Title.Text = usePercentage.Checked ? "Relative " + originalYAxis : originalYAxis;
                resetAxis();
            }
            else { AllowRelative = false; }
        }

        public ZedGraphControl getGraphControl()
        {
            return graphControl;
        }

        protected virtual void refreshChart()
        {
            // Re-enters on the UI thread when called from another thread, since the pane and
            // control must be changed there.
            if (InvokeRequired)
            {
                Invoke(new Action(refreshChart));
                return;
            }
            // Only curves are removed here; text objects in GraphObjList are removed by clear().
            graphPane.CurveList.Clear();
            int index = 0;
            // Colors are generated for every set, visible or not, so a set keeps the same color
            // when others are hidden.
            Color[] colors = colorGenerator.getColors(chartData.Count, 255);
            foreach (DataSet d in chartData)
            {
                processDataSet(d, d.userColor ?? colors[index], d.dashStyle); 
                index++;
            }
            // Keeps zero inside the y range: an automatic minimum above zero is lowered to 0.
            graphPane.YAxis.Scale.Min = Math.Min(0, graphPane.YAxis.Scale.Min);

            Invalidate();
            Refresh();

        }

        protected virtual void processDataSet(DataSet d, Color barFillColor, 
            DashStyle lineStyle = DashStyle.Solid)
        {
            if (!d.visible) { return; }
            double[] yValues = d.barPlotYValues;
            string[] xValues = d.barPlotXValues;
            string[] labels = d.pointLabels;
            // Keeps the last maxXLabelLength characters behind "...", so with 8 "Temperature"
            // becomes "...perature"; the change is written back into the array taken from the data
            // set.
            if (AutoTrimXLabel)
            {
                for (int i = 0; i < xValues.Length; i++)
                {
                    if (xValues[i].Length > maxXLabelLength)
                    {
                        xValues[i] = "..." + xValues[i].Substring(xValues[i].Length - maxXLabelLength);
                    }
                }
            }
            // With no x values, bars are matched to the text labels by position.
            BarItem bar1 = graphPane.AddBar(d.label == null ? "" : d.label, null, yValues, barFillColor);
            
            // Recomputes the axis scales so the MinorStep used for the label offset reflects the
            // data just added.
            graphControl.AxisChange();
            // Labels are drawn only when there is exactly one label per bar.
            if (showBarLabels && labels != null && labels.Length == yValues.Length)
            {

                for(int i = 0; i < yValues.Length; i++)
                {
                    // Each label sits one third of a minor y step above its bar's top.
                    double offSet = getGraphPane().YAxis.Scale.MinorStep / 3;
                    TextObj text = new TextObj(labels[i], bar1.Points[i].X, bar1.Points[i].Y + offSet);
                    // hide the text box
                    text.FontSpec.Border.IsVisible = false;

                    // add the TextObj to the list
                    getGraphPane().GraphObjList.Add(text);
                }
            }

            double[] colorValues = new double[yValues.Length];
            if (gradientColors != null)
            {
                // Searching from the highest boundary down, the last match is the lowest boundary
                // above the value, giving ColorValue j divided by the boundary count; with
                // boundaries 10 and 20, a value of 5 gives 0, 15 gives 0.5, and 25 keeps 1.
                for (int i = 0; i < yValues.Length; i++)
                {
                    bar1[i].ColorValue = 1f;
                    for (int j = gradientBoundaries.Length - 1; j >= 0; j--)
                    {
                        if (yValues[i] < gradientBoundaries[j])
                        {
                            bar1[i].ColorValue = j * 1f / gradientBoundaries.Length;
                        }
                    }
                    colorValues[i] = bar1[i].ColorValue;
                }
                ZedGraph.Fill fillColor = new ZedGraph.Fill(gradientColors);
                // ZedGraph reads each bar's ColorValue as a position along the gradient built from
                // gradientColors.
                fillColor.Type = FillType.GradientByColorValue;
                fillColor.SecondaryValueGradientColor = Color.Empty;
                bar1.Bar.Fill = fillColor;
            }
            else{
                int o = Math.Max(Math.Min((int)(255.0 * opacity), 255), 0);
                if (!d.fillArea)
                {
                    // Unfilled sets are drawn at a third of the alpha, so 255 becomes 85.
                    o = (int)(o/3);
                }
                ZedGraph.Fill fillColor = new ZedGraph.Fill(Color.FromArgb(o, bar1.Color));
                fillColor.SecondaryValueGradientColor = Color.Empty;
                bar1.Bar.Fill = fillColor;
            }
            bar1.Bar.Border.Style = lineStyle;
            bar1.Bar.Border.Width = d.lineWidth;
            // A zero or negative width hides the border entirely.
            bar1.Bar.Border.IsVisible = d.lineWidth > 0;

            // Each visible set overwrites the axis labels, so the last visible set's labels are
            // the ones shown.
            graphPane.XAxis.Scale.TextLabels = xValues;
        }

        public bool AutoTrimXLabel { get; set; }

        public void clearCustomMenuStripItems()
        {
            customMenuItems.Clear();
        }

        public void setCustomMenuStripItems(IEnumerable<ToolStripItem> items)
        {
            if (items != null)
            {
                customMenuItems.AddRange(items);
            }
        }

        /// <summary>
        /// The check is re-synced from the pane type each time the menu is built; clustered charts
        /// never offer the item.
        /// </summary>
        protected override List<ToolStripItem> getDerivedPlotSpecificMenuItems()
        {
            List<ToolStripItem> menuItems = new List<ToolStripItem>();
            if (AllowRelative)
            {
                if (BarSettings.Type == BarType.PercentStack || BarSettings.Type == BarType.Stack)
                {
                    usePercentage.Checked = BarSettings.Type == BarType.PercentStack;
                }
                menuItems.Add(usePercentage);
            }
            menuItems.AddRange(customMenuItems);
            return menuItems;
        }

        /// <summary>
        /// Each call redraws the whole chart, so adding sets one by one redraws once per set.
        /// </summary>
        public void addData(IEnumerable<DataSet> data)
        {
            chartData.AddRange(data);
            refreshChart();
        }

        public void addData(DataSet data)
        {
            chartData.Add(data);
            refreshChart();
        }

        public BarSettings BarSettings
        {
            get { return graphPane.BarSettings; }
        }

        /// <summary>
        /// Removes data, curves and text labels; menu items and the gradient coding stay.
        /// </summary>
        public  void clear()
        {
            chartData.Clear();
            if (graphPane != null)
            {
                graphPane.CurveList.Clear();
                graphPane.GraphObjList.Clear();
            }
            Refresh();
        }

        public bool showBarLabels { get; set; }

    }
}
