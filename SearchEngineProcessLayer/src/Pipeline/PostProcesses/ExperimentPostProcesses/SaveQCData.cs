/*
 * Writes a QC record for every superrun of the experiment that is not aborted. For each one it
 * gathers the PSMs of its precursors within protein FDR and, for each separated run data, splits
 * them into PSMs whose scan matches an original scan index and the rest. Both groups are counted
 * by precursor charge into the superrun's MS2_PRECZ fields. The PSMs are then cleared from RAM,
 * the instrument is registered with the QC manager, and the run is saved through a QcWriter at a
 * path built by the file path strategy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SearchEngine_TransferObjects;
using QualityControl.QCWriter;
using QualityControl.Enums;
using ObserverLib;
using QualityControl.Utils;
using SearchEngine_TransferObjects.CachingObjects;
using ProteomicsTools.Data;
using SearchEngineProcessLayer.Caching;
using static SearchEngineProcessLayer.Caching.StoreManager;
using SearchEngineProcessLayer.Pipeline.CustomObserverMessages;
using MessageLoggerNS;
using ProteomicsTools.SpeclibCaching;
using QualityControl;
using EnvironmentVariables;

namespace SearchEngineProcessLayer.Pipeline.PostProcesses.ExperimentPostProcesses
{
    public class SaveQCData : AExperimentPostProcess
    {
        private AQCFilePathStrategy filePathStrategy = new SearchEngineFilePathStrategy();
        /// <summary>
        /// True only when the constructor got a non-null strategy; execute then keeps that one
        /// strategy for every superrun.
        /// </summary>
        private bool strategyInjected = false;
        /// <summary>
        /// With a null strategy each non-aborted superrun gets a QCMonitorFilePathStrategy of its
        /// method type.
        /// </summary>
        public SaveQCData(AQCFilePathStrategy qcLocationStrategy = null)
        {
            if (qcLocationStrategy != null)
            {
                filePathStrategy = qcLocationStrategy;
                strategyInjected = true;
            }
        }

        public override void abort()
        {
        }

        public override string getName()
        {
            return "Writing QC Data...";
        }

        internal override void execute(ref Experiment exp)
        {
            MessageLogger.getInstance().logLine("SAVING QC DATA", ErrorLevel.FIVE, MessageType.INFO, null, exp.getChannel());
            foreach (SuperRun superrun in exp)
            {
                if (superrun.Aborted == false)
                {
                    // Without a strategy passed to the constructor, the strategy is replaced for every
                    // non-aborted superrun, so the path depends on the run's method type.
                    if (!strategyInjected)
                    {
                        filePathStrategy = new QCMonitorFilePathStrategy(superrun.rawFileResults.methodType);
                    }
              

                // Only precursors whose Meta.WithinProteinFDR is set are kept; the cast to
                // Precursor below expects each of them to be a Precursor.
                List<APeptideFragmentStorageItem> precursors = superrun.getPrecursors().Where(x => x.Meta.WithinProteinFDR).Cast<APeptideFragmentStorageItem>().ToList();
                    List<PSM> psms = new List<PSM>();
                    foreach (APeptideFragmentStorageItem item in precursors)
                    {
                        Precursor entry = (Precursor)item;
                        psms.AddRange(entry.getPSMs());
                    }
                    // These counts are summed over all separated run data of the superrun. precZ1
                    // to precZmore count unmatched PSMs by charge, and precProb1 and precProbMulti
                    // count matched PSMs.
                    int precZ1 = 0;
                    int precZ2 = 0;
                    int precZ3 = 0;
                    int precZ4 = 0;
                    int precZ5 = 0;
                    int precZmore = 0;
                    int precProb1 = 0;
                    int precProbMulti = 0;
                    foreach (SearchEngineProcessLayer.RawFileAccess.SeparatedRunData sepRunData in DataManager.callOpenManager(superrun, DataManagerLoadingType.FULL).sepRunData)
                    {
                        List<List<int>> originalScanIndices = sepRunData.getOriginalScanIndicesWOFeature();
                        List<PSM> PSMVorhanden = new List<PSM>();
                        List<PSM> pSM_Vorhanden_ohne_IF = new List<PSM>();
                        // When isAbSciex is set, a PSM matches only if its MS2 scan number equals
                        // entry[0] and its scan event equals entry[1]. For example, entry [120, 3]
                        // matches scan 120 with event 3 but not scan 120 with event 2. Otherwise
                        // only entry[0] is compared with the scan number.
                        if (DataManager.callOpenManager(superrun, DataManagerLoadingType.FULL).isAbSciex)
                        {
                            
                            foreach (List<int> entry in originalScanIndices)
                            {
                                PSMVorhanden.AddRange(psms.Where(x => x.MS2ScanNumber == entry[0] && x.ScanEvent == entry[1]));
                            }
                            // The unmatched list is every PSM of the superrun minus the matched
                            // ones, and it is rebuilt for each separated run data. With two
                            // separated run data, each PSM is therefore counted twice in the
                            // totals.
                            pSM_Vorhanden_ohne_IF = psms.Except(PSMVorhanden).ToList();
                        }
                        else
                        {
                            List<int> indices = originalScanIndices.Select(x => x[0]).ToList();
                            PSMVorhanden = psms.Where(x => indices.Contains(x.MS2ScanNumber)).ToList();
                            pSM_Vorhanden_ohne_IF = psms.Except(PSMVorhanden).ToList();
                        }

                        // Charges above 5 all go to precZmore; a charge of 0 or below falls into
                        // none of these six counts.
                        precZ1  += pSM_Vorhanden_ohne_IF.Where(x => x.Precursor.Charge == 1).ToList().Count;
                        precZ2  += pSM_Vorhanden_ohne_IF.Where(x => x.Precursor.Charge == 2).ToList().Count;
                        precZ3  += pSM_Vorhanden_ohne_IF.Where(x => x.Precursor.Charge == 3).ToList().Count;
                        precZ4  += pSM_Vorhanden_ohne_IF.Where(x => x.Precursor.Charge == 4).ToList().Count;
                        precZ5  += pSM_Vorhanden_ohne_IF.Where(x => x.Precursor.Charge == 5).ToList().Count;
                        precZmore += pSM_Vorhanden_ohne_IF.Where(x => x.Precursor.Charge > 5).ToList().Count;
                        // Matched PSMs are split only into charge 1 and charge above 1.
                        precProb1 += PSMVorhanden.Where(x => x.Precursor.Charge == 1).ToList().Count;
                        precProbMulti += PSMVorhanden.Where(x => x.Precursor.Charge > 1).ToList().Count;
                    }

                    superrun.MS2_PRECZ_1 = precZ1;
                    superrun.MS2_PRECZ_2 = precZ2;
                    superrun.MS2_PRECZ_3 = precZ3;
                    superrun.MS2_PRECZ_4 = precZ4;
                    superrun.MS2_PRECZ_5 = precZ5;
                    superrun.MS2_PRECZ_MORE = precZmore;
                    superrun.MS2_PRECZ_LIKELY_1 = precProb1;
                    superrun.MS2_PRECZ_LIKELY_MULTI = precProbMulti;

                    // The PSMs are cleared once their counts are stored on the superrun, because
                    // nothing below in this method reads the psms list.
                    StoreManager.ClearPSMsFromRAM(superrun);

                    string instrument = superrun.rawFileResults.instrument();
                    string instrumentSN = superrun.rawFileResults.instrumentSN();
                    string instrumentID = filePathStrategy.GenerateInstrumentID(instrumentSN, instrument);
                    QCManager.getInstance().addInstrument(instrumentID, instrument);
                    // The acquisition date is used both to build the QC file path and as the date
                    // given to saveQcData.
                    DateTime date = Convert.ToDateTime(superrun.rawFileResults.acquisitionDate());
                    string filePath = filePathStrategy.GeneratePath(instrumentID, instrument, date);
                    QcWriter writer = new QcWriter(SoftwareVersionType.COMET, filePath);
                    string searchProfile = superrun.getParent().ExperimentDateTime;
                    try
                    {
                        // The record ID is the current tick count followed by the superrun's index
                        // in its parent experiment. The name is RawFileName without its last four
                        // characters, so a name shorter than four characters throws
                        // ArgumentOutOfRangeException.
                        writer.saveQcData(superrun, DateTime.Now.Ticks.ToString() + superrun.getParent().IndexOf(superrun).ToString(), superrun.RawFileName.Substring(0, superrun.RawFileName.Length - 4), superrun.rawFileResults.methodType, "", date,typeof(QualityControl.Enums.QcEnum), searchProfile);
                    }
                    catch (Exception) { Console.WriteLine("now"); throw; }
                }
            }
        }
    }
}
