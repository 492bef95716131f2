using ProteomicsTools.Molecule;
using SearchEngine_TransferObjects;
using SearchEngineProcessLayer.SearchSpaceSpanning;
using System.Collections.Generic;

namespace SearchEngineProcessLayer.Searching.IMPG_Enumeration
{
    public class EnumeratorStrategy
    {
        /// <summary>
        /// overwriting factory class for peptide enumeration - based on search mode
        /// </summary>
        /// <param name = "ssm"></param>
        /// <returns>peptide enumerator for the search space type, or null if the type is unknown</returns>
        public static IPeptideEnumerator GetPeptideEnumerator(ISearchSpaceManager ssm)
        {
            // The check runs in this order, so a SearchSpaceManager always gets full enumeration.
            if(ssm is SearchSpaceManager)
            {
                return new PeptideEnumerationFaster((SearchSpaceManager)ssm);

            }
            else if(ssm is CreateSearchSpaceFromSpeclib)
            {
                // Spectral-library entries are already concrete peptides, so no enumeration is
                // done.
                return new NoPeptideEnumeration();
            }
            return null;
        }


    }

    public class NoPeptideEnumeration : IPeptideEnumerator
    {
        /// <summary>
        /// The group is passed through unchanged as the single peptide. It must be a
        /// SpeclibPeptide, or the cast throws.
        /// </summary>
        public List<IPeptide> CreateAllSingleModifiedPeptides(IIMPG peptide)
        {
            return new List<IPeptide> { (IPeptide)(SpeclibPeptide)peptide};
        }

        public Dictionary<int, List<LossType>> getModSpecificDictionary(IPeptide peptide)
        {
            // No neutral losses are derived from modifications for library peptides.
            return new Dictionary<int, List<LossType>>();
        }
    }
}
