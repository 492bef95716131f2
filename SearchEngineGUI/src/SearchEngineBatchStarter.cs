/*
 * Runs the search pipeline without the GUI, driven by command-line arguments. The public
 * runPipeline reads flag and value pairs into paths. It checks that a FASTA file, a settings file
 * and a raw file or directory were found, then hands them to the private overload. That overload
 * builds the enzyme, modification and QC managers and loads the analysis settings. It turns each
 * input into a SuperRun and groups the runs into an Experiment, which is kept in a static field
 * for CurrentExperiment. It then adds report generators, plus a benchmark report and output folder
 * in benchmark mode, and runs a MainPipeline. All state is static, so a later call replaces the
 * stored experiment.
 */
using Digestion.Enzyme;
using ModificationDesigner;
using ProcessLayer.AnalysisProperties;
using PropertiesManagerNS;
using ProteomicsTools.TransferObjects;
using QualityControl;
using SearchEngine_TransferObjects;
using SearchEngineEnvironmentUtil;
using SearchEngineProcessLayer.Pipeline;
using SearchEngineProcessLayer.Reporting;
using SearchEngineProcessLayer.Settings;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;

namespace SearchEngine_GUI
{
    public class SearchEngineBatchStarter
    {
        /// <summary>
        /// Flags are compared ignoring case, so -F matches -f, and each flag takes the next
        /// argument as its value.
        /// </summary>
        private static readonly string FASTA_PATH = "-f";
        private static readonly string RAW_FILE_PATH = "-r";
        private static readonly string DIRECTORY_PATH = "-t";
        private static readonly string SETTINGS_PATH = "-s";
        private static readonly string GENESISSETTINGS_PATH = "-g";
        private static readonly string BENCHMARK_FOLDER_PATH = "-b";
        private static readonly string OUTPUT_FILE_NAME = "-o";        
        private static readonly string HELP_KEYWORD = "-h";

        /// <summary>
        /// Set by the private runPipeline before the pipeline runs and exposed through
        /// CurrentExperiment; it stays null until a batch run has begun.
        /// </summary>
        private static Experiment currentExperiment = null;

        /// <summary>
        /// Returns false for null or empty arguments or when required paths are missing, and true
        /// after printing help or after the pipeline has run. Example: -f db.fasta -s a.prop -r
        /// run.raw sets three existing paths and starts the pipeline, while the same line without
        /// -s returns false.
        /// </summary>
        public static bool runPipeline(String[] args)
        {
            if (args == null || args.Length == 0)
            {
                return false;
            }

            // Reached only when arguments exist, so a start without arguments returns false before
            // any console is allocated.
            EnvironmentVariables.Util.AllocateConsole();

            // Help is shown only when -h is the sole argument; alongside other flags it is skipped
            // like any unknown token.
            if (args.Length == 1 && args[0].Equals(HELP_KEYWORD, StringComparison.OrdinalIgnoreCase))
            {
                printHelp();
                return true;
            }
            else
            {
                int i = 0;
                bool valid = true;
                String fastaPath = null,
                    rawFilePath = null,
                    directoryPath = null,
                    settingsPath = null,
                    genesissettingsPath = null,
                    benchmarkFolderPath = null,
                    outputDestination = null;
                bool benchmarkMode = false;
                // Tokens that are not known flags are skipped, and a flag given as the last
                // argument has no value and is ignored.
                for (; i < args.Length && valid != false; i++)
                {
                    if (args[i].Equals(FASTA_PATH, StringComparison.OrdinalIgnoreCase) || 
                        args[i].Equals(RAW_FILE_PATH, StringComparison.OrdinalIgnoreCase) || 
                        args[i].Equals(DIRECTORY_PATH, StringComparison.OrdinalIgnoreCase) || 
                        args[i].Equals(SETTINGS_PATH, StringComparison.OrdinalIgnoreCase) || 
                        args[i].Equals(GENESISSETTINGS_PATH, StringComparison.OrdinalIgnoreCase) ||
                        args[i].Equals(BENCHMARK_FOLDER_PATH, StringComparison.OrdinalIgnoreCase) ||
                        args[i].Equals(OUTPUT_FILE_NAME, StringComparison.OrdinalIgnoreCase))
                    {
                        String type = args[i];
                        if (i + 1 < args.Length)
                        {
                            // The pre-increment consumes the value, so the loop's i++ then moves
                            // to the token after it.
                            String path = args[++i];
                            if (type.Equals(FASTA_PATH, StringComparison.OrdinalIgnoreCase))
                            {
                                // A path that does not exist is dropped without a message and
                                // leaves its variable null, which for required flags makes the
                                // later check return false; a repeated flag keeps the last
                                // existing path.
                                if(File.Exists(path))
                                {
                                    fastaPath = path;
                                }
                            }
                            else if (type.Equals(RAW_FILE_PATH, StringComparison.OrdinalIgnoreCase))
                            {
                                if(File.Exists(path))
                                {
                                    rawFilePath = path;
                                }
                            }
                            else if (type.Equals(DIRECTORY_PATH, StringComparison.OrdinalIgnoreCase))
                            {
                                if(Directory.Exists(path))
                                {
                                    directoryPath = path;
                                }
                            }
                            else if (type.Equals(SETTINGS_PATH, StringComparison.OrdinalIgnoreCase))
                            {
                                if (File.Exists(path))
                                {
                                    settingsPath = path;
                                }
                            }
                            else if (type.Equals(GENESISSETTINGS_PATH, StringComparison.OrdinalIgnoreCase))
                            {
                                if (File.Exists(path))
                                {
                                    genesissettingsPath = path;
                                }
                            }
                            else if (type.Equals(BENCHMARK_FOLDER_PATH, StringComparison.OrdinalIgnoreCase))
                            {
                                // Benchmark mode turns on only when the -b folder exists.
                                if(Directory.Exists(path))
                                {
                                    benchmarkMode = true;
                                    benchmarkFolderPath = path;
                                }                                
                            }
                            else if(type.Equals(OUTPUT_FILE_NAME, StringComparison.OrdinalIgnoreCase))
                            {
                                // The -o value is stored without any existence check.
                                outputDestination = path;
                            }
                        }
                    }

                }

                // Required inputs are -f, -s, and at least one of -r or -t, each pointing to an
                // existing path.
                if (fastaPath == null || settingsPath == null || (rawFilePath == null && directoryPath == null))
                {
                    return false;
                }
                runPipeline(fastaPath, rawFilePath, directoryPath, settingsPath, genesissettingsPath, benchmarkMode, benchmarkFolderPath, outputDestination);
                return true;
            }

        }

        /// <summary>
        /// A raw file and a directory may both be given; their runs go into one experiment, with
        /// the raw file's run first.
        /// </summary>
        private static void runPipeline(String fastaPath, String rawFilePath, String directoryPath, String settingsPath, String genesissettingsPath, bool benchmark, String benchmarkFolderPath, String outputDestination)
        {
            // Every run shares this single FASTA list.
            List<ManagedFASTAFile> fastas = new List<ManagedFASTAFile>() { new ManagedFASTAFile(fastaPath, true) };
            // The enzyme, modification and QC managers are built from the program's data paths
            // before the settings are loaded and the runs are created.
            EnzymeManager.buildInstance(Util.getDataDirPath());
            StreamReader modificationReader = Util.getModificationReader();
            String modificationsRepository = Util.getModificationsRepositoryPath();
            ModificationManager.buildInstance(modificationsRepository, modificationReader);
            // The QC manager that the GUI's QC page builds; SaveQCData writes the runs' QC files
            // through it.
            QCManager.buildInstance(Util.getDefaultQCRepositoryPath(), typeof(QualityControl.Enums.QcEnum), Util.getPanelsDirPath());
            // The cast throws InvalidCastException if the .prop file loads as another profile
            // type.
            SearchEngineAnalysisSettings settings = (SearchEngineAnalysisSettings)AbstractPropertiesProfile.load(settingsPath);

            List<SuperRun> runs = new List<SuperRun>();
            if (rawFilePath != null && rawFilePath != "")
            {
                // Each run gets the settings' number of searches and then the same settings as its
                // analysis schema.
                SuperRun run = new SuperRun(fastas, rawFilePath, settings.getNumberOfSearches());
                run.setAnalysisSchema(settings);
                runs.Add(run);
            }
            if (directoryPath != null && directoryPath != "" && Directory.Exists(directoryPath))
            {
                // A directory whose name ends in .d becomes the input of a single run instead of
                // being treated as a folder of inputs.
                if (directoryPath.EndsWith(".d"))
                {
                    SuperRun run = new SuperRun(fastas, directoryPath, settings.getNumberOfSearches());
                    run.setAnalysisSchema(settings);
                    runs.Add(run);
                }else
                {
                    // Directory.GetFiles lists only top-level files, with no extension filter, so
                    // every file there becomes a run.
                    string[] listOfFiles = Directory.GetFiles(directoryPath);

                    foreach (string filename in listOfFiles)
                    {
                        SuperRun run = new SuperRun(fastas, filename, settings.getNumberOfSearches());
                        run.setAnalysisSchema(settings);
                        runs.Add(run);
                    }
                }                
            }
            // Naming: with a directory, its last path segment (C:\data\batch1 gives batch1); in
            // benchmark mode without one, the name of the folder holding the first run's file;
            // otherwise runs[0].RawFileName without extension (run.raw gives run).
            string experimentName = "";
            if (directoryPath != null && directoryPath != "" && Directory.Exists(directoryPath))
            {
                experimentName = Path.GetFileName(directoryPath);
            }
            else if (benchmark)
            {
                // Reaching here means no directory was usable, so the required raw file supplied
                // runs[0].
                DirectoryInfo dir = new DirectoryInfo(Path.GetDirectoryName(runs[0].rawFilePath));
                experimentName = dir.Name;
            }
            else
            {
                experimentName = Path.GetFileNameWithoutExtension(runs[0].RawFileName);
            }
            Experiment experiment = new Experiment(experimentName, runs, null);

            // Stored before the pipeline is built and run, so CurrentExperiment already returns it
            // while the pipeline executes.
            currentExperiment = experiment;

            //Setup pipeline with necessary reporters
            List<IReportGenerator> reportGenerators = new List<IReportGenerator>();
            // The basic report generator is always added, and benchmark mode adds a report-manager
            // generator after it.
            reportGenerators.Add(new BasicReportGenerator());
            if (benchmark)
            {
                experiment.IsBenchmark = true;
                // The schema is the setting BenchmarkReportSchema of the program's .config, a path
                // beside the program unless absolute.
                String benchmarkSchema = ConfigurationManager.OpenExeConfiguration(typeof(SearchEngineBatchStarter).Assembly.Location).AppSettings.Settings["BenchmarkReportSchema"].Value;
                ReportManagerReportGenerator generator = new ReportManagerReportGenerator(new List<String>() { Path.Combine(AppDomain.CurrentDomain.BaseDirectory, benchmarkSchema) }, outputDestination);
                
                reportGenerators.Add(generator);
                // Benchmark output goes to an Output subfolder of the -b folder, created if
                // missing and set through Util as both the output and kit output directory.
                String benchmarkOutputDirectory = benchmarkFolderPath + "/Output/";
                if (!Directory.Exists(benchmarkOutputDirectory))
                {
                    Directory.CreateDirectory(benchmarkOutputDirectory);
                }
                Util.setOutputDir(benchmarkOutputDirectory);
                Util.setKitOutputDir(benchmarkOutputDirectory);
                outputDestination = null;
            }


            // With -g, the library generation profile is loaded, attached to the experiment as
            // speclibProfile and passed to the pipeline; without it the pipeline receives null.
            MainPipeline set = null;

            //Setup and execute pipeline
            if (genesissettingsPath != null)
            {
                AnalysisPropertiesProfileExternal genesis = (AnalysisPropertiesProfileExternal)AbstractPropertiesProfile.load(genesissettingsPath);
                experiment.speclibProfile = genesis;
                set = new MainPipeline(experiment, reportGenerators, genesis, benchmarkFolderPath);
            }
            else
            {
                set = new MainPipeline(experiment, reportGenerators, null, benchmarkFolderPath);
            }
            set.run(false);

        }

        public static Experiment CurrentExperiment
        {
            get
            {
                return currentExperiment;
            }            
        }

        /// <summary>
        /// Lists the flags, then blocks until a key is pressed.
        /// </summary>
        private static void printHelp()
        {
            Console.WriteLine("\nSearch Engine Batch Mode Usage");
            Console.WriteLine("   -f   Specifies the fasta file path");
            Console.WriteLine("   -r   Specifies the raw file path");
            Console.WriteLine("   -t   Specifies the directory of which all files have to be analyzed");
            Console.WriteLine("   -s   Specifies the analysis settings (.prop file)");
            Console.WriteLine("   -g   Specifies the library generation settings (.prop file)");

            Console.WriteLine("Press any key to continue . . .");
            Console.ReadKey();
        }
    }
}
