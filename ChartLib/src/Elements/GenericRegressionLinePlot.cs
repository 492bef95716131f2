/*
 * Plots a regression's predicted curve, sampled across an x range, as a black line, optionally
 * with the regression's own data points as a separate series. setRegression clears the panel,
 * samples predictions, adds the point series before the line and sets a default zoom;
 * selectDataPoint redraws both with one extra highlighted point. The last line and point data sets
 * are kept in fields so they can be re-added after each clear.
 */
using ChartLib.Lib.Enums;
using PelbeRex.Stats;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace ChartLib.Elements
{
    public class GenericRegressionLinePlot : LineChartPanel
    {
        protected DataSet regressionLinePlotData;
        protected DataSet[] pointsPlotData;

        public GenericRegressionLinePlot() : base(OneDataPointBehavior.ShowPoint)
        {
            Dock = System.Windows.Forms.DockStyle.Fill;
        }

        public GenericRegressionLinePlot(ARegression reg, double xStart, double xEnd, double? step = null, bool showRegressionData = true)
            : this()
        {
            setRegression(reg, xStart, xEnd, step, showRegressionData);
        }

        /// <summary>
        /// With no step given, the range is split into 100 intervals, so 0 to 50 samples every 0.5,
        /// about 101 points.
        /// </summary>
        public void setRegression(ARegression reg, double xStart, double xEnd, double? step = null, bool showRegressionData = true)
        {
            clear();
            List<double> xs = new List<double>();
            List<double> ys = new List<double>();
            step = step == null ? (xEnd - xStart) / 100 : step;
            // Starting at 0 keeps the zoom's top at or above 0 even when every prediction is
            // negative.
            double maxY = 0;
            double temp;
            for (double i = xStart; i <= xEnd; i += step.Value)
            {
                xs.Add(i);
                temp = reg.predict(i);
                ys.Add(temp);
                maxY = Math.Max(temp, maxY);
                // A zero step, as when xStart equals xEnd, keeps a single sample and ends the
                // loop, which would otherwise never advance.
                if (step.Value == 0)
                    break;
            }
            if (showRegressionData && reg.getXValues() != null && reg.getYValues() != null)
            {
                double[] xs1 = reg.getXValues();
                double[] ys1 = reg.getYValues();
                pointsPlotData = new DataSet[]{new DataSet(xs1, ys1, "", false, false,
                    GuiTemplates.TemplateColors.TELVOTRO_RED, DashStyle.Solid, null,7.2f, ZedGraph.SymbolType.None)};
                addData(pointsPlotData);
            }
          
            regressionLinePlotData = new DataSet(xs.ToArray(), ys.ToArray(), reg.ToString(), true, false,
                Color.Black, DashStyle.Solid, null, 7.2f, ZedGraph.SymbolType.None);
            addData(regressionLinePlotData);
            double xRange = xEnd - xStart;
            // X is padded by 10% of the range on each side, so 0 to 10 becomes -1 to 11; y runs
            // from 0 to 10% above the highest prediction.
            DefaultZoomLevel = new ZoomSetting(xStart - xRange * 0.1, xEnd + xRange * 0.1, 0, maxY * 1.1);
            resetAxis();
        }

        /// <summary>
        /// Builds a one-point set from a 2-by-1 array, with x in row 0 and y in row 1, then re-adds
        /// the stored line and regression points from the last setRegression.
        /// </summary>
        public void selectDataPoint(double x, double y)
        {
            clear();
            double[,] data = new double[2, 1];
            data[0, 0] = x;
            data[1, 0] = y;
            addData(new DataSet(data, "", false, false, GuiTemplates.TemplateColors.TELVOTRO_TURQOISE, DashStyle.Solid, null, 7.2f));
            addData(regressionLinePlotData);
            addData(pointsPlotData);
            repaintMe();
        }

        public string Title
        {
            set { setTitle(value);  }
        }

        public string XLabel
        {
            set { setXLabel(value);  }
        }

        public string YLabel
        {
             set { setYLabel(value); }
        }




    }
}
