/*
 * Builds theoretical fragment ion lists for peptides, one peptide per parallel task. For each
 * peptide it stores the single-modified variants from an enumerator chosen by EnumeratorStrategy.
 * It then computes c and z-dot ions with a no-loss loss type for each variant, adding
 * modification-specific losses when the enumerator reports any. One Fragmentation instance and one
 * options object are shared by all tasks.
 */
using FragLib.Fragments;
using ProteomicsTools.Molecule;
using SearchEngine_TransferObjects;
using SearchEngineProcessLayer.SearchSpaceSpanning;
using SearchEngineProcessLayer.Searching.IMPG_Enumeration;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SearchEngineProcessLayer.Searching
{
    public class InSilicoSpectrumBuilder
    {
        private ISearchSpaceManager ssm;
        private IPeptideEnumerator enumeration;
        /// <summary>
        /// Shared across the parallel tasks in buildInsilicoSpectra.
        /// </summary>
        private Fragmentation frg_calc = new Fragmentation();
        private FragmentationOptions options;
        private HashSet<FragLib.TransferObjects.IonTypes> iontypes = new HashSet<FragLib.TransferObjects.IonTypes>();

        public InSilicoSpectrumBuilder(ISearchSpaceManager searchSpaceManager)
        {
            iontypes.Add(FragLib.TransferObjects.IonTypes.C_Ion);
            iontypes.Add(FragLib.TransferObjects.IonTypes.Z_dot_Ion);
            ssm = searchSpaceManager;
            enumeration = EnumeratorStrategy.GetPeptideEnumerator(ssm);
            options = new FragLib.Fragments.FragmentationOptions(iontypes,new LossType[1]{CommonFragmentLossTypesFactory.getInstance().getNoLossLossType()},200, double.MaxValue);
        }

        public void buildInsilicoSpectra(IEnumerable<IIMPG> peptides)
        {
            // Returns nothing; results are written onto each peptide and its variants.
            Parallel.ForEach(peptides, enumeratePeptides);
        }

        private void enumeratePeptides(IIMPG peptide)
        {
            // Replaces any earlier variant list on the peptide.
            peptide.SingleModifiedPeptidesList = enumeration.CreateAllSingleModifiedPeptides(peptide);
            ModificationOptions modOptions;
            Dictionary<int, List<LossType>> position2LossTypes;
            foreach (var singleModPep in peptide.SingleModifiedPeptidesList)
            {
                // Reset for each variant so one without modification-specific losses passes null
                // instead of the previous variant's options.
                modOptions = null;
                position2LossTypes = enumeration.getModSpecificDictionary(singleModPep);
                if (position2LossTypes.Count > 0)
                {
                    modOptions = new FragLib.Fragments.ModificationOptions(singleModPep.StrippedSequence, position2LossTypes);
                }
                // The ion list is stored on the variant itself.
                singleModPep.IonList = frg_calc.getFragmentsNoParamCheck(singleModPep.CMID, 1, options, modOptions);
            }
        }
    }
}
