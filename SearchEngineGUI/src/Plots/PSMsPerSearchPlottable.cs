/*
 * Shows a bar chart with one bar per search of a super run. Each bar is the number of identified
 * targets summed over all of the super run's m/z range runs. A single BarChartPanel is configured
 * once in the constructor, then cleared and refilled on each doGetPanel call, so every call
 * returns the same chart instance.
 */
namespace SearchEngine_GUI.Plots
{
    using ChartLib.Elements;
    using pL = ProcessLayer;
    using sNO = SearchEngine_GUI.NodeObjects;
    using sTO = SearchEngine_TransferObjects;
    using Telerik.WinControls.UI;

    public class PSMsPerSearchPlottable : AbstractPlottable
    {
        private BarChartPanel barChart = new BarChartPanel();
        private static string xLabel = "Search";
        private static string yLabel = "Number of PSMs identified";

        public PSMsPerSearchPlottable() : base()
        {
            this.barChart = new BarChartPanel();
            this.barChart.setTitle("");
            this.barChart.showLegend(false);
            this.barChart.setXLabel(xLabel);
            this.barChart.setYLabel(yLabel);
            this.barChart.setMinY(0.0);
        }

        public override string getName()
        {
            return "PSMs per search";
        }

        public override void resetAll()
        {
            return;
        }

        protected override Telerik.WinControls.UI.RadPanel doGetPanel(Telerik.WinControls.UI.RadTreeNode node)
        {
            this.barChart.clear();

            if (node is sNO.SuperRunNode)
            {
                sTO.SuperRun superRun = (node as sNO.SuperRunNode).SuperRun;

                /*
                 * If there is no result yet, reading the search results throws an Exception.
                 * This makes the plot abort with a message that the search has to be done first.
                 */
                try
                {
                    // The number of searches comes from the first run, and every other run is
                    // indexed with the same search numbers. Any failure here, such as no runs or
                    // missing results, is reported by the catch below as results not being ready
                    // yet.
                    double[] PSMs = new double[superRun[0].searchResultsPerSearch.Length];
                    string[] searchDLabels = new string[superRun[0].searchResultsPerSearch.Length];
                    double max = 0;
                    for (int i = 0; i < PSMs.Length; i++)
                    {
                        PSMs[i] = 0;
                        for (int j = 0; j < superRun.runPerMZRange.Count; j++)
                        {
                            // Example: if search 1 found 100 targets in the first run and 50 in
                            // the second, bar 1 is 150.
                            PSMs[i] += superRun[j].searchResultsPerSearch[i].nrOfTargets;
                        }
                        // Bars are labelled 1, 2, 3 and so on, in search order.
                        searchDLabels[i] = (i + 1).ToString();
                        
                        max = PSMs[i] > max ? PSMs[i] : max;
                    }
                    this.barChart.setMaxY(max);

                    ChartLib.DataSet data = new ChartLib.DataSet(PSMs, searchDLabels, "", false, null, null, null, System.Drawing.Drawing2D.DashStyle.Solid);
                    this.barChart.addData(data);
                    this.barChart.resetAxis();

                    return this.barChart;
                }
                catch (System.Exception)
                {
                    throw new GuiTemplates.BGSPlottingException("Identified PSMs only available at the end of the experiment.");
                }
            }
            // Nodes other than SuperRunNode give no panel.
            return null;
        }

        protected override void doRefresh()
        {
            if (this.selectedNode != null)
            {
                this.doGetPanel(this.selectedNode);
            }
        }
    }
}
