/*
 * Checks that settings profiles survive a save and load through their schema files, and that the
 * settings panel shows, edits and manages those schemas. TestProfile declares one property of each
 * kind, grouped by the keys in its CollectionProperty attributes, and small helper classes supply
 * the nested and choice values. SettingsTestBase points the static TestProfile.SchemasDir at a
 * fresh temporary folder and builds one profile there before each test, and Dispose deletes the
 * folder. The panel tests run every window on its own STA thread and drive controls by invoking
 * their protected event methods through reflection. After each step they pump messages so the
 * panel's handlers have run before anything is asserted.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Digestion;
using EnvironmentVariables;
using PropertiesManagerNS;
using PropertiesManagerNS.GUIElements;
using Telerik.WinControls.UI;
using Xunit;

namespace Tests.Settings
{
    /// <summary>
    /// A profile with every property type the program's profiles use, standing in for 009's
    /// SearchEngineAnalysisSettings and 012's AnalysisPropertiesProfileExternal until they join.
    /// Its schemas live in SchemasDir.
    /// </summary>
    public class TestProfile : AbstractPropertiesProfile
    {
        /// <summary>
        /// Static, so every TestProfile and every test shares it; SettingsTestBase sets it before
        /// building any profile, and doGetSchemasDir hands it back.
        /// </summary>
        public static string SchemasDir;

        /// <summary>
        /// The second argument is the grouping key, which the panel sorts groups by and which
        /// exclusion lists and FindNodeByGroupingKey name; the first is the node text the panel
        /// test reads back.
        /// </summary>
        [CollectionProperty("General", "00_General")]
        public StringProperty label = new StringProperty("alpha", "Label");
        [CollectionProperty("General", "00_General")]
        public IntProperty count = new IntProperty(5, "Count", "", SoftwareVersionType.All, 0, 10);
        [CollectionProperty("General", "00_General")]
        public DoubleProperty tolerance = new DoubleProperty(0.5, "Tolerance", "", SoftwareVersionType.All, 0d, 1d);
        [CollectionProperty("General", "00_General")]
        public BoolProperty decoys = new BoolProperty(true, "Add decoys", "", SoftwareVersionType.All, new DecoyOptions());

        [CollectionProperty("Sequences", "01_Sequences", true)]
        public EnumProperty digestType = new EnumProperty(DigestionMode.FULLY_SPECIFIC, "Digest type");
        [CollectionProperty("Sequences", "01_Sequences", true)]
        public StringMultiSelectProperty enzymes = new StringMultiSelectProperty(new[] { "Trypsin" }, "Enzymes", "", new[] { "Trypsin", "LysC", "GluC" });
        [CollectionProperty("Sequences", "01_Sequences", true)]
        public ChoiceProperty scoring = new ChoiceProperty(new QvalueScore(), "Score type", "", new object[] { new PepScore() });

        [CollectionProperty("Directories", "02_Directories")]
        public DirectoryProperty outputDir = new DirectoryProperty(Path.GetTempPath(), "Output directory");

        [CollectionProperty("Modifications", "03_Modifications", true)]
        public ObjectProperty modifications = new ObjectProperty(new Modifications(), "Modifications");

        [CollectionProperty("Reporting", "04_Reporting", true)]
        public ObjectMultiSelectProperty reports = new ObjectMultiSelectProperty(new object[] { new ReportChoice("Normal") }, "Reports", "", new object[] { new ReportChoice("Pivot") });

        protected override string doGetSchemasDir()
        {
            return SchemasDir;
        }

        protected override SoftwareVersionType getSoftwareVersion()
        {
            // Matches the version type RunInWindow passes to PropertiesProfilePanel.
            return SoftwareVersionType.COMET;
        }

        public override string getName()
        {
            // The panel shows this as the top node of its group tree ("Analysis").
            return "Analysis";
        }

        public override bool allowUserSchemas()
        {
            // The tests save user-named schemas such as "Mine" and "Saved" into this folder next
            // to the factory schema and list them all.
            return true;
        }
    }

    public class DecoyOptions
    {
        /// <summary>
        /// Starts at -1, which also sits at the lower bound given by the last argument; the
        /// round-trip test overwrites it with 3.
        /// </summary>
        public IntProperty number = new IntProperty(-1, "Number of decoys", "", SoftwareVersionType.All, -1);
    }

    public class QvalueScore
    {
        public DoubleProperty threshold = new DoubleProperty(0.01, "FDR threshold");

        /// <summary>
        /// The text a choice shows in the panel's drop-down; the panel test picks the PEP entry by
        /// exactly this text.
        /// </summary>
        public override string ToString()
        {
            return "Q-value";
        }
    }

    public class PepScore
    {
        public DoubleProperty threshold = new DoubleProperty(0.05, "PEP threshold");

        public override string ToString()
        {
            return "PEP";
        }
    }

    public class Modifications
    {
        public StringAutoFillProperty fixedMods = new StringAutoFillProperty("$Carbamidomethyl (C)$", "Fixed modifications", "", "Specify...");
    }

    public class ReportChoice
    {
        public StringProperty name = new StringProperty("", "Schema name");

        public ReportChoice()
        {
        }

        public ReportChoice(string name)
        {
            this.name.set(name);
        }

        /// <summary>
        /// Two choices are equal when their names match, so lists loaded from a file, which hold
        /// new instances, compare equal to freshly built ones.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is ReportChoice && ((ReportChoice)obj).name.get() == name.get();
        }

        public override int GetHashCode()
        {
            // Hashes the same string Equals compares, keeping equal choices in the same bucket;
            // the default name is "", not null.
            return name.get().GetHashCode();
        }

        public override string ToString()
        {
            return name.get();
        }
    }

    /// <summary>
    /// A fresh schemas directory per test; the first profile built there writes the locked
    /// factory schema.
    /// </summary>
    public abstract class SettingsTestBase : IDisposable
    {
        /// <summary>
        /// The schema name under which the first profile built in a folder is stored; tests find
        /// that file through schemaPath with this name.
        /// </summary>
        protected const string FACTORY = "TELVOTRO Factory Settings";
        /// <summary>
        /// xUnit builds a new test-class instance per test, so each test gets its own 32-hex-digit
        /// folder name and none sees another's schemas.
        /// </summary>
        protected readonly string dir = Path.Combine(Path.GetTempPath(), "SettingsTests_" + Guid.NewGuid().ToString("N"));

        protected SettingsTestBase()
        {
            // Must be set before any TestProfile is built, because the profile gets its folder
            // from doGetSchemasDir.
            TestProfile.SchemasDir = dir;
            // The profile itself is thrown away; the tests rely only on its construction having
            // written the factory schema file into dir.
            new TestProfile();
        }

        protected string schemaPath(string name)
        {
            // Example: "Mine" gives dir + "/Mine.prop"; the forward slash is accepted as a
            // separator on both Windows and Unix.
            return dir + "/" + name + ".prop";
        }

        public void Dispose()
        {
            // The check is needed because FailedSaveIsReportedAndKeepsASchemaLocked deletes dir
            // itself.
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
        }
    }

    /// <summary>
    /// Both test classes use this collection, which xUnit runs one test at a time, so the shared
    /// static SchemasDir is never switched mid-test.
    /// </summary>
    [Collection("WinForms")]
    public class SettingsTests : SettingsTestBase
    {
        [Fact]
        public void ProfileSavedEncryptedLoadsBackWithItsValues()
        {
            TestProfile profile = new TestProfile();
            profile.label.set("beta");
            profile.count.set(8);
            profile.tolerance.set(0.25);
            profile.decoys.set(false);
            ((DecoyOptions)profile.decoys.GetTrueObject()).number.set(3);
            profile.digestType.set(DigestionMode.SEMIAMBIGUOUS);
            profile.enzymes.set(new object[] { "LysC", "GluC" });
            // Takes the instance already among the choices rather than building a new PepScore, so
            // the threshold set below belongs to the object the profile then holds.
            PepScore pep = (PepScore)profile.scoring.getChoices().OfType<PepScore>().Single();
            pep.threshold.set(0.1);
            profile.scoring.set(pep);
            profile.outputDir.set(dir);
            ((Modifications)profile.modifications.get()).fixedMods.set("$Oxidation (M)$");
            profile.reports.set(new object[] { new ReportChoice("Pivot") });

            profile.saveAs(schemaPath("My Schema"));

            // Reads the saved bytes as UTF-8 only to check that neither a property's display name
            // nor the profile's class name appears in plain text.
            string raw = Encoding.UTF8.GetString(File.ReadAllBytes(schemaPath("My Schema")));
            Assert.DoesNotContain("Tolerance", raw);
            Assert.DoesNotContain("TestProfile", raw);

            TestProfile loaded = (TestProfile)AbstractPropertiesProfile.load(schemaPath("My Schema"));
            // The schema name comes back from the file name passed to saveAs.
            Assert.Equal("My Schema", loaded.getSchemaName());
            Assert.True(loaded.isEditable());
            Assert.Equal("beta", loaded.label.get());
            Assert.Equal(8, loaded.count.get());
            Assert.Equal(0.25, loaded.tolerance.get());
            Assert.False(loaded.decoys.get());
            Assert.Equal(3, ((DecoyOptions)loaded.decoys.GetTrueObject()).number.get());
            Assert.Equal(DigestionMode.SEMIAMBIGUOUS, (DigestionMode)loaded.digestType.get());
            Assert.Equal(new object[] { "LysC", "GluC" }, loaded.enzymes.get());
            // Both sides are sorted, so only the set of choices is checked, not their order.
            Assert.Equal(new[] { "Trypsin", "LysC", "GluC" }.OrderBy(x => x), loaded.enzymes.getChoices().Select(x => x.ToString()).OrderBy(x => x));
            Assert.IsType<PepScore>(loaded.scoring.get());
            Assert.Equal(0.1, ((PepScore)loaded.scoring.get()).threshold.get());
            Assert.Equal(2, loaded.scoring.getChoices().Count);
            Assert.Equal(dir, loaded.outputDir.get());
            Assert.Equal("$Oxidation (M)$", ((Modifications)loaded.modifications.get()).fixedMods.get());
            Assert.Equal(new object[] { new ReportChoice("Pivot") }, loaded.reports.get());
            Assert.Equal(2, loaded.reports.getChoices().Count);

            // The settings print lists the loaded values under their groups.
            string print = loaded.makeProfileString();
            // Name and value are separated by a tab, and the enum value is printed under its
            // display name rather than as SEMIAMBIGUOUS.
            Assert.Contains("Settings Used: My Schema", print);
            Assert.Contains("Label:\tbeta", print);
            Assert.Contains("Digest type:\tSemi-specific", print);
        }

        [Fact]
        public void FactorySchemaIsLockedAgainstSavingAndDeleting()
        {
            string path = schemaPath(FACTORY);
            // A byte snapshot, so that any write to the file, even one that keeps the same values,
            // is caught below.
            byte[] before = File.ReadAllBytes(path);

            AbstractPropertiesProfile factory = AbstractPropertiesProfile.load(path);
            Assert.False(factory.isEditable());
            ((TestProfile)factory).count.set(9);
            // Expected to return quietly without writing, unlike the IOException an editable
            // schema's failed save gives in the next test.
            factory.save();
            Assert.False(factory.remove());

            Assert.Equal(before, File.ReadAllBytes(path));
            Assert.Equal(5, ((TestProfile)AbstractPropertiesProfile.load(path)).count.get());
            // Only the factory name is listed, so the refused save did not write the schema under
            // another name either.
            Assert.Equal(new[] { FACTORY }, AbstractPropertiesProfile.getValidSchemaNamesList(dir, typeof(TestProfile)));
        }

        [Fact]
        public void FailedSaveIsReportedAndKeepsASchemaLocked()
        {
            TestProfile profile = new TestProfile();
            // Saved and then reloaded so that mine is an editable schema tied to its own file.
            profile.saveAs(schemaPath("Mine"));
            TestProfile mine = (TestProfile)AbstractPropertiesProfile.load(schemaPath("Mine"));
            AbstractPropertiesProfile factory = AbstractPropertiesProfile.load(schemaPath(FACTORY));
            // The "missing" subfolder is never created, so writing there must fail.
            string missing = dir + "/missing/Copy.prop";

            // Saving a locked schema elsewhere fails without unlocking it.
            Assert.ThrowsAny<IOException>(() => factory.saveAs(missing));
            Assert.False(factory.isEditable());

            // The schema's own file cannot be written once its folder is gone.
            Directory.Delete(dir, true);
            mine.count.set(9);
            // The edit is made first, so save has something to write and has to reach the deleted
            // folder.
            Assert.ThrowsAny<IOException>(() => mine.save());
        }
    }

    /// <summary>
    /// The settings page under Xvfb (DISPLAY must be set). Each test builds its window on an STA
    /// thread of its own.
    /// </summary>
    [Collection("WinForms")]
    public class SettingsPanelTests : SettingsTestBase
    {
        [Fact]
        public void PanelShowsTheGroupsOfAChosenSchemaAndWritesEditsBack()
        {
            TestProfile saved = new TestProfile();
            saved.label.set("saved");
            // Saved before the window opens, so the schema list already holds it when the panel is
            // built.
            saved.saveAs(schemaPath("Saved"));

            // Excluding "02_Directories" keeps the Directories group out of the tree asserted
            // below.
            RunInWindow(new TestProfile(), new HashSet<string> { "02_Directories" }, (form, panel) =>
            {
                PropertiesProfileTabPanel tab = Find<PropertiesProfileTabPanel>(panel).Single();

                // The schema list holds the factory and the saved schema; choosing one loads it.
                RadTreeView schemaTree = Find<PropertiesSchemaPanel>(tab).SelectMany(x => Find<RadTreeView>(x)).Single();
                Assert.Equal(new[] { "Saved", FACTORY }, schemaTree.Nodes.Select(x => x.Text));
                schemaTree.SelectedNode = schemaTree.Nodes[0];
                // Pumps messages so the selection handler has loaded the schema before getProfile
                // is read.
                Application.DoEvents();
                // The panel now holds the loaded "Saved" profile, not the TestProfile passed to
                // RunInWindow, so every edit below is checked on this object.
                TestProfile shown = (TestProfile)tab.getProfile();
                Assert.Equal("Saved", shown.getSchemaName());

                // Groups are sorted by grouping key; the excluded group is left out. (Whether the
                // "Admin" group of the editable flag shows depends on the edition's rank.)
                RadTreeView groupTree = Find<RadTreeView>(tab).Single(x => x != schemaTree);
                Assert.Equal("Analysis", groupTree.Nodes[0].Text);
                Assert.Equal(new[] { "General", "Sequences", "Modifications", "Reporting" }, groupTree.Nodes[0].Nodes.Select(x => x.Text).Where(x => x != "Admin"));

                // General: the label text box shows the chosen schema's value; edits reach the profile.
                select(tab.FindNodeByGroupingKey("00_General"));
                PropertiesPanel page = Find<PropertiesPanel>(tab).Single();
                // The box is found by its current text, so finding "saved" already shows that the
                // chosen schema's values are on screen.
                RadTextBox labelBox = textBoxShowing(page, "saved");
                labelBox.Text = "edited";
                // Setting Text alone is not what the test checks; only after the Return key is the
                // property expected to hold the new value.
                pressReturn(labelBox);
                Assert.Equal("edited", shown.label.get());
                RadTextBox countBox = textBoxShowing(page, "5");
                countBox.Text = "7";
                pressReturn(countBox);
                Assert.Equal(7, shown.count.get());
                // The General page has exactly one check box, the decoys flag.
                CheckBox decoys = Find<CheckBox>(page).Single();
                click(decoys);
                Assert.False(shown.decoys.get());
                // Changed is expected to be set once any edit has reached the profile.
                Assert.True(shown.Changed);

                // Sequences: each digestion mode is offered once, under its display name.
                select(tab.FindNodeByGroupingKey("01_Sequences"));
                // The page is looked up again after switching groups, because the panel shows a
                // different PropertiesPanel for each group.
                page = Find<PropertiesPanel>(tab).Single();
                RadDropDownList digest = Find<RadDropDownList>(page).Single(x => x.Items.Any(i => i.Text == "Semi-specific"));
                // Counts distinct underlying values, so enum names that share a value must appear
                // as a single item.
                Assert.Equal(Enum.GetValues(typeof(DigestionMode)).Cast<int>().Distinct().Count(), digest.Items.Count);
                Assert.Equal(digest.Items.Count, digest.Items.Select(x => x.Text).Distinct().Count());
                // Asserted right after, with no message pump, so the selection reaches the
                // property directly.
                digest.SelectedItem = digest.Items.Single(x => x.Text == "Semi-specific");
                Assert.Equal(DigestionMode.SEMIAMBIGUOUS, (DigestionMode)shown.digestType.get());

                // Choosing another score type shows that choice's own threshold beneath it.
                RadDropDownList score = Find<RadDropDownList>(page).Single(x => x.Items.Any(i => i.Text == "PEP"));
                score.SelectedItem = score.Items.Single(x => x.Text == "PEP");
                // Pumps messages so the page is rebuilt with the fields of the newly chosen
                // PepScore.
                Application.DoEvents();
                Assert.IsType<PepScore>(shown.scoring.get());
                // Looks the page up again and finds the threshold box by PepScore's default 0.05.
                RadTextBox pepBox = textBoxShowing(Find<PropertiesPanel>(tab).Single(), "0.05");
                pepBox.Text = "0.2";
                pressReturn(pepBox);
                Assert.Equal(0.2, ((PepScore)shown.scoring.get()).threshold.get());
            });
        }

        [Fact]
        public void LockedSchemaRefusesEditsInThePanel()
        {
            // The loaded factory profile itself goes into the window, so the asserts read the very
            // object the panel edits.
            TestProfile factory = (TestProfile)AbstractPropertiesProfile.load(schemaPath(FACTORY));

            RunInWindow(factory, null, (form, panel) =>
            {
                PropertiesProfileTabPanel tab = Find<PropertiesProfileTabPanel>(panel).Single();
                select(tab.FindNodeByGroupingKey("00_General"));
                PropertiesPanel page = Find<PropertiesPanel>(tab).Single();

                List<string> messages = new List<string>();
                // An empty queue of names: a name prompt here would make Dequeue throw; leaving
                // the using block disposes the timer, which stops it.
                using (System.Windows.Forms.Timer answering = answerDialogs(form, messages, new Queue<string>()))
                {
                    RadTextBox countBox = textBoxShowing(page, "5");
                    countBox.Text = "9";
                    pressReturn(countBox);
                    // The box falls back to the stored 5 once the refusal dialog is answered.
                    Assert.Equal("5", countBox.Text);

                    CheckBox decoys = Find<CheckBox>(page).Single();
                    click(decoys);
                    Assert.True(decoys.Checked);
                }

                Assert.Equal(5, factory.count.get());
                Assert.True(factory.decoys.get());
                Assert.False(factory.Changed);
                // One refusal caption for each of the two edits tried.
                Assert.Equal(new[] { "Permission Denied", "Permission Denied" }, messages);
            });
        }

        [Fact]
        public void SchemaPanelSavesCreatesAndDeletesSchemas()
        {
            RunInWindow(new TestProfile(), null, (form, panel) =>
            {
                PropertiesProfileTabPanel tab = Find<PropertiesProfileTabPanel>(panel).Single();
                PropertiesSchemaPanel schemas = Find<PropertiesSchemaPanel>(tab).Single();
                RadTreeView schemaTree = Find<RadTreeView>(schemas).Single();
                // Links are found by their visible text, so renaming a link breaks these lookups.
                Func<string, LinkLabel> link = text => Find<LinkLabel>(schemas).Single(x => x.Text == text);
                byte[] factoryBytes = File.ReadAllBytes(schemaPath(FACTORY));
                List<string> messages = new List<string>();
                // Answers the two name prompts in order: the first Save of the locked schema gets
                // "Copy", and New... gets "Fresh".
                Queue<string> names = new Queue<string>(new[] { "Copy", "Fresh" });

                using (System.Windows.Forms.Timer answering = answerDialogs(form, messages, names))
                {
                    // Makes the factory schema both the one shown and the one returned to after a
                    // delete.
                    tab.setDefaultSchema(FACTORY);
                    TestProfile factory = (TestProfile)tab.getProfile();
                    Assert.False(factory.isEditable());

                    // Saving the locked factory schema saves it under a new name instead.
                    factory.count.set(6);
                    // Saving while the locked schema is shown prompts for a name, and the copy
                    // keeps the unsaved edit of 6.
                    click(link("Save"));
                    TestProfile copy = (TestProfile)tab.getProfile();
                    Assert.Equal("Copy", copy.getSchemaName());
                    Assert.True(copy.isEditable());
                    Assert.Equal(6, copy.count.get());

                    copy.count.set(7);
                    click(link("Save"));
                    // Reloaded from disk to show the second Save wrote to the "Copy" file rather
                    // than only changing memory.
                    Assert.Equal(7, ((TestProfile)AbstractPropertiesProfile.load(schemaPath("Copy"))).count.get());

                    // A new schema starts from the defaults.
                    click(link("New..."));
                    Assert.Equal("Fresh", tab.getProfile().getSchemaName());
                    Assert.Equal(5, ((TestProfile)tab.getProfile()).count.get());
                    Assert.Equal(new[] { "Copy", "Fresh", FACTORY }, schemaTree.Nodes.Select(x => x.Text));

                    // Deleting it returns to the default schema, which itself cannot be deleted.
                    click(link("Delete"));
                    Assert.False(File.Exists(schemaPath("Fresh")));
                    Assert.Equal(FACTORY, tab.getProfile().getSchemaName());
                    // Trying to delete the factory schema, which must be refused and leave its
                    // file untouched.
                    click(link("Delete"));
                }

                Assert.True(File.Exists(schemaPath(FACTORY)));
                Assert.Equal(factoryBytes, File.ReadAllBytes(schemaPath(FACTORY)));
                Assert.Equal(new[] { "Copy", FACTORY }, schemaTree.Nodes.Select(x => x.Text));
                // Name prompts are skipped in answerDialogs, so only the delete confirmation for
                // "Fresh" and the refusal for the factory schema are recorded.
                Assert.Equal(new[] { "Delete Schema", "Permission Denied" }, messages);
            });
        }

        /// <summary>
        /// Shows a settings page with the profile in a window and runs the test body against it.
        /// </summary>
        private static void RunInWindow(AbstractPropertiesProfile profile, HashSet<string> exclusionList, Action<Form, PropertiesProfilePanel> body)
        {
            // Exceptions thrown on the window thread would not reach xUnit, so they are caught
            // there and thrown again after Join.
            Exception failure = null;
            Thread thread = new Thread(() =>
            {
                try
                {
                    using (Form form = new Form())
                    {
                        form.Size = new Size(1100, 700);
                        // Starts with no profiles, so the page added next is the only one.
                        PropertiesProfilePanel panel = new PropertiesProfilePanel(new AbstractPropertiesProfile[0], SoftwareVersionType.COMET);
                        panel.addProfilePage(profile, exclusionList);
                        panel.Dock = DockStyle.Fill;
                        form.Controls.Add(panel);
                        form.Show();
                        // Pumps messages after Show so the controls are created and laid out
                        // before the body looks them up.
                        Application.DoEvents();
                        body(form, panel);
                        form.Close();
                    }
                }
                catch (Exception e)
                {
                    failure = e;
                }
            });
            // Windows Forms needs a single-threaded apartment on the thread that owns the window.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (failure != null)
            {
                // Wraps rather than rethrows, keeping the original exception and its stack trace
                // as the inner exception.
                throw new Exception(failure.Message, failure);
            }
        }

        /// <summary>
        /// Depth-first and lazy: a parent is yielded before its descendants, a match is still
        /// searched inside, the parent itself is never yielded, and results reflect the control
        /// tree at the moment they are enumerated.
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

        private static void select(RadTreeNode node)
        {
            // Pumps messages so the panel has switched to the group's page before the caller looks
            // it up.
            node.TreeView.SelectedNode = node;
            Application.DoEvents();
        }

        private static RadTextBox textBoxShowing(PropertiesPanel page, string text)
        {
            // Single throws when no box or more than one box shows the text, so the text must be
            // unique on the page.
            return Find<RadTextBox>(page).Single(x => x.Text == text);
        }

        /// <summary>
        /// Return in a settings text box hands its text to the property.
        /// </summary>
        private static void pressReturn(RadTextBox box)
        {
            // Invokes the protected OnKeyDown, which raises the KeyDown handlers just as a real
            // key press would.
            raise(box, "OnKeyDown", new KeyEventArgs(Keys.Return));
        }

        private static void click(Control control)
        {
            // Control.OnClick is virtual, so overrides such as CheckBox's run and toggle the box,
            // which the tests rely on.
            raise(control, "OnClick", EventArgs.Empty);
        }

        private static void raise(Control control, string method, EventArgs e)
        {
            // Reflection is needed because these methods are protected; an exception from a
            // handler arrives wrapped in TargetInvocationException.
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
            Application.DoEvents();
        }

        /// <summary>
        /// Answers every dialog as soon as it shows: a name box gets the next of the names, a
        /// message box is noted by its caption and answered Yes, or closed when it has no Yes.
        /// </summary>
        private static System.Windows.Forms.Timer answerDialogs(Form main, List<string> captions, Queue<string> names)
        {
            // A Windows Forms timer ticks on the thread that created it through the message loop,
            // so it keeps firing while a modal dialog runs its own loop and can answer that
            // dialog.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 50;
            timer.Tick += (s, e) =>
            {
                // ToList takes a snapshot because answering or closing a dialog changes
                // Application.OpenForms while it is being walked.
                foreach (Form open in Application.OpenForms.Cast<Form>().Where(x => x != main && x.Visible).ToList())
                {
                    if (open is GuiTemplates.SimpleTextInputForm)
                    {
                        RadTextBox nameBox = Find<RadTextBox>(open).First();
                        // Throws InvalidOperationException if more name prompts appear than there
                        // are names.
                        nameBox.Text = names.Dequeue();
                        raise(nameBox, "OnKeyDown", new KeyEventArgs(Keys.Enter));
                        // Skips the caption list, so name prompts never show up among the recorded
                        // messages.
                        continue;
                    }
                    captions.Add(open.Text);
                    // The ampersand is removed so a button labelled with a mnemonic such as "&Yes"
                    // still matches.
                    Button answer = Find<Button>(open).FirstOrDefault(x => x.DialogResult == DialogResult.Yes || x.Text.Replace("&", "") == "Yes");
                    if (answer != null)
                    {
                        answer.PerformClick();
                    }
                    else
                    {
                        open.Close();
                    }
                }
            };
            timer.Start();
            // The caller owns the timer and must dispose it to stop the answering; the tests do
            // this with using blocks.
            return timer;
        }
    }
}
