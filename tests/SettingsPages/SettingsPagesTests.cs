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
using Digestion.GUI;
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
    /// The Protein Databases and Digest Rules settings pages' controls, built with the arguments
    /// their 011 pages pass, and the protein coverage panel of the Review plots, shown in a window
    /// under an X display. The Digest Rules test shares the EnzymeManager with the digestion tests.
    /// </summary>
    [Collection("WinForms")]
    public class SettingsPagesTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "SettingsPagesTests_" + Guid.NewGuid().ToString("N"));

        public SettingsPagesTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ImportedFastaIsListedReadsBackWithItsHeaderRuleAndCanBeRemoved()
        {
            string fastaDir = Path.Combine(folder, "fasta");
            string human = Path.Combine(folder, "human.fasta");
            string other = Path.Combine(folder, "other.fasta");
            File.WriteAllText(human, ">sp|P02768|ALBU_HUMAN Serum albumin OS=Homo sapiens GN=ALB PE=1\nMKWVTFISLL\nFLFSSAYSR\n"
                + ">tr|Q9XYZ1|Q9XYZ1_HUMAN Uncharacterized protein OS=Homo sapiens\npeptidekr\n");
            File.WriteAllText(other, ">PROT1 first protein\nPEPTIDEK\n");

            RunInWindow(() => new FASTADBManagementPanel(fastaDir, Path.Combine(folder, "temp"), Path.Combine(fastaDir, "fasta_rules.xml"), SearchEngineEnvironmentUtil.Util.SOFTWAREVERSION), (form, panel) =>
            {
                RadDropDownList rules = Find<RadDropDownList>(panel).Single();
                RadListControl databases = Find<RadListControl>(panel).Single();
                Assert.Equal(new[] { "UniProt", "First word" }, rules.Items.Select(x => x.Text));
                Assert.True(File.Exists(Path.Combine(fastaDir, "fasta_rules.xml")));
                Assert.Empty(databases.Items);

                panel.importFASTA(human);
                rules.SelectedIndex = 1;
                panel.importFASTA(other);

                Assert.Equal(2, databases.Items.Count);
                Assert.StartsWith("human (human.fasta, 2 entries", databases.Items[0].Text);
                Assert.StartsWith("other (other.fasta, 1 entries", databases.Items[1].Text);

                ManagedFASTAFile db = new ManagedFASTAFile((string)databases.Items[0].Value, false);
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
                ManagedFASTAFile otherDb = new ManagedFASTAFile((string)databases.Items[1].Value, false);
                Assert.Equal("PROT1", otherDb.Entries.Single().InferenceId);

                databases.SelectedItem = databases.Items[1];
                List<string> captions = new List<string>();
                using (AnswerDialogs(form, captions, "Yes"))
                {
                    click(Find<LinkLabel>(panel).Single(x => x.Text == "Remove"));
                }
                Assert.Equal(new[] { "Remove protein database" }, captions);
                Assert.StartsWith("human", databases.Items.Single().Text);
                Assert.Single(Directory.GetFiles(fastaDir, "*" + ManagedFASTAFile.FASTAFILEEXTENSION));
            });
        }

        [Fact]
        public void EnzymeSavedOnTheDigestRulesPageDigestsByItsRuleAndUnsavedEditsAreAskedAbout()
        {
            string dataDir = Path.Combine(folder, "data");
            RunInWindow(() => new DigestionRuleSplitContainer(dataDir), (form, container) =>
            {
                RadTreeView enzymes = Find<RadTreeView>(container).Single();
                RadTextBox name = Find<RadTextBox>(container).Single(x => x.NullText == "Name");
                RadTextBox rule = Find<RadTextBox>(container).Single(x => x != name);
                Assert.Equal(EnzymeManager.TRYPSINP_KEY, enzymes.SelectedNode.Text);
                Assert.Equal("[KR]|", rule.Text);

                click(Find<LinkLabel>(container).Single(x => x.Text == "New"));
                Assert.Equal("", name.Text);
                name.Text = "Glu-C";
                rule.Text = "E|[^P]";
                click(Find<LinkLabel>(container).Single(x => x.Text == "Save"));
                Assert.Equal("Glu-C", enzymes.SelectedNode.Text);
                Assert.True(container.loosingFocus());

                // An unsaved edit keeps the page on Cancel and is saved on Yes.
                rule.Text = "[DE]|[^P]";
                List<string> captions = new List<string>();
                using (AnswerDialogs(form, captions, "Cancel"))
                {
                    Assert.False(container.loosingFocus());
                }
                Assert.Equal("[DE]|[^P]", rule.Text);
                using (AnswerDialogs(form, captions, "Yes"))
                {
                    Assert.True(container.loosingFocus());
                }
                Assert.Equal(new[] { "Unsaved changes", "Unsaved changes" }, captions);
            });

            EnzymeManager.buildInstance(dataDir);
            IEnzyme gluC = EnzymeManager.getInstance().getEnzyme("Glu-C");
            Assert.Equal("[DE]|[^P]", gluC.getRule());
            DigestProtein protein = new DigestProtein(0, "PEPTIDEKAAEPGGDLL", "", "");
            BasicFasta fasta = new BasicFasta(new IProtein[] { protein });
            DigestManager digester = new DigestManager(fasta, new DigestOptions(new List<IEnzyme>() { gluC }, DigestionMode.FULLY_SPECIFIC, 0, 2, 30, false), new DJB2());
            Assert.Equal(new[] { "PEPTID", "KAAEPGGD", "LL" }, digester.processAll().Select(p => fasta.getPeptideSequence(p).ToString()));
        }

        [Fact]
        public void CoveragePanelAsksForEachPeptideBoxAndPaintsItInTheColourChosen()
        {
            DigestProtein protein = new DigestProtein(0, "MPEPTIDEKAAGGSSRLLVVYY", "sp|PA|A_HUMAN", "");
            List<DigestPeptide> peptides = new List<DigestPeptide>()
            {
                new DigestPeptide(0, 0, 9, 1), new DigestPeptide(0, 9, 7, 2), new DigestPeptide(0, 16, 6, 3)
            };
            List<string> asked = new List<string>();
            RunInWindow(() => new RadScrollablePanel(), (form, scroll) =>
            {
                ProteinCoverageCollapsiblePanel panel = new ProteinCoverageCollapsiblePanel();
                scroll.Controls.Add(panel);
                panel.PaintingPeptideBox += (sender, e) =>
                {
                    asked.Add(e.Protein.Sequence.Substring(e.Peptide.Offset, e.Peptide.Length));
                    e.FillColor = e.Peptide.Offset == 0 ? new RankedColor(1, Color.Red, "red") : Color.Lime;
                    e.Visible = e.Peptide.Offset == 0;
                };
                panel.SetData(protein, peptides);
                panel.Collapse();
                int collapsed = panel.Height;
                panel.Expand();
                Assert.True(panel.IsExpanded);
                Assert.True(panel.Height > collapsed);

                asked.Clear();
                Bitmap image = new Bitmap(panel.Width, panel.Height);
                panel.DrawToBitmap(image, new Rectangle(0, 0, panel.Width, panel.Height));
                Assert.Equal(new[] { "MPEPTIDEK", "AAGGSSR", "LLVVYY" }, asked);
                HashSet<int> colours = new HashSet<int>();
                for (int x = 0; x < image.Width; x++)
                {
                    for (int y = 0; y < image.Height; y++)
                    {
                        colours.Add(image.GetPixel(x, y).ToArgb());
                    }
                }
                Assert.Contains(Color.Red.ToArgb(), colours);
                Assert.DoesNotContain(Color.Lime.ToArgb(), colours);
            });
        }

        /// <summary>
        /// Shows the control in a window on a thread of its own and runs the test body against it.
        /// </summary>
        private static void RunInWindow<T>(Func<T> build, Action<Form, T> body) where T : Control
        {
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
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (failure != null)
            {
                throw new Exception(failure.Message, failure);
            }
        }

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
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
            Application.DoEvents();
        }

        /// <summary>
        /// Notes the caption of every message box as soon as it shows and presses the answer.
        /// </summary>
        private static System.Windows.Forms.Timer AnswerDialogs(Form main, List<string> captions, string answer)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 50;
            timer.Tick += (s, e) =>
            {
                foreach (Form open in Application.OpenForms.Cast<Form>().Where(x => x != main && x.Visible).ToList())
                {
                    captions.Add(open.Text);
                    Find<Button>(open).First(x => x.Text.Replace("&", "") == answer).PerformClick();
                }
            };
            timer.Start();
            return timer;
        }
    }
}
