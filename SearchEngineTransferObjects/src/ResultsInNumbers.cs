/*
 * Summarises a PSM list as counts of target PSMs and of distinct stripped sequences, PICMID values
 * and PICMIDCharge values, or takes those four counts directly.
 */
using System.Collections.Generic;
using SearchEngine_TransferObjects.CachingObjects;

namespace SearchEngine_TransferObjects
{
    public class ResultsInNumbers
    {
        public int PSMs;
        public int strippedSequences;
        public int modifiedPeptides;
        public int precursors;

        public ResultsInNumbers(List<PSM> psms)
        {
            int psmCount = 0;
            HashSet<string> strippedSequences = new HashSet<string>();
            HashSet<string> modifiedPeptides = new HashSet<string>();
            HashSet<string> precursors = new HashSet<string>();
            foreach (var psm in psms)
            {
                // A PSM is skipped if it or its precursor is a decoy. Example: two target PSMs
                // with one sequence and PICMID but different PICMIDCharge, plus one decoy, give
                // PSMs 2, strippedSequences 1, modifiedPeptides 1 and precursors 2.
                if (!psm.IsDecoy && !psm.Precursor.IsDecoy)
                {
                    strippedSequences.Add(psm.Precursor.StrippedSequence);
                    modifiedPeptides.Add(psm.Precursor.PICMID);
                    precursors.Add(psm.Precursor.PICMIDCharge);
                    psmCount++;
                }
            }
            this.PSMs = psmCount;
            this.strippedSequences = strippedSequences.Count;
            this.modifiedPeptides = modifiedPeptides.Count;
            this.precursors = precursors.Count;
        }

        public ResultsInNumbers(int PSMs, int strippedSequences, int modifiedPeptides, int precursors)
        {
            this.PSMs = PSMs;
            this.strippedSequences = strippedSequences;
            this.modifiedPeptides = modifiedPeptides;
            this.precursors = precursors;
        }
    }
}
