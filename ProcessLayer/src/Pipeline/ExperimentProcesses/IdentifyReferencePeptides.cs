/*
 * Finds retention-time reference peptides for each run of an experiment. Kit files in the
 * reference directory are read into one dictionary from sequence string to RetentionTimePeptide.
 * Every run's precursors are then matched against that dictionary, and the matches are counted on
 * the run. Runs with too few matches get a calibration set from an iRT search of their raw file.
 * Afterwards, on versions before AGENT_V8, runs lacking reference peptides are aborted; usage is
 * then reported and observers receive a ForceRebuildMessage.
 */
using EnvironmentVariables;
using Util = GenesisEnvironmentUtil.Util;
using Genesis.TransferObjects;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GenesisEnvironmentUtil;
using MessageLoggerNS;
using iRT_Search;
using KitFilePackageManagement;
using ProteomicsTools.Data;
using TransitionMeasurement = ProteomicsTools.Data.TransitionMeasurement;
using ReaderInterface;
using SmartAssembly.ReportUsage;

namespace ProcessLayer.Pipeline.ExperimentProcesses
{
    public class IdentifyReferencePeptides: AbstractExperimentProcess
    {
        /// <summary>
        /// When true, every kit file passed to loadCalibrationKits is read, whether or not the
        /// calibration manager lists it.
        /// </summary>
        private bool useAllAvailableReferenceKits;
        /// <summary>
        /// Copied from the analysis profile at the start of execute; it enables the third lookup,
        /// by stripped sequence with terminals, during matching.
        /// </summary>
        private bool useStrippedSequences;
        /// <summary>
        /// Set by abort. execute checks it only after a run finishes, so it stops the run loops
        /// between runs.
        /// </summary>
        private bool isAborted;

        public IdentifyReferencePeptides(bool useAllAvailableReferenceKits)
        {
            this.useAllAvailableReferenceKits = useAllAvailableReferenceKits;
        }       

        public void loadCalibrationKits(Experiment exp, string currKitFilePath, ref HashSet<string> kitsUsed, ref Dictionary<string, RetentionTimePeptide> rtDict)
        {
            KitFileManager kfm = new KitFileManager(EnvironmentVariables.Util.toFilePathKey(currKitFilePath));
            bool useKit = false;
            useKit = Experiment.CalibrationManager.Contains(kfm.FilePath) || useAllAvailableReferenceKits;

            // A kit is read if the static calibration manager lists its path, if all kits are
            // allowed, if it is an HRM kit, if the experiment is a benchmark, or if Skyline was
            // the search engine.
            if (useKit || kfm.isHRMKit() || exp.IsBenchmark || exp.SearchEngineUsed == SearchEngine.Skyline)
            {
                IReader reader = kfm.getKitReader(true);
                // The kit name is recorded as soon as the kit is chosen, even if none of its rows
                // turns out to be usable.
                kitsUsed.Add(kfm.getKitName());

                string currLine = null;
                bool isHeader = true;
                int ipSeqIndex = -1;
                int pepSeqIndex = -1;
                int expIRTIndex = -1;
                while ((currLine = reader.ReadLine()) != null)
                {
                    string[] parts = currLine.Split(KitFileManager.KITSEPARATOR);
                    // Only the first line is a header. It sets the column indexes by exact,
                    // case-sensitive match with the enum names, and a header lacking EXPECTED_IRT,
                    // or both sequence columns, makes the kit contribute no peptides.
                    if (isHeader)//initialize the variables
                    {
                        isHeader = false;
                        for (int i = 0; i < parts.Length; i++)
                        {
                            if (parts[i].Equals(TransitionMeasurement.EnumMTFKeys.IP_SEQUENCE.ToString()))
                            {
                                ipSeqIndex = i;
                            }
                            else if (parts[i].Equals(TransitionMeasurement.EnumMTFKeys.EXPECTED_IRT.ToString()))
                            {
                                expIRTIndex = i;
                            }
                            else if (parts[i].Equals(TransitionMeasurement.EnumMTFKeys.PEP_SEQUENCE.ToString()))
                            {
                                pepSeqIndex = i;
                            }
                        }
                    }
                    else if (expIRTIndex >= 0 && (ipSeqIndex >= 0 || pepSeqIndex >=0))
                    {
                        string seq = null;
                        double expIRT = double.NaN;

                        // PEP_SEQUENCE is preferred, and IP_SEQUENCE is used only when that column
                        // is absent. A row shorter than a needed index throws; execute catches
                        // this, which ends loading for all remaining kits and leaves
                        // experiment.KitsUsed unassigned.
                        if (pepSeqIndex >= 0) { seq = parts[pepSeqIndex]; }
                        else { seq = parts[ipSeqIndex]; }

                        EnvironmentVariables.Util.TrySafeParse(parts[expIRTIndex], false, out expIRT);

                        RetentionTimePeptide currPep = null;
                        // A sequence seen again, in this kit or an earlier one, adds another
                        // expected iRT to the same entry. The HRM flag stays as set by the first
                        // kit that listed the sequence.
                        if (rtDict.TryGetValue(seq, out currPep))
                        {
                            currPep.addExpectediRT((float)expIRT);
                        }
                        else
                        {
                            currPep = new RetentionTimePeptide(seq, (float)expIRT,kfm.isHRMKit());
                            rtDict[seq] = currPep;
                        }
                    }
                }
                reader.Close();
            }
        }

        /// <summary>
        /// For each precursor with at least one element, tries rtDict with its PICMID, then its
        /// search-engine modified sequence with underscores removed, then its stripped sequence
        /// with terminals (only when useStrippedSequences is set). The first hit wins. A match
        /// marks the meta as a reference peptide and sets ExpectediRT to the entry's median.
        /// </summary>
        private void identifyReferencePeptidesFromExternalSearchEngineResults(LcRun run, Dictionary<string, RetentionTimePeptide> rtDict)
        {
            int numHRMRefPeps = 0;
            int referenceIRTPrecursorsFound = 0;
            foreach (Precursor tempPep in run.getPrecursors())
            {
                if (tempPep != null && tempPep.Count() > 0)
                {
                    //Log this across all peptide scans because we're not sure which peptide scan is significant
                    //(could be a case where the peptide scan that we collect the associated psm for isn't associated with the rt peptide)
                    string rtPicmid = tempPep.PrimaryIsotopeCanonicalMoleculeID;
                    string rtSearchEngineModifiedSequence = tempPep.SearchEngineModifiedSequence.Replace("_","");
                    string rtSequenceWithTerminals = tempPep.StrippedSequenceWithTerminals;

                    RetentionTimePeptide currentRTPep;
                    if ((rtPicmid != null && rtDict.TryGetValue(rtPicmid, out currentRTPep)) ||
                        (rtSearchEngineModifiedSequence != null && rtDict.TryGetValue(rtSearchEngineModifiedSequence, out currentRTPep)) ||
                        (rtSequenceWithTerminals != null && rtDict.TryGetValue(rtSequenceWithTerminals, out currentRTPep) && useStrippedSequences))
                    {
                        tempPep.ExpectediRT = currentRTPep.MedianExpectediRT;
                        tempPep.PrecursorMeta.IsHRMKitPeptide = currentRTPep.IsHRMKitPeptide;
                        tempPep.PrecursorMeta.IsReferencePeptide = true;
                        // Only significant precursors with a measured MS1 apex RT join the
                        // regression and the counts. A matched precursor that fails this check
                        // keeps its reference flags but is not counted.
                        if (tempPep.IsSignificant && !double.IsNaN(tempPep.MS1ApexRT))
                        {
                            tempPep.UseForRegression = true;
                            tempPep.RtInfo = currentRTPep;
                            referenceIRTPrecursorsFound++;
                            if (tempPep.RtInfo.IsHRMKitPeptide)
                                numHRMRefPeps++;
                        }
                    }
                }
            }

            run.ExternalSearchEngineReferencePeptideCount = referenceIRTPrecursorsFound;
            run.ExternalSearchEngineHRMKitPeptideCount = numHRMRefPeps;
        }

        internal override void execute(ref Experiment experiment)
        {
            // This must be read before matching, because the third lookup depends on it.
            useStrippedSequences = ((AnalysisProperties.AnalysisPropertiesProfile)experiment.AnalysisProfile).getUseStrippedSequenceToIdentifyReferencePeptides();

            Dictionary<string, RetentionTimePeptide> rtDict = new Dictionary<string, RetentionTimePeptide>();

            string kitDir = Util.getReferenceDir();
            try
            {
                // Any exception while listing or reading kits is printed, and execution continues
                // with whatever entries rtDict holds, possibly none.
                string[] kitArray = System.IO.Directory.GetFiles(kitDir, "*.kit");
                HashSet<string> kitsUsed = new HashSet<string>();
                foreach (string currKitFilePath in kitArray)
                {
                    loadCalibrationKits(experiment, currKitFilePath, ref kitsUsed, ref rtDict);
                }
                experiment.KitsUsed = kitsUsed;
            }
            catch (Exception e) { Console.WriteLine(e); }

            foreach (var run in experiment)
            {
                identifyReferencePeptidesFromExternalSearchEngineResults(run, rtDict);
                // Abort is checked after each run, so the current run always finishes matching.
                if (isAborted) break;
            }

            foreach (var run in experiment)
            {
                // The comparison is inclusive: with a minimum of 5 regression points, a run with
                // exactly 5 matches still gets an iRT search.
                if (run.ExternalSearchEngineReferencePeptideCount <= ((AnalysisProperties.AnalysisPropertiesProfile)run.getParent().AnalysisProfile).getMinimumLinearRegressionPoints())
                {
                    List<Precursor> localTrainingSet = getExtendedLocalTrainingSet(run);

                    // A new list replaces any earlier calibration set. It is empty if the raw file
                    // is missing or the search fails before adding anything.
                    run.InternalSearchEngineCalibrationSet = new List<Precursor>();
                    run.InternalSearchEngineCalibrationSet.AddRange(localTrainingSet);

                    int usedPeps = 0; //obtain # of peptides actually used
                    foreach (Precursor p in run.InternalSearchEngineCalibrationSet)
                        if (p.RtInfo != null && p.RtInfo.IsHRMKitPeptide)
                            ++usedPeps;

                    // Counts only HRM kit peptides, not the whole calibration set, and only for
                    // runs searched in this loop.
                    run.InternalSearchEngineHRMKitPeptideCount = usedPeps;

                    if (isAborted)
                        break;
                }
            }

            int exclusionSum = 0;
            foreach (var run in experiment)
            {
                // Exclusion needs both counts at or below the minimum and a version before
                // AGENT_V8. From AGENT_V8 on, no run is aborted here.
                if (run.ExternalSearchEngineReferencePeptideCount <= Util.MINIMUM_REFERENCE_PEPTIDE_COUNT &&
                    run.InternalSearchEngineHRMKitPeptideCount <= Util.MINIMUM_REFERENCE_PEPTIDE_COUNT &&
                    Util.SOFTWAREVERSION < SoftwareVersionType.AGENT_V8)
                {
                    run.Abort = true;
                    ++exclusionSum;
                    MessageLogger.getInstance().logLine(String.Format(Util.RUN_IRT_NOTFOUND_MESSAGE, run.RawFileName),
                                                        ErrorLevel.WARN, MessageType.INFO, null, run.getParent().getMessageChannel());
                }
                // Usage is reported for every run, and any reference peptide from either source
                // counts as found, regardless of the exclusion above.
                if (run.ExternalSearchEngineReferencePeptideCount > 0 || run.InternalSearchEngineHRMKitPeptideCount>0)
                {

                    UsageCounter.ReportUsage("[Genesis] iRT Kit Found");
                }
                else
                {

                    UsageCounter.ReportUsage("[Genesis] iRT Kit Not Found");
                }
            }
           
            // Aborts the experiment when the number of runs excluded above equals
            // experiment.Count, which also holds when both are zero.
            if (exclusionSum == experiment.Count)
            {
                MessageLogger.getInstance().logLine(Util.EXPERIMENT_IRT_NOTFOUND_MESSAGE, ErrorLevel.EXCEPT, MessageType.INFO, null, experiment.getMessageChannel());
                experiment.Abort = true;
            }
            // Sent unconditionally, including after the experiment was aborted.
            notifyAll(new CustomObserverMessages.ForceRebuildMessage(experiment, "", this));
        }

        /// <summary>
        /// Function is responsible for ancillary calibration peptides via an iRT search
        /// </summary>
        /// <param name="run"></param>
        /// <returns></returns>
        private List<Precursor> getExtendedLocalTrainingSet(LcRun run)
        {
            // Stays empty when the raw file does not exist. On an exception, the error is logged
            // and whatever was built so far is returned.
            List<Precursor> localTrainingSet = new List<Precursor>();
            try
            {
                if (run.RawFileExists)//used to catch an exception and the exception was replaced with verbiage saying there's a missing rawFile
                {
                    // Searches use the kits in the search-kits directory, not the reference kits
                    // read by loadCalibrationKits.
                    string[] kits = System.IO.Directory.GetFiles(Util.getSearchKitsDir(), "*.kit");
                    SearchProcess search = new SearchProcess(true);
                    string rawFile = System.IO.Path.Combine(run.RawFileDirectoryPath, run.RawFileName + run.RawFileExtension);
                    List<Match> psms = search.search(rawFile, kits, null, null);
                    // Sorting by descending ML score puts the best match for each key first, so
                    // the duplicate check below keeps only that one.
                    psms = psms.OrderByDescending(x => x.getMLScore()).ToList();
                    HashSet<string> currentPrecursors = new HashSet<string>();

                    if (psms != null)
                    {
                        foreach (Match tempPsm in psms)
                        {
                            // The key joins canonical molecule ID and charge. One molecule seen at
                            // charges 2 and 3 yields two precursors, while two matches at charge 2
                            // yield one, the higher-scoring.
                            string iRT_key = tempPsm.getISSCMID() + "." + tempPsm.getISSCharge();
                            if (!currentPrecursors.Contains(iRT_key)) //Make sure we only take the top preferred psm for the peptide sequence; code is operating on a sorted psm list.
                            {
                                // Builds a minimal precursor with one channel-0 fragment group as
                                // its apex channel. It takes the match's iSS retention time as
                                // expected iRT and holds the observed MS retention time on a
                                // single apex spectrum.
                                Precursor tempPeptide = new Precursor();
                                tempPeptide.PrecursorMeta.PrimaryIsotopeCanonicalMoleculeID = tempPsm.getISSPICMID();
                                FragmentGroup tempFrag = new FragmentGroup(
                                                            tempPeptide.PrecursorMeta.getChannelMeta(0, true));
                                tempPeptide.ApexChannel = tempFrag;
                                tempFrag.Meta.CanonicalMoleculeID = tempPsm.getISSCMID();
                                tempPeptide.PrecursorMeta.Charge = (byte)tempPsm.getISSCharge();
                                tempPeptide.UseForRegression = true;
                                tempPeptide.RtInfo = new RetentionTimePeptide(tempPsm.getIdentifier(), (float)tempPsm.getiSSRetentionTime(),tempPsm.isHRMKitPeptide());
                                tempPeptide.PrecursorMeta.IsHRMKitPeptide = tempPsm.isHRMKitPeptide();
                                tempPeptide.ExpectediRT = (float)tempPsm.getiSSRetentionTime();

                                MS2Spectra tempPSM = new MS2Spectra();
                                tempPSM.IsApex = true;
                                tempPSM.MS1ApexRT = (float)tempPsm.getMSRetentionTime();
                                tempFrag.addPSM(tempPSM);
                                
                                localTrainingSet.Add(tempPeptide);
                                currentPrecursors.Add(iRT_key);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MessageLogger.getInstance().logLine("Extensive Calibration Error", ErrorLevel.FATAL, MessageType.INFO, e,run.getParent().getMessageChannel());
            }
            return localTrainingSet;
        }

        /// <summary>
        /// Only sets the flag; a kit load or iRT search already in progress is not interrupted.
        /// </summary>
        public override void abort()
        {
            isAborted = true;   
        }

        public override string getName()
        {
            return "Identifying Calibration Peptides...";
        }

        public override bool allowBroadcast()
        {
            return (int)Util.SOFTWAREVERSION >= (int)SoftwareVersionType.AGENT_V8;
        }
    }
}
