/*
 * Turns digested peptides into modified peptides, one batch at a time. processNextN asks the
 * DigestManager for the next n digest peptides. Modify then clears the strategy's result list,
 * runs the ModStratStarsBars strategy on every peptide in parallel and returns that strategy's
 * list. The constructor first settles the modification settings, then creates the strategy with a
 * reference to this factory, and only after that builds the lookup table. That table maps a
 * residue letter, a position type and a modification kind to indices into the settings' arrays.
 * Two stopwatches keep digestion time and modification time apart.
 */
using ProteomicsTools.TransferObjects.SearchEngine.Modification;
using SearchEngine_TransferObjects;
using System;
using System.Collections.Generic;
using Digestion;
using ProteomicsTools.TransferObjects.Digest;
using System.Threading.Tasks;
using System.Diagnostics;

namespace SearchEngineProcessLayer {
    public class ModifiedSearchSpaceFactory : ISearchSpaceFactory {
        public SearchEngineModificationSettings modificationSettings { get; set; }
        public List<byte>[][][] lookUpTable { get; set; }
        public ModStratStarsBars modificationStrategy;
        public DigestManager digestManager { get; set; }
        public Stopwatch digestionWatch { get; set; }
        public Stopwatch modifyWatch { get; set; }

        public ModifiedSearchSpaceFactory(ModificationObject[] fixedModifications, ModificationObject[][] labels, ModificationObject[] variableModifications, byte maximumVariableModifications, DigestManager digestManager) {
            digestionWatch = new Stopwatch();
            modifyWatch = new Stopwatch();
            // No variable modifications and a maximum of zero both end with a maximum of zero. For
            // example, two variable modifications with a maximum of 0 are replaced by an empty
            // array, so no variable entries reach the lookup table.
            if (variableModifications.Length == 0) {
                modificationSettings = new SearchEngineModificationSettings(fixedModifications, labels, variableModifications, 0);
            } else if (maximumVariableModifications == 0) {
                modificationSettings = new SearchEngineModificationSettings(fixedModifications, labels, new ModificationObject[0], 0);
            } else {
                modificationSettings = new SearchEngineModificationSettings(fixedModifications, labels, variableModifications, maximumVariableModifications);
            }
            this.digestManager = digestManager;
            modificationStrategy = new ModStratStarsBars(this);
            CreateModificationLookUpTable();
        }

        public void AddModificationsToPeptide(DigestPeptide digestPeptide) {
            // The peptide's residue string is looked up through the digest manager's FASTA before
            // the strategy is given both the peptide and its sequence.
            PeptideStringSequence peptideStringSeq = digestManager.getFasta().getPeptideSequence(digestPeptide);
            modificationStrategy.Modify(digestPeptide, peptideStringSeq);
        }

        public List<ModifiedPeptide> Modify(List<DigestPeptide> digestPeptideList) {
            ClearModifiedPeptideList();
            // The strategy's Modify runs concurrently on one shared instance, and ForEach returns
            // only after every peptide is done, so the list is read only once all calls have
            // finished.
            Parallel.ForEach(digestPeptideList, AddModificationsToPeptide);
            return modificationStrategy.modifiedPeptideList;
        }

        public void ClearModifiedPeptideList() {
            modificationStrategy.ClearModifiedPeptideList();
        }


        /// <summary>
        /// The table is laid out as [letter 0..25, A..Z][one slot per ModificationPositionType
        /// value][kind]. The innermost lists stay null until a modification is added, so a reader
        /// must handle null.
        /// </summary>
        public void CreateModificationLookUpTable() {
            lookUpTable = new List<byte>[26][][];
            int nrOfMassShifters = Enum.GetValues(typeof(ModificationPositionType)).Length;
            for (int i = 0; i < 26; i++) {
                lookUpTable[i] = new List<byte>[nrOfMassShifters][];
                for (int j = 0; j < nrOfMassShifters; j++) {
                    lookUpTable[i][j] = new List<byte>[3];// index 0 = fixed, index 1 = labels,  index 2 = variable
                }
            }
            // Each call fills the table in place and returns the same instance, so these
            // assignments keep it. Kinds are filled in the order fixed, labels, variable.
            lookUpTable = CreateModificationLookUpTableFor1Type(modificationSettings.FixedModifications, 0);
            lookUpTable = CreateModificationLookUpTableFor1Type(modificationSettings.Labels);
            lookUpTable = CreateModificationLookUpTableFor1Type(modificationSettings.VariableModifications, 2);
        }

        /// <summary>
        /// For each modification, with i its index in typeModifications, every site key picks a
        /// letter slot and the position type picks the middle slot. For example, a modification at
        /// index 2 with site "M" appends 2 to lookUpTable[12][positionType][typeNr], since 'M' is
        /// 77 and 77 - 65 = 12.
        /// </summary>
        public List<byte>[][][] CreateModificationLookUpTableFor1Type(ModificationObject[] typeModifications, int typeNr) {
            for (byte i = 0; i < typeModifications.Length; i++) {
                ModificationObject mod = typeModifications[i];
                int positionType = (int)mod.PositionType;
                List<string> siteStringList = new List<string>(mod.getSites().Keys);
                for (int j = 0; j < siteStringList.Count; j++) {
                    // Only the first character of a site key is used, and it must be an upper-case
                    // letter or the terminus "_"; anything else gives an index out of range.
                    int aaNatureOfLetter = (int)siteStringList[j][0] - 65;
                    // Site "X" means any residue, and so does the terminus site "_" of a terminal
                    // modification, so the index is added to all 26 letter slots.
                    if (aaNatureOfLetter == 'X' - 65 || siteStringList[j] == "_") // als siteStringList[j] == "X"
                    {
                        for (int k = 0; k < 26; k++) {
                            if (lookUpTable[k][positionType][typeNr] == null) {
                                lookUpTable[k][positionType][typeNr] = new List<byte>();
                            }
                            // There is no duplicate check: a modification with both "X" and a
                            // specific site appends its index twice to that letter's list.
                            lookUpTable[k][positionType][typeNr].Add(i);
                        }
                    }
                    else {
                        if (lookUpTable[aaNatureOfLetter][positionType][typeNr] == null) {
                            lookUpTable[aaNatureOfLetter][positionType][typeNr] = new List<byte>();
                        }
                        lookUpTable[aaNatureOfLetter][positionType][typeNr].Add(i);
                    }
                }
            }
            return lookUpTable;
        }

        /// <summary>
        /// Labels are groups of modifications, and each match appends two bytes, the group index
        /// then the index within the group, always into kind 1. A slot list therefore holds pairs
        /// and must be read two at a time. For example, group 1 entry 0 on site "K" appends 1, 0 to
        /// letter 10.
        /// </summary>
        public List<byte>[][][] CreateModificationLookUpTableFor1Type(ModificationObject[][] typeModifications) { // is voor de labels
            for (byte i = 0; i < typeModifications.Length; i++) {
                for (byte k = 0; k < typeModifications[i].Length; k++) {
                    ModificationObject mod = typeModifications[i][k];
                    int positionType = (int)mod.PositionType;
                    List<string> siteStringList = new List<string>(mod.getSites().Keys);
                    for (int j = 0; j < siteStringList.Count; j++) {
                        int aaNatureOfLetter = (int)siteStringList[j][0] - 65;
                        if (aaNatureOfLetter == 'X' - 65 || siteStringList[j] == "_") {
                            for (int m = 0; m < 26; m++) {
                                if (lookUpTable[m][positionType][1] == null) {
                                    lookUpTable[m][positionType][1] = new List<byte>();
                                }
                                lookUpTable[m][positionType][1].Add(i);
                                lookUpTable[m][positionType][1].Add(k);
                            }
                        }
                        else {
                            if (lookUpTable[aaNatureOfLetter][positionType][1] == null) {
                                lookUpTable[aaNatureOfLetter][positionType][1] = new List<byte>();
                            }
                            lookUpTable[aaNatureOfLetter][positionType][1].Add(i);
                            lookUpTable[aaNatureOfLetter][positionType][1].Add(k);
                        }
                    }
                }
            }
            return lookUpTable;
        }

        public List<ModifiedPeptide> processNextN(int n) {
            digestionWatch.Start();
            // The stopwatches are started and stopped but never reset here, so they add up time
            // over every batch.
            List<DigestPeptide> digestPeptideList = digestManager.processNextN(n); // list aanmaken met de volgende digestpeptides
            digestionWatch.Stop();
            modifyWatch.Start();
            List<ModifiedPeptide> modifiedPeptideList = Modify(digestPeptideList);
            modifyWatch.Stop();
            return modifiedPeptideList;
        }

        public int getMaxtotalCount() {
            // Passes the strategy's maxModCount through unchanged.
            return modificationStrategy.maxModCount;
        }
    }
}
