/*
 * Describes one search-engine modification: its raw key, a regex-escaped display title, chemical
 * formulas, position type and the residues it may sit on. The sites map, keyed by residue code,
 * holds the neutral losses for each code. isActive, getTermPosition and getSiteSpecificLossType
 * all read that map or compare PositionType, ignoring case, against ModificationPositionType
 * names.
 */
using ProteomicsTools.TransferObjects.SearchEngine.Modification;
using System.Collections.Generic;
using System.ComponentModel;
using System;

namespace Genesis.TransferObjects
{
    public class Modification
    {
        private string searchEngineCode;
        private string internalCode;
        private string externalCode;
        private bool active;
        private Dictionary<String, List<ModificationNeutralLossType>> sites = new Dictionary<string, List<ModificationNeutralLossType>>();

        /// <summary>
        /// Short titles for a few well-known keys. The lookup is case-sensitive, so only these
        /// exact lowercase keys are shortened.
        /// </summary>
        public static readonly Dictionary<String, String> bgsMidHash = new Dictionary<string, string>()
        {
            { "oxidation (m)", "Ox" }, {"acetyl (protein n-term)", "NtermAc" }, {"phospho (sty)", "Ph" }, { "carbamidomethyl (c)", "CAM" }
        };

        public Modification(string key, String addChemFormula, String subtractChemFormula, String positionType, String type)
        {
            
            Key = key;
            // Example: "oxidation (m)" gives the title "Ox", while "Oxidation (M)" finds no entry
            // and keeps the key as its title.
            if (bgsMidHash.ContainsKey(key))
            {
                Title = bgsMidHash[key];
            }
            else
            {
                Title = key;
            }   
            AddChemicalFormula = addChemFormula;
            SubtractChemicalFormula = subtractChemFormula;
            PositionType = positionType;
            Type = type;
            //Required for the regex string splitton in Protein sequence.
            Title = Title.Replace("[", "\\[");
            Title = Title.Replace("]", "\\]");
            Title = Title.Replace(GenesisEnvironmentUtil.Util.MID_MOD_SEPARATOR.ToString(), @"\" + GenesisEnvironmentUtil.Util.MID_MOD_SEPARATOR);
        }

        public bool isActiveNterm()
        {
            return PositionType.Equals(ModificationPositionType.PeptideNTerm.ToString(), StringComparison.OrdinalIgnoreCase);
        }
        
        public bool isNotActiveCterm()
        {
            return PositionType.Equals(ModificationPositionType.PeptideCTerminus.ToString(), StringComparison.OrdinalIgnoreCase);
        }

        public bool isActiveCterm()
        {
            return PositionType.Equals(ModificationPositionType.PeptideCTerm.ToString(), StringComparison.OrdinalIgnoreCase);
        }


        public bool isAnywhere()
        {
            return PositionType.Equals(ModificationPositionType.Anywhere.ToString(), StringComparison.OrdinalIgnoreCase);
        }

        public bool isActiveProteinNterm()
        {
            return PositionType.Equals(ModificationPositionType.ProteinNTerm.ToString(), StringComparison.OrdinalIgnoreCase);
        }
        
        public bool isActiveProteinCterm()
        {
            return PositionType.Equals(ModificationPositionType.ProteinCTerm.ToString(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Requires the residue to be registered through addSite. Then it is active anywhere, at a
        /// peptide N-terminus when nTerm is set, or at a peptide C-terminus when cTerm is set.
        /// Otherwise a protein N-term modification is rejected, and a PeptideCTerminus modification
        /// is accepted only when cTerm is false.
        /// </summary>
        public bool isActive(string site, bool nTerm, bool cTerm)
        {
            if (sites.ContainsKey(site))
            {
                if (isAnywhere())
                {
                    return true;
                }
                else if (nTerm && isActiveNterm())
                {
                    return true;
                }
                else if (cTerm && isActiveCterm())
                {
                    return true;
                }
                //When the peptide is at the nterm of protein or cterminal of protein.
                else
                {
                    if (isActiveProteinNterm())
                    {
                        return false;
                    }
                    //Modification is not an Cterminal and peptide is at cterminal of protein then the modification is valid modification.
                    if (isNotActiveCterm() && !cTerm)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

         /// <summary>
         /// Gives the index of the terminal residue. For a 10-residue peptide an N-terminal
         /// modification gives 0 and a C-terminal one gives 9. Position types that are not terminal
         /// give -1.
         /// </summary>
         public int getTermPosition(int peptideLength)
        {
            if (isActiveNterm() ||  isActiveProteinNterm())
            {
                return 0;
            }

            if (isActiveCterm() || isActiveProteinCterm())
            {
                return peptideLength - 1;
            }
            return -1;
        }

        public List<ModificationNeutralLossType> getSiteSpecificLossType (String site)
        {
            List<ModificationNeutralLossType> numbers;
            if (sites.TryGetValue(site, out numbers))
            {
                // Returns the stored list itself, so callers that change it change the
                // modification.
                return numbers;
            }
            // An unknown site yields a fresh empty list, never null.
            return new List<ModificationNeutralLossType>();
        }

        public void addSite(String code, List<ModificationNeutralLossType> neutralLoss)
        {
            // A "-" code is stored as "_", so lookups in isActive and getSiteSpecificLossType must
            // use "_".
            if (code.Equals("-"))
            { code = "_"; }
            // Dictionary.Add throws ArgumentException if the same code is added twice.
            sites.Add(code, neutralLoss);
        }

        /**
         * raw string id from search engine
         * a2, [sty]79.9663
         * */
        [Browsable(false)]
        public string Key { get; set; }
        /**
         *  parsed name for quantselect
         **/
        public string Title { get; set; }

        [Browsable(false)]
        public string AddChemicalFormula { get; set; }

        [Browsable(false)]
        public string SubtractChemicalFormula { get; set; }
        /**
         * anywhere, peptideNTerm etc
         * */
        public string PositionType { get; set; }

        /**
         * fixed or variable search
         * */
        public string Type { get; set; }

        /**
         * search engine code
         * */
        [Browsable(false)]
        public string SearchEngineCode
        {
            get { return searchEngineCode; }
            set { searchEngineCode = value; }
        }
        /**
         * qs_analysis_mods.Ident
         * */
        [Browsable(false)]
        public string InternalCode
        {
            get { return internalCode; }
            set { internalCode = value; }
        }
        /**
         * external mod code.
         * */
        [Browsable(false)]
        public string ExternalCode
        {
            get { return externalCode; }
            set { externalCode = value; }
        }

        /**
         * mark if the modification is active based on the option selected on the gui.
         * */                                     
        [Browsable(false)]
        public bool Active
        {
            get { return active; }
            set { active = value; }
        }
    }
}
