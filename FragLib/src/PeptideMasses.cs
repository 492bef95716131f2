/*
 * Computes monoisotopic peptide masses and m/z values from sequence strings by summing residue
 * masses from an AminoAcidMasses table plus one water, then adding one proton mass per charge. The
 * string overload also reads bracketed modification formulas. Their masses are parsed once and
 * kept in a concurrent cache. An optional building-block cache holds the neutral mass of every
 * sequence up to a set length built from the proteinogenic amino acids. It is filled recursively
 * on first use and consulted by getPeptideMass on request. getInstance hands out a shared default
 * instance, and ToGenericMID rewrites a modified identifier with integer-style modification
 * masses.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using ProteomicsTools.Molecule;
using ProteomicsTools.TransferObjects.Digest;

namespace FragLib
{
    public class PeptideMasses
    {
        /// <summary>
        /// Monoisotopic atom masses. MASS_H2O below equals 2 × MASS_H + MASS_O, and MASS_C_TERM
        /// equals MASS_O + MASS_H, the hydroxyl that ends a peptide.
        /// </summary>
        public const double MASS_H = 1.00782503207;
        public const double MASS_C = 12;
        public const double MASS_N = 14.0030740048;
        public const double MASS_S = 31.972071;
        public const double MASS_O = 15.99491461956;
        public const double MASS_PROTON = 1.007276466812;
        public const double MASS_ELECTRON = 0.00054857990946;

        public const double MASS_C_TERM = 17.002739651629998;
        public const double MASS_N_TERM = MASS_H;
        public const double MASS_H2O = 18.0105646837;
        public const double MASS_P = 30.973762;
        public const double MASS_PER_CHARGE = MASS_PROTON;

        /// <summary>
        /// Fragment offsets are relative to the neutral peptide mass, with the y ion at 0. b
        /// removes water (-18.0106), and a removes water and CO (-18.0106 - 27.9949 = -46.0055). c
        /// removes water but adds NH3 (+17.0265, giving -0.9840), z removes NH3, and x adds CO
        /// minus two hydrogens (27.9949 - 2.0157 = 25.9793).
        /// </summary>
        public const double DELTA_LOSS_H20 = -18.0105646837;
        public const double DELTA_A_ION = -46.00547930326;
        public const double DELTA_B_ION = -18.010564683699997;
        public const double DELTA_C_ION = -0.9840155826899988;
        public const double DELTA_X_ION = 25.97926455542;
        public const double DELTA_Y_ION = 0;
        public const double DELTA_Z_ION = -17.026549101009998;

        /// <summary>
        /// Default longest sequence, in residues, stored in the building-block cache.
        /// </summary>
        const Int16 MAX_BUILDING_BLOCK_SIZE = 4;

        /// <summary>
        /// Copied into the amino-acid mass table only in the constructor and in setAminoAcidMasses,
        /// so a later change to this property reaches the table only at the next setAminoAcidMasses
        /// call.
        /// </summary>
        public bool reportInvalidAminoAcids { get; set; }

        private static PeptideMasses defaultInstance;
        private ConcurrentDictionary<string, double> buildingBlockMasses;
        private AminoAcidMasses aminoAcidMasses;

        /// <summary>
        /// Builds one instance with a default AminoAcidMasses on the first call; later calls return
        /// that same object.
        /// </summary>
        public static PeptideMasses getInstance() {

            if (defaultInstance == null)
            {
                defaultInstance = new PeptideMasses();
            }
            return defaultInstance;
        }

        private Int16 maxBuildingBlockSize = MAX_BUILDING_BLOCK_SIZE;

        /// <summary>
        /// With no table given, a fresh AminoAcidMasses is created; either way, invalid amino acids
        /// are reported by default.
        /// </summary>
        public PeptideMasses(AminoAcidMasses aaMasses = null)
        {
            if (aaMasses == null)
            {
                aaMasses = new AminoAcidMasses();
            }

            aminoAcidMasses = aaMasses;

            reportInvalidAminoAcids = true;
            aminoAcidMasses.reportInvalidAminoAcids = reportInvalidAminoAcids;
        }

        /// <summary>
        /// A null argument is ignored and the current table kept. A new table receives the current
        /// reportInvalidAminoAcids value, and masses already in the building-block cache are not
        /// recomputed with it.
        /// </summary>
        public void setAminoAcidMasses(AminoAcidMasses aaMasses) {

            if (aaMasses != null)
            {
                aminoAcidMasses = aaMasses;
                aminoAcidMasses.reportInvalidAminoAcids = reportInvalidAminoAcids;
            }
        }

        /// <summary>
        /// Creates and fills the cache on the first call, using the size last stored by
        /// initializeBuildingBlockMasses (4 by default). Once the dictionary exists it is returned
        /// as is, even if empty.
        /// </summary>
        public ConcurrentDictionary<string, double> getBuildingBlockMasses()
        {
            ConcurrentDictionary<string, double> rValue = null;

            if (buildingBlockMasses == null)
            {
                buildingBlockMasses = new ConcurrentDictionary<string, double>();
                initializeBuildingBlockMasses(maxBuildingBlockSize, false, false);
            }

            rValue = buildingBlockMasses;

            return rValue;
        }

        /// <summary>
        /// Records the size for later fills and optionally clears the cache. It fills the cache
        /// right away only when lazyInit is false and the cache is empty; with lazyInit true only
        /// the size and the clearing take effect.
        /// </summary>
        public void initializeBuildingBlockMasses(Int16 maxBuildingBlockSize = MAX_BUILDING_BLOCK_SIZE, bool lazyInit = true, bool clearBuildingBlocksBefore = false)
        {
            this.maxBuildingBlockSize = maxBuildingBlockSize;

            if (clearBuildingBlocksBefore && buildingBlockMasses != null)
            {
                buildingBlockMasses.Clear();
            }

            if (!lazyInit && buildingBlockMasses.Count == 0)
            {
                {
                    // Each proteinogenic one-letter code seeds a recursive walk that adds every
                    // extension of that residue.
                    for (int c = 0; c < ProteinogenicAminoAcids.proteinogenicAminoAcids.Count; c++)
                    {
                        doInitialize(ProteinogenicAminoAcids.proteinogenicAminoAcids[c].OneLetterCode.Value.ToString(), maxBuildingBlockSize);
                    }

                }
            }
        }

        public double getAminoAcidMass(char aminoAcid)
        {
            return aminoAcidMasses.getAminoAcidMass(aminoAcid);
        }

        /// <summary>
        /// Depth-first enumeration: stores the neutral mass of seq, then recurses with each
        /// proteinogenic residue appended and one level fewer. Starting from a single residue with
        /// size 4, keys of length 1 to 4 are stored, so n residues give n + n² + n³ + n⁴ entries in
        /// all.
        /// </summary>
        private void doInitialize(string seq, Int32 maxBuildingBlockSize)
        {
            if (maxBuildingBlockSize > 0)
            {
                if (!buildingBlockMasses.ContainsKey(seq))
                {
                    // Stored at charge 0 so getPeptideMass can apply any charge afterwards; the
                    // ContainsKey check skips sequences already present.
                    buildingBlockMasses[seq] = getPepMass(seq, 0); 
                }
                for (int i = 0; i < ProteinogenicAminoAcids.proteinogenicAminoAcids.Count; i++)
                {
                    doInitialize(seq + ProteinogenicAminoAcids.proteinogenicAminoAcids[i].OneLetterCode, maxBuildingBlockSize - 1);
                }
            }
        }

        /// <summary>
        /// The cache lookup matches only plain sequences no longer than the cached size, and the
        /// first lookup fills the cache. Any miss falls back to getPepMass, which also handles
        /// bracketed modifications.
        /// </summary>
        public double getPeptideMass(string peptide, UInt16 charge = 0, bool useBuildingBlocks = false)
        {
            double mass = 0;
            if (useBuildingBlocks && getBuildingBlockMasses().TryGetValue(peptide, out mass))
            {
                return applyCharge(mass, charge);
            } else
            {
                return getPepMass(peptide, charge);
            }
        }

        /// <summary>
        /// Sums residue masses on top of one water. Returns -1 when the sequence holds U or O, or
        /// when any step throws, instead of passing the exception on. Brackets are not parsed here,
        /// unlike in the string overload.
        /// </summary>
        public double getPepMass(PeptideStringSequence peptide, UInt16 charge = 0)
        {
            double mass = MASS_H2O;
            
            try
            {
                for (int i = 0; i < peptide.Length; i++)
                {
                    var curAA = peptide[i];
                    if (curAA == 'U' || curAA == 'O')
                    {
                        return -1;
                    }
                    mass += getAminoAcidMass(curAA);
                }

                return applyCharge(mass, charge);
            }
            catch (Exception)
            {
                return -1;
            }

        }

        /// <summary>
        /// Underscores are skipped. A '[' makes the helper read up to the next ']' and add that
        /// modification's mass, moving i onto the ']' so the loop resumes after it. For "AB[xyz]C",
        /// the '[' is at 2 and the ']' at 6, so "xyz" is looked up and the loop continues at 7 with
        /// 'C'. A missing ']' throws InvalidCmidParseException.
        /// </summary>
        public double getPepMass(string peptide, UInt16 charge = 0)
        {
            double mass = MASS_H2O;

            for (int i = 0; i < peptide.Length; i++)
            {
                var curAA = peptide[i];
                if (curAA == '_')
                {
                    continue;
                }
                else if (curAA == '[')
                {
                    mass += getModificationMass(peptide, i + 1, out i);
                    if (i == -1)
                    {
                        throw new InvalidCmidParseException("Missing ']' after position " + (i + 1) + " in peptide: " + peptide);
                    }
                }
                else
                {
                    mass += getAminoAcidMass(curAA);
                }
            }

            return applyCharge(mass, charge);
        }
        

        /// <summary>
        /// Adds one proton mass per charge: a neutral mass of 1000.0 at charge 2 becomes 1000.0 + 2
        /// × 1.007276466812 = 1002.014552933624. Charge 0 returns the mass unchanged.
        /// </summary>
        public static double applyCharge(double mass, UInt16 charge)
        {
            mass += MASS_PER_CHARGE * charge;
            return mass;
        }

        /// <summary>
        /// Subtracts charge proton masses from the given value, the reverse of applyCharge.
        /// </summary>
        public static double getMass(double mz, UInt16 charge)
        {
            return mz - MASS_PER_CHARGE * charge;
        }

        /// <summary>
        /// Cache keyed by the exact text between the brackets, so formulas written differently are
        /// parsed and stored separately.
        /// </summary>
        private readonly ConcurrentDictionary<string, double> _modificationMasses = new ConcurrentDictionary<string, double>();
        private readonly object MODMASS_LOCK = new object();
        private readonly object CHANGELOCK = new object();

        /// <summary>
        /// Double-checked cache: the lock-free read first avoids locking on hits, and the second
        /// check inside the lock keeps the formula from being parsed twice. The dictionary is a
        /// ConcurrentDictionary, so the lock-free read is safe during writes.
        /// </summary>
        public double getModificationMass(string modificationString)
        {
            double modificationMass = double.NaN;
            if (_modificationMasses.TryGetValue(modificationString, out modificationMass))
            {
                return modificationMass;
            }

            lock (MODMASS_LOCK)
            {
                if (_modificationMasses.TryGetValue(modificationString, out modificationMass))
                {
                    return modificationMass;
                }

                // If the mass of a formula cannot be determined, the exception leaves the method
                // before the cache write, so that formula is parsed again on the next call.
                var deltaMass = CanonicalLinearPolyPeptide.parseDeltaChemicalFormula(modificationString);
                var mass = deltaMass.getMonoisotopicMass();
                if (mass == null)
                    throw new InvalidCmidParseException("Calculating mass for [" + modificationString + "] failed.");

                // store the calculated mass
                _modificationMasses[modificationString] = mass.Value;
                modificationMass = mass.Value;
            }

            return modificationMass;
        }

        /// <param name="CMID">canonical modified identification</param>
        public string ToGenericMID(string CMID)
        {
            // Rebuilds the identifier part by part. A part ending in ']' is read as a residue
            // letter, '[', content and ']'. Its content, from index 2 up to the last character, is
            // replaced by its mass formatted with ChemicalFormula.ToIntMidString; for "M[abc]"
            // that is Substring(2, 3) = "abc". Other parts add only their first character. Any
            // exception is written to the console, and the string built so far is returned.
            string GenericMID = "";
            try
            {
                List<string> parts = CanonicalLinearPolyPeptide.identifyParts(CMID);

                for (int i = 0; i < parts.Count; i++)
                {
                    if (parts[i].EndsWith("]"))
                    {
                        string modification = parts[i].Substring(2, parts[i].Length - 3);
                        double? modMass = getModificationMass(modification);
                        GenericMID += parts[i][0] + "[" + ChemicalFormula.ToIntMidString(modMass.Value) + "]";
                    }
                    else
                    {
                        GenericMID += parts[i][0];
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            return GenericMID;
        }

        /// <summary>
        /// Reads the text from just after '[' up to the next ']' and returns its cached mass,
        /// reporting the ']' index through the out parameter. When no ']' follows, it reports -1
        /// and returns 0, which getPepMass turns into an exception.
        /// </summary>
        private double getModificationMass(string peptide, int iAfterOpeningBracket, out int iAtClosingBracket)
        {            
            iAtClosingBracket = peptide.IndexOf(']', iAfterOpeningBracket);

            if (iAtClosingBracket == -1)
            {
                return 0;
            }

            return this.getModificationMass(peptide.Substring(iAfterOpeningBracket, iAtClosingBracket - iAfterOpeningBracket));
        }

        /// <summary>
        /// The charged mass divided by charge: a neutral 1000.0 at charge 2 gives 1002.014552933624
        /// / 2 = 501.007276466812.
        /// </summary>
        public double getPepMz(string peptide, UInt16 charge)
        {
            return getPepMass(peptide, charge) / charge;
        }

        /// <summary>
        /// A -1 from getPepMass, caused by U, O or a failure, comes back as -1 divided by charge.
        /// </summary>
        public double getPepMz(PeptideStringSequence peptide, UInt16 charge)
        {
            return getPepMass(peptide, charge) / charge;
        }

    }
}
