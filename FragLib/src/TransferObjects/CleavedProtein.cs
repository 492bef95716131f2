using System.Collections.Generic;

namespace FragLib.TransferObjects
{
    /// <summary>
    /// A protein together with the peptides an enzyme cut from it.
    /// </summary>
    public class CleavedProtein : Protein
    {
        public CleavedProtein(Protein protein)
            : base(protein.AccessionId, protein.GeneName, protein.Sequence, protein.Mass, protein.Decoy)
        {
            Peptides = new HashSet<Peptide>();
        }

        public HashSet<Peptide> Peptides { get; set; }

        /// <summary>
        /// A peptide already held only raises the redundancy of the held one.
        /// </summary>
        public void AddPeptide(Peptide peptide)
        {
            Peptide held;
            if (Peptides.TryGetValue(peptide, out held))
            {
                held.AddRedundancy();
            }
            else
            {
                Peptides.Add(peptide);
            }
        }
    }
}
