/*
 * Enumerates the variable-modification variants of a digested peptide and the precursor mass of
 * each, per label channel. At construction it precomputes every way to spread each total number of
 * variable modifications over the variable modification types, for every total from 0 up to the
 * configured maximum. Modify then scans the peptide residue by residue through the factory's
 * lookUpTable. Per channel it counts labels, one fixed modification per position and the
 * variable-modification sites. It then groups channels with equal site counts and adds one
 * ModifiedPeptide per channel for each precomputed distribution that fits those sites. Results
 * accumulate in modifiedPeptideList across calls until ClearModifiedPeptideList replaces it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FragLib;
using ProteomicsTools.TransferObjects.Digest;
using ProteomicsTools.TransferObjects.SearchEngine.Modification;
using SearchEngine_TransferObjects;
using SearchEngineProcessLayer;

namespace SearchEngineProcessLayer
{
    /// <summary>
    /// Modify writes into this instance's modifiedPeptideList, so each instance carries result
    /// state from one call to the next.
    /// </summary>
    public class ModStratStarsBars : IModificationStrategy
    {
        public ModifiedSearchSpaceFactory modifiedSearchSpaceFactory;
        public List<ModifiedPeptide> modifiedPeptideList = new List<ModifiedPeptide>();
        /// <summary>
        /// Indexed by star count, meaning total variable modifications from 0 to
        /// MaximumVariableModifications. Each list holds every CountEntry whose ModCount has one
        /// slot per variable modification type and sums to that index. Order within a list follows
        /// Parallel.For completion and is not fixed.
        /// </summary>
        public List<CountEntry>[] starsAndBarsDictionary;

        /// <summary>
        /// Gives the unmodified peptide mass; Modify treats -1 from it as no mass.
        /// </summary>
        public PeptideMasses peptMass = new PeptideMasses(null);

        /// <summary>
        /// listlock1 guards additions to modifiedPeptideList; listlock2 guards the parallel
        /// additions during initialization and the updates of maxModCount.
        /// </summary>
        private Object listlock1 = new Object();
        private Object listlock2 = new Object();

        /// <summary>
        /// Largest total variable-site count of any channel group passed to ModifyPeptideWithCount;
        /// it only grows and ClearModifiedPeptideList does not reset it.
        /// </summary>
        public int maxModCount { get; set; }
        
        public ModStratStarsBars(ModifiedSearchSpaceFactory modifiedSearchSpaceFactory)
        {
            this.maxModCount = 0;
            this.modifiedSearchSpaceFactory = modifiedSearchSpaceFactory;
            // The table depends only on the modification settings, so it is built once here;
            // changed settings need a new call to InitializeStarsAndBarsDictionary.
            InitializeStarsAndBarsDictionary();
        }

        public void InitializeStarsAndBarsDictionary()
        {
            // One slot per star count from 0 to the maximum inclusive, so
            // CreateModifiedPeptideList can index it directly with its loop variable.
            starsAndBarsDictionary = new List<CountEntry>[modifiedSearchSpaceFactory.modificationSettings.MaximumVariableModifications + 1];

            if (modifiedSearchSpaceFactory.modificationSettings.VariableModifications.Length == 0)
            {
                // With no variable modification types, star count 0 maps to a single empty count
                // with total 0, so unmodified variants are still produced; higher counts are empty.
                for (byte nrOfStars = 0; nrOfStars < starsAndBarsDictionary.Length; nrOfStars++)
                {
                    List<CountEntry> allCounts = nrOfStars == 0 ? new List<CountEntry>() {new CountEntry(new byte[0], 0)} : new List<CountEntry>();
                    starsAndBarsDictionary[nrOfStars] = allCounts;
                }
            }
            else
            {
                // A distribution over n variable types is written as stars (true) separated by n -
                // 1 bars (false). With one type there are no bars, and the only distribution of k
                // stars is [k].
                byte nrOfBars = (byte) (this.modifiedSearchSpaceFactory.modificationSettings.VariableModifications.Length -
                                        1);

                for (byte nrOfStars = 0; nrOfStars < starsAndBarsDictionary.Length; nrOfStars++)
                {
                    List<bool> varModList = Enumerable.ToList(new bool[nrOfBars]);
                    List<bool> starList = Enumerable.ToList(new bool[nrOfStars]);
                    

                    for (int i = 0; i < nrOfStars; i++)
                    {
                        starList[i] = true;
                    }

                    List<CountEntry> allCounts = new List<CountEntry>();

                    // BitArray puts element 0 in the lowest bit. So stars-first gives the smallest
                    // integer with nrOfStars set bits among these positions, and bars-first gives
                    // the largest. Example with two types and two stars: [T,T,F] is 3 and [F,T,T]
                    // is 6.
                    bool[] permutation = varModList.Concat(starList).ToArray();
                    bool[] permutationReverse = starList.Concat(varModList).ToArray();


                    System.Collections.BitArray minbitArr = new System.Collections.BitArray(permutation);
                    System.Collections.BitArray maxbitArr = new System.Collections.BitArray(permutationReverse);

                    int[] mintemp = new int[1];

                    // mintemp receives the stars-first value (3 in the example) and maxtemp the
                    // bars-first value (6), the bounds of the range scanned below. Each array has
                    // nrOfBars + nrOfStars bits, which have to fit in the single int.
                    maxbitArr.CopyTo(mintemp,0);

                    int[] maxtemp = new int[1];
                    
                    minbitArr.CopyTo(maxtemp, 0);


                    // Every integer in the range is read as a bit pattern of length nrOfBars +
                    // nrOfStars, and the checks below drop patterns with the wrong mix. In the
                    // example, 3, 5 and 6 give [2,0], [1,1] and [0,2], while 4 ([F,F,T]) has two
                    // bars and is rejected.
                    Parallel.For(mintemp[0], maxtemp[0]+1, i =>
                    {
                        int[] bitarray = new int[] {i};
                        bool[] bit = new bool[32];
                        bool[] testBoo = new bool[nrOfBars + nrOfStars];

                        System.Collections.BitArray permutationCounter = new BitArray(bitarray);

                        permutationCounter.CopyTo(bit, 0);
                        // Only the low nrOfBars + nrOfStars bits are kept; i never exceeds
                        // maxtemp, so no higher bit is set.
                        Array.Copy(bit, testBoo, nrOfBars + nrOfStars);

                        byte[] count = TranslatePermutationToCount(testBoo);

                        // The length check forces exactly nrOfBars false bits, since
                        // TranslatePermutationToCount returns one entry more than the number of
                        // false values. The sum check forces exactly nrOfStars true bits.
                        if (count.Length == nrOfBars + 1)
                        {
                            int keep = 0;
                            for (int q = 0; q < count.Length; q++)
                            {
                                keep = keep + count[q];
                            }
                            if (keep == nrOfStars)
                            {

                                // allCounts is a plain List shared by the parallel iterations, so
                                // additions are serialized.
                                lock (listlock2)
                                {
                                    allCounts.Add(new CountEntry(count, (byte) keep));
                                }
                            }
                        }
                    });

                    starsAndBarsDictionary[nrOfStars] = allCounts;
                }

            }

            

            

        }

        public void ClearModifiedPeptideList()
        {
            // Replaces rather than clears the list, so a list returned earlier by Modify keeps its
            // contents.
            modifiedPeptideList = new List<ModifiedPeptide>();
        }

        /// <summary>
        /// Counts per-channel label, fixed and variable-modification sites, then appends the
        /// variants to modifiedPeptideList. It returns that same list, which also holds entries
        /// from earlier calls unless ClearModifiedPeptideList ran in between.
        /// </summary>
        public List<ModifiedPeptide> Modify(DigestPeptide digestPeptide,PeptideStringSequence peptSeq)
        {
       
            CountEntry[] nrOfFixedMod;
            CountEntry[] nrOfLabelsPerSample;
            CountEntry[] maxNrOfVarMod;

            GetCounts(digestPeptide, peptSeq, out nrOfFixedMod, out nrOfLabelsPerSample, out maxNrOfVarMod);

            float unmodPeptMass = (float)peptMass.getPepMass(peptSeq);

            // -1 from getPepMass is taken as no usable mass; the peptide then adds nothing and the
            // list comes back unchanged.
            if (unmodPeptMass != -1)
            {
                CreateModifiedPeptideList(digestPeptide, unmodPeptMass, nrOfFixedMod, nrOfLabelsPerSample, maxNrOfVarMod);
            }

            return modifiedPeptideList;
        }

        /// <summary>
        /// Fills three arrays with one CountEntry per label channel (Labels.Length). Label counts
        /// are sized to that channel's labels, fixed counts to the fixed modifications and
        /// variable-site counts to the variable modifications.
        /// </summary>
        public void GetCounts(DigestPeptide digestPeptide, PeptideStringSequence peptSeq, out CountEntry[] nrOfFixedMod, out CountEntry[] nrOfLabelsPerSample, out CountEntry[] maxNrOfVarMod)
        {
            nrOfFixedMod = new CountEntry[modifiedSearchSpaceFactory.modificationSettings.Labels.Length];
            nrOfLabelsPerSample = new CountEntry[modifiedSearchSpaceFactory.modificationSettings.Labels.Length];
            maxNrOfVarMod = new CountEntry[modifiedSearchSpaceFactory.modificationSettings.Labels.Length];

            for (int i = 0; i < modifiedSearchSpaceFactory.modificationSettings.Labels.Length; i++)
            {
                nrOfFixedMod[i] =  new CountEntry(new byte[modifiedSearchSpaceFactory.modificationSettings.FixedModifications.Length], 0);
                nrOfLabelsPerSample[i] = new CountEntry(new byte[modifiedSearchSpaceFactory.modificationSettings.Labels[i].Length], 0);
                maxNrOfVarMod[i] = new CountEntry(new byte[modifiedSearchSpaceFactory.modificationSettings.VariableModifications.Length], 0);
            }

            // modifiable holds one flag per position for each channel. Column 0 is the N-terminus,
            // residue i sits at column i + 1, and the last column is the C-terminus. A position
            // starts open and closes when a non-cumulative label or fixed modification lands
            // there.
            bool[,] modifiable = new bool[modifiedSearchSpaceFactory.modificationSettings.Labels.Length, digestPeptide.Length + 2];

            for(int i = 0; i < modifiable.GetLength(0); i++)
            {
                for (int j = 0; j < modifiable.GetLength(1); j++)
                {
                    modifiable[i,j] = true;
                }
            }


            // Terminal residues are handled apart from inner residues 1 to Length - 2 because they
            // also read terminus cells. For a one-residue peptide the loop is skipped and both
            // terminal methods handle residue 0.
            UpdateCountsNterminalAA(digestPeptide, peptSeq, ref modifiable, ref nrOfFixedMod, ref nrOfLabelsPerSample, ref maxNrOfVarMod);

            for (int i = 1; i < peptSeq.Length-1; i++)
            {
                UpdateCountsMiddleAA(digestPeptide, peptSeq, i, ref modifiable, ref nrOfFixedMod, ref nrOfLabelsPerSample, ref maxNrOfVarMod);
            }

            UpdateCountsCTerminalAA(digestPeptide, peptSeq, ref modifiable, ref nrOfFixedMod, ref nrOfLabelsPerSample, ref maxNrOfVarMod);
        }

        public void UpdateCountsNterminalAA(DigestPeptide digestPeptide, PeptideStringSequence peptSeq, ref bool[,] modifiable, ref CountEntry[] nrOfFixedMod, ref CountEntry[] nrOfLabelsPerSample, ref CountEntry[] maxNrOfVarMod)
        {
            // Subtracting 65 ('A') turns an uppercase letter into a 0-25 row of lookUpTable. Each
            // cell has three slots: slot 0 lists fixed modification indices, slot 1 (channel,
            // label) pairs and slot 2 variable modification indices. A null slot counts as empty.
            int character = peptSeq[0] - 65;

            List<byte>[] GapGap = modifiedSearchSpaceFactory.lookUpTable[character][1];
            // A three-slot array of nulls acts as an empty cell; cell 3 replaces it only when the
            // peptide starts at offset 0 of its protein.
            List<byte>[] GapProt = new List<byte>[3];
            List<byte>[] Protext =  modifiedSearchSpaceFactory.lookUpTable[character][8];
            List<byte>[] ProtGap = modifiedSearchSpaceFactory.lookUpTable[character][0];
            List<byte>[] ProtProt = modifiedSearchSpaceFactory.lookUpTable[character][5];

            if (digestPeptide.Offset == 0)
            {
                GapProt = modifiedSearchSpaceFactory.lookUpTable[character][3];
            }
            
        


            

            // Labels run before fixed and variable modifications because they can close a position
            // for a channel, and UpdateFixedMod and UpdateVarMod respect that. The first three
            // cells apply to column 0 (the N-terminus), the last two to column 1 (the first
            // residue).
            UpdateLabeling(GapGap, ref nrOfLabelsPerSample, ref modifiable, 0);
            UpdateLabeling(GapProt, ref nrOfLabelsPerSample, ref modifiable, 0);
            UpdateLabeling(Protext, ref nrOfLabelsPerSample, ref modifiable, 0);

   
            UpdateLabeling(ProtGap, ref nrOfLabelsPerSample, ref modifiable, 1);
            UpdateLabeling(ProtProt, ref nrOfLabelsPerSample, ref modifiable, 1);

            // Fixed modifications are chosen per cell group, so at most one is counted for the
            // N-terminus and one for the first residue per channel.
            for (int channel = 0; channel < modifiable.GetLength(0); channel++)
            {
                UpdateFixedMod(new List<byte>[][] { GapGap, GapProt, Protext }, ref nrOfFixedMod, ref modifiable, 0, channel);
                UpdateFixedMod(new List<byte>[][] { ProtGap, ProtProt }, ref nrOfFixedMod, ref modifiable, 1, channel);

                UpdateVarMod(GapGap, ref maxNrOfVarMod, modifiable, 0, channel);
                UpdateVarMod(GapProt, ref maxNrOfVarMod, modifiable, 0, channel);
                UpdateVarMod(Protext, ref maxNrOfVarMod, modifiable, 0, channel);

                UpdateVarMod(ProtGap, ref maxNrOfVarMod, modifiable, 1, channel);
                UpdateVarMod(ProtProt, ref maxNrOfVarMod, modifiable, 1, channel);
            }

        }

        /// <summary>
        /// offset is the residue index in peptSeq, and all four cells apply to the residue's own
        /// column offset + 1.
        /// </summary>
        public void UpdateCountsMiddleAA(DigestPeptide digestPeptide, PeptideStringSequence peptSeq, int offset, ref bool[,] modifiable, ref CountEntry[] nrOfFixedMod, ref CountEntry[] nrOfLabelsPerSample, ref CountEntry[] maxNrOfVarMod)
        {
            int character = peptSeq[offset] - 65;

            List<byte>[] AA = modifiedSearchSpaceFactory.lookUpTable[character][0];
            List<byte>[] nterm = modifiedSearchSpaceFactory.lookUpTable[character][5];
            List<byte>[] cterm =  modifiedSearchSpaceFactory.lookUpTable[character][6];
            List<byte>[] ntermCterm = modifiedSearchSpaceFactory.lookUpTable[character][7];

            UpdateLabeling(AA, ref nrOfLabelsPerSample, ref modifiable, offset+1);
            UpdateLabeling(nterm, ref nrOfLabelsPerSample, ref modifiable, offset + 1);
            UpdateLabeling(cterm, ref nrOfLabelsPerSample, ref modifiable, offset + 1);
            UpdateLabeling(ntermCterm, ref nrOfLabelsPerSample, ref modifiable, offset + 1);

            for (int channel = 0; channel < modifiable.GetLength(0); channel++)
            {
                UpdateFixedMod(new List<byte>[][] { AA, nterm, cterm, ntermCterm }, ref nrOfFixedMod, ref modifiable, offset + 1, channel);

                UpdateVarMod(AA, ref maxNrOfVarMod, modifiable,offset+1, channel);
                UpdateVarMod(nterm, ref maxNrOfVarMod, modifiable, offset + 1, channel);
                UpdateVarMod(cterm, ref maxNrOfVarMod, modifiable, offset + 1, channel);
                UpdateVarMod(ntermCterm, ref maxNrOfVarMod, modifiable, offset + 1, channel);
            }
        }

        public void UpdateCountsCTerminalAA(DigestPeptide digestPeptide, PeptideStringSequence peptSeq, ref bool[,] modifiable, ref CountEntry[] nrOfFixedMod, ref CountEntry[] nrOfLabelsPerSample, ref CountEntry[] maxNrOfVarMod)
        {
            int offset = peptSeq.Length-1;

            int character = peptSeq[offset] - 65;

            // Cells 0 and 6 apply to the residue column offset + 1; cells 2, 4 and 8 apply to the
            // C-terminus column offset + 2.
            List<byte>[] GapProt = modifiedSearchSpaceFactory.lookUpTable[character][0];
            List<byte>[] ProtProt = modifiedSearchSpaceFactory.lookUpTable[character][6];
            List<byte>[] textGap =  modifiedSearchSpaceFactory.lookUpTable[character][2];

            List<byte>[] textProt = new List<byte>[3];

            List<byte>[] textext = modifiedSearchSpaceFactory.lookUpTable[character][8];

            // Cell 4 is read only when the peptide ends at its protein's last residue, checked
            // against the protein sequence from the digest manager's FASTA.
            if (digestPeptide.Offset + digestPeptide.Length == modifiedSearchSpaceFactory.digestManager.getFasta().Proteins[digestPeptide.ProteinIndex].Sequence.Length)
            {
                textProt = modifiedSearchSpaceFactory.lookUpTable[character][4];
            }
        
            UpdateLabeling(GapProt, ref nrOfLabelsPerSample, ref modifiable, offset+1);
            UpdateLabeling(ProtProt, ref nrOfLabelsPerSample, ref modifiable, offset + 1);

            UpdateLabeling(textGap, ref nrOfLabelsPerSample, ref modifiable, offset + 2);
            UpdateLabeling(textProt, ref nrOfLabelsPerSample, ref modifiable, offset + 2);
            UpdateLabeling(textext, ref nrOfLabelsPerSample, ref modifiable, offset + 2);

            for (int channel = 0; channel < modifiable.GetLength(0); channel++)
            {
                UpdateFixedMod(new List<byte>[][] {GapProt, ProtProt}, ref nrOfFixedMod, ref modifiable, offset+1, channel);
                UpdateFixedMod(new List<byte>[][] {textGap, textProt,textext }, ref nrOfFixedMod, ref modifiable, offset + 2, channel);

                UpdateVarMod(GapProt, ref maxNrOfVarMod, modifiable, offset + 1, channel);
                UpdateVarMod(ProtProt, ref maxNrOfVarMod, modifiable, offset + 1, channel);

                UpdateVarMod(textGap, ref maxNrOfVarMod, modifiable, offset + 2, channel);
                UpdateVarMod(textProt, ref maxNrOfVarMod, modifiable, offset + 2, channel);
                UpdateVarMod(textext, ref maxNrOfVarMod, modifiable, offset + 2, channel);
            }
        }

        /// <summary>
        /// Returns the entry count of one slot of a cell, with a null slot counted as 0.
        /// </summary>
        public int GetLengthsOfCell(List<byte>[] cellOfLookUpTable, int type)
        {
            List<byte> typeList = cellOfLookUpTable[type];

            if (typeList == null)
            {
                return 0;
            }
            else
            {
                return typeList.Count;
            }
        }

        /// <summary>
        /// Slot 1 is a flat list of pairs: an even index holds the channel and the next one the
        /// label index within that channel. Example: [1, 0] adds one to label 0 of channel 1. Every
        /// pair is counted, and the channel's flag at this position takes the last label's
        /// cumulative value.
        /// </summary>
        public void UpdateLabeling(List<byte>[] lookUpCell, ref CountEntry[] nrOfLabelsPerSample, ref bool[,] modifiable, int offset)
        {
            for (int ii = 0, iStop = GetLengthsOfCell(lookUpCell, 1); ii < iStop; ii += 2)
            {
                nrOfLabelsPerSample[lookUpCell[1][ii]].ModCount[lookUpCell[1][ii + 1]] += 1;
                nrOfLabelsPerSample[lookUpCell[1][ii]].Total += 1;

                modifiable[lookUpCell[1][ii], offset] = modifiedSearchSpaceFactory.modificationSettings.Labels[lookUpCell[1][ii]][lookUpCell[1][ii + 1]].cumulative;
            }
        }

        /// <summary>
        /// Counts only one fixed modification per channel among all those listed in the given cells
        /// for a position. It takes the first found and swaps it for any later one whose Title
        /// sorts before it, moving ModCount to the new index while Total stays at 1. Nothing is
        /// counted if a label already closed the position. Example: titles "B" then "A" end with
        /// one count on "A".
        /// </summary>
        public void UpdateFixedMod(List<byte>[][] lookUpCellList, ref CountEntry[] nrOfFixedMod, ref bool[,] modifiable, int offset, int channel)
        {
            bool first = false;
            int kk0 = 0;
            int kk1 = 0;

            if (modifiable[channel, offset])
            {
                for (int jj = 0; jj < lookUpCellList.Length; jj++)
                {
                    for (int ii = 0, iStop = GetLengthsOfCell(lookUpCellList[jj], 0); ii < iStop; ii++)
                    {
                        if (!first)
                        {
                            nrOfFixedMod[channel].ModCount[lookUpCellList[jj][0][ii]] += 1;
                            nrOfFixedMod[channel].Total += 1;

                            modifiable[channel, offset] = modifiedSearchSpaceFactory.modificationSettings.FixedModifications[lookUpCellList[jj][0][ii]].cumulative;
                            kk0 = jj;
                            kk1 = ii;
                            first = true;
                        }
                        else
                        {
                            if (modifiedSearchSpaceFactory.modificationSettings.FixedModifications[lookUpCellList[jj][0][ii]].Title.CompareTo(modifiedSearchSpaceFactory.modificationSettings.FixedModifications[lookUpCellList[kk0][0][kk1]].Title) == -1)
                            {
                                nrOfFixedMod[channel].ModCount[lookUpCellList[kk0][0][kk1]] -= 1;
                                nrOfFixedMod[channel].ModCount[lookUpCellList[jj][0][ii]] += 1;

                                modifiable[channel, offset] = modifiedSearchSpaceFactory.modificationSettings.FixedModifications[lookUpCellList[jj][0][ii]].cumulative;
                                kk0 = jj;
                                kk1 = ii;
                            }
                        }


                    }

                }
            }
        }

        /// <summary>
        /// Counts each variable modification in slot 2 as one possible site for the channel, unless
        /// a non-cumulative label or fixed modification closed the position. Example: two residues
        /// carrying variable type 0 give ModCount[0] = 2 and Total = 2.
        /// </summary>
        public void UpdateVarMod(List<byte>[] lookUpCell, ref CountEntry[] maxNrOfVarMod, bool[,] modifiable, int offset, int channel)
        {
            if (modifiable[channel, offset])
            {
                for (int ii = 0, iStop = GetLengthsOfCell(lookUpCell, 2); ii < iStop; ii++)
                {
                    maxNrOfVarMod[channel].ModCount[lookUpCell[2][ii]] += 1;
                    maxNrOfVarMod[channel].Total += 1;
                }
            }
        }

        /// <summary>
        /// Channels with identical per-type site counts allow the same distributions, so they are
        /// grouped and each distribution is checked once per group. Example: site counts [2,0],
        /// [2,0] and [1,0] for channels 0, 1 and 2 give groups {0,1} and {2}.
        /// </summary>
        public void CreateModifiedPeptideList(DigestPeptide digestPeptide, float unmodPeptMass, CountEntry[] nrOfFixedMod, CountEntry[] nrOfLabelsPerSample, CountEntry[] maxNrOfVarMod)
        {
            List<List<byte>> channelsEqualInVarMod = new List<List<byte>>();

            // Channel 0 always starts the first group; each later channel joins the first group
            // whose first member has equal counts, or opens a new group.
            channelsEqualInVarMod.Add(new List<byte>() {0});

            for (byte channel = 1; channel < nrOfLabelsPerSample.Length; channel++)
            {
                bool equalChannelFound = false;

                for (int channel_groups = 0; channel_groups < channelsEqualInVarMod.Count; channel_groups++)
                {
                    if (maxNrOfVarMod[channel].ModCount.SequenceEqual(maxNrOfVarMod[channelsEqualInVarMod[channel_groups][0]].ModCount))
                    {
                        channelsEqualInVarMod[channel_groups].Add(channel);
                        equalChannelFound = true;
                        break;
                    }
                }

                if (!equalChannelFound)
                {
                    channelsEqualInVarMod.Add(new List<byte>() { channel });
                }
            }
            
            // Label mass per channel is the same for every variant of this peptide, so it is
            // computed once.
            float[] labelMassesPerChannel = GetMassFromCount(modifiedSearchSpaceFactory.modificationSettings.Labels, nrOfLabelsPerSample);

            byte nrOfBars = (byte)(modifiedSearchSpaceFactory.modificationSettings.VariableModifications.Length - 1);

            foreach (List<byte> channel_group in channelsEqualInVarMod)
            {
                CountEntry allowedMaxVarModCount = maxNrOfVarMod[channel_group[0]];

                // Tries every total number of variable modifications from 0 to the maximum
                // inclusive, so the variant with none is included.
                for (int i = 0; i < modifiedSearchSpaceFactory.modificationSettings.MaximumVariableModifications + 1; i++)
                {
                    AddingWithoutPermutation(digestPeptide, 
                        nrOfBars,(byte) i, unmodPeptMass, maxNrOfVarMod, nrOfFixedMod, channelsEqualInVarMod.IndexOf(channel_group),
                        labelMassesPerChannel, channelsEqualInVarMod);
                }
            }
        }

        /// <summary>
        /// Sums count times mass over the count array, whose length must not exceed that of
        /// modifications. Example: counts [2,1] with masses 16 and 42 give 74.
        /// </summary>
        public float GetMassFromCount(ModificationObject[] modifications, byte[] count)
        {
            float mass = 0;

            for (int jj = 0, jStop = count.Length; jj < jStop; jj++)
            {
                mass += (count[jj]*modifications[jj].mass);
            }

            return mass;
        }

        /// <summary>
        /// Walks the types in order, adding count times mass while each count stays within that
        /// type's site count, and returns true after the last type. On the first type over its
        /// limit it returns false with mass only partly summed; callers use mass only on true.
        /// Example: counts [1,1] against sites [2,0] fail at type 1.
        /// </summary>
        public bool CheckMaxModPerTypeAndGetMass(ref float mass, ModificationObject[] modifications, byte[] maxNrOfVarMod, byte[] count)
        {
            mass = 0;

            // With no variable modification types the empty distribution is accepted with mass 0.
            if (modifications.Length == 0)
            {
                return true;
            }

            byte i = 0;
            while (count[i] <= maxNrOfVarMod[i])
            {
                mass = mass + count[i]*modifications[i].mass;

                if (i == maxNrOfVarMod.Length - 1)
                {
                    return true;
                }
                i++;
            }

            return false;
        }

        /// <summary>
        /// Label mass for each channel, from that channel's label counts and label masses.
        /// </summary>
        public float[] GetMassFromCount(ModificationObject[][] labels, CountEntry[] nrOfLabelsPerSample)
        {
            float[] labelMassesPerChannel = new float[labels.Length];

            for (int jj = 0; jj < labelMassesPerChannel.Length; jj++)
            {
                labelMassesPerChannel[jj] = GetMassFromCount(labels[jj], nrOfLabelsPerSample[jj].ModCount);
            }

            return labelMassesPerChannel;
        }

        /// <summary>
        /// Same per-type limit walk as CheckMaxModPerTypeAndGetMass, without summing mass.
        /// </summary>
        public bool CheckIfMaxModPerTypeNotExceeded(byte[] maxNrOfVarMod, byte[] count)
        {
            byte i = 0;
            while (count[i] <= maxNrOfVarMod[i])
            {
                if (i == maxNrOfVarMod.Length - 1)
                {
                    return true;
                }
                i++;
            }

            return false;
        }

        /// <summary>
        /// Takes every precomputed distribution of nrOfStars modifications. The Total test against
        /// the group's total site count is a quick filter before the per-type check in
        /// ModifyPeptideWithCount.
        /// </summary>
        public void AddingWithoutPermutation(DigestPeptide digestPeptide,byte nrOfBars, byte nrOfStars, float unmodPeptMass, CountEntry[] maxNrOfVarMod,
            CountEntry[] nrOfFixedMod, int chan_groups, float[] labelMassesPerChannel, List<List<byte>> channelsEqualInVarMod)
        {

           
            foreach (CountEntry count in starsAndBarsDictionary[nrOfStars])
            {
                if (count.Total <= maxNrOfVarMod[channelsEqualInVarMod[chan_groups][0]].Total)
                {
                    ModifyPeptideWithCount(digestPeptide, count, unmodPeptMass, maxNrOfVarMod, nrOfFixedMod, chan_groups, labelMassesPerChannel, channelsEqualInVarMod);
                }
            }
        }

        /// <summary>
        /// Turns a star/bar pattern into counts: each false closes the current run of trues, and
        /// one more entry is added after the last element. The result therefore has one entry more
        /// than the pattern has false values. Example: [T,F,T] gives [1,1] and [T,T,F] gives [2,0].
        /// An empty pattern gives [0].
        /// </summary>
        public byte[] TranslatePermutationToCount(bool[] permutation)
        {
            if (permutation.Length == 0)
            {
                byte[] counts = new byte[1];
                return counts;
            }
            
            List<byte> count = new List<byte>();

            byte tempCount = 0;


            for (int i = 0; i < permutation.Length; i++)
            {
                if (permutation[i])
                {
                    tempCount++;
                }
                else
                {
                    count.Add(tempCount);
                    tempCount = 0;
                }
            }

            // If the pattern ends in a bar, that bar already stored its run, so an empty last run
            // of 0 is added; otherwise the trailing run is added.
            if (permutation[permutation.Length-1])
            {
                count.Add(tempCount);
            }
            else
            {
                count.Add(0);
            }

            return count.ToArray();


        }

        /// <summary>
        /// For one distribution and one channel group, adds a ModifiedPeptide for each channel in
        /// the group when every type's count fits its site count. The variable mass is shared by
        /// the group, while fixed and label masses are taken per channel, so channels in one group
        /// can still end with different masses.
        /// </summary>
        public void ModifyPeptideWithCount(DigestPeptide digestPeptide, CountEntry count, float unmodPeptMass, CountEntry[] maxNrOfVarMod,
            CountEntry[] nrOfFixedMod, int chan_groups, float[] labelMassesPerChannel, List<List<byte>> channelsEqualInVarMod)
        {

            lock (listlock2)
            {
                // Takes the group's total site count if it exceeds maxModCount, under the lock
                // shared with initialization.
                maxModCount = maxNrOfVarMod[channelsEqualInVarMod[chan_groups][0]].Total > maxModCount ? maxNrOfVarMod[channelsEqualInVarMod[chan_groups][0]].Total : maxModCount;
            }

            float varmass = 0;
            if (CheckMaxModPerTypeAndGetMass(ref varmass, modifiedSearchSpaceFactory.modificationSettings.VariableModifications, maxNrOfVarMod[channelsEqualInVarMod[chan_groups][0]].ModCount, count.ModCount))
            {
                for (int channel = 0; channel < channelsEqualInVarMod[chan_groups].Count; channel++)
                {
                    float fixMass = GetMassFromCount(modifiedSearchSpaceFactory.modificationSettings.FixedModifications,
                        nrOfFixedMod[channelsEqualInVarMod[chan_groups][channel]].ModCount);

                    // Mass is the unmodified peptide plus this channel's fixed mass, its label
                    // mass and the variable mass. The channel stored is the real channel index,
                    // not the group index.
                    ModifiedPeptide modifiedPeptide = new ModifiedPeptide(digestPeptide, count.ModCount, unmodPeptMass + fixMass + labelMassesPerChannel[channelsEqualInVarMod[chan_groups][channel]] + varmass, channelsEqualInVarMod[chan_groups][channel]);


                    // modifiedPeptideList is a plain List, so additions are serialized.
                    lock (listlock1)
                    {
                        this.modifiedPeptideList.Add(modifiedPeptide);
                    }
                }
            }
        }
    }
}
