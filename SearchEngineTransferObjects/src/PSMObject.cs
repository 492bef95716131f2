using System;
using System.Collections.Generic;
using System.Linq;

namespace SearchEngine_TransferObjects
{
    /// <summary>
    /// Orders PSMs best first: higher score, then more matched ions, then lower scan index, then
    /// lower protein index of the unmodified peptide.
    /// </summary>
    public class PSMObject:IComparable
    {
        public IPeptide peptide;
        public int ms2File;
        public int scanIndex;
        public int originalScanIndex;
        public double score;

        public List<SlimFragmentIon> matchedIons;
        /// <summary>
        /// double.MinValue marks an FDR that has not been assigned yet.
        /// </summary>
        public double fdr = double.MinValue;
        
        public PSMObject(IPeptide peptide, int ms2File, int scanIndex, int originalScanIndex, double score, List<SlimFragmentIon> matchedIons)
        {
            this.peptide = peptide;
            this.ms2File = ms2File;
            this.scanIndex = scanIndex;
            this.originalScanIndex = originalScanIndex;
            this.score = score;
            this.matchedIons = matchedIons;
        }

        /// <summary>
        /// Copy constructor: the peptide is copied through IPeptide.Copy and the ion list is
        /// rebuilt, so adding or removing ions on the copy leaves the source list unchanged.
        /// </summary>
        public PSMObject(PSMObject psmObject)
        {
            peptide = psmObject.peptide.Copy();
            ms2File = psmObject.ms2File;
            scanIndex = psmObject.scanIndex;
            originalScanIndex = psmObject.originalScanIndex;
            score = psmObject.score;
            fdr = psmObject.fdr;
            matchedIons = new List<SlimFragmentIon>(psmObject.matchedIons.Count);
            for (int i = 0; i < psmObject.matchedIons.Count; i++)
                matchedIons.Add(psmObject.matchedIons[i]);
        }

        public int nrOfVariableModifications
        {
            get { return peptide.nrOfVariableModifications(); }
        }
        public int peptideLength
        {
            get { return peptide.peptideLength(); }
        }

        public int CompareTo(object obj)
        {
            if (obj == null) return 1;
            
            PSMObject psmObj = obj as PSMObject;
            if (psmObj != null)
            {
                // Negated so that a higher score sorts first.
                int result = -score.CompareTo(psmObj.score);
                // if the scores are equal we try to decide by the number of matched ions
                if (result == 0)
                    result = -matchedIons.Count.CompareTo(psmObj.matchedIons.Count);

                // if the number of ions matched is equal we look at the scan number, this effectively means we're
                // sorting on arrival time assuming the input is in that order
                if (result == 0)
                    result = scanIndex.CompareTo(psmObj.scanIndex);

                // if the scan numbers match too, we look at the unmodified peptides' index, which is deterministic
                if (result == 0)
                    result = peptide.unmodifiedPeptide.ProteinIndex.CompareTo(psmObj.peptide.unmodifiedPeptide.ProteinIndex);

                return result;
            }
            // Reached for any non-null object that is not a PSMObject; a null argument sorts this
            // instance after it instead of throwing.
            throw new ArgumentException("Object is not a PSM object");
        }

        public override string ToString()
        {
            return "Scan: "+scanIndex+" [originally: "+originalScanIndex+"]; peptide: "+peptide.StrippedSequence+"; score: "+score;
        }
    }
}
