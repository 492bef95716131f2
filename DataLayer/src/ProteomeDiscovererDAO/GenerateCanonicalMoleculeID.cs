/*
 * Builds six position-annotated forms of a sequence from per-position modifications and labels,
 * returned through ref parameters. At each character index, mods add their titles and total
 * formulas to both annotation sets. Labels add their primary formula to the formula behind
 * picmidString and intpmid, their total formula to the one behind cmidString and intMid, and their
 * titles only to mid. A position gets a bracket only when the relevant formula's CLPPIDString is
 * non-empty; otherwise the bare character is appended.
 */
using ProteomicsTools.Molecule;
using ProteomicsTools.TransferObjects.SearchEngine.Modification;
using System;
using System.Collections.Generic;



namespace DataLayer.ProteomeDiscovererDAO {
    public class GenerateCanonicalMoleculeID {

        /// <summary>
        /// Dictionary keys are character indexes into strippedSequenceWithTerminals, and keys
        /// outside that range are never visited. The loop appends to the ref strings, so callers
        /// pass empty strings to get only the built text.
        /// </summary>
        internal static void generate(String strippedSequenceWithTerminals, Dictionary<int, List<ModificationObject>> mods, Dictionary<int, List<ModificationObject>> labels, 
                                        ref String picmidString, ref String pmid, ref String intpmid, ref String cmidString, ref String mid, ref String intMid) {

            // With nothing to annotate, every output is the plain sequence; this branch assigns
            // rather than appends.
            if ( (mods.Count == 0) && (labels.Count == 0)) {
                cmidString = strippedSequenceWithTerminals;
               
                mid = strippedSequenceWithTerminals;
                intMid = strippedSequenceWithTerminals;

                picmidString = strippedSequenceWithTerminals;
                pmid = strippedSequenceWithTerminals;
                intpmid = strippedSequenceWithTerminals;

                return;
            }

            for (int i = 0; i < strippedSequenceWithTerminals.Length; i++) {

                // Both formulas are rebuilt for each position, so nothing carries over between
                // characters.
                ChemicalFormula chemFormTypeMod = new ChemicalFormula();
                ChemicalFormula chemFormTotal = new ChemicalFormula();
                
                String clppidTypeModBuilder = string.Empty;
                String midAndPmidBuilder = string.Empty;

                //Get modifications for this position
                List<ModificationObject> modsAtpostion;
                if (mods.TryGetValue(i, out modsAtpostion)) {
                    foreach (ModificationObject iterMO in modsAtpostion) {
                        
                        chemFormTypeMod.add(iterMO.TotalChemicalFormula);
                        chemFormTotal.add(iterMO.TotalChemicalFormula);
                        if (
                                String.IsNullOrEmpty(midAndPmidBuilder)) {
                            midAndPmidBuilder = iterMO.Title;
                            
                        } else {
                            midAndPmidBuilder += GenesisEnvironmentUtil.Util.MID_MOD_SEPARATOR + iterMO.Title;
                        }
                    }
                }
                // Starts the label-inclusive title list from the mod titles, so mid lists mods
                // first and then labels, while pmid keeps only mods.
                clppidTypeModBuilder = midAndPmidBuilder;

                //Get modification labels for this position, and these (regardless of type) only make up the tmid and therefore tot
                List<ModificationObject> labelsAtPosition;
                if (labels.TryGetValue(i, out labelsAtPosition)) {
                    foreach (ModificationObject iterMO in labelsAtPosition) {
                        
                        chemFormTypeMod.add(iterMO.PrimaryChemicalFormula);
                        chemFormTotal.add(iterMO.TotalChemicalFormula);
                        if (String.IsNullOrEmpty(clppidTypeModBuilder)) {
                            clppidTypeModBuilder = iterMO.Title;
                        } else {
                            clppidTypeModBuilder += GenesisEnvironmentUtil.Util.MID_MOD_SEPARATOR + iterMO.Title;
                           
                        }
                    }
                }

                // picmidString
                if (chemFormTypeMod != null && chemFormTypeMod.CLPPIDString != null && !chemFormTypeMod.CLPPIDString.Equals("")) {
                    // Example: sequence "ABC" with one mod titled "T1" at index 1 gives pmid
                    // "AB[T1]C"; the other forms follow the same pattern with formula text or a
                    // number in the brackets.
                    picmidString += strippedSequenceWithTerminals[i] + "[" + chemFormTypeMod.CLPPIDString + "]";
                    intpmid += strippedSequenceWithTerminals[i] + "[" + string.Format("{0:0.0#}", chemFormTypeMod.ToIntMidString()) + "]";
                    pmid += strippedSequenceWithTerminals[i] + "[" +  midAndPmidBuilder + "]";
                } else {
                    picmidString += strippedSequenceWithTerminals[i];
                    pmid += strippedSequenceWithTerminals[i];
                    intpmid += strippedSequenceWithTerminals[i];
                }

                // cmidString
                if (chemFormTotal != null && chemFormTotal.CLPPIDString != null && !chemFormTotal.CLPPIDString.Equals("")) {
                    cmidString += strippedSequenceWithTerminals[i] + "[" + chemFormTotal.CLPPIDString + "]";
                    mid = mid + strippedSequenceWithTerminals[i] + "[" + clppidTypeModBuilder + "]";
                    intMid += strippedSequenceWithTerminals[i] + "[" + string.Format("{0:0.0#}", chemFormTotal.ToIntMidString()) + "]";
                } else {
                    cmidString += strippedSequenceWithTerminals[i];
                    mid += strippedSequenceWithTerminals[i];
                    intMid += strippedSequenceWithTerminals[i];
                }
            }
           
        }
    }
}
