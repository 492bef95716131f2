/*
 * Builds b and y fragment ions for one peptide string. Fragmentation produces the raw fragments
 * using the common loss types. Only ions at position 3 or beyond are returned, and only if their
 * charge passes chargeMakesSense and the loss-type factory allows their loss for the stripped
 * sequence.
 */
using System;
using System.Collections.Generic;

using ProteomicsTools.Molecule;
using ProteomicsTools.TransferObjects.SearchEngine.Modification;
using FragLib.Fragments;
using FragLib.TransferObjects;

namespace FragLib
{
    /// <summary>
    /// Great class for getting a quick set of b/y ions without too much fuss!
    /// </summary>
    public class EasyFragmentCalculator
    {
        public List<FragmentIon> GenerateFragments(string cmid)
        {
            Fragmentation fragger = new Fragmentation(null);
            HashSet<IonTypes> ions = new HashSet<IonTypes>();
            ions.Add(IonTypes.B_ION);
            ions.Add(IonTypes.Y_ION);

            FragmentationOptions opts = new FragmentationOptions(
                ions, CommonFragmentLossTypesFactory.getInstance().getCommonLossTypes(), 0, Double.MaxValue, Int32.MaxValue, false);
            List<FragmentIon> rawFrags = fragger.getFragments(cmid, 2, opts, (ModificationOptions)null);
            List<FragmentIon> frags = new List<FragmentIon>();
            string strippedSeq = CanonicalLinearPolyPeptide.ToStrippedSequence(cmid);
            foreach (FragmentIon ion in rawFrags)
            {
                if (ion.Position >= 3 && chargeMakesSense(ion))
                {
                    if(CommonFragmentLossTypesFactory.getInstance().allowLoss(ion.LossType, strippedSeq, (IFragmentIon)ion, -1, (ModificationObject)null) )
                        {
                        frags.Add(ion);
                    }
                }
            }
            return frags;
        }
        /// <summary>
        /// Singly charged ions always pass, while higher charges need a mass of at least 800: a
        /// doubly charged ion of mass 650 is dropped and one of mass 950 is kept.
        /// </summary>
        private bool chargeMakesSense(FragmentIon ion)
        {
            if (ion.Charge == 1)
                return true;
            return ion.Mass >= 800;
        }
    }
}
