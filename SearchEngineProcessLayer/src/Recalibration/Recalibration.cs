/*
 * Retrains a run's MS1 and MS2 mass calibrations from the results of a search. doRecalibration is
 * the entry point: on a first pass it first refreshes the shared tolerance factors. The
 * constructor then draws a shuffled PSM subset and turns it into precursor data points and
 * fragment data points. Each set goes to trainMassCalibration, and the result is written straight
 * back into the run. trainMassCalibration picks a model by the number of data points and, on a
 * first pass, wraps the new model together with the old one.
 */
using ProteomicsTools.Molecule;
using ProteomicsTools.MSAlgorithms;
using System;
using System.Collections.Generic;
using System.Linq;

using SearchEngine_TransferObjects;
using MassRecalibrationLibrary;
using BGSRawAPI;
using FragLib.Fragments;
using EnvironmentVariables;
using System.IO;

namespace SearchEngineProcessLayer.Recalibration
{
    class Recalibration
    {
        /// <summary>
        /// Fixed seed, so the shuffle that picks the PSM subset repeats from one program start to
        /// the next.
        /// </summary>
        static Random rng = new Random(2402);
        /// <summary>
        /// Caps both the PSMs used for precursor points and the fragment points used for MS2
        /// training.
        /// </summary>
        private int sizeOfSubset = 8000;

        /// <summary>
        /// Shared by all instances. The values start at 1.5 and are overwritten on each first-pass
        /// call of doRecalibration, so a later second pass uses the factors read in the last first
        /// pass.
        /// </summary>
        static double MS1ToleranceFactor = 1.5;
        static double MS2ToleranceFactor = 1.5;
    
        /// <summary>
        /// Runs the whole recalibration as a side effect that updates run in place; MS1 and MS2
        /// training use the same PSM subset.
        /// </summary>
        private Recalibration(ref Run run, List<PSMObject> PSMsFromSearch, bool firstPassSearch)
        {
            List<PSMObject> PSMRandomSubset = getRandomSubset(PSMsFromSearch);

            DataManager dataManager = DataManager.callOpenManager(run.getParent(), DataManagerLoadingType.FULL);
            run.m1MassCalibration = trainMassCalibration(getDataPointsFromPSMs(PSMRandomSubset, dataManager, run.index), run.m1MassCalibration, firstPassSearch, MS1:true);

            run.m2MassCalibration = trainMassCalibration(getDataPointsFromMatchedFragments(PSMRandomSubset, dataManager, run.index),
                run.m2MassCalibration, firstPassSearch, MS1: false);

        }

        public static AMassRecalibration trainMassCalibration(MassRecalEntry[] massRecalValues,
            AMassRecalibration originalCalibration, bool firstPass, bool MS1)
        {
            AMassRecalibration recalibrator;

            try
            {
                // For example, 250 points give MassRecalibrationV1 with argument 3, 50 points give
                // it with argument 1, and 10 or fewer train nothing.
                if (massRecalValues.Length > 400)
                {
                    recalibrator = new LocalMassRecalibration(massRecalValues, false);
                }
                else if (massRecalValues.Length > 100)
                {
                    Console.WriteLine("Too little datapoints for calibration");
                    recalibrator = new MassRecalibrationV1(massRecalValues, 3);
                }
                else if (massRecalValues.Length > 10)
                {
                    recalibrator = new MassRecalibrationV1(massRecalValues, 1);
                }
                else
                {
                    recalibrator = null;
                }
            }
            catch (Exception)
            {
                // A model that throws while training is treated like too few points, and the
                // original calibration is kept.
                recalibrator = null;
            }

            if (recalibrator == null)
            {
                return originalCalibration;
            }

            if (firstPass == false)
            {
                // if it is not the first pass we return the calibration we compute
                return recalibrator;
            }
            else
            {
                // if it is the first pass we use a temporary calibration that inhibits 
                // the old calibration to prevent search space explosion if we train in a disturbed calibration space

                double calibrationPartToleranceFactor = MS1 ? MS1ToleranceFactor : MS2ToleranceFactor;

                // On a first pass the new model is combined with the original one, using the MS1
                // or MS2 factor, rather than returned alone.
                var tmp = new SecondPassTemporaryCalibration(recalibrator, originalCalibration, calibrationPartToleranceFactor, 
                    useBothTolerances:true);
                
                return tmp;
            }
        }

        public static void doRecalibration(ref Run run, List<PSMObject> PSMsFromSearch, bool firstPassSearch)
        {
            // Both factors are read before training so that trainMassCalibration uses them when it
            // builds the temporary calibration.
            if (firstPassSearch)
            {
                MS1ToleranceFactor = DataManager.callOpenManager(run.getParent(), DataManagerLoadingType.FULL).getMS1ToleranceFactor();
                MS2ToleranceFactor = DataManager.callOpenManager(run.getParent(), DataManagerLoadingType.FULL).getMS2ToleranceFactor();
            }

            new Recalibration(ref run, PSMsFromSearch, firstPassSearch);
        }

        private List<PSMObject> getRandomSubset(List<PSMObject> PSMsFromSearch)
        {
            // Shuffles the caller's list in place, so PSMsFromSearch comes back reordered; with
            // fewer than 8000 PSMs, all of them are returned.
            PSMsFromSearch.Shuffle(rng);

            return PSMsFromSearch.Take(sizeOfSubset).ToList();
        }

        private MassRecalEntry[] getDataPointsFromPSMs(List<PSMObject> PSMRandomSubset, DataManager dataManager, int runIndex)
        {
            List<MassRecalEntry> dataPointsForCalibration = new List<MassRecalEntry>(PSMRandomSubset.Count);

            try
            {
                for (int i = 0; i < PSMRandomSubset.Count; i++)
                {
                    // Charge and m/z come from the scan's first precursor selection, while
                    // intensity is looked up by originalScanIndex.
                    PrecursorSelection precursor = dataManager.sepRunData[runIndex].ms2files[0].getPrecursorSelection(PSMRandomSubset[i].scanIndex)[0];
                    ushort charge = precursor.PrecursorCharge;
                    double mz = precursor.PrecursorMZ;
                    double intensity = dataManager.sepRunData[runIndex].ms2files[0].getPrecursorIntensity(PSMRandomSubset[i].originalScanIndex);
                    dataPointsForCalibration.Add(new MassRecalEntry(MSUtil.applyCharge((double)PSMRandomSubset[i].peptide.mass, charge), mz, intensity, dataManager.sepRunData[runIndex].ms2files[0].fileReaderMS2.getRT(PSMRandomSubset[i].scanIndex)));
                }
            }
            catch (Exception e)
            {
                // An exception ends the loop and is only printed; the points gathered before it
                // are still returned.
                System.Console.WriteLine(e.ToString());
            }

            // Removes duplicate predicted m/z values. Points are ordered by ascending intensity
            // and grouped, and the first point of each group is kept, so two points at 500.25 with
            // intensities 10 and 40 keep the one with 10. The result is sorted by predicted m/z.
            MassRecalEntry[] sortedSelectedPoints = dataPointsForCalibration.OrderBy(x => x.Intensity)
                                         .GroupBy(x => x.PredictedMZ)
                                         .OrderBy(x => x.Key)
                                         .Select(y => y.First())
                                         .ToArray();

            return sortedSelectedPoints;
        }


        /// <summary>
        /// Every matched ion becomes one point timed at its PSM's scan; AndromedaScore.score fills
        /// matchedIons only above a score of 5.
        /// </summary>
        private MassRecalEntry[] getDataPointsFromMatchedFragments(List<PSMObject> psms, DataManager dataManager, int runIndex)
        {
            List<MassRecalEntry> dataPoints = new List<MassRecalEntry>();

            foreach (PSMObject psm in psms)
            {
                if (psm.matchedIons != null)
                {
                    foreach (SlimFragmentIon sff in psm.matchedIons)
                    {
                        dataPoints.Add(new MassRecalEntry(sff.TheoreticalMZ,
                            (double)sff.MeasuredMZ,
                            (double)sff.Intensity,
                            dataManager.sepRunData[runIndex].ms2files[0].fileReaderMS2.getRT(psm.scanIndex)));
                    }
                }
            }


            // Shuffling before the cap keeps the 8000 points from coming only from the first PSMs.
            dataPoints.Shuffle();

            return dataPoints.Take(sizeOfSubset).ToArray();
        }

        /// <summary>
        /// Each line joins predicted m/z, measured m/z and the score of the PSM at the same index
        /// with underscores.
        /// </summary>
        private void writeDataPointsToFile(MassRecalEntry[] dataPointsForCalibration, string runOrTest, List<PSMObject> PSMRandomSubset)
        {
            StreamWriter sr = new StreamWriter(@"C:\Dropbox (Example)\Documents\Search engine\DataPoints_"+runOrTest);

            for (int i = 0; i < dataPointsForCalibration.Length; i++)
            {
                sr.WriteLine(dataPointsForCalibration[i].PredictedMZ.ToString()+"_"+dataPointsForCalibration[i].MeassuredMZ.ToString()+"_"+PSMRandomSubset[i].score.ToString());
            }

            sr.Close();
        }
    }
}
