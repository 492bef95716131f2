/*
 * Adds placeholder fragment groups for the label channels a precursor has not been observed in,
 * when isotopic label workflow enrichment is enabled. Active labels are grouped by site and
 * position type, and each group is sorted by DeltaMassComparer so that the i-th label of every
 * site joins channel i. When a label free channel is detected, channel 0 is kept as an empty set
 * and the labels shift up by one. Only when every site carries the same number of labels does the
 * enrichment go further: precursors with fewer fragment groups than channels are collected, their
 * IDs are rewritten per channel through CMIDModifier, and each missing channel is added with an
 * in-silico spectrum. Each run is loaded from cache first and then either written back, when a
 * group was added, or has its storage items cleared.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using FragLib;
using Genesis.TransferObjects;
using MessageLoggerNS;
using ProcessLayer.AnalysisProperties;
using ProteomicsTools.Parser.CustomModificationParsing;
using ProteomicsTools.TransferObjects.SearchEngine.Modification;
using SmartAssembly.ReportUsage;
using System.Threading.Tasks;

namespace ProcessLayer.Pipeline.ExperimentProcesses
{
    public class EnrichWorkflowDependentFragmentGroups : AbstractExperimentProcess
    {
        public override void abort(){ }

        public override bool allowBroadcast() { return false; }

        public override string getName() { return "Enriching workflow dependent fragment groups..."; }

        internal override void execute(ref Experiment e)
        {
            // Enrichment is switched off by the profile setting, so the usage is reported and the
            // experiment is left unchanged.
            if(!e.AnalysisProfile.allowWorklfowEnrichment())
            {
                UsageCounter.ReportUsage("[Genesis] Isotopic label workflow enrichment turned off");
                return;
            }
            PeptideMasses pm = new PeptideMasses();
            int messageChannel = e.getMessageChannel();
 
            List<ModificationObject> labelList = e.ActiveLabels();
            // Without active labels there are no channels to build, so nothing is enriched.
            if(labelList == null || labelList.Count == 0)
                return;
            Dictionary<string, List<ModificationObject>> siteInfo = new Dictionary<string, List<ModificationObject>>();
            foreach (ModificationObject label in labelList)
            {
                List<string> sites = (from kvp in label.getSites() select kvp.Key).ToList();
                foreach (string site in sites)
                {
                    // The key joins the site and the position type, so the same residue at
                    // different position types forms separate groups; each label is added once for
                    // every site it lists.
                    string key = site + ";" + label.PositionType;
                    List<ModificationObject> temp;
                    if (!siteInfo.TryGetValue(key, out temp))
                    {
                        temp = new List<ModificationObject>();
                        siteInfo[key] = temp;
                    }
                    temp.Add(label);
                }
            }
            // Collects the distinct per-key label counts; a single entry means every site has the
            // same number of labeled variants, which the enrichment branch below requires.
            HashSet<int> uniqueChannelCounts = new HashSet<int>();
            foreach (KeyValuePair<string, List<ModificationObject>> kvp in siteInfo)
            {
                uniqueChannelCounts.Add(kvp.Value.Count);
            }

            Dictionary<int, List<ModificationObject>> labelsToChannels = new Dictionary<int, List<ModificationObject>>();
            Dictionary<int, HashSet<ModificationObject>> labelSets = new Dictionary<int, HashSet<ModificationObject>>();

            bool labelFreeChannel = false;
            // Channel 0 is reserved as an empty label set in two cases: the helper finds an
            // unlabeled peptide that could carry a label, or the first recorded per-site count is
            // 1, meaning each site has one label and the form without it becomes the other
            // channel.
            if (checkIfLabelFreeChannelExists(labelList, e) || (uniqueChannelCounts.Count != 0 && uniqueChannelCounts.ToList()[0] == 1))
            {
                labelSets[0] = new HashSet<ModificationObject>();
                labelFreeChannel = true;
                UsageCounter.ReportUsage("[Genesis] Isotopic label workflow enrichment: Label free channel exists");
            }
            else
                UsageCounter.ReportUsage("[Genesis] Isotopic label workflow enrichment: No label free channel");
            foreach (KeyValuePair<string, List<ModificationObject>> kvp in siteInfo)
            {
                // Example: with labels A and B on K, C and D on R, and A before B and C before D
                // in DeltaMassComparer order, the channels become {A, C} and {B, D}, or {}, {A,
                // C}, {B, D} when channel 0 is reserved.
                kvp.Value.Sort(ModificationObject.DeltaMassComparer);

                for (int i = 0; i < kvp.Value.Count; i++)
                {
                    int channel = labelFreeChannel ? i + 1 : i;
                    if (!labelSets.TryGetValue(channel, out HashSet<ModificationObject> tempSet))
                    {
                        tempSet = new HashSet<ModificationObject>();
                        labelSets[channel] = tempSet;
                    }
                    tempSet.Add(kvp.Value[i]);

                }
            }

            // With differing per-site counts the channels cannot be aligned, so no groups are
            // added; channelCount includes the empty channel 0 when it is reserved, giving 3 in
            // the example above.
            if (uniqueChannelCounts.Count == 1)
            {
                UsageCounter.ReportUsage("[Genesis] Isotopic label workflow enrichment: Channel consistency met");
                int channelCount = labelSets.Count();
                HashSet<string> skippedCMIDs = new HashSet<string>();
                HashSet<string> skippedMids = new HashSet<string>();
                foreach (LcRun lRun in e)
                {
                    foreach(var precursor in lRun)
                    {
                        // A precursor holding fewer fragment groups than there are channels lacks
                        // at least one channel; its IDs are gathered across all runs so that each
                        // is converted only once below.
                        if (precursor.Count() < channelCount)
                        {
                            skippedCMIDs.Add(precursor.PrimaryIsotopeCanonicalMoleculeID);
                            skippedMids.Add(precursor.PrimaryMoleculeId);
                        }
                    }
                }

                CustomModifiedSequenceParser parser = new CustomModifiedSequenceParser();
                List<ParsingError> errors = null;
                Dictionary<string, ModificationObject> uniqueModMap = new Dictionary<string, ModificationObject>();


                // Each unique modification ID is split into its first character and the remainder
                // with brackets removed, so "X[12.3]" gives "12.3" as the mass; IDs that isLabel
                // reports as labels are left out, and the map holds only non-label modifications
                // keyed by the full ID.
                var uniqueModifications = parser.GetAllUniqueModificationIDs(skippedCMIDs, ref errors);
                foreach (var modification in uniqueModifications)
                {
                    string cmid = modification;
                    char site = modification[0];
                    string mass = modification.Substring(1).Replace("[", "").Replace("]", "");
                    ModificationObject mod = new ModificationObject(cmid, mass, ModificationPositionType.Unknown, ModificationType.Adduct, 0, true);
                    if (!CMIDToPICMIDConverter.isLabel(mod))
                    {
                        uniqueModMap[cmid] = mod;
                    }
                }
                Dictionary<string, ModificationObject> uniquePiModMap = new Dictionary<string, ModificationObject>();
                foreach (var kvp in uniqueModMap)
                {
                    // The same modifications are re-keyed by site plus the bracketed total
                    // chemical formula, the form used by the MIDS conversion of molecule IDs
                    // below.
                    string piCMID = kvp.Key[0] + "[" + kvp.Value.TotalChemicalFormulaString + "]";
                    uniquePiModMap[piCMID] = kvp.Value;
                }

                Dictionary<int, Dictionary<string, string>> cmidsPerChannel = new Dictionary<int, Dictionary<string, string>>();
                Dictionary<int, Dictionary<string, string>> midsPerChannel = new Dictionary<int, Dictionary<string, string>>();
                Dictionary<int, Dictionary<string, string>> intMidsPerChannel = new Dictionary<int, Dictionary<string, string>>();
                Dictionary<int, Dictionary<string, ParsingResult>> parsingResultsPerChannel = new Dictionary<int, Dictionary<string, ParsingResult>>();

                // For each channel, its label set is applied to the skipped IDs three times: CMIDs
                // in KEEP format with the mass-keyed map, molecule IDs in MIDS format with the
                // formula-keyed map, and CMIDs again in INTMIDS format; the three calls share one
                // parsingResults dictionary, and results are later looked up by the precursor's
                // original IDs.
                foreach (var kvp in labelSets)
                {
                    Dictionary<string, ParsingResult> parsingResults = new Dictionary<string, ParsingResult>();
                    var modifier = new CMIDModifier(uniqueModMap, kvp.Value, false);
                    var cmids = modifier.applyModifications(skippedCMIDs, CMIDBuilder.ConvertionFormat.KEEP, ref parsingResults);

                    var piModifier = new CMIDModifier(uniquePiModMap, kvp.Value, false);
                    var mids = piModifier.applyModifications(skippedMids, CMIDBuilder.ConvertionFormat.MIDS, ref parsingResults);

                    var intMids = modifier.applyModifications(skippedCMIDs, CMIDBuilder.ConvertionFormat.INTMIDS, ref parsingResults);

                    cmidsPerChannel[kvp.Key] = cmids;
                    midsPerChannel[kvp.Key] = mids;
                    intMidsPerChannel[kvp.Key] = intMids;
                    parsingResultsPerChannel[kvp.Key] = parsingResults;
                }
                //Loop through experiment to construct labeled precursors and fragment groups
                foreach (LcRun lRun in e)
                {
                    // The run's data is loaded before its precursors are read, and exactly one of
                    // toCache or clearStorageItems follows at the end of the run.
                    lRun.loadCache(null);
                    bool updateCache = false;

                    var precursors = lRun.getPrecursors();
                    foreach (var kv in labelSets)
                    {
                        // Channels are handled one after another while each channel's precursors
                        // run in parallel; only significant, valid, most abundant precursors that
                        // still lack channels are touched.
                        Parallel.ForEach(precursors, p =>
                            {
                                if (p.IsSignificant && !p.Invalid && p.Count() < channelCount && p.MostAbundant)
                                {
                                    try
                                    {
                                        bool newlyCreated = false;

                                        string cmid = String.Empty;
                                        // A precursor whose CMID has no rewritten form for this
                                        // channel is marked Invalid, which also excludes it from
                                        // the channels processed after this one.
                                        if (cmidsPerChannel[kv.Key].TryGetValue(p.PrimaryIsotopeCanonicalMoleculeID, out cmid))
                                        {

                                            // These lookups use the indexer, so a missing MID or
                                            // IntMID throws into the catch below and skips this
                                            // precursor for this channel.
                                            string mid = midsPerChannel[kv.Key][p.PrimaryMoleculeId];
                                            string intmid = intMidsPerChannel[kv.Key][p.PrimaryIsotopeCanonicalMoleculeID];

                                            FragmentGroupMeta fragGroupMeta = p.PrecursorMeta.getChannelMetaFromCMID(cmid, true, ref newlyCreated);
                                            // A channel the precursor already holds is left as it
                                            // is; only missing channels are created, and any
                                            // creation marks the run for writing back.
                                            if (!p.containsFragmentGroup(cmid))
                                            {
                                                updateCache = true;
                                                FragmentGroup fg = new FragmentGroup(fragGroupMeta);
                                                p.addChannel(fg);
                                                fg.Meta.CanonicalMoleculeID = cmid;
                                                fg.Meta.IntMID = intmid;
                                                fg.Meta.MoleculeId = mid;
                                                // The mass that getPepMass returns for the new CMID
                                                // at the precursor's charge is divided by that
                                                // charge, so 2000.0 at charge 2 gives an m/z of
                                                // 1000.0.
                                                double pepMass = pm.getPepMass(fg.CanonicalMoleculeID, (ushort)p.Charge);
                                                double mz = pepMass / p.Charge;
                                                fg.Meta.MonoisotopicMz = mz;
                                                fg.Meta.Mass = pepMass;
                                                // The added spectrum stands for no real scan: its
                                                // scan number and scan event are -1, it takes the
                                                // retention time of the precursor's apex channel,
                                                // and it is flagged significant, apex and in silico.
                                                MS2Spectra spec = new MS2Spectra();

                                                spec.Significant = true;
                                                spec.MS1ApexRT = p.ApexChannel.MS1ApexRT;
                                                spec.IsApex = true;
                                                spec.Ms2ScanNumber = -1;
                                                spec.ScanEvent = -1;

                                                fg.addPSM(spec);
                                                spec.isInSilico = true;
                                                // Modifications parsed from the precursor's original
                                                // CMID for this channel are attached to the new
                                                // group, skipping entries with no ModObject.
                                                ParsingResult parsingResult = parsingResultsPerChannel[kv.Key][p.PrimaryIsotopeCanonicalMoleculeID];
                                                foreach (var mod in parsingResult.Modifications)
                                                {
                                                    if (mod.ModObject != null)
                                                        fg.addModification(mod.ModObject);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            p.Invalid = true;
                                        }


                                    }
                                    catch (Exception ex)
                                    {
                                        // Errors are logged on the experiment's message channel
                                        // and printed, and the remaining precursors are still
                                        // processed.
                                        MessageLogger.getInstance().logLine("Error with enriching workflow", ErrorLevel.INTERNALERROR, MessageType.ERROR, ex, messageChannel);
                                        Console.WriteLine(ex);
                                    }
                                }
                            });
                    }
                    // Only runs that gained a fragment group are written back to cache; the others
                    // just release their loaded storage items.
                    if (updateCache)
                        lRun.toCache(true, true);
                    else
                        lRun.clearStorageItems();
                }

            }
        }



        #region Helper Methods
        //Efficiently assesses whether or not a label free channel exists in the list of active labels
        private bool checkIfLabelFreeChannelExists(List<ModificationObject> labelList, Experiment e)
        {
            // Without experiment-wide precursor meta there is nothing to inspect, and the result
            // is false.
            if (e.experimentWidePrecursorMeta != null)
            {
                List<PrecursorMetaContainer> precursorMetaContainers = e.experimentWidePrecursorMeta.Values.ToList();
                foreach (PrecursorMetaContainer container in precursorMetaContainers)
                {
                    foreach (FragmentGroupMeta fg in container.fragmentGroupMetaDictionary.Values)
                    {
                        bool resultFound = false;
                        foreach (ModificationObject labelMod in labelList)
                        {
                            // A fragment group counts as labeled when the title of any active
                            // label maps through peptideModificationMap to a key listed in its
                            // ModificationsPresent.
                            if (e.peptideModificationMap.TryGetValue(labelMod.Title, out PeptideModificationMap pmm) && fg.ModificationsPresent.Contains(pmm.Key))
                            {
                                resultFound = true;
                                break;
                            }
                        }
                        if (!resultFound)
                        {
                            // For an unlabeled group, its stripped sequence is wrapped in
                            // underscores so that index 0 and the last index stand for the N- and
                            // C-termini, so "PEPK" becomes "_PEPK_"; the first position where any
                            // label is active returns true.
                            string trimmedSequence = "_" + container.StrippedSequence + "_";
                            for (int i = 0; i < trimmedSequence.Length; i++)
                            {
                                foreach (ModificationObject mod in labelList)
                                {
                                    if (mod.isActive(trimmedSequence[i].ToString(), i == 0, i == trimmedSequence.Length - 1, false, false, i, trimmedSequence))
                                        return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }
        #endregion Helper Methods
    }

}
