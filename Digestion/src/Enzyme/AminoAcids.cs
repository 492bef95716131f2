namespace Digestion.Enzyme
{
    /// <summary>
    /// Groups of residues that digest rules are built from.
    /// </summary>
    public static class AminoAcids
    {
        /// <summary>
        /// Lysine and arginine, the residues with a positively charged side chain at digestion pH
        /// that trypsin cuts after. (Histidine is mostly uncharged there and is not included.)
        /// </summary>
        public static char[] basicAminoAcids()
        {
            return new char[] { 'K', 'R' };
        }
    }
}
