/*
 * Each test gets its own temporary user folder and temp folder, and the cached default profile is
 * reset before each test so it is rebuilt on that folder. One test builds the settings panel on a
 * single-threaded apartment thread, excludes three groups, and reads the schema tree, the group
 * tree and the performance page through the recursive control search at the end of the class. A
 * second test saves a changed profile as .prop, loads it back the way the batch flag does, and
 * checks PSM significance against the loaded q-value threshold. A third test stores a run's
 * fragment ions in its cache, drops them and reads them back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Genesis.TransferObjects;
using ProcessLayer.AnalysisProperties;
using ProcessLayer.ProteinInference;
using PropertiesManagerNS;
using PropertiesManagerNS.GUIElements;
using Telerik.WinControls.UI;
using Xunit;

namespace Tests.LibrarySettings
{
    /// <summary>
    /// The library-generation settings (012 AnalysisPropertiesProfileExternal) as the Settings
    /// page and the batch flag -g use them, and the library data model (005) they act on. The
    /// profile builds the shared EnzymeManager, hence the collection of the digestion tests.
    /// </summary>
    [Collection("WinForms")]
    public class LibrarySettingsTests : IDisposable
    {
        /// <summary>
        /// The Guid gives every instance its own folder. xUnit creates a new instance for each
        /// test, so no two tests share a user path or temp folder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "LibrarySettingsTests_" + Guid.NewGuid().ToString("N"));

        public LibrarySettingsTests()
        {
            GenesisEnvironmentUtil.Util.setGenesisUserPath(folder);
            GenesisEnvironmentUtil.Util.setTempDir(Path.Combine(folder, "temp"));
            // The default profile writes the factory schema into the folder it is built on: it is
            // built anew on this one, not taken from an earlier test on another.
            AnalysisPropertiesProfileExternal.defaultExternalProfile = null;
        }

        /// <summary>
        /// The paths are set back to null before the folder is deleted, so no later code keeps
        /// writing into a folder that no longer exists.
        /// </summary>
        public void Dispose()
        {
            GenesisEnvironmentUtil.Util.setGenesisUserPath(null);
            GenesisEnvironmentUtil.Util.setTempDir(null);
            if (Directory.Exists(folder))
            {
                // The recursive delete also removes the temp subfolder and any .prop file a test
                // saved.
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void LibraryGenerationTabShowsItsGroupsWithoutTheExcludedOnes()
        {
            // An assertion that fails on the worker thread would not fail the test by itself. The
            // exception is caught here and rethrown once the thread has been joined.
            Exception failure = null;
            Thread thread = new Thread(() =>
            {
                try
                {
                    using (Form form = new Form())
                    {
                        form.Size = new Size(1100, 700);
                        PropertiesProfilePanel panel = new PropertiesProfilePanel(new AbstractPropertiesProfile[0], SearchEngineEnvironmentUtil.Util.SOFTWAREVERSION, true, true, false);
                        // The three grouping keys in this set are hidden from the page, and the
                        // group list asserted below must not contain them.
                        panel.addProfilePage(AnalysisPropertiesProfileExternal.getDefaultProfile(), new HashSet<string>() { "01_Id", "02_ProteinInference", "07_Rawfiles" });
                        panel.Dock = DockStyle.Fill;
                        form.Controls.Add(panel);
                        form.Show();
                        // Pending messages are handled here so the panel's child controls exist
                        // before they are searched for.
                        Application.DoEvents();

                        PropertiesProfileTabPanel tab = Find<PropertiesProfileTabPanel>(panel).Single();
                        RadTreeView schemaTree = Find<PropertiesSchemaPanel>(tab).SelectMany(x => Find<RadTreeView>(x)).Single();
                        Assert.Equal(new[] { "TELVOTRO Factory Settings" }, schemaTree.Nodes.Select(x => x.Text));
                        // The group tree is the tab's only other tree view. Single fails if a
                        // second one appears.
                        RadTreeView groupTree = Find<RadTreeView>(tab).Single(x => x != schemaTree);
                        Assert.Equal("Library Generation", groupTree.Nodes[0].Text);
                        // "Admin" is filtered out, so the expected list holds whether or not that
                        // group is shown.
                        Assert.Equal(new[] { "Performance", "Spectral Library Filters", "Consensus Spectrum", "Batch Reporting", "Other", "Workflow", "iRT Calibration" },
                            groupTree.Nodes[0].Nodes.Select(x => x.Text).Where(x => x != "Admin"));

                        // The performance group holds all four of its switches.
                        groupTree.SelectedNode = tab.FindNodeByGroupingKey("03_Performance");
                        // Selecting the node replaces the page, and DoEvents lets that happen
                        // before the page is looked up.
                        Application.DoEvents();
                        PropertiesPanel page = Find<PropertiesPanel>(tab).Single();
                        // The page may carry other labels, so the four names only have to be among
                        // them. The checkbox count pins the switches to exactly four.
                        Assert.Subset(new HashSet<string>(Find<RadLabel>(page).Select(x => x.Text.Trim())),
                            new HashSet<string>() { "Optimize Fragment Ions", "Optimize TIC", "Use Caching", "Use only Apex PSM" });
                        Assert.Equal(4, Find<CheckBox>(page).Count());
                        form.Close();
                    }
                }
                catch (Exception e)
                {
                    failure = e;
                }
            });
            // WinForms controls need a single-threaded apartment, which the test runner's thread
            // may not provide.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (failure != null)
            {
                // The original exception is kept as the inner exception, so its stack trace stays
                // available.
                throw new Exception(failure.Message, failure);
            }
        }

        [Fact]
        public void ChangedProfileSavedAsPropLoadsBackAsLibraryProfile()
        {
            AnalysisPropertiesProfileExternal profile = AnalysisPropertiesProfileExternal.getNewInstance();
            // The fresh profile's strategy is checked here and again after loading, so the save
            // round trip must keep it.
            Assert.IsType<ForceInfererenceStrategy>(profile.getProteinInferenceStrategy());
            // 0.05 lies between the q-values 0.04 and 0.06 of the two valid PSMs below.
            profile.setQValueThreshold(0.05);
            LibraryPrecursorSettings precursors = (LibraryPrecursorSettings)profile.getLibraryPrecursorSettings();
            precursors.missedCleavageFilter.set(true);
            ((TrueIntPropertyObject)precursors.missedCleavageFilter.GetTrueObject()).intProperty.set(2);
            string path = Path.Combine(folder, "library.prop");
            profile.saveAs(path);

            // What the batch flag -g does.
            AnalysisPropertiesProfileExternal loaded = (AnalysisPropertiesProfileExternal)AbstractPropertiesProfile.load(path);

            LibraryPrecursorSettings loadedPrecursors = (LibraryPrecursorSettings)loaded.getLibraryPrecursorSettings();
            Assert.True(loadedPrecursors.missedCleavageFilter.get());
            Assert.Equal(2, ((TrueIntPropertyObject)loadedPrecursors.missedCleavageFilter.GetTrueObject()).intProperty.get());
            Assert.IsType<ForceInfererenceStrategy>(loaded.getProteinInferenceStrategy());

            // The loaded PSM FDR threshold decides which matches count.
            FragmentGroup group = new FragmentGroup(new FragmentGroupMeta(0));
            // The three PSMs split the cases: 0.04 is within the threshold, 0.06 is beyond it, and
            // the third has a q-value of 0.01 but is flagged invalid.
            MS2Spectra within = new MS2Spectra() { QValue = 0.04f };
            MS2Spectra beyond = new MS2Spectra() { QValue = 0.06f };
            MS2Spectra invalid = new MS2Spectra() { QValue = 0.01f, Invalid = true };
            group.addPSM(within);
            group.addPSM(beyond);
            group.addPSM(invalid);
            LcRun run = new LcRun();
            loaded.getMaxQuantIdentificationStrategy().identify(run, group);
            // Only the first PSM is significant. The invalid one stays out despite its low
            // q-value, and the threshold is copied onto the run.
            Assert.Equal(new[] { true, false, false }, new[] { within.Significant, beyond.Significant, invalid.Significant });
            Assert.Equal(0.05, run.qValueThreshold);
        }

        [Fact]
        public void CachedSpectraComeBackWithTheirFragmentIons()
        {
            Experiment experiment = new Experiment("cached") { doCaching = true };
            LcRun run = new LcRun();
            experiment.addRun(run);
            Precursor precursor = new Precursor(new PrecursorMetaContainer("PEPTIDEK_2"));
            run.addPrecursor(precursor);
            FragmentGroup group = new FragmentGroup(new FragmentGroupMeta(0));
            precursor.addChannel(group);
            MS2Spectra first = new MS2Spectra();
            MS2Spectra second = new MS2Spectra();
            group.addPSM(first);
            group.addPSM(second);
            // The fragments are attached after the PSMs joined the group, so the cache sees them
            // through the run's precursor, group and spectra.
            first.addFragment(new FragmentIon() { MeasuredMZ = 175.119f, Intensity = 2000f, MetaKey = 1 });
            first.addFragment(new FragmentIon() { MeasuredMZ = 276.155f, Intensity = 1500f, MetaKey = 2 });
            second.addFragment(new FragmentIon() { MeasuredMZ = 389.239f, Intensity = 700f, MetaKey = 3 });

            // The data is stored, dropped from memory, and then read back. The asserts below can
            // only pass if the values came from the cache.
            run.toCache(true, true);
            run.clearStorageItems();
            run.loadCache();

            // Fragment order within a spectrum survives the round trip, and each spectrum gets
            // back only its own ions.
            Assert.Equal(new[] { 175.119f, 276.155f }, first.getFragments().Select(x => x.MeasuredMZ));
            Assert.Equal(new[] { 2000f, 1500f }, first.getFragments().Select(x => x.Intensity));
            Assert.Equal(new[] { 3 }, second.getFragments().Select(x => x.MetaKey));

            // Spectra whose fragments are not loaded cannot be stored again, and the stored ones stay.
            run.clearStorageItems();
            // With the fragments cleared, storing fails. The following load still returns the
            // first stored values, so the failed attempt did not overwrite them.
            Assert.ThrowsAny<Exception>(() => run.toCache(true));
            run.loadCache();
            Assert.Equal(new[] { 175.119f, 276.155f }, first.getFragments().Select(x => x.MeasuredMZ));
        }

        /// <summary>
        /// The search goes depth-first, yields a match before its descendants, and also finds
        /// matches nested inside other matches. It is lazy, so each enumeration walks the tree
        /// again.
        /// </summary>
        private static IEnumerable<T> Find<T>(Control parent) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                if (child is T)
                {
                    yield return (T)child;
                }
                foreach (T inner in Find<T>(child))
                {
                    yield return inner;
                }
            }
        }
    }
}
