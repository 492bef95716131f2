/*
 * Splits a raw file's scans into one MS1 output file and several MS2 output files, then writes a
 * tab-separated feature report. MS1 peaks are detected and grouped across retention time into 3D
 * peaks, bucketed by a hash of their apex m/z. Each MS2 scan asks the shared feature detector for
 * features inside its precursor window, using the latest MS1 mapping. The spectrum is then written
 * once per top-scoring feature, the j-th best going to MS2 file j. After all scans, the 3D peaks
 * and precursor selections are finalised, every writer is finalised and indexed back to raw scan
 * numbers, and the per-instance dictionaries are reset.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;

using BGSRawAPI;
using CustomDataStructures;
using ProteomicsTools.MSAlgorithms;
using BrukerUtility;
using PelbeRex.Stats;
using SearchEngine_TransferObjects;


using MathNet.Numerics.LinearAlgebra.Double;

using System.IO;

namespace SearchEngineProcessLayer.RawFileAccess.FileProcessors
{
    class FileProcessor3DFeatures 
    {
        /// <summary>
        /// Peak and feature tolerances are static, so every instance shares the same two detectors
        /// built from them.
        /// </summary>
        private static double ppmPeakPickingTolerance = 10;
        private static double ppmFeaturePickingTolerance = 15;

        private static DDAMS1FeatureDetector featureDetector = new DDAMS1FeatureDetector(FileProcessor3DFeatures.ppmFeaturePickingTolerance);
        private static DoubleMSPeakDetector peakDetector = new DoubleMSPeakDetector(FileProcessor3DFeatures.ppmPeakPickingTolerance, 2.0);

        /// <summary>
        /// 3D peaks still being extended, keyed by MSFeatureDetector.MassToHash of their apex m/z.
        /// </summary>
        private Dictionary<int,List<MS3DPeak>> MZto3DPeak;
        /// <summary>
        /// 3D peaks in the same hash buckets that are marked as ready to stop. They are still
        /// matched against, but are dropped after the next MS1 scan.
        /// </summary>
        private Dictionary<int,List<MS3DPeak>> MZto3DPeakReadyToStop;
        /// <summary>
        /// Rebuilt for every MS1 scan, and its values feed feature detection for the MS2 scans that
        /// follow.
        /// </summary>
        private Dictionary<MSPeak,MS3DPeak> peakTo3DPeak;
        
        // mapping features to precursorselections, if multiple features but same precursor occur
        private Dictionary<MSFeature, PrecursorSelection> featureToPrecursor;
        /// <summary>
        /// Groups of ScanEvents that share one MS2 spectrum but were written for different
        /// features, one per MS2 file.
        /// </summary>
        private List<ScanEvent[]> multipleFeaturesPerScan;

        public FileProcessor3DFeatures()
        {
            // The writer field initializer has already run at this point, so the writer exists
            // before AutoFlush is set.
            CleanAllDictionaries();
            writer.AutoFlush = true;
        }

        
        /// <summary>
        /// Opened once per instance, and closed at the end of processAllScans after the feature
        /// report is written.
        /// </summary>
        public StreamWriter writer = OpenFeatureWriter();

        private static StreamWriter OpenFeatureWriter()
        {
            // A fixed folder is used when it exists, with the system temp folder as the fallback.
            // The StreamWriter replaces any existing Features.txt.
            string dir = @"C:\Dropbox (Fensatix)\Documents\Search engine";
            if (!Directory.Exists(dir))
                dir = Path.GetTempPath();
            return new StreamWriter(Path.Combine(dir, "Features.txt"));
        }

        /// <summary>
        /// MS2files must arrive with its final length, which sets the number of MS2 outputs and the
        /// number of features kept per scan. Its entries are replaced by OpenAllWriters, and
        /// bgmsMS1FilePath is overwritten with the MS1 output path.
        /// </summary>
        public RawFileResults processAllScans(SearchEngineProcessLayer.RawFileAccess.FileReaders.IFileReader fileReader, ref MS2File[] MS2files, ref string bgmsMS1FilePath)
        {
            // create result object for file
            RawFileResults rawFileResults = new RawFileResults();

            // create BGMS file
            BGSRawFileWriter bgmsMS1writer = OpenAllWriters(fileReader, ref bgmsMS1FilePath, ref MS2files);

            // declarate peaks in an MS1 scan
            List<MSPeak> peaksInCurrentMS1Scan = new List<MSPeak>();
            // Replaced for each scan before it is used, so no precursor list carries over between
            // scans.
            List<PrecursorSelection> precursorSelections = new List<PrecursorSelection>();

            // process all scans of raw file
            for(int scanIdx = 1; scanIdx <= fileReader.getNumberOfScans(); scanIdx++)
            {
                // Any exception is logged to the console and rethrown, which ends processing of
                // the whole file.
                try
                {

                    // Progress is printed every 100 scans, and the carriage return keeps it on one
                    // console line.
                    if (scanIdx % 100 == 0)
                        Console.Write("\rProcessing scan "+scanIdx+" of "+fileReader.getNumberOfScans());
                    // get MS order 
                    int msOrder = fileReader.getMSOrder(scanIdx);
                    // get spectrum
                    double[,] spectrum = fileReader.getSpectrum(scanIdx, -1);
                    // baseline cutoff
                    spectrum = ScanEvent.CutoffBaseLine(spectrum, 2.0);
                    
                    // check whether scan is valid
                    if (spectrum != null)
                    {
                        // The scan is only processed further if the baseline cutoff returned a
                        // spectrum; a null result skips the scan entirely.
                        double RT = fileReader.getRT(scanIdx);

                        // get precursor range
                        double[,] prec = fileReader.getPrecursorMassRange(scanIdx, -1);
                        // Row 0 and row 1 of the first column hold the start and end of the
                        // isolation window.
                        PrecursorSelection precSel = new PrecursorSelection(prec[0, 0], prec[1, 0]);

                        // if current scan is MS2
                        if (msOrder == 2)
                        {
                            // Counts every valid MS2 scan, whether or not any feature is found for
                            // it.
                            rawFileResults.ms2Scans++;
                            
                            int rowCount = spectrum.GetLength(0);
                            int colCount = spectrum.GetLength(1);

                            // add size of scan to the distribution of scansizes
                            rawFileResults.scanSizeDistribution.AddValue(spectrum.GetLength(0) * spectrum.GetLength(1));

                            //get all features
                            List<MSFeature> features = featureDetector.detectFeatures(peakTo3DPeak.Values.ToList<MSPeak>(), precSel.StartMZ , precSel.EndMZ);

                            // add number of spectra with some amount of 3D MS1 peaks
                            if (rawFileResults.featuresAndNumberOfScans.ContainsKey(features.Count))
                                rawFileResults.featuresAndNumberOfScans[features.Count] += 1;
                            else
                                rawFileResults.featuresAndNumberOfScans.Add(features.Count,1);
                            
                            // Scans without features write nothing to any MS2 file.
                            if (features.Count != 0)
                            {
                                rawFileResults.ms2FeatureScans++;
                                // consider only the maxNumMS2Spectra highest scoring ones
                                MSFeature[] highestFeatures = this.getNHighestIntensityFeature(features,MS2files.Length);

                                // There is one slot per kept feature, and slot j holds the event
                                // written to MS2files[j].
                                ScanEvent[] scanEvents = new ScanEvent[highestFeatures.Length];
                                // Because N equals MS2files.Length, j never exceeds the last MS2
                                // file. With 3 files and feature scores 9, 7, 5, 3, score 9 goes
                                // to file 0, 7 to file 1 and 5 to file 2.
                                for (int j = 0; j < highestFeatures.Length; j++)
                                {
                                    // A feature already seen in an earlier MS2 scan reuses its
                                    // stored PrecursorSelection, so all its scans share one
                                    // selection object.
                                    if (featureToPrecursor.ContainsKey(highestFeatures[j]))
                                    {
                                        precSel = featureToPrecursor[highestFeatures[j]];
                                        precursorSelections = new List<PrecursorSelection>() { precSel };
                                    }
                                    else  
                                    { 
                                        // The window bounds are copied from precSel. Mass and
                                        // charge come from the feature, and the new selection is
                                        // remembered for this feature.
                                        precSel = new PrecursorSelection(precSel.StartMZ,precSel.EndMZ);
                                        precSel.PrecursorMass = (float) highestFeatures[j].Mass;
                                        precSel.PrecursorCharge = highestFeatures[j].Charge;
                                        precursorSelections = new List<PrecursorSelection>() { precSel };
                                        featureToPrecursor.Add(highestFeatures[j], precSel);
                                    }
                                    
                                    // The cast of msOrder - 1 gives value 1 for an MS2 scan.
                                    ScanEvent newScanEvent = new ScanEvent(spectrum, RT, (MSLevel)(msOrder - 1), false,
                                       precursorSelections.ToArray()
                                        );

                                    // add new scan to bgms file
                                    MS2files[j].MS2writer.AddScan(newScanEvent);
                                    // This records the raw scan number for the event, and after
                                    // finalizing it is turned into an index mapping.
                                    MS2files[j].tempDictScanToOriginalIndex.Add(newScanEvent,scanIdx);
                                    scanEvents[j] = newScanEvent;
                                    rawFileResults.processedMS2Scans++;
                                }
                                // Only spectra written to more than one MS2 file are kept as a
                                // group.
                                if (scanEvents.Length > 1)
                                {
                                    multipleFeaturesPerScan.Add(scanEvents);
                                }
                            }
                        }
                        else
                        {
                            // fill list with all peaks in current scan
                            rawFileResults.ms1Scans++;
                            
                            // add scan to the bgms file
                            precursorSelections = new List<PrecursorSelection>() { precSel };

                            // Peaks are detected on the baseline-cut spectrum before it is merged
                            // into the 3D peak tracking.
                            peaksInCurrentMS1Scan = peakDetector.detect(spectrum);
                            this.ProcessMS1Scan(peaksInCurrentMS1Scan, RT, scanIdx);

                            // MS1 scans are written whole, with only the raw window as their
                            // precursor selection.
                            bgmsMS1writer.AddScan(new ScanEvent(spectrum, RT, (MSLevel)(msOrder - 1),
                                false,
                                precursorSelections.ToArray()));
                        }
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                    throw e;
                }
             }

            // Finalisation runs in this order: 3D peaks are finalised, then stored selections
            // receive the final feature mass and charge, before any writer is finalised.
            this.UpdateFinalMS3DPeaks();
            this.UpdatePrecursorSelection(ref MS2files);
            // The multi-file update only runs when there is more than one MS2 output.
            if(MS2files.Length > 1)
                this.UpdateMultipleSearches(ref MS2files);

            
            Console.Write("\rFinished writing of "+rawFileResults.processedMS2Scans+" processed MS2 scans out of "+ rawFileResults.ms2Scans+" MS2 scans");

            // The reader is closed before finalizing, so the remaining steps use only data already
            // handed to the writers.
            fileReader.Close();

            Console.WriteLine("\nFinalizing MS1 bgms file");
            bgmsMS1writer.Finalize(false);
            Console.WriteLine("Finalizing MS2 bgms files");

            // finalize BGMS files, e.g. build index at the end of file
            System.Threading.Tasks.Parallel.ForEach(MS2files,ms2file =>
            {
                // After Finalize, position j in scanEvents is the processed scan index, and it is
                // linked to the raw scan number recorded for that event.
                ms2file.MS2writer.Finalize(false);
                //add linking between processed MS2 idx and original raw file index
                for (int j = 0; j < ms2file.MS2writer.scanEvents.Count; j++)
                    ms2file.AddIndex(ms2file.tempDictScanToOriginalIndex[ms2file.MS2writer.scanEvents[j]], j);
                // Clean runs after the loop because the loop still reads
                // tempDictScanToOriginalIndex.
                ms2file.Clean();
            });

            // The report covers MS2 file 0 only. Its columns are original scan, precursor m/z,
            // precursor charge, then feature m/z, charge and isotope count.
            try
            {
                for (int i = 0; i < MS2files[0].fileReaderMS2.getNrOfScans(); i++)
                {

                    PrecursorSelection prec = MS2files[0].getPrecursorSelection(i)[0];
                    // The feature is matched through its PrecursorSelection's KeyMZ. With no
                    // match, FirstOrDefault returns a default pair whose Key is null.
                    KeyValuePair<MSFeature, PrecursorSelection> feat = featureToPrecursor.Where(x => x.Value.KeyMZ == prec.KeyMZ).FirstOrDefault();
                    // A missing feature or a feature without isotopes writes the line with PROBLEM
                    // instead of the feature columns.
                    if (feat.Key == null || feat.Key.Isotopes == null)
                        writer.WriteLine(MS2files[0].getOriginalScanIndex(i) + "\t" + prec.PrecursorMZ + "\t" + prec.PrecursorCharge + "\t" + "PROBLEM");
                    else
                        writer.WriteLine(MS2files[0].getOriginalScanIndex(i) + "\t" + prec.PrecursorMZ + "\t" + prec.PrecursorCharge + "\t" + feat.Key.MZ + "\t" + feat.Key.Charge + "\t" + feat.Key.Isotopes.Count);
                }
            }
            catch (Exception)
            {
                // Report errors are only logged, so the results are still returned.
                Console.WriteLine("problem with writing feature file");
            }
            writer.Close();

            // The per-file state is reset so that tracking starts empty for the next file.
            CleanAllDictionaries();
            return rawFileResults;
            
        }



        // initialize all dictionaries
        private void CleanAllDictionaries()
        {
            // New dictionaries are assigned rather than cleared in place.
            MZto3DPeak = new Dictionary<int, List<MS3DPeak>>();
            MZto3DPeakReadyToStop = new Dictionary<int, List<MS3DPeak>>();
            peakTo3DPeak = new Dictionary<MSPeak, MS3DPeak>();
            multipleFeaturesPerScan = new List<ScanEvent[]>();
            featureToPrecursor = new Dictionary<MSFeature, PrecursorSelection>();
        }

        private BGSRawFileWriter OpenAllWriters(SearchEngineProcessLayer.RawFileAccess.FileReaders.IFileReader fileReader, ref string bgmsMS1FilePath, ref MS2File[] MS2files)
        {
            // Output names are derived from the reader's path: "_MS1" for MS1, and "_MS2_0",
            // "_MS2_1" and so on for the MS2 files.
            bgmsMS1FilePath = fileReader.getPathWithFileName() + "_MS1";
            for (int i = 0; i < MS2files.Length; i++)
            {
                MS2files[i] = new MS2File(fileReader.getPathWithFileName() + "_MS2_" + i);
                // Each MS2 writer gets the same instrument metadata as the MS1 writer, and the
                // output path stored in its MS2File.
                MS2files[i].SetWriter( new BGSRawFileWriter(fileReader.getVendor(), fileReader.getInstrument(),
                                                                                   fileReader.getInstrumentSerialNumber(),
                                                                                   fileReader.getRunDate(),
                                                                                   BGMSMethodType.BGMS,
                                                                                   fileReader.getRawPath(), MS2files[i].bgmsMS2FilePath, false, true));
            }

            return new BGSRawFileWriter(fileReader.getVendor(), fileReader.getInstrument(), fileReader.getInstrumentSerialNumber(), 
                                                                        fileReader.getRunDate(), BGMSMethodType.BGMS,
                                                                        fileReader.getRawPath(), 
                                                                        bgmsMS1FilePath, false, true);
        }

        private void ProcessMS1Scan(List<MSPeak> peaksinCurrentMS1Scan, double RT, int i)
        {
            // The peak-to-3D-peak mapping starts empty for each MS1 scan.
            peakTo3DPeak = new Dictionary<MSPeak, MS3DPeak>();
            List<MS3DPeak> newStart3DPeak = new List<MS3DPeak>();
            
            foreach (MSPeak peak in peaksinCurrentMS1Scan)
            {
                // current peak belongs to which key;
                int key = MSFeatureDetector.MassToHash(peak.ApexMZ);
                
                // collect all 3DPeaks from all neighbor mz ranges and collect 3d Peaks that are ready to stop
                List<MS3DPeak> neighbor3DPeakCollection = new List<MS3DPeak>();
                List<MS3DPeak> neighborReadyToStop3DPeakCollection = new List<MS3DPeak>();
                // Buckets key-1 to key+1 are searched so that a peak near a bucket edge can still
                // match a 3D peak hashed into the neighbouring bucket.
                for( int k = (key - 1); k <= (key + 1); k++ )
                {
                    List<MS3DPeak> tempPeaks = null;
                    if (MZto3DPeak.TryGetValue(k, out tempPeaks))
                        neighbor3DPeakCollection.AddRange(tempPeaks);
                    if (MZto3DPeakReadyToStop.TryGetValue(k, out tempPeaks))
                        neighborReadyToStop3DPeakCollection.AddRange(tempPeaks);
                }  

                MS3DPeak bestPeak = null;
                bool result = getBestMatch(neighbor3DPeakCollection, neighborReadyToStop3DPeakCollection, peak, out bestPeak);
                bool cleanExit = false;
                // Each pass removes the current best candidate from the list getBestMatch reported
                // it in, and searches again. False means the building list and true means the
                // ready-to-stop list. The loop stops when cleanExit is set or no candidate is
                // left.
                while ( !cleanExit && bestPeak != null)
                {
                    switch (result)
                    {
                        case false:
                            neighbor3DPeakCollection.Remove(bestPeak);
                            break;
                        case true:
                            neighborReadyToStop3DPeakCollection.Remove(bestPeak);
                            break;
                    }
                    result = getBestMatch(neighbor3DPeakCollection, neighborReadyToStop3DPeakCollection, peak, out bestPeak);
                }
                // A new 3D peak is started only when the search did not end with cleanExit set.
                // The call takes the peak's bucket and the raw scan index.
                if (!cleanExit)
                // no match with an existing 3d peak, create a new one
                newStart3DPeak.Add(CreateNew3DPeak(peak,RT,key,i));
            }
            // The ready-to-stop peaks are finalised, and then the ready-to-stop map is replaced
            // with an empty one, so they are no longer tracked.
            foreach (int key in MZto3DPeakReadyToStop.Keys)
                foreach (MS3DPeak peak in MZto3DPeakReadyToStop[key])
                    peak.Update3DPeakValues();
            
            // initialize
            MZto3DPeakReadyToStop = new Dictionary<int, List<MS3DPeak>>();
            
            List<MS3DPeak> stopBuildingCriteria = new List<MS3DPeak>();
            foreach (int key in MZto3DPeak.Keys)
            {
                // Except uses the peaks' default equality and collects the building peaks that
                // were not started in this scan.
                stopBuildingCriteria.AddRange(MZto3DPeak[key].Except(newStart3DPeak).ToList());
            }
        }

        private MS3DPeak CreateNew3DPeak(MSPeak peak, double RT, int key, int firstScan)
        {
            return null;
        }
        

        /// <summary>
        /// The method picks the candidate with the smallest absolute apex m/z difference across
        /// both lists. It returns true only when a ready-to-stop peak was chosen, and returns null
        /// and false when both lists are empty. For example, with a peak at 500.000, a building
        /// peak at 500.004 and a ready-to-stop peak at 499.998, the ready-to-stop peak wins at
        /// 0.002.
        /// </summary>
        private bool getBestMatch(List<MS3DPeak> peaks3D, List<MS3DPeak> peaks3DReadyToStop, MSPeak peak, out MS3DPeak bestMatch)
        {
            bestMatch = null;
            bool isInReadyToStop = false;
            // first find best match mz-wise in the current building
            foreach(MS3DPeak mson in peaks3D)
            {
                // Because the comparison is strict, the first of several equally close building
                // peaks is kept.
                if (bestMatch == null || ( Math.Abs( mson.ApexMZ - peak.ApexMZ ) < Math.Abs( bestMatch.ApexMZ - peak.ApexMZ) ))
                {
                    bestMatch = mson;
                }
            }
            // check if better match exist in closing criteria
            foreach(MS3DPeak mson in peaks3DReadyToStop)
            {
                // A ready-to-stop peak replaces the building match only when it is strictly
                // closer.
                if ((bestMatch == null || (Math.Abs(mson.ApexMZ - peak.ApexMZ) < Math.Abs(bestMatch.ApexMZ - peak.ApexMZ))))
                {
                    bestMatch = mson;
                    isInReadyToStop = true;
                }
            }
                return isInReadyToStop;
        }


        /// <summary>
        /// Features are ranked by Score in descending order, and at most N are returned, fewer if
        /// the list is shorter.
        /// </summary>
        private MSFeature[] getNHighestIntensityFeature(List<MSFeature> featureList, int N)
        {
            return featureList.OrderByDescending(x=>x.Score).Take(N).ToArray();
        }


        /// <summary>
        /// The two most intense peaks are each tried at charges 1 to 3, and every hypothesis is
        /// written to MS2 file 0. With two peaks this gives 6 scan events and adds 6 to
        /// processedMS2Scans. An empty peak list only increments ms2NoFeatureNoPeakScans.
        /// </summary>
        private void doPeakDetectionAndAssignMultCharges(ref RawFileResults rawFileResults, List<MSPeak> peaksInCurrentMS1Scan, double[,] MS2scan, double rt, PrecursorSelection precSel, int originalScanIndex, ref MS2File[] MS2files)
        {
            if (peaksInCurrentMS1Scan.Count > 0)
            {
                rawFileResults.ms2PeakScans++;
                // for all fragments apply multiple charge hypotheses
                
                // get N highest peaks
                List<MSPeak> highestMSPeaks = this.getHighestNIntensityPeaks(peaksInCurrentMS1Scan, 2);

                // charge from 1 to 3
                for (ushort charge = 1; charge < 4; charge++)
                {
                    // peak from highest intensity with decreasing order
                    for (int peakIdx = 0; peakIdx < highestMSPeaks.Count; peakIdx++)
                    {
                        PrecursorSelection tempPrecSel = new PrecursorSelection(precSel.StartMZ, precSel.EndMZ);
                        // The precursor mass comes from MSUtil.getMass using the apex m/z and the
                        // charge being tried.
                        tempPrecSel.PrecursorMass = (float)MSUtil.getMass(highestMSPeaks[peakIdx].ApexMZ,charge);
                        tempPrecSel.PrecursorCharge = charge;
                            
                        List<PrecursorSelection> precursorSelections = new List<PrecursorSelection>() { tempPrecSel };

                        ScanEvent newScanEvent = new ScanEvent(MS2scan, rt, MSLevel.MS2, false,
                            precursorSelections.ToArray()
                        );

					    MS2files[0].MS2writer.AddScan(newScanEvent);
                        MS2files[0].tempDictScanToOriginalIndex.Add(newScanEvent,originalScanIndex);
                        
                        rawFileResults.processedMS2Scans++;
                        
                    } // end for peakIdx
                } // end for charge
            }
            else // case there were no peaks found
                rawFileResults.ms2NoFeatureNoPeakScans++;
        }

        private List<MSPeak> getHighestNIntensityPeaks(List<MSPeak> peakList, int N)
        {
            // order peaks by intensity and take N itht highest ones
            return peakList.OrderByDescending(x => x.Intensity).Take(N).ToList();
        }

        /// <summary>
        /// This finalises every 3D peak still held, both building and ready-to-stop, because the
        /// scan loop only finalises ready-to-stop peaks.
        /// </summary>
        private void UpdateFinalMS3DPeaks()
        {
            foreach (List<MS3DPeak> list in MZto3DPeak.Values)
                foreach (MS3DPeak peak in list)
                        peak.Update3DPeakValues();

            foreach (List<MS3DPeak> list in MZto3DPeakReadyToStop.Values)
                foreach (MS3DPeak peak in list)
                    peak.Update3DPeakValues();

        }


        /// <summary>
        /// Each stored selection is overwritten with its feature's final mass and charge.
        /// </summary>
        private void UpdatePrecursorSelection(ref MS2File[] MS2files)
        {
            foreach (KeyValuePair<MSFeature, PrecursorSelection> entry in featureToPrecursor)
            {
                entry.Value.PrecursorMass = (float)entry.Key.Mass;
                entry.Value.PrecursorCharge = entry.Key.Charge;
            }
        }

        private void UpdateMultipleSearches(ref MS2File[] MS2files)
        {
        }
    }
}
