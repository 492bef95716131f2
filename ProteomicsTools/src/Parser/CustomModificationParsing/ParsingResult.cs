using System.Collections.Generic;
using System.Linq;

namespace ProteomicsTools.Parser.CustomModificationParsing
{
    /// <summary>
    /// A modified sequence taken apart: the residues with their termini ("_PEPTIDE_") and the
    /// modifications named on them.
    /// </summary>
    public class ParsingResult
    {
        public ParsingResult(string sequence)
        {
            Sequence = sequence;
            Modifications = new List<ParsedModification>();
            Errors = new List<ParsingError>();
        }

        /// <summary>
        /// The sequence as it was read.
        /// </summary>
        public string Sequence { get; private set; }

        public string StrippedCMID { get; set; }

        public List<ParsedModification> Modifications { get; private set; }

        public List<ParsingError> Errors { get; private set; }

        public bool HasFatalError
        {
            get { return Errors.Any(x => x.isFatal); }
        }
    }
}
