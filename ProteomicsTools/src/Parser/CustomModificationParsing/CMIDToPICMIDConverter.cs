using System.Collections.Generic;
using ProteomicsTools.Molecule;
using ProteomicsTools.TransferObjects.SearchEngine.Modification;

namespace ProteomicsTools.Parser.CustomModificationParsing
{
    /// <summary>
    /// Turns canonical molecule ids into primary-isotope ones (PICMIDs), in which every isotope is
    /// its element's most abundant one, so the light and heavy forms of a labelled peptide share
    /// one id. Also separates labels, i.e. modifications that only exchange isotopes, from the
    /// others.
    /// </summary>
    public class CMIDToPICMIDConverter
    {
        /// <summary>
        /// True when the modification only swaps isotopes, e.g. "+13C6-C6", so its formula
        /// vanishes once the isotopes are made primary.
        /// </summary>
        public static bool isLabel(ModificationObject modification)
        {
            ChemicalFormula formula = modification == null ? null : modification.TotalChemicalFormula;
            if (formula == null || formula.CLPPIDString.Length == 0)
            {
                return false;
            }
            return formula.getPrimaryIsotopeChemicalFormula().isIsotopicLabel();
        }

        public Dictionary<string, ModificationObject> GetAllNonLabelModifications(Dictionary<string, ModificationObject> modifications)
        {
            Dictionary<string, ModificationObject> nonLabels = new Dictionary<string, ModificationObject>();
            foreach (KeyValuePair<string, ModificationObject> entry in modifications)
            {
                if (!isLabel(entry.Value))
                {
                    nonLabels[entry.Key] = entry.Value;
                }
            }
            return nonLabels;
        }

        public List<ModificationObject> GetAllNonLabelModifications(List<ModificationObject> modifications)
        {
            return modifications.FindAll(x => !isLabel(x));
        }

        /// <summary>
        /// The PICMID of every readable canonical molecule id; others are left out.
        /// </summary>
        public Dictionary<string, string> ConvertToPICMID(IEnumerable<string> cmids)
        {
            Dictionary<string, string> picmids = new Dictionary<string, string>();
            foreach (string cmid in cmids)
            {
                if (cmid == null || picmids.ContainsKey(cmid))
                {
                    continue;
                }
                try
                {
                    picmids[cmid] = new CanonicalLinearPolyPeptide(cmid).getPrimaryIsotopeCanonicalMoleculeID();
                }
                catch (System.Exception)
                {
                    // Not a canonical molecule id.
                }
            }
            return picmids;
        }
    }
}
