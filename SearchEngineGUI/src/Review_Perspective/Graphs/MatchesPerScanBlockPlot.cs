/*
 * Plots the number of matches in each scan block for a selected Run, comparing the calibration
 * pass with the first search. One line chart is reused: getPanel clears it, sets labels and axis
 * minimums, and builds two series over block numbers starting at 1. Unlike the sibling plots, an
 * unsupported selection raises BGSPlottingException instead of returning null.
 */
using System;
using ChartLib.Elements;
using ChartLib;
using Telerik.WinControls.UI;
using GuiTemplates;
using SearchEngine_TransferObjects;

namespace SearchEngine_GUI.Review_Perspective.Graphs
{
    class MatchesPerScanBlockPlot : PlottingSelectionItem
    {
        private LineChartPanel lineChartPanel;
        private String xLabel = "Scan block";
        private String yLabel = "Number of matches";

        public MatchesPerScanBlockPlot(): base()
        {
            lineChartPanel = new LineChartPanel();
        }


        private void setScaleToDefault()
        {
            lineChartPanel.resetAxis();
        }

        public override RadPanel getPanel(Object selectedObject)
        {
            lineChartPanel.clear();

            lineChartPanel.setTitle(getName());
            lineChartPanel.showLegend(true);
            lineChartPanel.setXLabel(xLabel);
            lineChartPanel.setYLabel(yLabel);
            lineChartPanel.setMinX(1);
            lineChartPanel.setMinY(0);
            
            // Only the first search's results are checked. calibrationResults is read afterwards,
            // and the first search's bucket array is indexed over the calibration array's length,
            // so it must be at least that long.
            if (selectedObject != null && selectedObject is Run && ((Run)selectedObject).searchResultsPerSearch[0] != null)
            {
                Run run = (Run)selectedObject;

                Double[] nrOfMatchesBeforeRecalibration = new Double[run.calibrationResults.nrOfMatchesPerBucket.Length];
                Double[] nrOfMatchesAfterRecalibration = new Double[run.calibrationResults.nrOfMatchesPerBucket.Length];
                Double[] X = new Double[run.calibrationResults.nrOfMatchesPerBucket.Length];
                // maxVal tracks only the before-calibration counts, e.g. before {5, 9, 3} sets a Y
                // maximum of 9.
                Double maxVal = 0;

                for (int j = 0; j < nrOfMatchesBeforeRecalibration.Length; j++)
                {
                    nrOfMatchesBeforeRecalibration[j] = run.calibrationResults.nrOfMatchesPerBucket[j];
                    nrOfMatchesAfterRecalibration[j] = run.searchResultsPerSearch[0].nrOfMatchesPerBucket[j];
                    // Blocks are numbered from 1, matching the X minimum set above.
                    X[j] = (j + 1);

                    if (nrOfMatchesBeforeRecalibration[j] > maxVal)
                        maxVal = nrOfMatchesBeforeRecalibration[j];
                }

                lineChartPanel.setMaxY(maxVal);

                DataSet aftercalib = new DataSet(X, nrOfMatchesAfterRecalibration, "After calibration", true, false, TemplateColors.TELVOTRO_RED, System.Drawing.Drawing2D.DashStyle.Solid, null, 7.2f, ZedGraph.SymbolType.Square);
                DataSet beforecalib = new DataSet(X, nrOfMatchesBeforeRecalibration, "Before calibration", true, false, TemplateColors.TELVOTRO_BLUE, System.Drawing.Drawing2D.DashStyle.Solid, null, 7.2f, ZedGraph.SymbolType.Square);

                //A single point is drawn with a circle symbol instead of a square.
                if (X.Length == 1)
                {
                    aftercalib.symbolType = ZedGraph.SymbolType.Circle;
                    beforecalib.symbolType = ZedGraph.SymbolType.Circle;
                }

                lineChartPanel.addData(aftercalib);
                lineChartPanel.addData(beforecalib);
                

                // The axis is reset after both series have been added, so the reset covers both of
                // them.
                setScaleToDefault();

                return lineChartPanel;
            }
            else
            {
                throw new BGSPlottingException("");
            }

        }

        public override string getName()
        {
            return "Matches per scan block";
        }
    }
}
