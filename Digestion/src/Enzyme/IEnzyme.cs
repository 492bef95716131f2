namespace Digestion.Enzyme
{
    /// <summary>
    /// A digest rule: where a protease (or a chemical such as CNBr) cuts a protein sequence.
    /// </summary>
    public interface IEnzyme
    {
        /// <summary>
        /// The name the rule is known by, e.g. "Trypsin/P".
        /// </summary>
        string getName();

        /// <summary>
        /// The cleavage sites as text, e.g. "[KR]|[^P]" (see EnzymeManager for the syntax).
        /// </summary>
        string getRule();

        /// <summary>
        /// True when the rule cuts between sequence[position - 1] and sequence[position]. The
        /// ends of the sequence (position 0 or sequence.Length) are never cleavage sites.
        /// </summary>
        bool isCleavageSite(string sequence, int position);

        /// <summary>
        /// A new rule that cuts wherever this one or the other one cuts, as when both enzymes
        /// digest together.
        /// </summary>
        IEnzyme combine(IEnzyme other);
    }
}
