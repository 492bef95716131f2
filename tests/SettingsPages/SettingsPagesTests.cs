/*
 * Tests the Protein Databases and Digest Rules settings pages by hosting each in a real form on an
 * STA thread, driving its controls directly and answering message boxes with a timer. The FASTA
 * test imports two files into the managed database folder, reads them back through
 * ManagedFASTAFile and removes one through the page. The digest test saves a new enzyme, checks
 * the unsaved-changes prompt, then rebuilds the EnzymeManager and digests a protein with the saved
 * rule. Each test snapshots the program folder or rules file first and puts it back in a finally
 * block.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Digestion;
using Digestion.Enzyme;
using EnzymeDesigner;
using ProteomicsTools.GUIElements;
using ProteomicsTools.Parser.Fasta;
using ProteomicsTools.TransferObjects;
using ProteomicsTools.TransferObjects.Digest;
using ProteomicsTools.TransferObjects.Interfaces;
using Telerik.WinControls.UI;
using Xunit;

namespace Tests.SettingsPages
{
    /// <summary>
    /// The Protein Databases and Digest Rules pages of the settings (011), shown in a window under
    /// an X display. They work on the program's folders (managed FASTA databases, data folder):
    /// what the tests add there is removed again. The Digest Rules test shares the EnzymeManager
    /// with the digestion tests. (The protein coverage panel is tested through the Review plots,
    /// tests/Gui/MainWindowTests.)
    /// </summary>
    [Collection("WinForms")]
    public class SettingsPagesTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder, and the
        /// GUID keeps repeated runs apart.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "SettingsPagesTests_" + Guid.NewGuid().ToString("N"));

        public SettingsPagesTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // Only the input FASTA files live here; the managed copies made by importing are
            // removed by the test itself.
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ImportedFastaIsListedReadsBackWithItsHeaderRuleAndCanBeRemoved()
        {
            string fastaDir = SearchEngineEnvironmentUtil.Util.getManagedFastaPath();
            // Files already in the managed folder; cleanup and the final count compare against
            // this list, so only files added by the test are deleted.
            List<string> before = Directory.GetFiles(fastaDir).ToList();
            string human = Path.Combine(folder, "human.fasta");
            string other = Path.Combine(folder, "other.fasta");
            // The sequence is split over two lines and the second entry is lower case; the
            // assertions below expect the lines joined and upper-cased.
            File.WriteAllText(human, ">sp|P02768|ALBU_HUMAN Serum albumin OS=Homo sapiens GN=ALB PE=1\nMKWVTFISLL\nFLFSSAYSR\n"
                + ">tr|Q9XYZ1|Q9XYZ1_HUMAN Uncharacterized protein OS=Homo sapiens\npeptidekr\n");
            File.WriteAllText(other, ">PROT1 first protein\nPEPTIDEK\n");

            try
            {
                RunInWindow(() => new SearchEngine_GUI.ProteinDataBasesPage(), (form, page) =>
                {
                    FASTADBManagementPanel panel = Find<FASTADBManagementPanel>(page).Single();
                    RadDropDownList rules = Find<RadDropDownList>(panel).Single();
                    RadListControl databases = Find<RadListControl>(panel).Single();
                    // Index 1 set further down is therefore the "First word" rule.
                    Assert.Equal(new[] { "UniProt", "First word" }, rules.Items.Select(x => x.Text));
                    Assert.True(File.Exists(SearchEngineEnvironmentUtil.Util.getFastaRuleDBPath()));
                    int listed = databases.Items.Count;

                    // Imported under the rule selected when the page opens, which the assertions
                    // below expect to parse UniProt headers.
                    panel.importFASTA(human);
                    rules.SelectedIndex = 1;
                    panel.importFASTA(other);

                    // The new databases are listed last (by their import time).
                    Assert.Equal(listed + 2, databases.Items.Count);
                    // Listed text starts with the name, the file name and the entry count, written
                    // as "1 entries" even for one.
                    Assert.StartsWith("human (human.fasta, 2 entries", databases.Items[listed].Text);
                    Assert.StartsWith("other (other.fasta, 1 entries", databases.Items[listed + 1].Text);

                    // Each list item's Value holds the path of the managed file, so it can be
                    // opened again independently of the page.
                    ManagedFASTAFile db = new ManagedFASTAFile((string)databases.Items[listed].Value, false);
                    Assert.Equal("human", db.Name);
                    Assert.Equal(new[] { "MKWVTFISLLFLFSSAYSR", "PEPTIDEKR" }, db.Entries.Select(x => x.Sequence));
                    Assert.Equal(new[] { "P02768", "Q9XYZ1" }, db.Entries.Select(x => x.InferenceId));
                    Dictionary<string, string> albumin = ((FASTAFileProteinEntry)db.Entries[0]).Meta;
                    Assert.Equal("ALBU_HUMAN", albumin[KeywordMightyEnumMap.PROTEINNAME]);
                    Assert.Equal("Serum albumin", albumin[KeywordMightyEnumMap.PROTEINDESCRIPTION]);
                    Assert.Equal("Homo sapiens", albumin[KeywordMightyEnumMap.ORGANISM]);
                    Assert.Equal("ALB", albumin[KeywordMightyEnumMap.GENEID]);
                    // The second header has no gene: the organism runs to the end of the header.
                    Assert.Equal("Homo sapiens", ((FASTAFileProteinEntry)db.Entries[1]).Meta[KeywordMightyEnumMap.ORGANISM]);
                    Assert.False(((FASTAFileProteinEntry)db.Entries[1]).Meta.ContainsKey(KeywordMightyEnumMap.GENEID));

                    // The other rule takes the first word of the header as the protein id.
                    ManagedFASTAFile otherDb = new ManagedFASTAFile((string)databases.Items[listed + 1].Value, false);
                    Assert.Equal("PROT1", otherDb.Entries.Single().InferenceId);

                    // The selection decides which database the Remove link acts on.
                    databases.SelectedItem = databases.Items[listed + 1];
                    List<string> captions = new List<string>();
                    // The timer must run before the click: the confirmation box is modal, so the
                    // click does not return until it is answered.
                    using (AnswerDialogs(form, captions, "Yes"))
                    {
                        click(Find<LinkLabel>(panel).Single(x => x.Text == "Remove"));
                    }
                    Assert.Equal(new[] { "Remove protein database" }, captions);
                    Assert.Equal(listed + 1, databases.Items.Count);
                    Assert.StartsWith("human", databases.Items[listed].Text);
                    // Exactly one new managed file is left, so removing also deleted the other
                    // database's file, not just its list entry.
                    Assert.Single(Directory.GetFiles(fastaDir, "*" + ManagedFASTAFile.FASTAFILEEXTENSION).Except(before));
                });
            }
            finally
            {
                foreach (string file in Directory.GetFiles(fastaDir).Except(before))
                {
                    File.Delete(file);
                }
            }
        }

        [Fact]
        public void EnzymeSavedOnTheDigestRulesPageDigestsByItsRuleAndUnsavedEditsAreAskedAbout()
        {
            string dataDir = SearchEngineEnvironmentUtil.Util.getDataDirPath();
            string rulesFile = Path.Combine(dataDir, "DigestRules.txt");
            // Raw bytes, or null when there was no file, so finally can restore the exact content
            // or delete the file again.
            byte[] rulesBefore = File.Exists(rulesFile) ? File.ReadAllBytes(rulesFile) : null;
            try
            {
                RunInWindow(() => new SearchEngine_GUI.DigestRuleModificationPage(), (form, page) =>
                {
                    DigestionRuleSplitContainer container = Find<DigestionRuleSplitContainer>(page).Single();
                    RadTreeView enzymes = Find<RadTreeView>(container).Single();
                    RadTextBox name = Find<RadTextBox>(container).Single(x => x.NullText == "Name");
                    RadTextBox rule = Find<RadTextBox>(container).Single(x => x != name);
                    // "|" marks where the cut falls, here after K or R.
                    Assert.Equal(EnzymeManager.TRYPSINP_KEY, enzymes.SelectedNode.Text);
                    Assert.Equal("[KR]|", rule.Text);

                    click(Find<LinkLabel>(container).Single(x => x.Text == "New"));
                    Assert.Equal("", name.Text);
                    name.Text = "Glu-C";
                    rule.Text = "E|[^P]";
                    click(Find<LinkLabel>(container).Single(x => x.Text == "Save"));
                    Assert.Equal("Glu-C", enzymes.SelectedNode.Text);
                    // No answering timer runs here, so this also shows that saving leaves nothing
                    // unsaved to ask about.
                    Assert.True(page.LoosingFocus());

                    // An unsaved edit keeps the page on Cancel and is saved on Yes.
                    rule.Text = "[DE]|[^P]";
                    List<string> captions = new List<string>();
                    // Cancel keeps the page (false) and the edit stays in the box, checked just
                    // below.
                    using (AnswerDialogs(form, captions, "Cancel"))
                    {
                        Assert.False(page.LoosingFocus());
                    }
                    Assert.Equal("[DE]|[^P]", rule.Text);
                    using (AnswerDialogs(form, captions, "Yes"))
                    {
                        Assert.True(page.LoosingFocus());
                    }
                    // One prompt per LoosingFocus call with pending edits.
                    Assert.Equal(new[] { "Unsaved changes", "Unsaved changes" }, captions);
                });

                // Rebuilding reads the rules back from the data folder, so this proves Yes wrote
                // the edited rule to disk.
                EnzymeManager.buildInstance(dataDir);
                IEnzyme gluC = EnzymeManager.getInstance().getEnzyme("Glu-C");
                Assert.Equal("[DE]|[^P]", gluC.getRule());
                DigestProtein protein = new DigestProtein(0, "PEPTIDEKAAEPGGDLL", "", "");
                BasicFasta fasta = new BasicFasta(new IProtein[] { protein });
                DigestManager digester = new DigestManager(fasta, new DigestOptions(new List<IEnzyme>() { gluC }, DigestionMode.FULLY_SPECIFIC, 0, 2, 30, false), new DJB2());
                // Rule [DE]|[^P] cuts after D or E unless P follows: PEPTID|E|KAAEPGGD|LL, where E
                // before P is not cut; the one-residue piece E is not among the expected results.
                Assert.Equal(new[] { "PEPTID", "KAAEPGGD", "LL" }, digester.processAll().Select(p => fasta.getPeptideSequence(p).ToString()));
            }
            finally
            {
                // The program's digest rules are put back.
                if (rulesBefore != null)
                {
                    File.WriteAllBytes(rulesFile, rulesBefore);
                }
                else
                {
                    // File.Delete does not throw when the file is absent.
                    File.Delete(rulesFile);
                }
                // The EnzymeManager is shared with the digestion tests, so it is rebuilt from the
                // restored rules, dropping Glu-C.
                EnzymeManager.buildInstance(dataDir);
            }
        }

        /// <summary>
        /// Shows the control in a window on a thread of its own and runs the test body against it.
        /// </summary>
        private static void RunInWindow<T>(Func<T> build, Action<Form, T> body) where T : Control
        {
            // Set on the window thread and read after Join, which orders the write before the
            // read.
            Exception failure = null;
            Thread thread = new Thread(() =>
            {
                try
                {
                    using (Form form = new Form())
                    {
                        form.Size = new Size(900, 600);
                        T control = build();
                        control.Dock = DockStyle.Fill;
                        form.Controls.Add(control);
                        form.Show();
                        // Lets pending messages such as layout and painting run before the body
                        // touches the controls.
                        Application.DoEvents();
                        body(form, control);
                        form.Close();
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
            if (failure != null)
            {
                // Rethrown on the test thread so xUnit reports it; the original stays as the inner
                // exception with its stack.
                throw new Exception(failure.Message, failure);
            }
        }

        /// <summary>
        /// Walks the whole subtree depth first, a parent before its descendants; callers use
        /// Single, so a match must be unique across all levels.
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

        private static void click(Control control)
        {
            // OnClick is protected; calling it through reflection raises Click on any control,
            // including LinkLabel, without mouse input.
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
            // Runs messages posted by the click handler before the test goes on.
            Application.DoEvents();
        }

        /// <summary>
        /// Notes the caption of every message box as soon as it shows and presses the answer.
        /// </summary>
        private static System.Windows.Forms.Timer AnswerDialogs(Form main, List<string> captions, string answer)
        {
            // A WinForms timer ticks on the UI thread through the message loop, so it keeps firing
            // inside a modal dialog's own loop.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 50;
            timer.Tick += (s, e) =>
            {
                // ToList takes a snapshot because pressing a button closes the form and changes
                // OpenForms.
                foreach (Form open in Application.OpenForms.Cast<Form>().Where(x => x != main && x.Visible).ToList())
                {
                    captions.Add(open.Text);
                    // "&" is stripped since captions such as "&Yes" mark a mnemonic; First throws
                    // if the dialog has no such button.
                    Find<Button>(open).First(x => x.Text.Replace("&", "") == answer).PerformClick();
                }
            };
            timer.Start();
            // Returned for a using block, whose Dispose stops the timer once the guarded call is
            // done.
            return timer;
        }
    }
}
