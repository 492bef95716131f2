/*
 * Assembles the process chain for searching an experiment against spectral libraries. Super run
 * pre-processes build the library search space, process the raw files and split the super run into
 * runs. Each run then gets calibration preparation, the first pass and full calibration searches,
 * main search preparation and the main search, in that order; each of these reads the algorithm
 * that an earlier step left on the run. Post-processes compute QC data, PSM then protein FDR and
 * the iRT peptide share, and write reports. They then save QC data and clean up.
 */
using MessageLoggerNS;
using ObserverLib;
using SearchEngineProcessLayer.Pipeline.CustomObserverMessages;
using SearchEngineProcessLayer.Pipeline.PostProcesses.ExperimentPostProcesses;
using SearchEngineProcessLayer.Pipeline.PostProcesses.SuperRunPostProcesses;
using SearchEngineProcessLayer.Pipeline.PreProcesses.ExperimentPreProcesses;
using SearchEngineProcessLayer.Pipeline.PreProcesses.SuperRunPreProcesses;
using SearchEngineProcessLayer.Pipeline.Processes;
using SearchEngineProcessLayer.Settings;
using SearchEngine_TransferObjects;
using System.Collections.Generic;
using System.Linq;
using SearchEngineProcessLayer.Reporting;
using QualityControl.Utils;
using EnvironmentVariables;

namespace SearchEngineProcessLayer.Pipeline
{
    public class SpeclibSearchingPipeline : AbstractPipeline
    {
        public SpeclibSearchingPipeline(Experiment exp, List<string> speclibPaths, string irtPeptideSpeclibPath, List<IReportGenerator> reports = null, AQCFilePathStrategy strategy = null) : base(exp)
        {
            addSuperRunPreProcess(new SearchSpaceCreationFromSpeclib(speclibPaths, irtPeptideSpeclibPath));      
            addSuperRunPreProcess(new RawFileProcessing());
            addSuperRunPreProcess(new DivideSuperRunInRuns());

            addRunProcess(new PrepareCalibrationSearches());
            addRunProcess(new FirstPassCalibrationSearch());
            addRunProcess(new CalibrationSearch());
            addRunProcess(new PrepareMainSearch());
            addRunProcess(new ActualSearch());

            addSuperRunPostProcess(new CalculateQCData());
            addSuperRunPostProcess(new CleanUp());

            addExperimentPostProcess(new PSMFDRProcess());
            addExperimentPostProcess(new ProteinFDRForSpeclibSearching());
            addExperimentPostProcess(new IrtPeptideIdentificationPercentage());

            // Without reports no ExperimentOutput is added; SaveQCData and the cleanups are still
            // added, with strategy possibly null.
            if (reports != null)
            {
                addExperimentPostProcess(new ExperimentOutput(reports.ToArray(), SearchEngineEnvironmentUtil.Util.getOutputDir(exp.ExperimentDateName)));
            }
            addExperimentPostProcess(new SaveQCData(strategy));
            addExperimentPostProcess(new CleanUpExperiment());
            addExperimentPostProcess(new TotalExperimentCleanUp());
        }

        public override string getName()
        {
            return ("Speclib searching pipeline");
        }
    }
}
