using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ProteomicsTools.TransferObjects;
using ProteomicsTools.TransferObjects.Digest;
using ProteomicsTools.TransferObjects.Interfaces;
using ProteomicsTools.TransferObjects.SearchEngine;

namespace Digestion
{
    /// <summary>
    /// Digests the proteins of a FASTA batch by batch: one DigestTask per protein, in protein
    /// order. processNextN digests the next proteins and moves on; reset goes back. Each task
    /// keeps its peptides until it is cleared.
    /// </summary>
    public class DigestManager
    {
        private readonly IFasta fasta;
        private readonly IDigestHash hash;
        private readonly bool sequential;
        private readonly PeptideSelection selection;
        private List<DigestTask> digestions;
        private int nextTask;
        private bool decoysAdded;

        /// <summary>
        /// Digests every protein of the FASTA. With sequential set, the proteins of a batch are
        /// digested one after the other on the calling thread; otherwise in parallel. The result
        /// is the same either way.
        /// </summary>
        public DigestManager(IFasta fasta, DigestOptions digestOptions, IDigestHash hash, bool sequential = false)
        {
            this.fasta = fasta;
            this.DigestOptions = digestOptions;
            this.hash = hash;
            this.sequential = sequential;
            createTasks();
        }

        /// <summary>
        /// Digests the proteins of the FASTA but gives only the peptides whose sequence is one of
        /// peptideSequences (e.g. the identified peptides whose coverage is shown).
        /// </summary>
        public DigestManager(IFasta fasta, string[] peptideSequences, DigestOptions digestOptions, IDigestHash hash)
            : this(fasta, digestOptions, hash)
        {
            this.selection = new PeptideSelection(peptideSequences);
        }

        public DigestOptions DigestOptions { get; private set; }

        /// <summary>
        /// One task per protein of the FASTA (decoys included once added); empty after
        /// RemoveDigestionTasks.
        /// </summary>
        public List<DigestTask> Digestions
        {
            get { return digestions; }
        }

        public IFasta getFasta()
        {
            return fasta;
        }

        /// <summary>
        /// The peptides of the next n proteins, protein after protein; empty when all proteins
        /// have been processed.
        /// </summary>
        public List<DigestPeptide> processNextN(int n)
        {
            int first = nextTask;
            int last = (int)Math.Min((long)first + Math.Max(0, n), digestions.Count);
            nextTask = last;
            List<DigestPeptide>[] batch = new List<DigestPeptide>[last - first];
            if (sequential)
            {
                for (int i = first; i < last; i++)
                {
                    batch[i - first] = digestions[i].digest(DigestOptions, hash, selection);
                }
            }
            else
            {
                Parallel.For(first, last, i => batch[i - first] = digestions[i].digest(DigestOptions, hash, selection));
            }
            List<DigestPeptide> result = new List<DigestPeptide>(batch.Sum(b => b.Count));
            foreach (List<DigestPeptide> peptides in batch)
            {
                result.AddRange(peptides);
            }
            return result;
        }

        /// <summary>
        /// The peptides of all proteins not processed yet.
        /// </summary>
        public List<DigestPeptide> processAll()
        {
            return processNextN(digestions.Count - nextTask);
        }

        /// <summary>
        /// The next batch starts at protein start (the first protein by default).
        /// </summary>
        public void reset(int start = 0)
        {
            nextTask = Math.Max(0, Math.Min(start, digestions.Count));
        }

        /// <summary>
        /// Shuffles the FASTA's proteins and starts over with tasks in the new order.
        /// </summary>
        public void ShuffleProteins()
        {
            fasta.ShuffleProteins();
            createTasks();
        }

        /// <summary>
        /// Appends to the FASTA a decoy (made by decoyGenerator) of each of the first
        /// numberOfDecoys target proteins, or of every target when numberOfDecoys is negative
        /// or not smaller than the number of targets; 0 adds none. Decoys keep the inference id
        /// of their target. They are added only once; the FASTA must be a Fasta.
        /// </summary>
        public void AddDecoyProteins(DecoyGenerator decoyGenerator, int numberOfDecoys)
        {
            if (numberOfDecoys == 0 || decoysAdded)
            {
                return;
            }
            Fasta target = fasta as Fasta;
            if (target == null)
            {
                throw new NotSupportedException("Decoy proteins can only be added to a Fasta.");
            }
            // A decoy of a one-residue protein cannot be made (and gives no peptide).
            IProtein[] targets = target.Proteins.Where(p => !p.IsDecoy && p.Sequence.Length > 1).ToArray();
            int count = numberOfDecoys < 0 || numberOfDecoys > targets.Length ? targets.Length : numberOfDecoys;
            int index = target.Proteins.Length;
            List<IProtein> decoys = new List<IProtein>(count);
            for (int i = 0; i < count; i++)
            {
                IProtein decoy = createDecoy(targets[i], decoyGenerator, index);
                decoys.Add(decoy);
                digestions.Add(new DigestTask(decoy, index));
                index++;
            }
            target.addProteins(decoys);
            decoysAdded = true;
        }

        private static IProtein createDecoy(IProtein protein, DecoyGenerator decoyGenerator, int index)
        {
            if (protein is FASTAFileProteinEntry)
            {
                return ((FASTAFileProteinEntry)protein).createDecoy(decoyGenerator, index);
            }
            DigestProtein decoy = new DigestProtein(index, decoyGenerator.GenerateDecoyProtein(protein.Sequence), "INV_" + protein.FastaDescription, "", true);
            decoy.InferenceId = protein.InferenceId;
            return decoy;
        }

        /// <summary>
        /// Drops the peptides kept by the tasks already processed.
        /// </summary>
        public void ClearDigestTasks()
        {
            for (int i = 0; i < nextTask; i++)
            {
                digestions[i].clear();
            }
        }

        /// <summary>
        /// Drops the peptides kept by all tasks.
        /// </summary>
        public void ClearAllDigestTasks()
        {
            foreach (DigestTask task in digestions)
            {
                task.clear();
            }
        }

        /// <summary>
        /// Drops the tasks themselves once the digest is done; the FASTA stays for looking up
        /// peptide sequences.
        /// </summary>
        public void RemoveDigestionTasks()
        {
            digestions = new List<DigestTask>();
            nextTask = 0;
        }

        private void createTasks()
        {
            IProtein[] proteins = fasta.Proteins;
            digestions = new List<DigestTask>(proteins.Length);
            for (int i = 0; i < proteins.Length; i++)
            {
                digestions.Add(new DigestTask(proteins[i], i));
            }
            nextTask = 0;
        }
    }
}
