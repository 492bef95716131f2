using EnvironmentVariables;

namespace Digestion
{
    /// <summary>
    /// Which peptides a digest keeps, judged by their two ends. An end is specific when the
    /// enzyme cuts there or it is a protein terminus (with the N-terminal methionine toggle, the
    /// position after the initiator M counts as a protein N-terminus too). The callers spell
    /// several members in more than one way; each other spelling is an alias of one value.
    /// </summary>
    public enum DigestionMode
    {
        /// <summary>
        /// Both ends specific, at most the allowed missed cleavages inside.
        /// </summary>
        [EnumPropertyDisplayName("Specific", "Both peptide ends are cleavage sites or protein termini")]
        FULLY_SPECIFIC = 0,
        TRYPTIC = FULLY_SPECIFIC,

        /// <summary>
        /// At least one end specific, either one; the other end may be anywhere.
        /// </summary>
        [EnumPropertyDisplayName("Semi-specific", "At least one peptide end, either one, is a cleavage site or protein terminus")]
        SEMIAMBIGUOUS = 1,
        SEMI = SEMIAMBIGUOUS,
        SemiTryptic = SEMIAMBIGUOUS,

        /// <summary>
        /// The C-terminal end specific; the N-terminal end may be anywhere.
        /// </summary>
        [EnumPropertyDisplayName("Semi-specific (free N-terminus)", "The C-terminal peptide end is a cleavage site or protein terminus, the N-terminal end is free")]
        HALFSEMISPEC = 2,
        HalfTryptic = HALFSEMISPEC,

        /// <summary>
        /// The C-terminal end specific and the N-terminal end not: only the peptides that
        /// HALFSEMISPEC adds to the fully specific ones (e.g. neo-N-termini).
        /// </summary>
        [EnumPropertyDisplayName("Semi-specific (non-specific N-terminus only)", "The C-terminal peptide end is a cleavage site or protein terminus, the N-terminal end is not")]
        HALFSEMISPECSTRICT = 3,

        /// <summary>
        /// Any stretch of the protein within the length limits; missed cleavages are not counted.
        /// </summary>
        [EnumPropertyDisplayName("Unspecific", "Every stretch of the protein within the length limits")]
        NONSPECIFIC = 4,
        Unspecific = NONSPECIFIC,

        /// <summary>
        /// No digestion: the whole protein (and, with the methionine toggle, the protein without
        /// its initiator M) when it fits the length limits.
        /// </summary>
        [EnumPropertyDisplayName("No digestion", "The whole protein sequence")]
        NO = 5,
        NoCleavage = NO
    }
}
