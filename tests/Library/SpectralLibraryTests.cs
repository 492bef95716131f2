using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using KitFilePackageManagement;
using ProcessLayer.AnalysisProperties;
using ProcessLayer.AnalysisProperties.AminoacidFilters;
using ProcessLayer.Pipeline;
using PropertiesManagerNS;
using ReaderInterface;
using ReportableInterface;
using ReportableInterface.Export;
using ReportManager.Schema;
using SearchEngine_GUI;
using SearchEngineProcessLayer.Pipeline.PostProcesses.ExperimentPostProcesses;
using SearchEngineProcessLayer.SpectralLibraryCreation;
using Tests.Search;
using Xunit;
using Util = SearchEngineEnvironmentUtil.Util;

namespace Tests.Library
{
    /// <summary>
    /// The spectral library (.kit) of the batch search run with library settings (-g): the
    /// search's results go through the library chain of 012 into the kit output folder.
    /// </summary>
    [Collection("Search pipeline")]
    public class SpectralLibraryTests
    {
        private readonly SearchPipelineFixture search;

        public SpectralLibraryTests(SearchPipelineFixture search)
        {
            this.search = search;
        }

        /// <summary>
        /// The rows of a kit, each as column name to cell.
        /// </summary>
        private static List<Dictionary<string, string>> readRows(string path)
        {
            IReader reader = new KitFileManager(path).getKitReader();
            string[] header = reader.ReadLine().Split(KitFileManager.KITSEPARATOR);
            List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                string[] cells = line.Split(KitFileManager.KITSEPARATOR);
                rows.Add(header.Select((column, i) => new KeyValuePair<string, string>(column, cells[i])).ToDictionary(x => x.Key, x => x.Value));
            }
            reader.Close();
            return rows;
        }

        /// <summary>
        /// The library's entries, "sequence.charge", each a block of its fragment rows.
        /// </summary>
        private static List<IGrouping<string, Dictionary<string, string>>> entries(List<Dictionary<string, string>> rows)
        {
            // The rows of one precursor follow each other: as many blocks as precursors.
            Assert.Equal(rows.Select(row => row["PRE_STR"]).Distinct().Count(), rows.Where((row, i) => i == 0 || row["PRE_STR"] != rows[i - 1]["PRE_STR"]).Count());
            return rows.GroupBy(row => row["GEN"] + "." + row["PRC_ID"]).ToList();
        }

        [Fact]
        public void BatchSearchWithLibrarySettingsWritesTheLibraryOfItsPrecursors()
        {
            Assert.True(search.Ran);
            // Protein FDR is on, as by default: a library of the precursors within it, and one
            // of all precursors.
            Assert.Equal(new[] { "run1_NoProteinFDR.kit", "run1_ProteinFDR.kit" }, Directory.GetFiles(Util.getKitOutputDir(), "*.kit").Select(Path.GetFileName).OrderBy(x => x));
            string path = Path.Combine(Util.getKitOutputDir(), "run1_ProteinFDR.kit");
            Assert.Equal("run1", new KitFileManager(path).getKitName());

            // One entry per precursor the search identified: the sequences and charges of its
            // report (target PSMs within protein FDR), each with the protein it was inferred to.
            string[] report = File.ReadAllLines(Directory.GetFiles(Util.getOutputDir(), "Basic experiment report.txt", SearchOption.AllDirectories).Single());
            string[] header = report[0].Split('\t');
            int sequence = Array.IndexOf(header, "Sequence"), charge = Array.IndexOf(header, "Scan charge");
            List<IGrouping<string, Dictionary<string, string>>> library = entries(readRows(path));
            Assert.Equal(report.Skip(1).Select(row => row.Split('\t')).Select(row => row[sequence] + "." + row[charge]).Distinct().OrderBy(x => x), library.Select(entry => entry.Key).OrderBy(x => x));
            foreach (IGrouping<string, Dictionary<string, string>> entry in library)
            {
                Dictionary<string, string> precursor = entry.First();
                Assert.Equal(search.ProteinOf[precursor["GEN"]], precursor["PROT"]);
                // Its fragment ions are c and z ions of the peptide (acetylated at its N-terminus
                // where the modified sequence starts with a modification), the best of them
                // within the settings' fragment m/z range, at least 3 and at most 6.
                List<double> ions = RawFileGenerator.fragmentMZs((precursor["STK"].StartsWith("_[") ? "ac-" : "") + precursor["GEN"]);
                Assert.InRange(entry.Count(), 3, 6);
                foreach (Dictionary<string, string> fragment in entry)
                {
                    double mz = double.Parse(fragment["PRODUCTMZ"], CultureInfo.InvariantCulture);
                    Assert.InRange(mz, 300, 1800);
                    Assert.Contains(ions, ion => Math.Abs(ion - mz) < 0.001);
                }
            }

            // The settings' pipeline report lists the library's precursors.
            string[] libraryReport = File.ReadAllLines(Directory.GetFiles(Util.getOutputDir(), "run1_ProteinFDR_Library.xls", SearchOption.AllDirectories).Single());
            Assert.Equal("Peptide\tCharge", libraryReport[0]);
            Assert.Equal(library.Select(entry => entry.Key).OrderBy(x => x), libraryReport.Skip(1).Select(row => row.Replace('\t', '.')).OrderBy(x => x));
        }

        [Fact]
        public void LibraryFiltersOfTheSettingsRemoveTheEntriesTheyName()
        {
            // Library settings that keep precursors of charge 2 at most and remove the peptides
            // holding tryptophan.
            AnalysisPropertiesProfileExternal settings = AnalysisPropertiesProfileExternal.getNewInstance();
            SearchPipelineFixture.LibrarySetting<BoolProperty>(settings, "abortRunIfLocalRegressionFails").set(false);
            LibraryPrecursorSettings precursors = (LibraryPrecursorSettings)settings.getLibraryPrecursorSettings();
            precursors.peptideChargeFilter.set(true);
            ((TrueIntPropertyObject)precursors.peptideChargeFilter.GetTrueObject()).intProperty.set(2);
            precursors.aminoAcidFilter.set(true);
            ((SpecificAminoAcidFilter)precursors.aminoAcidFilter.GetTrueObject()).aminoAcidFilter.set("W");

            // The search's results through the library chain, as the library step runs it.
            Genesis.TransferObjects.Experiment experiment = new SEResultProcessor(true).ConvertSEResults(search.Experiment, settings, null);
            experiment.FromSNPreparePerspective = true;
            string folder = Path.Combine(search.Folder, "filtered");
            Directory.CreateDirectory(folder);
            new BGSSearchEnginePipeline(experiment, true, new List<IFlatFileExportParameters> { new ExportFormatStrategy(Path.Combine(folder, "run1.kit")) },
                new List<SimpleReportSchema> { new SimpleReportSchema("run1", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, GenerateSpectralLibrary.LIBRARY_SCHEMA_FILE), ReportFormat.Kit) },
                Util.getFullExecuteableVersion(true), folder).run(false);

            List<string> all = entries(readRows(Path.Combine(Util.getKitOutputDir(), "run1_ProteinFDR.kit"))).Select(entry => entry.Key).ToList();
            List<string> kept = all.Where(entry => !entry.Contains('W') && entry.EndsWith(".2")).ToList();
            Assert.NotEmpty(all.Where(entry => entry.Contains('W') && entry.EndsWith(".2")));
            Assert.NotEmpty(all.Where(entry => !entry.Contains('W') && entry.EndsWith(".3")));
            Assert.Equal(kept.OrderBy(x => x), entries(readRows(Path.Combine(folder, "run1_ProteinFDR.kit"))).Select(entry => entry.Key).OrderBy(x => x));
        }
    }
}
