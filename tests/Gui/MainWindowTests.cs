using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Digestion.GUI;
using GuiTemplates;
using GuiTemplates.BGSGUIDesign;
using PropertiesManagerNS;
using PropertiesManagerNS.GUIElements;
using ProteomicsTools.GUIElements;
using ProteomicsTools.TransferObjects;
using SearchEngineProcessLayer.Settings;
using SearchEngine_GUI;
using SearchEngine_GUI.NodeObjects;
using SearchEngine_GUI.Review_Perspective;
using SearchEngine_TransferObjects;
using Telerik.WinControls.UI;
using Tests.Search;
using Xunit;
using Util = SearchEngineEnvironmentUtil.Util;

namespace Tests.Gui
{
    /// <summary>
    /// The main window as Program builds it, after Program's set-up (that of the search tests),
    /// on a thread of its own that runs its message loop. The FASTA of the search tests is
    /// imported on the Protein Databases page, and the raw file is analysed from the Review
    /// page: "Add Raw Files..." opens the experiment setup, where the database and the factory
    /// analysis settings are chosen. The tests share that one analysis.
    /// </summary>
    public class MainWindowFixture : SearchPipelineFixture
    {
        public MasterForm Window;
        public string ManagedFasta;
        private Thread uiThread;
        private string globalSettings;
        private byte[] globalSettingsBefore;

        public MainWindowFixture() : base(false)
        {
            try
            {
                start();
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        private void start()
        {
            globalSettings = SearchEngineGlobalSettings.getInstance().defaultDestination();
            globalSettingsBefore = File.Exists(globalSettings) ? File.ReadAllBytes(globalSettings) : null;
            ManualResetEvent shown = new ManualResetEvent(false);
            uiThread = new Thread(() =>
            {
                // The window's background workers report to the window's thread.
                using (ControlContext.install())
                {
                    Window = new MasterForm();
                    Window.Shown += (s, e) => shown.Set();
                    Application.Run(Window);
                }
            });
            uiThread.SetApartmentState(ApartmentState.STA);
            uiThread.IsBackground = true;
            uiThread.Start();
            Assert.True(shown.WaitOne(60000));

            // The database is imported on the settings' Protein Databases page.
            List<string> before = Directory.GetFiles(Util.getManagedFastaPath()).ToList();
            ui(() => All<FASTADBManagementPanel>(Window).Single().importFASTA(FastaText));
            ManagedFasta = Directory.GetFiles(Util.getManagedFastaPath()).Except(before).Single();

            // Review: "Add Raw Files..." asks for the raw file, then the experiment's setup.
            createDesktop();
            post(() => All<SplitButtonTemplate>(All<ReviewPanel>(Window).Single()).Single().Items["addFile"].PerformClick());
            Form dialog = waitForDialog(f => f.Text == "Open");
            ui(() =>
            {
                All<ComboBox>(dialog).Single(c => c.Visible && c.DropDownStyle == ComboBoxStyle.DropDown).Text = Raw;
                All<Button>(dialog).Single(b => b.Text.Replace("&", "") == "Open").PerformClick();
            });
            Form setup = waitForDialog(f => f is SetupExperimentForm);
            choose(setup, "Fasta File...", "Fasta Files", i => Path.GetFileName(((ManagedFASTAFile)i.Value).FilePath) == Path.GetFileName(ManagedFasta), "test");
            choose(setup, "Analysis settings...", "Analysis Settings", i => i.Text == "TELVOTRO Factory Settings", "TELVOTRO Factory Settings");
            post(() => click(All<LinkLabel>(setup).Single(l => l.Text == "Start")));
            waitFor(() => ui(() => (Experiment = All<AnalysisPage>(Window).SingleOrDefault()?.getExperiment()) != null), 30);

            // The analysis runs on a worker thread; the experiment is unlocked at its end.
            waitFor(() => Directory.GetFiles(Util.getOutputDir(), "Basic experiment report.txt", SearchOption.AllDirectories).Length == 1 && !Experiment.isLocked(), 180);
        }

        /// <summary>
        /// Mono's file dialogs open on the desktop when the folder they remember is gone, and
        /// their Open and Save buttons stop at a message box when that folder is missing too.
        /// </summary>
        public static void createDesktop()
        {
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
        }

        /// <summary>
        /// Clicks the setup's link that opens the choice of databases or settings, picks the entry
        /// and waits for its node under the run.
        /// </summary>
        private void choose(Form setup, string link, string title, Func<RadListDataItem, bool> entry, string node)
        {
            post(() => click(All<LinkLabel>(setup).Single(l => l.Text == link)));
            Form choice = waitForDialog(f => f.Text == title);
            ui(() =>
            {
                RadListControl list = All<RadListControl>(choice).Single();
                list.SelectedItem = list.Items.Single(entry);
                click(All<LinkLabel>(choice).Single(l => l.Text == "OK"));
            });
            waitFor(() => ui(() => All<RadTreeView>(setup).Single(t => t.Name == "runsTree").Nodes[0].Nodes[0].Nodes.Any(n => n.Text == node)), 10);
        }

        public override void Dispose()
        {
            if (Window != null)
            {
                // Dialogs left open by a failure are closed first, so that the loops end.
                ui(() => Application.OpenForms.Cast<Form>().Where(f => f.Modal).Reverse().ToList().ForEach(f => f.Close()));
                ui(() => Application.Exit());
                uiThread.Join(30000);
            }
            if (ManagedFasta != null)
            {
                File.Delete(ManagedFasta);
            }
            // The global settings the Settings page saves are put back.
            if (globalSettingsBefore != null)
            {
                File.WriteAllBytes(globalSettings, globalSettingsBefore);
            }
            else if (globalSettings != null)
            {
                File.Delete(globalSettings);
            }
            base.Dispose();
        }

        public void ui(Action action)
        {
            Window.Invoke(action);
        }

        public T ui<T>(Func<T> function)
        {
            return (T)Window.Invoke(function);
        }

        /// <summary>
        /// Runs the action on the window's thread without waiting, for clicks that open a dialog.
        /// </summary>
        public void post(Action action)
        {
            Window.BeginInvoke(action);
        }

        public Form waitForDialog(Func<Form, bool> match)
        {
            Form found = null;
            waitFor(() => ui(() => (found = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != Window && f.Visible && match(f))) != null), 30);
            return found;
        }

        public static void waitFor(Func<bool> condition, int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition() && DateTime.Now < end)
            {
                Thread.Sleep(50);
            }
            Assert.True(condition());
        }

        public static IEnumerable<T> All<T>(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                if (child is T)
                {
                    yield return (T)(object)child;
                }
                foreach (T inner in All<T>(child))
                {
                    yield return inner;
                }
            }
        }

        public static void click(Control control)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
        }
    }

    /// <summary>
    /// The window works on the program's singletons and folders, as the search tests do, so it
    /// runs alone (apart from their collection's search).
    /// </summary>
    [CollectionDefinition("Main window", DisableParallelization = true)]
    public class MainWindowCollection
    {
    }

    [Collection("Main window")]
    public class MainWindowTests : IClassFixture<MainWindowFixture>
    {
        private readonly MainWindowFixture main;

        public MainWindowTests(MainWindowFixture main)
        {
            this.main = main;
        }

        private static IEnumerable<T> All<T>(Control parent)
        {
            return MainWindowFixture.All<T>(parent);
        }

        /// <summary>
        /// Clicks the menu button of the page, on the window's thread, and returns the page.
        /// </summary>
        private T show<T>(string page) where T : Control
        {
            return main.ui(() =>
            {
                All<Button>(All<MouseHoverButton>(main.Window).Single(b => b.Text == page)).Single().PerformClick();
                T shown = All<T>(main.Window).Single();
                Assert.True(shown.Visible);
                return shown;
            });
        }

        /// <summary>
        /// The stripped sequence of a precursor node's text, "_PEPTIDE_.2" with its modifications
        /// in brackets.
        /// </summary>
        private static string sequence(RadTreeNode precursor)
        {
            return Regex.Replace(precursor.Text, @"\[[^\]]*\]|_|\.\d+$", "");
        }

        [Fact]
        public void MenuSwitchesThePagesAndTheReportFollowsTheReviewExperiment()
        {
            Assert.Equal(new[] { "Review", "Report", "QC", "Settings", "About" },
                main.ui(() => All<MouseHoverButton>(main.Window).OrderBy(b => b.Index).Select(b => b.Text).ToList()));

            // A new "Load Experiment" tab is opened and selected on Review.
            RadPageView analyses = main.ui(() => All<RadPageView>(All<ReviewPanel>(main.Window).Single()).First());
            main.ui(() => All<ToolStrip>(analyses).Single().Items.Cast<ToolStripItem>().Single(i => i.Text == "+").PerformClick());
            Assert.IsType<LoadAnalysisPage>(main.ui(() => analyses.SelectedPage));

            // The report page shows the analysed experiment; back on Review its tab is selected.
            SearchEngine_GUI.Report_Perspective.ReportView report = show<SearchEngine_GUI.Report_Perspective.ReportView>("Report");
            Assert.Same(main.Experiment, main.ui(() => report.getActiveExperiment()));
            show<ReviewPanel>("Review");
            Assert.Same(main.Experiment, main.ui(() => ((AnalysisPage)analyses.SelectedPage).getExperiment()));
        }

        [Fact]
        public void ReviewAnalysisFillsTheResultTreeAndShowsThePlotsOfItsNodes()
        {
            show<ReviewPanel>("Review");
            main.ui(() =>
            {
                RadTreeView tree = All<RadTreeView>(All<RunlistPanel>(main.Window).Single()).Single();
                GuiPlottingPanel plots = All<GuiPlottingPanel>(main.Window).Single();
                Func<List<string>> failedPlots = () => All<RadPanel>(plots).Where(p => p.Visible && p.Text.StartsWith("Selected plot could not be displayed!")).Select(p => p.Text).ToList();

                // Experiment, raw file, precursors (those within the PSM FDR: the raw file's
                // peptides and a decoy), fragment groups and PSMs.
                ExperimentNode experiment = (ExperimentNode)tree.Nodes.Single();
                Assert.Same(main.Experiment, experiment.Experiment);
                SuperRunNode run = (SuperRunNode)experiment.Nodes.Single();
                Assert.Equal("run1.raw", run.Text);
                run.Expanded = true;
                Assert.Equal(main.Present.Concat(new[] { main.DecoyHit }).OrderBy(x => x), run.Nodes.Select(sequence).Distinct().OrderBy(x => x));
                RadTreeNode precursor = run.Nodes[0];
                precursor.Expanded = true;
                FragmentGroupNode group = (FragmentGroupNode)precursor.Nodes.Single();
                group.Expanded = true;
                Assert.StartsWith("Scan: ", ((PSMNode)group.Nodes.Single()).Text);

                // Each plot of the experiment and of the raw file shows; the log lists the
                // analysis' steps up to its last.
                foreach (RadTreeNode node in new RadTreeNode[] { experiment, run })
                {
                    tree.SelectedNode = node;
                    RadDropDownList upper = All<RadDropDownList>(plots).First();
                    for (int i = 0; i < upper.Items.Count; i++)
                    {
                        upper.SelectedIndex = i;
                        Application.DoEvents();
                        Assert.Empty(failedPlots());
                    }
                    upper.SelectedIndex = 0;
                }
                tree.SelectedNode = experiment;
                Assert.Contains(All<RadListControl>(plots).Single().Items, i => i.Text.Contains("SAVING QC DATA"));

                // A precursor's protein shows with the identified peptides of its protein as
                // boxes, coloured as proteotypic.
                tree.SelectedNode = precursor;
                Application.DoEvents();
                Assert.Empty(failedPlots());
                ProteinCoverageCollapsiblePanel coverage = All<ProteinCoverageCollapsiblePanel>(plots).Single(p => p.Visible);
                Assert.True(coverage.IsExpanded);
                Dictionary<string, Color> boxes = new Dictionary<string, Color>();
                coverage.PaintingPeptideBox += (s, e) =>
                {
                    Assert.True(e.Visible);
                    boxes[e.Protein.Sequence.Substring(e.Peptide.Offset, e.Peptide.Length)] = e.FillColor;
                };
                Bitmap image = new Bitmap(coverage.Width, coverage.Height);
                coverage.DrawToBitmap(image, new Rectangle(0, 0, coverage.Width, coverage.Height));
                string protein = main.ProteinOf[sequence(precursor)];
                Assert.Equal(main.Present.Where(p => main.ProteinOf[p] == protein).OrderBy(x => x), boxes.Keys.OrderBy(x => x));
                Assert.All(boxes.Values, c => Assert.Equal(TemplateColors.TELVOTRO_GREEN.ToArgb(), c.ToArgb()));
                Assert.Contains(Enumerable.Range(0, image.Width * image.Height), i => image.GetPixel(i % image.Width, i / image.Width).ToArgb() == TemplateColors.TELVOTRO_GREEN.ToArgb());
            });
        }

        [Fact]
        public void ReviewPrecursorNodeGridShowsItsProteinsHeaderValues()
        {
            show<ReviewPanel>("Review");
            main.ui(() =>
            {
                RadTreeView tree = All<RadTreeView>(All<RunlistPanel>(main.Window).Single()).Single();
                RadTreeNode run = tree.Nodes.Single().Nodes.Single();
                run.Expanded = true;
                RadTreeNode precursor = run.Nodes[0];
                tree.SelectedNode = precursor;
                Application.DoEvents();

                // One row: the FASTA header values of the precursor's protein.
                DataGridView grid = All<DataGridView>(All<GuiPlottingPanel>(main.Window).Single()).Single(g => g.Visible);
                Func<string, string> cell = header => (string)grid.Rows[0].Cells[grid.Columns.Cast<DataGridViewColumn>().Single(c => c.HeaderText == header).Index].FormattedValue;
                string protein = main.ProteinOf[sequence(precursor)];
                Assert.Equal(1, grid.RowCount);
                Assert.Equal(protein, cell("ProteinId"));
                Assert.Equal("PROT" + int.Parse(protein.Substring(1)) + "_TEST", cell("ProteinName"));
            });
        }

        [Fact]
        public void ReportPagePreviewsTheExperimentAndExportsItToATsvFile()
        {
            SearchEngine_GUI.Report_Perspective.ReportView report = show<SearchEngine_GUI.Report_Perspective.ReportView>("Report");
            DataGridView grid = null;
            MainWindowFixture.waitFor(() => main.ui(() => (grid = All<DataGridView>(report).FirstOrDefault(g => g.Visible)) != null && grid.RowCount > 0), 30);
            main.ui(() =>
            {
                // The factory report: a row per PSM within the FDR.
                Assert.Equal(new[] { "Experiment", "Run", "Precursor charge", "Sequence", "Score" },
                    grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).Select(c => c.HeaderText));
                int sequenceColumn = grid.Columns.Cast<DataGridViewColumn>().Single(c => c.HeaderText == "Sequence").Index;
                Assert.Equal(main.Present.Concat(new[] { main.DecoyHit }).OrderBy(x => x), grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[sequenceColumn].FormattedValue).Distinct().OrderBy(x => x));
                // The rows show: the grid fills the preview and its columns fit their cells.
                Assert.True(grid.DisplayedRowCount(false) > 0);
                Assert.All(grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible),
                    c => Assert.True(c.Width >= TextRenderer.MeasureText((string)grid.Rows[0].Cells[c.Index].FormattedValue, grid.Font).Width));
            });

            string tsv = Path.Combine(main.Folder, "report.tsv");
            main.post(() => MainWindowFixture.click(All<LinkLabel>(report).Single(l => l.Text == "Export Report...")));
            Form dialog = main.waitForDialog(f => f.Text == "Save As");
            main.ui(() =>
            {
                All<ComboBox>(dialog).Single(c => c.Visible && c.DropDownStyle == ComboBoxStyle.DropDown).Text = tsv;
                All<Button>(dialog).Single(b => b.Text.Replace("&", "") == "Save").PerformClick();
            });
            MainWindowFixture.waitFor(() => File.Exists(tsv) && File.ReadAllLines(tsv).Length == main.ui(() => grid.RowCount) + 1, 30);
            string[] rows = File.ReadAllLines(tsv);
            Assert.Equal("Experiment\tRun\tPrecursor charge\tSequence\tScore", rows[0]);
            Assert.Equal(main.Present.Concat(new[] { main.DecoyHit }).OrderBy(x => x), rows.Skip(1).Select(r => r.Split('\t')[3]).Distinct().OrderBy(x => x));
        }

        [Fact]
        public void QCPageListsTheRunTheAnalysisSaved()
        {
            QualityControl.GUI.QCPanel qc = show<QualityControl.GUI.QCPanel>("QC");
            RadTreeNode instrument = null;
            MainWindowFixture.waitFor(() => main.ui(() => (instrument = All<RadTreeView>(qc).SelectMany(t => t.Nodes).SingleOrDefault(n => n.Text == "Orbitrap Exploris 480")) != null), 30);
            RadTreeNode analysis = null;
            main.ui(() =>
            {
                // Instrument, method, month, the analysis (by its start) and the run.
                analysis = instrument.Nodes.Single(n => n.Text == "Shotgun").Nodes.Single(n => n.Text == "March 2024")
                    .Nodes.Single(n => n.Text == main.Experiment.ExperimentDateTime);
                analysis.Expanded = true;
            });
            // The run's node is named after its file until its QC file is read.
            MainWindowFixture.waitFor(() => main.ui(() => analysis.Nodes.Single().Text.Contains("Raw File Name: ")), 30);
            Assert.Contains("Raw File Name: run1.raw", main.ui(() => analysis.Nodes.Single().Text));
        }

        [Fact]
        public void GlobalSettingChangedOnTheSettingsPageIsSaved()
        {
            PropertiesProfilePanel settings = show<PropertiesProfilePanel>("Settings");
            string saved = SearchEngineGlobalSettings.getInstance().defaultDestination();
            main.ui(() =>
            {
                Control label = All<Control>(settings).Single(c => c.Visible && c.Text == "Check for Updates on Startup");
                // The property names and their values stand in two tables, row by row.
                TableLayoutPanel labels = (TableLayoutPanel)label.Parent;
                Control panel = labels;
                while (!(panel is PropertiesPanel))
                {
                    panel = panel.Parent;
                }
                TableLayoutPanel values = All<TableLayoutPanel>(panel).First(t => t != labels);
                CheckBox box = (CheckBox)values.Controls[labels.Controls.IndexOf(label)];
                bool before = box.Checked;
                MainWindowFixture.click(box);
                Assert.Equal(!before, ((SearchEngineGlobalSettings)AbstractPropertiesProfile.load(saved)).showUpdateMessage.get());
                MainWindowFixture.click(box);
                Assert.Equal(before, ((SearchEngineGlobalSettings)AbstractPropertiesProfile.load(saved)).showUpdateMessage.get());
            });
        }

        [Fact]
        public void AboutPageShowsTheProgramsVersion()
        {
            AboutPanel about = show<AboutPanel>("About");
            // Mono's browser control has no engine: the page's text is read where it keeps it.
            string text = (string)typeof(AboutPanelTemplate).GetField("htmlContent", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(about);
            Assert.Contains("TELVOTRO Search Engine", text);
            Assert.Contains(Util.getFullExecuteableVersion(true), text);
            Assert.Equal(new Size(300, 300), main.ui(() => All<RadLabel>(about).Single(l => l.Image != null).Image.Size));
        }
    }
}
