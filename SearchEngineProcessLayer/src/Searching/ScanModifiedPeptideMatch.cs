/*
 * Scores every single-modified variant of one peptide against one processed scan and keeps the
 * best match. The scoring function is a static shared by all instances and must be set with
 * SetScoringFunction before CalculateResults. Variants are visited by ion count, highest first,
 * then by channel. The winner is chosen by higher score, then more matched ions, then the lower
 * peptide hash code.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ProteomicsTools.MSAlgorithms;
using SearchEngineProcessLayer.RawFileAccess;
using SearchEngine_TransferObjects;


namespace SearchEngineProcessLayer.Searching
{
    class ScanModifiedPeptideMatch
    {
        /// <summary>
        /// Shared by every instance; replacing it affects all later scoring.
        /// </summary>
        private static IScoringFunction scoringFunction;
        private ProcessedScanEvent processedScan;
        public readonly IIMPG modifiedPeptide;
        /// <summary>
        /// Null until CalculateResults runs. A second call starts from the earlier best rather than
        /// from null.
        /// </summary>
        private PSMObject best;

        public ScanModifiedPeptideMatch(ProcessedScanEvent processedScan, IIMPG modifiedPeptide)
        {
            this.processedScan = processedScan;
            this.modifiedPeptide = modifiedPeptide;
        }

        public void CalculateResults()
        {
            List<IPeptide> singleModPeptides = modifiedPeptide.SingleModifiedPeptidesList;
            // Among variants that tie on score, matched ion count and hash code, the one visited
            // first is kept.
            singleModPeptides = singleModPeptides.OrderByDescending(x => x.IonList.Count).ThenBy(x=>x.channel).ToList();
            foreach (var single in singleModPeptides)
            {
                PSMObject tmp = CalculateSingleResult(single);
                // A NaN score compares false, so a NaN-scored candidate is kept only when best is
                // still null.
                if(best == null || best.score < tmp.score || (best.score == tmp.score && best.matchedIons.Count < tmp.matchedIons.Count) || (best.score == tmp.score && best.matchedIons.Count == tmp.matchedIons.Count && best.peptide.GetHashCode() > tmp.peptide.GetHashCode()))
                {
                    best = tmp;
                }
            }
        }

        public static void SetScoringFunction(IScoringFunction newScoringFunction)
        {
            ScanModifiedPeptideMatch.scoringFunction = newScoringFunction;        
        }

        private PSMObject CalculateSingleResult(IPeptide singleModPept)
        {
            List<SlimFragmentIon> matchedIons = new List<SlimFragmentIon>();

            // The score starts as NaN and is replaced below by the scoring function's result.
            PSMObject psmResult = new PSMObject(singleModPept, this.processedScan.MS2FileNumber, this.processedScan.scanIndex, processedScan.originalScanIndex, double.NaN, matchedIons);

            //calculate the score
            double score = scoringFunction.score(processedScan, psmResult);
            psmResult.score = score;
            return psmResult;
        }

        public PSMObject BestMatch
        {
            get { return best; }
        }

        public ProcessedScanEvent ProcessedScan
        {
            get { return processedScan; }
        }
    }
}
