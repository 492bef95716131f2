using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using ProteomicsTools.Parser.Fasta;
using ProteomicsTools.Molecule;
using MessageLoggerNS;
using SearchEngineEnvironmentUtil;
using SearchEngineProcessLayer.Settings;
using EnvironmentVariables;
using GenesisEnvironmentUtil;
using KitFilePackageManagement;
using ProteomicsTools.Data;
using ProteomicsTools.Data.TransitionMeasurement;
using Util = SearchEngineEnvironmentUtil.Util;
namespace SearchEngine_GUI
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(String[] args)
        {
            #region setup for both GUI and batch command launch
            //load the managed Fasta database and fasta rule database
            FASTADBManager.buildInstance(Util.getManagedFastaPath(), Util.getFastaRuleDBPath());
            //build the fragment loss types on this one thread, before analyses run side by side
            CommonFragmentLossTypesFactory.buildInstance();

            // Two observers are registered: one writes to the console at debug level and one
            // writes error logs to the log folder.
            MessageLogger.getInstance().addObserver(new ConsoleLogger(ErrorLevel.Debug,1));
            MessageLogger.getInstance().addObserver(new ErrorLogger(Util.getLogDirPath()));


            //set the temp, output and kit output folders
            Util.setTempDir(SearchEngineGlobalSettings.getInstance().getTmpDir());
            // Folders are set before the instrument registry loads and before the clean-up below,
            // which rely on these paths.
            Util.setOutputDir(SearchEngineGlobalSettings.getInstance().getOutputDir());
            Util.setKitOutputDir(SearchEngineGlobalSettings.getInstance().getKitOutputDir());

            //load the QC settings instrument registry
            initializeInstrumentRegistry();

            //only clear the tmp and output folders if it's the first instance
            if (EnvironmentVariables.Util.getRunningInstances(true) == 1)
            {
                Util.clearTemp();
                Util.clearOutput();
            }

            //make sure the modifications.xml file exists, if not, write it from the embedded resource
            String modificationsPath = Util.getModificationsXMLPath();
            // Writes the embedded default only when no file exists, so an edited file on disk is
            // kept.
            if(!File.Exists(modificationsPath))
                 FileUtil.ToFile(Properties.Resources.modifications, modificationsPath);

            //set default genesis user path
            GenesisEnvironmentUtil.Util.setGenesisUserPath(Util.getGenesisPath());
            //make sure the library step finds an iRT reference kit
            initializeReferenceKit();
            
            //if we're running in batch/commandline mode, divert control away from the GUI
            if (!SearchEngineBatchStarter.runPipeline(args))
            {
                //not batch mode, so continue setup and launch GUI
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new MasterForm());
            }

            #endregion
        }
        /// <summary>
        /// Writes the iRT reference peptides shipped beside the program (iRTReference.tsv) as an
        /// HRM kit, which the library step always loads, when the reference folder holds no kit.
        /// </summary>
        private static void initializeReferenceKit()
        {
            String referenceDir = GenesisEnvironmentUtil.Util.getReferenceDir();
            if (Directory.GetFiles(referenceDir, "*.kit").Length > 0)
                return;
            List<Dictionary<EnumMTFKeys, Object>> peptides = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "iRTReference.tsv")).Skip(1)
                .Select(line => line.Split('\t'))
                .Select(cells => new Dictionary<EnumMTFKeys, Object>() { { EnumMTFKeys.PEP_SEQUENCE, cells[0] }, { EnumMTFKeys.EXPECTED_IRT, cells[1] } }).ToList();
            KitFileManager.build(peptides, new Dictionary<String, String>() { { KitFileManager.NAME, "iRT reference" }, { KitFileManager.TYPE, AssayTypes.HRM.ToString() } },
                Path.Combine(referenceDir, "iRT reference.kit"));
        }
        /// <summary>
        /// Initializes the instrument registry from the instruments folder of the default QC repository.
        /// </summary>
        private static void initializeInstrumentRegistry()
        {
            // Plain concatenation, so the QC repository path must end with a folder separator.
            String instrumentRepositoryPath = Util.getDefaultQCRepositoryPath() + "instruments";
            InstrumentRegistry.initializeRegistry(instrumentRepositoryPath);
        }
    }
}
