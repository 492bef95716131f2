using ProteomicsTools.TransferObjects.SearchEngine;
using ProteomicsTools.TransferObjects.Interfaces;
using System;
using System.Collections.Generic;

namespace ProteomicsTools.TransferObjects.Digest
{
    /// <summary>
    /// Holds one protein's index, sequence, FASTA description and file path, an optional meta
    /// dictionary and a decoy flag. InferenceId starts as the index as text. createDecoy builds a
    /// new decoy protein from this sequence through a DecoyGenerator, and copy makes a new protein
    /// from the constructor fields only.
    /// </summary>
    public class DigestProtein : IProtein, IInferenceGroupingObject
    {
        private int index;
        private string sequence;
        private string fastaDescription;
        private string fastaPath;
        private Dictionary<string, string> meta;
        private bool isDecoy;

        public DigestProtein(int index, string sequence, string fastaDescription, string fastaPath, bool isDecoy = false)
        {
            this.index = index;
            this.sequence = sequence;
            this.fastaDescription = fastaDescription;
            // Assigned through the property so the path is interned; a null path makes
            // string.Intern throw ArgumentNullException.
            this.FastaPath = fastaPath;
            // Changing Index later does not update InferenceId.
            this.InferenceId = index.ToString();
            this.isDecoy = isDecoy;
        }

        public int Index
        {
            get
            {
                return index;
            }
            set
            {
                index = value;
            }
        }
        public string Sequence
        {
            get
            {
                return sequence;
            }
        }
        public string FastaDescription
        {
            get
            {
                return fastaDescription;
            }
        }
        public Dictionary<string, string> Meta
        {
            get
            {
                return meta;
            }
            set
            {
                meta = value;
            }
        }
        public string FastaPath
        {
            get { return fastaPath; }
            set { fastaPath = string.Intern(value); }
        }

        public string InferenceId { get; set; }
        public bool IsDecoy { get { return isDecoy; } }

        public DigestProtein createDecoy(DecoyGenerator decoyGenerator, int index)
        {
            string sequca = decoyGenerator.GenerateDecoyProtein(sequence);

            // The decoy takes the index passed in, an "INV_" description prefix, an empty path and
            // the decoy flag.
            return new DigestProtein(index, sequca, "INV_" + this.fastaDescription, "", true);
        }

        public IProtein copy()
        {
            // Meta is not carried over and InferenceId is reset to the index text.
            DigestProtein prot = new DigestProtein(index, sequence, fastaDescription, fastaPath, IsDecoy);

            return prot;
        }
    }
}
