/*
 * Builds protein groups for spectral-library searches from the library's own peptide records
 * instead of digesting FASTA files. Each stripped sequence is mapped to the protein-group string
 * of its first library record. Each distinct string becomes a SpeclibProteinGroup holding one
 * SpeclibProtein named by that string. Target precursors are listed under those proteins, and
 * decoy precursors under decoy versions of them. getTargetAndDecoyPrecursors splits precursors
 * only by IsDecoy and supplies no fastas or digest options, since the transform does not read
 * them.
 */
using SearchEngine_TransferObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using SearchEngine_TransferObjects.CachingObjects;
using System.IO.Compression;
using Digestion;
using SearchEngineProcessLayer.ProteinGrouping;
using SearchEngineProcessLayer.SearchSpaceSpanning;

namespace SearchEngineProcessLayer.Pipeline.PostProcesses.ExperimentPostProcesses
{
    class ProteinFDRForSpeclibSearching : AProteinFDR
    {
        public override string getName()
        {
            return "Protein inference and FDR..";
        }

        protected override List<AProteinGroup> transformProteinStructures(ref Experiment exp, List<Precursor> targetPrecursors, List<Precursor> decoyPrecursors, List<Fasta> fastas, List<DigestOptions> digestOptions)
        {
            // The search space of the first super run supplies the peptide list for the whole
            // experiment. Every entry must be a SpeclibPeptide or the cast throws.
            List<SpeclibPeptide> peptideList = SearchSpaceManagerStrategy.getSearchSpaceManager(exp[0].searchSpaceID).ReadModifiedPeptideFile(0).Cast<SpeclibPeptide>().ToList();

            Dictionary<string, string> peptideMap = new Dictionary<string, string>(); //Peptide -> Protein Groups

            foreach (SpeclibPeptide peptide in peptideList)
            {
                // For a stripped sequence that appears several times, for example in different
                // modified forms, only the first record's protein group is kept.
                if (!peptideMap.ContainsKey(peptide.StrippedSequence))
                {
                    peptideMap.Add(peptide.StrippedSequence, peptide.ProteinGroup);
                }
            }

            Dictionary<string, SpeclibProteinGroup> pgMap = new Dictionary<string, SpeclibProteinGroup>(); //PG -> SpeclibPG 

            foreach (Precursor targetPrecursor in targetPrecursors)
            {
                // Throws KeyNotFoundException when the precursor's sequence has no library record.
                string PGKey = peptideMap[targetPrecursor.StrippedSequence];

                // Each target precursor is added to the protein of its group, so a group string
                // seen for three precursors ends up with one protein listing all three.
                if (pgMap.ContainsKey(PGKey))
                {
                    foreach (SpeclibProtein protein in pgMap[PGKey])
                    {
                        protVersionToPrecursorList[protein].Add(targetPrecursor);
                    }
                }
                else
                {
                    SpeclibProteinGroup pg = new SpeclibProteinGroup(PGKey);
                    // The group string doubles as the protein identifier, so each group built here
                    // holds exactly one protein.
                    SpeclibProtein protein = new SpeclibProtein(PGKey);
                    protVersionToPrecursorList.Add(protein, new List<Precursor>() { targetPrecursor });
                    pg.addProtein(protein);

                    pgMap.Add(PGKey, pg);
                }

                // Compares PGID by SequenceEqual so a precursor never carries the same group
                // twice.
                if (!targetPrecursor.Meta.ProteinGroups.Exists(x => x.PGID.SequenceEqual(PGKey)))
                {
                    targetPrecursor.Meta.addPG(pgMap[PGKey]);
                }
            }

            foreach (Precursor decoyPrecursor in decoyPrecursors)
            {
                string PGKey = peptideMap[decoyPrecursor.StrippedSequence];

                if (pgMap.ContainsKey(PGKey))
                {
                    foreach (SpeclibProtein protein in pgMap[PGKey])
                    {
                        // The key check below creates a precursor list only the first time a decoy
                        // key is seen.
                        var decoy = protein.addDecoy();

                        if (!protVersionToPrecursorList.ContainsKey(decoy))
                        {
                            protVersionToPrecursorList.Add(decoy, new List<Precursor>());
                        }

                        protVersionToPrecursorList[decoy].Add(decoyPrecursor);
                    }
                    continue;
                }
                else //If a decoy never gets a TT peptide it would have been in it's own group
                {
                    // This group is not added to pgMap, so groups reached only by decoy precursors
                    // are absent from the returned list. A later decoy precursor with the same key
                    // builds another group and protein.
                    SpeclibProteinGroup pg = new SpeclibProteinGroup(PGKey);
                    SpeclibProtein protein = new SpeclibProtein(PGKey);
                    var decoy = protein.addDecoy();

                    if (!protVersionToPrecursorList.ContainsKey(decoy))
                    {
                        protVersionToPrecursorList.Add(decoy, new List<Precursor>());
                    }

                    protVersionToPrecursorList[decoy].Add(decoyPrecursor);

                }
            }

            // Only groups that received at least one target precursor are returned.
            return pgMap.Values.Cast<AProteinGroup>().ToList();

        }

        protected override void getTargetAndDecoyPrecursors(Experiment exp, out List<Precursor> targetPrecursors, out List<Precursor> decoyPrecursors, out List<Fasta> fastas, out List<DigestOptions> digestOptions)
        {
            targetPrecursors = new List<Precursor>();
            decoyPrecursors = new List<Precursor>();

            foreach (SuperRun SR in exp)
            {
                Precursor[] totalPrecursors = SR.getPrecursors().ToArray();

                targetPrecursors.AddRange(totalPrecursors.Where(x => x.IsDecoy == false));
                decoyPrecursors.AddRange(totalPrecursors.Where(x => x.IsDecoy == true));
            }

            // Left null because this class's transformProteinStructures does not use them.
            fastas = null;
            digestOptions = null;
        }

    }
}
