namespace ProteomicsTools.Molecule
{
    /// <summary>
    /// One element of a linear peptide: a terminus or a residue, together with the delta formula of
    /// its modification. The N-terminus is H, the C-terminus OH, a residue its residue formula.
    /// </summary>
    public class ModifiablePolyPeptideElement
    {
        /// <summary>
        /// The residues are named by their one-letter code, so a code parses directly to a member.
        /// </summary>
        public enum EnumMPPEID
        {
            Nterm, Cterm,
            A, C, D, E, F, G, H, I, K, L, M, N, P, Q, R, S, T, V, W, Y
        }

        public ModifiablePolyPeptideElement(EnumMPPEID id, ChemicalFormula deltaChemicalFormula)
        {
            MPPEID = id;
            DeltaChemicalFormula = deltaChemicalFormula ?? new ChemicalFormula();
        }

        public EnumMPPEID MPPEID { get; private set; }

        /// <summary>
        /// The formula the modification adds (or, with negative counts, removes).
        /// </summary>
        public ChemicalFormula DeltaChemicalFormula { get; private set; }

        public bool isNTerminus()
        {
            return MPPEID == EnumMPPEID.Nterm;
        }

        public bool isCTerminus()
        {
            return MPPEID == EnumMPPEID.Cterm;
        }

        public bool isTerminus()
        {
            return isNTerminus() || isCTerminus();
        }

        public bool isAminoAcid()
        {
            return !isTerminus();
        }

        /// <summary>
        /// "_" for a terminus, the one-letter code for a residue.
        /// </summary>
        public string BasicMPPESymbolForCLPPID
        {
            get { return isTerminus() ? CanonicalLinearPolyPeptide.GENERATION_AA_TERMINUS_SYMBOL.ToString() : MPPEID.ToString(); }
        }

        /// <summary>
        /// The unmodified formula of this element.
        /// </summary>
        private ChemicalFormula getBasicChemicalFormula()
        {
            switch (MPPEID)
            {
                case EnumMPPEID.Nterm:
                    return new ChemicalFormula("H");
                case EnumMPPEID.Cterm:
                    return new ChemicalFormula("OH");
                default:
                    return ProteinogenicAminoAcids.getAminoAcid(MPPEID.ToString()[0]).PolyPeptideResidueChemicalFormula;
            }
        }

        /// <summary>
        /// The element's formula with its modification.
        /// </summary>
        public ChemicalFormula MPPEChemicalFormula
        {
            get
            {
                ChemicalFormula formula = getBasicChemicalFormula();
                formula.add(DeltaChemicalFormula);
                return formula;
            }
        }

        /// <summary>
        /// False when the modification removes more atoms of an isotope than the element holds.
        /// </summary>
        public bool isPossibleChemicalFormula()
        {
            return !MPPEChemicalFormula.hasNegativeIsotopeCounts();
        }

        public double? getMonoisotopicMass()
        {
            return MPPEChemicalFormula.getMonoisotopicMass();
        }

        /// <summary>
        /// The symbol, followed by the canonical delta in brackets when there is one, e.g. "M[+O]".
        /// </summary>
        public string CLPPIDString
        {
            get
            {
                string delta = DeltaChemicalFormula.CLPPIDString;
                if (delta.Length == 0)
                {
                    return BasicMPPESymbolForCLPPID;
                }
                return BasicMPPESymbolForCLPPID + CanonicalLinearPolyPeptide.GENERATION_OPEN_DELTA_SYMBOL + delta + CanonicalLinearPolyPeptide.GENERATION_CLOSE_DELTA_SYMBOL;
            }
        }

        /// <summary>
        /// A copy whose delta uses each element's most abundant isotope, so isotope labels drop to
        /// their unlabelled form.
        /// </summary>
        public ModifiablePolyPeptideElement getPrimaryIsotopeMPPE()
        {
            return new ModifiablePolyPeptideElement(MPPEID, DeltaChemicalFormula.getPrimaryIsotopeChemicalFormula());
        }
    }
}
