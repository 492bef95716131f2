/*
 * Expands a modified peptide group, which holds counts per variable modification, into every
 * concrete peptide with each modification pinned to a position, and reports neutral-loss types per
 * position of such a peptide. CalculateModificationPerPosition walks the residues through the
 * search space lookup table to list candidate fixed, label and variable modifications per position
 * and to count the sites each variable modification may take. GetCombinations then supplies
 * placement patterns for each variable modification, either from the table a subclass fills in
 * initCombinations or from GetOnTheFlyCombinations. AllCombos takes the cartesian product of those
 * patterns and CreateSingleModifiedPeptide turns each into a peptide, dropping clashes. Positions
 * run from 0 for the N-terminus to length + 1 for the C-terminus, and 255 marks an empty
 * modification slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProteomicsTools.Molecule;
using ProteomicsTools.TransferObjects.Digest;
using SearchEngine_TransferObjects;
using ProteomicsTools.TransferObjects.SearchEngine;
using SearchEngineProcessLayer.SearchSpaceSpanning;
using ProteomicsTools.TransferObjects.SearchEngine.Modification;

namespace SearchEngineProcessLayer.Searching.IMPG_Enumeration
{
    public abstract class AIMPGEnumerator : IPeptideEnumerator
    {
        /// <summary>
        /// Indexed [number of modifications to place][number of sites]; each list holds placement
        /// patterns, and CreateSingleModifiedPeptide places a modification where its pattern entry
        /// is 1. Only the outer array is allocated here; the subclass fills the rows in
        /// initCombinations.
        /// </summary>
        protected List<byte[]>[][] combinations;
        protected SearchSpaceManager ssm;
        /// <summary>
        /// Set once by setNeutralLossBools so getModSpecificDictionary can skip whole categories;
        /// anyLosses is true when any flag is set, and all stay false under the second constructor.
        /// </summary>
        private bool fixedModHaveNeutralLoss;
        private bool[] labelsHaveNeutralLoss;
        private bool varModHaveNeutralLoss;
        private bool anyLosses;
        /// <summary>
        /// Cap on sites, applied only by the second constructor.
        /// </summary>
        private static int maxNrOfModifiablePositions = 32;

        public AIMPGEnumerator(SearchSpaceManager ssm)
        {
            this.ssm = ssm;
            // The site bound is the smaller of the digest's maximum peptide length and
            // getMaxtotalCount, and the variable-modification limit is capped by it. Example:
            // maxLength 25, total count 40, MaximumVariableModifications 3 gives 25 sites and 4
            // rows.
            int maxModifiablePos = Math.Min(ssm.currentSearchSpaceFactory.digestManager.DigestOptions.maxLength, ssm.currentSearchSpaceFactory.getMaxtotalCount());
            int maxVarMod = ssm.currentSearchSpaceFactory.modificationSettings.MaximumVariableModifications > maxModifiablePos? maxModifiablePos : (int)ssm.currentSearchSpaceFactory.modificationSettings.MaximumVariableModifications;
            combinations = new List<byte[]>[maxVarMod + 1][];
            initCombinations(maxVarMod, maxModifiablePos);
            // Needs ssm assigned above, as it reads the modification settings.
            setNeutralLossBools();
        }

        public AIMPGEnumerator(int maxModifiablePos, int maxVarMod)
        {
            // Limits come from the caller, with sites capped at 32 first. Example: (40, 5) becomes
            // 32 sites and 6 rows; (10, 12) becomes 10 sites and 11 rows.
            maxModifiablePos = maxModifiablePos > maxNrOfModifiablePositions ? maxNrOfModifiablePositions : maxModifiablePos;
            int maxVarModLocal = maxVarMod> maxModifiablePos? maxModifiablePos : maxVarMod;
            combinations = new List<byte[]>[maxVarModLocal + 1][];
            initCombinations(maxVarModLocal, maxModifiablePos);
            // Without a search space there are no modifications, so no neutral losses are set.
        }

        /// <summary>
        /// Checks if any mod in search has a loss type, sets bool array
        /// </summary>
        private void setNeutralLossBools()
        {
            foreach (ModificationObject fixMod in ssm.currentSearchSpaceFactory.modificationSettings.FixedModifications)
            {
                // Stops at the first fixed modification with any loss type, since one is enough to
                // turn on the fixed-modification lookups.
                if (fixMod.getAllNeutralLossTypes().Count > 0)
                {
                    fixedModHaveNeutralLoss = true;
                    anyLosses = true;
                    break;
                }
            }

            // One flag per label channel, indexed later by the peptide's channel, so each peptide
            // channel must be a valid index into Labels.
            this.labelsHaveNeutralLoss = new bool[ssm.currentSearchSpaceFactory.modificationSettings.Labels.Length];
            for (int i = 0; i < labelsHaveNeutralLoss.Length; i++)
            {
                labelsHaveNeutralLoss[i] = false;
                foreach (ModificationObject label in ssm.currentSearchSpaceFactory.modificationSettings.Labels[i])
                {
                    if (label.getAllNeutralLossTypes().Count > 0)
                    {
                        labelsHaveNeutralLoss[i] = true;
                        anyLosses = true;
                        break;
                    }
                }
            }

            foreach (ModificationObject varMod in ssm.currentSearchSpaceFactory.modificationSettings.VariableModifications)
            {
                if (varMod.getAllNeutralLossTypes().Count > 0)
                {
                    varModHaveNeutralLoss = true;
                    anyLosses = true;
                    break;
                }
            }
        }

        /// <summary>
        /// If mod series was not pre-initialized: calls GetOnTheFlyCombinations in child class (not generic)
        /// </summary>
        /// <param name="modToPlace"></param>
        /// <param name="modifiablePositions"></param>
        /// <returns></returns>
        public List<byte[]> GetCombinations(int modToPlace, int modifiablePositions)
        {
            // The bound check reads combinations[0].Length, so it relies on initCombinations
            // having allocated the rows. Example: with 4 rows of 33 columns, (2, 10) comes from
            // the table while (5, 10) or (2, 40) go to GetOnTheFlyCombinations.
            if (modToPlace < combinations.Length && modifiablePositions < combinations[0].Length)
                return combinations[modToPlace][modifiablePositions];
            else
            {
                return GetOnTheFlyCombinations(modToPlace, modifiablePositions);
            }
        }

        /// <summary>
        /// Collects the neutral loss types per position (0 = N-terminus, length + 1 = C-terminus)
        /// </summary>
        /// <param name="peptide"></param>
        /// <returns></returns>
        public Dictionary<int, List<LossType>> getModSpecificDictionary(IPeptide peptide)
        {
            Dictionary<int, List<LossType>> lossDict = new Dictionary<int, List<LossType>>();
            // With no loss types anywhere the dictionary comes back empty and the peptide is never
            // cast.
            if (anyLosses)
            {
                SingleModifiedPeptide pept = (SingleModifiedPeptide)peptide;
                addNeutralLossFromTerminal(pept, true, ref lossDict);
                string strippedSequence = pept.StrippedSequence;
                // Residue i goes to key i + 1, leaving key 0 and key length + 1 to the termini
                // handled before and after the loop.
                for (int i = 0; i < strippedSequence.Length; i++)
                {
                    string aa = strippedSequence[i].ToString();
                    if (fixedModHaveNeutralLoss)
                        addNeutralLossFromFixed(pept, i + 1, aa, ref lossDict);
                    if (labelsHaveNeutralLoss[pept.channel])
                        addNeutralLossFromLabel(pept, i + 1, aa, ref lossDict);
                    if (varModHaveNeutralLoss)
                        addNeutralLossFromVariable(pept, i + 1, aa, ref lossDict);
                }
                addNeutralLossFromTerminal(pept, false, ref lossDict);
            }
            return lossDict;
        }

        private void addNeutralLossFromTerminal(SingleModifiedPeptide pept, bool start, ref Dictionary<int, List<LossType>> lossDict)
        {
            // Termini pass "_" to getSiteSpecificLossType in place of a residue letter.
            int position = start ? 0 : pept.StrippedSequence.Length + 1;
            if (fixedModHaveNeutralLoss)
                addNeutralLossFromFixed(pept, position, "_", ref lossDict);
            if (labelsHaveNeutralLoss[pept.channel])
                addNeutralLossFromLabel(pept, position, "_", ref lossDict);
            if (varModHaveNeutralLoss)
                addNeutralLossFromVariable(pept, position, "_", ref lossDict);
        }

        private void addNeutralLossFromFixed(SingleModifiedPeptide pept, int i, string aa, ref Dictionary<int, List<LossType>> lossDict)
        {
            // Row 0 of AllModifications holds fixed modifications, row 1 labels and row 2 variable
            // ones, one column per position. A position gets a key as soon as it carries a
            // modification, even one with no loss for this site, so a key may map to an empty
            // list.
            byte modIndex = pept.AllModifications()[0, i];
            if (modIndex != 255)
            {
                if (!lossDict.ContainsKey(i))
                    lossDict.Add(i, new List<LossType>());
                foreach (ModificationNeutralLossType lossType in ssm.currentSearchSpaceFactory.modificationSettings.FixedModifications[modIndex].getSiteSpecificLossType(aa))
                {
                    lossDict[i].Add(CommonFragmentLossTypesFactory.getInstance().getNewLossType(lossType));
                }
            }
        }

        private void addNeutralLossFromLabel(SingleModifiedPeptide pept, int i, string aa, ref Dictionary<int, List<LossType>> lossDict)
        {
            byte modIndex = pept.AllModifications()[1, i];
            if (modIndex != 255)
            {
                if (!lossDict.ContainsKey(i))
                    lossDict.Add(i, new List<LossType>());
                // Labels are stored per channel, so the index from row 1 is looked up within the
                // peptide's own channel.
                foreach (ModificationNeutralLossType lossType in ssm.currentSearchSpaceFactory.modificationSettings.Labels[pept.channel][modIndex].getSiteSpecificLossType(aa))
                {
                    lossDict[i].Add(CommonFragmentLossTypesFactory.getInstance().getNewLossType(lossType));
                }
            }
        }

        private void addNeutralLossFromVariable(SingleModifiedPeptide pept, int i, string aa, ref Dictionary<int, List<LossType>> lossDict)
        {
            byte modIndex = pept.AllModifications()[2, i];
            if (modIndex != 255)
            {
                if (!lossDict.ContainsKey(i))
                    lossDict.Add(i, new List<LossType>());
                foreach (ModificationNeutralLossType lossType in ssm.currentSearchSpaceFactory.modificationSettings.VariableModifications[modIndex].getSiteSpecificLossType(aa))
                {
                    lossDict[i].Add(CommonFragmentLossTypesFactory.getInstance().getNewLossType(lossType));
                }
            }
        }

        protected abstract void initCombinations(int maxMod, int maxPossiblePositions);
        protected abstract List<byte[]> GetOnTheFlyCombinations(int modToPlace, int modifiablePositions);

        // ****************************************** create all peptides from IMPG ****************
        public List<IPeptide> CreateAllSingleModifiedPeptides(IIMPG modPept)
        {
            // The concrete ModifiedPeptide supplies the count of each variable modification to
            // place.
            ModifiedPeptide modPeptide = (ModifiedPeptide)modPept;

            List<SingleModifiedPeptide> final_pepts = new List<SingleModifiedPeptide>();
            byte[] maxCount;
            // maxCount[i] becomes the number of candidate sites for variable modification i over
            // the whole peptide, the same candidates CreateSingleModifiedPeptide steps through.
            List<byte>[,] modificationPerPosition = CalculateModificationPerPosition(modPeptide, out maxCount);

            List<int> varModWhereCountNotZero = new List<int>();
            List<List<byte[]>> posCombPerPos = new List<List<byte[]>>();
            // Keeps only variable modifications the group uses; entry k of posCombPerPos and of
            // varModWhereCountNotZero belong to the same modification. Example: counts {0, 2, 1}
            // with sites {3, 4, 1} request GetCombinations(2, 4) and GetCombinations(1, 1).
            for (int i = 0; i < ssm.currentSearchSpaceFactory.modificationSettings.VariableModifications.Length; i++)
            {
                if (modPeptide.nrOfVariableModifications[i] > 0)
                {
                    varModWhereCountNotZero.Add(i);
                    posCombPerPos.Add(new List<byte[]>());
                    posCombPerPos[posCombPerPos.Count - 1] = GetCombinations(modPeptide.nrOfVariableModifications[i], maxCount[i]);
                }
            }
            // With no variable modification to place there is exactly one peptide, carrying only
            // fixed modifications and labels.
            if (varModWhereCountNotZero.Count == 0)
            {
                final_pepts.Add(CreateUnmodifiedSingleModifiedPeptide(modPeptide, modificationPerPosition));
            }
            else
            {
                // current holds one chosen pattern per used modification and is overwritten as the
                // recursion moves on.
                byte[][] current = new byte[posCombPerPos.Count][];
                AllCombos(posCombPerPos, 0, current,
                    modPeptide, modificationPerPosition, varModWhereCountNotZero, final_pepts);
            }
            // The list is empty when every combination clashed in CreateSingleModifiedPeptide.
            return final_pepts.Cast<IPeptide>().ToList();
        }

        private void AllCombos(List<List<byte[]>> posCombPerPos, int level, byte[][] current,
            ModifiedPeptide modifiedPeptide, List<byte>[,] modificationPerPosition,
            List<int> varModWhereCountNotZero, List<SingleModifiedPeptide> singlemodPeptList)
        {
            // Once every used modification has a pattern the combination becomes a peptide;
            // otherwise each pattern of this level is tried in turn. Example: two patterns for one
            // modification and three for another give 6 candidates, and those returning null are
            // dropped.
            if (level == posCombPerPos.Count)
            {
                SingleModifiedPeptide sp = CreateSingleModifiedPeptide
                    (modifiedPeptide, modificationPerPosition, varModWhereCountNotZero, current);
                if (sp != null)
                {
                    singlemodPeptList.Add(sp);
                }
            }
            else
                foreach (byte[] c in posCombPerPos[level])
                {
                    // The same current array serves every branch, which works because
                    // CreateSingleModifiedPeptide only reads it.
                    current[level] = c;
                    AllCombos(posCombPerPos, level + 1, current,
                        modifiedPeptide, modificationPerPosition, varModWhereCountNotZero, singlemodPeptList);
                }
        }

        private SingleModifiedPeptide CreateUnmodifiedSingleModifiedPeptide(ModifiedPeptide modifiedPeptide, List<byte>[,] modificationPerPosition)
        {
            // Three rows (fixed, label, variable) over all positions including both termini; the
            // variable row is all 255 since nothing is placed.
            byte[,] modifications = new byte[3, modificationPerPosition.GetLength(1)];
            AddFixedModAndLabelToSingleModPept(ref modifications, modificationPerPosition);
            for (int i = 0; i < modifications.GetLength(1); i++)
            {
                modifications[2, i] = 255;
            }
            return new SingleModifiedPeptide(modifiedPeptide, modifications, ssm.currentSearchSpaceFactory.modificationSettings,
                    ssm.currentSearchSpaceFactory.digestManager.getFasta().getPeptideSequence(modifiedPeptide.unmodifiedPeptide));
        }

        /// <summary>
        /// Patterns are consumed in position order: the n-th time modification k appears as a
        /// candidate, entry n of its pattern decides placement, and checkCorrectness[k] holds that
        /// n.
        /// </summary>
        private SingleModifiedPeptide CreateSingleModifiedPeptide(ModifiedPeptide modifiedPeptide, List<byte>[,] modificationPerPosition, List<int> varModWhereCountNotZero, byte[][] combPerMod)
        {
            byte[,] modifications = new byte[3, modificationPerPosition.GetLength(1)];
            AddFixedModAndLabelToSingleModPept(ref modifications, modificationPerPosition);
            int[] checkCorrectness = new int[varModWhereCountNotZero.Count];
            for (int i = 0; i < modifications.GetLength(1); i++)
            {
                modifications[2, i] = 255;
                for (int j = 0; j < modificationPerPosition[2, i].Count; j++)
                {
                    int k = varModWhereCountNotZero.IndexOf(modificationPerPosition[2, i][j]);
                    if (k > -1)
                    {
                        byte decision = combPerMod[k][checkCorrectness[k]];
                        // Only one variable modification may occupy a position; if a second
                        // pattern also claims it, the whole combination is rejected with null.
                        // Example: at a position listing A then B, patterns A=[1] and B=[1] clash,
                        // while B=[0] leaves A there.
                        if (decision == 1)
                        {
                            if (modifications[2, i] == 255)
                                modifications[2, i] = modificationPerPosition[2, i][j];
                            else
                                return null;
                        }
                        // The pattern index advances whether or not the site was taken, so each
                        // pattern entry stays tied to one candidate site.
                        checkCorrectness[k]++;
                    }
                }
            }
            return new SingleModifiedPeptide(modifiedPeptide, modifications, ssm.currentSearchSpaceFactory.modificationSettings,
                ssm.currentSearchSpaceFactory.digestManager.getFasta().getPeptideSequence(modifiedPeptide.unmodifiedPeptide));
        }

        private void AddFixedModAndLabelToSingleModPept(ref byte[,] modifications, List<byte>[,] modificationPerPosition)
        {
            // Covers rows 0 and 1 only, stopping before the variable row; each position takes the
            // first candidate listed, or 255 when there is none.
            for (int i = 0; i < modifications.GetLength(0) - 1; i++)
            {
                for (int j = 0; j < modifications.GetLength(1); j++)
                {
                    modifications[i, j] = modificationPerPosition[i, j].Count > 0 ? modificationPerPosition[i, j][0] : (byte)255;
                }
            }
        }

        /// <summary>
        /// Creates 3-dim lists of all modifications found for each spot in peptide. Plus a byte[] with maximum number of same PTM is peptide
        /// </summary>
        /// <param name="modifiedPeptide"></param>
        /// <param name="maxCountPerMod"></param>
        /// <returns></returns>
        private List<byte>[,] CalculateModificationPerPosition(ModifiedPeptide modifiedPeptide,
            out byte[] maxCountPerMod)
        {
            // One column per residue plus one per terminus.
            List<byte>[,] modificationPerPosition =
                new List<byte>[3, modifiedPeptide.unmodifiedPeptide.Length + 2];
            // [0] fixed
            // [1] labeling
            // [2] variable

            maxCountPerMod = new byte[ssm.currentSearchSpaceFactory.modificationSettings.VariableModifications.Length];
        
            // A position stays modifiable until a non-cumulative label or fixed modification lands
            // on it, after which variable modifications are no longer listed there.
            bool[] modifiable = new bool[modifiedPeptide.unmodifiedPeptide.Length + 2];
            for (int i = 0; i < modifiable.Length; i++)
                modifiable[i] = true;


            PeptideStringSequence peptSeq = ssm.currentSearchSpaceFactory.digestManager.getFasta().getPeptideSequence(modifiedPeptide.unmodifiedPeptide);
            UpdateCountsNterminalAA(modifiedPeptide, peptSeq, ref modificationPerPosition, ref maxCountPerMod, ref modifiable);
            // Middle residues are offsets 1 to length - 2, filling columns 2 to length - 1; the
            // two end residues have their own methods, which also fill the terminus columns.
            for (int offset = 1; offset < peptSeq.Length - 1; offset++)
            {
                UpdateCountsMiddleAA(modifiedPeptide, peptSeq, offset, ref modificationPerPosition, ref maxCountPerMod, ref modifiable);
            }
            UpdateCountsCTerminalAA(modifiedPeptide, peptSeq, ref modificationPerPosition, ref maxCountPerMod, ref modifiable);

            return modificationPerPosition;
        }

        private void UpdateCountsNterminalAA(ModifiedPeptide modifiedPeptide, PeptideStringSequence peptSeq,
            ref List<byte>[,] modPerPos, ref byte[] maxCountPerMod, ref bool[] modifiable)
        {
            // Residues index the lookup table by letter with 'A' as 0; the second index picks the
            // site class named in the trailing comment, and each cell is three lists: fixed, label
            // and variable.
            int aa = peptSeq[0] - 'A';
            List<byte>[] lookUpCell = ssm.currentSearchSpaceFactory.lookUpTable[aa][1]; //Nterm
            // Stays three nulls unless the peptide starts at protein offset 0; GetLengthsOfCell
            // reads null lists as empty.
            List<byte>[] temp_Intern = new List<byte>[3];
            List<byte>[] lookUp_Intern_maybe = ssm.currentSearchSpaceFactory.lookUpTable[aa][8]; //Intern_maybe

            List<byte>[] lookUpCell_recursive = ssm.currentSearchSpaceFactory.lookUpTable[aa][0]; //recursive
            List<byte>[] lookUpCell_notCterm = ssm.currentSearchSpaceFactory.lookUpTable[aa][5]; //notCterm
            if (modifiedPeptide.unmodifiedPeptide.Offset == 0)
            {
                temp_Intern = ssm.currentSearchSpaceFactory.lookUpTable[aa][3]; //Nterm_maybe
            }

            // Column 0 is the N-terminus and column 1 the first residue.
            for (int k = 0; k < modPerPos.GetLength(0); k++)
            {
                modPerPos[k, 0] = new List<byte>();
                modPerPos[k, 1] = new List<byte>();
            }

            // Labels come first, then fixed and then variable modifications, since each step may
            // clear modifiable for the position and the later steps obey it.
            UpdateLabeling(lookUpCell, ref modPerPos, ref modifiable, modifiedPeptide.channel, 0);
            UpdateLabeling(temp_Intern, ref modPerPos, ref modifiable, modifiedPeptide.channel, 0);
            UpdateLabeling(lookUp_Intern_maybe, ref modPerPos, ref modifiable, modifiedPeptide.channel, 0);
            UpdateLabeling(lookUpCell_recursive, ref modPerPos, ref modifiable, modifiedPeptide.channel, 1);
            UpdateLabeling(lookUpCell_notCterm, ref modPerPos, ref modifiable, modifiedPeptide.channel, 1);

            UpdateFixedMod(new List<byte>[][] { lookUpCell, temp_Intern, lookUp_Intern_maybe }, ref modPerPos, ref modifiable, 0);
            UpdateFixedMod(new List<byte>[][] { lookUpCell_recursive, lookUpCell_notCterm }, ref modPerPos, ref modifiable, 1);

            UpdateVarMod(lookUpCell, ref modPerPos, modifiable, 0, ref maxCountPerMod);
            UpdateVarMod(temp_Intern, ref modPerPos, modifiable, 0, ref maxCountPerMod);
            UpdateVarMod(lookUp_Intern_maybe, ref modPerPos, modifiable, 0, ref maxCountPerMod);
            UpdateVarMod(lookUpCell_recursive, ref modPerPos, modifiable, 1, ref maxCountPerMod);
            UpdateVarMod(lookUpCell_notCterm, ref modPerPos, modifiable, 1, ref maxCountPerMod);
        }

        private void UpdateCountsMiddleAA(ModifiedPeptide modifiedPeptide, PeptideStringSequence peptSeq, int offset,
            ref List<byte>[,] modPerPos, ref byte[] maxCountPerMod, ref bool[] modifiable)
        {
            int aa = peptSeq[offset] - 'A';
            List<byte>[] lookUpCell = ssm.currentSearchSpaceFactory.lookUpTable[aa][0]; //recursive
            List<byte>[] lookUpCell_cterm = ssm.currentSearchSpaceFactory.lookUpTable[aa][5]; //notCterm
            List<byte>[] lookUpCell_c_intern = ssm.currentSearchSpaceFactory.lookUpTable[aa][6]; //C_Intern
            List<byte>[] lookUpCell_intern = ssm.currentSearchSpaceFactory.lookUpTable[aa][7]; //Intern

            for (int k = 0; k < modPerPos.GetLength(0); k++)
                modPerPos[k, offset + 1] = new List<byte>();

            UpdateLabeling(lookUpCell, ref modPerPos, ref modifiable, modifiedPeptide.channel, offset + 1);
            UpdateLabeling(lookUpCell_cterm, ref modPerPos, ref modifiable, modifiedPeptide.channel, offset + 1);
            UpdateLabeling(lookUpCell_c_intern, ref modPerPos, ref modifiable, modifiedPeptide.channel, offset + 1);
            UpdateLabeling(lookUpCell_intern, ref modPerPos, ref modifiable, modifiedPeptide.channel, offset + 1);

            UpdateFixedMod(new List<byte>[][] { lookUpCell, lookUpCell_cterm, lookUpCell_c_intern, lookUpCell_intern }, ref modPerPos, ref modifiable, offset + 1);

            UpdateVarMod(lookUpCell, ref modPerPos, modifiable, offset + 1, ref maxCountPerMod);
            UpdateVarMod(lookUpCell_cterm, ref modPerPos, modifiable, offset + 1, ref maxCountPerMod);
            UpdateVarMod(lookUpCell_c_intern, ref modPerPos, modifiable, offset + 1, ref maxCountPerMod);
            UpdateVarMod(lookUpCell_intern, ref modPerPos, modifiable, offset + 1, ref maxCountPerMod);
        }

        private void UpdateCountsCTerminalAA(ModifiedPeptide modifiedPeptide, PeptideStringSequence peptSeq,
            ref List<byte>[,] modPerPos, ref byte[] maxCountPerMod, ref bool[] modifiable)
        {
            int lastAA = peptSeq.Length - 1;
            int aa = peptSeq[lastAA] - 'A';
            List<byte>[] lookUpCell = ssm.currentSearchSpaceFactory.lookUpTable[aa][0]; //recursive
            List<byte>[] lookUpCell_cterm = ssm.currentSearchSpaceFactory.lookUpTable[aa][6]; //C_Intern
            List<byte>[] lookUpCell_Cterm = ssm.currentSearchSpaceFactory.lookUpTable[aa][2]; //Cterm
            List<byte>[] temp_Cterm_plus = new List<byte>[3];
            List<byte>[] temp_Intern = ssm.currentSearchSpaceFactory.lookUpTable[aa][8]; //Intern_maybe
            // The protein C-terminal cell is used only when the peptide ends where its protein
            // ends. Example: offset 90 and length 10 in a protein of length 100.
            if (modifiedPeptide.unmodifiedPeptide.Offset + modifiedPeptide.unmodifiedPeptide.Length == ssm.currentSearchSpaceFactory.digestManager.getFasta().Proteins[modifiedPeptide.unmodifiedPeptide.ProteinIndex].Sequence.Length)
                temp_Cterm_plus = ssm.currentSearchSpaceFactory.lookUpTable[aa][4]; //Cterm

            // Column lastAA + 1 is the last residue and lastAA + 2 the C-terminus.
            for (int k = 0; k < modPerPos.GetLength(0); k++)
            {
                modPerPos[k, lastAA + 1] = new List<byte>();
                modPerPos[k, lastAA + 2] = new List<byte>();
            }

            UpdateLabeling(lookUpCell, ref modPerPos, ref modifiable,
                            modifiedPeptide.channel, lastAA + 1);
            UpdateLabeling(lookUpCell_cterm, ref modPerPos, ref modifiable,
                            modifiedPeptide.channel, lastAA + 1);
            UpdateLabeling(lookUpCell_Cterm, ref modPerPos, ref modifiable,
                            modifiedPeptide.channel, lastAA + 2);
            UpdateLabeling(temp_Cterm_plus, ref modPerPos, ref modifiable,
                            modifiedPeptide.channel, lastAA + 2);
            UpdateLabeling(temp_Intern, ref modPerPos, ref modifiable,
                            modifiedPeptide.channel, lastAA + 2);

            UpdateFixedMod(new List<byte>[][] { lookUpCell, lookUpCell_cterm },
                            ref modPerPos, ref modifiable, lastAA + 1);
            UpdateFixedMod(new List<byte>[][] { lookUpCell_Cterm, temp_Cterm_plus, temp_Intern },
                            ref modPerPos, ref modifiable, lastAA + 2);

            UpdateVarMod(lookUpCell, ref modPerPos, modifiable, lastAA + 1, ref maxCountPerMod);
            UpdateVarMod(lookUpCell_cterm, ref modPerPos, modifiable, lastAA + 1, ref maxCountPerMod);
            UpdateVarMod(lookUpCell_Cterm, ref modPerPos, modifiable, lastAA + 2, ref maxCountPerMod);
            UpdateVarMod(temp_Cterm_plus, ref modPerPos, modifiable, lastAA + 2, ref maxCountPerMod);
            UpdateVarMod(temp_Intern, ref modPerPos, modifiable, lastAA + 2, ref maxCountPerMod);

        }

        private void UpdateLabeling(List<byte>[] lookUpCell, ref List<byte>[,] modPerPos, ref bool[] modifiable, byte channel, int offset)
        {
            // The label list holds flat pairs of channel and label index, hence the step of 2.
            // Example: [0, 3, 1, 5] on channel 1 adds label 5.
            int len = GetLengthsOfCell(lookUpCell, 1);
            for (int i = 0; i < len; i += 2)
            {
                if (lookUpCell[1][i] == channel)
                {
                    modPerPos[1, offset].Add(lookUpCell[1][i + 1]);
                    // Set without reading modifiable first, so the last matching label decides
                    // whether fixed and variable modifications may follow.
                    modifiable[offset] = ssm.currentSearchSpaceFactory.modificationSettings.Labels[lookUpCell[1][i]][lookUpCell[1][i + 1]].cumulative;
                }
            }
        }

        private void UpdateFixedMod(List<byte>[][] lookUpCellList, ref List<byte>[,] modPerPos, ref bool[] modifiable, int offset)
        {
            bool foundFixedMod = false;
            int idx1 = 0;
            int idx2 = 0;
            // modifiable is checked once here; a non-cumulative fixed modification found inside
            // the loop does not stop later ones from being listed.
            if (modifiable[offset])
                for (int i = 0; i < lookUpCellList.Length; i++)
                {
                    int len = GetLengthsOfCell(lookUpCellList[i], 0);
                    for (int j = 0; j < len; j++)
                    {
                        if (!foundFixedMod)
                        {
                            modPerPos[0, offset].Add(lookUpCellList[i][0][j]);
                            modifiable[offset] = ssm.currentSearchSpaceFactory.modificationSettings.FixedModifications[lookUpCellList[i][0][j]].cumulative;
                            idx1 = i;
                            idx2 = j;
                            foundFixedMod = true;
                        }
                        else if (ssm.currentSearchSpaceFactory.modificationSettings.FixedModifications[lookUpCellList[i][0][j]].Title.CompareTo(ssm.currentSearchSpaceFactory.modificationSettings.FixedModifications[lookUpCellList[idx1][0][idx2]].Title) == -1)
                        {
                            modPerPos[0, offset].Add(lookUpCellList[i][0][j]);
                            modifiable[offset] = ssm.currentSearchSpaceFactory.modificationSettings.FixedModifications[lookUpCellList[i][0][j]].cumulative;
                            idx1 = i;
                            idx2 = j;
                        }
                    }
                }
        }

        private void UpdateVarMod(List<byte>[] lookUpCell, ref List<byte>[,] modPerPos, bool[] modifiable, int offset, ref byte[] maxCountPerMod)
        {
            // Each variable modification listed here counts once toward its site total; modifiable
            // is only read.
            if (modifiable[offset])
            {
                int len = GetLengthsOfCell(lookUpCell, 2);
                for (int i = 0; i < len; i++)
                {
                    modPerPos[2, offset].Add(lookUpCell[2][i]);
                    maxCountPerMod[lookUpCell[2][i]]++;
                }
            }
        }

        private int GetLengthsOfCell(List<byte>[] cellOfLookUpTable, int type)
        {
            // A null list counts as zero entries.
            return cellOfLookUpTable[type] != null ? cellOfLookUpTable[type].Count : 0;
        }
    }
}
