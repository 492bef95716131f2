/*
 * Fills in theoretical m/z values for one LC run's precursors and their fragment groups, then
 * sorts the run by precursor PICMID m/z. One PeptideMasses instance computes each mass from a
 * molecule ID and the precursor charge, and dividing that mass by the charge gives the m/z. If the
 * mass lookup throws for a fragment group, that group's precursor is marked invalid. The abort
 * flag is checked once per precursor, and execute returns false when it was set.
 */
using MessageLoggerNS;
using ProcessLayer.Pipeline.ExperimentProcesses;
using Genesis.TransferObjects;
using System;
using ProteomicsTools.Molecule;
using GenesisEnvironmentUtil;

namespace ProcessLayer.Pipeline.RunProcesses
{
    public class CalculatePrecursorMz : AbstractRunProcess
    {

        internal override bool execute(ref LcRun run, int runNr)
        {
            FragLib.PeptideMasses masses = new FragLib.PeptideMasses();
            int invalidatedPrecursors = 0;

            foreach (Precursor precursor in run)
            {
                if (abortProcess)
                    break;

                // A precursor that is already invalid is skipped as a whole, including its
                // fragment groups.
                if ((precursor.Invalid))
                    continue;

                // The m/z is computed only when unset (0), so values loaded earlier are kept.
                // Example: mass 2000 at charge 2 gives 1000.
                if (precursor.PrecursorMeta.PICMIDMZ == 0)
                {
                    double mass = masses.getPepMass(precursor.PrimaryIsotopeCanonicalMoleculeID, (ushort)precursor.Charge);
                    double mz = mass / precursor.Charge;
                    precursor.PrecursorMeta.PICMIDMZ = mz;
                }

                foreach (FragmentGroup fg in precursor)
                {
                    // A group without metadata is skipped because its computed values are stored
                    // in Meta.
                    if (fg.Meta == null)
                        continue;

                    // A nonzero m/z means it is already known, so it is not recomputed.
                    if (fg.MonoisotopicMz != 0)
                        continue;

                    try
                    {
                        // The precursor's charge is used here, not a charge of the fragment group.
                        // Example: mass 1500 under a charge-3 precursor gives m/z 500.
                        double mass = masses.getPepMass(fg.CanonicalMoleculeID, (ushort)precursor.Charge);
                        double mz = mass / precursor.Charge;
                        fg.Meta.MonoisotopicMz = mz;
                        fg.Meta.Mass = mass;
                    }
                    catch (Exception)
                    {
                        // The remaining fragment groups of this precursor are still processed
                        // after it has been marked invalid.
                        precursor.Invalid = true;
                        invalidatedPrecursors++;
                    }
                }
            }
            // Sorting happens even after an abort, so the run leaves sorted by PICMID m/z.
            run.sortByPICMIDMz();
            return !abortProcess;
        }

        #region AbstractRunProcess member functions


        public override void abort()
        {
            abortProcess = true;
        }

        public override string getName()
        {
            return "Calculating Theoretical Monoisotopic Precursor Mass...";
        }

        /// <summary>
        /// Unlike the experiment processes, this run process does not allow broadcast.
        /// </summary>
        public override bool allowBroadcast()
        {
            return false;
        }
        #endregion
    }
}
