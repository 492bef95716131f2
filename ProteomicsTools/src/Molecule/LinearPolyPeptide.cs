/*
 * Holds a peptide sequence, its charge and a decoy flag; the constructor sets the sequence and
 * flag and starts charge at zero.
 */
using System;

namespace ProteomicsTools.Molecule
{
    public partial class LinearPolyPeptide : IMolecule
    {
        public string AA { get; set; }
        public int Charge { get; set; }
        public bool Decoy { get; set; }

        public LinearPolyPeptide(String s, bool p)
        {
            AA = s;
            Charge = 0;
            Decoy = p;
        }
    }
}
