/*
 * Draws a bar chart of how many MS2 scans had each number of features in their MS1 precursor
 * window, for a selected SuperRun. One chart panel is created once and reused: each getPanel call
 * clears it and reads the feature-count to scan-count map from the run's raw file results. It
 * sorts the feature counts so the bars run in ascending order, then adds one bar per count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ChartLib.Elements;
using ChartLib;
using Telerik.WinControls.UI;
using GuiTemplates;
using SearchEngine_TransferObjects;

namespace SearchEngine_GUI.Review_Perspective.Graphs
{
    class FeaturesPerScanBarPlot : PlottingSelectionItem
    {
        BarChartPanel barChart;

        public FeaturesPerScanBarPlot(): base()
        {
            barChart = new BarChartPanel();

            barChart.setTitle("Number of MS2 scans per number of features in MS1 precursor window");
            barChart.setXLabel("Number of features");
            barChart.setYLabel("Number of MS2 scans");
        }
 
        public override String getName()
        {
            return "Features per scan bar plot";
        }

        public override RadPanel getPanel(Object selectedObject)
        {
            barChart.clear();

            // Any selection other than a SuperRun with raw file results yields null, after the
            // chart has already been cleared.
            if (selectedObject != null && selectedObject is SuperRun && ((SuperRun)selectedObject).rawFileResults != null)
            {
                SuperRun sRun = (SuperRun)selectedObject;
                List<int> numberOfFeatures = new List<int>();
                int i;
                for (i = 0; i < sRun.rawFileResults.featuresAndNumberOfScans.Count; i++)
                {
                    numberOfFeatures.Add(sRun.rawFileResults.featuresAndNumberOfScans.ElementAt(i).Key);
                }

                // Sorting fixes the bar order, e.g. keys {3, 1, 2} give ticks "1", "2", "3".
                numberOfFeatures.Sort();

                double[] numberOfScans = new double[numberOfFeatures.Count];
                string[] ticks = new string[numberOfFeatures.Count];

                for (i = 0; i < numberOfFeatures.Count; i++)
                {
                    ticks[i] = numberOfFeatures[i].ToString();
                    // Each bar height is looked up by its own key, so ticks and values stay paired
                    // after sorting.
                    numberOfScans[i] = sRun.rawFileResults.featuresAndNumberOfScans[numberOfFeatures[i]];
                }

                DataSet d = new DataSet(numberOfScans, ticks, "", false);

                barChart.addData(d);
                barChart.refreshMe();

                return barChart;
            }
            else
                return null;
        }
    }
}
