using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ProteomicsTools.TransferObjects.Parsing;
using ProteomicsTools.TransferObjects.Interfaces;
using ProteomicsTools.TransferObjects.SearchEngine;

namespace ProteomicsTools.TransferObjects {
    /// <summary>
    /// A protein sequence entry of a managed FASTA file. The sequence is stored upper-cased, and
    /// metadata and inference id are parsed from the header when the entry is built.
    /// </summary>
    public class FASTAFileProteinEntry : IProtein, IInferenceGroupingObject {
        public readonly String  Header;
        private readonly String proteinsequence;
        private int parentFastaIndex;
        private ManagedFASTAFile parent;
        private bool isDecoy;
        public FASTAFileProteinEntry(String header, StringBuilder proteinsequence, int parentFastaIndex, ManagedFASTAFile parent, bool isDecoy = false) {
            this.Header = header;
            this.proteinsequence = proteinsequence.ToString().ToUpper();
            this.parentFastaIndex = parentFastaIndex;
            this.parent = parent;
            this.isDecoy = isDecoy;
            // Runs only when a parent with a parsing rule is known, so entries built without a
            // parent keep Meta and InferenceId null until set by hand.
            initMeta();
        }

        public FASTAFileProteinEntry(String header, String proteinsequence, int parentFastaIndex, ManagedFASTAFile parent, bool isDecoy= false) {
            this.Header = header;
            this.proteinsequence = proteinsequence.ToUpper();
            this.parentFastaIndex = parentFastaIndex;
            this.parent = parent;
            this.isDecoy = isDecoy;
            initMeta();
        }

        private void initMeta() {
            if (parent != null && parent.ParsingRule != null && FastaDescription != null) {
                FASTAParsingRule rule = parent.ParsingRule;
                Meta = rule.Parse(FastaDescription);
                // The inference id is derived from the parsed metadata, so it depends on Meta
                // having been filled on the line above.
                InferenceId = rule.getInferenceGroup(Meta);
            }
        }

        public String Sequence { get { return proteinsequence; } }
        public ManagedFASTAFile FASTAFile { get { return parent; } }

        public int Index { get { return parentFastaIndex; } set { parentFastaIndex = value; } }


        /// <summary>
        /// gets the description only (>removed)
        /// </summary>
        public String FastaDescription { get { return Header; } }

        public Dictionary<String, String> Meta { get; set; }
        public FASTAParsingRule ParsingRule { get { return parent.ParsingRule; } }

        /// <summary>
        /// used during FASTA parsing and protein digest. Will be later set automatically to the parent FASTA File where this entry is added to.
        /// </summary>
        internal ManagedFASTAFile FASTA { get { return parent; } set { parent = value; } }

        /// <summary>
        /// an inference group id to group proteins into a cluster that belong to the same gene, but maybe stem from different isoforms.
        /// Note: This can be a pre-defined value if not using a parsing rule to determine inference group.
        /// </summary>
        public string InferenceId { get; set; }

        public bool IsDecoy { get { return isDecoy; } }

        /// <summary>
        /// The decoy gets the header prefixed with "INV_", is flagged as decoy and keeps the
        /// target's inference id, so target and decoy fall into the same group.
        /// </summary>
        public FASTAFileProteinEntry createDecoy(DecoyGenerator decoyGenerator, int index) {
            String decoySeq = decoyGenerator.GenerateDecoyProtein(proteinsequence);
            return new FASTAFileProteinEntry("INV_"+Header, decoySeq, index, FASTA, true) { InferenceId = InferenceId };
        }

       
        public IProtein copy() {
            // The copy re-runs header parsing through the constructor, and an InferenceId set by
            // hand is not carried over.
            FASTAFileProteinEntry c = new FASTAFileProteinEntry(Header, proteinsequence, parentFastaIndex, parent, IsDecoy);
            return c;
        }

    }
}
