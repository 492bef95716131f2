using System;
using System.Collections.Generic;
using System.Linq;
using CustomDataStructures;
using EnvironmentVariables;
using ProteomicsTools.MSAlgorithms;

namespace MassRecalibrationLibrary
{
    /// <summary>
    /// A mass calibration of one kind of scans: the m/z at which an ion of a given m/z is measured
    /// at a retention time, and the tolerance (m/z) around it. A trained calibration models the
    /// mass error (ppm) of its points; its tolerance is four robust standard deviations of the
    /// errors left after calibration, at least two ppm.
    /// </summary>
    public abstract class AMassRecalibration
    {
        private const double TOLERANCE_SPREADS = 4;
        private const double MINIMUM_TOLERANCE_PPM = 2;

        /// <summary>
        /// The points the calibration was trained on; null for a default calibration.
        /// </summary>
        public MassRecalEntry[] massRecalValues;

        protected double tolerancePPM;

        protected AMassRecalibration(MassRecalEntry[] massRecalValues)
        {
            this.massRecalValues = massRecalValues;
        }

        /// <summary>
        /// The calibration before any training: no correction, and a tolerance of 20 ppm for an
        /// orbitrap and 40 ppm for time-of-flight analyzers. The file type does not change it.
        /// </summary>
        public static AMassRecalibration getDefaultCalibrationObject(MassAnalyzerType massAnalyzer, EnumMassSpecFileTypes fileType)
        {
            return new DefaultMassRecalibration(massAnalyzer == MassAnalyzerType.Orbitrap ? 20 : 40);
        }

        public MassRecalEntry[] getRecalValues()
        {
            return massRecalValues;
        }

        /// <summary>
        /// The median mass error (ppm, measured against predicted) of the points before
        /// calibration; 0 without points.
        /// </summary>
        public double Delta_PMM_Before { get; protected set; }

        /// <summary>
        /// The median mass error (ppm) of the points left after calibration; 0 without points.
        /// </summary>
        public double Delta_PMM_After { get; protected set; }

        /// <summary>
        /// The m/z at which an ion of m/z mz is measured at retention time rt; rt NaN when it is
        /// not known.
        /// </summary>
        public abstract double getRecalibratedMass(double mz, double rt = double.NaN);

        public virtual double getTolerance(double mz, double rt = double.NaN)
        {
            return mz * tolerancePPM / 1e6;
        }

        /// <summary>
        /// Sets the deltas and the tolerance from the errors of the points before and after
        /// calibration; called once the model is trained.
        /// </summary>
        protected void evaluate()
        {
            double[] before = massRecalValues.Select(e => MSUtil.getPPM(e.PredictedMZ, e.MeassuredMZ)).ToArray();
            double[] after = massRecalValues.Select(e => MSUtil.getPPM(getRecalibratedMass(e.PredictedMZ, e.RT), e.MeassuredMZ)).ToArray();
            Delta_PMM_Before = median(before);
            Delta_PMM_After = median(after);
            double spread = 1.4826 * median(after.Select(error => Math.Abs(error - Delta_PMM_After)));
            tolerancePPM = Math.Max(TOLERANCE_SPREADS * spread, MINIMUM_TOLERANCE_PPM);
        }

        protected static double median(IEnumerable<double> values)
        {
            double[] sorted = values.OrderBy(v => v).ToArray();
            if (sorted.Length == 0)
            {
                return 0;
            }
            return sorted.Length % 2 == 1 ? sorted[sorted.Length / 2] : (sorted[sorted.Length / 2 - 1] + sorted[sorted.Length / 2]) / 2;
        }
    }
}
