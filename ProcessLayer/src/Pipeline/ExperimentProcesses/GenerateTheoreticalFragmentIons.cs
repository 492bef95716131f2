/*
 * Searches each non-aborted run's spectra for theoretical fragment ions. For a run, it opens raw
 * access and collects the MS2 spectra of significant fragment groups. It then sorts them by scan
 * number. For each spectrum (only apex spectra when the profile asks for that), it generates a/b/y
 * fragments for the group's molecule and reads the scan. It gets peaks from a peak detector for
 * profile scans, or by converting the points directly for centroided scans. Both lists go to
 * PriorityBasedSpectraSearch. A failure on one spectrum is logged and marks its precursor Invalid,
 * and processing moves on to the next spectrum.
 */
using System;
using System.Collections.Generic;
using FragLib.Fragments;
using Genesis.TransferObjects;
using MessageLoggerNS;
using ProcessLayer.DAOProcesses;
using ProcessLayer.Export;
using ProcessLayer.SpectraSearch;
using ProteomicsTools.Molecule;
using System.Linq;
using ProteomicsTransferObjects;
using ProteomicsTransferObjects.Analyte;


namespace ProcessLayer.Pipeline.ExperimentProcesses
{
    public class GenerateTheoreticalFragmentIons : AbstractExperimentProcess 
    {
        /// <summary>
        /// Set by abort() from outside. It is checked before each run and before each spectrum, so
        /// work stops at the next check rather than at once.
        /// </summary>
        private bool abortProcess = false;

        public override void abort()
        {
            abortProcess = true;
        }

        public override bool allowBroadcast()
        {
            return false;
        }

        public override string getName()
        {
            return "Searching Fragment Ions in Spectra...";
        }

        internal override void execute(ref Experiment e)
        {
            // Reads the apex-only setting through the first run's parent profile, so the
            // experiment must hold at least one run.
            var useOnlyApexFragments = e[0].getParent().AnalysisProfile.getUseOnlyApexPSM();


            int lcRun_count = 0;
            foreach (var lcRun in e)
            {
                // The counter is zero-based and increments after it is read: the first run logs
                // "Searching Run 0 of N".
                MessageLogger.getInstance().logLine("Searching Run " + lcRun_count++ + " of " + e.Count, ErrorLevel.MESSAGE, MessageType.WARNING, null, e.getMessageChannel());

                // Go over all spectra and update fragments.
                if (!lcRun.Abort && !abortProcess)
                {
                    // One raw handle serves all spectra of this run and is closed after the
                    // spectrum loop.
                    var raw = RawAccess.getRawAccess(lcRun);

                    var ms2List = new List<MS2Spectra>();

                    // gather fragments
                    foreach (Precursor precursor in lcRun)
                    {
                        // Invalid precursors are skipped unless they are decoys, which are
                        // searched even when Invalid.
                        if (!precursor.Invalid || precursor.IsDecoy)
                        {


                            foreach (FragmentGroup fragmentGroup in precursor)
                            {
                                if (fragmentGroup.IsSignificant)
                                {
                                    foreach (MS2Spectra ms2 in fragmentGroup)
                                    {
                                        ms2List.Add(ms2);
                                    }
                                }
                            }


                        }
                    }

                    // sort by scan number
                    ms2List =
                        ms2List.OrderBy(x => x.Ms2ScanNumber)
                            .ToList();

                    // read/search fragments

                    var backgroundNoiseLevel = raw.getBackgroundNoiseLevel();


                    // Spectra are visited in ascending scan number after the sort above.
                    foreach (MS2Spectra ms2 in ms2List)
                    {
                        // When the profile asks for apex only, non-apex spectra are skipped;
                        // otherwise all collected spectra are searched.
                        if (ms2.IsApex || useOnlyApexFragments == false)
                        {
                            var precursor = ms2.getParent().getParent();
                            var fragmentGroup = ms2.getParent();
                            // After abort the loop keeps iterating but does no work, so raw.close
                            // below is still reached.
                            if (abortProcess)
                                continue;

                            //Generate theoritcal spectrum for this precursor
                            var fragment = new FragLib.Fragments.Fragmentation();
                            // Requests a, y and b ions with the common loss types. The last
                            // argument is the stripped sequence length minus one, e.g. 9 for a
                            // 10-residue sequence.
                            var fragmentOptions = new FragLib.Fragments.FragmentationOptions(new HashSet<FragLib.TransferObjects.IonTypes>() { FragLib.TransferObjects.IonTypes.a, FragLib.TransferObjects.IonTypes.y, FragLib.TransferObjects.IonTypes.b }, CommonFragmentLossTypesFactory.getInstance().getCommonLossTypes(), 100, Double.MaxValue, precursor.StrippedSequence.Length-1);
                            try
                            {
                                var theoritcalFragment = fragment.getFragments(fragmentGroup.CanonicalMoleculeID,
                                    precursor.Charge,
                                    fragmentOptions);

                                var spectrum = raw.getMS2Spectra(ms2.ScanEvent, ms2.Ms2ScanNumber);

                                var isCentroidedScan =
                                    raw.isCentroidedScan(ms2.Ms2ScanNumber);

                                // Theoretical fragments are sorted before they are handed to the
                                // search.
                                theoritcalFragment.Sort();
                                var detectedPeaks = new List<ProteomicsTools.MSAlgorithms.MSPeak>();
                                // Profile scans need peak picking against the run's background
                                // noise level. Centroided scans already hold peaks.
                                if (!isCentroidedScan)
                                {
                                    var doubleMSPeakDetector = new ProteomicsTools.MSAlgorithms.DoubleMSPeakDetector(40.0,
                                        backgroundNoiseLevel);
                                    detectedPeaks = doubleMSPeakDetector.detect(spectrum);
                                }
                                else
                                {
                                    // The spectrum array holds m/z in row 0 and intensity in row
                                    // 1, one column per point. Each column becomes one MSPeak,
                                    // with the m/z in three slots, the intensity, and the column
                                    // index.
                                    for (int peakIndex = 0; peakIndex < spectrum.GetLength(1); peakIndex++)
                                    {
                                        detectedPeaks.Add(new ProteomicsTools.MSAlgorithms.MSPeak((float)spectrum[0, peakIndex], (float)spectrum[0, peakIndex], (float)spectrum[1, peakIndex], peakIndex, (float)spectrum[0, peakIndex]));
                                    }
                                }
                                var filter = new PriorityBasedSpectraSearch();
                                // Both lists are passed by reference together with the spectrum
                                // and noise level.
                                filter.search(ms2, backgroundNoiseLevel, ref theoritcalFragment, ref detectedPeaks);
                            }
                            catch (Exception exp)
                            {
                                MessageLogger.getInstance().logLine(exp.Message, ErrorLevel.IRRECOVERABLE,
                                    MessageType.WARNING, exp, lcRun.getParent().getMessageChannel());
                                // An Invalid precursor is left out by later steps that test this
                                // flag, such as GetTheoreticalFragmentMz and the retention time
                                // medians.
                                precursor.Invalid = true;
                            }
                        }
                    }

                    raw.close();
                }
            }

        }


    }
}
