using System.Collections.Generic;
using System.Text;
using ProteomicsTools.Molecule;
using ProteomicsTools.TransferObjects.SearchEngine.Modification;

namespace ProteomicsTools.Parser.CustomModificationParsing
{
    /// <summary>
    /// Rewrites modified sequences by looking their modifications up in a map from modification
    /// key ("M[Oxidation]", or "M[+O]" for a map keyed by formula) to repository modification.
    /// The format decides the output: the canonical molecule id with summed delta formulas
    /// ("_PEPM[+O]TIDE_"), the same with isotopes made primary, the id with rounded masses
    /// ("_PEPM[+16]TIDE_"), or the sequence with modification titles ("_PEPM[Oxidation]TIDE_").
    /// A sequence that cannot be read or names an unmapped modification is left out of the result.
    /// </summary>
    public class CMIDBuilder
    {
        public enum ConvertionFormat
        {
            /// <summary>
            /// Canonical molecule id.
            /// </summary>
            Default,
            CanonicalCMID,
            Mascot,
            FromMigraineSequenceFormat,
            KEEP,

            /// <summary>
            /// Canonical molecule id with the isotopes of every delta made primary, i.e. without
            /// heavy labels.
            /// </summary>
            Quantitation,

            /// <summary>
            /// Rounded delta masses.
            /// </summary>
            Short,
            Spectrum,
            INTMIDS,

            /// <summary>
            /// Modification titles.
            /// </summary>
            PICMID,
            FromCMIDowlSyntax,
            MIDS
        }

        private readonly Dictionary<string, ModificationObject> modifications;
        private readonly bool isCMIDSyntax;
        private readonly CustomModifiedSequenceParser parser = new CustomModifiedSequenceParser();

        /// <summary>
        /// With isCMIDSyntax the names in brackets are delta formulas as in canonical molecule ids;
        /// a formula missing from the map is then used as it is.
        /// </summary>
        public CMIDBuilder(Dictionary<string, ModificationObject> modifications, ConvertionFormat format, bool isCMIDSyntax)
        {
            this.modifications = modifications ?? new Dictionary<string, ModificationObject>();
            this.isCMIDSyntax = isCMIDSyntax;
            Format = format;
        }

        public ConvertionFormat Format { get; set; }

        public Dictionary<string, string> ConvertToCMID(IEnumerable<string> sequences)
        {
            Dictionary<string, ParsingResult> parsingResults = new Dictionary<string, ParsingResult>();
            return ConvertToCMID2(sequences, ref parsingResults);
        }

        /// <summary>
        /// Also puts the parsing result of every sequence into parsingResults, with ModObject set
        /// on each mapped modification.
        /// </summary>
        public Dictionary<string, string> ConvertToCMID2(IEnumerable<string> sequences, ref Dictionary<string, ParsingResult> parsingResults)
        {
            if (parsingResults == null)
            {
                parsingResults = new Dictionary<string, ParsingResult>();
            }
            Dictionary<string, string> converted = new Dictionary<string, string>();
            foreach (string sequence in sequences)
            {
                if (sequence == null || converted.ContainsKey(sequence))
                {
                    continue;
                }
                ParsingResult result = parser.Parse(sequence);
                parsingResults[sequence] = result;
                string id = convert(result);
                if (id != null)
                {
                    converted[sequence] = id;
                }
            }
            return converted;
        }

        private string convert(ParsingResult result)
        {
            if (result.HasFatalError)
            {
                return null;
            }
            int count = result.StrippedCMID.Length;
            ChemicalFormula[] deltas = new ChemicalFormula[count];
            double[] masses = new double[count];
            List<string>[] titles = new List<string>[count];
            bool allFormulas = true;
            foreach (ParsedModification mod in result.Modifications)
            {
                ModificationObject mo;
                ChemicalFormula formula = null;
                string title;
                double mass;
                if (modifications.TryGetValue(mod.ModificationKey, out mo))
                {
                    mod.ModObject = mo;
                    formula = mo.TotalChemicalFormula;
                    title = mo.Title;
                    mass = formula == null ? mo.mass : formula.getMonoisotopicMass().GetValueOrDefault();
                }
                else if (isCMIDSyntax && ChemicalFormula.isValid(mod.Name))
                {
                    formula = new ChemicalFormula(mod.Name);
                    title = mod.Name;
                    mass = formula.getMonoisotopicMass().GetValueOrDefault();
                }
                else
                {
                    return null;
                }
                if (formula == null)
                {
                    allFormulas = false;
                }
                else
                {
                    if (deltas[mod.Position] == null)
                    {
                        deltas[mod.Position] = new ChemicalFormula();
                    }
                    deltas[mod.Position].add(formula);
                }
                masses[mod.Position] += mass;
                if (titles[mod.Position] == null)
                {
                    titles[mod.Position] = new List<string>();
                }
                titles[mod.Position].Add(title);
            }

            StringBuilder sb = new StringBuilder();
            switch (Format)
            {
                case ConvertionFormat.Short:
                case ConvertionFormat.Spectrum:
                case ConvertionFormat.INTMIDS:
                    for (int i = 0; i < count; i++)
                    {
                        sb.Append(result.StrippedCMID[i]);
                        if (titles[i] != null)
                        {
                            sb.Append('[').Append(ChemicalFormula.ToIntMidString(masses[i])).Append(']');
                        }
                    }
                    return sb.ToString();
                case ConvertionFormat.PICMID:
                case ConvertionFormat.FromCMIDowlSyntax:
                case ConvertionFormat.MIDS:
                    for (int i = 0; i < count; i++)
                    {
                        sb.Append(result.StrippedCMID[i]);
                        if (titles[i] != null)
                        {
                            sb.Append('[').Append(string.Join(",", titles[i])).Append(']');
                        }
                    }
                    return sb.ToString();
                default:
                    if (!allFormulas)
                    {
                        return null;
                    }
                    for (int i = 0; i < count; i++)
                    {
                        sb.Append(result.StrippedCMID[i]);
                        string delta = deltas[i] == null ? "" : deltas[i].CLPPIDString;
                        if (delta.Length > 0)
                        {
                            sb.Append('[').Append(delta).Append(']');
                        }
                    }
                    try
                    {
                        CanonicalLinearPolyPeptide clpp = new CanonicalLinearPolyPeptide(sb.ToString());
                        return Format == ConvertionFormat.Quantitation ? clpp.getPrimaryIsotopeCanonicalMoleculeID() : clpp.CLPPIDString;
                    }
                    catch (System.Exception)
                    {
                        // A delta that removes more than the residue holds makes no molecule.
                        return null;
                    }
            }
        }
    }
}
