using System.Collections.Generic;

namespace FragLib.Digest.Modifications
{
    /// <summary>
    /// Base class for every kind of modification that can be applied to a peptide.
    /// </summary>
    public abstract class AbstractModification
    {
        /// <summary>
        /// Defaults to fixed, so a modification built through the one-argument constructor applies
        /// to every matching residue.
        /// </summary>
        private bool _isFixedModification = true;
        /// <summary>
        /// Starts at 1; the setter ignores values of zero or less, so this field never falls below
        /// 1.
        /// </summary>
        private int _maxVariableModificationsPerPeptide = 1;

        /// <summary>Constructor creating a fixed modification (isFixedModification=true)</summary>
        /// <param name="isFixedModification"></param>
        public AbstractModification(bool isFixedModification = true)
        {
            IsFixedModification = isFixedModification;
        }

        /// <summary>Constructor creating a variabel modification (isVariableModification=true) with a specific upper bounnd for
        /// the number of modifications.</summary>
        /// <param name="isVariableModification"></param>
        public AbstractModification(bool isVariableModification, int maxVariableModificationsPerPeptide) : this(!isVariableModification)
        {
            MaxVariableModificationsPerPeptide = maxVariableModificationsPerPeptide;
        }

        /// <summary>
        /// Is this modification a fixed modification?
        /// </summary>
        public bool IsFixedModification
        {
            get { return _isFixedModification; }
            set { _isFixedModification = value; }
        }

        /// <summary>
        /// Maximum of number of variable modifications that are allowed per peptide.
        /// </summary>
        public int MaxVariableModificationsPerPeptide
        {
            get { return _maxVariableModificationsPerPeptide; }
            set
            {
                // Zero or negative values are dropped without an error and the previous bound
                // stays in place.
                if (value > 0) _maxVariableModificationsPerPeptide = value;
            }
        }

        /// <summary>
        /// Creates variants of the unmodified amino acid sequence with this modification. For fixed modification there will
        /// only one, named after the fixed modificaiton. In case of a variable modification, the list will contain variants
        /// of the unmodified sequence where not all of the modifiable positions are necessarily modified.
        /// </summary>
        /// <param name="sequence"></param>
        /// <returns></returns>
        public List<string> getModifiedSequences(string sequence)
        {
            // Public entry point; subclasses put their logic in doGetModifiedSequences.
            return doGetModifiedSequences(sequence);
        }

        /// <summary>
        /// Modified 'sequence' according to the modificationString which is set at the time of construction.
        /// </summary>
        /// <param name="sequence"></param>
        /// <returns></returns>
        public string getModifiedSequence(string sequence)
        {
            // Public entry point; subclasses put their logic in doGetModifiedSequence.
            return doGetModifiedSequence(sequence);
        }

        /// <summary>
        /// Creates variants of the unmodified amino acid sequence with this modification.
        /// </summary>
        /// <param name="sequence"></param>
        /// <returns></returns>
        protected abstract List<string> doGetModifiedSequences(string sequence);

        /// <summary>
        /// Modified 'sequence' according to the modificationString which is set at the time of construction.
        /// </summary>
        /// <param name="sequence"></param>
        /// <returns></returns>
        protected abstract string doGetModifiedSequence(string sequence);
    }
}
