/*
 * Estimates q-values for identified spectra across a whole experiment from a comparison of target
 * and decoy scores. execute gathers every MS2 spectrum from all runs, precursors and fragment
 * groups into one list, and calculateQvalues scores them with the decoys as the null class. Only
 * target spectra receive a QValue; decoys are left unchanged.
 */
using TELVOTROUtil;
using GenesisEnvironmentUtil;
using Genesis.TransferObjects;
using ObserverLib;
using ProteomicsTools.SpeclibCaching;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using PelbeRex.Stats;
using SearchEngineUtils;
using System.Xml.Serialization;
using System.Xml.Schema;
using MessageLoggerNS;

namespace ProcessLayer.Pipeline.ExperimentProcesses
{
    public class ProteomeDiscovererPeptideQvalueGenerator : AbstractExperimentProcess
    {
        internal override void execute(ref Experiment e)
        {
            List<MS2Spectra> specs = new List<MS2Spectra>();
            foreach (LcRun run in e)
            {
                foreach (Precursor prec in run)
                {
                    foreach (FragmentGroup fg in prec)
                    {
                        specs.AddRange(fg);
                    }
                }
            }
            calculateQvalues(specs, e);
        }

        private void calculateQvalues(IEnumerable<MS2Spectra> peptides, Experiment exp)
        {
            List<Observation> observations = new List<Observation>();
            int decoys = 0;
            foreach (MS2Spectra p in peptides)
            {
                // Each spectrum becomes one observation carrying its discrete score; decoys form
                // the null class and targets the alternate class.
                observations.Add(new Observation(p.DiscreteScore, p.isDecoy ? PelbeRex.Stats.Classification.NULL : PelbeRex.Stats.Classification.ALTERNATE));
                decoys += p.isDecoy ? 1 : 0;
            }

            int j = 0;
            // Estimation runs only with at least three decoys and at least five targets; otherwise
            // no QValue is set at all.
            if(decoys >= 3 && (observations.Count-decoys) >= 5)
            {
                try
                {
                    APvalueEstimator estimator = new NormalDistributionPValueEstimator();
                    FDRResult fdrRes = QValue.calcQValuesFromNull(observations, 0.4, estimator);
                    // j advances only on targets, so the j-th result goes to the j-th target, in
                    // the same order in which the observations were built.
                    foreach (MS2Spectra p in peptides)
                    {
                        if (!p.isDecoy)
                        {
                            p.QValue = (float)fdrRes.qValues[j];
                            ++j;
                        }
                    }
                }
                catch (Exception e)
                {
                    // A failure is logged at INFO level and swallowed; targets assigned before the
                    // failure keep their values.
                    MessageLogger.getInstance().logLine("QValue calculation failed for " + e.Message, ErrorLevel.INFO, MessageType.CSV, e, exp.getMessageChannel());
                }
            }
        }


        #region AbstractExperimentProcess member functions


        public override void abort()
        {
        }

        public override string getName()
        {
            return "Caculating Peptide Qvalues...";
        }

        public override bool allowBroadcast()
        {
            return true;
        }
        #endregion
    }
}
