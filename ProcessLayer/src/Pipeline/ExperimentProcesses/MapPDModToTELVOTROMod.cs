/*
 * Maps the modification names the user selected in the library precursor filter onto the
 * experiment's modifications. It returns early when there is no selection. Each selected name
 * found in the ModificationManager repository is compared with every experiment modification by
 * canonical key without site. Matches are grouped under the repository modification's title.
 * Selected names that never match are logged. Titles matched by more than one experiment
 * modification are logged as ambiguous. Titles with exactly one match become the experiment's map.
 */
using System.Collections.Generic;
using ModificationDesigner;
using Genesis.TransferObjects;
using ProcessLayer.AnalysisProperties;
using ProteomicsTools.TransferObjects.SearchEngine.Modification;
using System.Linq;
using MessageLoggerNS;

namespace ProcessLayer.Pipeline.ExperimentProcesses
{
    public class MapPDModToTELVOTROMod : AbstractExperimentProcess
    {
        internal override void execute(ref Experiment e)
        {
            // Casts the profile and its settings to the external profile and library settings
            // types. A different type fails the cast with an exception.
            var modFilter = ((LibraryPrecursorSettings)((AnalysisPropertiesProfileExternal)e.AnalysisProfile).getLibraryPrecursorSettings()).modificationFilter;
            var modFilters = modFilter.get();
            List<string> userModFilterList = null;
            if (modFilters != null)
            {
                userModFilterList = ((IStringAutoFillTextFilters)modFilters).getSelectedChoices();
            }
            

            // With no selection the method returns before building the map, so the experiment's
            // existing map is left unchanged.
            if (userModFilterList == null)
                return;

            HashSet<string> notFoundMods = new HashSet<string>();

            // Null or empty names are never reported as not found.
            for (int i = 0; i < userModFilterList.Count;i++ )
            {
                if (!string.IsNullOrEmpty(userModFilterList[i]))
                notFoundMods.Add(userModFilterList[i]);
            }

            var telvotroModDictionary = ModificationManager.getInstance().loadModifications();

            List<ModificationObject> unAmbiguousMatches = new List<ModificationObject>();

            var pdModsList = e.getAllModifications();
            var telvotroModsListToPdMods = new Dictionary<string, List<ModificationObject>>();
            // Every experiment modification is tested against every selected name. A name that is
            // missing from the repository is skipped, and it stays in notFoundMods.
            foreach (var pdMod in pdModsList)
            {
                foreach (var name in userModFilterList)
                {
                    ModificationObject telvotroMod;
                    if (telvotroModDictionary.TryGetValue(name, out telvotroMod))
                    {
                        var key = pdMod.getCanonicalKeyWithoutSite();
                        // Only the canonical key without site is compared, so modifications that
                        // differ only in their site fall under the same title.
                        if (!key.Equals(telvotroMod.getCanonicalKeyWithoutSite()))
                            continue;

                        if (!telvotroModsListToPdMods.ContainsKey(telvotroMod.Title))
                        {
                            telvotroModsListToPdMods[telvotroMod.Title] = new List<ModificationObject>();
                        }

                        telvotroModsListToPdMods[telvotroMod.Title].Add(pdMod);
                        // A name is removed once it matches at least one experiment modification.
                        // Removing it again has no effect.
                        notFoundMods.Remove(name);
                    }
                }

               

            }

            if (notFoundMods.Count > 0)
            {
                string sb = string.Empty;

                // The names are joined with commas, e.g. {"A","B"} gives "A,B".
                foreach (var m in notFoundMods)
                {
                    if (string.IsNullOrEmpty(sb))
                        sb = m;
                    else
                        sb += "," + m;

                }
                MessageLogger.getInstance().logLine("The following Proteome Discover modifications will not be used for filter as they could not be mapped to modifications in Spectronaut:\n " + sb + "\nPlease import Proteome Discover modifications into Spectronauts from Settings in order to use them in the filter.", ErrorLevel.IRRECOVERABLE, MessageType.WARNING, null, e.getMessageChannel());
            }


            var unAmbiguousPdModsDictionary = new Dictionary<string, ModificationObject>();
            var unMappedMods = new List<string>();
            // A title with one experiment modification goes into the map. One with two or more,
            // e.g. a key shared by two experiment modifications, is listed as ambiguous and left
            // out.
            foreach (var kvpMods in telvotroModsListToPdMods)
            {
                if (kvpMods.Value.Count == 1)
                {
                    unAmbiguousPdModsDictionary[kvpMods.Key] = kvpMods.Value.First();
                }
                else
                {
                    unMappedMods.Add(kvpMods.Key);
                }
            }

            if (unMappedMods.Count > 0)
            {
                string sb = string.Empty;

                foreach (var m in unMappedMods)
                {
                    if (string.IsNullOrEmpty(sb))
                        sb = m;
                    else
                        sb += "," + m;

                }
                MessageLogger.getInstance().logLine("The following Proteome Discover modifications will not be used for filter as they could not be unambiguously mapped to modifications in Spectronaut:\n " + sb + "\nPlease import Proteome Discover modifications into Spectronaut from Settings in order to use them in the filter.", ErrorLevel.IRRECOVERABLE, MessageType.WARNING, null, e.getMessageChannel());

            }



            // Replaces the experiment's whole map with the unambiguous entries found in this call.
            e.unAmbiguousPDModificationMapToModRepository = unAmbiguousPdModsDictionary;




        }

        public override void abort()
        {
        }

        public override string getName()
        {
            return "Mapping Proteome Discoverer modifications to Spectronaut";
        }

        public override bool allowBroadcast()
        {
            return false;
        }
    }
}
