/*
 * Flags target peptides and proteins in a run, using a target list read once from a file. The
 * constructor loads the list through Target_DAO. execute first builds a set of target protein ids
 * in a way chosen by the target type. A second pass over significant non-decoy precursors then
 * marks every protein group holding one of those ids, and marks the precursor too where the mode
 * allows. The number of distinct matched ids becomes the run's TargetProteinCount, and errors are
 * logged as warnings while the step still reports success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Genesis.TransferObjects;
using Genesis.TransferObjects.Enums;
using MessageLoggerNS;
using DataLayer.TargetDAO;

namespace ProcessLayer.Pipeline.RunProcesses
{
    public class IdentifyTargetProteins: AbstractRunProcess
    {
        /// <summary>
        /// Raw targets from the file, read as protein ids, UniProt ids, stripped sequences or
        /// primary isotope canonical molecule IDs depending on type; empty when no file is given.
        /// </summary>
        private HashSet<string> targetHash = new HashSet<string>();
        /// <summary>
        /// Protein ids treated as targets. For the two id types it becomes the same set object as
        /// targetHash; for the peptide types ids are added, and since the field is never cleared it
        /// keeps ids gathered in earlier runs by this instance.
        /// </summary>
        private HashSet<string> targetProteinHash = new HashSet<string>();
        private Genesis.TransferObjects.Enums.TargetType type;
        /// <summary>
        /// For peptide types, decides whether a precursor that only shares a target protein is
        /// flagged too; id types always flag it.
        /// </summary>
        private bool matchSiblingPrecursors;

        /// <summary>
        /// With a null file nothing is loaded, and type and matchSiblingPrecursors keep defaults
        /// that execute never reads, because it returns early on an empty target set.
        /// </summary>
        public IdentifyTargetProteins(string targetFile, Genesis.TransferObjects.Enums.TargetType type, bool matchSiblingPrecursors)
        {
            if (targetFile != null)
            {
                targetHash = getTargets(targetFile);
                this.type = type;
                this.matchSiblingPrecursors = matchSiblingPrecursors;
            }
        }

        internal override bool execute(ref Genesis.TransferObjects.LcRun run, int runNr)
        {
            try
            {
                // Set before the early return, so a run with no targets is still marked as
                // matched.
                run.getParent().TargetMatchingDone = true;
                HashSet<string> matches = new HashSet<string>();
                if (targetHash == null || targetHash.Count == 0)
                {
                    return true;
                }

                if (type == Genesis.TransferObjects.Enums.TargetType._PROTEIN_ID)
                {
                    targetProteinHash = targetHash;
                }
                else if (type == Genesis.TransferObjects.Enums.TargetType._UNIPROT_ID)
                {
                    targetProteinHash = targetHash;
                }
                else if (type == Genesis.TransferObjects.Enums.TargetType._PEPTIDE)
                {
                    // Peptide mode compares stripped sequences ignoring case by scanning the set;
                    // each hit flags the precursor and adds every id of its default-type protein
                    // groups as a target protein.
                    foreach (Precursor precursor in run)
                    {
                        if (precursor.IsSignificant && 
                            !precursor.IsDecoy &&
                            targetHash.Contains(precursor.StrippedSequence, StringComparer.OrdinalIgnoreCase))
                        {
                            precursor.PrecursorMeta.IsTarget = true;
                            foreach (ProteinGroup group in precursor.getProteinGroupList(Precursor.defaultProteinGroupType))
                            {
                                foreach (string s in group.ProteinIdList)
                                {
                                    targetProteinHash.Add(s);
                                }
                            }
                        }
                    }
                }
                else if (type == Genesis.TransferObjects.Enums.TargetType._PEPTIDE_ION)
                {
                    foreach (Precursor precursor in run)
                    {
                        // Peptide-ion mode uses the set's own lookup on the primary isotope
                        // canonical molecule ID rather than a case-insensitive scan.
                        if (precursor.IsSignificant && 
                            !precursor.IsDecoy &&
                            targetHash.Contains(precursor.PrimaryIsotopeCanonicalMoleculeID))
                        {
                            precursor.PrecursorMeta.IsTarget = true;
                            foreach (ProteinGroup group in precursor.getProteinGroupList(Precursor.defaultProteinGroupType))
                            {
                                foreach (string s in group.ProteinIdList)
                                {
                                    targetProteinHash.Add(s);
                                }
                            }
                        }
                    }
                }

                // The second pass runs for any type that produced at least one target protein id.
                if (targetProteinHash.Count > 0)
                {
                    foreach (Precursor precursor in run)
                    {
                        if (precursor.IsSignificant && !precursor.IsDecoy)
                        {
                            foreach (ProteinGroup group in precursor.getProteinGroupList(Precursor.defaultProteinGroupType))
                            {
                                List<string> currentProteinIds = new List<string>();

                                bool guaranteeMatch = false;
                                // Id types compare the group's UniProt or accession string split
                                // on ';', so "P1;P2" gives P1 and P2, and a null string skips the
                                // group; peptide types compare ProteinIdList.
                                if (type == TargetType._UNIPROT_ID)
                                {
                                    currentProteinIds = group.UniprotId != null ? group.UniprotId.Split(';').ToList() : null;
                                    guaranteeMatch = true;
                                }
                                else if(type == TargetType._PROTEIN_ID)
                                {
                                    currentProteinIds = group.AccessionNumber != null ? group.AccessionNumber.Split(';').ToList() : null;
                                    guaranteeMatch = true;
                                }
                                else
                                {
                                    currentProteinIds = group.ProteinIdList;
                                    guaranteeMatch = this.matchSiblingPrecursors;
                                }

                                if (currentProteinIds != null)
                                {
                                    foreach (string s in currentProteinIds)
                                    {
                                        // Comparison ignores case, and matches stores the id as it
                                        // is written in the group.
                                        if (targetProteinHash.Contains(s, StringComparer.OrdinalIgnoreCase))
                                        {
                                            matches.Add(s);
                                            if(guaranteeMatch)
                                            {
                                                precursor.PrecursorMeta.IsTarget = true;
                                            }

                                            // The group is flagged on any match, whatever
                                            // guaranteeMatch says.
                                            group.IsTarget = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Counts distinct matched id strings, not groups or precursors.
                run.TargetProteinCount = matches.Count;
            }
            catch (Exception ex)
            {
                // Failures are only logged; the step still returns true, keeping any flags set
                // before the error.
                MessageLogger.getInstance().logLine(ex.Message, ErrorLevel.WARN, MessageType._FILE, ex, run.getParent().getMessageChannel());
            }

            return true;
        }

        private HashSet<string> getTargets(string targetFile)
        {
            Target_DAO dao = new Target_DAO(null, targetFile);
            return (dao.getTargets());
        }

        public override void abort()
        { }

        public override string getName()
        {
            return "Identifying Target Proteins...";
        }

        public override bool allowBroadcast()
        {
            return GenesisEnvironmentUtil.Util.SOFTWAREVERSION >= Genesis.TransferObjects.VERSION.DEVELOPMENT;
        }
    }
}
