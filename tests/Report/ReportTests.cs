/*
 * Builds a small reportable tree of experiment, runs and peptides and drives the report code
 * through it. The types declare their values and filters by attribute, and the report code
 * collects them from those attributes. The schema tests save schemas into a fresh folder for each
 * test, then list, load and delete them. The pivot tests run the pivot exporter without a writer
 * and read back the rows it queues. The batch tests write CSV and TSV files through a saved or
 * default schema. The panel tests reuse sampleExperiment and saveSchema to open the report page on
 * a form, and they poll the page's message loop until its preview or schema list settles.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using EnvironmentVariables;
using ReportableInterface;
using ReportableInterface.Export;
using ReportManager.GUIElements;
using ReportManager.GUIElements.Export;
using ReportManager.GUIElements.ReportView;
using ReportManager.ReportAttributes;
using ReportManager.Reporting;
using ReportManager.Schema;
using Telerik.WinControls.UI;
using Tests.Gui;
using Tests.PivotReport;
using Xunit;

namespace Tests.Report
{
    /// <summary>
    /// A node of a small reportable data tree: experiment, runs, peptides.
    /// </summary>
    public abstract class TestNode : IReportable
    {
        /// <summary>
        /// Name serves as the container id and as every value the subclasses report.
        /// </summary>
        public readonly string Name;
        public readonly List<TestNode> Children = new List<TestNode>();
        /// <summary>
        /// The constructor of the node that takes this one as a child sets Parent, so a root keeps
        /// null.
        /// </summary>
        public TestNode Parent;

        /// <summary>
        /// Children are appended in the order given, and the TSV export test expects its rows in
        /// that same order: R1 AAK, R1 CCK, then R2 DDK.
        /// </summary>
        protected TestNode(string name, params TestNode[] children)
        {
            Name = name;
            foreach (TestNode child in children)
            {
                child.Parent = this;
                Children.Add(child);
            }
        }

        public List<object> getChildren(ReportableConsumer consumer)
        {
            // A leaf answers null rather than an empty list.
            return Children.Count > 0 ? Children.Cast<object>().ToList() : null;
        }

        public object getReportableParent()
        {
            return Parent;
        }

        public bool showInReport(ReportableConsumer consumer)
        {
            return true;
        }

        public bool isVisibleInCurrentVersion(int softwareVersion, ReportableConsumer consumer)
        {
            return true;
        }

        /// <summary>
        /// Every node is shown and visible in every software version, but none allows grouping.
        /// </summary>
        public bool allowGrouping(ReportableConsumer consumer)
        {
            return false;
        }

        public string getReportableContainerId(ReportableConsumer consumer)
        {
            return Name;
        }

        public Dictionary<string, string> getMetaInfo()
        {
            return null;
        }

        /// <summary>
        /// Filters need no preparation in this tree.
        /// </summary>
        public void preApplyFilter(IValidateReportableFilter filters)
        {
        }
    }

    /// <summary>
    /// The class attribute names TestRun as the child type, linking the experiment level to the run
    /// level.
    /// </summary>
    [ReportableClass("Experiment Report", "Experiment", typeof(TestExperiment), typeof(TestRun), 0)]
    public class TestExperiment : TestNode
    {
        public TestExperiment(string name, params TestRun[] runs) : base(name, runs)
        {
        }

        [ReportableValue("Experiment", "ExperimentName", SoftwareVersionType.All, ReportFormat.Normal, false, ReportFormat.Normal)]
        public string experimentName()
        {
            return Name;
        }
    }

    [ReportableClass("Run Report", "Run", typeof(TestRun), typeof(TestPeptide), 0)]
    public class TestRun : TestNode
    {
        public TestRun(string name, params TestPeptide[] peptides) : base(name, peptides)
        {
        }

        [ReportableValue("Run", "RunName", SoftwareVersionType.All, ReportFormat.Normal, false, ReportFormat.Normal)]
        public string runName()
        {
            return Name;
        }

        /// <summary>
        /// A WHERE_IN filter whose parameter is the set of chosen run names; saveSchema chooses
        /// only R1.
        /// </summary>
        [ReportableFilter("Runs", "RunIn", SoftwareVersionType.All, false, ReportFormat.Normal, ReportValueType.EXPORT, filterType: FilterType.WHERE_IN)]
        public bool runIn(string[] runs)
        {
            return runs.Contains(Name);
        }
    }

    /// <summary>
    /// The peptide level names no child type, so it ends the tree.
    /// </summary>
    [ReportableClass("Peptide Report", "Peptide", typeof(TestPeptide), null, 0)]
    public class TestPeptide : TestNode
    {
        private readonly int score;

        public TestPeptide(string sequence, int score) : base(sequence)
        {
            this.score = score;
        }

        [ReportableValue("Sequence", "Sequence", SoftwareVersionType.All, ReportFormat.Normal, false, ReportFormat.Normal)]
        public string sequence()
        {
            return Name;
        }

        [ReportableValue("Score", "Score", SoftwareVersionType.All, ReportFormat.Normal, false, ReportFormat.Normal)]
        public int getScore()
        {
            return score;
        }

        /// <summary>
        /// With the default minimum of 0, every peptide with a non-negative score passes.
        /// saveSchema sets the minimum to 5, so CCK (3) fails while AAK (7) and DDK (9) pass.
        /// </summary>
        [ReportableFilter("Minimum score", "MinScore", SoftwareVersionType.All, false, ReportFormat.Normal, ReportValueType.EXPORT, filterType: FilterType.WHERE_MISC)]
        public bool minimumScore(int minimum = 0)
        {
            return score >= minimum;
        }
    }

    /// <summary>
    /// Report schemas (.rs files in a fresh folder per test) and the batch export of the test
    /// tree through them.
    /// </summary>
    public class ReportSchemaTests : IDisposable
    {
        /// <summary>
        /// The COMET version as an int, which the filter collector and the pivot exporter take.
        /// </summary>
        private const int VERSION = (int)SoftwareVersionType.COMET;
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder and never
        /// sees another test's schemas.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "ReportTests_" + Guid.NewGuid().ToString("N"));

        public ReportSchemaTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // The recursive delete also removes the export and summary files the batch tests
            // write.
            Directory.Delete(dir, true);
        }

        internal static TestExperiment sampleExperiment()
        {
            // The experiment name holds a quote and a comma, so every export must quote that cell
            // and double the quote inside it.
            return new TestExperiment("Exp \"1\", HeLa",
                new TestRun("R1", new TestPeptide("AAK", 7), new TestPeptide("CCK", 3)),
                new TestRun("R2", new TestPeptide("DDK", 9)));
        }

        /// <summary>
        /// Saves "My Schema" as the report panel does: the columns, and the filter nodes built
        /// from the tree with the minimum score set to 5 and only run R1 chosen.
        /// </summary>
        internal static ReportSchema saveSchema(string dir, ReportFormat format)
        {
            // The filter groups are flattened, and Single fails the test if either filter id is
            // found zero times or more than once.
            List<FilterNode> filters = ReportAttributeCollector.getReportableFilters(sampleExperiment(), VERSION, ReportFormat.Normal, null)
                .SelectMany(group => group).ToList();
            FilterNode minScore = filters.Single(f => f.FilterMeta.getReportableId() == "MinScore");
            minScore.Checked = true;
            // Each filter node holds one parameter node. The int 5 set here loads back as the
            // string "5".
            minScore.Single().ParameterValue = 5;
            FilterNode runIn = filters.Single(f => f.FilterMeta.getReportableId() == "RunIn");
            runIn.Checked = true;
            runIn.Single().ParameterValue = new HashSet<string>() { "R1" };

            // The last argument is read back as IsVisible, and only Score is hidden. The batch
            // export therefore leaves the Score column out.
            List<ReportColumn> columns = new List<ReportColumn>()
            {
                new ReportColumn("ExperimentName", "ExperimentName", "Experiment", true),
                new ReportColumn("RunName", "RunName", "Run", true),
                new ReportColumn("Sequence", "Sequence", "Peptide", true),
                new ReportColumn("Score", "Score", "Score", false)
            };
            ReportSchema schema = new ReportSchema("My Schema", "My Schema", false, format);
            // The path has no extension. A Normal schema lands at "My Schema.rs" and a pivot one
            // at "My Schema_Pivot.rs".
            schema.saveSchema("My Schema", columns, filters, new List<InitializerNode>(), new List<ProcessNode>(), Path.Combine(dir, "My Schema"), format);
            return schema;
        }

        [Fact]
        public void SavedSchemaIsListedLoadsBackAndIsRemoved()
        {
            // The same name saved in two formats gives two separate files.
            saveSchema(dir, ReportFormat.Normal);
            saveSchema(dir, ReportFormat.PivotReport);
            Assert.True(File.Exists(Path.Combine(dir, "My Schema.rs")));
            Assert.True(File.Exists(Path.Combine(dir, "My Schema_Pivot.rs")));

            // The listing adds the factory schema in both formats. Those entries have no
            // destination and are locked.
            List<ReportSchema> listed = ReportSchemaHandler.getSchemas(dir, "My Schema", ReportFormat.Normal, false);
            Assert.Equal(new[] { "BGS Factory Report Normal", "BGS Factory Report Pivot", "My Schema Normal", "My Schema Pivot" },
                listed.Select(s => s.Key + " " + s.Format).OrderBy(s => s));
            Assert.True(listed.Where(s => s.Destination == null).All(s => s.Locked && s.Key == "BGS Factory Report"));

            ReportSchema loaded = listed.Single(s => s.Key == "My Schema" && s.Format == ReportFormat.Normal);
            Assert.False(loaded.Locked);
            Assert.Equal(Path.Combine(dir, "My Schema.rs"), loaded.Destination);
            Assert.Equal(new[] { "ExperimentName Experiment True", "RunName Run True", "Sequence Peptide True", "Score Score False" },
                loaded.Columns.Select(c => c.getCollectionKey() + " " + c.HeaderText + " " + c.IsVisible));
            Assert.True(loaded.Filters["MinScore"].Active);
            Assert.Equal(FilterType.WHERE_MISC, loaded.Filters["MinScore"].FilterType);
            Assert.Equal(new object[] { "5" }, loaded.Filters["MinScore"].Parameters);
            Assert.Equal(FilterType.WHERE_IN, loaded.Filters["RunIn"].FilterType);
            Assert.Equal(new object[] { "R1" }, loaded.Filters["RunIn"].Parameters);

            // After the Normal file is deleted, listing with a null name returns only the
            // remaining pivot file and no factory entries.
            Assert.True(ReportSchemaHandler.tryToDeleteSchema(loaded.Destination));
            Assert.False(File.Exists(loaded.Destination));
            Assert.Equal(new[] { "My Schema Pivot" }, ReportSchemaHandler.getSchemas(dir, null, ReportFormat.Normal, false)
                .Select(s => s.Key + " " + s.Format));
        }

        /// <summary>
        /// The pivot export by run of runs R1 (AAK 7, CCK 3) and R2 (AAK 9) as the report page's
        /// preview builds it: without a writer, so the rows are queued for the page, and with the
        /// minimum score filter on the peptides.
        /// </summary>
        private static List<string> pivotRows(int exportDepth, int filterDepth, int minimum, params string[] columns)
        {
            // Here R2 holds AAK too, so a single AAK row can carry the scores of both runs.
            PivotExperiment experiment = new PivotExperiment(
                new PivotRun("R1", new PivotPeptide("AAK", 7), new PivotPeptide("CCK", 3)),
                new PivotRun("R2", new PivotPeptide("AAK", 9)));
            // The filter attribute is taken from the method by reflection, so the exporter gets
            // the same metadata a schema would give it.
            ReportableFilter minScore = (ReportableFilter)typeof(PivotPeptide).GetMethod("minimumScore").GetCustomAttributes(typeof(ReportableFilter), false).Single();
            UserSelectedFilter filter = new UserSelectedFilter(minScore, true, FilterType.WHERE_MISC);
            filter.Parameters.Add(minimum);
            Dictionary<string, UserSelectedFilter> filters = new Dictionary<string, UserSelectedFilter>() { { "PivotMinScore", filter } };

            // The writer is null, so the rows are queued for getExport rather than written.
            PivotReportExporter exporter = new PivotReportExporter(VERSION, experiment, typeof(PivotRun), columns.Select(c => new ReportColumn(c, c, c, true)).ToList(),
                null, filters, null, exportDepth: exportDepth, filterDepth: filterDepth);
            exporter.initExport();
            exporter.doExport();
            // Each row's keys are sorted before joining, so the comparison does not depend on the
            // order in which the exporter fills the row.
            return exporter.getExport(exportDepth).Select(row => string.Join(" ", row.Keys.OrderBy(k => k).Select(k => k + "=" + row[k]))).ToList();
        }

        [Fact]
        public void PivotExportWithoutAWriterQueuesOneRowPerPassingPeptideWithEachRunsScore()
        {
            // The header is left unprinted when there is no writer to print it.
            Assert.Equal(new[] { "PivotSequence=AAK R1.PivotScore=7 R2.PivotScore=9" }, pivotRows(-1, -1, 5, "PivotSequence", "PivotScore"));
        }

        [Fact]
        public void PivotExportOfRunsWithTheGivenFilterDepthKeepsTheRunsHoldingAPassingPeptide()
        {
            // The filter depth of the peptides, given or derived from the active filter, lets the
            // filter reach below the exported runs: R1 holds no peptide scoring 8.
            Assert.Equal(new[] { "PivotRunName=R2" }, pivotRows(2, 3, 8, "PivotRunName"));
            // A filter depth of -1 gives the same result as depth 3, showing that the exporter
            // derives the depth from the active filter.
            Assert.Equal(new[] { "PivotRunName=R2" }, pivotRows(2, -1, 8, "PivotRunName"));
        }

        [Fact]
        public void BatchExportWritesTheSchemasColumnsForTheRowsItsFiltersPass()
        {
            ReportSchema schema = saveSchema(dir, ReportFormat.Normal);
            string output = Path.Combine(dir, "report.csv");

            // The summary is expected in "report_summary.txt" in the same folder as "report.csv".
            BatchExportController controller = new BatchExportController(sampleExperiment(), dir, new ExportFormatStrategy(output), SoftwareVersionType.COMET, null);
            controller.exportReport(new SimpleReportSchema("My Schema", schema.Destination, ReportFormat.CSV), null);

            // The hidden Score column is left out, R2 and the peptide scoring 3 are filtered out,
            // and a cell holding the separator or a quote is quoted.
            Assert.Equal(new[] { "Experiment,Run,Peptide", "\"Exp \"\"1\"\", HeLa\",R1,AAK" }, File.ReadAllLines(output));
            string summary = File.ReadAllText(Path.Combine(dir, "report_summary.txt"));
            // The summary records the row count, each active filter's id and its parameters.
            Assert.Contains("Number of rows: 1", summary);
            Assert.Contains("MinScore", summary);
            Assert.Contains("parameter 1: 5", summary);
        }

        [Fact]
        public void BatchExportWithTheDefaultSchemaWritesEveryValueCheckedForTheNormalReport()
        {
            string output = Path.Combine(dir, "report.tsv");

            BatchExportController controller = new BatchExportController(sampleExperiment(), dir, new ExportFormatStrategy(output), SoftwareVersionType.COMET, null);
            // The default Normal schema has no filters and shows all four values, so each of the
            // three peptides gives a row.
            controller.exportReport(ReportSchemaHandler.getDefaultReportSchema(ReportFormat.Normal), null);

            Assert.Equal(new[]
            {
                "Experiment\tRun\tSequence\tScore",
                "\"Exp \"\"1\"\", HeLa\"\tR1\tAAK\t7",
                "\"Exp \"\"1\"\", HeLa\"\tR1\tCCK\t3",
                "\"Exp \"\"1\"\", HeLa\"\tR2\tDDK\t9"
            }, File.ReadAllLines(output));
        }
    }

    /// <summary>
    /// The report page (ReportPanel3) in a form under an X display; its controls are made on the
    /// test thread, which also pumps their messages and gets its background workers' ends.
    /// </summary>
    [Collection("WinForms")]
    public class ReportPanelTests : IDisposable
    {
        /// <summary>
        /// The context is created before the form and disposed after it.
        /// </summary>
        private readonly ControlContext context = ControlContext.install();
        private readonly Form form = new Form();
        private readonly string dir = Path.Combine(Path.GetTempPath(), "ReportPanelTests_" + Guid.NewGuid().ToString("N"));

        public ReportPanelTests()
        {
            Directory.CreateDirectory(dir);
            form.Size = new System.Drawing.Size(1200, 700);
        }

        public void Dispose()
        {
            // The form is disposed before the context that hosts its controls.
            form.Dispose();
            context.Dispose();
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// The walk is depth first, and each control comes before its own descendants.
        /// </summary>
        private static IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in All(child))
                {
                    yield return grandChild;
                }
            }
        }

        [Fact]
        public void ReportPageListsTheSchemasAndPreviewsTheRowsOfTheChosenOne()
        {
            ReportSchemaTests.saveSchema(dir, ReportFormat.Normal);
            DataGridView grid;
            ReportPanel3 panel = showPanel("My Schema", 1, out grid);

            // The schema list is the tree whose first root reads "Normal Report".
            RadTreeView schemaTree = All(panel).OfType<RadTreeView>().First(t => t.Nodes.Count > 0 && t.Nodes[0].Text == "Normal Report");
            Assert.Equal(new[] { "BGS Factory Report", "My Schema" }, schemaTree.Nodes[0].Nodes.Select(n => n.Text));
            Assert.Equal("My Schema", schemaTree.SelectedNode.Text);

            // The preview applies the schema's columns and filters: one row passes.
            Assert.Equal(new[] { "Experiment", "Run", "Peptide" }, grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).Select(c => c.HeaderText));
            Assert.Equal(new object[] { "Exp \"1\", HeLa", "R1", "AAK" },
                grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).Select(c => grid.Rows[0].Cells[c.Index].FormattedValue));

            // "Save As..." with a new name writes the schema into the schema folder, and the
            // folder's watcher lists and selects it.
            click(All(panel).OfType<LinkLabel>().Single(l => l.Text == "Save As..."));
            All(panel).OfType<RadTextBox>().Single(t => t.Text == "New Schema").Text = "Copy";
            click(All(panel).OfType<LinkLabel>().Single(l => l.Text == "OK"));
            Assert.True(File.Exists(Path.Combine(dir, "Copy.rs")));
            // The folder's watcher updates the list later, so the check polls instead of asserting
            // at once.
            waitFor(() => schemaTree.Nodes[0].Nodes.Count == 3 && schemaTree.SelectedNode.Text == "Copy");
            // The copy keeps the three visible columns of the schema it was saved from.
            Assert.Equal(new[] { "ExperimentName", "RunName", "Sequence" }, ReportSchemaHandler.getSchema(Path.Combine(dir, "Copy.rs"), false).Columns
                .Where(c => c.IsVisible).Select(c => c.FieldName));
        }

        [Fact]
        public void ImportedSchemaIsListedChosenAndPreviewed()
        {
            // A minimal hand-written schema holds a header line and one visible column and has no
            // filters. The page opened on it previews all three peptides.
            File.WriteAllLines(Path.Combine(dir, "Peptides.rs"), new[] { "REPORTSCHEMA\tPeptides\tNormal\tFalse", "COLUMN\tSequence\tSequence\tPeptide\tTrue" });
            DataGridView grid;
            ReportPanel3 panel = showPanel("Peptides", 3, out grid);

            // "Import Schema..." of a schema saved elsewhere; the file dialog is answered from
            // its own message loop.
            string elsewhere = dir + "_elsewhere";
            ReportSchemaTests.saveSchema(Directory.CreateDirectory(elsewhere).FullName, ReportFormat.Normal);
            Tests.Gui.MainWindowFixture.createDesktop();
            // The click below blocks inside the dialog's own message loop. This timer ticks on
            // that loop every 100 ms and stops itself as soon as it finds the dialog, so the file
            // name is entered only once.
            System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer() { Interval = 100 };
            answer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Text == "Open");
                if (dialog != null)
                {
                    answer.Stop();
                    // The editable drop-down is the file name box. The "&" is stripped from the
                    // button text because it marks a mnemonic.
                    All(dialog).OfType<ComboBox>().Single(c => c.Visible && c.DropDownStyle == ComboBoxStyle.DropDown).Text = Path.Combine(elsewhere, "My Schema.rs");
                    All(dialog).OfType<Button>().Single(b => b.Text.Replace("&", "") == "Open").PerformClick();
                }
            };
            answer.Start();
            click(All(panel).OfType<LinkLabel>().Single(l => l.Text == "Import Schema..."));
            // Once the click returns, the dialog has closed. Deleting the source folder shows that
            // the listed schema is a copy in the test's own folder.
            answer.Dispose();
            Directory.Delete(elsewhere, true);

            // The copy is listed and chosen, and the preview applies it: one row passes.
            RadTreeView schemaTree = All(panel).OfType<RadTreeView>().First(t => t.Nodes.Count > 0 && t.Nodes[0].Text == "Normal Report");
            // The assignment inside the condition leaves grid pointing at the visible grid once
            // the condition holds.
            waitFor(() => schemaTree.SelectedNode.Text == "My Schema" && (grid = All(panel).OfType<DataGridView>().FirstOrDefault(g => g.Visible)) != null && grid.RowCount == 1);
            Assert.True(File.Exists(Path.Combine(dir, "My Schema.rs")));
            Assert.Equal(new[] { "BGS Factory Report", "My Schema", "Peptides" }, schemaTree.Nodes[0].Nodes.Select(n => n.Text));
            Assert.Equal(new object[] { "Exp \"1\", HeLa", "R1", "AAK" },
                grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).Select(c => grid.Rows[0].Cells[c.Index].FormattedValue));
        }

        /// <summary>
        /// The report page of the sample experiment on the test's schema folder, opened on a
        /// schema, once its preview shows the given number of rows.
        /// </summary>
        private ReportPanel3 showPanel(string schema, int rows, out DataGridView grid)
        {
            // The test's folder is passed as the schema folder, so the page lists only that
            // folder's files and the factory schema.
            ReportConsumerInfo info = new ReportConsumerInfo(SoftwareVersionType.COMET, null, dir, ReportFormat.Normal, 100);
            info.DefaultSchema = schema;
            ReportPanel3 panel = new ReportPanel3(ReportSchemaTests.sampleExperiment(), info, null, ReportDisplayMode.Normal, "Test");
            panel.Dock = DockStyle.Fill;
            form.Controls.Add(panel);
            form.Show();
            DataGridView shown = null;
            // shown is captured by the lambda, so it holds the grid the condition last found.
            waitFor(() => (shown = All(panel).OfType<DataGridView>().FirstOrDefault(g => g.Visible)) != null && shown.RowCount == rows);
            grid = shown;
            return panel;
        }

        private static void click(Control control)
        {
            // OnClick is protected, so it is called by reflection, which raises Click without any
            // mouse input. DoEvents then handles the messages that the click posted.
            typeof(Control).GetMethod("OnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(control, new object[] { EventArgs.Empty });
            Application.DoEvents();
        }

        private static void waitFor(Func<bool> condition)
        {
            // Polling runs for at most 20 seconds, pumping messages every 20 ms. The final Assert
            // checks the condition once more, so a timeout fails the test.
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!condition() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Assert.True(condition());
        }
    }
}

namespace Tests.PivotReport
{
    /// <summary>
    /// A tree for the pivot export: the run name and sequence are row values, the score a value
    /// per run, and the minimum score a filter on each peptide's cell. Its namespace is not under
    /// Tests.Report, since the reportable classes are collected by namespace into one tree with
    /// one root.
    /// </summary>
    [ReportableClass("Pivot Experiment Report", "PivotExperiment", typeof(PivotExperiment), typeof(PivotRun), 0)]
    public class PivotExperiment : Tests.Report.TestNode
    {
        /// <summary>
        /// The root always has the name "Exp", and only the runs vary.
        /// </summary>
        public PivotExperiment(params PivotRun[] runs) : base("Exp", runs)
        {
        }
    }

    [ReportableClass("Pivot Run Report", "PivotRun", typeof(PivotRun), typeof(PivotPeptide), 0)]
    public class PivotRun : Tests.Report.TestNode
    {
        public PivotRun(string name, params PivotPeptide[] peptides) : base(name, peptides)
        {
        }

        /// <summary>
        /// As Metadata, the run name becomes a row value in both formats rather than a value per
        /// run.
        /// </summary>
        [ReportableValue("Run", "PivotRunName", SoftwareVersionType.All, ReportFormat.Normal, false, ReportFormat.Both, ReportValueType.Metadata)]
        public string runName()
        {
            return Name;
        }
    }

    [ReportableClass("Pivot Peptide Report", "PivotPeptide", typeof(PivotPeptide), null, 0)]
    public class PivotPeptide : Tests.Report.TestNode
    {
        private readonly int score;

        public PivotPeptide(string sequence, int score) : base(sequence)
        {
            this.score = score;
        }

        [ReportableValue("Sequence", "PivotSequence", SoftwareVersionType.All, ReportFormat.Normal, false, ReportFormat.Both, ReportValueType.Metadata)]
        public string sequence()
        {
            return Name;
        }

        /// <summary>
        /// As a Concrete value, the score gets one column per run, prefixed with the run name, as
        /// in R1.PivotScore.
        /// </summary>
        [ReportableValue("Score", "PivotScore", SoftwareVersionType.All, ReportFormat.Normal, false, ReportFormat.Both, ReportValueType.Concrete)]
        public int getScore()
        {
            return score;
        }

        /// <summary>
        /// This is the filter that pivotRows looks up by reflection and enables under the id
        /// "PivotMinScore".
        /// </summary>
        [ReportableFilter("Minimum score", "PivotMinScore", SoftwareVersionType.All, false, ReportFormat.Normal, ReportValueType.Metadata, filterType: FilterType.WHERE_MISC)]
        public bool minimumScore(int minimum = 0)
        {
            return score >= minimum;
        }
    }
}
