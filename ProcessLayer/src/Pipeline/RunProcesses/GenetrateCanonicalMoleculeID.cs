/*
 * Builds modification-aware ID strings for each qualifying fragment group of every valid precursor
 * by walking the precursor's sequence with terminals one character at a time. execute first
 * indexes the shared modification list by its _SGS source key and splits the run's per-channel
 * label strings. It then places each variable modification, and at every position gathers fixed,
 * channel-label and variable modifications (through getActiveSiteModification), sums their
 * chemical formulas and appends the character with a bracketed annotation to six strings. Three
 * results go to the group's meta and four to the precursor's meta. Unresolvable labels mark the
 * precursor invalid and are warned about once per label for the life of the instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProteomicsTools.TransferObjects.SearchEngine.Modification;
using ModificationDesigner;
using ProcessLayer.ModParser;
using MessageLoggerNS;
using Genesis.TransferObjects;
using ProteomicsTools.Molecule;
using GenesisEnvironmentUtil;
using Genesis.TransferObjects.Enums;

namespace ProcessLayer.Pipeline.RunProcesses
{
    public class GenetrateCanonicalMoleculeID : AbstractRunProcess
    {
        /// <summary>
        /// Labels already warned about. It lives on the instance and is never cleared, so a label
        /// missing in several runs handled by the same object is logged once, while every affected
        /// precursor is still marked invalid.
        /// </summary>
        private HashSet<string> notFoundModifications = new HashSet<string>();
        /// <summary>
        /// Modification lookup keyed by each object's _SGS source key, ignoring case; execute
        /// rebuilds it on every call, and getActiveSiteModification only finds anything after that
        /// rebuild.
        /// </summary>
        private Dictionary<string, ModificationObject> modLibrary = new Dictionary<string, ModificationObject>(StringComparer.OrdinalIgnoreCase);
        
        public GenetrateCanonicalMoleculeID()
        { }

        internal override bool execute(ref LcRun run, int runNr)
        {
            List<ModificationObject> modList = ModificationManager.getInstance().getAllModifications().ToList();

            // Modifications without _SGS source info are left out; when two share a key (case
            // aside), the later one in the manager's list wins.
            modLibrary = new Dictionary<string, ModificationObject>(StringComparer.OrdinalIgnoreCase);
            ModificationSourceInfo item;
            foreach (ModificationObject obj in modList)
            {
                item = obj.getSourceInfo(ModificationSource._SGS);
                if (item != null)
                {
                    modLibrary[item.Key] = obj;
                }
            }

            IModParser parser = new MaxQuantModParser();

            // Fixed labels apply to every precursor in the run and are tested at each position in
            // the loop below.
            List<string> fixedMods = run.FixedModification;
            Dictionary<short, List<string>> channel1Mods = new Dictionary<short, List<string>>();

            // Each value is a semicolon-separated label string, so "A;B" becomes ["A","B"];
            // channels with a null or empty string get no entry, and their fragment groups receive
            // no label modifications.
            foreach (var channel1Mod in run.Channel1Labels)
            {
                if (!string.IsNullOrEmpty(channel1Mod.Value))
                {
                    string[] labels = channel1Mod.Value.Split(';');
                    List<string> currentLabels = new List<string>();
                    foreach (string label in labels)
                    {
                        currentLabels.Add(label);
                    }

                    channel1Mods[channel1Mod.Key] = currentLabels;
                }
            }
            
            // Each precursor is handled on its own: already-invalid ones are skipped, and an
            // exception inside one only invalidates that precursor.
            foreach (Precursor precursor in run)
            {
                if (precursor.Invalid)
                {
                    continue;
                }

                try
                {
                    foreach(FragmentGroup fGroup in precursor)
                    {
                        // A group is handled only if it is non-empty, its precursor has meta to
                        // write to, and it has no canonical molecule ID yet, so groups that
                        // already carry one are left untouched on a later pass.
                        if (fGroup.Any() && precursor.PrecursorMeta != null && fGroup.CanonicalMoleculeID == null)
                        {
                            // Inner positions (neither first nor last character) whose summed
                            // formula is non-empty; stored on the precursor meta at the end.
                            List<int> nonTerminalModSites = new List<int>();

                            string strippedSequenceWithTerminals = precursor.StrippedSequenceWithTerminals;
                            parser.parse(precursor.SearchEngineModifiedSequence);
                            
                            //this is for the IsotopeIdMatch - which is the combination of sequence + specific mod site(s)
                            string isoIdString = string.Empty;

                            //this is the id string for the PTM ratio calculation
                            string pmidString = string.Empty;

                            //this is the id string to include all mods
                            string midPlusModString = string.Empty;

                            //this is the id string used for the PTM ratio calculation
                            string pmidPlusModString = string.Empty;

                                                    
                            //this is the id that the user sees - this combines isotopeIdMatch with Mods info
                            string midString = string.Empty;

                            //this is the id that the user sees - this combines PMID with Mods info
                            string pmidMidString = string.Empty;

                            HashSet<string> addedKeys = new HashSet<string>();

                            // Variable modification positions are registered only while the
                            // precursor's PrimaryIsotopeCanonicalMoleculeID is empty.
                            if (string.IsNullOrEmpty(precursor.PrimaryIsotopeCanonicalMoleculeID))
                            {
                                List<string> variableMods = precursor.getSpecificVariableModifications();
                                ModificationObject variableModification;

                                // Each label must resolve in the library and match one of four
                                // terminal or residue rules; a failure marks the precursor
                                // invalid, but the loop goes on so the remaining labels are still
                                // placed.
                                foreach (string variableMod in variableMods)
                                {
                                    if (modLibrary.TryGetValue(variableMod, out variableModification))
                                    {
                                        // Positions index strippedSequenceWithTerminals:
                                        // N-terminal and protein N-terminal rules go to index 0,
                                        // C-terminal rules to the last index, so for a string of
                                        // length 6 that is 0 and 5.
                                        if (variableModification.isActiveNterm())
                                        {
                                            precursor.addVariableModPositionInfo(variableModification, 0);
                                        }
                                        else if (variableModification.isActiveProteinNterm())
                                        {
                                            precursor.addVariableModPositionInfo(variableModification, 0);
                                        }
                                        else if (variableModification.isActiveCterm())
                                        {
                                            precursor.addVariableModPositionInfo(variableModification, strippedSequenceWithTerminals.Length - 1);
                                        }
                                        else if (variableModification.isNotActiveCterm())
                                        {
                                            // A rule that is not active at the C-terminus is
                                            // offered at every index except the last, which for
                                            // length 6 means indices 0 through 4.
                                            for (int j = 0; j < strippedSequenceWithTerminals.Length - 1; j++)
                                            {
                                                precursor.addVariableModPositionInfo(variableModification, j);
                                            }
                                        }
                                        else
                                        {
                                            // A library entry matching none of the four rules is
                                            // handled exactly like an unknown label.
                                            precursor.Invalid = true;
                                            if (!notFoundModifications.Contains(variableMod))
                                            {
                                                notFoundModifications.Add(variableMod);
                                                MessageLoggerNS.MessageLogger.getInstance().logLine(string.Format(Util.MOD_NOTFOUND_MESSAGE, variableMod.ToUpper()), ErrorLevel.WARN, MessageType._FILE, null, run.getParent().getMessageChannel());
                                            }
                                        }
                                    }
                                    else
                                    {
                                        precursor.Invalid = true;
                                        if (!notFoundModifications.Contains(variableMod))
                                        {
                                            notFoundModifications.Add(variableMod);
                                            MessageLoggerNS.MessageLogger.getInstance().logLine(string.Format(Util.MOD_NOTFOUND_MESSAGE, variableMod.ToUpper()), ErrorLevel.WARN, MessageType._FILE, null, run.getParent().getMessageChannel());
                                        }
                                    }
                                }
                            }

                            // One pass per character, terminals included; every list below is
                            // created fresh per position, so no modification carries over to the
                            // next character.
                            for (int i = 0; i < strippedSequenceWithTerminals.Length; i++)
                            {
                                List<ChemicalFormula> isotopeIdList = new List<ChemicalFormula>();
                                List<ChemicalFormula> canonicalMoleculeIdList = new List<ChemicalFormula>();
                                List<string> midKeyList = new List<string>();
                                List<ModificationObject> allMods = new List<ModificationObject>();
                                List<ModificationObject> canonicalMods = new List<ModificationObject>();
                                List<string> canonicalMidKeyList = new List<string>();
                                
                                // getActiveSiteModification returns the library object whenever
                                // the label resolves, active here or not, so each known fixed
                                // modification is registered with the experiment at every
                                // position; only an unknown label gives null and invalidates the
                                // precursor.
                                foreach (string modLabel in fixedMods)
                                {
                                    ModificationObject modification = getActiveSiteModification(strippedSequenceWithTerminals, modLabel, i, precursor, ref allMods, ref midKeyList);
                                    if (modification != null)
                                    {
                                        run.getParent().addModification(modification);                                        
                                    }
                                    else
                                    {
                                        precursor.Invalid = true;
                                        if (!notFoundModifications.Contains(modLabel))
                                        {
                                            notFoundModifications.Add(modLabel);
                                            MessageLoggerNS.MessageLogger.getInstance().logLine(string.Format(Util.MOD_NOTFOUND_MESSAGE, modLabel.ToUpper()), ErrorLevel.WARN, MessageType._FILE, null, run.getParent().getMessageChannel());
                                        }
                                    }
                                }

                                List<string> cannnonMods = new List<string>();
                                // Label modifications for the group's channel go into separate
                                // lists that feed only the canonical family of strings; unknown
                                // labels here are ignored and do not invalidate the precursor.
                                if (channel1Mods.TryGetValue(fGroup.Meta.ChannelId, out cannnonMods))
                                {
                                    foreach (string modLabel in cannnonMods)
                                    {
                                        ModificationObject modification = getActiveSiteModification(strippedSequenceWithTerminals, modLabel, i, precursor, ref canonicalMods, ref canonicalMidKeyList);
                                        if (modification != null)
                                        {
                                            run.getParent().addModification(modification);
                                        }
                                    }
                                }

                                // Modifications placed at this index by addVariableModPositionInfo
                                // above; null means none.
                                List<ModificationObject> variableMods = precursor.getModByPosition(i);
                                if (variableMods != null)
                                {
                                    foreach (ModificationObject vMod in variableMods)
                                    {
                                        char aa = strippedSequenceWithTerminals[i];

                                        string site = aa.ToString();

                                        allMods.Add(vMod);
                                        run.getParent().addModification(vMod);

                                        ModificationSourceInfo sourceInfo = vMod.getSourceInfo(ModificationSource._SGS);
                                        precursor.addVariableModification(sourceInfo.Key);

                                        midKeyList.Add(vMod.Title);

                                        // Neutral losses are looked up for the character at this
                                        // position, so the same modification can add different
                                        // losses at different residues.
                                        List<ModificationNeutralLossType> neutralLossForSite = vMod.getSiteSpecificLossType(site);
                                        if (neutralLossForSite != null)
                                        {
                                            foreach (ModificationNeutralLossType lTypes in neutralLossForSite)
                                            {
                                                precursor.addSiteSpecificNeutralLossType(lTypes);
                                            }
                                        }
                                    }
                                }
                                
                                // Fixed and variable modifications contribute their total formula;
                                // one with an empty formula string adds nothing and is not
                                // attached to the group, although its title is already in
                                // midKeyList.
                                foreach (ModificationObject vMod in allMods)
                                {
                                    if (!vMod.TotalChemicalFormulaString.Equals(string.Empty))
                                    {
                                        isotopeIdList.Add(vMod.TotalChemicalFormula);
                                        fGroup.addModification(vMod);
                                    }
                                }

                                // Label modifications put their primary formula into isotopeIdList
                                // and their total formula into canonicalMoleculeIdList; since the
                                // canonical formula sums both lists, a label adds primary plus
                                // total there but only primary to the isotope formula.
                                foreach (ModificationObject vMod in canonicalMods)
                                {
                                    if (!vMod.TotalChemicalFormulaString.Equals(string.Empty))
                                    {
                                        isotopeIdList.Add(vMod.PrimaryChemicalFormula);
                                        canonicalMoleculeIdList.Add(vMod.TotalChemicalFormula);
                                        fGroup.addModification(vMod);
                                    }
                                }

                                ChemicalFormula isotopeIdChemicalFormula = new ChemicalFormula();
                                ChemicalFormula canonicalMoleculeIdChemicalFormula = new ChemicalFormula();

                                // The isotope formula is the sum of isotopeIdList; the canonical
                                // formula starts from the same sum and then adds
                                // canonicalMoleculeIdList.
                                foreach (ChemicalFormula chemFormula in isotopeIdList)
                                {
                                    isotopeIdChemicalFormula.add(chemFormula);
                                    canonicalMoleculeIdChemicalFormula.add(chemFormula);
                                }

                                foreach (ChemicalFormula chemFormula in canonicalMoleculeIdList)
                                {
                                    canonicalMoleculeIdChemicalFormula.add(chemFormula);
                                }
                                
                                // Only a non-empty CLPPIDString gives the character a bracket;
                                // otherwise it is appended bare to all three primary strings, so
                                // an unmodified sequence yields the plain characters.
                                if (isotopeIdChemicalFormula.CLPPIDString != null && !isotopeIdChemicalFormula.CLPPIDString.Equals(""))
                                {
                                    //the nonTerminalModSites is a history of which sites use modifications
                                    if (i > 0 && i < (strippedSequenceWithTerminals.Length - 1))
                                    {
                                        // Index 0 and the last index are the terminal characters,
                                        // so for length 6 only indices 1 to 4 can be recorded.
                                        nonTerminalModSites.Add(i);
                                    }

                                    // Example: character M whose summed formula has CLPPIDString X
                                    // appends "M[X]"; segments accumulate in sequence order.
                                    isoIdString = isoIdString + strippedSequenceWithTerminals[i] + "[" + isotopeIdChemicalFormula.CLPPIDString + "]";
                                    // Same position rendered from ToIntMidString with the 0.0#
                                    // pattern, which for a number keeps one or two decimals, e.g.
                                    // 16 gives "16.0" and 15.25 gives "15.25".
                                    midString = midString + strippedSequenceWithTerminals[i] + "[" + string.Format("{0:0.0#}", isotopeIdChemicalFormula.ToIntMidString()) + "]";

                                    // Titles are joined with Util.MID_MOD_SEPARATOR in list order,
                                    // fixed before variable; titles A and B at M give "M[A" +
                                    // separator + "B]".
                                    string mods = "";
                                    foreach(string key in midKeyList)
                                    {
                                        if (mods.Equals(""))
                                        {
                                            mods = key;
                                        }
                                        else
                                        {
                                            mods = mods + Util.MID_MOD_SEPARATOR + key;
                                        }
                                    }

                                    midPlusModString = midPlusModString + strippedSequenceWithTerminals[i] + "[" + mods + "]";
                                }
                                else
                                {
                                    isoIdString = isoIdString + strippedSequenceWithTerminals[i];
                                    midString = midString + strippedSequenceWithTerminals[i];
                                    midPlusModString = midPlusModString + strippedSequenceWithTerminals[i];
                                }

                                // The canonical family repeats the scheme with the formula that
                                // includes label modifications and with label titles placed after
                                // the others; nonTerminalModSites is not updated here.
                                if (canonicalMoleculeIdChemicalFormula.CLPPIDString != null && !canonicalMoleculeIdChemicalFormula.CLPPIDString.Equals(""))
                                {
                                    pmidString = pmidString + strippedSequenceWithTerminals[i] + "[" + canonicalMoleculeIdChemicalFormula.CLPPIDString + "]";
                                    pmidMidString = pmidMidString + strippedSequenceWithTerminals[i] + "[" + string.Format("{0:0.0#}", canonicalMoleculeIdChemicalFormula.ToIntMidString()) + "]";

                                    string mods = "";

                                    List<string> allKeys = new List<string>();
                                    allKeys.AddRange(midKeyList);
                                    allKeys.AddRange(canonicalMidKeyList);

                                    foreach (string key in allKeys)
                                    {
                                        if (mods.Equals(""))
                                        {
                                            mods = key;
                                        }
                                        else
                                        {
                                            mods = mods + Util.MID_MOD_SEPARATOR + key;
                                        }
                                    }

                                    pmidPlusModString = pmidPlusModString + strippedSequenceWithTerminals[i] + "[" + mods + "]";
                                }
                                else
                                {
                                    pmidString = pmidString + strippedSequenceWithTerminals[i];
                                    pmidMidString = pmidMidString + strippedSequenceWithTerminals[i];
                                    pmidPlusModString = pmidPlusModString + strippedSequenceWithTerminals[i];
                                }
                            }

                            if (pmidString == null)
                            { 
                                Console.WriteLine("UNRECOGNIZED MOD");
                            }
                            // Interning lets equal IDs across many groups share one string
                            // instance; the group meta receives the canonical family, which
                            // includes label modifications.
                            fGroup.Meta.CanonicalMoleculeID = string.Intern(pmidString);
                            fGroup.Meta.MoleculeId = string.Intern(pmidPlusModString);
                            fGroup.Meta.IntMID = string.Intern(pmidMidString);
                                                                                    
                            // The precursor meta receives the primary family; each qualifying
                            // group of the precursor rewrites these, so the values from the last
                            // group processed remain.
                            precursor.PrecursorMeta.PrimaryMoleculeId = string.Intern(midPlusModString);
                            precursor.PrecursorMeta.NonTerminalModificationSites = nonTerminalModSites;
                            precursor.PrecursorMeta.IntPMID = string.Intern(midString);
                            precursor.PrecursorMeta.PrimaryIsotopeCanonicalMoleculeID = string.Intern(isoIdString);
                        }

                        if (precursor.Invalid)
                        {
                            run.getParent().invalidPrecursorCount++;
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any failure is printed, skips the precursor's remaining groups and marks it
                    // invalid, raising the invalid count only if it was not invalid already; the
                    // outer loop then moves on.
                    Console.WriteLine(e);
                    string ex = e.StackTrace;
                    Console.WriteLine(ex);
                    if (!precursor.Invalid)
                    {
                        precursor.Invalid = true;
                        run.getParent().invalidPrecursorCount++;
                    }
                }
            }

            // Returns false only once abort() has been called; invalid precursors do not affect
            // the result.
            return !abortProcess;
        }

        public override void abort()
        {
            abortProcess = true;
        }

        public override string getName()
        {
            // The step's display name depends on the build's software version.
            if (GenesisEnvironmentUtil.Util.SOFTWAREVERSION >= EnvironmentVariables.SoftwareVersionType.AGENT_V8)
            {
                return "Generating Canonical Molecule Id...";
            }
            else
            {
                return "Processing Modifications...";
            }
        }

        /// <summary>
        /// Looks up modLabel, then again with leading whitespace removed, and returns the library
        /// object whenever either lookup succeeds, active or not. Only when it is active for this
        /// character (index 0 counted as N-terminus, the last index as C-terminus) are it and its
        /// title appended to the caller's lists, its key recorded as fixed on the precursor and its
        /// site-specific losses added. It returns null only for labels not in the library.
        /// </summary>
        private ModificationObject getActiveSiteModification(string strippedSequenceWithTerminals, string modLabel, int index, Precursor p, ref List<ModificationObject> aaModificationList, ref List<string> midKeyList)
        {
            ModificationObject modification = null;

            if (modLibrary.TryGetValue(modLabel, out modification) || modLibrary.TryGetValue(modLabel.TrimStart(), out modification))
            {
                string site = strippedSequenceWithTerminals[index].ToString();

                if (modification.isActive(site, index == 0, (index == strippedSequenceWithTerminals.Length - 1), false, false, index, strippedSequenceWithTerminals))
                {
                    aaModificationList.Add(modification);

                    ModificationSourceInfo item = modification.getSourceInfo(ModificationSource._SGS);
                    // Channel-label modifications also pass through here, so their keys are
                    // recorded as fixed too.
                    p.addFixedModification(item.Key);

                    midKeyList.Add(modification.Title);

                    List<ModificationNeutralLossType> neutralLossForSite = modification.getSiteSpecificLossType(site);
                    // getSiteSpecificLossType gives an empty list for a site without losses.
                    foreach (ModificationNeutralLossType lTypes in neutralLossForSite)
                    {
                        p.addSiteSpecificNeutralLossType(lTypes);
                    }
                }
            }

            return modification;
        }

        public override bool allowBroadcast()
        {
            // Only developer-level builds or higher broadcast this step.
            return GenesisEnvironmentUtil.Util.SOFTWAREVERSION >= EnvironmentVariables.SoftwareVersionType.DEVELOPER;
        }
    }
}
