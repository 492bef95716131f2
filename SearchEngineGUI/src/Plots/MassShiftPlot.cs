/*
 * Builds a line chart of a run's mass errors in ppm against m/z, before and after recalibration,
 * for either the MS1 or the MS2 calibration. getPanel sets up the panel and picks the calibration;
 * buildCalibrationPlot computes the error series and a mirrored plus/minus tolerance band. The
 * default zoom is derived from the m/z range and the tolerance band. A run without calibration
 * results raises BGSPlottingException.
 */
using System;
using ChartLib;
using ChartLib.Elements;
using GuiTemplates;
using MassRecalibrationLibrary;
using ProteomicsTools.MSAlgorithms;
using System.Drawing;
using System.Linq;
using Telerik.WinControls.UI;
using System.Drawing.Drawing2D;

namespace SearchEngine_GUI.Plots
{
	public class MassShiftPlot
	{
		static string xLabel = "M/Z";
		static string yLabel = "ppm";

		public static RadPanel getPanel(SearchEngine_TransferObjects.Run run, Boolean useMS1)
		{
			if (run.calibrationResults == null)
			{
				throw new BGSPlottingException("Mass calibration is not yet performed.");
			}

			LineChartPanel lineChartPanel = new LineChartPanel();
			lineChartPanel.setTitle("MZ precursor window center: " + run.precWindowCenter);
			lineChartPanel.showLegend(true);
			lineChartPanel.setXLabel(xLabel);
			lineChartPanel.setYLabel(yLabel);
			lineChartPanel.setMinY(0);

			AMassRecalibration massCalibration = useMS1 ? run.m1MassCalibration : run.m2MassCalibration;

			buildCalibrationPlot(ref lineChartPanel, massCalibration);

			return lineChartPanel;
		}

		private static void buildCalibrationPlot(ref LineChartPanel lineChartPanel, AMassRecalibration massCalibration)
		{
			lineChartPanel.clear();

			MassRecalEntry[] massRecalibValues = massCalibration.massRecalValues;
			Double[,] beforeCalib = new Double[2, massRecalibValues.Length];
			Double[,] afterCalib = new Double[2, massRecalibValues.Length];
			double maxMZ = double.MinValue;
			double minMZ = double.MaxValue;
			double maxErrPPM = double.MinValue;
			double minErrPPM = double.MaxValue;
			for (int i = 0; i < massRecalibValues.Length; i++)
			{
				beforeCalib[0, i] = massRecalibValues[i].PredictedMZ;
				afterCalib[0, i] = massRecalibValues[i].PredictedMZ;

				// Before-calibration error compares the predicted m/z with the measured one; the
				// after-calibration error passes the predicted m/z through getRecalibratedMass
				// first.
				double errBeforeCalib = MSUtil.getPPM(massRecalibValues[i].PredictedMZ, massRecalibValues[i].MeassuredMZ);
				double errAfterCalib = MSUtil.getPPM(massCalibration.getRecalibratedMass(massRecalibValues[i].PredictedMZ), massRecalibValues[i].MeassuredMZ);

				beforeCalib[1, i] = errBeforeCalib;
				afterCalib[1, i] = errAfterCalib;

				// Only the m/z range is tracked here; the ppm limits come from the tolerance lines
				// below, so the default zoom is sized to the band, not to the error points.
				maxMZ = Math.Max(maxMZ, massRecalibValues[i].PredictedMZ);
				minMZ = Math.Min(minMZ, massRecalibValues[i].PredictedMZ);
			}

			//calculate matching tolerance lines
			int tolStepsCount = 100;
			// 100 evenly spaced m/z values starting at minMZ, e.g. minMZ 400 and maxMZ 1400 give
			// step 10 and points 400, 410 ... 1390.
			double stepSize = (maxMZ - minMZ) / tolStepsCount;
			Double[,] tolDiffLinesPos = new Double[2, tolStepsCount];
			Double[,] tolDiffLinesNeg = new Double[2, tolStepsCount];
			for (int i = 0; i < tolDiffLinesPos.GetLength(1); i++)
			{
				double mz = minMZ + (i * stepSize);
				tolDiffLinesPos[0, i] = mz;
				tolDiffLinesNeg[0, i] = mz;
				// Converts the tolerance from m/z units to ppm: a tolerance of 0.01 at m/z 500
				// gives 0.01 / 500 * 1000000 = 20 ppm, and the negative line mirrors it at -20.
				tolDiffLinesPos[1, i] = massCalibration.getTolerance(mz) / mz * 1000000;
				tolDiffLinesNeg[1, i] = -tolDiffLinesPos[1, i];
				maxErrPPM = Math.Max(maxErrPPM, tolDiffLinesPos[1, i]);
				minErrPPM = Math.Min(minErrPPM, tolDiffLinesNeg[1, i]);
			}

			// Pads the ppm range by 10 percent, so a band of -20 to 20 ppm gives a default y range
			// of -22 to 22.
			lineChartPanel.DefaultZoomLevel = new GenericTELVOTROChartPanel.ZoomSetting(minMZ, maxMZ, minErrPPM * 1.1, maxErrPPM * 1.1);

			DataSet plotAfterCalib = new DataSet(afterCalib, "After calibration", false, false, Color.FromArgb(200, TemplateColors.TELVOTRO_RED), DashStyle.Solid, 1.0F, 2.0F);
			DataSet plotBeforeCalib = new DataSet(beforeCalib, "Before calibration", false, false, Color.FromArgb(200, TemplateColors.TELVOTRO_BLUE), DashStyle.Solid, 1.0F, 2.0F);
			DataSet plotTolLinePos = new DataSet(tolDiffLinesPos, "", true, true, TemplateColors.TELVOTRO_GREEN, DashStyle.Dash, 1.0F, 7.2F);
			DataSet plotTolLineNeg = new DataSet(tolDiffLinesNeg, "", true, true, TemplateColors.TELVOTRO_GREEN, DashStyle.Dash, 1.0F, 7.2F);

			lineChartPanel.addData(plotAfterCalib);
			lineChartPanel.addData(plotBeforeCalib);
			lineChartPanel.addData(plotTolLinePos);
			lineChartPanel.addData(plotTolLineNeg);

			lineChartPanel.resetAxis();
		}
	}
}
