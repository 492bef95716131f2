using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using Digestion.Enzyme;
using EnvironmentVariables;
using KitFilePackageManagement;
using MessageLoggerNS;
using ModificationDesigner;
using ProcessLayer.AnalysisProperties;
using ProcessLayer.Reporting;
using PropertiesManagerNS;
using ProteomicsTools.Data;
using ProteomicsTools.Data.TransitionMeasurement;
using ProteomicsTools.Parser.Fasta;
using ProteomicsTools.TransferObjects;
using ProteomicsTools.TransferObjects.Parsing;
using ProteomicsTools.TransferObjects.SearchEngine;
using ReportableInterface;
using ReportManager.GUIElements;
using ReportManager.GUIElements.ReportView;
using ReportManager.Reporting;
using ReportManager.Schema;
using SearchEngine_GUI;
using SearchEngine_TransferObjects;
using SearchEngine_TransferObjects.CachingObjects;
using SearchEngineProcessLayer.Caching;
using SearchEngineProcessLayer.Reporting;
using SearchEngineProcessLayer.Settings;
using Telerik.WinControls.UI;
using Xunit;
using Util = SearchEngineEnvironmentUtil.Util;

namespace Tests.Search
{
    /// <summary>
    /// Runs the batch search (011 SearchEngineBatchStarter, 009 MainPipeline) once, as Program
    /// starts it, on a FASTA, an analysis profile and a raw file made for it. The program's folders
    /// lie under the user's application data; temp and output are pointed at a test folder, and
    /// the files the search adds elsewhere are removed again.
    /// </summary>
    public class SearchPipelineFixture : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "SearchPipelineTests_" + Guid.NewGuid().ToString("N"));
        public readonly string InstrumentsPath = Util.getDefaultQCRepositoryPath() + "instruments";
        public readonly List<string> Present;
        public readonly Dictionary<string, string> ProteinOf = new Dictionary<string, string>();
        public readonly string DecoyHit;
        public readonly string FastaText, Raw;
        public readonly bool Ran;
        public Experiment Experiment;
        private readonly List<string> createdFiles = new List<string>();
        private readonly string registryBefore;
        private readonly ConsoleLogger consoleLogger = new ConsoleLogger(ErrorLevel.Debug, 1);

        public SearchPipelineFixture() : this(true)
        {
        }

        /// <summary>
        /// Makes the FASTA text file and the raw file, and runs the batch search on them when
        /// asked.
        /// </summary>
        protected SearchPipelineFixture(bool runBatch)
        {
            Directory.CreateDirectory(Folder);
            string registry = Path.Combine(InstrumentsPath, InstrumentRegistry.REGISTRY_FILE_NAME);
            registryBefore = File.Exists(registry) ? File.ReadAllText(registry) : null;
            startLikeProgram();

            Random random = new Random(7);
            List<List<string>> proteins = makeProteins(12, random);
            // A thirteenth protein holds the iRT reference peptides of the program's reference kit.
            string[] referencePeptides = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "iRTReference.tsv")).Skip(1).Select(line => line.Split('\t')[0].Trim('_')).ToArray();
            proteins.Add(new[] { "K" }.Concat(referencePeptides).ToList());

            // The FASTA is imported into a managed database, as the Protein Databases page does.
            string fastaText = FastaText = Path.Combine(Folder, "test.fasta");
            File.WriteAllText(fastaText, string.Concat(proteins.Select((peptides, i) =>
                ">sp|P" + (i + 1).ToString("00000") + "|PROT" + (i + 1) + "_TEST Test protein " + (i + 1) + "\nM" + string.Concat(peptides) + "\n")));
            ManagedFASTAFile fasta = ManagedFASTAFile.fromTextFile(fastaText);
            fasta.ParsingRule = new FASTAParsingRule(KeywordMightyEnumMap.PROTEINID, new Dictionary<string, string>
            {
                { KeywordMightyEnumMap.PROTEINID, @"^>?[^|\s]+\|([^|\s]+)\|" }
            });
            fasta.Name = "test";
            fasta.saveAs(Path.Combine(Folder, "test"));
            string managedFasta = Path.Combine(Folder, "test" + ManagedFASTAFile.FASTAFILEEXTENSION);

            // The default analysis settings, saved as a profile by the settings code.
            EnzymeManager.buildInstance(Util.getDataDirPath());
            string profile = Path.Combine(Folder, "analysis.prop");
            SearchEngineAnalysisSettings.getNewInstance().saveAs(profile);

            // The library settings, saved by the settings code. Their pipeline report, saved as the
            // report page saves one, lists the library's precursors. The run's few reference
            // peptides allow a linear iRT calibration only, so the segmented one is not required.
            new ReportSchema("Library", "Library", false, ReportFormat.Normal).saveSchema("Library", new List<ReportColumn>
            {
                new ReportColumn("StrippedSequence", "StrippedSequence", "Peptide", true),
                new ReportColumn("PrecursorCharge", "PrecursorCharge", "Charge", true)
            }, new List<FilterNode>(), new List<InitializerNode>(), new List<ProcessNode>(), Path.Combine(Folder, "Library"), ReportFormat.Normal);
            AnalysisPropertiesProfileExternal library = AnalysisPropertiesProfileExternal.getNewInstance();
            LibrarySetting<ObjectMultiSelectProperty>(library, "reportExportSchemaNew").set(new object[] { new ReportSchemaProperty(ReportSchemaHandler.getSimpleSchema(Path.Combine(Folder, "Library.rs"), true)) });
            LibrarySetting<BoolProperty>(library, "abortRunIfLocalRegressionFails").set(false);
            string libraryProfile = Path.Combine(Folder, "library.prop");
            library.saveAs(libraryProfile);

            // Peptides 2 to 7 of eleven proteins and the reference peptides are in the raw file at
            // charge 2 and 3, and the first peptide of the first protein with the protein
            // N-terminal acetyl of the default settings.
            Present = proteins.Take(11).SelectMany(peptides => peptides.Skip(1).Take(6)).Concat(referencePeptides).ToList();
            List<RawFileGenerator.Scan> scans = Present.Concat(new[] { "ac-M" + proteins[0][0] })
                .SelectMany(peptide => new[] { 2, 3 }.Select(charge => new RawFileGenerator.Scan { Sequence = peptide, Charge = charge })).ToList();
            Present.Add("M" + proteins[0][0]);
            for (int i = 0; i < proteins.Count; i++)
            {
                foreach (string peptide in proteins[i].Skip(1).Concat(new[] { "M" + proteins[i][0] }))
                {
                    ProteinOf[peptide] = "P" + (i + 1).ToString("00000");
                }
            }

            // A peptide of the decoy database (made as the search makes it) is matched well, but
            // less so than the true ones, so that it lies within the PSM FDR. The other peptides
            // of the database and of its decoys are noise, weak matches of a third of their ions.
            DecoyGenerator decoyGenerator = new DecoyGenerator("KR".ToCharArray());
            List<string> decoys = proteins.SelectMany(peptides => tryptic(decoyGenerator.GenerateDecoyProtein("M" + string.Concat(peptides)))).ToList();
            DecoyHit = decoys.First(peptide => peptide.Length >= 11);
            scans.Add(new RawFileGenerator.Scan { Sequence = DecoyHit, Charge = 2, Share = 0.6 });
            scans.AddRange(proteins.SelectMany(peptides => peptides.Skip(1)).Except(Present).Concat(decoys.Where(peptide => peptide != DecoyHit))
                .Select(peptide => new RawFileGenerator.Scan { Sequence = peptide, Charge = 2, Share = 1 / 3.0 }));
            string raw = Raw = Path.Combine(Folder, "run1.raw");
            RawFileGenerator.write(raw, scans, 11);

            if (runBatch)
            {
                Ran = SearchEngineBatchStarter.runPipeline(new[] { "-f", managedFasta, "-s", profile, "-r", raw, "-g", libraryProfile });
                Experiment = SearchEngineBatchStarter.CurrentExperiment;
            }
        }

        public virtual void Dispose()
        {
            MessageLogger.getInstance().removeObserver(consoleLogger);
            Util.setTempDir(null);
            Util.setOutputDir(null);
            Util.setKitOutputDir(null);
            GenesisEnvironmentUtil.Util.setGenesisUserPath(null);
            // The modification repository writes its file once more when it is finalized.
            ModificationManager.ClearInstance();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            foreach (string file in createdFiles.Where(File.Exists))
            {
                File.Delete(file);
            }
            // The run's instrument folder and registry line go again.
            string instrument = Path.Combine(InstrumentsPath, "SN1001_Orbitrap_Exploris_480");
            if (Directory.Exists(instrument))
            {
                Directory.Delete(instrument, true);
            }
            string registry = Path.Combine(InstrumentsPath, InstrumentRegistry.REGISTRY_FILE_NAME);
            if (registryBefore != null)
            {
                File.WriteAllText(registry, registryBefore);
            }
            else if (File.Exists(registry))
            {
                File.Delete(registry);
            }
            Directory.Delete(Folder, true);
        }

        /// <summary>
        /// What Program.Main does before handing the arguments on: the managed FASTA databases (as
        /// a new process builds them, whatever an earlier test built), the console log, the
        /// instrument registry of the QC repository, the default modifications file from the
        /// embedded resource and the iRT reference kit.
        /// </summary>
        private void startLikeProgram()
        {
            Util.setTempDir(Path.Combine(Folder, "temp"));
            Util.setOutputDir(Path.Combine(Folder, "output"));
            Util.setKitOutputDir(Path.Combine(Folder, "kits"));
            GenesisEnvironmentUtil.Util.setGenesisUserPath(Path.Combine(Folder, "genesis"));
            typeof(SearchEngineBatchStarter).Assembly.GetType("SearchEngine_GUI.Program").GetMethod("initializeReferenceKit", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            ProgramStart.unbuild(typeof(FASTADBManager));
            FASTADBManager.buildInstance(Util.getManagedFastaPath(), Util.getFastaRuleDBPath());
            MessageLogger.getInstance().addObserver(consoleLogger);
            InstrumentRegistry.initializeRegistry(InstrumentsPath);
            string modificationsPath = Util.getModificationsXMLPath();
            if (!File.Exists(modificationsPath))
            {
                byte[] modifications = (byte[])new ResourceManager("SearchEngine_GUI.Properties.Resources", typeof(SearchEngineBatchStarter).Assembly).GetObject("modifications");
                FileUtil.ToFile(modifications, modificationsPath);
                createdFiles.Add(modificationsPath);
                if (!File.Exists(Util.getModificationsRepositoryPath()))
                {
                    createdFiles.Add(Util.getModificationsRepositoryPath());
                }
            }
        }

        /// <summary>
        /// A setting of the library settings, as the settings page edits it: "Segmented Regression
        /// Required" (abortRunIfLocalRegressionFails), "Pipeline Report Schema"
        /// (reportExportSchemaNew).
        /// </summary>
        public static T LibrarySetting<T>(AnalysisPropertiesProfileExternal library, string field)
        {
            return (T)typeof(AnalysisPropertiesProfile).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(library);
        }

        /// <summary>
        /// Random tryptic peptides (no M, K, R, P inside), 8 per protein.
        /// </summary>
        private static List<List<string>> makeProteins(int count, Random random)
        {
            const string residues = "ACDEFGHILNQSTVWY";
            List<List<string>> proteins = new List<List<string>>();
            for (int p = 0; p < count; p++)
            {
                List<string> peptides = new List<string>();
                for (int i = 0; i < 8; i++)
                {
                    int length = 7 + random.Next(7);
                    string peptide = new string(Enumerable.Range(0, length).Select(x => residues[random.Next(residues.Length)]).ToArray());
                    peptides.Add(peptide + (random.Next(2) == 0 ? "K" : "R"));
                }
                proteins.Add(peptides);
            }
            return proteins;
        }

        private static IEnumerable<string> tryptic(string protein)
        {
            return System.Text.RegularExpressions.Regex.Split(protein, "(?<=[KR])").Where(peptide => peptide.Length >= 7);
        }
    }

    /// <summary>
    /// The search works on the program's singletons and all cores, so it runs alone, once for
    /// the tests of the search and of its spectral library.
    /// </summary>
    [CollectionDefinition("Search pipeline", DisableParallelization = true)]
    public class SearchPipelineCollection : ICollectionFixture<SearchPipelineFixture>
    {
    }

    [Collection("Search pipeline")]
    public class SearchPipelineTests
    {
        private readonly SearchPipelineFixture search;

        public SearchPipelineTests(SearchPipelineFixture search)
        {
            this.search = search;
        }

        [Fact]
        public void BatchSearchReportsThePeptidesOfTheRawFileAndWritesItsQCFile()
        {
            Assert.True(search.Ran);
            string report = Directory.GetFiles(Util.getOutputDir(), "Basic experiment report.txt", SearchOption.AllDirectories).Single();
            string[] rows = File.ReadAllLines(report);
            string[] header = rows[0].Split('\t');
            List<string[]> cells = rows.Skip(1).Select(row => row.Split('\t')).ToList();
            int sequence = Array.IndexOf(header, "Sequence"), proteins = Array.IndexOf(header, "Protein grouping");
            // The true peptides score far above the noise; the noise, as many decoy as target
            // matches, stays outside the PSM FDR. The report lists targets only, so the decoy
            // within the PSM FDR is left out. Each peptide is inferred to its protein.
            Assert.Equal(search.Present.OrderBy(x => x), cells.Select(row => row[sequence]).Distinct().OrderBy(x => x));
            Assert.All(cells, row => Assert.Equal(search.ProteinOf[row[sequence]], row[proteins]));

            // The run's summary of its search space: the proteins of the database and their decoys.
            SuperRun run = search.Experiment.runs.Single();
            Assert.Equal(13, run.searchSpaceResults.numberOfTargetProteins);
            Assert.Equal(13, run.searchSpaceResults.numberOfDecoyProteins);

            // The run's QC file lies in the QC repository, under its instrument.
            Assert.Single(Directory.GetFiles(Path.Combine(search.InstrumentsPath, "SN1001_Orbitrap_Exploris_480"), "*.qcc", SearchOption.AllDirectories));
        }

        [Fact]
        public void PSMsReadBackFromTheCacheBelongToTheBucketsOfTheirPeptideLengthAndModifications()
        {
            // The FDR step reads the run's PSMs back from the cache in full, bucket by bucket.
            SuperRun run = search.Experiment.runs.Single();
            StoreManager.LoadPSMObjects(run, 0, true);
            try
            {
                List<StratificationObject> buckets = run.searches[0].getFDRStratificationBuckets();
                Assert.NotEmpty(buckets.SelectMany(bucket => bucket.PSMs));
                Assert.All(buckets, bucket => Assert.All(bucket.PSMs, psm =>
                    Assert.Equal(bucket.StratificationStrategyObject.GetBucketID(), StratificationObject.getPSMStratificationID(psm))));
            }
            finally
            {
                StoreManager.ClearPSMObjectsFromRAM(run);
            }
        }

        [Fact]
        public void ReportOfTheSearchIsExportedThroughASavedSchema()
        {
            // A schema saved as the report page saves one: the run, sequence and score columns.
            List<ReportColumn> columns = new List<ReportColumn>
            {
                new ReportColumn("RunName", "RunName", "Run", true),
                new ReportColumn("StrippedSequence", "StrippedSequence", "Peptide", true),
                new ReportColumn("Score", "Score", "Score", true)
            };
            new ReportSchema("Search", "Search", false, ReportFormat.Normal).saveSchema("Search", columns, new List<FilterNode>(),
                new List<InitializerNode>(), new List<ProcessNode>(), Path.Combine(search.Folder, "Search"), ReportFormat.Normal);

            // The search's report generator loads each run's results while the exporter walks it.
            string output = Path.Combine(search.Folder, "search report.tsv");
            new ReportManagerReportGenerator(new List<string> { Path.Combine(search.Folder, "Search.rs") }, output)
                .generate(search.Folder, search.Experiment);

            string[] rows = File.ReadAllLines(output);
            Assert.Equal("Run\tPeptide\tScore", rows[0]);
            List<string[]> cells = rows.Skip(1).Select(row => row.Split('\t')).ToList();
            Assert.All(cells, row => Assert.Equal("run1.raw", row[0]));
            // Every precursor within the PSM FDR is a row, the decoy among them.
            Assert.Equal(search.Present.Concat(new[] { search.DecoyHit }).OrderBy(x => x), cells.Select(row => row[1]).Distinct().OrderBy(x => x));
            Assert.All(cells, row => Assert.True(double.Parse(row[2], System.Globalization.CultureInfo.InvariantCulture) > 100));
        }

        [Fact]
        public void BenchmarkRunWritesTheBenchmarkReport()
        {
            // The benchmark folder holds the run; its output folder stands in for the program's
            // output folders until they are set back.
            string bench = Path.Combine(search.Folder, "bench"), output = Path.Combine(bench, "bench.tsv");
            Directory.CreateDirectory(bench);
            File.Copy(search.Raw, Path.Combine(bench, "runA.raw"));
            try
            {
                Assert.True(SearchEngineBatchStarter.runPipeline(new[] { "-f", Path.Combine(search.Folder, "test" + ManagedFASTAFile.FASTAFILEEXTENSION),
                    "-s", Path.Combine(search.Folder, "analysis.prop"), "-b", bench, "-o", output, "-r", Path.Combine(bench, "runA.raw") }));
            }
            finally
            {
                Util.setOutputDir(Path.Combine(search.Folder, "output"));
                Util.setKitOutputDir(Path.Combine(search.Folder, "kits"));
            }

            // The report of the shipped schema, on the experiment named after the folder; the
            // search's report lies in the folder's Output.
            string[] rows = File.ReadAllLines(output);
            Assert.Equal("Experiment\tRun\tSequence\tPrecursor Charge\tScore", rows[0]);
            List<string[]> cells = rows.Skip(1).Select(row => row.Split('\t')).ToList();
            Assert.All(cells, row => Assert.Equal("bench\trunA.raw", row[0] + "\t" + row[1]));
            Assert.Equal(search.Present.Concat(new[] { search.DecoyHit }).OrderBy(x => x), cells.Select(row => row[2]).Distinct().OrderBy(x => x));
            Assert.Single(Directory.GetFiles(Path.Combine(bench, "Output"), "Basic experiment report.txt", SearchOption.AllDirectories));
        }

        [Fact]
        public void SearchSpaceStatisticsOnAFixedNumberOfProteinsKeepTheWholeSearchSpace()
        {
            // The analysis settings with "Fix number of proteins" on, as the settings page sets it;
            // the search is run as a benchmark run, which writes no QC file.
            SearchEngineAnalysisSettings settings = SearchEngineAnalysisSettings.getNewInstance();
            ((BoolProperty)typeof(SearchEngineAnalysisSettings).GetField("fixNumberOfProteins", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(settings)).set(true);
            string profile = Path.Combine(search.Folder, "fixed.prop"), bench = Path.Combine(search.Folder, "fixed"), output = Path.Combine(bench, "fixed.tsv");
            settings.saveAs(profile);
            Directory.CreateDirectory(bench);
            File.Copy(search.Raw, Path.Combine(bench, "runA.raw"));
            try
            {
                Assert.True(SearchEngineBatchStarter.runPipeline(new[] { "-f", Path.Combine(search.Folder, "test" + ManagedFASTAFile.FASTAFILEEXTENSION),
                    "-s", profile, "-b", bench, "-o", output, "-r", Path.Combine(bench, "runA.raw") }));
            }
            finally
            {
                Util.setOutputDir(Path.Combine(search.Folder, "output"));
                Util.setKitOutputDir(Path.Combine(search.Folder, "kits"));
            }

            Assert.Equal(search.Present.Concat(new[] { search.DecoyHit }).OrderBy(x => x),
                File.ReadAllLines(output).Skip(1).Select(row => row.Split('\t')[2]).Distinct().OrderBy(x => x));
        }

        [Fact]
        public void PivotReportOfTwoRunsGivesACellPerRunLeftEmptyWhereTheRunMissedThePrecursor()
        {
            // runB is the search's raw file; runA holds a third of its peptides. The two are
            // searched as one benchmark experiment, which writes no QC file.
            string folder = Path.Combine(search.Folder, "pivot");
            Directory.CreateDirectory(folder);
            File.Copy(search.Raw, Path.Combine(folder, "runB.raw"));
            List<string> inA = search.Present.Where((peptide, i) => i % 3 == 0 && !peptide.StartsWith("M")).ToList();
            RawFileGenerator.write(Path.Combine(folder, "runA.raw"), inA.SelectMany(peptide => new[] { 2, 3 }.Select(charge => new RawFileGenerator.Scan { Sequence = peptide, Charge = charge })), 5);
            try
            {
                Assert.True(SearchEngineBatchStarter.runPipeline(new[] { "-f", Path.Combine(search.Folder, "test" + ManagedFASTAFile.FASTAFILEEXTENSION),
                    "-s", Path.Combine(search.Folder, "analysis.prop"), "-b", folder, "-o", Path.Combine(search.Folder, "pivot bench.tsv"), "-t", folder }));
            }
            finally
            {
                Util.setOutputDir(Path.Combine(search.Folder, "output"));
                Util.setKitOutputDir(Path.Combine(search.Folder, "kits"));
            }
            Experiment experiment = SearchEngineBatchStarter.CurrentExperiment;

            // The report page's pivot columns: the precursor's labels as row labels, its PSM count
            // as the cell value; the run, pivoted on, and the PSM's score are no pivot columns.
            List<AbstractReportableContainerNode> tree = ReportAttributeCollector.getReportableColumns(experiment, (int)Util.SOFTWAREVERSION, ReportFormat.Pivot);
            Func<RadTreeNode, IEnumerable<ReportableColumnNode>> columns = null;
            columns = node => node.Nodes.SelectMany(child => child is ReportableColumnNode ? new[] { (ReportableColumnNode)child } : columns(child));
            Assert.Equal(new[] { "ExperimentName", "StrippedSequence", "PrecursorCharge" }, columns(tree[0]).Select(c => c.ReportableName));
            Assert.Equal(new[] { "NrOfPSMs" }, columns(tree[1]).Select(c => c.ReportableName));

            // Saved as the report page saves the pivot schema, and exported as the search exports
            // a schema's report.
            new ReportSchema("Runs", "Runs", false, ReportFormat.PivotReport).saveSchema("Runs", tree.SelectMany(columns)
                .Select(c => new ReportColumn(c.ReportableCollectionName, c.ReportableName, c.Text, c.Checked)).ToList(), new List<FilterNode>(),
                new List<InitializerNode>(), new List<ProcessNode>(), Path.Combine(search.Folder, "Runs"), ReportFormat.PivotReport);
            string output = Path.Combine(search.Folder, "pivot report.tsv");
            new ReportManagerReportGenerator(new List<string> { Path.Combine(search.Folder, "Runs_Pivot.rs") }, output).generate(search.Folder, experiment);

            string[] rows = File.ReadAllLines(output);
            List<string> runs = experiment.runs.Select(run => run.RawFileName).ToList();
            Assert.Equal(new[] { "Experiment", "Sequence", "Precursor charge" }.Concat(runs.Select(run => run + ".PSMs")), rows[0].Split('\t'));
            List<string[]> cells = rows.Skip(1).Select(row => row.Split('\t')).ToList();
            Assert.All(cells, row => Assert.Equal("pivot", row[0]));
            // A row per precursor. A run's cell is the precursor's number of PSMs in the run, one
            // scan each, and empty where the run did not identify it: runB holds every peptide,
            // runA a third of them.
            Assert.Equal(cells.Count, cells.Select(row => row[1] + "." + row[2]).Distinct().Count());
            int a = 3 + runs.IndexOf("runA.raw"), b = 3 + runs.IndexOf("runB.raw");
            Assert.Equal(search.Present.Concat(new[] { search.DecoyHit }).OrderBy(x => x), cells.Select(row => row[1]).Distinct().OrderBy(x => x));
            Assert.All(cells, row => Assert.NotEqual("", row[b]));
            Assert.Equal(inA.OrderBy(x => x), cells.Where(row => row[a] != "").Select(row => row[1]).Distinct().OrderBy(x => x));
            Assert.All(cells, row => Assert.Contains(row[a], new[] { "", "1" }));
        }
    }
}
