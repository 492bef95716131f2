/*
 * Assigns q-value FDRs to PSMs from their scores and target/decoy status, using the stats
 * library's FDR routine. CalculateTemporaryFDR works on the best match per scan, asks the search
 * space manager which matches are decoys, sorts by FDR and keeps targets under a cutoff.
 * CalculateFDR writes q-values onto cached PSMs in place.
 */
using ModificationDesigner;
using SearchEngineProcessLayer.SearchSpaceSpanning;
using SearchEngine_TransferObjects;
using SearchEngine_TransferObjects.CachingObjects;
using System.Collections.Generic;
using ModificationDesigner;
using System.Linq;
using PelbeRex.Stats;

namespace SearchEngineProcessLayer.FDRmethods
{
    public class SimpleFDR
    {
        /// <summary>
        /// Set by the constructor; the static methods take their own cutoff argument instead.
        /// </summary>
        private double cutoff;

        public SimpleFDR(double cutoff)
        {
            this.cutoff = cutoff;
        }

        public override string ToString()
        {
            return "Simple FDR";
        }

        public static List<PSMObject> CalculateTemporaryFDR(List<PSMObject> highestMatchPerScan, ISearchSpaceManager ssm, DataManager dm, Run run, double cutoff)
        {

            List<Observation> observations = new List<Observation>(highestMatchPerScan.Count);

            foreach (var psm in highestMatchPerScan)
            {
                Classification type = ssm.IsDecoy(psm.peptide) ? Classification.DECOY : Classification.TARGET;

                observations.Add(new Observation(psm.score, type));

            }

            List<Observation> observationsFDR = FDR.CalculateFDR(observations);

            for (int i = 0; i < highestMatchPerScan.Count; i++)
            {
                // Q-values are copied back by position, so FDR.CalculateFDR's result is read as
                // aligned with the input order. The PSM objects themselves are updated, which the
                // caller sees.
                highestMatchPerScan[i].fdr = observationsFDR[i].QValue;
            }

            // Ties on FDR are broken by higher score, then more matched ions, then lower scan
            // index. The sorted list is new, so the caller's list keeps its order.
            highestMatchPerScan = highestMatchPerScan
                                        .OrderBy(psm => psm.fdr)
                                        .ThenByDescending(psm => psm.score)
                                        .ThenByDescending(i => i.matchedIons.Count)
                                        .ThenBy(i => i.scanIndex).ToList();

            // Keeps PSMs with an FDR at or below cutoff and drops decoys, so only targets are
            // returned, in sorted order.
            return highestMatchPerScan.Where(x => x.fdr <= cutoff).Where(x => !ssm.IsDecoy(x.peptide)).ToList();
        }

        /// <summary>
        /// Same q-value assignment for cached PSMs, using their stored IsDecoy flag, with no
        /// sorting or filtering.
        /// </summary>
        public static void CalculateFDR(List<CachedPSMObject> psms)
        {
            List<Observation> observations = new List<Observation>(psms.Count);

            foreach (var psm in psms)
            {

                Classification type = psm.IsDecoy ? Classification.DECOY : Classification.TARGET;
                observations.Add(new Observation(psm.Score, type));
            }

            List<Observation> observationsFDR = FDR.CalculateFDR(observations);

            for (int i = 0; i < psms.Count; i++)
            {
                psms[i].FDR = observationsFDR[i].QValue;
            }
        }
    }
}
