/*
 * Plots the mass error in ppm against m/z for a Run's MS1 or MS2 recalibration, chosen by the
 * constructor flag. getPanel sets the title and labels on one reused line chart, picks the run's
 * m1 or m2 calibration and hands it to buildCalibrationPlot. That method fills the chart with four
 * series: the error of each recalibration entry before and after applying the calibration, and an
 * upper and lower tolerance band sampled across the observed m/z range. A default zoom is derived
 * from that m/z range and from the band's extent.
 */
using System;
using System.Linq;
using ChartLib.Elements;
using ChartLib;
using MassRecalibrationLibrary;
using Telerik.WinControls.UI;
using GuiTemplates;
using SearchEngine_TransferObjects;
using ProteomicsTools.MSAlgorithms;
using System.Windows.Forms;
using System.Drawing;

namespace SearchEngine_GUI.Review_Perspective.Graphs
{
    public class MassShiftPlot : PlottingSelectionItem
    {
        private string xLabel = "M/Z";
        private string yLabel = "ppm";
        private bool useMS1 = true;
        private LineChartPanel lineChartPanel = new LineChartPanel();

        public MassShiftPlot(bool useMS1) : base()
        {
            this.useMS1 = useMS1;
        }

        public override RadPanel getPanel(Object selectedObject)
        {
            lineChartPanel.setTitle(getName());
            lineChartPanel.showLegend(true);
            lineChartPanel.setXLabel(xLabel);
            lineChartPanel.setYLabel(yLabel);
            lineChartPanel.setMinY(0);
            
            // Only calibrationResults is checked here; any other selection gives null.
            if (selectedObject != null && selectedObject is Run && ((Run)selectedObject).calibrationResults != null)
            {
                Run run = (Run)selectedObject;

                AMassRecalibration massCalibration = useMS1 ? run.m1MassCalibration : run.m2MassCalibration;

                buildCalibrationPlot(massCalibration);

                return lineChartPanel;
            }
            else
            {
                return null;
            }
        }

        private void buildCalibrationPlot(AMassRecalibration massCalibration)
        {
            lineChartPanel.clear();

            MassRecalEntry[] recalibrationValues = massCalibration.massRecalValues;

            // Row 0 holds the x values (predicted m/z) and row 1 the ppm error, one column per
            // recalibration entry.
            double[,] before = new double[2, recalibrationValues.Length];
            double[,] after = new double[2, recalibrationValues.Length];

            double maxMass = double.MinValue;
            double minMass = double.MaxValue;
            // The shift bounds are updated only from the tolerance band, not from the error
            // points, so the default zoom follows the band.
            double maxShift = double.MinValue;
            double minShift = double.MaxValue;

            for (int i = 0; i < recalibrationValues.Length; i++)
			{
                before[0, i] =  recalibrationValues[i].PredictedMZ;
                after[0, i] =   recalibrationValues[i].PredictedMZ;

                double ppm1 = MSUtil.getPPM(recalibrationValues[i].PredictedMZ, recalibrationValues[i].MeassuredMZ);
                // After-calibration error: the predicted m/z is first passed through the
                // calibration, then compared with the measured m/z.
                double ppm2 = MSUtil.getPPM(massCalibration.getRecalibratedMass(recalibrationValues[i].PredictedMZ, Double.NaN),                         
                    recalibrationValues[i].MeassuredMZ);

                before[1, i] =  ppm1;
                after[1, i] = ppm2;

                maxMass =   Math.Max(maxMass,   recalibrationValues[i].PredictedMZ);
                minMass =   Math.Min(minMass,   recalibrationValues[i].PredictedMZ);
            }

            const int TOLERANCE_STEPS = 100;
            // Step between sampled masses, e.g. a range of 400 to 1400 gives a step of 10 and
            // samples 400, 410, ..., 1390, so the last sample stays one step below maxMass.
            double nr = (maxMass - minMass) / TOLERANCE_STEPS;
            double[,] tolerancesHigh = new double[2, TOLERANCE_STEPS];
            double[,] tolerancesLow = new double[2, TOLERANCE_STEPS];

            for (int i = 0; i < tolerancesHigh.GetLength(1); i++)
            {
                double mass = minMass + (i * (nr));
                tolerancesHigh[0, i] = mass;
                tolerancesLow[0, i] = mass;

                // Converts the absolute tolerance to ppm as tolerance / mass × 1e6, e.g. 0.01 at
                // m/z 500 gives 20 ppm; the low band mirrors it as -20.
                tolerancesHigh[1, i] = (massCalibration.getTolerance(mass, Double.NaN) /mass) * 1000000;
                tolerancesLow[1, i] = -tolerancesHigh[1, i];

                maxShift = Math.Max(maxShift, tolerancesHigh[1, i]);
                minShift = Math.Min(minShift, tolerancesLow[1, i]);
            }
            
            //Adding a default zoom level for when the plot is rendered in the result-reviewer
            lineChartPanel.DefaultZoomLevel = new LineChartPanel.ZoomSetting(
                minMass,
                maxMass,
                minShift*1.1,
                maxShift*1.1
                );
            
            // Both error series use alpha 200 so overlapping points stay visible; the tolerance
            // series are dashed green with empty names.
            DataSet afterd =    new DataSet(after, "After calibration",     false, false, Color.FromArgb(200, TemplateColors.TELVOTRO_RED),      System.Drawing.Drawing2D.DashStyle.Solid, 1f, 2f);
            DataSet befored =   new DataSet(before, "Before calibration",   false, false, Color.FromArgb(200, TemplateColors.TELVOTRO_BLUE),     System.Drawing.Drawing2D.DashStyle.Solid, 1f, 2f);
            DataSet tolHigh =   new DataSet(tolerancesHigh, "",             true, true, TemplateColors.TELVOTRO_GREEN, System.Drawing.Drawing2D.DashStyle.Dash, 1f, 7.2f);
            DataSet tolLow =    new DataSet(tolerancesLow,  "", true, true, TemplateColors.TELVOTRO_GREEN,System.Drawing.Drawing2D.DashStyle.Dash, 1f, 7.2f);

            lineChartPanel.addData(afterd);
            lineChartPanel.addData(befored);
            lineChartPanel.addData(tolHigh);
            lineChartPanel.addData(tolLow);
            lineChartPanel.resetAxis();
        }


        /// <summary>
        /// The returned name also serves as the chart title in getPanel.
        /// </summary>
        public override string getName()
        {
            if (useMS1)
            {
                return "MS1 Calibration";
            }
            else
            {
                return "MS2 Calibration";
            }
        }
    }
}
