/*
 * Turns a Run's per-search results into one bar per search, whose height is that search's target
 * count, and returns one shared bar chart panel. The constructor sets the title, labels and a zero
 * y minimum once; each getPanel call clears the same chart, refills it and resets its axis, so the
 * chart only shows the latest selection's data.
 */
using System;
using GuiTemplates;
using SearchEngine_TransferObjects;
using ChartLib.Elements;
using ChartLib;
using Telerik.WinControls.UI;

namespace SearchEngine_GUI.Review_Perspective.Graphs
{
    /// <summary>
    /// Bar chart of target identifications per search, one bar per search, labelled from 1.
    /// </summary>
    class PSMsPerSearchPlot : PlottingSelectionItem
    {
        BarChartPanel barChart;
        private string xLabel = "Search";
        private string yLabel = "Number of PSMs identified";

        public PSMsPerSearchPlot() : base()
        {
            // One chart instance lives as long as the plot object, and getPanel hands out that
            // same panel every time.
            barChart = new BarChartPanel();
            barChart.setTitle(getName());
            barChart.showLegend(false);
            barChart.setXLabel(xLabel);
            barChart.setYLabel(yLabel);
            barChart.setMinY(0);
        }

        private void setScaleToDefault()
        {
            this.barChart.resetAxis();
        }

        public override RadPanel getPanel(Object selectedObject)
        {
            barChart.clear();

            // Only the last search is checked for null; every earlier entry is read in the loop
            // below.
            if (selectedObject != null && selectedObject is Run && ((Run)selectedObject).searchResultsPerSearch[((Run)selectedObject).searchResultsPerSearch.Length - 1] != null)
            {
                Run run = (Run)selectedObject;

                Double[] nrOfIdentifications = new Double[run.searchResultsPerSearch.Length];
                String[] tickMarks = new String[run.searchResultsPerSearch.Length];

                Double largestNrOfIdentifications = 0;

                for (int j = 0; j < nrOfIdentifications.Length; j++)
                {
                    nrOfIdentifications[j] = run.searchResultsPerSearch[j].nrOfTargets;
                    // Ticks count from 1, so the search at index 0 is labelled "1".
                    tickMarks[j] = (j + 1).ToString();

                    // Running maximum from 0: counts 50, 80 and 65 give a y maximum of 80.
                    largestNrOfIdentifications = (nrOfIdentifications[j] > largestNrOfIdentifications) ? nrOfIdentifications[j] : largestNrOfIdentifications;
                }
                barChart.setMaxY(largestNrOfIdentifications);

                DataSet d = new DataSet(nrOfIdentifications, tickMarks, "", false);

                barChart.addData(d);

                setScaleToDefault();

                return barChart;
            }

            // Any other selection, or a Run whose last search result is null, yields null instead
            // of a chart.
            return null;
 
        }

        public override String getName()
        {
            return "PSMs per search";
        }

    }
}
