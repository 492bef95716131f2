/*
 * Holds a protein array and turns a DigestPeptide into a view of its protein's sequence.
 */
using ProteomicsTools.TransferObjects.Digest;
using ProteomicsTools.TransferObjects.SearchEngine;

namespace ProteomicsTools.TransferObjects.Interfaces
{
    public class BasicFasta : IFasta
    {
        IProtein[] proteins;

        public BasicFasta(IProtein[] proteins)
        {
            this.proteins = proteins;
        }

        public IProtein[] Proteins
        {
            get { return proteins; }
        }


        public PeptideStringSequence getPeptideSequence(DigestPeptide peptide)
        {
            // A protein index outside the array gives null; offset and length are not checked
            // here, so a bad range surfaces only when the view is read.
            if (peptide.ProteinIndex >= 0  && peptide.ProteinIndex < Proteins.Length)
            {
                return new PeptideStringSequence(Proteins[peptide.ProteinIndex], peptide.Offset, peptide.Length);
            }

            
            return null;
        }

        public bool isDecoy(DigestPeptide peptide)
        {
            return false;
        }
        public void ShuffleProteins()
        {

        }
    }
}
