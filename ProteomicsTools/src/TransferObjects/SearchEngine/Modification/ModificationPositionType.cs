namespace ProteomicsTools.TransferObjects.SearchEngine.Modification
{
    /// <summary>
    /// Where in a peptide a modification may sit. The search space indexes a table by the values
    /// 0 to 8, so they must stay as they are. Callers spell several members in different ways
    /// (the lower-case ones are the ProteinPilot position texts without blanks and dashes); each
    /// other spelling is an alias of the same value.
    /// </summary>
    public enum ModificationPositionType
    {
        /// <summary>
        /// Any residue carrying one of the sites.
        /// </summary>
        Anywhere = 0,
        Any = Anywhere,
        anywhere = Anywhere,

        /// <summary>
        /// The N-terminus of any peptide.
        /// </summary>
        AnyNTerm = 1,
        AnyN = AnyNTerm,
        PeptideNTerm = AnyNTerm,
        anynterm = AnyNTerm,

        /// <summary>
        /// The C-terminus of any peptide.
        /// </summary>
        AnyCTerm = 2,
        AnyC = AnyCTerm,
        PeptideCTerm = AnyCTerm,
        PeptideCTerminus = AnyCTerm,
        anycterm = AnyCTerm,

        /// <summary>
        /// The N-terminus of a peptide that starts its protein.
        /// </summary>
        ProteinNTerm = 3,
        NTerm = ProteinNTerm,
        proteinnterm = ProteinNTerm,

        /// <summary>
        /// The C-terminus of a peptide that ends its protein.
        /// </summary>
        ProteinCTerm = 4,
        CTerm = ProteinCTerm,
        proteincterm = ProteinCTerm,

        /// <summary>
        /// Anywhere but the peptide C-terminus.
        /// </summary>
        NotCTerm = 5,

        /// <summary>
        /// Anywhere but the peptide N-terminus.
        /// </summary>
        NotNTerm = 6,

        /// <summary>
        /// Inside the peptide, at neither terminus.
        /// </summary>
        NotTerm = 7,

        /// <summary>
        /// At either peptide terminus.
        /// </summary>
        AnyTerm = 8,

        Unknown = 9
    }
}
