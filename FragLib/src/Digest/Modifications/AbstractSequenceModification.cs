namespace FragLib.Digest.Modifications
{
    /// <summary>
    /// Modification that acts on a whole peptide or protein sequence rather than on single
    /// residues. It is always created as fixed.
    /// </summary>
    public abstract class AbstractSequenceModification : AbstractModification
    {
        private bool _isNTerminalModification;
        private bool _isCTerminalModification;

        /// <summary>
        /// Passes true to the base, so every sequence modification is fixed no matter what a
        /// subclass intends.
        /// </summary>
        public AbstractSequenceModification(bool isNTerminalModification, bool isCTerminalModification) : base(true)//"Sequence modifications are always 'Fixed' modifications"
        {
            // The terminal flags only describe the modification; subclasses decide in
            // PeptideRequiresModification whether they apply.
            IsNTerminalModification = isNTerminalModification;
            IsCTerminalModification = isCTerminalModification;
        }

        /// <summary>
        /// Peptide is N-terminal modification
        /// </summary>
        public bool IsNTerminalModification
        {
            get { return _isNTerminalModification; }
            set { _isNTerminalModification = value; }
        }

        /// <summary>
        /// Peptide is a C-terminal modification
        /// </summary>
        public bool IsCTerminalModification
        {
            get { return _isCTerminalModification; }
            set { _isCTerminalModification = value; }
        }

        /// <summary>
        /// Does the peptide with the sequence "peptideSequence" requiere a sequence modification?
        /// </summary>
        /// <param name="peptideSequence"></param>
        /// <param name="peptideIsNTerminal">Set to true if this is the N-terminal peptide</param>
        /// <param name="peptideIsCTerminal">Set to true if this is the C-terminal peptide</param>
        /// <returns></returns>
        public abstract bool PeptideRequiresModification(string peptideSequence, bool peptideIsNTerminal, bool peptideIsCTerminal);

        /// <summary>
        /// Does the protein with aminoAcid-sequence "proteinSequence" requiere a sequence modification?
        /// </summary>
        /// <param name="proteinSequence"></param>
        /// <returns></returns>
        public abstract bool ProteinRequiresModification(string proteinSequence);
    }
}
