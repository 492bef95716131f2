/*
 * Computes theoretical fragment ion m/z values for a peptide given either as plain residues or as
 * a marked-up form bounded by '_' with bracketed modifications. The public entry points route
 * through getFragmentsNoParamCheck, which picks a parser. Each parser builds running N-side and
 * C-side neutral masses one residue at a time and calls doGetFragments for every fragment number.
 * doGetFragments either creates new FragmentIon objects for every loss type, ion type and charge
 * the options allow, or refreshes the Mz of ions already in a caller's list. Residue, modification
 * and peptide masses all come from the shared PeptideMasses instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EnvironmentVariables;
using ProteomicsTools.Molecule;
using FragLib.TransferObjects;

namespace FragLib.Fragments
{
    public class Fragmentation
    {
        PeptideMasses pMs = new PeptideMasses();
        /// <summary>
        /// Options for the list-updating getFragments overload; on that path doGetFragments takes
        /// the branch that never reads them.
        /// </summary>
        FragmentationOptions fOptions = new FragmentationOptions(ionTypes: null, lossTypes: null);

        #region Constructors
        /// <summary>
        /// Builds the PeptideMasses from aaMasses, replacing the field's initial instance; every
        /// residue, modification and peptide mass lookup below goes through it.
        /// </summary>
        public Fragmentation(AminoAcidMasses aaMasses = null)
        {
            this.pMs = new PeptideMasses(aaMasses);
        }
        #endregion
        /// <summary>
        /// Mass offset per ion type, indexed by the enum's integer value, so the array length
        /// equals the number of IonTypes members. getMz adds this offset before dividing by charge.
        /// </summary>
        private static double[] DELTA_IONTYPE_MASSES;
        #region static constructor
        static Fragmentation()
        {
            // Any member not assigned below keeps 0.0, the same as Y.
            DELTA_IONTYPE_MASSES = new double[System.Enum.GetValues(typeof(IonTypes)).Length];

            DELTA_IONTYPE_MASSES[(int)IonTypes.A] = 0.0 - 46.00547930326;

            // The B offset cancels the 18.0105646837 start value the parsers give massN, so a b
            // ion's neutral mass is just its residue sum.
            DELTA_IONTYPE_MASSES[(int)IonTypes.B] = -18.010564683699997;
            DELTA_IONTYPE_MASSES[(int)IonTypes.C] = -0.9840155826899988;
            DELTA_IONTYPE_MASSES[(int)IonTypes.X] = 25.97926455542;
            DELTA_IONTYPE_MASSES[(int)IonTypes.Y] = 0.0;

            DELTA_IONTYPE_MASSES[(int)IonTypes.Z] = -17.026549101009998;
        }
        #endregion

        /**
         * Returns a list of all possible fragments for the given peptide.
         * 
         * peptideCharge = 2 will result in singly and doubly charged b/y ions
         */
        public List<FragmentIon> getFragments(string peptide, int peptideCharge, FragmentationOptions fragmentationOptions,
                ModificationOptions modificationOptions = null)
        {
            List<FragmentIon> frgms = new List<FragmentIon>();

            // A null or empty peptide returns an empty list before the options are touched.
            if (peptide == null || peptide.Length == 0)
            {
                return frgms;
            }

            peptide = peptide.ToUpperPeptideSequence();

            // The default B and Y are added to the caller's options object itself, so they persist
            // on later calls with the same instance.
            if (fragmentationOptions.IonTypeCount == 0)
            {
                fragmentationOptions.AddIonTypes(IonTypes.B, IonTypes.Y);
            }

            // Ion charges run from 1 to peptideCharge, so a charge below 1 yields an empty list.
            getFragmentsNoParamCheck(peptide, peptideCharge, frgms, fragmentationOptions, false, modificationOptions);

            return frgms;
        }

        /**
         * Fills the given fragment list with theoretical fragments using the precursor peptide sequence and the fragments' ion type, charge, and loss type.
         */
        public List<FragmentIon> getFragments(string peptide, ref List<FragmentIon> fragmentIons, ModificationOptions modificationOptions = null)
        {
            // Works only on a non-empty list. Each ion keeps its type, position, charge and loss
            // type and gets its Mz recomputed in place; the charge argument 0 is not used on that
            // path.
            if (peptide != null && peptide.Length > 0 && fragmentIons != null && fragmentIons.Count > 0)
            {
                peptide = peptide.ToUpperPeptideSequence();

                getFragmentsNoParamCheck(peptide, 0, fragmentIons, fOptions, true, modificationOptions);
            }
            return fragmentIons;
        }

	    public List<FragmentIon> getFragmentsNoParamCheck(string peptide, int peptideCharge, FragmentationOptions fragmentationOptions, ModificationOptions modificationOptions = null)
            {
                // Skips the null check, uppercasing and default ion types of getFragments; the
                // capacity is only a sizing guess of length times selected ion types.
                List<FragmentIon> frgms = new List<FragmentIon>(peptide.Length * fragmentationOptions.IonTypeCount);
                getFragmentsNoParamCheck(peptide, peptideCharge, frgms, fragmentationOptions, false, modificationOptions);
                return frgms;
            }

        public string ToGenericMID(string CMID)
        {
            return this.pMs.ToGenericMID(CMID);
        }

        public double getPepMass(string peptide, ushort charge)
        {
            return this.pMs.getPepMass(peptide, charge);
        }

        #region private methods
        private void getFragmentsNoParamCheck(string peptide, int peptideCharge, List<FragmentIon> frgms,
            FragmentationOptions fragmentationOptions, bool useGivenFragmentListInsteadOfOptions, ModificationOptions modificationOptions)
        {
            // A peptide that starts with '_' and ends with '_' or ']' (a C-terminal modification
            // after the closing underscore) goes to the marked-up parser; anything else is read as
            // bare residues.
            if (peptide[0] == '_' && (peptide[peptide.Length - 1]=='_' || peptide[peptide.Length-1] ==']'))
            {
                getFragmentsFromCmid(ref peptide, peptideCharge, fragmentationOptions, modificationOptions, ref frgms, ref useGivenFragmentListInsteadOfOptions);
            }
            else
            {
                getFragmentsFromStrippedSequence(peptide, peptideCharge, fragmentationOptions, modificationOptions, frgms, useGivenFragmentListInsteadOfOptions);
            }
        }

        /// <summary>
        /// Walks p from the left and s from the right at once, so each iteration adds one residue
        /// with its modifications to _massN and one to _massC. Trace for _ABC_: n=1 adds A and C;
        /// n=2 adds B on both sides and sets half to 3 because q equals s; n=3 adds C and A and
        /// marks the last fragment because half equals n. The loop then stops because p reaches the
        /// trailing '_'.
        /// </summary>
        private void getFragmentsFromCmid(ref string peptide, int peptideCharge, FragmentationOptions options, ModificationOptions modificationOptions, ref List<FragmentIon> frgms,
            ref bool useGivenFragmentListInsteadOfOptions)
        {
            double _massN = 18.0105646837;
            double _massC = 18.0105646837;
            int n = 0;
            bool isLastFragmentNum = false;
            bool is_nEqual_cFragmentNum = false;
            int half = 0;
            int q = 0;
            string modBuf = "";
            try
            {
                for (int p = 0, s = peptide.Length - 1; p < peptide.Length - 1; p++)
                {
                    /* is n-direction modification? */
                    TryMovePnterNtoCdirection(peptide, ref p, ref _massN, 0, ref modBuf);
                    /* is valid aminoacid? */
                    if (p < peptide.Length)
                    {
                        _massN += this.pMs.getAminoAcidMass(peptide[p]);
                        q = p;
                        /* is n-direction modification? */
                        TryMovePnterNtoCdirection(peptide, ref p, ref _massN, 1, ref modBuf);

                        /* is c-direction modification? */
                        TryMovePntrCtoNDirection(peptide, ref s, ref _massC, 0, ref modBuf);
                        _massC += this.pMs.getAminoAcidMass(peptide[s]);

                        n++;
                        // half is fixed once the pointers meet (odd residue count) or cross (even
                        // residue count) and then equals the residue count, which identifies the
                        // full-length fragment.
                        if (!is_nEqual_cFragmentNum)
                        {
                            if (q == s)
                            {//odd
                                half = n * 2 - 1;//for odd;
                                is_nEqual_cFragmentNum = true;
                            }
                            else if (q > s)
                            {//even
                                half = (n - 1) * 2;
                                is_nEqual_cFragmentNum = true;
                            }
                        }
                        if (is_nEqual_cFragmentNum)
                        {
                            isLastFragmentNum = half == n;
                        }

                        this.doGetFragments(frgms, options, modificationOptions, peptideCharge, _massN, _massC, n, isLastFragmentNum, useGivenFragmentListInsteadOfOptions);
                    }
                    s--;
                }
            }
            catch (InvalidAminoAcidException e)
            {
                // Rethrows with the whole marked-up peptide in the message and keeps the
                // residue-level error as the inner exception.
                throw new InvalidAminoAcidException("The given peptide ('" + peptide +
                        "') contains an invalid amino acid.", e);
            }
        }

        /// <summary>
        /// With shift 0, before a residue, it skips a leading '_', consumes a '[...]' block and
        /// leaves i on the residue after ']'. With shift 1, after a residue, it consumes a block
        /// that starts at i+1 and leaves i on ']', so the caller's p++ moves past it. The bracket
        /// text is looked up as a modification mass and added to mnN.
        /// </summary>
        private void TryMovePnterNtoCdirection(string peptide, ref int i, ref double mnN, int shift, ref string modBuf)
        {
            if (peptide[i] == '_')
            {
                i++;
            }
            if (peptide[i + shift] == '[')
            {//is n-direction modification?
                modBuf = "";
                if (shift > 0)
                { //except start
                    i++;
                }
                while (peptide[++i] != ']')
                {
                    modBuf += peptide[i];
                }
                if (shift == 0)
                {//except start
                    i++;
                }
                mnN += this.pMs.getModificationMass(modBuf);
            }
        }

        /// <summary>
        /// Moves j leftward over a trailing '_' and over any '[...]' block ending at j, adds that
        /// modification mass to mnC, and stops on the residue before it. The recursion handles a
        /// block found after stepping over '_', so a terminal block after the underscore and a
        /// block on the last residue are both consumed.
        /// </summary>
        private void TryMovePntrCtoNDirection(string peptide, ref int j, ref double mnC, int shift, ref string modBuf)
        {
            if (peptide[j] == '_')
            {
                j--;
            }
            if (peptide[j] == ']')
            {	//is c-direction modification?
                modBuf = "";
                while (peptide[--j] != '[')
                {
                    modBuf = peptide[j] + modBuf;
                }
                j--;
                mnC += this.pMs.getModificationMass(modBuf);
            }
            if (peptide[j] == '_')
            {
                --j;
            }
            if (peptide[j] == ']')
            {
                TryMovePntrCtoNDirection(peptide, ref j, ref mnC, shift, ref modBuf);
            }
        }

        private void getFragmentsFromStrippedSequence(string peptide, int peptideCharge, FragmentationOptions options, ModificationOptions modificationOptions,
            List<FragmentIon> frgms, bool useGivenFragmentListInsteadOfOptions)
        {
            // Both sides start from 18.0105646837, and fragment n adds the n-th residue from each
            // end. For ACK, n=1 gives A and K, n=2 gives AC and CK, and n=3 gives the whole
            // peptide, which is the last fragment.
            double massN = 18.0105646837;
            double massC = 18.0105646837;

            int maxFragmentNumber = peptide.Length;

            for (int n = 1; n <= maxFragmentNumber; n++)
            {
                try
                {
                    massN += this.pMs.getAminoAcidMass(peptide[n - 1]);
                    massC += this.pMs.getAminoAcidMass(peptide[peptide.Length - n]);
                    this.doGetFragments(frgms, options, modificationOptions, peptideCharge, massN, massC, n, n == peptide.Length, useGivenFragmentListInsteadOfOptions);
                }
                catch (InvalidAminoAcidException e)
                {
                    throw new InvalidAminoAcidException("The given peptide ('" + peptide +
                            "') contains an invalid amino acid.", e);
                }
            }
        }

        private void doGetFragments(List<FragmentIon> frgms, FragmentationOptions options, ModificationOptions modificationOptions, int peptideCharge,
            double massN, double massC, int fragmentNr, bool isLastFragment, bool useGivenFragmentListInsteadOfOptions)
        {
            // List mode ignores options, so every position, including the full-length one, is
            // refreshed.
            if (useGivenFragmentListInsteadOfOptions)
            {
                doGetFragments(frgms, massN, massC, fragmentNr, isLastFragment);
                return;
            }
            // The full-length fragment is produced only when options.allowPrecursorIon is set.
            if (isLastFragment)
            {
                if (options.allowPrecursorIon)
                {
                    doGetFragments(frgms, options, modificationOptions, peptideCharge, massN, massC, fragmentNr, isLastFragment);
                    return;
                }
                else
                {
                    return;
                }
            }
            doGetFragments(frgms, options, modificationOptions, peptideCharge, massN, massC, fragmentNr, isLastFragment);
        }

        public double getPepMz(string cmid, ushort charge)
        {
            return this.pMs.getPepMz(cmid, charge);
        }

        // use all options
        private void doGetFragments(List<FragmentIon> frgms, FragmentationOptions options,
            ModificationOptions modificationOptions, int peptideCharge, double baseMassN,
            double baseMassC, int fragmentNr, bool isLastFragment)
        {
            // Positions beyond MaxFragmentNumber add nothing, and for them the modification loss
            // lookup below is never called.
            if (fragmentNr > options.MaxFragmentNumber)
            {
                return;
            }
            List<LossType> lossTypes;

            // Loss types tied to modified positions come first, keyed by formula string with their
            // side. Every option loss type is then added with BOTH_SIDE, overwriting any
            // modification entry with the same formula.
            Dictionary<string, LossTypeWithDirection> numberSpecificLossTypeDict = new Dictionary<string, LossTypeWithDirection>();
            if (modificationOptions != null)
            {
                numberSpecificLossTypeDict = modificationOptions.getFragmentNumberSpecificLossType(fragmentNr);
            }
            lossTypes = new List<LossType>(numberSpecificLossTypeDict.Count + options.LossTypes.Length);
            lossTypes.AddRange(numberSpecificLossTypeDict.Values.Select(x => x.lType));
            foreach (var x in options.LossTypes)
            {
                numberSpecificLossTypeDict[x.LossChemicalFormulaString] = new LossTypeWithDirection(x, FragmentDirection.BOTH_SIDE);
                lossTypes.Add(x);
            }
            int lossTypesCount = lossTypes.Count;

            IonTypeSide its = IonTypeSide.getInstance();

            for (int j = 0; j < lossTypesCount; j++)
            {
                LossType lossType = lossTypes[j];
                // The side recorded for this loss is checked for each ion type by IonTypeSide
                // below.
                FragmentDirection direction = numberSpecificLossTypeDict[lossType.LossChemicalFormulaString].direction;
                double massN = getMassAfterLoss(baseMassN, lossType);
                double massC = getMassAfterLoss(baseMassC, lossType);
                foreach (IonTypes ionType in options.SelectedIons)
                {
                    // X, Y and Z ions are built on the C-side mass; A, B and C ions on the N-side
                    // mass.
                    double mass = ionType == IonTypes.Y || ionType == IonTypes.X || ionType == IonTypes.Z ? massC : massN;

                    for (ushort charge = 1; charge <= peptideCharge; charge++)
                    {
                        // C and X ions are skipped on the full-length fragment.
                        if (isLastFragment && (ionType == IonTypes.C || ionType == IonTypes.X))
                        {
                            continue;
                        }
                        if (!its.validForGivenDirection(ionType, direction))
                        {
                            continue;
                        }
                        //calculate selected ion type fragment mz value, add to fragment list
                        double mzValue = getMz(mass, ionType, charge);
                        // Only ions inside the inclusive m/z window of the options are kept.
                        if (options.isInMzRange(mzValue))
                        {
                            frgms.Add(new FragmentIon(ionType, fragmentNr, mzValue, charge, lossType));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates every ion whose Position equals fragmentNr from that position's masses, its own
        /// loss type and its own charge. Ions at other positions wait for their own call, so one
        /// pass over all positions refreshes the whole list.
        /// </summary>
        private void doGetFragments(List<FragmentIon> frgms, double baseMassN, double baseMassC,
            int fragmentNr, bool isLastFragment)
        {
            double massN;
            double massC;
            foreach (FragmentIon frgm in frgms)
            {

                if (fragmentNr != frgm.Position)
                {
                    //only calculate ion types at current position.
                    continue;
                }
                massN = getMassAfterLoss(baseMassN, frgm.LossType);
                massC = getMassAfterLoss(baseMassC, frgm.LossType);

                switch (frgm.Type) {
                    case IonTypes.A:
                        frgm.Mz = getMz(massN, IonTypes.A, frgm.Charge);
                        break;
                    case IonTypes.B:
                        frgm.Mz = getMz(massN, IonTypes.B, frgm.Charge);
                        break;
                    case IonTypes.C:
                        // C and X on the full-length fragment have no value and get NaN, as do
                        // unknown ion types below.
                        if (isLastFragment)
                        {
                            frgm.Mz = double.NaN;
                        }
                        else
                        {
                            frgm.Mz = getMz(massN, IonTypes.C, frgm.Charge);
                        }
                        break;
                    case IonTypes.X:
                        if (isLastFragment)
                        {
                            frgm.Mz = double.NaN;
                        }
                        else
                        {
                            frgm.Mz = getMz(massC, IonTypes.X, frgm.Charge);
                        }
                        break;
                    case IonTypes.Y:
                        frgm.Mz = getMz(massC, IonTypes.Y, frgm.Charge);
                        break;
                    case IonTypes.Z:
                        frgm.Mz = getMz(massC, IonTypes.Z, frgm.Charge);
                        break;
                    default:
                        frgm.Mz = double.NaN;
                        break;
                }
            }

        }

        public static double getMassAfterLoss(double neutralFragmentMass, LossType lossType)
        {
            return neutralFragmentMass - lossType.DeltaMass;
        }

        /// <summary>
        /// Adds the ion-type offset, divides by charge and then adds 1.007276466812 once. Example:
        /// a Y fragment of neutral mass 1000 at charge 2 gives 500 + 1.007276466812 =
        /// 501.007276466812.
        /// </summary>
        private double getMz(double fragmentMass, IonTypes ionType, ushort charge)
        {
            fragmentMass += DELTA_IONTYPE_MASSES[(int)ionType];
            return fragmentMass / charge + 1.007276466812;
        }

        /// <summary>
        /// Public form that applies the loss first, for callers holding a neutral fragment mass.
        /// </summary>
        public double getMz(double fragmentMass, IonTypes ionType, ushort charge, LossType lType)
        {
            return getMz(getMassAfterLoss(fragmentMass, lType), ionType, charge);
        }
        #endregion
    }
}
