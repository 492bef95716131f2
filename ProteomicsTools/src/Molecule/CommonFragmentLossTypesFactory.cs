/*
 * Caches LossType objects for neutral losses and decides whether a loss applies to a given
 * fragment ion. A lazily created singleton builds the built-in losses from signed-term formulas:
 * H2O, NH3 and no loss as common types, and the enum's phosphoric-acid and sialic-acid variants as
 * legacy types. New losses go into a static map keyed by formula string. deltamassToChemForm maps
 * each registered loss's delta mass, as a float, to its formula string, so combined losses and
 * lookups by mass can reuse an existing formula. allowLoss looks for suitable residues within the
 * ion's span for water and ammonia, and checks the fragment boundary for modification losses.
 */
using FragLib.TransferObjects;
using ProteomicsTools.TransferObjects.SearchEngine.Modification;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace ProteomicsTools.Molecule
{
    public class CommonFragmentLossTypesFactory
    {
        /// <summary>
        /// Created by the first call to getInstance or buildInstance; the instance maps below are
        /// filled once, in its constructor.
        /// </summary>
        private static CommonFragmentLossTypesFactory instance;
        /// <summary>
        /// Static, so shared by every instance. It is keyed by the formula string the caller
        /// passed, or by CLPPIDString for combined losses.
        /// </summary>
        private static ConcurrentDictionary<string, LossType> newLossType = new ConcurrentDictionary<string, LossType>();

        private Dictionary<CommonLossTypes, LossType> commonLossTypeDictionary = new Dictionary<CommonLossTypes, LossType>();
        /// <summary>
        /// getCommonLossTypes returns only the common map, while getCommonLossType also falls back
        /// to this one.
        /// </summary>
        private Dictionary<CommonLossTypes, LossType> legacyLossTypeDictionary = new Dictionary<CommonLossTypes, LossType>();

        /// <summary>
        /// deltamassToChemForm is declared further down, but as a field initializer it already
        /// exists when this body runs. Each built-in loss is recorded there under its DeltaMass, so
        /// getNewLossType(List) and getLossType can find it by mass.
        /// </summary>
        private CommonFragmentLossTypesFactory()
        {
            commonLossTypeDictionary[CommonLossTypes.H2O] = new LossType(new ChemicalFormula("+H2+O1"), CommonLossTypes.H2O);
            deltamassToChemForm[commonLossTypeDictionary[CommonLossTypes.H2O].DeltaMass] = commonLossTypeDictionary[CommonLossTypes.H2O].LossChemicalFormulaString;
            commonLossTypeDictionary[CommonLossTypes.NH3] = new LossType(new ChemicalFormula("+H3+N1"), CommonLossTypes.NH3);
            deltamassToChemForm[commonLossTypeDictionary[CommonLossTypes.NH3].DeltaMass] = commonLossTypeDictionary[CommonLossTypes.NH3].LossChemicalFormulaString;
            commonLossTypeDictionary[CommonLossTypes.NO_LOSS] = new LossType(new ChemicalFormula(), CommonLossTypes.NO_LOSS);
            deltamassToChemForm[commonLossTypeDictionary[CommonLossTypes.NO_LOSS].DeltaMass] = commonLossTypeDictionary[CommonLossTypes.NO_LOSS].LossChemicalFormulaString;
            legacyLossTypeDictionary[CommonLossTypes.PHOSPHORIC_ACID] = new LossType(new ChemicalFormula("+H3+O4+P1"), CommonLossTypes.PHOSPHORIC_ACID);
            deltamassToChemForm[legacyLossTypeDictionary[CommonLossTypes.PHOSPHORIC_ACID].DeltaMass] = legacyLossTypeDictionary[CommonLossTypes.PHOSPHORIC_ACID].LossChemicalFormulaString;
            legacyLossTypeDictionary[CommonLossTypes.PHOSPHORIC_ACID_LW] = new LossType(new ChemicalFormula("+O4+P1"), CommonLossTypes.PHOSPHORIC_ACID_LW);
            deltamassToChemForm[legacyLossTypeDictionary[CommonLossTypes.PHOSPHORIC_ACID_LW].DeltaMass] = legacyLossTypeDictionary[CommonLossTypes.PHOSPHORIC_ACID_LW].LossChemicalFormulaString;
            legacyLossTypeDictionary[CommonLossTypes.SIALIC_ACID_LW] = new LossType(new ChemicalFormula("+H13+C8+N1+O5"), CommonLossTypes.SIALIC_ACID_LW);
            deltamassToChemForm[legacyLossTypeDictionary[CommonLossTypes.SIALIC_ACID_LW].DeltaMass] = legacyLossTypeDictionary[CommonLossTypes.SIALIC_ACID_LW].LossChemicalFormulaString;
        }

        /// <summary>
        /// Creates the instance the same way getInstance does, without returning it.
        /// </summary>
        public static void buildInstance()
        {
            if (instance == null)
            {
                instance = new CommonFragmentLossTypesFactory();
            }
        }

        public LossType[] getCommonLossTypes()
        {
            return commonLossTypeDictionary.Values.ToArray();
        }

        public static CommonFragmentLossTypesFactory getInstance()
        {
            if (instance == null)
            {
                instance = new CommonFragmentLossTypesFactory();
            }
            return instance;
        }

        public LossType getCommonLossType(CommonLossTypes clt)
        {
            LossType lt;
            if (commonLossTypeDictionary.TryGetValue(clt, out lt))
            {
                return lt;
            }
            else
            {
                if (legacyLossTypeDictionary.TryGetValue(clt, out lt))
                {
                    return lt;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Parses the string once, in either formula notation, and caches the result under that
        /// exact string; an equal formula written differently gets a separate entry.
        /// </summary>
        public LossType getNewLossType(string chemicalFormulaString)
        {
            LossType lt;
            if (!newLossType.TryGetValue(chemicalFormulaString, out lt))
            {
                lt = new LossType(new ChemicalFormula(chemicalFormulaString), CommonLossTypes.NEW_LOSS);
                deltamassToChemForm[lt.DeltaMass] = lt.LossChemicalFormulaString;
                newLossType.TryAdd(chemicalFormulaString, lt);
            }
            return lt;
        }

        /// <summary>
        /// Float keys: masses that round to the same float share one entry, and a later
        /// registration overwrites an earlier one.
        /// </summary>
        private ConcurrentDictionary<float, string> deltamassToChemForm = new ConcurrentDictionary<float, string>();

        /// <summary>
        /// Keyed by CLPPIDString, which throws for a charged formula, so only uncharged formulas
        /// reach the cache this way.
        /// </summary>
        public LossType getNewLossType(ChemicalFormula chemicalFormula, List<LossType> lossTypesToCombine)
        {
            LossType lt;
            string chemicalFormulaString = chemicalFormula.CLPPIDString;
            if (!newLossType.TryGetValue(chemicalFormulaString, out lt))
            {
                lt = new LossType(chemicalFormula, lossTypesToCombine);
                deltamassToChemForm[lt.DeltaMass] = lt.LossChemicalFormulaString;
                newLossType.TryAdd(chemicalFormulaString, lt);
            }
            return lt;
        }

        /// <summary>
        /// Caches in the same way as the string overload, keyed by the modification's
        /// TotalChemicalFormulaString.
        /// </summary>
        public LossType getNewLossType(ModificationNeutralLossType neutralLoss)
        {
            LossType lt;
            if (!newLossType.TryGetValue(neutralLoss.TotalChemicalFormulaString, out lt))
            {
                lt = new LossType(new ChemicalFormula(neutralLoss.TotalChemicalFormulaString), CommonLossTypes.NEW_LOSS);
                deltamassToChemForm[lt.DeltaMass] = lt.LossChemicalFormulaString;
                newLossType.TryAdd(neutralLoss.TotalChemicalFormulaString, lt);
            }
            return lt;
        }

        /// <summary>
        /// Drops NO_LOSS entries first, and a single remaining loss is returned unchanged.
        /// Otherwise the summed DeltaMass, as a float, selects a known formula string. If none is
        /// known, the loss formulas are added into one ChemicalFormula and cached under its
        /// CLPPIDString. For example, combining H2O and NH3 builds one formula with H5, N and O on
        /// first use, and later calls with the same summed mass reuse it.
        /// </summary>
        public LossType getNewLossType(List<LossType> lossTypesToCombine)
        {
            lossTypesToCombine = lossTypesToCombine.Where(x => x.CommonLossType != CommonLossTypes.NO_LOSS).ToList();
            if (lossTypesToCombine.Count == 1)
            {
                return lossTypesToCombine[0];
            }
            double mass = 0.0;
            foreach (LossType lt in lossTypesToCombine)
            {
                mass += lt.DeltaMass;
            }
            float hashedMass = (float)mass;
            string chemicalFormulaString;
            if(!deltamassToChemForm.TryGetValue(hashedMass, out chemicalFormulaString))
            {
                ChemicalFormula totalCf = new ChemicalFormula();
                foreach (LossType lt in lossTypesToCombine)
                {
                    totalCf.add(lt.LossChemicalFormula);
                }
                chemicalFormulaString = totalCf.CLPPIDString;
                deltamassToChemForm[hashedMass] = chemicalFormulaString;
                return getNewLossType(totalCf,lossTypesToCombine);
            }
            else
            {
                // The cached string is parsed again by the string overload, so it must be in a
                // notation that the ChemicalFormula constructor accepts.
                return getNewLossType(chemicalFormulaString);
            }
        }

        /// <summary>
        /// Only exact float matches are found. A built-in mass gives the factory's own loss type,
        /// any other the cached new loss type of its formula.
        /// </summary>
        public LossType getLossType(float deltamass)
        {
            foreach (LossType lt in commonLossTypeDictionary.Values.Concat(legacyLossTypeDictionary.Values))
            {
                if (lt.DeltaMass == deltamass) return lt;
            }
            string formula = null;
            if (!deltamassToChemForm.TryGetValue(deltamass, out formula))
            {
                return null;
            }
            return getNewLossType(formula);
        }

        public LossType getNoLossLossType()
        {
            return commonLossTypeDictionary[CommonLossTypes.NO_LOSS];
        }

        /// <summary>
        /// The built-in losses are recognised by reference against the factory's own objects. Every
        /// other loss, legacy ones included, goes to the modification check, which reads
        /// sequence[modPosInSeq] and mod, so callers must supply both for such losses.
        /// </summary>
        public bool allowLoss(LossType losstype, string sequence, IFragmentIon ion, int modPosInSeq = -1, ModificationObject mod = null)
        {
            if (losstype == commonLossTypeDictionary[CommonLossTypes.NO_LOSS])
            {
                return true;
            }
            if (losstype == commonLossTypeDictionary[CommonLossTypes.NH3])
            {
                return allowNH3Loss(sequence, ion);
            }
            if (losstype == commonLossTypeDictionary[CommonLossTypes.H2O])
            {
                return allowH2OLoss(sequence, ion);
            }
            return allowModificationSpecificLoss(sequence, ion, modPosInSeq, mod);
        }

        /// <summary>
        /// Left-side ions span the first Position residues, and other ions the last Position
        /// residues: for a 10-residue sequence and Position 3, that is indices 0 to 2 or 7 to 9.
        /// Ammonia loss is allowed when that span holds Q, N, R or H.
        /// </summary>
        private bool allowNH3Loss(string sequence, IFragmentIon ion)
        {
            bool existsNH3 = false;
            bool fromLeft = IonTypeSide.getInstance().fromLeftSide(ion.Type);
            int start = fromLeft ? 0 : sequence.Length - ion.Position;
            int end = fromLeft ? ion.Position : sequence.Length;
            for (int i = start; i < end && !existsNH3; i++)
            {
                switch (sequence[i])
                {
                    case 'Q':
                        existsNH3 = true;
                        break;
                    case 'N':
                        existsNH3 = true;
                        break;
                    case 'R':
                        existsNH3 = true;
                        break;
                    case 'H':
                        existsNH3 = true;
                        break;
                }
            }
            return existsNH3;
        }

        /// <summary>
        /// Uses the same span as allowNH3Loss; water loss is allowed when the span holds S or T.
        /// </summary>
        private bool allowH2OLoss(string sequence, IFragmentIon ion)
        {
            bool existsH2O = false;
            bool fromLeft = IonTypeSide.getInstance().fromLeftSide(ion.Type);
            int start = fromLeft ? 0 : sequence.Length - ion.Position;
            int end = fromLeft ? ion.Position : sequence.Length;

            for (int i = start; i < end && !existsH2O; i++)
            {
                switch (sequence[i])
                {
                    case 'S':
                        existsH2O = true;
                        break;
                    case 'T':
                        existsH2O = true;
                        break;
                }
            }

            return existsH2O;
        }

        /// <summary>
        /// Allowed only when the modification has site-specific losses for its residue and the
        /// ion's span ends (left side) or starts (right side) exactly at the modified residue. With
        /// the modification at index 2 of a 10-residue sequence, that means a left-side ion of
        /// Position 3 or a right-side ion of Position 8.
        /// </summary>
        private bool allowModificationSpecificLoss(string sequence, IFragmentIon ion, int modPosInSeq, ModificationObject mod)
        {
            bool allow = false;
            var site = sequence[modPosInSeq].ToString();
            if (mod.getSiteSpecificLossType(site).Count > 0)
            {
                bool isLeft = IonTypeSide.getInstance().fromLeftSide(ion.Type);
                if (ion.Position == (isLeft ? modPosInSeq + 1 : sequence.Length - modPosInSeq))
                {
                    allow = true;
                }
                else
                {
                    allow = false;
                }
            }

            return allow;
        }
    }
}
