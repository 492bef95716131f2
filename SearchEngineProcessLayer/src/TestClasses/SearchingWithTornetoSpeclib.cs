/*
 * Runs a spectral-library searching pipeline on one raw file as a test. Before that it initializes
 * a series of process-wide services in order: FASTA database, enzyme, logging, directories,
 * instrument registry, quality control, modifications and the Genesis user path.
 */
using Digestion.Enzyme;
using EnvironmentVariables;
using MessageLoggerNS;
using ModificationDesigner;
using ProteomicsTools.Parser.Fasta;
using PropertiesManagerNS;
using QualityControl;
using QualityControl.Enums;
using SearchEngine_TransferObjects;
using SearchEngineEnvironmentUtil;
using SearchEngineProcessLayer.Pipeline;
using SearchEngineProcessLayer.Reporting;
using SearchEngineProcessLayer.Settings;
using System;
using System.Collections.Generic;
using System.IO;
using Util = SearchEngineEnvironmentUtil.Util;

namespace SearchEngineProcessLayer.TestClasses
{
    public class SearchingWithTornetoSpeclib
    {
        public static void Search()
        {
            FASTADBManager.buildInstance(Util.getManagedFastaPath(), Util.getFastaRuleDBPath());
            EnzymeManager.buildInstance(Util.getDataDirPath());
            // Log messages go to two observers: the console and an error log under the log
            // directory.
            MessageLogger.getInstance().addObserver(new ConsoleLogger());
            MessageLogger.getInstance().addObserver(new ErrorLogger(Util.getLogDirPath()));

            // Test how speclib filtering effects the results

            Util.setTempDir(SearchEngineGlobalSettings.getInstance().getTmpDir());
            // Temporary, output and kit output directories are copied from the global settings
            // instance, so they follow whatever that configuration holds.
            Util.setOutputDir(SearchEngineGlobalSettings.getInstance().getOutputDir());
            Util.setKitOutputDir(SearchEngineGlobalSettings.getInstance().getKitOutputDir());

           
            // initialize instrument registry
            String instrumentRegistryPath = Util.getDefaultQCRepositoryPath() + "instruments";
            // The instrument registry lives in an "instruments" folder under the default QC
            // repository. That repository is also the root given to the QC manager, together with
            // the panels directory.
            InstrumentRegistry.initializeRegistry(instrumentRegistryPath);

            // build Quality Control Manager
            QCManager.buildInstance(
                Util.getDefaultQCRepositoryPath(),
                typeof(QcEnum), new String[] { Util.getPanelsDirPath() });
            
            // build modification manager
            StreamReader sr = Util.getModificationReader();
            string modificationsRepositoryPath = Util.getModificationsRepositoryPath();
            ModificationManager.buildInstance(modificationsRepositoryPath, sr);

            // build Genesis user environment
            string gpath = Util.getGenesisPath();
            GenesisEnvironmentUtil.Util.setGenesisUserPath(gpath);

            
            string rawDataFile = @"S:\Arch_Proj\Cust_Proj\2106 Client Site\Files from Partner\Partner Raw files\M_Sample_150513_280513_Gel1_L3_6.raw";

            SuperRun run = new SuperRun(rawDataFile, 5);

            List<SuperRun> runs = new List<SuperRun>() { run };
            Experiment experiment = new Experiment("TornetoSpeclib", runs);

            // Only the basic report generator is attached, so results are reported through it
            // alone.
            List<IReportGenerator> rg = new List<IReportGenerator>();
            rg.Add(new BasicReportGenerator());

            List<string> kituriofcurrentexperiment = new List<string>() { @"C:\GSDSx\Torneto.kit" };

            string speclibofcurrentexperiment = @"E:\SPECLIB FILES\V28112016-101432_iRT_KIT_FULL.kit";

            // The pipeline receives the experiment, a one-element list of kit files for it, a
            // separate spectral library file, the report generators and null as its last argument.
            // Every singleton above is already built at this point.
            SpeclibSearchingPipeline pipeline = new SpeclibSearchingPipeline(
                experiment, kituriofcurrentexperiment, speclibofcurrentexperiment, rg, null);

            pipeline.run(false);

            pipeline.close();
        }
    }
}
