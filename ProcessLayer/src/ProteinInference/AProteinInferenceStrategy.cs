/*
 * Base class for protein inference strategies, holding the shared inference routine that
 * subclasses call from perform. That routine digests each FASTA file for just the experiment's
 * stripped sequences, then merges and annotates the matching proteins and groups them with a
 * bipartite graph. It then writes protein groups, the matching-protein string and proteotypicity
 * onto precursors. Every per-sequence array is indexed by position in the sorted stripped-sequence
 * list, which ties the digest, grouping and precursor steps together. Proteins are shared through
 * the experiment's protein dictionary, sequences found in no FASTA file are reported to the log,
 * and determineMissedCleavages separately records missed cleavages per sequence.
 */
using TELVOTRORawAPI;
using Digestion;
using Digestion.Enzyme;
using EnvironmentVariables;
using Genesis.TransferObjects;
using IDPickerTry1;
using MessageLoggerNS;
using ProteomicsTools.Molecule;
using ProteomicsTools.Parser;
using ProteomicsTools.Parser.Fasta;
using ProteomicsTools.TransferObjects;
using ProteomicsTools.TransferObjects.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProcessLayer.ProteinInference
{
    /// <summary>
    /// This is an abstract class for implementing new protein inference strategies for the Proteomics Pipeline.
    /// </summary>
    public abstract class AProteinInferenceStrategy
    {
        /// <summary>
        /// Largest number of orphan sequences listed by name in the log message.
        /// </summary>
        private const int ORPHAN_DISPLAY_COUNT = 7;

        /// <summary>
        /// This method should give a display-worthy name for the algorithm.
        /// </summary>
        public abstract string getName();

        /// <summary>
        /// This method should at the very least call the BSGProteinInference() method.
        /// You could optionally make your own calls to functions that use IDPicker (TELVOTROProteinInference()) and SearchEngineUtils (performSearchEngineneuthralProteinGrouping()).
        /// The exception to this would be in the case that you generate your own protein groupings (as occurs in Proteome Discoverer Loaders for some search engines).
        /// Ultimately, if you have implemented your own protein inference strategy, you must make sure you save this information to Precursors in the passed exp.
        /// </summary>
        public abstract bool perform(Experiment exp);

        public override string ToString()
        {
            return getName();
        }

        public abstract bool requiresFastaSelection();

        /// <summary>
        /// Appends subResults[i] to overallResults[i] slot by slot, creating empty lists for slots
        /// that are still null. overallResults is changed in place and returned, and subResults
        /// must be at least as long as it.
        /// </summary>
        private List<IProtein>[] mergeResults(List<IProtein>[] overallResults, List<IProtein>[] subResults)
        {
            for (int i = 0; i < overallResults.Length; i++)
            {
                if (overallResults[i] == null) overallResults[i] = new List<IProtein>();
                overallResults[i].AddRange(subResults[i]);
            }

            return overallResults;
        }

        /// <summary>
        /// This is the standard function used to perform protein inference
        /// </summary>
        protected bool perform(Dictionary<string, List<Precursor>> strippedSequenceDictionary, ManagedFASTAFile[] fastaFiles, DigestOptions[] digestOptions, Experiment e, bool buildGroupOfGroups)
        {
            // With no FASTA files or no digest options, nothing is done and false is returned.
            // fastaFiles[j] is paired with digestOptions[j], so digestOptions needs an entry for
            // every file.
            if (fastaFiles.Length == 0 || digestOptions.Length == 0) return false;
            try
            {
                // Set before any work and not reset on failure.
                e.TELVOTROProteinInferenceDone = true;

                string[] allStrippedSeqs = strippedSequenceDictionary.Keys.ToArray();
                // The sorted order fixes index i for allProteins, reducedProteins and the
                // precursor loop below; all three must stay aligned with this array.
                allStrippedSeqs = allStrippedSeqs.OrderBy(x => x).ToArray();
                List<IProtein>[] allProteins = new List<IProtein>[allStrippedSeqs.Length];

                MessageLoggerNS.MessageLogger.getInstance().logLine("Digesting Fasta...", ErrorLevel.STATUS, MessageType.CONSOLE, null, e.getMessageChannel());

                for (int j = 0; j < fastaFiles.Length; j++)
                {
                    // Each file is digested on its own with its own options, and only the given
                    // stripped sequences are mapped to proteins.
                    SelectionBasedExtraction digestLogic = new SelectionBasedExtraction(new List<ManagedFASTAFile>() { fastaFiles[j] }, allStrippedSeqs, digestOptions[j]);
                    digestLogic.digest();
                    allProteins = mergeResults(allProteins, digestLogic.getPeptideProteinMap());
                }

                MessageLoggerNS.MessageLogger.getInstance().logLine("Annotating Proteins...", ErrorLevel.STATUS, MessageType.CONSOLE, null, e.getMessageChannel());
                FastaAnnotator annotator = new FastaAnnotator();
                allProteins = annotator.annotate(allProteins);

                // Copies each list into the element type the grouping graph takes, keeping the
                // same index.
                List<IInferenceGroupingObject>[] _allProteins = new List<IInferenceGroupingObject>[allProteins.Length];
                for (int i = 0; i < allProteins.Length; i++)
                {
                    _allProteins[i] = new List<IInferenceGroupingObject>(allProteins[i]);
                }

                MessageLoggerNS.MessageLogger.getInstance().logLine("Grouping Proteins...", ErrorLevel.STATUS, MessageType.CONSOLE, null, e.getMessageChannel());
                bipGraph pickerGraph = new bipGraph(_allProteins, buildGroupOfGroups);
                // reducedProteins[i] holds the groups for sequence i, and each inner list becomes
                // one ProteinGroup.
                List<List<IInferenceGroupingObject>>[] reducedProteins = pickerGraph.getReducedProteinList();

                HashSet<string> orphanStrippedSequences = new HashSet<string>();
                for (int i = 0; i < allStrippedSeqs.Length; i++)  // precursor index in peptide grouping results
                {
                    List<Precursor> precursor = strippedSequenceDictionary[allStrippedSeqs[i]];
                    List<List<IInferenceGroupingObject>> precursorInferenceResults = reducedProteins[i]; // idpicker results for the i'th precursor
                    List<IProtein> precursorProteins = allProteins[i];

                    // Collects distinct inference ids but stops at two, since only none, one or
                    // several matters. Ids A, A, B give two entries, so the precursor is not
                    // proteotypic.
                    HashSet<string> targetNonTargetDic = new HashSet<string>();
                    if (allProteins != null)
                    {
                        foreach(IProtein prot in allProteins[i])
                        {
                            targetNonTargetDic.Add(prot.InferenceId);
                            if(targetNonTargetDic.Count > 1)
                            {
                                break;
                            }
                        }
                    }

                    // A sequence is an orphan when grouping found nothing for it and its first
                    // precursor is not an HRM kit peptide; only that first precursor's flag is
                    // checked.
                    if (precursorInferenceResults.Count == 0 && precursor != null && precursor.Count > 0 && !precursor[0].IsHRMKitPeptide)
                    {
                        orphanStrippedSequences.Add(allStrippedSeqs[i]);
                    }

                    List<ProteinGroup> pGroups = new List<ProteinGroup>();
                    foreach (List<IInferenceGroupingObject> whiteList in precursorInferenceResults)
                    {
                        ProteinGroup pGroup = new ProteinGroup(ProteinType.PEPTIDE);
                        foreach (IInferenceGroupingObject whiteListedProtein in whiteList)
                        {
                            string uId = null, geneId = null, description = null, pName = null, org = null;
                            IProtein p = (IProtein)whiteListedProtein;
                            p.Meta.TryGetValue(KeywordMightyEnumMap.UNIPROTID, out uId);
                            p.Meta.TryGetValue(KeywordMightyEnumMap.PROTEINDESCRIPTION, out description);
                            p.Meta.TryGetValue(KeywordMightyEnumMap.GENEID, out geneId);
                            p.Meta.TryGetValue(KeywordMightyEnumMap.PROTEINNAME, out pName);
                            p.Meta.TryGetValue(KeywordMightyEnumMap.ORGANISM, out org);
                            string correctedId;
                            // The protein key falls back from PROTEINID to UNIPROTID, then to
                            // PROTEINNAME, and finally to the inference id.
                            if (!p.Meta.TryGetValue(KeywordMightyEnumMap.PROTEINID, out correctedId))
                            {
                                if (!p.Meta.TryGetValue(KeywordMightyEnumMap.UNIPROTID, out correctedId))
                                {
                                    if (!p.Meta.TryGetValue(KeywordMightyEnumMap.PROTEINNAME, out correctedId))
                                        correctedId = p.InferenceId;
                                }
                            }
                            // Reusing the stored Protein keeps one object per key across all
                            // sequences, so the metadata from the first sequence that creates it
                            // is kept.
                            if (!e.TELVOTROProteinDB.TryGetValue(correctedId, out Protein protein))
                            {
                                protein = new Protein(correctedId, uId, geneId, description, p.Sequence, p.FastaDescription);
                                protein.InferenceId = p.InferenceId;
                                protein.ProteinName = pName;
                                protein.Organism = org;
                                e.TELVOTROProteinDB[correctedId] = protein;
                            }
                            pGroup.addProtein(protein);
                        }
                        pGroups.Add(pGroup);
                    }

                    // Interning lets precursors with the same joined protein list share one string
                    // instance.
                    string allProts = string.Intern(getAllProteinsString(precursorProteins));
                    foreach (Precursor p in precursor)
                    {
                        // Every precursor gets the FASTA match flag, but groups, the protein list
                        // and proteotypicity go only to precursors marked MostAbundant.
                        p.MatchedToFastaFilter = precursorInferenceResults.Count >= 1;
                        if (p.MostAbundant)
                        {
                            p.addProteinGroups(pGroups, ProteinGroupType.GROUP_DEFINING);
                            p.AllMatchingProteins = allProts;

                            //Determine Proteotypicity
                            if(targetNonTargetDic.Count > 0)
                            {
                                // With no matching proteins, the existing proteotypicity value is
                                // left untouched.
                                p.PrecursorMeta.isProteoTypic = targetNonTargetDic.Count == 1;
                            }
                            
                        }
                    }
                }

                handleOrphanStrippedSequences(orphanStrippedSequences, e);

                Util.FlushFullGC();
            }
            catch (Exception ex)
            {
                // Any failure logs an error and returns false; changes already written to
                // precursors and the protein dictionary stay in place.
                MessageLoggerNS.MessageLogger.getInstance().logLine("Protein Grouping failed!", ErrorLevel.ERROR, MessageType.CONSOLE, ex, e.getMessageChannel());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Logs the orphan count with singular or plural wording, then a second line naming up to
        /// ORPHAN_DISPLAY_COUNT of them. With nine orphans, seven are joined with commas and "..."
        /// is appended.
        /// </summary>
        private void handleOrphanStrippedSequences(HashSet<string> orphanStrippedSequences, Experiment e)
        {
            if (orphanStrippedSequences.Count > 0)
            {
                List<string> orphaned = orphanStrippedSequences.ToList();
                // The generator is seeded with the orphan count, so the shuffle depends on that
                // count and on the list's starting order.
                var rng = new Random(orphaned.Count());
                string message = string.Empty;
                if (orphanStrippedSequences.Count == 1)
                    message = " stripped sequence was not found in any of the selected FASTA file(s). No protein inference will be performed on these sequences.";
                else
                    message = " stripped sequences were not found in any of the selected FASTA file(s). No protein inference will be performed on these sequences.";
                MessageLoggerNS.MessageLogger.getInstance().logLine(orphanStrippedSequences.Count + message, ErrorLevel.ERROR, MessageType.CONSOLE, null, e.getMessageChannel());

                orphaned.Shuffle(rng);  //Randomize orphan list so we don't always give the user the same feedback if there are multiple orphans that need attention.
                string orphanDisplay = string.Empty;
                for (int i = 0; i < orphaned.Count && i < ORPHAN_DISPLAY_COUNT; ++i)
                {
                    string displayEntry = orphaned[i];
                    if (string.IsNullOrEmpty(orphanDisplay))
                        orphanDisplay = displayEntry;
                    else
                        orphanDisplay += ", " + displayEntry;
                }

                //Not all the display contents have been shown, so add a '...'
                if (orphaned.Count > ORPHAN_DISPLAY_COUNT)
                    orphanDisplay += "...";

                string peptideStr = string.Empty;
                if (orphaned.Count == 1)
                    peptideStr = "Peptide";
                else
                    peptideStr = "Selection of peptides";

                MessageLoggerNS.MessageLogger.getInstance().logLine(peptideStr + " that could not be found in the FASTA file(s): " + orphanDisplay, ErrorLevel.ERROR, MessageType.CONSOLE, null, e.getMessageChannel());
            }
        }

        /// <summary>
        /// This is a replacement of the old method for determining missed cleavages.  This method utilizes some of the new parsing systems.
        /// </summary>
        protected int determineMissedCleavages(Experiment exp, List<IEnzyme> enzymes, Dictionary<string, List<Precursor>> precursors)
        {
            int maxMissedCleavages = 0;
            try
            {
                // Aggregate throws on an empty enzyme list; the outer catch logs this and the
                // method returns 0.
                IEnzyme e = enzymes.Aggregate((a, b) => a.combine(b));
                foreach (KeyValuePair<string, List<Precursor>> baseSequenceToPepDic in precursors)
                {
                    try
                    {
                        int missedCleavages = Digestion.DigestTask.CountMissedCleavages(baseSequenceToPepDic.Key, e);
                        foreach (Precursor pep in baseSequenceToPepDic.Value)
                        {
                            pep.PrecursorMeta.MissedCleavages = (byte)missedCleavages;
                        }
                        
                        maxMissedCleavages = Math.Max(maxMissedCleavages, missedCleavages);
                    }
                    catch (Exception e2)
                    {
                        // A failure on one sequence is logged as a warning, and the remaining
                        // sequences are still processed.
                        MessageLogger.getInstance().logLine(e2.ToString(), ErrorLevel.WARNING, MessageType.CONSOLE, e2, exp.getMessageChannel());
                    }
                }
            }
            catch (Exception e1)
            {
                MessageLogger.getInstance().logLine(e1.ToString(), ErrorLevel.WARNING, MessageType.CONSOLE, e1, exp.getMessageChannel());
            }
            return maxMissedCleavages;
        }

        /// <summary>
        /// Joins the distinct inference ids in first-seen order, placing the protein separator only
        /// between entries: ids A, B, A give A, then the separator, then B.
        /// </summary>
        private string getAllProteinsString(List<IProtein> allProteins)
        {
            HashSet<string> tempTester = new HashSet<string>();
            string allProts = "";
            string separator = "";
            foreach (IProtein protein in allProteins)
            {
               if (!tempTester.Contains(protein.InferenceId))
                {
                    allProts = allProts + separator + protein.InferenceId;
                    separator = ParserUtil.PROTEIN_SEPARATOR.ToString();
                    tempTester.Add(protein.InferenceId);
                }
            }
            return allProts;
        }
    }
}
