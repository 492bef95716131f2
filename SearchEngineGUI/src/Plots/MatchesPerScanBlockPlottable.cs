/*
 * Draws, for a selected super run, one line chart per m/z range run that compares matches per scan
 * block before calibration with matches after the first search. MatchesPerScanBlockPlottable keeps
 * one fill-docked panel holding a split container, and rebuilds the container's children on every
 * doGetPanel call. MatchesPerScanBlockPlot builds each chart from the calibration and search
 * results of a single run. When a run's data is missing, its slot shows a text panel with the
 * exception message instead of a chart, so one incomplete run does not hide the others.
 */
namespace SearchEngine_GUI.Plots
{
    using System.Drawing;
    using System.Windows.Forms;
    using ChartLib.Elements;
    using pL = ProcessLayer;
    using sNO = SearchEngine_GUI.NodeObjects;
    using sTO = SearchEngine_TransferObjects;
    using Telerik.WinControls.UI;

    public class MatchesPerScanBlockPlottable : AbstractPlottable
    {
        private Telerik.WinControls.UI.RadPanel mainPanel;
        private GuiTemplates.SplitContainerTemplate splitContainer;

        public MatchesPerScanBlockPlottable()
            : base()
        {
            // The split container is created once and kept inside mainPanel. doGetPanel only
            // replaces its children, so the same mainPanel instance is returned every time.
            this.splitContainer = new GuiTemplates.SplitContainerTemplate(System.Windows.Forms.Orientation.Vertical);
            this.splitContainer.Dock = DockStyle.Fill;
            this.mainPanel = new Telerik.WinControls.UI.RadPanel();
            this.mainPanel.Dock = DockStyle.Fill;
            this.mainPanel.Controls.Add(this.splitContainer);
        }

        public override string getName()
        {
            return "Matches per scan block";
        }

        public override void resetAll()
        {

        }

        /// <summary>
        /// Rebuilds the charts in place for the current node. The return value is not needed
        /// because the content lives in mainPanel.
        /// </summary>
        protected override void doRefresh()
        {
            if (this.selectedNode != null)
            {
                this.doGetPanel(this.selectedNode);
            }
        }

        protected override Telerik.WinControls.UI.RadPanel doGetPanel(Telerik.WinControls.UI.RadTreeNode node)
        {
            // Clearing first drops the split panels of the previous node. For a node that is not a
            // SuperRunNode, the method returns mainPanel with an empty container.
            this.splitContainer.Controls.Clear();

            if (node is sNO.SuperRunNode)
            {
                sTO.SuperRun superRun = (node as sNO.SuperRunNode).SuperRun;
                int numberOfRuns = superRun.runPerMZRange.Count;
                // A super run with no m/z range runs has nothing to split, so the whole plot
                // aborts rather than showing an empty container.
                if (numberOfRuns == 0)
                {
                    throw new GuiTemplates.BGSPlottingException("Data is only available after the first search.");
                }
                for (int i = 0; i < numberOfRuns; i++)
                {
                    SplitPanel splitPanel = new SplitPanel();

                    Telerik.WinControls.UI.RadPanel plotPanel = null;
                    try
                    {
                        plotPanel = MatchesPerScanBlockPlot.getPanel(superRun[i]);
                    }
                    catch (GuiTemplates.BGSPlottingException ex)
                    {
                        // A run that fails becomes a centered message panel, so the remaining runs
                        // still get their charts.
                        plotPanel = new GuiTemplates.BorderlessPanel();
                        (plotPanel as GuiTemplates.BorderlessPanel).Text = ex.Message;
                        (plotPanel as GuiTemplates.BorderlessPanel).TextAlignment = System.Drawing.ContentAlignment.MiddleCenter;
                    }
                    plotPanel.Dock = DockStyle.Fill;

                    splitPanel.Controls.Add(plotPanel);
                    this.splitContainer.Controls.Add(splitPanel);
                }
            }

            return this.mainPanel;
        }
    }

    public class MatchesPerScanBlockPlot
    {
        private static string xLabel = "Scan block";

        private static string yLabel = "Number of matches";

        /// <param name="run"></param>
        /// <returns></returns>
        public static Telerik.WinControls.UI.RadPanel getPanel(sTO.Run run)
        {
            // Only the first search result is plotted, so the chart is refused until that slot is
            // filled.
            if (run.searchResultsPerSearch[0] == null)
            {
                throw new GuiTemplates.BGSPlottingException("Data is only available after the first search.");
            }
            LineChartPanel lineChartPanel = new LineChartPanel();
            lineChartPanel.clear();
            lineChartPanel.setTitle("");
            lineChartPanel.showLegend(true);
            lineChartPanel.setXLabel(xLabel);
            lineChartPanel.setYLabel(yLabel);
            // X starts at 1 because buildPlot numbers scan blocks from 1.
            lineChartPanel.setMinX(1.0);
            lineChartPanel.setMinY(0);

            buildPlot(ref lineChartPanel, run);

            return lineChartPanel;
        }

        /// <param name="lineChartPanel"></param>
        /// <param name="run"></param>
        private static void buildPlot(ref LineChartPanel lineChartPanel, sTO.Run run)
        {
            double[] buckets = new double[run.calibrationResults.nrOfMatchesPerBucket.Length];
            double[] bucketsNonRecal = new double[run.calibrationResults.nrOfMatchesPerBucket.Length];
            double[] bucketsAfterRecal = new double[run.calibrationResults.nrOfMatchesPerBucket.Length];

            double max = 0;
            for (int i = 0; i < buckets.Length; i++)
            {
                buckets[i] = run.calibrationResults.nrOfMatchesPerBucket[i];
                bucketsAfterRecal[i] = run.searchResultsPerSearch[0].nrOfMatchesPerBucket[i];
                // Despite its name, this array holds the X positions: bucket i is plotted at i +
                // 1, so 3 buckets give X values 1, 2 and 3. The after-calibration counts are read
                // at the same indices, so that array must have at least as many entries as the
                // calibration buckets.
                bucketsNonRecal[i] = i + 1;

                max = buckets[i] > max ? buckets[i] : max;
            }
            lineChartPanel.setMaxY(max);

            ChartLib.DataSet dataSetAfterRecal = new ChartLib.DataSet(bucketsNonRecal, bucketsAfterRecal, "After calibration",
                        true, false, GuiTemplates.TemplateColors.TELVOTRO_RED, System.Drawing.Drawing2D.DashStyle.Solid, null, 7.2f, ZedGraph.SymbolType.None);
            ChartLib.DataSet dataSet = new ChartLib.DataSet(bucketsNonRecal, buckets, "Before calibration",
                        true, false, GuiTemplates.TemplateColors.TELVOTRO_BLUE, System.Drawing.Drawing2D.DashStyle.Solid, null, 7.2f, ZedGraph.SymbolType.None);

            // A single bucket gives one point and no line segment, so both series switch to
            // diamond symbols to stay visible.
            if(bucketsNonRecal.Length == 1)
            {
                dataSetAfterRecal.symbolType = ZedGraph.SymbolType.Diamond;
                dataSet.symbolType = ZedGraph.SymbolType.Diamond;
            }

            lineChartPanel.addData(dataSetAfterRecal);
            lineChartPanel.addData(dataSet);
            lineChartPanel.resetAxis();
        }
    }
}
