/*
 * Scans every precursor of every run, with no significance, decoy or abort filtering, to find the
 * shortest and longest stripped sequence and the largest missed-cleavage count. It then writes
 * those limits to every run. The second loop must follow the first because the limits are final
 * only once all runs are scanned. For example, lengths 7, 12 and 25 spread across runs set every
 * run to 7 and 25.
 */
using Genesis.TransferObjects;
using System;
using System.Linq;
using ProcessLayer.AnalysisProperties;

namespace ProcessLayer.Pipeline.ExperimentProcesses
{
    public class DeriveImplicitDigestOptions : AbstractExperimentProcess
    {
        internal override void execute(ref Genesis.TransferObjects.Experiment e)
        {
            // With no precursors at all, the starting values are written unchanged:
            // MinPeptideLength becomes int.MaxValue and MaxPeptideLength becomes int.MinValue.
            int minLength = int.MaxValue;
            int maxLength = int.MinValue;
            int maxMissedCleavages = int.MinValue;
            foreach (var r in e)
            {
                foreach (var p in r)
                {
                    minLength = Math.Min(p.StrippedSequence.Length, minLength);
                    maxLength = Math.Max(p.StrippedSequence.Length, maxLength);
                    maxMissedCleavages = Math.Max(p.MissedCleavages, maxMissedCleavages);
                }
            }

            foreach (var r in e)
            {
                r.MinPeptideLength = minLength;
                r.MaxPeptideLength = maxLength;
                // Only GPS runs take the derived missed-cleavage limit; other runs keep their own.
                if(r.SearchEngine == ProteomicsTools.Data.SearchEngine.GPS)
                {
                    r.MaxMissedCleavage = maxMissedCleavages;
                }
            }
        }

        public override void abort()
        {
        }

        public override string getName()
        {
            return "Deriving Digest Options";
        }

        public override bool allowBroadcast()
        {
            return false;
        }
    }
}
