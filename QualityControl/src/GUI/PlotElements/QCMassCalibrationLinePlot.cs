/*
 * Plots four mass-accuracy values per run as separate lines on a shared "Average Absolute ppm"
 * axis, without normalization and on a linear scale. The two MS1 values are drawn in red shades
 * and the other two in blue shades, with the medium shade for uncalibrated and the full shade for
 * calibrated. Any other key gets the base class color.
 */
using GuiTemplates;
using QualityControl.GUI.PlotElements.PlotFilter;
using QualityControl.QCReaderNS;
using System;
using System.Drawing;
using QualityControl.Enums;
using ChartLib.XYScatter;

namespace QualityControl.GUI.PlotElements
{
    public class QCMassCalibrationLinePlot : QCRunBasedLinePlot
    {
        #region necessary overrides
        public QCMassCalibrationLinePlot() : base(new Enum[] { QcEnum.R_MassAccuracyUncalibrated, QcEnum.R_MassAccuracyCalibrated, QcEnum.R_MS1MassAccuracyUncalibrated, QcEnum.R_MS1MassAccuracyCalibrated }, "Average Absolute ppm", "", false, false, false, null, null, null) { }

        protected override Color? getColorForSeries(Enum key)
        {
            if (key.Equals(QcEnum.R_MassAccuracyUncalibrated))
            {
                return TemplateColors.TELVOTRO_MEDIUM_BLUE;
            }
            else if (key.Equals(QcEnum.R_MassAccuracyCalibrated))
            {
                return TemplateColors.TELVOTRO_BLUE;
            }
            else if (key.Equals(QcEnum.R_MS1MassAccuracyUncalibrated))
            {
                return TemplateColors.TELVOTRO_MEDIUM_RED;
            }
            else if (key.Equals(QcEnum.R_MS1MassAccuracyCalibrated))
            {
                return TemplateColors.TELVOTRO_RED;
            }
            return base.getColorForSeries(key);
        }
        #endregion
    }
}
