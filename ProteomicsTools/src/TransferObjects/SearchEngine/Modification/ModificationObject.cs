using ProteomicsTools.Molecule;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ProteomicsTools.TransferObjects.SearchEngine.Modification
{
    /// <summary>
    /// A modification definition of the modification repository: a title, the delta formula and
    /// mass, where in a peptide it may sit, the sites (residue letters, "_" for a terminus, "X" for
    /// any residue) with their neutral losses and diagnostic peaks, and the names it goes by
    /// (synonyms, user names, categories, source keys). Stored with binary serialisation.
    /// </summary>
    [Serializable]
    public class ModificationObject
    {
        private string totalChemicalFormulaString;
        private ChemicalFormula totalChemicalFormula;
        private Dictionary<string, SiteInfo> sites = new Dictionary<string, SiteInfo>();
        private HashSet<string> synonyms = new HashSet<string>();
        private HashSet<string> userNames = new HashSet<string>();
        private HashSet<string> categories = new HashSet<string>();
        private HashSet<string> expandedSynonyms = new HashSet<string>();
        private Dictionary<ModificationSource, ModificationSourceInfo> sources = new Dictionary<ModificationSource, ModificationSourceInfo>();
        private bool editable;

        /// <summary>
        /// Monoisotopic delta mass.
        /// </summary>
        public float mass;

        /// <summary>
        /// Whether other modifications may still be placed on a position this one takes.
        /// </summary>
        public bool cumulative;

        /// <summary>
        /// A definition read from another program; a standard one cannot be edited.
        /// </summary>
        public ModificationObject(string title, string addChemicalFormula, string subtractChemicalFormula, ModificationPositionType positionType, ModificationType type, bool isStandard = false)
        {
            ChemicalFormula cf = new ChemicalFormula(addChemicalFormula ?? "");
            cf.subtract(subtractChemicalFormula ?? "");
            init(title, cf.CLPPIDString, positionType, type, (float)cf.getMonoisotopicMass().GetValueOrDefault(), !isStandard);
            totalChemicalFormula = cf;
        }

        /// <summary>
        /// The formula text is kept as given and parsed on first use of TotalChemicalFormula; text
        /// that is no formula (e.g. a bare mass) leaves TotalChemicalFormula null.
        /// </summary>
        public ModificationObject(string title, string totalChemicalFormula, ModificationPositionType positionType, ModificationType type, float mass, bool isEditable)
        {
            init(title, totalChemicalFormula, positionType, type, mass, isEditable);
        }

        private void init(string title, string totalChemicalFormula, ModificationPositionType positionType, ModificationType type, float mass, bool isEditable)
        {
            Title = title;
            totalChemicalFormulaString = totalChemicalFormula;
            PositionType = positionType;
            Type = type;
            this.mass = mass;
            editable = isEditable;
        }

        public string Title { get; set; }

        public ModificationPositionType PositionType { get; set; }

        public ModificationType Type { get; set; }

        public DateTime LastUsed { get; set; }

        /// <summary>
        /// The name of the modification in the program it was read from.
        /// </summary>
        public string ExternalCode { get; set; }

        public string TotalChemicalFormulaString
        {
            get { return totalChemicalFormulaString; }
            set
            {
                totalChemicalFormulaString = value;
                totalChemicalFormula = null;
            }
        }

        public ChemicalFormula TotalChemicalFormula
        {
            get
            {
                if (totalChemicalFormula == null && !string.IsNullOrEmpty(totalChemicalFormulaString) && ChemicalFormula.isValid(totalChemicalFormulaString))
                {
                    totalChemicalFormula = new ChemicalFormula(totalChemicalFormulaString);
                }
                return totalChemicalFormula;
            }
            set { totalChemicalFormula = value; }
        }

        /// <summary>
        /// The delta with every isotope mapped onto its element's most abundant one, so a heavy
        /// label becomes empty.
        /// </summary>
        public ChemicalFormula PrimaryChemicalFormula
        {
            get
            {
                ChemicalFormula cf = TotalChemicalFormula;
                return cf == null ? new ChemicalFormula() : cf.getPrimaryIsotopeChemicalFormula();
            }
        }

        /// <summary>
        /// True when the modification adds to others on its position (see cumulative), so it does
        /// not count as a modification of its own.
        /// </summary>
        public bool isCumulativeTotalChemForm()
        {
            return cumulative;
        }

        public bool isEditable()
        {
            return editable;
        }

        #region sites

        /// <summary>
        /// The held dictionary of site to site info, not a copy.
        /// </summary>
        public Dictionary<string, SiteInfo> getSites()
        {
            return sites;
        }

        public Dictionary<string, SiteInfo> getCloneOfSites()
        {
            Dictionary<string, SiteInfo> copy = new Dictionary<string, SiteInfo>();
            foreach (KeyValuePair<string, SiteInfo> site in sites)
            {
                copy[site.Key] = site.Value == null ? new SiteInfo() : site.Value.clone();
            }
            return copy;
        }

        public void addSiteInfo(string site, SiteInfo siteInfo)
        {
            sites[site] = siteInfo ?? new SiteInfo();
        }

        /// <summary>
        /// A site already held gets the losses added to its own.
        /// </summary>
        public void addSite(string site, List<ModificationNeutralLossType> neutralLosses)
        {
            SiteInfo info;
            if (!sites.TryGetValue(site, out info) || info == null)
            {
                info = new SiteInfo();
                sites[site] = info;
            }
            if (neutralLosses != null)
            {
                foreach (ModificationNeutralLossType loss in neutralLosses)
                {
                    info.addNeutralLoss(loss);
                }
            }
        }

        /// <summary>
        /// The losses of the site, or of the any-residue site "X"; empty when there are none.
        /// </summary>
        public List<ModificationNeutralLossType> getSiteSpecificLossType(string site)
        {
            SiteInfo info;
            if ((sites.TryGetValue(site, out info) || sites.TryGetValue("X", out info)) && info != null)
            {
                return info.getNeutralLoss();
            }
            return new List<ModificationNeutralLossType>();
        }

        /// <summary>
        /// The losses of all sites, each formula once.
        /// </summary>
        public List<ModificationNeutralLossType> getAllNeutralLossTypes()
        {
            Dictionary<string, ModificationNeutralLossType> all = new Dictionary<string, ModificationNeutralLossType>();
            foreach (SiteInfo info in sites.Values)
            {
                if (info == null)
                {
                    continue;
                }
                foreach (ModificationNeutralLossType loss in info.getNeutralLoss())
                {
                    string key = loss.TotalChemicalFormulaString ?? "";
                    if (!all.ContainsKey(key))
                    {
                        all[key] = loss;
                    }
                }
            }
            return all.Values.ToList();
        }

        #endregion

        #region position rules

        private bool isSite(string site)
        {
            return sites.ContainsKey(site) || sites.ContainsKey("X");
        }

        /// <summary>
        /// Whether the modification applies to the element at index of a sequence written with
        /// its termini, e.g. "_PEPTIDE_": index 0 is the N-terminus, 1 the first residue. site is
        /// the letter at index. The protein flags tell whether the peptide starts or ends its
        /// protein.
        /// </summary>
        public bool isActive(string site, bool isNterm, bool isCterm, bool isProteinNterm, bool isProteinCterm, int index, string sequenceWithTerminals)
        {
            if (!isSite(site))
            {
                return false;
            }
            int last = sequenceWithTerminals == null ? -1 : sequenceWithTerminals.Length - 2;
            bool atN = isNterm || index == 1;
            bool atC = isCterm || (last > 0 && index == last);
            switch (PositionType)
            {
                case ModificationPositionType.AnyNTerm:
                    return atN;
                case ModificationPositionType.AnyCTerm:
                    return atC;
                case ModificationPositionType.ProteinNTerm:
                    return atN && isProteinNterm;
                case ModificationPositionType.ProteinCTerm:
                    return atC && isProteinCterm;
                case ModificationPositionType.NotCTerm:
                    return !atC;
                case ModificationPositionType.NotNTerm:
                    return !atN;
                case ModificationPositionType.NotTerm:
                    return !atN && !atC;
                case ModificationPositionType.AnyTerm:
                    return atN || atC;
                default:
                    return true;
            }
        }

        public bool isActiveNterm()
        {
            return PositionType == ModificationPositionType.AnyNTerm;
        }

        public bool isActiveProteinNterm()
        {
            return PositionType == ModificationPositionType.ProteinNTerm;
        }

        public bool isActiveCterm()
        {
            return PositionType == ModificationPositionType.AnyCTerm || PositionType == ModificationPositionType.ProteinCTerm;
        }

        /// <summary>
        /// True for the types that may sit inside the peptide, i.e. all but the terminal ones.
        /// </summary>
        public bool isNotActiveCterm()
        {
            return PositionType == ModificationPositionType.Anywhere || PositionType == ModificationPositionType.NotCTerm
                || PositionType == ModificationPositionType.NotNTerm || PositionType == ModificationPositionType.NotTerm;
        }

        public bool isAnywhere()
        {
            return PositionType == ModificationPositionType.Anywhere;
        }

        /// <summary>
        /// The index of the terminus this modification takes in a sequence written with its
        /// termini: 0 for an N-terminal one, sequenceLength + 1 for a C-terminal one, -1 otherwise.
        /// </summary>
        public int getTermPosition(int sequenceLength)
        {
            if (PositionType == ModificationPositionType.AnyNTerm || PositionType == ModificationPositionType.ProteinNTerm)
            {
                return 0;
            }
            if (isActiveCterm())
            {
                return sequenceLength + 1;
            }
            return -1;
        }

        #endregion

        #region names

        public HashSet<string> Synonyms
        {
            get { return synonyms; }
        }

        public HashSet<string> Categories
        {
            get { return categories; }
        }

        public HashSet<string> getUserNames()
        {
            return userNames;
        }

        public void addSynonym(string synonym)
        {
            synonyms.Add(synonym);
        }

        public void addSynonyms(List<string> newSynonyms)
        {
            synonyms.UnionWith(newSynonyms);
        }

        public void removeSynonym(string synonym)
        {
            synonyms.Remove(synonym);
        }

        public void addUserName(string userName)
        {
            userNames.Add(userName);
        }

        public void removeUserName(string userName)
        {
            userNames.Remove(userName);
        }

        public void addCategory(string category)
        {
            categories.Add(category);
        }

        public void removeCategory(string category)
        {
            categories.Remove(category);
        }

        public void removeAllCategories()
        {
            categories.Clear();
        }

        /// <summary>
        /// The names a modified sequence may give this modification, as written after the residue:
        /// every site combined with the title, each synonym, each user name, the canonical formula
        /// and the rounded mass, e.g. "M[Oxidation]", "M[+O]", "M[+16]". Built by
        /// RefreshExpandedSynonyms.
        /// </summary>
        public HashSet<string> ExpandedSynonyms
        {
            get { return expandedSynonyms; }
        }

        public void RefreshExpandedSynonyms()
        {
            HashSet<string> names = new HashSet<string>();
            if (!string.IsNullOrEmpty(Title))
            {
                names.Add(Title);
            }
            names.UnionWith(synonyms);
            names.UnionWith(userNames);
            if (TotalChemicalFormula != null)
            {
                names.Add(TotalChemicalFormula.CLPPIDString);
            }
            names.Add(ChemicalFormula.ToIntMidString(mass));

            expandedSynonyms = new HashSet<string>();
            foreach (string site in sites.Keys)
            {
                foreach (string name in names)
                {
                    expandedSynonyms.Add(site + CanonicalLinearPolyPeptide.GENERATION_OPEN_DELTA_SYMBOL + name + CanonicalLinearPolyPeptide.GENERATION_CLOSE_DELTA_SYMBOL);
                }
            }
        }

        /// <summary>
        /// Identifies the modification by what it does: formula, position type and sorted sites,
        /// e.g. "+O@Anywhere:M".
        /// </summary>
        public string CanonicalKey
        {
            get { return getCanonicalKeyWithoutSite() + ":" + string.Join(",", sites.Keys.OrderBy(x => x, StringComparer.Ordinal)); }
        }

        /// <summary>
        /// The canonical key without the sites, e.g. "+O@Anywhere".
        /// </summary>
        public string getCanonicalKeyWithoutSite()
        {
            ChemicalFormula cf = TotalChemicalFormula;
            string formula = cf == null ? totalChemicalFormulaString : cf.CLPPIDString;
            return formula + "@" + (int)PositionType;
        }

        #endregion

        #region sources

        public Dictionary<ModificationSource, ModificationSourceInfo> getSources()
        {
            return sources;
        }

        public void addSourceInfo(ModificationSource source, ModificationSourceInfo info)
        {
            sources[source] = info;
        }

        /// <summary>
        /// The stored info of the source. This program's own source and the export form always
        /// have one: when none is stored they are keyed by the title.
        /// </summary>
        public ModificationSourceInfo getSourceInfo(ModificationSource source)
        {
            ModificationSourceInfo info;
            if (sources.TryGetValue(source, out info))
            {
                return info;
            }
            if (source == ModificationSource._SGS || source == ModificationSource.AGGREGATE_EXPORT)
            {
                return new ModificationSourceInfo(Title, Title, source);
            }
            return null;
        }

        #endregion

        /// <summary>
        /// Title, formula, mass, position and sites on separate lines.
        /// </summary>
        public string getTooltipText()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Title).Append('\n');
            sb.Append("Composition: ").Append(totalChemicalFormulaString).Append('\n');
            sb.Append("Mass: ").Append(mass.ToString("0.0000")).Append('\n');
            sb.Append("Position: ").Append(PositionType).Append('\n');
            sb.Append("Sites: ").Append(string.Join(", ", sites.Keys));
            return sb.ToString();
        }

        public override string ToString()
        {
            return Title;
        }

        /// <summary>
        /// Most recently used first.
        /// </summary>
        public static readonly Comparison<ModificationObject> DateTimeComparer = (a, b) => b.LastUsed.CompareTo(a.LastUsed);

        /// <summary>
        /// Lightest first.
        /// </summary>
        public static readonly Comparison<ModificationObject> DeltaMassComparer = (a, b) => a.mass.CompareTo(b.mass);
    }
}
