/*
 * Adds three corrections to the base class score for a peptide-spectrum match, then subtracts 100.
 * The first is a bonus that falls as the peptide carries more modifications. The second is a bonus
 * that falls as its count of R and K residues rises. The third is linear in peptide mass. The
 * cleavage term reads the plain sequence through the IFasta passed to the constructor.
 */
using System.Collections.Generic;
using SearchEngine_TransferObjects;
using ProteomicsTools.TransferObjects.Interfaces;
using System.Linq;
using SearchEngineProcessLayer.RawFileAccess;

namespace SearchEngineProcessLayer.Scoring
{
    /// <summary>
    /// implementation of Andromeda score from MaxQuant.
    /// all + scores on top of Andromeda for speclib are placeholder extensions
    /// </summary>
    class AndromedaScoreWithAdditions : AndromedaScore
    {
        IFasta fasta;

        public AndromedaScoreWithAdditions(IFasta fasta)
        {
            this.fasta = fasta;
        }

        /// <summary>
        /// "Overwrites" base-class score
        /// </summary>
        /// <param name="processedScan"></param>
        /// <param name="psm"></param>
        /// <returns></returns>
        public override double score(ProcessedScanEvent processedScan, PSMObject psm)
        {
            // Worked example: base 80, no modifications (+42), a single K (+53.2), mass 1000
            // (+9.6) gives 80 + 42 + 53.2 + 9.6 - 100 = 84.8.
            return base.score(processedScan, psm) + getModCorrection(psm) + getCleavageCorrection(psm) + getMassCorrection(psm)- 100;
        }

        private double getModCorrection(PSMObject psm)
        {
            // Both casts need the peptide to be a SingleModifiedPeptide; a slot holding 255 counts
            // as unmodified, any other value as one modification.
            List<bool> varModsPresent = ((SingleModifiedPeptide)psm.peptide).VariableModifications().Select(i => i != 255).ToList<bool>();
            List<bool> fixModsPresent = ((SingleModifiedPeptide)psm.peptide).FixedModifications().Select(i => i != 255).ToList<bool>();
            ulong nrOfMods = (ulong) (varModsPresent.Count(present => present) + fixModsPresent.Count(present => present));

            // Counts modified slots over both arrays; one variable and one fixed modification give
            // 2 and a bonus of 22, and seven or more give 0.
            switch (nrOfMods)
            {
                case 0:
                    return 42;
                case 1:
                    return 28;
                case 2:
                    return 22;
                case 3:
                    return 16;
                case 4:
                    return 9;
                case 5:
                    return 5;
                case 6:
                    return 2;
                default:
                    return 0;
            }
        }

        private double getCleavageCorrection (PSMObject psm)
        {
            string pepSeq = fasta.getPeptideSequence(((SingleModifiedPeptide)psm.peptide).unmodifiedPeptide).ToString();
            // One R or K counts as the expected site, so PEPTIDEK gives 0 (53.2), KPEPTIDER gives
            // 1 (36.6), and a sequence with no R or K gives -1, which falls to the default 0.
            int nrOfMissCleavage = pepSeq.Count(aa => aa == 'R') + pepSeq.Count(aa => aa == 'K') - 1;
            switch (nrOfMissCleavage)
            {
                case 0:
                    return 53.2;

                case 1:
                    return 36.6;

                case 2:
                    return 17;

                default:
                    return 0;
            }
        }

        private double getMassCorrection(PSMObject psm)
        {
            // Zero at mass 600 and negative below it; mass 1100 adds 0.024 * 500 = 12.
            return 0.024 * (psm.peptide.mass - 600);
        }
    }
}
