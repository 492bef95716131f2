/*
 * Checks the modified peptide sequences of imported assay rows against the known modifications and
 * rewrites those rows in CMID form. getModificationMapping collects the labeled and unlabeled
 * sequences of the rows, parses them, and uses dialogs to let the user exclude sequences with
 * fatal parse errors and resolve synonyms that do not map unambiguously; it returns a
 * synonym-to-modification map. convertAllModificationsToCMID then uses such a map to write CMID
 * and modified-sequence columns into each row. Both row-based methods first run getAllMIDsAndPMIDs
 * and read sequences through the same fallback helpers, so each row's lookup key matches a
 * collected key. allowWeakDefinition decides how strictly unmapped modifications are treated.
 */
using FragLib;
using ProteomicsTools.Data.TransitionMeasurement;
using ProteomicsTools.Parser.CustomModificationParsing;
using ProteomicsTools.TransferObjects.SearchEngine.Modification;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ModificationDesigner
{
    public class CustomModificationImportChecker
    {
        /// <summary>
        /// The parent's form supplies the icon for both dialogs, so it must sit on a form before a
        /// dialog is shown.
        /// </summary>
        Control parent = null;
        /// <summary>
        /// Passed on as the parse-error dialog's AllowContinue and to the assignment form. When
        /// false, sequences with unmapped modifications are excluded and partly converted rows are
        /// dropped.
        /// </summary>
        bool allowWeakDefinition = true;
        public CustomModificationImportChecker(Control parent,
                                               bool allowWeakDefinition = true)
        {
            this.parent = parent;
            // Starts as OK and changes only when the assignment dialog is shown, so it keeps its
            // last value across calls that show no dialog.
            this.Result = DialogResult.OK;
            this.allowWeakDefinition = allowWeakDefinition;
        }
        /// <summary>
        /// result of the modification to checker.
        /// </summary>
        public DialogResult Result
        {
            get;
            set;
        }


        /// <summary>
        /// Rows that already carry a CMID get their missing PMID and modified-sequence columns
        /// filled from it, which mutates the caller's assays. Every row contributes the sequence
        /// that is later looked up for it.
        /// </summary>
        private void getAllMIDsAndPMIDs(List<Dictionary<EnumMTFKeys, string>> allAssays,
                                        out HashSet<string> mids,
                                        out HashSet<string> pmids)
        {
            mids = new HashSet<string>();
            pmids = new HashSet<string>();
            Dictionary<string, string> repository = new Dictionary<string, string>();
            string sequence;
            string genericMID;
            string genericMIDLight;
            foreach (Dictionary<EnumMTFKeys, string> r in allAssays)
            {
                sequence = null;
                // A row without a heavy CMID gives its sequence straight from the fallback chain.
                // Otherwise the missing PMID and unlabeled columns are first filled with the
                // generic form, so the chain, which reads PMIDHeavy first, returns that value
                // unless a PMID was already present.
                if (!r.ContainsKey(EnumMTFKeys.CMIDHeavy))
                {
                    if (tryGetAnyModifiedSequence(r, out sequence))
                    {
                        pmids.Add(sequence);
                    }
                }
                else
                {
                    genericMID = getGenericMid(r[EnumMTFKeys.CMIDHeavy], repository);
                    if (!r.ContainsKey(EnumMTFKeys.PMIDHeavy))
                    {
                        r[EnumMTFKeys.PMIDHeavy] = genericMID;
                    }
                    if (!r.ContainsKey(EnumMTFKeys.unlabeledModSeq))
                    {
                        r[EnumMTFKeys.unlabeledModSeq] = genericMID;
                    }
                    if (tryGetAnyModifiedSequence(r, out sequence))
                    {
                        pmids.Add(sequence);
                    }
                }
                // The light side mirrors the heavy side, using CMIDLight, PMIDLight, labeledModSeq
                // and the labeled fallback chain.
                if (!r.ContainsKey(EnumMTFKeys.CMIDLight))
                {
                    if (tryGetAnyLabeledSequence(r, out sequence))
                    {
                        mids.Add(sequence);
                    }
                }
                else
                {
                    genericMIDLight = getGenericMid(r[EnumMTFKeys.CMIDLight], repository);
                    if (!r.ContainsKey(EnumMTFKeys.PMIDLight))
                    {
                        r[EnumMTFKeys.PMIDLight] = genericMIDLight;
                    }
                    if (!r.ContainsKey(EnumMTFKeys.labeledModSeq))
                    {
                        r[EnumMTFKeys.labeledModSeq] = genericMIDLight;
                    }
                    if (tryGetAnyLabeledSequence(r, out sequence))
                    {
                        mids.Add(sequence);
                    }
                }
            }
        }

        /// <summary>
        /// Caches ToGenericMID per CMID text. The repository is created fresh for each pass over
        /// the rows, so within one pass each distinct CMID is converted once, with heavy and light
        /// columns sharing the cache.
        /// </summary>
        private string getGenericMid(string cmid, Dictionary<string, string> repository)
        {
            string pmid = null;
            if (!repository.TryGetValue(cmid, out pmid))
            {
                pmid = PeptideMasses.getInstance().ToGenericMID(cmid);
                repository[cmid] = pmid;
            }
            return pmid;
        }

        /// <summary>
        /// The mapping without dialogs, for the search: parses the sequences and maps each
        /// modification synonym in them to the first modification the ModificationManager knows
        /// under it. Sequences that do not parse and synonyms that name no modification are left
        /// out.
        /// </summary>
        public static void GetUniqueModificationDictionary(HashSet<string> modSequences,
                                                           out Dictionary<string, ModificationObject> synonymsToModificationMap)
        {
            synonymsToModificationMap = new Dictionary<string, ModificationObject>();
            List<ParsingError> parsingErrors = null;
            CustomModifiedSequenceParser modificationParser = new CustomModifiedSequenceParser();
            Dictionary<string, ParsingResult> parsingResults = modificationParser.ParseAll(modSequences);
            HashSet<string> uniqueMods = modificationParser.GetAllUniqueModificationIDs(parsingResults, ref parsingErrors);

            Dictionary<string, List<ModificationObject>> synonymsToModificationIds = new Dictionary<string, List<ModificationObject>>();
            ModificationManager.getInstance().unambiguouslyMapSynonyms(uniqueMods,
                                                                       ModificationManager.getInstance().getAllModifications(),
                                                                       ref synonymsToModificationIds);
            // The return value of unambiguouslyMapSynonyms is not checked here, so an ambiguous
            // synonym still gets its first candidate and a synonym with an empty candidate list is
            // skipped.
            foreach (var kvp in synonymsToModificationIds)
            {
                if (kvp.Value.Count > 0)
                {
                    synonymsToModificationMap[kvp.Key] = kvp.Value[0];
                }
            }
        }

        /// <summary>
        /// Returns false only when the parse-error dialog is cancelled. If the assignment dialog is
        /// cancelled, it still returns true with an empty map, and callers see the cancel only
        /// through Result.
        /// </summary>
        public bool getModificationMapping(HashSet<string> modSequences,
                                           out Dictionary<string, ModificationObject> synonymsToModificationMap,
                                           out HashSet<string> sequencesToExclude)
        {
            synonymsToModificationMap = new Dictionary<string, ModificationObject>();
            sequencesToExclude = new HashSet<string>();
            //parse all sequences and check whether there are errors...
            //mark parse-errors to be excluded by the user. 
            List<ParsingError> parsingErrors = null;
            CustomModifiedSequenceParser modificationParser = new CustomModifiedSequenceParser();
            DialogResult stateOfPreparations = DialogResult.OK;


            Dictionary<string, ParsingResult> parsingResults = modificationParser.ParseAll(modSequences);

            HashSet<string> uniqueMods = modificationParser.GetAllUniqueModificationIDs(parsingResults, ref parsingErrors);

            // Non-fatal errors never open the dialog. With fatal errors, the user picks sequences
            // to exclude, and can continue only if weak definitions are allowed.
            if (parsingErrors.Where(x => x.isFatal).Count() > 0)
            {
                ParsingErrorDialog peDialog = new ParsingErrorDialog(parsingErrors);
                peDialog.AllowContinue = allowWeakDefinition;
                peDialog.Icon = parent.FindForm().Icon;
                peDialog.TotalNrOfSequencesParsed = modSequences.Count();
                stateOfPreparations = peDialog.ShowDialog();
                // Replaces the empty set created above. Later exclusions are unioned into this
                // set.
                sequencesToExclude = peDialog.SequencesToExclude; // set which sequences have been chosen to be excluded..
                peDialog.Dispose();
            }


            // On cancel, the map is still empty, but sequencesToExclude keeps the dialog's choice.
            if (stateOfPreparations == DialogResult.Cancel)
            {
                //discard all changes, don't do anything...
                return false;
            }
            bool allModificationAlreadyAssigned = false;
            // No modification IDs found means nothing to map, so the call returns true with an
            // empty map.
            if (uniqueMods.Count > 0)
            {
                Dictionary<string, List<ModificationObject>> synonymsToModificationIds = new Dictionary<string, List<ModificationObject>>();
                ModificationObject[] allModifications = ModificationManager.getInstance().getAllModifications();

                // A false result means at least one synonym had no single match, and the user must
                // assign the modifications by hand.
                if (!ModificationManager.getInstance().unambiguouslyMapSynonyms(uniqueMods,
                                                                           allModifications,
                                                                           ref synonymsToModificationIds))
                {
                    AssignModificationsForm modAssignmentForm = new AssignModificationsForm(synonymsToModificationIds,
                                                                                                          allModifications,
                                                                                                          parent.FindForm().Icon,
                                                                                                          allowWeakDefinition);
                    Result = modAssignmentForm.ShowDialog();
                    if (Result == DialogResult.OK)
                    {

                        allModificationAlreadyAssigned = modAssignmentForm.getAssignedModifications(ref synonymsToModificationMap);
                        // A false result means some synonyms stayed unassigned. Sequences using
                        // them are added to the exclusions, which happens only when weak
                        // definitions are not allowed.
                        if (!allModificationAlreadyAssigned)
                        {
                            sequencesToExclude.UnionWith(excludeUndefined(parsingResults, synonymsToModificationMap));
                        }
                    }
                    modAssignmentForm.Dispose();
                }
                else
                {
                    // Every synonym mapped unambiguously here, so its first candidate is taken.
                    foreach (var kvp in synonymsToModificationIds)
                    {
                        synonymsToModificationMap[kvp.Key] = kvp.Value[0];
                    }
                }
            }

            return true;

        }

        /// <summary>
        /// Works on the rows through getAllMIDsAndPMIDs, which fills missing PMID and
        /// modified-sequence columns in the caller's rows before any dialog is shown.
        /// </summary>
        public bool getModificationMapping(List<Dictionary<EnumMTFKeys, string>> allAssays,
                                           out Dictionary<string, ModificationObject> synonymsToModificationMap,
                                           out HashSet<string> sequencesToExclude)
        {
            HashSet<string> modSeqUnlabeled_modSeqLabeled_cmid_vs_cmid = new HashSet<string>();
            //hashsets are fast and optimized for membership-queries
            HashSet<string> mids;
            HashSet<string> pmids;
            //fill repository with all generic mids...
            getAllMIDsAndPMIDs(allAssays, out mids, out pmids);

            // Labeled and unlabeled sequences go into one set, so a sequence used on both sides is
            // parsed and mapped once.
            modSeqUnlabeled_modSeqLabeled_cmid_vs_cmid.UnionWith(mids);
            modSeqUnlabeled_modSeqLabeled_cmid_vs_cmid.UnionWith(pmids);


            return getModificationMapping(modSeqUnlabeled_modSeqLabeled_cmid_vs_cmid,
                                          out synonymsToModificationMap,
                                          out sequencesToExclude);
        }



        /// <summary>
        /// Returns the first usable value in this order: PMIDHeavy, unlabeledModSeq, PMIDLight,
        /// originalsequence, targetsequence, sequence. For example, a row whose PMIDHeavy is empty
        /// but whose unlabeledModSeq is set returns the unlabeledModSeq value.
        /// </summary>
        private bool tryGetAnyModifiedSequence(Dictionary<EnumMTFKeys, string> row,
                                               out string modifiedSequence)
        {
            string ms = null;
            modifiedSequence = null;
            if (tryGetEntry(row, EnumMTFKeys.PMIDHeavy, out ms))
            {
                modifiedSequence = ms;
            }
            else if (tryGetEntry(row, EnumMTFKeys.unlabeledModSeq, out ms))
            {
                modifiedSequence = ms;
            }
            else if (tryGetEntry(row, EnumMTFKeys.PMIDLight, out ms))
            {
                modifiedSequence = ms;
            }
            else if (tryGetEntry(row, EnumMTFKeys.originalsequence, out ms))
            {
                modifiedSequence = ms;
            }
            else if (tryGetEntry(row, EnumMTFKeys.targetsequence, out ms))
            {
                modifiedSequence = ms;
            }
            else if (tryGetEntry(row, EnumMTFKeys.sequence, out ms))
            {
                modifiedSequence = ms;
            }
            return modifiedSequence != null;

        }
        /// <summary>
        /// Same idea as the unlabeled chain, but labeled columns come first: PMIDLight,
        /// labeledModSeq, then PMIDHeavy, unlabeledModSeq and the plain sequence columns.
        /// </summary>
        private bool tryGetAnyLabeledSequence(Dictionary<EnumMTFKeys, string> row,
                                                     out string modifiedSequence)
        {
            string ms = null;
            modifiedSequence = null;
            if (tryGetEntry(row, EnumMTFKeys.PMIDLight, out ms))
            {
                modifiedSequence = ms;
            }
            else if (tryGetEntry(row, EnumMTFKeys.labeledModSeq, out ms))
            {
                modifiedSequence = ms;
            }
            else if (tryGetEntry(row, EnumMTFKeys.PMIDHeavy, out ms))
            {
                modifiedSequence = ms;
            }
            else if (tryGetEntry(row, EnumMTFKeys.unlabeledModSeq, out ms))
            {
                modifiedSequence = ms;
            }
            else if (tryGetEntry(row, EnumMTFKeys.originalsequence, out ms))
            {
                modifiedSequence = ms;
            }
            else if (tryGetEntry(row, EnumMTFKeys.targetsequence, out ms))
            {
                modifiedSequence = ms;
            }
            else if (tryGetEntry(row, EnumMTFKeys.sequence, out ms))
            {
                modifiedSequence = ms;
            }
            return modifiedSequence != null;

        }
        /// <summary>
        /// An entry counts only if the key exists, its value is non-empty, and
        /// EnvironmentVariables.Util.IsNotDefinedString returns false for it. Otherwise the out
        /// value is null.
        /// </summary>
        private bool tryGetEntry(Dictionary<EnumMTFKeys, string> row,
                                 EnumMTFKeys key,
                                 out string entry)
        {
            string val = null;
            entry = null;
            if (row.TryGetValue(key, out val) && !string.IsNullOrEmpty(val) &&
                !EnvironmentVariables.Util.IsNotDefinedString(val))
            {
                entry = val;
            }
            return entry != null;
        }


        #region exclusion criteria

        /// <summary>
        /// excludes those sequences that contain modifications
        /// without a mapping, unless weak definitions are allowed.
        /// </summary>
        /// <param name="parsingResults"></param>
        /// <param name="mappedModifications"></param>
        /// <returns></returns>
        private HashSet<string> excludeUndefined(Dictionary<string, ParsingResult> parsingResults,
                                                 Dictionary<string, ModificationObject> mappedModifications)
        {
            HashSet<string> sequencesToExclude = new HashSet<string>();
            if (!allowWeakDefinition)
            {
                bool addElementToExclude;
                foreach (var kvp in parsingResults)
                {
                    addElementToExclude = true;
                    foreach (var mod in kvp.Value.Modifications)
                    {
                        // The flag starts true and is ANDed with each modification's presence in
                        // the map. A sequence with two modifications, only one of them mapped,
                        // ends false and is excluded. A sequence with no modifications stays true
                        // and is kept.
                        addElementToExclude = addElementToExclude && mappedModifications.ContainsKey(mod.ModificationKey);
                    }
                    if (!addElementToExclude)
                    {
                        sequencesToExclude.Add(kvp.Key);
                    }
                }
            }
            return sequencesToExclude;
        }
        #endregion

        /// <summary>
        /// Mutates each row in place and returns the kept rows themselves. Rows with no usable
        /// sequence are left out, and so are rows missing either CMID unless weak definitions are
        /// allowed.
        /// </summary>
        public List<Dictionary<EnumMTFKeys, string>> convertAllModificationsToCMID(Dictionary<string, ModificationObject> userModifications,
                                                                                   List<Dictionary<EnumMTFKeys, string>> allAssays)
        {
            HashSet<string> mids;
            HashSet<string> pmids;
            // Runs again so each row's columns are filled the same way as during mapping, which
            // lets the per-row lookups below find their keys in these sets.
            getAllMIDsAndPMIDs(allAssays, out mids, out pmids);
            //template: cmid,  [mappedSequence:cmids] 
            CMIDBuilder cmidReconstructor = new CMIDBuilder(userModifications, CMIDBuilder.ConvertionFormat.Default, false);

            // Default-format CMIDs for unlabeled and labeled sequences. These become the CMID
            // column values.
            var mpmids = cmidReconstructor.ConvertToCMID(pmids);
            var mmids = cmidReconstructor.ConvertToCMID(mids);

            // The same sequences in short format. These become the modified-sequence column
            // values.
            cmidReconstructor.Format = CMIDBuilder.ConvertionFormat.Short;
            var mpmidsshort = cmidReconstructor.ConvertToCMID(pmids);
            var mmidsshort = cmidReconstructor.ConvertToCMID(mids);
            List<Dictionary<EnumMTFKeys, string>> convertedAssays = new List<Dictionary<EnumMTFKeys, string>>();
            string targetSeq;
            string originalSeq;
            string sharedSeq;

            string cmidL, pmidLight, pmidHeavy;
            bool hasAllAssayInformation;
            foreach (Dictionary<EnumMTFKeys, string> r in allAssays)
            {
                targetSeq = null;
                originalSeq = null;
                tryGetAnyLabeledSequence(r, out targetSeq);
                tryGetAnyModifiedSequence(r, out originalSeq);
                // A row with only one side reuses that sequence for the other side, so a row with
                // one plain sequence is treated as both labeled and unlabeled.
                if (targetSeq == null && originalSeq != null)
                {
                    targetSeq = originalSeq;
                }
                else if (originalSeq == null && targetSeq != null)
                {
                    originalSeq = targetSeq;
                }
                if (targetSeq != null && originalSeq != null)
                {
                    // Both PMID columns are overwritten with the resolved sequences, even when
                    // they already held values.
                    r[EnumMTFKeys.PMIDLight] = targetSeq;
                    r[EnumMTFKeys.PMIDHeavy] = originalSeq;
                    sharedSeq = null;
                    cmidL = null;
                    pmidLight = null;
                    pmidHeavy = null;
                    // A labeled hit sets the light CMID, and its short form is used for both
                    // modified-sequence slots.
                    if (targetSeq != null && mmids.TryGetValue(targetSeq, out sharedSeq))
                    {
                        cmidL = sharedSeq;
                        pmidHeavy = mmidsshort[targetSeq];
                        pmidLight = pmidHeavy;
                    }
                    // The unlabeled lookup sets cmidL and replaces pmidLight with its own short
                    // form. When there was no labeled hit, the unlabeled result fills the light
                    // side too.
                    if (originalSeq != null && mpmids.TryGetValue(originalSeq, out cmidL))
                    {
                        pmidLight = mpmidsshort[originalSeq];
                        if (sharedSeq == null)
                        {
                            pmidHeavy = pmidLight;
                            sharedSeq = cmidL;
                        }
                    }
                    hasAllAssayInformation = true;
                    // The light side of the row (CMIDLight and labeledModSeq) is written from
                    // sharedSeq and pmidHeavy. The heavy side is written below from cmidL and
                    // pmidLight.
                    if (sharedSeq != null)
                    {
                        r[EnumMTFKeys.CMIDLight] = sharedSeq;
                        r[EnumMTFKeys.labeledModSeq] = pmidHeavy;
                    }
                    else
                    {
                        hasAllAssayInformation = false;
                    }
                    if (cmidL != null)
                    {
                        r[EnumMTFKeys.CMIDHeavy] = cmidL;
                        r[EnumMTFKeys.unlabeledModSeq] = pmidLight;
                    }
                    else
                    {
                        hasAllAssayInformation = false;
                    }
                    // A row missing either CMID is still returned, partly converted, when weak
                    // definitions are allowed.
                    if (hasAllAssayInformation || allowWeakDefinition)
                    {
                        convertedAssays.Add(r);
                    }
                }
            }
            return convertedAssays;
        }
    }
}
