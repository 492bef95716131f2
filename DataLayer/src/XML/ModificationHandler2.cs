/*
 * Loads modification definitions from an XML stream into Modification objects, each with its added
 * and subtracted chemical formulas, position, type, and per-site neutral losses.
 * readModificationsXML walks every modification node, turns each composition attribute into two
 * formula strings through parseComposition, and builds sites from the nested neutral loss nodes.
 * After loading, repeated titles are replaced by each modification's Key so titles stay distinct
 * in the returned list.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Text.RegularExpressions;
using System.IO;
using EnvironmentVariables.XML;

using Genesis.TransferObjects;
using ProteomicsTools.TransferObjects;
using ProteomicsTools.TransferObjects.SearchEngine.Modification;
using ProteomicsTools.Molecule;


namespace DataLayer.XML
{
    public class ModificationHandler2
    {
        private StreamReader reader;
        /// <summary>
        /// True only when this class created the reader from a path, which makes it responsible for
        /// closing it; a reader passed in is left open for its caller.
        /// </summary>
        private Boolean didOpenStream;

        private const string fileNotFoundMsg = "modifications.xml not found or is inaccessible. Please check file parameters!";

        public ModificationHandler2(string modXMLFile)
        {
            this.reader = new StreamReader(modXMLFile);
            this.didOpenStream = true;
        }

        public ModificationHandler2(StreamReader streamReader)
        {
            this.reader = streamReader;
        }  
        /// <summary>
        /// An IOException stops loading silently and the list built so far is returned; other
        /// exceptions, such as a missing title or composition attribute, propagate to the caller.
        /// </summary>
        public List<Modification> readModificationsXML()
        {
            List<Modification> modifications = new List<Modification>();
            DOMParser parser = null;
            try
            {
                parser = new DOMParser(this.reader);
                if (this.didOpenStream)
                {
                    this.reader.Close();
                }
                XmlNodeList modificationNodes = parser.fetchNodeList("/modifications/modification");
                
                foreach (XmlNode modificationNode in modificationNodes)
                {
                    String addChemicalFormula = String.Empty;
                    String subtractChemicalFormula = String.Empty;
                    String title = modificationNode.Attributes["title"].Value;
                    String compostion = modificationNode.Attributes["composition"].Value;
                    // Both formula strings start empty because parseComposition appends to them
                    // rather than assigning.
                    parseComposition(compostion, ref addChemicalFormula, ref subtractChemicalFormula);
                    XmlNode positionNode = modificationNode.SelectSingleNode("./position");
                    // A missing position or type child yields an empty string instead of failing.
                    String position = positionNode == null ? String.Empty : positionNode.InnerText;

                    XmlNode typeNode = modificationNode.SelectSingleNode("./type");
                    String type = typeNode == null ? String.Empty : typeNode.InnerText;

                    XmlNodeList modificationSiteNodes = modificationNode.SelectNodes("./modification_site");
                    Modification modification = new Modification(title, addChemicalFormula, subtractChemicalFormula, position, type);
                    foreach (XmlNode modificationSiteNode in modificationSiteNodes)
                    {
                        String site = modificationSiteNode.Attributes["site"].Value;
                        XmlNodeList neutralLossNodes = modificationSiteNode.SelectNodes("./neutralloss_collection/neutralloss");

                        // A site without a neutralloss_collection still gets an empty neutral loss
                        // list.
                        List<ModificationNeutralLossType> neutralLossListType = new List<ModificationNeutralLossType>();
                        foreach (XmlNode neutralLossNode in neutralLossNodes)
                        {
                            String addChemicalFormulaNeutralLoss = String.Empty;
                            String subtractChemicalFormulaNeutralLoss = String.Empty;
                            String composition = neutralLossNode.Attributes["composition"].Value;
                            String shortname = neutralLossNode.Attributes["shortname"].Value;
                            parseComposition(composition, ref addChemicalFormulaNeutralLoss, ref subtractChemicalFormulaNeutralLoss);
                            ModificationNeutralLossType modificationNeutralLossType = new ModificationNeutralLossType(shortname, addChemicalFormulaNeutralLoss, subtractChemicalFormulaNeutralLoss);
                            neutralLossListType.Add(modificationNeutralLossType);
                        }
                        modification.addSite(site, neutralLossListType);
                    }
                    modifications.Add(modification);
                }
            }
            catch (IOException)
            {
            }
            {
                // Runs after the try whether or not it failed. The first modification with a given
                // title keeps it; later duplicates take their Key, and that Key is recorded too,
                // so a later title equal to it is also renamed.
                HashSet<string> titlesSeen = new HashSet<string>();
                foreach (Modification mod in modifications)
                {
                    if (titlesSeen.Contains(mod.Title))
                    {
                        mod.Title = mod.Key;
                    }
                    titlesSeen.Add(mod.Title);
                }
                return modifications;
            }
        }

      /// <summary>
      /// Matches items made of a symbol, an optional run of x, y or z isotope markers, then a
      /// parenthesized amount; for H(2) the groups are H, empty and 2, and for Cx(6) they are C, x
      /// and 6.
      /// </summary>
      private static Regex siteRegex = new Regex("([^x]*)([xyz]*)\\((.*)\\)",RegexOptions.Compiled);
      /// <summary>
      /// Fallback for items without parentheses, such as a bare symbol, which is added once with no
      /// count.
      /// </summary>
      private static Regex regexWithoutAmount = new Regex(@"([^x]*)([xyz]*)",RegexOptions.Compiled);
      public static void parseComposition(String composition, ref String addChemicalFormula, ref String subtractChemicalFormula)
        {
            // Items are separated by single spaces; an empty item from doubled spaces matches the
            // fallback with an empty symbol and adds nothing.
            String[] tmp = composition.Split(' ');
            foreach (String item in tmp)
            {
                int amount;
                Match siteMatch = siteRegex.Match(item);
                if (siteMatch.Success)
                {
                    String atomSymbol = siteMatch.Groups[1].Value;
                    String isotopeNumber = siteMatch.Groups[2].Value;
                    int massNumber = 0;
                    //Natural if number is empty
                    short? masnumber = Isotopes.getInstance().getMassNumberByNaturalIsotopeRankandPrimaryIsotopeAtomicSymbol(isotopeNumber,atomSymbol);
                    // The looked-up mass number is used only when an isotope marker was present,
                    // so unmarked symbols stay natural with no prefix.
                    if (!string.IsNullOrEmpty(isotopeNumber))
                    {
                        if (masnumber != null)
                        {
                          massNumber = masnumber.Value;
                        }
                    }
                    // Positive amounts go to the added formula and others are negated into the
                    // subtracted one: H(2) appends H2 to the add string, O(-1) appends O1 to the
                    // subtract string, and a marked isotope with mass number n is written as
                    // (n)C6.
                    Int32.TryParse(siteMatch.Groups[3].Value, out amount);
                    if (amount > 0)
                    {
                        addChemicalFormula += (massNumber>0?"(" + massNumber.ToString() + ")":"") + atomSymbol + amount.ToString();
                    }
                    else
                    {
                        subtractChemicalFormula += (massNumber > 0 ? "(" + massNumber.ToString() + ")" : "") + atomSymbol + (amount * -1);
                    }
                }
                else
                {
                  Match otherMatch = regexWithoutAmount.Match(item);
                  String atomSymbol = otherMatch.Groups[1].Value;
                  String isotopeNumber = otherMatch.Groups[2].Value;
                  int massNumber = 0;
                  if (atomSymbol != "")
                  {
                    short? masnumber = Isotopes.getInstance().getMassNumberByNaturalIsotopeRankandPrimaryIsotopeAtomicSymbol(isotopeNumber, atomSymbol);
                    //Natural if number is empty
                    if (!string.IsNullOrEmpty(isotopeNumber))
                    {
                        if (masnumber != null)
                        {
                            massNumber = masnumber.Value;
                        }
                    }
                    addChemicalFormula += (massNumber>0?"(" + massNumber.ToString() + ")":"") + atomSymbol;
                  }
                }
            }
        }
    }
}
