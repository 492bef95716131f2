using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FragLib.Digest.Modifications;
using FragLib.TransferObjects;

namespace FragLib.Digest
{
    public abstract partial class AbstractEnzyme
    {
        public HashSet<string> ReferencePeptides
        {
            get { return referencePeptides; }
            set { referencePeptides = value; }
        }

        public void setAminoAcidMasses(AminoAcidMasses aaMasses)
        {
            pMasses.setAminoAcidMasses(aaMasses);
        }

        /// <summary>
        /// Returns the index of the last residue before the next cut at or after lastIndex. The
        /// digest loops treat a value at or past the end, or one that makes nextI - lastI + 1 &lt;=
        /// 0, as "no further site".
        /// </summary>
        protected abstract int indexOfNextCleavageSite(string sequence, int lastIndex);
        protected abstract bool isPeptideEndCleavageSpecific(string peptide, string proteinSeq);
        protected abstract bool isPeptideStartCleavageSpecific(string peptide, string proteinSeq);
        protected abstract bool isCleavageSite(int indexAfterCleave, string sequence);

        public string name { get; private set; }
        public string shortDescription { get; private set; }

        private PeptideMasses pMasses = new PeptideMasses(null);
        private HashSet<string> referencePeptides;

        /// <summary>
        /// Creates a Protease with the given name and short description.
        /// Note that abstract class needs override of <b>methods indexOfNextCleavageSite(sequence, lastIndex)</b> and <b>isPeptideCleavageSpecific(peptide, proteinSeq)</b> and many others.
        /// </summary>
        /// <param name="name"></param>
        public AbstractEnzyme(string name, string shortDesc)
        {
            this.name = name;
            this.shortDescription = shortDesc;
        }

        /// <summary>
        /// Finds an instance of an AbstractEnzyme subclass defined in this assembly by enzyme.name.Reference
        /// </summary>
        public static AbstractEnzyme getProtease(string enzymeName)
        {
            if (enzymeName == null) return null;
            List<Type> typesTmp = new List<Type>();
            typesTmp.AddRange(Assembly.GetExecutingAssembly().GetTypes());
            // Searches the executing, calling and entry assemblies. The same type can appear more
            // than once, and the first one whose name matches wins. GetEntryAssembly can be null
            // when hosted from unmanaged code.
            typesTmp.AddRange(Assembly.GetCallingAssembly().GetTypes());
            typesTmp.AddRange(Assembly.GetEntryAssembly().GetTypes());

            foreach (Type currType in typesTmp)
            {
                if (currType.IsSubclassOf(typeof(FragLib.Digest.AbstractEnzyme)))
                {
                    // Needs a public parameterless constructor on every subclass, and instantiates
                    // each one scanned until a match is found.
                    AbstractEnzyme currEnzyme = (AbstractEnzyme)Activator.CreateInstance(currType);
                    if (currEnzyme.name.Equals(enzymeName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return currEnzyme;
                    }
                }
            }
            return null;
        }

        public static List<AbstractEnzyme> getProteases()
        {
            List<Type> typesTmp = new List<Type>();
            List<Type> typesVisited = new List<Type>();
            List<AbstractEnzyme> proteases = new List<AbstractEnzyme>();

            typesTmp.AddRange(Assembly.GetExecutingAssembly().GetTypes());
            typesTmp.AddRange(Assembly.GetCallingAssembly().GetTypes());
            typesTmp.AddRange(Assembly.GetEntryAssembly().GetTypes());

            foreach (Type currType in typesTmp)
            {
                // typesVisited drops the duplicates that come from scanning the same assembly more
                // than once.
                if (currType.IsSubclassOf(typeof(FragLib.Digest.AbstractEnzyme)) && !typesVisited.Contains(currType))
                {
                    AbstractEnzyme currEnzyme = (AbstractEnzyme)Activator.CreateInstance(currType);
                    proteases.Add(currEnzyme);
                    typesVisited.Add(currType);
                }
            }
            return proteases;
        }

        /// <summary>
        /// Digests a given Protein, containing {header information and protein sequence} and returns a CleavedProtein with this setting. 
        /// Given protein sequence is used as digest input.
        /// </summary>
        /// <param name="p">protein to digest</param>
        /// <param name="options">parameter on how the protein should be digested</param>
        /// <returns></returns>
        public CleavedProtein digest(Protein p, DigestOptions options)
        {
            CleavedProtein cProt = new CleavedProtein(p);
            // Digests the sequence as stored on the wrapped protein.
            cProt.Peptides = doDigest(((Protein)cProt).Sequence, options);
            return cProt;
        }

        /// <summary>
        /// Digests the given protein sequence with the given DigestionOptions.
        /// </summary>
        /// <param name="sequence">protein sequence to digest</param>
        /// <param name="options">parameter on how the protein should be digested</param>
        /// <returns></returns>
        public HashSet<Peptide> digest(string sequence, DigestOptions options)
        {
            return doDigest(sequence, options);
        }

        /// <summary>
        /// This method is designed to return the nextIndex in a given sequence, if and only if the next char is not followed by a "P"
        /// </summary>
        /// <param name="sequence">the sequence to search peptide cleavage instances</param>
        /// <param name="aa">the amino acid in one letter code to split by </param>
        /// <param name="lastI">last know peptide start within the given peptide sequence</param>
        /// <returns>index of next aa within given sequence, except there is a P following the given amino acid </returns>
        protected int indexOfNextNoP(string sequence, string aa, int lastI)
        {
            int retVal = sequence.IndexOf(aa, lastI);
            // Skips any hit followed by 'P'. A hit on the last residue is kept, because nothing
            // follows it.
            while (retVal >= 0 && retVal + 1 < sequence.Length && sequence[retVal + 1].Equals('P'))
            {
                retVal = sequence.IndexOf(aa, retVal + 1);
            }
            return retVal;
        }

        /// <summary>
        /// Lets this enzyme digest the given peptide sequence and applies the given digestion options.
        /// </summary>
        /// <param name="sequence">the protein sequence to digest</param>
        /// <param name="options">the digest parameter</param>
        /// <returns></returns>
        private HashSet<Peptide> doDigest(string sequence, DigestOptions options)
        {
            HashSet<Peptide> peptideResults = null;
            // Per-thread flag, reset for each protein. addToPeptideSet sets it once any generated
            // sequence is in referencePeptides.
            proteinContainsReferencePeptide = false;

            // Start Protein digest
            if (options.IncludeSemiCleavedPeptides)
            {
                // Do semi-cleaved peptides if they are allowed
                peptideResults = doDigestWithSemiCleaved(sequence, options);
            }
            else if(options.MaxMissedCleavageSites > 0)
            {
                // perform full digest with missed cleavages
                peptideResults = doFullDigestWithMissedCleavages(sequence, options); 
            }
            else
            {
                // digest without semi-cleavage enabled
                peptideResults = doSimpleDigest(sequence, options); // digest peptides without legal cleave site at end
            }// end

            // With a reference set, a protein yielding none of the reference peptides returns an
            // empty set, even if it produced other peptides.
            if (referencePeptides != null && !proteinContainsReferencePeptide)
            {
                return new HashSet<Peptide>();
            } else
            {
                // End Protein digest
                return peptideResults;
            }
        }

        /// <summary>
        /// Performs a digestion without missCleavages and semi-cleavage enabled and returns a set of <see cref="Peptide"/> for the given protein sequence.
        /// </summary>
        /// <param name="sequence">the protein sequence to digest</param>
        /// <param name="options">the digest parameter</param>
        /// <returns></returns>
        private HashSet<Peptide> doSimpleDigest(string sequence, DigestOptions options)
        {
            Dictionary<Peptide, Peptide> peptides = new Dictionary<Peptide, Peptide>();
            // getNextIndex of xasX,xasX,xxxasX

            int lastI = 0;
            bool foundCleavage = false;
            int nextI = indexOfNextCleavageSite(sequence, lastI);
            while (nextI < sequence.Length && !foundCleavage)
            {
                // Peptide runs from lastI through nextI inclusive. For example lastI=0 and nextI=4
                // give length 5.
                int len = nextI - lastI + 1;
                // A non-positive length means no site was found (for example nextI = -1), so the
                // rest of the sequence becomes the final peptide.
                if (len <= 0)
                {
                    len = sequence.Length - lastI;
                    foundCleavage = true;
                }

                if (options.isPeptideLengthOk(len))
                {
                    // The flags mark whether the fragment touches the protein's N- or C-terminus.
                    // Sequence modifications use them.
                    this.addPeptidesIfOkWithLengthCheck(ref peptides, options, sequence.Substring(lastI, len), lastI == 0, lastI + len == sequence.Length);
                }

                lastI = nextI + 1;
                nextI = indexOfNextCleavageSite(sequence, lastI);
            }
            return new HashSet<Peptide>(peptides.Keys);
        }

        /// <summary>
        /// Performs a digestion with missCleavages and set of <see cref="Peptide"/> for the given protein sequence.
        /// </summary>
        /// <param name="sequence">protein sequence to digest</param>
        /// <param name="options">the digest parameter</param>
        /// <returns></returns>
        private HashSet<Peptide> doFullDigestWithMissedCleavages(string sequence, DigestOptions options)
        {
            Dictionary<Peptide, Peptide> peptides = new Dictionary<Peptide, Peptide>();

            // local vars
            bool stopSearch = false;
            bool hasLastCleavageSiteReached = false;
            // lastIs[k] holds the start of the fragment that ends at the current site while
            // spanning k missed sites. Slot 0 is the most recent start.
            int[] lastIs = new int[options.MaxMissedCleavageSites + 1];
            lastIs[0] = 0;
            int numMissCleaveSitesUsed = 0;

            int sequenceLength = sequence.Length;
            int nextI = indexOfNextCleavageSite(sequence, lastIs[0]);

            while (nextI < sequenceLength && !stopSearch)
            {
                int lastI = lastIs[0];
                // Emits one peptide per missed-cleavage depth, all ending at nextI.
                // hasLastCleavageSiteReached is never set, so only the iMC bound stops this loop.
                for (int iMC = 0; iMC <= numMissCleaveSitesUsed && !hasLastCleavageSiteReached; iMC++)
                {
                    int currPepLen = nextI - lastI + 1;

                    if (currPepLen <= 0) // if we reach the end with a len 0 we have found the last peptide from here
                    {
                        currPepLen = sequenceLength - lastI;
                        stopSearch = true;

                        // Zero length means the previous site was the last residue, so nothing is
                        // left to emit at this depth.
                        if (currPepLen == 0) // still try to generate the fragments above from borders of fragments, else search would finish
                        {  // if this case is reached we don't have to care about stopping the loop, because it will end anyway
                            break;
                        }
                    }

                    if (options.isPeptideLengthOk(currPepLen))
                    {
                        string newPepSeq = sequence.Substring(lastI, currPepLen);
                        this.addPeptidesIfOkWithLengthCheck(ref peptides, options, newPepSeq, lastI == 0, lastI + currPepLen == sequenceLength);
                    }

                    // shift next start peptide site downwards only if we have mc yet
                    if ((iMC + 1) < lastIs.Length)
                    {
                        int swapTmp = lastI;
                        lastI = lastIs[iMC + 1];
                        lastIs[iMC + 1] = swapTmp;
                    }
                }

                // The usable depth grows by one per site until it reaches MaxMissedCleavageSites.
                // For example, the first site yields only the plain peptide.
                if (numMissCleaveSitesUsed < options.MaxMissedCleavageSites)
                {
                    numMissCleaveSitesUsed++;
                }

                lastIs[0] = nextI + 1;                              // index of last possible startPeptide = cleav + (skip not needed, because curr iteration didn't use it as MC)
                nextI = indexOfNextCleavageSite(sequence, lastIs[0]);

            }

            return new HashSet<Peptide>(peptides.Keys);
        }

        /// <summary>
        /// Adds the given peptide to the set of Peptides if the length of the peptide is ok and applies modifictions if needed from passed modifiers.
        /// </summary>
        /// <param name="peptides">dictionary where the result should be put in</param>
        /// <param name="options">the options, holding all needed parameters for peptide creation</param>
        /// <param name="peptide">new peptide to translate to test for options entrys and put in set</param>
        /// <param name="peptideIsNTerminal">if peptide is N-terminal</param>
        /// <param name="peptideIsCTerminal">if peptide is C-terminal</param>
        private void addPeptidesIfOkWithLengthCheck(ref Dictionary<Peptide, Peptide> peptides, DigestOptions options, string peptide, bool peptideIsNTerminal, bool peptideIsCTerminal)
        {
            if (options.SequenceModifications == null || options.SequenceModifications.Count == 0)
            {
                if (options.isPeptideLengthOk(peptide.Length))
                {
                    this.addPeptidesIfOk(ref peptides, options, peptide, peptideIsNTerminal, peptideIsCTerminal);
                }
            }
            else
            {
                // Each sequence modification that applies adds its own variant. The unmodified
                // peptide is added too when KeepUnmodifiedPeptides is set or no variant passed the
                // length check.
                bool peptideRequiresModification = false;
                bool peptideModified = false;
                string currModificationString = null;
                foreach (AbstractSequenceModification currSM in options.SequenceModifications)
                {
                    peptideRequiresModification = currSM.PeptideRequiresModification(peptide, peptideIsNTerminal, peptideIsCTerminal);
                    currModificationString = null;
                    if (peptideRequiresModification)
                    {
                        currModificationString = currSM.getModifiedSequence(peptide);
                        // Length is checked on the modified string, which can differ from the
                        // peptide's length.
                        if (options.isPeptideLengthOk(currModificationString.Length))
                        {
                            this.addPeptidesIfOk(ref peptides, options, currModificationString, peptideIsNTerminal, peptideIsCTerminal);
                            peptideModified = true;
                        }
                    }
                }

                if (options.KeepUnmodifiedPeptides || !peptideModified)
                {
                    if (options.isPeptideLengthOk(peptide.Length))
                    {
                        this.addPeptidesIfOk(ref peptides, options, peptide, peptideIsNTerminal, peptideIsCTerminal);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the given peptide to the set of Peptides if the peptide is ok and applies modifictions if needed from passed modifiers.
        /// </summary>
        /// <param name="peptides">dictionary where the result should be put in</param>
        /// <param name="options">the options, holding all needed parameters for peptide creation</param>
        /// <param name="peptide">new peptide to translate to test for options entrys and put in set</param>
        /// <param name="peptideIsNTerminal">if peptide is N-terminal</param>
        /// <param name="peptideIsCTerminal">if peptide is C-terminal</param>
        private void addPeptidesIfOk(ref Dictionary<Peptide, Peptide> peptides, DigestOptions options, string peptide, bool peptideIsNTerminal, bool peptideIsCTerminal)
        {
            if (options.AminoAcidModifications == null || options.AminoAcidModifications.Count == 0)
            {
                addPeptidesIfOkNoModCheck(ref peptides, options, peptide, peptideIsNTerminal, peptideIsCTerminal);
            }
            else
            {
                List<string> modificationStrings;
                foreach (AminoAcidModification currAAMod in options.AminoAcidModifications)
                {
                    // A fixed modification yields one fully modified sequence. A variable one
                    // yields every variant returned by getModifiedSequences.
                    if (currAAMod.IsFixedModification)
                    {
                        this.addPeptidesIfOkNoModCheck(ref peptides, options, currAAMod.getModifiedSequence(peptide), peptideIsNTerminal, peptideIsCTerminal, currAAMod);
                    }
                    else
                    {
                        modificationStrings = currAAMod.getModifiedSequences(peptide);
                        foreach (string currPeptide in modificationStrings)
                        {
                            this.addPeptidesIfOkNoModCheck(ref peptides, options, currPeptide, peptideIsNTerminal, peptideIsCTerminal, currAAMod);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds the given peptide to the set of Peptides if the peptide is ok and does not use modifications.
        /// </summary>
        /// <param name="peptides">dictionary where the result should be put in</param>
        /// <param name="options">the options, holding all needed parameters for peptide creation</param>
        /// <param name="peptide">new peptide to translate to test for options entrys and put in set</param>
        /// <param name="peptideIsNTerminal">if peptide is N-terminal</param>
        /// <param name="peptideIsCTerminal">if peptide is C-terminal</param>
        /// <param name="aaMod">if there is an amino acid modification (used to change peptide sequence)</param>
        private void addPeptidesIfOkNoModCheck(ref Dictionary<Peptide, Peptide> peptides, DigestOptions options, string peptide, bool peptideIsNTerminal, bool peptideIsCTerminal, AminoAcidModification aaMod = null)
        {
            ushort[] possible_charges = null;
            double[] mhs = null;

            // One Peptide is created per charge state that falls in range. mhs[i] pairs with
            // possible_charges[i].
            if (peptide.Length > 0 && options.isInAnyMzAndMassRange(peptide, out possible_charges, out mhs))
            {
                for (int i = 0; i < possible_charges.Length; i++)
                {
                    if (aaMod == null)
                    {
                        addToPeptideSet(ref peptides, new Peptide(peptide, mhs[i], possible_charges[i], false), peptideIsNTerminal, peptideIsCTerminal);
                    }
                    else
                    {
                        // Stores the sequence with the modification's placeholder character
                        // expanded to its full string. Masses were computed on the placeholder
                        // form.
                        addToPeptideSet(ref peptides, new Peptide(peptide.Replace(aaMod.ModificationCharacter.ToString(), aaMod.FullModificationString), mhs[i], possible_charges[i], false), peptideIsNTerminal, peptideIsCTerminal);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the given Peptide to the set of peptides. If a Peptide with the same sequence and modifications is already in set the redundancy is increased.
        /// </summary>
        /// <param name="peptides">dictionary to put peptide in</param>
        /// <param name="newPep">peptide to put in set</param>
        /// <param name="peptideIsNTerminal">if peptide is N-terminal</param>
        /// <param name="peptideIsCTerminal">if peptide is C-terminal</param>
        private void addToPeptideSet(ref Dictionary<Peptide, Peptide> peptides, Peptide newPep, bool peptideIsNTerminal, bool peptideIsCTerminal)
        {
            if (referencePeptides != null)
            {
                // Only the unset-to-set transition matters: once set, the flag stays true for this
                // protein.
                proteinContainsReferencePeptide = proteinContainsReferencePeptide || referencePeptides.Contains(newPep.Sequence);
            }

            // Peptide equality decides duplicates. A repeat increases the redundancy of the first
            // stored instance rather than adding a new entry.
            if (peptides.ContainsKey(newPep))
            {
                peptides[newPep].AddRedundancy();
            }
            else
            {
                peptides[newPep] = newPep;
            }
        }

        /// <summary>
        /// Returns the number of experimentally found (detectable) cleavage sites, given the prot. sequence from which the peptide may originate and whether the peptide
        /// ends with an detectable cleavage site
        /// </summary>
        /// <param name="sequence">the sequence of the protein, the peptide may originate by</param>
        /// <param name="sequenceIsUpperCase">true if sequence is all upper-case (speeds up the process)</param>
        /// <returns></returns>
        public int getNumberOfCleavageSites(string sequence, bool sequenceIsUpperCase = false)
        {
            if (sequence != null)
            {
                if (!sequenceIsUpperCase)
                {
                    sequence = sequence.ToUpper();
                }

                int numCleavageSites = 0;
                int lastI = 0;
                bool stopSearch = false;
                int nextI = indexOfNextCleavageSite(sequence, lastI);
                // Counts fragments the same way doSimpleDigest cuts them, with no length filter.
                while (nextI < sequence.Length && !stopSearch)
                {
                    int currPepLen = nextI - lastI + 1;

                    if (currPepLen <= 0)
                    {
                        currPepLen = sequence.Length - lastI;
                        stopSearch = true;
                    }

                    if (currPepLen > 0)
                    {
                        numCleavageSites++;
                    }

                    lastI = nextI + 1;
                    nextI = indexOfNextCleavageSite(sequence, lastI);
                }

                // Fragments minus one gives the sites. For example two fragments give one internal
                // site. An empty or all-whole sequence can return 0 or less.
                return numCleavageSites - 1; // -1 because we only want cleavage sites not fragments after last site (which are none)
            }

            return 0;
        }

        /// <summary>
        /// Returns whether the given peptides contain experimentally cleaved sites inside the peptide
        /// </summary>
        /// <param name="peptide">the peptide too check for missedCleavages</param>
        /// <returns></returns>
        public bool hasMissedCleavages(string peptide)
        {
            // Counts sites inside the peptide itself, so a site at the peptide's last residue also
            // counts if a fragment follows it.
            return getNumberOfCleavageSites(peptide, false) > 0;
        }

        /// <summary>
        /// Checks in the given protein if it can contain the peptide sequence and if the protein did cleave the peptide fully at this
        /// position
        /// </summary>
        /// <param name="peptide">the peptide to check for to be full cleaved</param>
        /// <param name="proteinSeq">the full protein sequence this peptide might originate from</param>
        /// <returns></returns>
        public bool isFullyCleavedByThis(string peptide, string proteinSeq)
        {
            if (proteinSeq == null || peptide == null)
                return false;

            bool isFullyCleaved = false;
            int nextI = proteinSeq.IndexOf(peptide);
            bool currSeqHit = false;
            while (!isFullyCleaved && nextI >= 0)
            {
                // Both borders of some occurrence must be cleavage sites. Every occurrence is
                // tried until one qualifies.
                currSeqHit = isCleavageSite(nextI, proteinSeq) && isCleavageSite(nextI + peptide.Length, proteinSeq);
                isFullyCleaved = currSeqHit;
                nextI = proteinSeq.IndexOf(peptide, nextI + 1); // if not possible to fully cleave say: next hit please
            }

            return isFullyCleaved;
        }

        /// <summary>
        /// checks the given combination of peptide and proteinSequence if the given peptide is semi cleaved enough from the given protein
        /// </summary>
        /// <param name="peptide">the peptide to check</param>
        /// <param name="proteinSeq">the protein to check the peptide with</param>
        /// <returns>true if this peptide consitst of one semi cleaved sone</returns>
        public bool isSemiCleavedByThis(string peptide, string proteinSeq)
        {
            if (proteinSeq == null || peptide == null)
                return false;

            bool isSemiCleaved = false;
            for (int nextI = proteinSeq.IndexOf(peptide); !isSemiCleaved && nextI >= 0; nextI = proteinSeq.IndexOf(peptide, nextI + 1))
            {
                bool leftSemiCleave = isCleavageSite(nextI, proteinSeq);
                bool rightSemiCleave = isCleavageSite(nextI + peptide.Length, proteinSeq);
                // XOR: exactly one border cuts. Fully cleaved occurrences do not count as
                // semi-cleaved.
                isSemiCleaved = leftSemiCleave ^ rightSemiCleave;
            }

            return isSemiCleaved;
        }

        /// <summary>
        /// Combined testing methods <see cref="isFullyCleavedByThis(string, string)"/> and <see cref="isSemiCleavedByThis(string, string)"/> for conveniance.
        /// </summary>
        /// <param name="peptide"></param>
        /// <param name="proteinSeq"></param>
        /// <returns></returns>
        public bool isOfThisDigest(string peptide, string proteinSeq)
        {
            if (peptide == null || proteinSeq == null)
                return false;

            return isFullyCleavedByThis(peptide, proteinSeq) || isSemiCleavedByThis(peptide, proteinSeq);
        }

        public override string ToString()
        {
            return name + " - " + shortDescription;
        }

        /// <summary>
        /// ThreadStatic: the initialiser runs only on the first thread, so other threads start with
        /// false. Digests running on separate threads do not share the flag.
        /// </summary>
        [ThreadStatic]
        private static bool proteinContainsReferencePeptide = true; // if no reference peptides are given, then we won't check and the initial value does not metter
    }
}
