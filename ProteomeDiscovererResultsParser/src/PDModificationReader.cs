using System.Collections.Generic;
using System.Data.SQLite;
using System.Text.RegularExpressions;
using ProteomeDiscovererResultsParser.SqlLiteDAO;
using ProteomicsTools.Molecule;
using ProteomicsTools.TransferObjects.SearchEngine.Modification;

namespace ProteomeDiscovererResultsParser
{
    /// <summary>
    /// Reads the modification definitions of a Proteome Discoverer result file, keyed by the id
    /// its peptide tables refer to. The query of a file version returns one row per modification
    /// and residue: id, name, delta mass, added composition, removed composition, position code and
    /// the residue's one-letter code (null for a terminal modification).
    /// </summary>
    public abstract class PDModificationReader
    {
        /// <summary>
        /// One composition term such as "C(2)", "H(-1)", "O" or "13C(6)".
        /// </summary>
        private static readonly Regex TERM = new Regex(@"^(\d*)([A-Z][a-z]?)(?:\((-?\d+)\))?$", RegexOptions.Compiled);

        protected abstract string getModificationQuery();

        protected abstract ModificationPositionType getPositionType(int positionCode);

        /// <summary>
        /// Adds the file's modifications to the dictionary; an id already in it keeps its object
        /// and gains the sites read.
        /// </summary>
        public void loadModifications(SqliteDao dao, ref Dictionary<int, ModificationObject> modifications)
        {
            using (SQLiteDataReader reader = dao.getReader(getModificationQuery()))
            {
                while (reader.Read())
                {
                    int id = reader.GetInt32(0);
                    ModificationObject modification;
                    if (!modifications.TryGetValue(id, out modification))
                    {
                        string name = reader.GetString(1);
                        ChemicalFormula formula = parseComposition(reader.IsDBNull(3) ? "" : reader.GetString(3));
                        ChemicalFormula leavingGroup = parseComposition(reader.IsDBNull(4) ? "" : reader.GetString(4));
                        if (formula != null && leavingGroup != null)
                        {
                            formula.subtract(leavingGroup);
                        }
                        else
                        {
                            formula = null;
                        }
                        modification = new ModificationObject(name, formula != null ? formula.CLPPIDString : "", getPositionType(reader.GetInt32(5)),
                            ModificationType.Normal, (float)reader.GetDouble(2), false);
                        modification.TotalChemicalFormula = formula;
                        modification.ExternalCode = name;
                        modification.addSourceInfo(ModificationSource.PD, new ModificationSourceInfo(name, name, ModificationSource.PD));
                        modifications[id] = modification;
                    }
                    modification.addSite(reader.IsDBNull(6) ? "_" : reader.GetString(6), null);
                }
            }
        }

        /// <summary>
        /// A space-separated composition, e.g. "H(2) C(2) O" or "13C(6) 15N(2)"; a term with no
        /// count is one atom and one with no mass number is the most abundant isotope. Null when
        /// a term names no element of the isotope table.
        /// </summary>
        private static ChemicalFormula parseComposition(string composition)
        {
            ChemicalFormula formula = new ChemicalFormula();
            foreach (string term in composition.Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries))
            {
                Match match = TERM.Match(term);
                if (!match.Success)
                {
                    return null;
                }
                string symbol = match.Groups[2].Value;
                short? massNumber = match.Groups[1].Value.Length > 0 ? short.Parse(match.Groups[1].Value)
                    : Isotopes.getInstance().getMassNumberOfNaturallyMostAbundantIsotopeByPrimaryIsotopeAtomicSymbol(symbol);
                if (!massNumber.HasValue || Isotopes.getInstance().getIsotopicMassByMassNumberAndPrimaryIsotopeAtomicSymbol(massNumber.Value, symbol) == null)
                {
                    return null;
                }
                formula.add(new IsotopeCount(massNumber.Value, symbol, match.Groups[3].Success ? int.Parse(match.Groups[3].Value) : 1));
            }
            return formula;
        }
    }
}
