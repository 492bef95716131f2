using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Genesis.TransferObjects;
using KitFilePackageManagement;
using ProcessLayer.AnalysisProperties;
using ProcessLayer.Pipeline;
using ProcessLayer.Pipeline.ExperimentProcesses;
using ProteomicsTools.Data;
using ProteomicsTools.Data.TransitionMeasurement;
using Xunit;

namespace Tests.Library
{
    /// <summary>
    /// The library chain of 012 (BGSSearchEnginePipeline) on a library data model (005)
    /// experiment, as a search's results reach it.
    /// </summary>
    [Collection("WinForms")]
    public class LibraryPipelineTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "LibraryPipelineTests_" + Guid.NewGuid().ToString("N"));

        public LibraryPipelineTests()
        {
            GenesisEnvironmentUtil.Util.setGenesisUserPath(folder);
            GenesisEnvironmentUtil.Util.setTempDir(Path.Combine(folder, "temp"));
        }

        public void Dispose()
        {
            GenesisEnvironmentUtil.Util.setGenesisUserPath(null);
            GenesisEnvironmentUtil.Util.setTempDir(null);
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// A made-up tryptic sequence per number, so that every reference peptide differs.
        /// </summary>
        private static string sequence(int i)
        {
            const string residues = "ADEFGILNPQSTVY";
            return "" + residues[i % 14] + residues[(i / 14) % 14] + residues[(i / 196) % 14] + "LSAGVEK";
        }

        /// <summary>
        /// A significant precursor of the run whose apex spectrum elutes at the retention time.
        /// </summary>
        private static Precursor addPrecursor(Experiment experiment, LcRun run, string peptide, float rt)
        {
            string picmid = "_" + peptide + "_";
            Precursor precursor = new Precursor(experiment.getPrecursorMeta(picmid, 2, picmid + ".2"));
            precursor.PrecursorMeta.StrippedSequence = peptide;
            precursor.PrecursorMeta.PrimaryIsotopeCanonicalMoleculeID = picmid;
            FragmentGroup group = new FragmentGroup(precursor.PrecursorMeta.getChannelMeta(0, true));
            MS2Spectra psm = new MS2Spectra() { Significant = true, MS1ApexRT = rt, Ms1Quantity = 1000f, QValue = 0.001f };
            group.addPSM(psm);
            precursor.addChannel(group);
            run.addPrecursor(precursor);
            return precursor;
        }

        [Fact]
        public void ReferenceKitCalibratesRunsAndRunsWithTooFewReferencePeptidesAreLeftOut()
        {
            // The iRT reference kit: its peptides with their iRT, read from the reference folder.
            const int referenceCount = 120;
            List<Dictionary<EnumMTFKeys, object>> rows = Enumerable.Range(0, referenceCount).Select(i => new Dictionary<EnumMTFKeys, object>
            {
                { EnumMTFKeys.PEP_SEQUENCE, "_" + sequence(i) + "_" },
                { EnumMTFKeys.EXPECTED_IRT, (double)i }
            }).ToList();
            Dictionary<string, string> meta = new Dictionary<string, string> { { KitFileManager.NAME, "iRT reference" }, { KitFileManager.TYPE, AssayTypes.HRM.ToString() } };
            KitFileManager.build(rows, meta, Path.Combine(GenesisEnvironmentUtil.Util.getReferenceDir(), "reference.kit"));

            Experiment experiment = new Experiment("library");
            experiment.AnalysisProfile = AnalysisPropertiesProfileExternal.getNewInstance();
            LcRun calibrated = new LcRun() { RawFileName = "calibrated.raw" };
            LcRun uncalibrated = new LcRun() { RawFileName = "uncalibrated.raw" };
            experiment.addRun(calibrated);
            experiment.addRun(uncalibrated);
            // The runs elute the reference peptides at 10 + iRT / 2 minutes.
            for (int i = 0; i < referenceCount; i++)
            {
                addPrecursor(experiment, calibrated, sequence(i), 10f + i / 2f);
            }
            Precursor sample = addPrecursor(experiment, calibrated, "SAMPLEPEPTIDEK", 40f);
            for (int i = 0; i < 3; i++)
            {
                addPrecursor(experiment, uncalibrated, sequence(i), 10f + i / 2f);
            }

            BGSSearchEnginePipeline pipeline = new BGSSearchEnginePipeline(experiment, false, null, null);
            pipeline.addPostProcess(new GenerateTRstring());
            pipeline.run(false);

            Assert.False(calibrated.Abort);
            Assert.Equal(referenceCount, calibrated.ExternalSearchEngineReferencePeptideCount);
            Assert.NotNull(calibrated.Regression);
            // 40 minutes lie at iRT 60 on the run's calibration.
            Assert.InRange(sample.ObservediRT, 58f, 62f);
            Assert.True(uncalibrated.Abort);
            // The calibrated run keeps the eleven iRT peptides with their retention times on its
            // calibration: iRT 0 (GAGSSEPVTGLDAK) lies at 10 minutes.
            Dictionary<string, double> times = calibrated.TRString.Split('|').Select(entry => entry.Split(':')).ToDictionary(pair => pair[0], pair => double.Parse(pair[1]));
            Assert.Equal(11, times.Count);
            Assert.InRange(times["GAGSSEPVTGLDAK"], 9, 11);
            Assert.InRange(times["LFLQFGAQGSPFLK"], 59, 61);
        }
    }
}
