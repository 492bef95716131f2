/*
 * Computes theoretical m/z values for fragments already attached to apex MS2 spectra and records
 * them on the fragment group. The run's cache is loaded before its precursors are walked and is
 * cleared afterwards. For each fragment, the fragment library is asked for m/z by ion type,
 * position, charge and loss type, and the result is stored as a fragment metric. When validation
 * is on and a measured m/z exists, a fragment that fails the delta-m/z check and cannot recover a
 * neutral-loss type is marked Invalid. For apex spectra this also increments the static counter
 * that FinalizePipelineMessages reports.
 */
using EnvironmentVariables;
using Util = GenesisEnvironmentUtil.Util;
using System;
using System.Collections.Generic;
using FragLib.Fragments;
using GenesisEnvironmentUtil;
using Genesis.TransferObjects;
using MessageLoggerNS;
using ProcessLayer.Pipeline.ExperimentProcesses;
using ProteomicsTools.Molecule;
using FragLib.TransferObjects;


namespace ProcessLayer.Pipeline.ExperimentProcesses
{
    public class GetTheoreticalFragmentMz : AbstractExperimentProcess
    {
        private bool abortProcess = false;
        /// <summary>
        /// A single Fragmentation instance is reused for every spectrum this process handles.
        /// </summary>
        FragLib.Fragments.Fragmentation fragment = new FragLib.Fragments.Fragmentation();

        /// <summary>
        /// When false, theoretical m/z values are recorded but no fragment is invalidated.
        /// </summary>
        private bool validateWithMeasured = true;

        public GetTheoreticalFragmentMz(bool validateWithMeasured=true)
        {
            this.validateWithMeasured = validateWithMeasured;
        }

        internal override void execute(ref Experiment e)
        {
            foreach (LcRun lcRun in e)
            {
                // The cache is loaded before iteration and cleared at the end of the run, so only
                // one run's items are held at a time.
                lcRun.loadCache();
                foreach (Precursor precursor in lcRun)
                {
                    if (!precursor.Invalid)
                    {
                        foreach (FragmentGroup fragmentGroup in precursor)
                        {
                            // After abort, the remaining groups are skipped while the loops still
                            // run to the end.
                            if (abortProcess)
                                continue;
                            if (fragmentGroup.ApexMs2Spectra != null)
                                generateTheoreticalQ3ForAllFragmentsInPSM(fragmentGroup.ApexMs2Spectra);
                        }
                    }
                }
                lcRun.clearStorageItems();
            }
        }

        /// <summary>
        /// Generate all theoretical fragment mz for the fragments in the given spectrum
        /// </summary>
        /// <param name="ms2"></param>
        public void generateTheoreticalQ3ForAllFragmentsInPSM(MS2Spectra ms2)
        {
            List<ProteomicsTools.Molecule.FragmentIon> theoreticalFragmentList = new List<ProteomicsTools.Molecule.FragmentIon>();
            //// get list of fragments from the PSM
            try
            {
                foreach (Genesis.TransferObjects.FragmentIon fragment in ms2)
                {
                    // Fragments of type Da and fragments already Invalid get no theoretical entry.
                    // Each entry starts with NaN m/z, to be filled by the library call below.
                    if ((fragment.Meta.Type != IonTypes.Da)
                        && (fragment.Invalid == false))
                    {
                        var ion = new ProteomicsTools.Molecule.FragmentIon(fragment.Meta.Type, fragment.Meta.Position, Double.NaN,
                            (ushort)fragment.Meta.Charge, fragment.Meta.LossType);
                        theoreticalFragmentList.Add(ion);
                    }
                }
            }
            catch (Exception exp)
            {
                // An exception here is swallowed, and the entries added before it are still used.
                Console.Write("");
            }

            // The list is passed by reference, and its Mz values are read in the matching loop
            // below.
            fragment.getFragments( ms2.getParent().CanonicalMoleculeID,
                ref theoreticalFragmentList);

            foreach (Genesis.TransferObjects.FragmentIon frag in ms2)
            {
                if (frag.Invalid == false)
                {
                    foreach (ProteomicsTools.Molecule.FragmentIon fr in theoreticalFragmentList)
                    {
                        // A measured fragment matches a theoretical one on type, position, loss
                        // type and charge. Only the first match is used because of the break.
                        if (frag.Meta.Type.Equals(fr.Type) && frag.Meta.Position.Equals(fr.Position) &&
                                   frag.Meta.LossType.Equals(fr.LossType) && frag.Meta.Charge == fr.Charge)
                        {
                            // The metric is stored before validation, so a fragment invalidated
                            // just below keeps its theoretical m/z metric.
                            ms2.getParent().addFragmentMetric(frag.MetaKey, fr.Mz, true);
                            // A measured m/z of 0 or less is treated as not measured and is never
                            // validated.
                            if (validateWithMeasured && frag.MeasuredMZ > 0f)
                            {
                                // Recovery of a neutral-loss type is attempted only when the
                                // delta-m/z check fails. The fragment stays valid if recovery
                                // succeeds.
                                if (!frag.ValidateAbsDeltaMz() && !frag.tryRecoverModSpecificNeutralLossType())
                                {
                                    var cc = ms2.getParent().getParent();
                                    frag.Invalid = true;
                                    if (ms2.IsApex)
                                        Genesis.TransferObjects.FragmentIon.invalidFragmentDeltaMzCount++;
                                }
                            }
                            break;
                        }
                    }
                }
            }
        }

        public override void abort()
        {
            abortProcess = true;
        }

        public override string getName()
        {
            return "Calculating theoretical fragment mz...";
        }

        public override bool allowBroadcast()
        {
            // Broadcast is allowed only from AGENT_V8 onward.
            return Util.SOFTWAREVERSION >= SoftwareVersionType.AGENT_V8;
        }
    }
}
