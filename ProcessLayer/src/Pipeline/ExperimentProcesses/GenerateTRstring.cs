using PelbeRex.Stats;
using Genesis.TransferObjects;
using GenesisEnvironmentUtil;
using ProcessLayer.AnalysisProperties;
using System;
using System.Collections.Generic;

namespace ProcessLayer.Pipeline.ExperimentProcesses
{
    public class GenerateTRstring : AbstractExperimentProcess
    {
        /// <summary>
        /// For each run whose regression meets the profile's minimum R-squared, builds a
        /// "peptide:value|peptide:value" string from its predictions for eleven fixed reference
        /// peptides and stores it on the run (TRString).
        /// </summary>
        internal override void execute(ref Experiment e)
        {
            // according to range
            Dictionary<String, Double> tractorTRs = new Dictionary<String, double>();
            tractorTRs.Add("LGGNEQVTR", -24.92);
            tractorTRs.Add("GAGSSEPVTGLDAK", 0.00);
            tractorTRs.Add("VEATFGVDESNAK", 12.39);
            tractorTRs.Add("YILAGVENSK", 19.79);
            tractorTRs.Add("TPVISGGPYEYR", 28.71);
            tractorTRs.Add("TPVITGAPYEYR", 33.38);
            tractorTRs.Add("DGLDAASYYAPVR", 42.26);
            tractorTRs.Add("ADVTPADFSEWSK", 54.62);
            tractorTRs.Add("GTFIIDPGGVIR", 70.52);
            tractorTRs.Add("GTFIIDPAAVIR", 87.23);
            tractorTRs.Add("LFLQFGAQGSPFLK", 100.00);

            foreach (LcRun run in e)
            {
                double min_r2 = ((AnalysisPropertiesProfile)run.getParent().AnalysisProfile).getMinimumRsquare();
                String trLine = String.Empty;
                ARegression reg = run.Regression;
                // Runs without a regression, or with an R-squared below the profile minimum,
                // produce an empty string. The regression is read back from its file without its
                // R-squared, so getRMS recomputes it from the regression's own x and y values.
                if (reg != null && run.getRMS() >= min_r2)
                {
                    // Entries are appended in enumeration order; a Dictionary does not guarantee
                    // that this matches the order of insertion.
                    foreach (KeyValuePair < String, Double> entry in tractorTRs)
                    {
                        String pep = entry.Key;
                        double irt_passepartout = entry.Value;
                        // Each reference value is passed through the run's regression, so the
                        // string holds predicted values, not the reference values themselves.
                        double ST_simulated_CE_target = reg.predict(irt_passepartout);

                        if (trLine.Equals(String.Empty))
                        {
                            trLine = pep + ":" + ST_simulated_CE_target;
                        }
                        else
                        {
                            trLine += "|" + pep + ":" + ST_simulated_CE_target;
                        }
                    }
                }
                run.TRString = trLine;
            }
        }

        public override void abort()
        {
            return;
        }

        public override String getName()
        {
            return "Generating TR string...";
        }


        public override bool allowBroadcast()
        {
            return ((Int64)Util.SOFTWAREVERSION >= 5);
        }
    }
}
