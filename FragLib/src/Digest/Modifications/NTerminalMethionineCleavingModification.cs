/*
 * Removes a leading methionine from a sequence, checked case-insensitively, as a fixed N-terminal
 * sequence modification. The two Requires methods tell callers whether the cut applies. Both
 * modify methods throw InvalidOperationException when it does not, so that check has to come
 * first. A peptide needs the cut only when it is also flagged as the N-terminal peptide.
 */
using System;
using System.Collections.Generic;
using FragLib.TransferObjects;

namespace FragLib.Digest.Modifications
{
    /// <summary>
    /// This class models the chemical cleavage of N-terminal methionines in for example
    /// a protein undergoing digest. This enzymatic cleavage occurs sometimes physically instead
    /// of still existing as a methionine, N-terminal in the peptide.
    /// </summary>
    public class NTerminalMethionineCleavingModification : AbstractCleavingSequenceModification
    {
        public NTerminalMethionineCleavingModification() : base(true, false)
        {


        }

        public override bool PeptideRequiresModification(string peptideSequence, bool peptideIsNTerminal, bool peptideIsCTerminal)
        {
            return peptideIsNTerminal && startsWithM(peptideSequence);
        }

        public override bool ProteinRequiresModification(string proteinSequence)
        {
            return startsWithM(proteinSequence);
        }

        protected override List<string> doGetModifiedSequences(string sequence)
        {
            List<string> modSequences = new List<string>();
            // Yields exactly one variant, e.g. "MKLV" gives ["KLV"], so the list form never offers
            // an uncut alternative.
            if (startsWithM(sequence)) modSequences.Add(dropLeadingM(sequence));
            else throw new InvalidOperationException("No modification required on this sequence. Please use one of the methods to check if a modification is required before modifying a sequence!");

            return modSequences;
        }

        protected override string doGetModifiedSequence(string sequence)
        {
            if (startsWithM(sequence)) return dropLeadingM(sequence);

            throw new InvalidOperationException("No modification required on this sequence. Please use one of the methods to check if a modification is required before modifying a sequence!");
        }

        private string dropLeadingM(string sequence)
        {
            return sequence.Substring(1);
        }

        /// <summary>
        /// Index 0 is read directly, so the sequence must be neither null nor empty.
        /// </summary>
        private bool startsWithM(string sequence)
        {
            return sequence[0] == 'M' || sequence[0] == 'm';
        }
    }
}
