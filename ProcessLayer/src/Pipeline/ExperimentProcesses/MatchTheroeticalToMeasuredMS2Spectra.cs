/*
 * Walks every run until aborted, collecting the significant MS2 spectra of all its precursors and
 * sorting them by scan number. For each spectrum it generates a/b/y theoretical fragments and
 * reads the centroided scan. It clusters theoretical fragments whose m/z lie within 0.2 of the
 * cluster's first m/z and keeps one fragment per cluster, chosen by PriorityComparerer. It then
 * bins the measured spectrum with a fixed 0.2 window. Any exception marks the precursor Invalid,
 * with no log entry.
 */
using FragLib.Fragments;
using GenesisEnvironmentUtil;
using Genesis.TransferObjects;
using MessageLoggerNS;
using ProcessLayer.DAOProcesses;
using ProcessLayer.SpectraSearch;
using ProteomicsTools.Molecule;
using ProteomicsTools.MSAlgorithms;
using ProteomicsTools.MSAlgorithms.KDimMassSearchSpecific;
using ProteomicsTools.SpeclibCaching;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProcessLayer.Pipeline.ExperimentProcesses
{
    public class MatchTheroeticalToMeasuredMS2Spectra : AbstractExperimentProcess
    {
        private bool abortProcess = false;

        internal override void execute(ref Experiment e)
        {
            foreach (var lcRun in e)
            {
                // Abort stops before the next run begins. Within a run, the check below skips the
                // remaining spectra, and raw.close is still reached.
                if (abortProcess)
                    break;

                var raw = RawAccess.getRawAccess(lcRun);


                var fragFilter = new FragmentFinder(Util.FRAGMENT_DELTA_MZ_PPM_TOLERANCE);

                var ms2List = new List<MS2Spectra>();

                // gather fragments
                foreach (Precursor precursor in lcRun)
                {
                        // Unlike GenerateTheoreticalFragmentIons, this includes invalid and decoy
                        // precursors. Spectra are chosen only by their Significant flag.
                        foreach (FragmentGroup fragmentGroup in precursor)
                        {
                            foreach (MS2Spectra ms2 in fragmentGroup)
                            {
                                if (ms2.Significant)
                                {
                                    ms2List.Add(ms2);
                                }
                            }
                        }
                }

                // sort by scan number
                ms2List =
                    ms2List.OrderBy(x => x.Ms2ScanNumber)
                        .ToList();

                // read/search fragments
                foreach (MS2Spectra ms2 in ms2List)
                {
                    // Here prec is the precursor, and the variable named precursor holds the
                    // fragment group that owns this spectrum.
                    var prec = ms2.getParent().getParent();
                    var precursor = ms2.getParent();
                    if (abortProcess)
                        continue;

                    var fragmentation = new FragLib.Fragments.Fragmentation(null);
                    // Requests a, b and y ions with the common loss types, bounds from
                    // Double.MinValue to Double.MaxValue, the stripped sequence length minus one
                    // and false.
                    var fragmentOptions = new FragLib.Fragments.FragmentationOptions(new HashSet<FragLib.TransferObjects.IonTypes>() { FragLib.TransferObjects.IonTypes.a, FragLib.TransferObjects.IonTypes.b, FragLib.TransferObjects.IonTypes.y }, ProteomicsTools.Molecule.CommonFragmentLossTypesFactory.getInstance().getCommonLossTypes(), Double.MinValue, Double.MaxValue, prec.StrippedSequence.Length-1,false);
                    try
                    {
                        List<ProteomicsTools.Molecule.FragmentIon> theoritcalFragments = fragmentation.getFragments( precursor.CanonicalMoleculeID, prec.Charge,
                            fragmentOptions);

                        var spectrum = raw.getCentroidedMs2Spectra(ms2.ScanEvent, ms2.Ms2ScanNumber);

                        // Clustering below compares each fragment only with the current cluster's
                        // anchor, so it groups consecutive fragments in this sorted order.
                        theoritcalFragments.Sort();
                        // merge lists that overlapp by constructing a dictionary
                        var dict = new Dictionary<double, List<ProteomicsTools.Molecule.FragmentIon>>();

                        // An m/z of 0 means no cluster has been started yet.
                        var prevMz = 0.0;
                        foreach (var theoritcalFragment in theoritcalFragments)
                        {
                            // For example, with m/z values 200.00, 200.15, 200.30 and 200.45, the
                            // value 200.15 joins 200.00. Then 200.30 is 0.30 from the anchor and
                            // starts a new cluster, and 200.45 joins 200.30.
                            if (prevMz == 0 || Math.Abs(prevMz - theoritcalFragment.Mz) > 0.2)
                            {
                                prevMz = theoritcalFragment.Mz;
                                // The dictionary key is the anchor m/z of the cluster.
                                dict[prevMz] = new List<ProteomicsTools.Molecule.FragmentIon> { theoritcalFragment };
                            }
                            else
                            {
                                dict[prevMz].Add(theoritcalFragment);
                            }
                        }

                        var theoretical = new List<ProteomicsTools.Molecule.FragmentIon>();
                        foreach (var fiList in dict)
                        {
                            // A single-member cluster keeps its fragment. A larger cluster keeps
                            // its first member after sorting by PriorityComparerer.
                            if (fiList.Value.Count == 1)
                            {
                                theoretical.Add(fiList.Value[0]);
                            }
                            else
                            {
                                // take the first one after sorting
                                fiList.Value.Sort(ProteomicsTools.Molecule.FragmentIon.PriorityComparerer);
                                theoretical.Add(fiList.Value[0]);
                            }
                        }

                        // The window size is 0.2 in total, i.e. ±0.1 around each position.
                        var binningSearchStrategy = new StaticWindowBinningStrategy(0.2); // +-0.1 window size
                        var filter = new PriorityBasedSpectraSearch();// assigns measuered m/z and intensity to Fragments if theoratical can be matched

                        binningSearchStrategy.createBins(spectrum);
                      
                    }
                    catch (Exception exp)
                    {
                        // A failure on any spectrum marks the whole precursor Invalid, and the
                        // loop continues with the next spectrum.
                        prec.Invalid = true;
                    }
                }
                raw.close();
            }
        }

        public override void abort()
        {
            abortProcess = true;
        }

        public override string getName()
        {
            return "Searching Fragment Ions in Spectra...";
        }

        public override bool allowBroadcast()
        {
            return true;
        }
    }
}
