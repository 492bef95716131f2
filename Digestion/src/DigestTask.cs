using System;
using System.Collections.Generic;
using System.Linq;
using Digestion.Enzyme;
using ProteomicsTools.Molecule;
using ProteomicsTools.TransferObjects.Digest;
using ProteomicsTools.TransferObjects.Interfaces;

namespace Digestion
{
    /// <summary>
    /// The digest of one protein of a DigestManager. The peptides are kept after digesting until
    /// the manager clears the task.
    /// </summary>
    public class DigestTask
    {
        /// <summary>
        /// The twenty proteinogenic residues, indexed by character; a peptide with any other
        /// letter (X, B, Z, U, '*' ...) has no defined mass and is left out.
        /// </summary>
        private static readonly bool[] validResidues = buildValidResidues();

        private readonly IProtein protein;
        private readonly int proteinIndex;
        private List<DigestPeptide> peptides;

        internal DigestTask(IProtein protein, int proteinIndex)
        {
            this.protein = protein;
            this.proteinIndex = proteinIndex;
        }

        /// <summary>
        /// The peptides of the protein under the options, with the protein's index in the FASTA.
        /// When selection is given, only peptides whose sequence it holds.
        /// </summary>
        internal List<DigestPeptide> digest(DigestOptions options, IDigestHash hash, PeptideSelection selection)
        {
            if (peptides == null)
            {
                List<DigestPeptide> result = new List<DigestPeptide>();
                string sequence = protein.Sequence;
                forEachPeptide(sequence, options, (offset, length) =>
                {
                    if (selection == null || selection.find(sequence, offset, length) != null)
                    {
                        result.Add(new DigestPeptide(proteinIndex, (ushort)offset, (ushort)length, hash.computeHash(sequence, offset, length)));
                    }
                });
                peptides = result;
            }
            return peptides;
        }

        /// <summary>
        /// Drops the kept peptides; a later digest computes them again.
        /// </summary>
        internal void clear()
        {
            peptides = null;
        }

        /// <summary>
        /// The number of places inside the sequence where the enzyme cuts, e.g. 1 for "PEPKTIDEK"
        /// with trypsin (a K at the C-terminus is the peptide's own end, not a missed cleavage).
        /// </summary>
        public static int CountMissedCleavages(string sequence, IEnzyme enzyme)
        {
            int count = 0;
            if (enzyme != null)
            {
                for (int position = 1; position < sequence.Length; position++)
                {
                    if (enzyme.isCleavageSite(sequence, position))
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Calls peptide(offset, length) for every peptide of the sequence that the options keep,
        /// in order of offset, then length. A peptide is kept when its ends suit the mode, it has
        /// at most the allowed missed cleavages (not counted for NONSPECIFIC and NO), its length
        /// lies within the limits and it holds only proteinogenic residues.
        /// </summary>
        internal static void forEachPeptide(string sequence, DigestOptions options, Action<int, int> peptide)
        {
            int length = sequence.Length;
            if (length == 0)
            {
                return;
            }
            IEnzyme enzyme = options.CombinedEnzyme;
            bool[] site = new bool[length + 1];
            // sitesUpTo[p]: cleavage sites at positions 1..p; invalidBefore[i]: residues before i
            // that are not proteinogenic.
            int[] sitesUpTo = new int[length + 1];
            int[] invalidBefore = new int[length + 1];
            for (int p = 1; p <= length; p++)
            {
                site[p] = p < length && enzyme != null && enzyme.isCleavageSite(sequence, p);
                sitesUpTo[p] = sitesUpTo[p - 1] + (site[p] ? 1 : 0);
                char residue = sequence[p - 1];
                invalidBefore[p] = invalidBefore[p - 1] + (residue < validResidues.Length && validResidues[residue] ? 0 : 1);
            }
            bool methionineStart = options.toggleMethionine && length > 1 && sequence[0] == 'M';
            int maxLength = Math.Min(options.maxLength, Math.Min(length, ushort.MaxValue));
            int minLength = Math.Max(1, options.minLength);

            Action<int, int> emit = (start, end) =>
            {
                int peptideLength = end - start;
                if (peptideLength >= minLength && peptideLength <= maxLength && start <= ushort.MaxValue
                    && invalidBefore[end] == invalidBefore[start])
                {
                    peptide(start, peptideLength);
                }
            };

            DigestionMode mode = options.mode;
            if (mode == DigestionMode.NO)
            {
                emit(0, length);
                if (methionineStart)
                {
                    emit(1, length);
                }
                return;
            }
            for (int start = 0; start < length; start++)
            {
                bool specificStart = start == 0 || site[start] || (methionineStart && start == 1);
                if ((mode == DigestionMode.FULLY_SPECIFIC && !specificStart) || (mode == DigestionMode.HALFSEMISPECSTRICT && specificStart))
                {
                    continue;
                }
                for (int end = start + 1; end <= length && end - start <= maxLength; end++)
                {
                    if (mode != DigestionMode.NONSPECIFIC && sitesUpTo[end - 1] - sitesUpTo[start] > options.missedCleavages)
                    {
                        break;
                    }
                    bool specificEnd = end == length || site[end];
                    bool keep;
                    switch (mode)
                    {
                        case DigestionMode.NONSPECIFIC:
                            keep = true;
                            break;
                        case DigestionMode.SEMIAMBIGUOUS:
                            keep = specificStart || specificEnd;
                            break;
                        default:
                            // FULLY_SPECIFIC and the two HALFSEMISPEC modes need a specific C-terminal
                            // end; their N-terminal end was checked above.
                            keep = specificEnd;
                            break;
                    }
                    if (keep)
                    {
                        emit(start, end);
                    }
                }
            }
        }

        private static bool[] buildValidResidues()
        {
            bool[] valid = new bool[128];
            foreach (char code in ProteinogenicAminoAcids.proteinogenicAminoAcids.Select(aa => aa.OneLetterCode.Value))
            {
                valid[code] = true;
            }
            return valid;
        }
    }
}
