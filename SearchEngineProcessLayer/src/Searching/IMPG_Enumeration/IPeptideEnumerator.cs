using System.Collections.Generic;
using System.Linq;
using SearchEngineProcessLayer.RawFileAccess;
using SearchEngine_TransferObjects;

namespace SearchEngineProcessLayer.Searching.IMPG_Enumeration {
    /// <summary>
    /// Peptide Enumerator. It creates single modified peptides from intermediate peptide groups. Intermediate peptide groups can contain more than modified peptides: most peptides can be modified in several positions. 
    /// </summary>
    public interface IPeptideEnumerator {
        /// <summary>
        /// Creates all single modified peptides from intermediate peptide groups. This is a specialized function to handle LocatedModifications during the creation of enumerated tryptic peptides in Genesis.exe
        /// </summary>
        /// <param name="peptide">the intermediate peptide group</param>
        /// <returns></returns>
        List<IPeptide> CreateAllSingleModifiedPeptides(IIMPG peptide);
        /// <summary>
        /// gets a dictionary of associations between every variable modifications and BGSEngine.LossType
        /// </summary>
        /// <param name="peptide">The peptide for which the dictionary should be fetched.</param>
        /// <returns>a dictionary between positions on the peptide sequence and associated states of losses</returns>
        Dictionary<int, List<ProteomicsTools.Molecule.LossType>> getModSpecificDictionary(IPeptide peptide);
    }
}
