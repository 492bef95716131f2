/*
 * Computes a depletion ratio for one run from two peptide sets, depleted and control, and the
 * percent of sample left non-depleted. getDepletionRatio reads the run's assay entries for the
 * filter's peptide ids. It sums the chosen y value of identified peptides in each set, along with
 * each peptide's stored non-depleted amount, and combines the sums into a fraction.
 */
using System;
using System.Collections.Generic;
using QualityControl.QcPanels;
using EnvironmentVariables;
using QualityControl.Enums;
using QualityControl.QCReaderNS;


namespace QualityControl.GUI.PlotElements.Custom
{
    public class DepletionEfficiency
    {
        public Dictionary<string, QcKitPeptide> depleted = new Dictionary<string, QcKitPeptide>();
        public Dictionary<string, QcKitPeptide> control = new Dictionary<string, QcKitPeptide>();
        /// <summary>
        /// Stays NaN until the caller sets it; while it is NaN, getDepletionRatio returns NaN.
        /// </summary>
        public double nonDepletionPercent = Double.NaN;

        public const string DEPLETION_TYPE_KEY = "DepletionStatus";
        public const string NONDEPLETIONPERCENT_KEY = "PercentNonDepleted";
        public const string PEPTIDE_AMOUNT_IN_NON_DEPLETED = "NonDepletedAmount";
        public const string REPORT_VARIABLE_KEY = "Depletion Efficiency";

        public double getDepletionRatio(string runFile, Dictionary<string, QcKitPeptide> idFilter, Enum yValue)
        {
            double depletedSum = 0d;
            double depletedPerformanceFactor = 0;
            double controlSum = 0d;
            double controlPerformanceFactor = 0;
            int numPeptides = 0;
            QCReader qcr = new QCReader("");
            if( qcr != null && idFilter != null)
            {
                List<QCAssay> assays = qcr.getQCAssayEntries(runFile, new HashSet<string> (idFilter.Keys));
                try
                {
                    foreach (QCAssay a in assays)
                    {
                        if (a.Values.ContainsKey(yValue))
                        {

                            double val = Util.SafeParse(a.Values[yValue].ToString());
                            // Only assays marked as identified with a numeric value count; a
                            // peptide found in both dictionaries counts only as depleted.
                            if (depleted.ContainsKey(a.MId) && int.Parse(a.Values[QcEnum.EG_IsIdentified].ToString()) == 1 && !Double.IsNaN(val))
                            {
                                depletedSum += val;
                                depletedPerformanceFactor += Util.SafeParse((depleted[a.MId].getAttributeValue(DepletionEfficiency.PEPTIDE_AMOUNT_IN_NON_DEPLETED)).ToString());
                                numPeptides++;

                            }
                            else if (control.ContainsKey(a.MId) && int.Parse(a.Values[QcEnum.EG_IsIdentified].ToString()) == 1 && !Double.IsNaN(val))
                            {

                                controlSum += val;
                                controlPerformanceFactor += Util.SafeParse((control[a.MId].getAttributeValue(DepletionEfficiency.PEPTIDE_AMOUNT_IN_NON_DEPLETED)).ToString());
                                numPeptides++;
                            }

                        }
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                }
                // Example: nonDepletionPercent 20, depleted factor 2, control factor 4, control
                // sum 100 and depleted sum 50 give df_ctr = 10 and df_dep = 20, so the result is
                // 2000 / (2000 + 500) = 0.8. Either factor at 0 returns NaN.
                if (controlPerformanceFactor > 0 && depletedPerformanceFactor > 0)
                {
                    double df_ctr = (nonDepletionPercent / depletedPerformanceFactor);
                    double df_dep = ((100 - nonDepletionPercent) / controlPerformanceFactor);
                    return (controlSum * df_dep) / ((controlSum * df_dep) + ((depletedSum * df_ctr)));
                }
            }
            return Double.NaN;
        }
    }
}
