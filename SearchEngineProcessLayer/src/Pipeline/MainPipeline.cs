using ProcessLayer.AnalysisProperties;
using SearchEngine_TransferObjects;
using SearchEngineProcessLayer.Pipeline.PostProcesses.ExperimentPostProcesses;
using SearchEngineProcessLayer.Pipeline.PostProcesses.SuperRunPostProcesses;
using SearchEngineProcessLayer.Pipeline.PreProcesses.SuperRunPreProcesses;
using SearchEngineProcessLayer.Pipeline.Processes;
using SearchEngineProcessLayer.Reporting;
using SearchEngineProcessLayer.Settings;
using SearchEngineEnvironmentUtil;
using System.Collections.Generic;

namespace SearchEngineProcessLayer.Pipeline
{
    /// <summary>
    /// Full implementation of the search engine with all
    /// pre, run and post process steps that do exactly what
    /// we expect an identification engine should do.
    /// If you want a different combination or want to 
    /// do extra steps during an identification you will 
    /// have to build your own pipeline.
    /// </summary>
    public class MainPipeline
        : AbstractPipeline
    {
        /// <summary>
        /// represents the standard pipeline for the search engine
        /// </summary>
        /// <param name="exp">contains the collection of superruns</param>
        /// <param name="reports">The reports that need to be generated</param>
        public MainPipeline(Experiment exp, List<IReportGenerator> reports = null, AnalysisPropertiesProfileExternal speclibSettings = null, string benchmarkFolder = null)
            : base(exp)
        {

            //Superrun pipeline, run for each superrun in the experiment
            addSuperRunPreProcess(new SearchSpaceCreation(true));
            // Runs after SearchSpaceCreation(true); the order of the SuperRun steps is the order
            // they were added.
            addSuperRunPreProcess(new SearchSpaceCreation(false));
            addSuperRunPreProcess(new RawFileProcessing());
            // Runs last, because the run processes loop over runPerMZRange.
            addSuperRunPreProcess(new DivideSuperRunInRuns());

            //Run process, run for each run in a superrun
            addRunProcess(new PrepareCalibrationSearches());
            // Calibration runs before PrepareMainSearch and ActualSearch, which come after it in
            // the list.
            addRunProcess(new FirstPassCalibrationSearch());
            addRunProcess(new CalibrationSearch());
            addRunProcess(new PrepareMainSearch());
            addRunProcess(new ActualSearch());

            // Benchmark experiments get no QC data, neither computed nor saved.
            if (!exp.IsBenchmark)
            { 
                addSuperRunPostProcess(new CalculateQCData());
            }

            addSuperRunPostProcess(new CleanUp());

            //Post processes for the entire experiment, run after all superruns processed
            addExperimentPostProcess(new RemoveAbortedSuperRuns());
            // RemoveAbortedSuperRuns runs first, so error-rate control only sees SuperRuns that
            // finished.
            addExperimentPostProcess(new PSMFDRProcess());
            addExperimentPostProcess(new ProteinInference());
            // The protein step is exactly one of three, chosen by the global settings when the
            // pipeline is built.
            if (SearchEngineGlobalSettings.getInstance().performProteinFDR())
            {
                if (SearchEngineGlobalSettings.getInstance().getProteinFDRVersion() == PostProcesses.ExperimentPostProcesses.ProteinFDRType.V1)
                {
                    addExperimentPostProcess(new ProteinFDR());
                }
                else
                {
                    addExperimentPostProcess(new ProteinFDR_V2());
                }

            }
            else
            {
                addExperimentPostProcess(new TransformProteinStructuresWithoutProteinFDR());
            }
            if (reports != null)
            {
                // The output folder comes from the experiment's date name.
                addExperimentPostProcess(new ExperimentOutput(reports.ToArray(), Util.getOutputDir(exp.ExperimentDateName)));
            }
            if (speclibSettings != null)
            {
                // Set on the experiment as soon as library settings are given, even if no library
                // step is added.
                exp.GenerateSpeclib = true;
                if (SearchEngineGlobalSettings.getInstance().performProteinFDR())
                {
                    // This library step needs protein FDR to have been done.
                    addExperimentPostProcess(new GenerateSpectralLibrary(true, benchmarkFolder));
                }
                if (!exp.IsBenchmark)
                {
                    addExperimentPostProcess(new GenerateSpectralLibrary(false, benchmarkFolder));
                }
            }
            if (!exp.IsBenchmark)
            {
                addExperimentPostProcess(new SaveQCData(null));
            }
            // Added last, so cleanup follows all outputs.
            addExperimentPostProcess(new CleanUpExperiment());

        }

        public override string getName()
        {
            return "Main pipeline";
        }
    }
}
