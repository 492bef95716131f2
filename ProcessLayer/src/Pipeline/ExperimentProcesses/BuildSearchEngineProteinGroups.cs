/*
 * Turns each most-abundant precursor's search-engine leading protein IDs into protein groups and
 * attaches them to that precursor. execute skips null or empty experiments. Otherwise
 * buildProteinGroups first sets the static default protein group type shared by all Precursor
 * objects, based on whether protein inference is enabled. It then walks every run and precursor
 * and classifies each precursor as target, contaminant or decoy. Accession numbers are resolved
 * through the experiment's SearchEngineProteinDb, and a Protein is created only for accessions not
 * yet in it, so later precursors share the same Protein instance.
 */
namespace ProcessLayer.Pipeline.ExperimentProcesses
{
    using EnvironmentVariables;
    using Genesis.TransferObjects;

    using ProcessLayer.AnalysisProperties;

    using ProteomicsTools.Molecule;
    using ProteomicsTools.Parser;

    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;

    /// <remarks>
    /// This process builds protein groups based on the search engine identified proteins.
    /// </remarks>
    public class BuildSearchEngineProteinGroups : AbstractExperimentProcess
    {
        protected bool isAborted = false;
        internal override void execute(ref Experiment e)
        {
            // The Count check also guarantees that e[0] exists, which buildProteinGroups reads to
            // reach the analysis profile.
            if(e != null && e.Count > 0)
            { buildProteinGroups(e, false); }
            else
            { return; }
        }
        /// <summary>
        /// Builds the protein groups.
        /// </summary>
        /// <param name="e">The e.</param>
        /// <param name="onlyDecoys">if set to <c>true</c> [only decoys].</param>
        protected void buildProteinGroups(Experiment e,bool onlyDecoys)
        {
            // The parent profile of the first run alone decides this setting for the whole
            // experiment.
            var doProteinInference = ((AnalysisPropertiesProfile) e[0].getParent().AnalysisProfile).doProteinInference();
            if (doProteinInference)
            {
                // defaultProteinGroupType is static, so this choice affects every Precursor,
                // including later steps that call
                // getAccessionNumbers(Precursor.defaultProteinGroupType).
                Precursor.defaultProteinGroupType = ((AnalysisPropertiesProfile) e[0].getParent().AnalysisProfile).getDefaultProteinGroupType();
            }
            else
            {
                Precursor.defaultProteinGroupType = ProteinGroupType.SEACH_ENGINE_PROTEIN_IDS;
            }

            foreach (LcRun r in e)
            {
                foreach (Precursor d in r)
                {
                    // Precursors that are not most abundant get no groups from this pass.
                    if(!d.MostAbundant) { continue; }
                    var pType = ProteinType.TARGET;

                    // Decoy takes precedence over contaminant: with IsContaminant true and IsDecoy
                    // true, the first branch is skipped and the type becomes DECOY.
                    if (d.IsContaminant && !d.IsDecoy)
                    {
                        pType = ProteinType.CONTAMINANT;
                    }
                    else if (d.IsDecoy)
                    {
                        pType = ProteinType.DECOY;
                    }
                    // Each entry of matchingGroups is one group whose accession numbers are joined
                    // by ParserUtil.PROTEIN_SEPARATOR, as split below.
                    var matchingGroups = ParserUtil.parseUniqueProteinGroupIds(d.SEAnnotatedLeadingProteinIds).ToArray();
                    var proteinGroups = new List<ProteinGroup>();
                    for (int j = 0; j < matchingGroups.Length; j++)
                    {
                        var g = matchingGroups[j];
                        var currGroup = g.Split(ParserUtil.PROTEIN_SEPARATOR);
                        if (currGroup != null && currGroup.Length > 0)
                        {
                            var pag = new ProteinGroup(pType);
                            for (int i = 0; i < currGroup.Length; i++)
                            {
                                var accNo = currGroup[i];
                                Protein dupl;
                                if (!e.SearchEngineProteinDb.TryGetValue(accNo, out dupl))
                                {
                                    
                                    // A new protein takes its decoy flag from the precursor that
                                    // first mentions the accession; later precursors reuse it
                                    // unchanged, whatever their own flag.
                                    dupl = new Protein(accNo,"",e.fetchSequenceFromFastaRepository(accNo),d.IsDecoy,Protein.EDecoyTypes.NA);
                                    e.SearchEngineProteinDb[accNo] = dupl;
                                }

                                pag.addProtein(dupl);

                            }
                            proteinGroups.Add(pag);
                        }
                        else
                        {
                            
                            Console.WriteLine("No Protein Id present: " + d.SEAnnotatedLeadingProteinIds);
                        }
                    }
                    // The list is attached even when empty, and always under
                    // SEACH_ENGINE_PROTEIN_IDS, whatever default type was chosen above.
                    d.addProteinGroups(proteinGroups, ProteinGroupType.SEACH_ENGINE_PROTEIN_IDS);
                }
            }
            
        }


        public override void abort() { isAborted = true; }


        public override string getName()
        {
            if (GenesisEnvironmentUtil.Util.SOFTWAREVERSION >= SoftwareVersionType.AGENT_V8)
            {
                return "Building Search Engine Protein Groups...";
            }
            return "Building Search Engine Protein Groups...";
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public override bool allowBroadcast()
        {
            // Broadcasting is allowed only from software version AGENT_V8 onward.
            return GenesisEnvironmentUtil.Util.SOFTWAREVERSION >= SoftwareVersionType.AGENT_V8  ;
        }
    }
}
