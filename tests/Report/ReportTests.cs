using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EnvironmentVariables;
using ReportableInterface;
using ReportableInterface.Export;
using ReportManager.GUIElements;
using ReportManager.GUIElements.Export;
using ReportManager.GUIElements.ReportView;
using ReportManager.ReportAttributes;
using ReportManager.Reporting;
using ReportManager.Schema;
using Xunit;

namespace Tests.Report
{
    /// <summary>
    /// A node of a small reportable data tree: experiment, runs, peptides.
    /// </summary>
    public abstract class TestNode : IReportable
    {
        public readonly string Name;
        public readonly List<TestNode> Children = new List<TestNode>();
        public TestNode Parent;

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

        public void preApplyFilter(IValidateReportableFilter filters)
        {
        }
    }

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

        [ReportableFilter("Runs", "RunIn", SoftwareVersionType.All, false, ReportFormat.Normal, ReportValueType.EXPORT, filterType: FilterType.WHERE_IN)]
        public bool runIn(string[] runs)
        {
            return runs.Contains(Name);
        }
    }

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
        private const int VERSION = (int)SoftwareVersionType.COMET;
        private readonly string dir = Path.Combine(Path.GetTempPath(), "ReportTests_" + Guid.NewGuid().ToString("N"));

        public ReportSchemaTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private static TestExperiment sampleExperiment()
        {
            return new TestExperiment("Exp \"1\", HeLa",
                new TestRun("R1", new TestPeptide("AAK", 7), new TestPeptide("CCK", 3)),
                new TestRun("R2", new TestPeptide("DDK", 9)));
        }

        /// <summary>
        /// Saves "My Schema" as the report panel does: the columns, and the filter nodes built
        /// from the tree with the minimum score set to 5 and only run R1 chosen.
        /// </summary>
        private ReportSchema saveSchema(ReportFormat format)
        {
            List<FilterNode> filters = ReportAttributeCollector.getReportableFilters(sampleExperiment(), VERSION, ReportFormat.Normal, null)
                .SelectMany(group => group).ToList();
            FilterNode minScore = filters.Single(f => f.FilterMeta.getReportableId() == "MinScore");
            minScore.Checked = true;
            minScore.Single().ParameterValue = 5;
            FilterNode runIn = filters.Single(f => f.FilterMeta.getReportableId() == "RunIn");
            runIn.Checked = true;
            runIn.Single().ParameterValue = new HashSet<string>() { "R1" };

            List<ReportColumn> columns = new List<ReportColumn>()
            {
                new ReportColumn("ExperimentName", "ExperimentName", "Experiment", true),
                new ReportColumn("RunName", "RunName", "Run", true),
                new ReportColumn("Sequence", "Sequence", "Peptide", true),
                new ReportColumn("Score", "Score", "Score", false)
            };
            ReportSchema schema = new ReportSchema("My Schema", "My Schema", false, format);
            schema.saveSchema("My Schema", columns, filters, new List<InitializerNode>(), new List<ProcessNode>(), Path.Combine(dir, "My Schema"), format);
            return schema;
        }

        [Fact]
        public void SavedSchemaIsListedLoadsBackAndIsRemoved()
        {
            saveSchema(ReportFormat.Normal);
            saveSchema(ReportFormat.PivotReport);
            Assert.True(File.Exists(Path.Combine(dir, "My Schema.rs")));
            Assert.True(File.Exists(Path.Combine(dir, "My Schema_Pivot.rs")));

            List<ReportSchema> listed = ReportSchemaHandler.getSchemas(dir, "Factory", ReportFormat.Normal, false);
            Assert.Equal(new[] { "Factory Normal", "Factory Pivot", "My Schema Normal", "My Schema Pivot" },
                listed.Select(s => s.Key + " " + s.Format).OrderBy(s => s));
            Assert.True(listed.Where(s => s.Key == "Factory").All(s => s.Locked && s.Destination == null));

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

            Assert.True(ReportSchemaHandler.tryToDeleteSchema(loaded.Destination));
            Assert.False(File.Exists(loaded.Destination));
            Assert.Equal(new[] { "My Schema Pivot" }, ReportSchemaHandler.getSchemas(dir, null, ReportFormat.Normal, false)
                .Select(s => s.Key + " " + s.Format));
        }

        [Fact]
        public void BatchExportWritesTheSchemasColumnsForTheRowsItsFiltersPass()
        {
            ReportSchema schema = saveSchema(ReportFormat.Normal);
            string output = Path.Combine(dir, "report.csv");

            BatchExportController controller = new BatchExportController(sampleExperiment(), dir, new ExportFormatStrategy(output), SoftwareVersionType.COMET, null);
            controller.exportReport(new SimpleReportSchema("My Schema", schema.Destination, ReportFormat.CSV), null);

            // The hidden Score column is left out, R2 and the peptide scoring 3 are filtered out,
            // and a cell holding the separator or a quote is quoted.
            Assert.Equal(new[] { "Experiment,Run,Peptide", "\"Exp \"\"1\"\", HeLa\",R1,AAK" }, File.ReadAllLines(output));
            string summary = File.ReadAllText(Path.Combine(dir, "report_summary.txt"));
            Assert.Contains("Number of rows: 1", summary);
            Assert.Contains("MinScore", summary);
            Assert.Contains("parameter 1: 5", summary);
        }

        [Fact]
        public void BatchExportWithTheDefaultSchemaWritesEveryValueCheckedForTheNormalReport()
        {
            string output = Path.Combine(dir, "report.tsv");

            BatchExportController controller = new BatchExportController(sampleExperiment(), dir, new ExportFormatStrategy(output), SoftwareVersionType.COMET, null);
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
}
