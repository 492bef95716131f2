using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EnvironmentVariables;
using ProteomicsTools.TransferObjects;
using ProteomicsTools.TransferObjects.Digest;
using ProteomicsTools.TransferObjects.Interfaces;

namespace Digestion
{
    /// <summary>
    /// The proteins of one or more FASTA files as one list that digest peptides point into by
    /// protein index. The proteins are the files' own entries (not copies); decoys that a
    /// DigestManager adds come after the targets.
    /// </summary>
    public class Fasta : IFasta
    {
        /// <summary>
        /// Seed of the shuffle, so that the same database is always shuffled the same way.
        /// </summary>
        private const int SHUFFLE_SEED = 10000;

        private IProtein[] proteins;

        /// <summary>
        /// The entries of the managed FASTA files, file after file (loading them when only the
        /// headers are in memory).
        /// </summary>
        public Fasta(List<ManagedFASTAFile> fastaFiles)
        {
            proteins = fastaFiles.SelectMany(f => f.Entries).ToArray();
        }

        /// <summary>
        /// The proteins of FASTA files on disk: a managed file (.bgsfasta) is opened as such,
        /// any other file is read as FASTA text.
        /// </summary>
        public Fasta(List<string> fastaFilePaths)
            : this(fastaFilePaths.Select(path => string.Equals(Path.GetExtension(path), ManagedFASTAFile.FASTAFILEEXTENSION, StringComparison.OrdinalIgnoreCase)
                ? new ManagedFASTAFile(path, false)
                : ManagedFASTAFile.fromTextFile(path)).ToList())
        {
        }

        public IProtein[] Proteins
        {
            get { return proteins; }
        }

        /// <summary>
        /// The peptide's stretch of its protein, or null when the protein index is out of range.
        /// </summary>
        public PeptideStringSequence getPeptideSequence(DigestPeptide peptide)
        {
            if (peptide.ProteinIndex >= 0 && peptide.ProteinIndex < proteins.Length)
            {
                return new PeptideStringSequence(proteins[peptide.ProteinIndex], peptide.Offset, peptide.Length);
            }
            return null;
        }

        public bool isDecoy(DigestPeptide peptide)
        {
            return proteins[peptide.ProteinIndex].IsDecoy;
        }

        /// <summary>
        /// Puts the proteins in a random order that is the same for the same list (fixed seed).
        /// Indices of peptides digested before no longer fit. Inference ids are kept.
        /// </summary>
        public void ShuffleProteins()
        {
            proteins.Shuffle(new Random(SHUFFLE_SEED));
        }

        /// <summary>
        /// Appends proteins (the decoys) after the ones held.
        /// </summary>
        internal void addProteins(IEnumerable<IProtein> added)
        {
            proteins = proteins.Concat(added).ToArray();
        }
    }
}
