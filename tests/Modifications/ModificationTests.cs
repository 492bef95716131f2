/*
 * Each test builds the singleton modification repository on a new file in its own temporary
 * folder. Reopening clears the singleton, runs finalizers and builds a new instance on the same
 * file, so anything read afterwards comes from the file, not from memory. The tests cover saving,
 * reloading and deleting; a save that cannot be written; a MaxQuant XML import done twice, first
 * adding and then merging; the Settings page, where a timer answers the file dialog; and a
 * Proteome Discoverer .msf file created with SQLite, whose modifications are read and merged into
 * an existing definition.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using GuiTemplates;
using ModificationDesigner;
using ProteomeDiscovererResultsParser;
using ProteomeDiscovererResultsParser.SqlLiteDAO;
using ProteomicsTools.Parser.MaxQuantModificationFile;
using ProteomicsTools.TransferObjects.SearchEngine.Modification;
using Telerik.WinControls.UI;
using Tests.Gui;
using Xunit;

namespace Tests.Modifications
{
    /// <summary>
    /// The modification repository of Settings › Modifications (ModificationManager, a singleton
    /// on a file) and its importers. Each test starts from an empty repository file. The page test
    /// shows a window, so the class runs with the other WinForms tests.
    /// </summary>
    [Collection("WinForms")]
    public class ModificationTests : IDisposable
    {
        /// <summary>
        /// The Guid keeps each test's repository file apart from every other test's.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ModificationTests_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Every reopen builds the manager on this same path, so state carries over between
        /// instances only through the file.
        /// </summary>
        private readonly string repository;

        public ModificationTests()
        {
            // The folder has to exist before the first manager is built on a file inside it.
            Directory.CreateDirectory(folder);
            repository = Path.Combine(folder, "modifications.db");
            reopen();
        }

        public void Dispose()
        {
            // Clearing comes first, so the last manager is finalized before its folder and
            // repository file are deleted.
            clearInstance();
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Clears the manager and lets its finalizer run; a manager that is no longer the
        /// instance writes nothing then.
        /// </summary>
        private static void clearInstance()
        {
            // GC.Collect is needed before waiting, because only objects already collected have
            // finalizers pending. Waiting alone would not finalize the released manager.
            ModificationManager.ClearInstance();
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        private void reopen()
        {
            clearInstance();
            // The null second argument is passed as it stands.
            ModificationManager.buildInstance(repository, null);
        }

        private static ModificationObject newOxidation(string title)
        {
            // 15.994915 is the monoisotopic mass of one oxygen atom, matching the "+O" formula.
            ModificationObject oxidation = new ModificationObject(title, "+O", ModificationPositionType.Anywhere, ModificationType.Enrichment, 15.994915f, true);
            oxidation.addSite("M", null);
            return oxidation;
        }

        [Fact]
        public void CreatedModificationIsSavedReloadedAndRemoved()
        {
            // This is saved through the manager the constructor built.
            ModificationManager.getInstance().saveModification(newOxidation("My oxidation"));

            // Reopening makes the lookup below read the saved definition from the file.
            reopen();
            ModificationObject loaded = ModificationManager.getInstance().getModification("My oxidation");
            Assert.NotNull(loaded);
            Assert.Equal("+O", loaded.TotalChemicalFormulaString);
            Assert.Equal(new[] { "M" }, loaded.getSites().Keys.ToArray());
            // A modification created in the repository comes back editable, unlike the MaxQuant
            // imports checked later.
            Assert.True(loaded.isEditable());

            ModificationManager.getInstance().deleteModification("My oxidation");
            // Reopening after the delete shows the removal reached the file. The repository
            // started empty, so nothing may remain.
            reopen();
            Assert.Empty(ModificationManager.getInstance().getAllModifications());
        }

        [Fact]
        public void ModificationThatCannotBeWrittenIsReportedAndNotTakenForSaved()
        {
            // A folder in the way of the temporary file makes the write fail.
            Directory.CreateDirectory(repository + ".tmp");
            // The directory named like the temporary file makes the save throw. ThrowsAny also
            // accepts subclasses of the exception type.
            Assert.ThrowsAny<UnauthorizedAccessException>(() => ModificationManager.getInstance().saveModification(newOxidation("My oxidation")));

            reopen();
            // After reopening, the name is absent, so the failed save left nothing in the file.
            Assert.Null(ModificationManager.getInstance().getModification("My oxidation"));
        }

        [Fact]
        public void MaxQuantModificationsImportOnceAndMergeWhenImportedAgain()
        {
            string xml = Path.Combine(folder, "modifications.xml");
            // The file holds four definitions: oxidation, phospho with a neutral loss on S only, a
            // heavy lysine label, and a protein N-terminal acetyl whose site is "-".
            File.WriteAllText(xml,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<modifications>\n" +
                "  <modification title=\"Oxidation (M)\" description=\"Oxidation\" composition=\"O\">\n" +
                "    <position>anywhere</position>\n" +
                "    <modification_site site=\"M\"><neutralloss_collection /><diagnostic_collection /></modification_site>\n" +
                "    <type>Standard</type>\n  </modification>\n" +
                "  <modification title=\"Phospho (ST)\" description=\"Phosphorylation\" composition=\"H O(3) P\">\n" +
                "    <position>anywhere</position>\n" +
                "    <modification_site site=\"S\"><neutralloss_collection><neutralloss name=\"H3O4P\" shortname=\"p\" composition=\"H(3) O(4) P\" /></neutralloss_collection></modification_site>\n" +
                "    <modification_site site=\"T\"><neutralloss_collection /></modification_site>\n" +
                "    <type>Standard</type>\n  </modification>\n" +
                "  <modification title=\"Label:13C(6) (K)\" description=\"Heavy lysine\" composition=\"C(-6) Cx(6)\">\n" +
                "    <position>anywhere</position>\n" +
                "    <modification_site site=\"K\" />\n" +
                "    <type>Label</type>\n  </modification>\n" +
                "  <modification title=\"Acetyl (Protein N-term)\" description=\"Acetylation\" composition=\"C(2) H(2) O\">\n" +
                "    <position>proteinNterm</position>\n" +
                "    <modification_site site=\"-\" />\n" +
                "    <type>Standard</type>\n  </modification>\n" +
                "</modifications>\n");

            int added = 0, merged = 0;
            // The two counters are passed by reference and incremented, so each must start at zero
            // for the counts asserted to mean one import.
            ModificationManager.getInstance().importBatchModifications(new MaxQuantModificationsFileHandler(xml).readModificationsXML(), ModificationSource.MaxQuant, null, ref added, ref merged);
            Assert.Equal(4, added);

            reopen();
            ModificationManager manager = ModificationManager.getInstance();
            Assert.Equal(4, manager.getAllModifications().Length);
            ModificationObject phospho = manager.getModification("Phospho (ST)");
            // Phospho's composition H O(3) P gives 1.007825 + 3 × 15.994915 + 30.973762 =
            // 79.96633.
            Assert.Equal(79.96633, phospho.mass, 4);
            Assert.Equal(new[] { "S", "T" }, phospho.getSites().Keys.OrderBy(x => x).ToArray());
            // The loss H(3) O(4) P gives 3 × 1.007825 + 4 × 15.994915 + 30.973762 = 97.97690.
            Assert.Equal(97.97690, phospho.getSiteSpecificLossType("S").Single().DeltaMass.Value, 4);
            // Imported definitions are not editable, unlike the one created by the user above.
            Assert.False(phospho.isEditable());
            Assert.Equal("Phospho (ST)", phospho.getSourceInfo(ModificationSource.MaxQuant).Key);
            // Six carbons replaced by six heavier ones: 6 × 1.003355 ≈ 6.02013.
            Assert.Equal(6.020129, manager.getModification("Label:13C(6) (K)").mass, 4);
            ModificationObject acetyl = manager.getModification("Acetyl (Protein N-term)");
            Assert.Equal(ModificationPositionType.ProteinNTerm, acetyl.PositionType);
            // MaxQuant's terminal site "-" is stored as "_".
            Assert.Equal(new[] { "_" }, acetyl.getSites().Keys.ToArray());

            // The same definitions again are found by their MaxQuant key and merged.
            added = 0;
            // merged was not reset, so the 4 asserted below counts both imports together. The
            // first import must have merged none.
            manager.importBatchModifications(new MaxQuantModificationsFileHandler(xml).readModificationsXML(), ModificationSource.MaxQuant, null, ref added, ref merged);
            Assert.Equal(0, added);
            Assert.Equal(4, merged);
            // Still four entries: the merge matched each definition by its MaxQuant key instead of
            // adding a copy.
            Assert.Equal(4, manager.getAllModifications().Length);
        }

        [Fact]
        public void ModificationsPageListsAnImportAndARemovalAndStaysOpen()
        {
            // This is saved before the page opens, so the list shows it from the start.
            ModificationManager.getInstance().saveModification(newOxidation("My oxidation"));
            string xml = Path.Combine(folder, "modifications.xml");
            File.WriteAllText(xml, "<modifications>\n" +
                "  <modification title=\"Dimethyl (K)\" description=\"Dimethylation\" composition=\"H(4) C(2)\">\n" +
                "    <position>anywhere</position>\n    <modification_site site=\"K\" />\n    <type>Standard</type>\n  </modification>\n" +
                "  <modification title=\"Nitro (Y)\" description=\"Nitration\" composition=\"H(-1) N O(2)\">\n" +
                "    <position>anywhere</position>\n    <modification_site site=\"Y\" />\n    <type>Standard</type>\n  </modification>\n" +
                "</modifications>\n");
            MainWindowFixture.createDesktop();
            Exception failure = null;
            Thread thread = new Thread(() =>
            {
                try
                {
                    using (Form form = new Form())
                    {
                        // The container of Settings › Modifications, on the repository of this test.
                        form.Controls.Add(new ModificationPanelContainer(repository, null) { Dock = DockStyle.Fill });
                        form.Show();
                        Application.DoEvents();
                        // This is the tree view inside the list panel. Single fails if the panel
                        // holds more than one.
                        RadTreeView list = MainWindowFixture.All<RadTreeView>(MainWindowFixture.All<ModificationListPanel>(form).Single()).Single();

                        // "Import Modifications from" MaxQuant: the file dialog is answered with the file.
                        System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer { Interval = 50 };
                        // The click on "MaxQuant" returns only after the dialog has been answered.
                        // The timer ticks on the UI thread while the dialog runs and finds it as
                        // the first visible form other than the test's own form.
                        answer.Tick += (s, e) =>
                        {
                            Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form && f.Visible);
                            if (dialog != null)
                            {
                                // The timer stops before answering, so it cannot fill and click
                                // again on the next tick.
                                answer.Stop();
                                // The file dialog's editable drop-down is the file name box.
                                // Ampersands are stripped because they mark mnemonics in button
                                // text.
                                MainWindowFixture.All<ComboBox>(dialog).Single(c => c.Visible && c.DropDownStyle == ComboBoxStyle.DropDown).Text = xml;
                                MainWindowFixture.All<Button>(dialog).Single(b => b.Text.Replace("&", "") == "Open").PerformClick();
                            }
                        };
                        // The timer is started before the click, since the click does not return
                        // until the dialog is closed.
                        answer.Start();
                        MainWindowFixture.All<SplitButtonTemplate>(form).Single().Items.Single(i => i.Text == "MaxQuant").PerformClick();
                        // The list holds the earlier user entry plus both imported definitions.
                        Assert.Equal(new[] { "Dimethyl (K)", "My oxidation", "Nitro (Y)" }, list.Nodes.Select(n => n.Text).OrderBy(x => x));
                        Assert.NotNull(list.SelectedNode);

                        // Remove (offered after "Save As...") takes the selected user modification away.
                        list.SelectedNode = list.Nodes.Single(n => n.Text == "My oxidation");
                        MainWindowFixture.click(MainWindowFixture.All<LinkLabel>(form).Single(l => l.Text == "Save As..."));
                        MainWindowFixture.click(MainWindowFixture.All<LinkLabel>(form).Single(l => l.Text == "Remove"));
                        // The list has been refreshed and still has a selection, and the
                        // repository no longer knows the removed name.
                        Assert.Equal(new[] { "Dimethyl (K)", "Nitro (Y)" }, list.Nodes.Select(n => n.Text).OrderBy(x => x));
                        Assert.NotNull(list.SelectedNode);
                        Assert.Null(ModificationManager.getInstance().getModification("My oxidation"));
                    }
                }
                catch (Exception e)
                {
                    failure = e;
                }
            });
            // WinForms controls need a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            // A captured exception fails this assert, and the exception object appears in the
            // failure output.
            Assert.Null(failure);
        }

        [Fact]
        public void ProteomeDiscovererModificationsImportAndJoinMatchingDefinitions()
        {
            // The repository already knows oxidation of M under another name.
            ModificationManager.getInstance().saveModification(newOxidation("Oxidation (M)"));

            // Opening the SQLite connection creates the file at this path.
            string msf = Path.Combine(folder, "search.msf");
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + msf))
            {
                connection.Open();
                // IDs 7 and 8 are linked to amino acids. ID 9, Acetyl, has no link row and
                // position type 1.
                string[] statements =
                {
                    "CREATE TABLE AminoAcids (AminoAcidID INTEGER, AminoAcidName TEXT, OneLetterCode TEXT)",
                    "CREATE TABLE AminoAcidModifications (AminoAcidModificationID INTEGER, ModificationName TEXT, DeltaMass REAL, Substitution TEXT, LeavingGroup TEXT, PositionType INTEGER)",
                    "CREATE TABLE AminoAcidModificationsAminoAcids (AminoAcidModificationID INTEGER, AminoAcidID INTEGER, Classification INTEGER)",
                    "INSERT INTO AminoAcids VALUES (1, 'Methionine', 'M'), (2, 'Glutamine', 'Q'), (3, 'Asparagine', 'N')",
                    "INSERT INTO AminoAcidModifications VALUES (7, 'Oxidation', 15.994915, 'O', NULL, 0), "
                        + "(8, 'Deamidated', 0.984016, 'O', 'H N', 0), (9, 'Acetyl', 42.010565, 'H(2) C(2) O', NULL, 1)",
                    "INSERT INTO AminoAcidModificationsAminoAcids VALUES (7, 1, 0), (8, 2, 0), (8, 3, 0)"
                };
                foreach (string statement in statements)
                {
                    new SQLiteCommand(statement, connection).ExecuteNonQuery();
                }
            }

            Dictionary<int, ModificationObject> read = new Dictionary<int, ModificationObject>();
            // The reader fills the dictionary keyed by each modification's ID in the file.
            new MSFFileModificationReader().loadModifications(new SqliteDao(msf), ref read);
            Assert.Equal(new[] { 7, 8, 9 }, read.Keys.OrderBy(x => x).ToArray());
            // The substitution O minus the leaving group H N gives the formula: 15.994915 −
            // 1.007825 − 14.003074 = 0.984016, the DeltaMass stored for Deamidated.
            Assert.Equal("+O-H-N", read[8].TotalChemicalFormulaString);
            Assert.Equal(new[] { "N", "Q" }, read[8].getSites().Keys.OrderBy(x => x).ToArray());
            Assert.Equal(ModificationPositionType.AnyNTerm, read[9].PositionType);
            // With no linked amino acid, the N-terminal modification gets the single site "_".
            Assert.Equal(new[] { "_" }, read[9].getSites().Keys.ToArray());

            int added = 0, merged = 0;
            // The counters are not asserted here. The result is checked through the file after
            // reopening.
            ModificationManager.getInstance().importBatchModifications(read.Values.ToList(), ModificationSource.PD, null, ref added, ref merged);

            reopen();
            ModificationManager manager = ModificationManager.getInstance();
            // The file's "Oxidation" has the same formula and site as the saved "Oxidation (M)".
            // It joins that entry, so only three names remain.
            Assert.Equal(new[] { "Acetyl", "Deamidated", "Oxidation (M)" }, manager.getAllModificationNames().OrderBy(x => x).ToArray());
            // The Proteome Discoverer name is kept as that source's key on the joined entry.
            Assert.Equal("Oxidation", manager.getModification("Oxidation (M)").getSourceInfo(ModificationSource.PD).Key);
        }
    }
}
