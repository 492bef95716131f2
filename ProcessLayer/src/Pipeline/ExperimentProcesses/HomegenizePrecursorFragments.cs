using EnvironmentVariables;
using Util = GenesisEnvironmentUtil.Util;
using GenesisEnvironmentUtil;
using Genesis.TransferObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using FragLib.Fragments;
using FragLib;
using FragLib.TransferObjects;

namespace ProcessLayer.Pipeline.ExperimentProcesses
{
    /// <summary>
    /// Fills in, for each precursor fragment group, the fragment ions that other fragment groups of
    /// the same precursor have but this group's apex spectrum lacks, using theoretical m/z values.
    /// </summary>
    class HomegenizePrecursorFragments : AbstractExperimentProcess
    {
        internal override void execute(ref Experiment e)
        {
            bool consensusImplied = ((ProcessLayer.AnalysisProperties.AnalysisPropertiesProfile)e.AnalysisProfile).generateConsensusFragmentSpectra();
            // Runs only when the analysis profile asks for consensus fragment spectra.
            if (!consensusImplied) return;

            GetTheoreticalFragmentMz theoreticalFragment = new GetTheoreticalFragmentMz(false);
            bool optimiePerformance = ((ProcessLayer.AnalysisProperties.AnalysisPropertiesProfile)e.AnalysisProfile).optimizePerformance();

            Fragmentation fm = new Fragmentation(null);

            foreach(LcRun run in e)
            {
                if (!run.Abort)
                {
                    // A failed cache load is only written to the console; the run is still
                    // processed and written back with toCache.
                    try
                    { 
                        run.loadCache();
                    }
                    catch(Exception ex)
                    {
                        Console.Write(ex);
                    }

                    foreach (Precursor precursor in run)
                    {
                        if (precursor.Invalid) continue;

                        // With performance optimization on, only the most abundant precursor (set
                        // by CalculateAbundanceMetrics) is filled in, so that step has to run
                        // first.
                        if (precursor.MostAbundant || !optimiePerformance)
                        {
                            //First make a list of all the available fragment meta.
                            HashSet<int> availableFragmentKeys = new HashSet<int>();

                            //Loop though the Between-Run fragment groups (located in a protein group)
                            foreach (FragmentGroup fg in precursor)
                            {
                                //Get the metas which are meaningful to a general run.
                                List<int> fragmentMetaKeys = fg.Meta.getAllFragmentMeta();

                                //Loop through the fragmentMeta and add to the set.
                                for (int i = 0; i < fragmentMetaKeys.Count; i++)
                                {
                                    availableFragmentKeys.Add(fragmentMetaKeys[i]);
                                }
                            }

                            //Convert the set into a list.
                            List<int> availableFragmentList = availableFragmentKeys.ToList();

                            //Second we need to determine which fragments in the fragment group are missing.
                            //We can compare this list with the available fragments in the summary peptide scan.
                            foreach (FragmentGroup fg in precursor)
                            {
                                List<FragmentIon> ionsToAdd = new List<FragmentIon>();

                                //Get the summary peptide scan.
                                MS2Spectra apexPSM = fg.ApexMs2Spectra;

                                //List containing the available fragment key ids.
                                HashSet<int> psmsFragmentMetaKeys = new HashSet<int>();

                                // A missing or in-silico apex spectrum adds no keys, so every
                                // available fragment is treated as missing for it.
                                if (apexPSM != null && !apexPSM.isInSilico)
                                {
                                    foreach (FragmentIon fi in apexPSM)
                                    {
                                        psmsFragmentMetaKeys.Add(fi.MetaKey);
                                    }
                                }

                                if (psmsFragmentMetaKeys.Count < availableFragmentList.Count)
                                {
                                    //Loop through the unavailableFragments and subset those fragments.
                                    for (int i = 0; i < availableFragmentList.Count; i++)
                                    {
                                        if (!psmsFragmentMetaKeys.Contains(availableFragmentList[i]))
                                        {
                                            FragmentIon fiTemp = fg.cloneFragmentIon(availableFragmentList[i]);
                                            // Skips ions already held as a metric on the group, so
                                            // running this step again adds no duplicates.
                                            if (fiTemp != null && fg.getFragmentMetric(fiTemp.MetaKey) == null)
                                            {
                                                ionsToAdd.Add(fiTemp);
                                            }
                                        }
                                    }
                                }

                                if (ionsToAdd.Count > 0)
                                {
                                    List<ProteomicsTools.Molecule.FragmentIon> fragments = new List<ProteomicsTools.Molecule.FragmentIon>();
                                    foreach (FragmentIon fiTemp in ionsToAdd)
                                    {
                                        // Precursor-type and invalid ions are not sent for m/z
                                        // calculation, which makes the list shorter than
                                        // ionsToAdd.
                                        if (fiTemp.Meta.Type != IonTypes.pre && !fiTemp.Invalid)
                                        {
                                            ProteomicsTools.Molecule.FragmentIon temp = new ProteomicsTools.Molecule.FragmentIon(fiTemp.Meta.Type, fiTemp.Meta.Position, double.NaN, fiTemp.Meta.Charge, fiTemp.Meta.LossType);
                                            fragments.Add(temp);
                                        }
                                    }
                                    fm.getFragments(fg.CanonicalMoleculeID, ref fragments, null);
                                    // Pairing by index is done only when every ion got a
                                    // theoretical fragment; otherwise the index of ionsToAdd would
                                    // no longer match.
                                    if (fragments.Count == ionsToAdd.Count)
                                    {
                                        for (int i = 0; i < ionsToAdd.Count; i++)
                                        {
                                            fg.addFragmentMetric(ionsToAdd[i].MetaKey, fragments[i].Mz, true);
                                        }
                                    }
                                    else
                                    { 
                                        // Fallback: matches computed fragments to the apex
                                        // spectrum's ions, which include the ions to add (cloned
                                        // into it above), by type, position, loss type and
                                        // charge. A first match adds the metric; the flag false
                                        // leaves an existing metric's evidence count alone.
                                        foreach (FragmentIon temp in apexPSM)
                                        {
                                            foreach(var f in fragments)
                                            {
                                                if(temp.Meta.Type.Equals(f.Type)&& temp.Meta.Position==f.Position && temp.Meta.LossType.Equals(f.LossType)&& temp.Meta.Charge==f.Charge)
                                                {
                                                    fg.addFragmentMetric(temp.MetaKey, f.Mz, false);

                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Written back to the cache even when the load above failed.
                    run.toCache();
                }
                EnvironmentVariables.Util.FlushFullGC(true,false);
            }
        }

        public override void abort() { }

        public override string getName()
        {
            return "Homogenizing precursor fragments...";
        }

        public override bool allowBroadcast()
        {
            return (int)Util.SOFTWAREVERSION >= (int)SoftwareVersionType.AGENT_V8;
        }
    }
}
