using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using ProteomicsTools.Molecule;
using ProteomicsTools.TransferObjects.SearchEngine.Modification;

namespace ProteomicsTools.Parser.MaxQuantModificationFile
{
    /// <summary>
    /// Reads MaxQuant's modifications.xml: one &lt;modification&gt; element per definition, with
    /// its title, description and composition as attributes, its &lt;position&gt; and one
    /// &lt;modification_site&gt; per residue, each with its neutral losses and diagnostic peaks.
    /// </summary>
    public class MaxQuantModificationsFileHandler
    {
        /// <summary>
        /// One composition term such as "C(2)", "H(-1)", "O" or "Cx(6)": the symbol, the isotope
        /// letters ("x" the second most abundant isotope, "y" the third) and the count.
        /// </summary>
        private static readonly Regex TERM = new Regex(@"^([A-Z][a-z]??)([xyz]?)(?:\((-?\d+)\))?$", RegexOptions.Compiled);

        private readonly string path;
        private readonly TextReader reader;

        public MaxQuantModificationsFileHandler(string path)
        {
            this.path = path;
        }

        public MaxQuantModificationsFileHandler(StreamReader reader)
        {
            this.reader = reader;
        }

        /// <summary>
        /// The definitions of the file in file order. They come from another program, so they are
        /// standard (not editable) and carry their title as MaxQuant source key.
        /// </summary>
        public List<ModificationObject> readModificationsXML()
        {
            XmlDocument document = new XmlDocument();
            if (reader != null)
            {
                document.Load(reader);
            }
            else
            {
                document.Load(path);
            }

            List<ModificationObject> modifications = new List<ModificationObject>();
            foreach (XmlElement element in document.GetElementsByTagName("modification"))
            {
                string title = element.GetAttribute("title");
                ChemicalFormula composition = parseComposition(element.GetAttribute("composition"));
                if (composition == null)
                {
                    // Compositions of building blocks (e.g. glycan residues) are no formulas; such a
                    // definition, loss or peak is left out.
                    continue;
                }

                ModificationPositionType position;
                XmlNode positionNode = element.SelectSingleNode("position");
                if (positionNode == null || !Enum.TryParse(positionNode.InnerText.Trim(), true, out position))
                {
                    position = ModificationPositionType.Unknown;
                }

                ModificationObject modification = new ModificationObject(title, composition.CLPPIDString, position, ModificationType.Normal,
                    (float)composition.getMonoisotopicMass().GetValueOrDefault(), false);
                modification.TotalChemicalFormula = composition;
                modification.ExternalCode = title;
                modification.addSourceInfo(ModificationSource.MaxQuant, new ModificationSourceInfo(title, title, ModificationSource.MaxQuant, element.GetAttribute("description")));

                foreach (XmlElement siteElement in element.SelectNodes("modification_site"))
                {
                    // MaxQuant writes "-" for the terminus of a terminal modification.
                    string site = siteElement.GetAttribute("site");
                    SiteInfo siteInfo = new SiteInfo();
                    foreach (XmlElement loss in siteElement.SelectNodes("neutralloss_collection/neutralloss"))
                    {
                        ChemicalFormula lossComposition = parseComposition(loss.GetAttribute("composition"));
                        if (lossComposition != null)
                        {
                            siteInfo.addNeutralLoss(new ModificationNeutralLossType(loss.GetAttribute("name"), lossComposition.CLPPIDString));
                        }
                    }
                    foreach (XmlElement peak in siteElement.SelectNodes("diagnostic_collection/diagnostic"))
                    {
                        ChemicalFormula peakComposition = parseComposition(peak.GetAttribute("composition"));
                        if (peakComposition != null)
                        {
                            siteInfo.addDiagnosticPeak(new ModificationDiagnosticPeakType(peak.GetAttribute("name"), peakComposition.CLPPIDString));
                        }
                    }
                    modification.addSiteInfo(site == "-" ? "_" : site, siteInfo);
                }
                modifications.Add(modification);
            }
            return modifications;
        }

        /// <summary>
        /// A space-separated composition, e.g. "H(-1) N(-1) O" or "Cx(6) Nx(2)"; a term with no
        /// count is one atom. Null when a term names no element of the isotope table.
        /// </summary>
        private static ChemicalFormula parseComposition(string composition)
        {
            ChemicalFormula formula = new ChemicalFormula();
            foreach (string term in composition.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Match match = TERM.Match(term);
                short? massNumber = match.Success ? Isotopes.getInstance().getMassNumberByNaturalIsotopeRankandPrimaryIsotopeAtomicSymbol(match.Groups[2].Value, match.Groups[1].Value) : null;
                if (!massNumber.HasValue)
                {
                    return null;
                }
                int count = match.Groups[3].Success ? int.Parse(match.Groups[3].Value) : 1;
                formula.add(new IsotopeCount(massNumber.Value, match.Groups[1].Value, count));
            }
            return formula;
        }
    }
}
