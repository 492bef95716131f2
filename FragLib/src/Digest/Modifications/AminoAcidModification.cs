using System;
using System.Collections.Generic;

namespace FragLib.Digest.Modifications
{
    /// <summary>
    /// This class represents the modification of one or more amino acids
    /// by addion another atom or molecule to this amino acid.
    /// </summary>
    public class AminoAcidModification : AbstractModification
    {
        private char _modifiedAminoAcid;
        private char _modificationCharacter;
        private string _modificationString;
        private string _fullModificationString;

        /// <summary>Constructor creating a fixed modification</summary>
        /// <param name="modifiedAminoAcid"></param>
        /// <param name="modificationString"></param>
        /// <param name="modificationCharacter"></param>
        public AminoAcidModification(char modifiedAminoAcid, string modificationString, char modificationCharacter, bool isFixedModification = true) : base(isFixedModification)
        {
            _modifiedAminoAcid = modifiedAminoAcid;
            _modificationCharacter = modificationCharacter;
            _modificationString = modificationString;
            // Combines the residue letter with the modification string, for example 'C' + "[+O]"
            // gives "C[+O]". This is the key that registerModificationAsOneLetterCode is called
            // with.
            _fullModificationString = _modifiedAminoAcid + _modificationString;
        }

        /// <summary>Constructor creating a variabel modification with a given upper bound for the number of modifications</summary>
        /// <param name="modifiedAminoAcid"></param>
        /// <param name="modificationString"></param>
        /// <param name="modificationCharacter"></param>
        public AminoAcidModification(char modifiedAminoAcid, string modificationString, char modificationCharacter, bool isVariableModification, int maxVariableModifications) : base(isVariableModification, maxVariableModifications)
        {
            _modifiedAminoAcid = modifiedAminoAcid;
            _modificationCharacter = modificationCharacter;
            _modificationString = modificationString;
            _fullModificationString = _modifiedAminoAcid + _modificationString;
        }

        /// <summary>
        /// The amino acid that is to be modified.
        /// </summary>
        public char ModifiedAminoAcid
        {
            get { return _modifiedAminoAcid; }
        }
        /// <summary>
        /// The one letter identifier to use after the modification has been performed.
        /// </summary>
        public char ModificationCharacter
        {
            get { return _modificationCharacter; }
            set { _modificationCharacter = value; }
        }
        /// <summary>
        /// A string describing the alteration to the modifiedAminoAcid (e.g. '+H2O')
        /// </summary>
        public string ModificationString
        {
            get { return _modificationString; }
        }
        /// <summary>
        /// The full modification, combining the amino acid that is modified, and the 
        /// modification itself (useful for retrieving an accurate amino acid mass, modified by
        /// applying this modification to it).
        /// </summary>
        public string FullModificationString
        {
            get { return _fullModificationString; }
        }

        /// <summary>
        /// Creates variants of the unmodified amino acid sequence with this modification. If a fixed modification
        /// is used, list will only contain a single modified variant and generic 'sequence' will only
        /// contain this very modification character (= no further options). If a variable / optional modification is
        /// used, then the variants will be a complete combinatorical set of all possible variants assuming that every
        /// possible combination leads to one variant (meaning: all positions that are able to be modified are modified).
        /// Please keep this dependency in mind. (e.g. optiona phosphorylation of the sequence 'STYSTYK' would create
        /// 9 variants. i)'({M}STYSTYK)', ii)'(S{M}TYSTYK)', ii)'(ST{M}YSTYK)', iii)'({M}STY{M}STYK)', iv)'({M}STYS{M}TYK)', v)'(ST{M}YS{M}TYK)', vi)'({M}STY{M}S{M}TYK)', vii)'(S{M}TY{M}S{M}TYK)', viii)'(ST{M}Y{M}S{M}TYK)')
        /// This method should not be used for casting out peptides which do not contain the modifiable residue - this should
        /// be done by the user or by supplying the final SequenceDatabase with 'PeptideDataResolver.removeUnmodified() 
        /// (somewhere between line 1 and line infinity), ({M} = modification placeholder)).
        /// </summary>
        /// <param name="sequence"></param>
        /// <returns></returns>
        protected override List<string> doGetModifiedSequences (string sequence)
        {
            // Null input yields an empty list, not null.
            List<String> modifiedSequences = new List<string>();
            if (sequence != null)
            {
                if (IsFixedModification)
                {
                    modifiedSequences.Add(doGetModifiedSequence(sequence));
                }
                else
                {
                    // countModifications[k] is the number of modified sites in
                    // modifiedSequences[k]. Both lists must grow together.
                    List<int> countModifications = new List<int>();/*this list works in juxtaposition to the 'modifiedSequences' list. Both must be equally long for everything to work as planned*/
                    countModifications.Add(0); // initialize the first (zeroth) list indes to 0 for an unmodified sequence...
                    // The list is seeded with one empty prefix, so the unmodified variant always
                    // comes first.
                    modifiedSequences.Add("");
                    char curAa;
                    int listLength, j;
                    for (int i = 0; i < sequence.Length; i++)
                    {
                        curAa = sequence[i];
                        // Create a new 'entry' in the 'modifiedSequences' List for each entry in 'sequence' which can be modified (= shorten the original sequence by this particular modification ('+' all the other (one in this case...) would need to be the same as in the original 'sequence')

                        // First, we check witch character we are currently looking at.
                        // Case A: for non (this instance of) modifiable amino acids are just combined into one string...
                        if (curAa != ModifiedAminoAcid)
                        {
                            // Second, we need to gather the current length of the 'modifiedSequences.Count', since we are going to alter it...
                            listLength = modifiedSequences.Count;
                            // Third: IMPORTANT: iterate through all the existing variants and append the current non modified amino acid to all of them!
                            // (This will not create additional variants...)
                            for (j = 0; j < listLength; j++)
                            {
                                // Residues that cannot be modified are appended to every variant,
                                // which leaves the variant count unchanged.
                                modifiedSequences[j] = (modifiedSequences[j] + curAa);
                            }
                        }
                        // Case B: What do we do if we identified a modifiable amino acid, or more than just one?
                        else
                        {
                            // Second, we need to gather the current length of the 'modifiedSequences.Count', since we are going to alter it...
                            listLength = modifiedSequences.Count;
                            // Third: IMPORTANT: iterate through all the existing variants and append the current non modified amino acid to all of them!
                            // (This will not create additional variants...)
                            for (j = 0; j < listLength; j++)
                            {
                                // Each existing variant keeps the residue unmodified, and the
                                // modification character is appended to a copy of the prefix instead.
                                string prefix = modifiedSequences[j];
                                modifiedSequences[j] = (prefix + curAa);
                                // Now we got the basic one covered we have to check if we are below the maxVariableModification for this peptide...
                                if (countModifications[j] < MaxVariableModificationsPerPeptide)
                                {
                                    // If so, we can safely add a new (without inproper reference!) variant of the 'modifiedSequences-entry' that we are currently using
                                    // containing the 'current' modificationstring. lastly, we need to remember how many variant were already applied to that particular
                                    // peptide...
                                    modifiedSequences.Add(prefix + _modificationCharacter);
                                    countModifications.Add(countModifications[j] + 1);
                                }
                            }
                        }
                    }
                }
            }
            return modifiedSequences;
        }

        /// <summary>
        /// Converts 'sequence', containing one or more amino acids ('ModifiedAminoAcid'), to unify them with
        /// the modified character representing said amino acid already modified: ('ModifiedAminoAcid + this.modificationString')
        /// </summary>
        /// <param name="sequence"></param>
        /// <returns></returns>
        protected override string doGetModifiedSequence(string sequence)
        {
            // Every occurrence is replaced, with no upper bound on the count.
            if (sequence != null) return sequence.Replace (_modifiedAminoAcid, _modificationCharacter);
            return null;
        }
    }
}
